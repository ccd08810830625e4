using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using SignaturePad.Forms;
using System.Runtime.CompilerServices;
using FreshMvvm;
using SOLMEREX;
using System.Data.SqlClient;
using SQLite;
using Label = Xamarin.Forms.Label;

namespace SOLMEREX.Form_Creator
{
    /// <summary>
    /// Framework for generating a form dynamically/programmatically using a class (and its
    /// parameterised memebers/propeties).
    /// </summary>
    public partial class DynamicFormGen : INotifyPropertyChanged
    {
        #region Custom Form Creation Functions

        /// <summary>
        /// Creates a label field with its heading label on top.
        /// </summary>
        /// <param name="intTabIndex"></param>
        /// <param name="bBinding">   The binding object.</param>
        /// <param name="fgField">   The custom form field class which contains references and properties to create the view.</param>
        /// <returns>The created view with all necessaryt settings.</returns>
        private View CreateViewLabelQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            // LabelContent already ends in "*" for a required field.
            Label lblLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            // Starts empty; code that fills values reaches it through fgField.ViewControl.
            Label lblValueComponent = new Label()
            {
                FontSize = fgField.ComponentFontSize,
                Margin = fgField.ComponentMargin,
            };
            
            // Stores the value label on the field so that values can be written into it after the
            // form is built; the grid returned below only contains it.
            fgField.ViewControl = lblValueComponent;

            // Row 0 holds the heading label and row 1 the value. Both rows size to their content,
            // so a wrapped label pushes the value down instead of clipping it.
            Grid MainGrid = new Grid() { Padding = new Thickness(5, 5, 5, 5) };
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(lblLabel, 0);
            MainGrid.Children.Add(lblLabel);
            Grid.SetRow(lblValueComponent, 1);
            MainGrid.Children.Add(lblValueComponent);

            return MainGrid;
        }

        #region Standard Creation Components

        /// <summary>
        /// Create a date label (for users).
        /// </summary>
        /// <param name="intTabIndex"></param>
        /// <param name="bBinding"> The object binding to use for the component in the form (custom form format).</param>
        /// <returns></returns>
        private View CreateViewDateQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lblLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute ,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            // Starts empty until a value is written through ViewControl; DateFormat is not applied
            // here.
            Label lblDateTimeComponent = new Label()
            {
                FontSize = fgField.ComponentFontSize,
                Margin = fgField.ComponentMargin,
            };
            
            fgField.ViewControl = lblDateTimeComponent;

            Grid MainGrid = new Grid() { Padding = new Thickness(5, 5, 5, 5) };
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(lblLabel, 0);
            MainGrid.Children.Add(lblLabel);
            Grid.SetRow(lblDateTimeComponent, 1);
            MainGrid.Children.Add(lblDateTimeComponent);

            return MainGrid;
        }
        /// <summary>
        /// Create a time label (for users).
        /// </summary>
        /// <param name="intTabIndex"></param>
        /// <param name="bBinding"> The object binding to use for the component in the form (custom form format).</param>
        /// <returns></returns>
        private View CreateViewTimeQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lblLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            Label lblDateTimeComponent = new Label()
            {
                FontSize = fgField.ComponentFontSize,
                Margin = fgField.ComponentMargin,
                FormattedText = fgField.TimeFormat
            };
            
            fgField.ViewControl = lblDateTimeComponent;

            Grid MainGrid = new Grid() { Padding = new Thickness(5, 5, 5, 5) };
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(lblLabel, 0);
            MainGrid.Children.Add(lblLabel);
            Grid.SetRow(lblDateTimeComponent, 1);
            MainGrid.Children.Add(lblDateTimeComponent);

            return MainGrid;
        }

        /// <summary>
        /// Create a signature image (for users).
        /// </summary>
        /// <param name="intTabIndex"></param>
        /// <param name="bBinding"> The object binding to use for the component in the form (custom form format).</param>
        /// <returns></returns>
        private View CreateViewSignatureQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lblLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };
            // Unlike the plain value labels, the signature image and the PDF view join tab
            // navigation at intTabIndex.
            Image imgSignatureComponent = new Image
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgField.ComponentMargin,
                HeightRequest = fgField.SignatureHeight,
            };

            fgField.ViewControl = imgSignatureComponent;

            // The value row is Auto, so its height comes from HeightRequest: SignatureHeight,
            // which defaults to 200.
            Grid MainGrid = new Grid() { Padding = new Thickness(5, 5, 5, 5) };
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(lblLabel, 0);
            MainGrid.Children.Add(lblLabel);
            Grid.SetRow(imgSignatureComponent, 1);
            MainGrid.Children.Add(imgSignatureComponent);

            return MainGrid;
        }

        /// <summary>
        /// Create a PDF View component for viewing files.
        /// 
        /// This is a custom defined Syncfusion View Component (inherited with its own properties/specifications).
        /// </summary>
        /// <param name="intTabIndex"></param>
        /// <param name="bBinding"> The object binding to use for the component in the form (custom form format).</param>
        /// <returns></returns>
        private View CreateViewPDFQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lblLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };
            PDFViewer pdfPDFViewerComponent = new PDFViewer
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgField.ComponentMargin,
                HeightRequest = fgField.PDFViewerHeight,
            };

            fgField.ViewControl = pdfPDFViewerComponent;

            // The viewer row is Auto, so its height comes from PDFViewerHeight, which defaults to
            // 300.
            Grid MainGrid = new Grid() { Padding = new Thickness(5, 5, 5, 5) };
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(lblLabel, 0);
            MainGrid.Children.Add(lblLabel);
            Grid.SetRow(pdfPDFViewerComponent, 1);
            MainGrid.Children.Add(pdfPDFViewerComponent);

            return MainGrid;
        }

        /// <summary>
        /// Creates buttons for a user to download the files of a field.
        /// </summary>
        /// <param name="intTabIndex"></param>
        /// <param name="bBinding"> The object binding to use for the component in the form (custom form format).</param>
        /// <returns></returns>
        private View CreateViewDownloadQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lblLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };
            var mfbDownloadFiles = new MultiFileButtons { Margin = fgField.ComponentMargin };

            // Files is keyed by ColumnName, the FieldID string, so file lists follow the field
            // whatever its label.
            if (Files.ContainsKey(fgField.ColumnName))
            {
                foreach (var fgrfFile in Files[fgField.ColumnName])
                {
                    // Each stored file gets its own icon label that carries the path and name used
                    // to open it.
                    IconLabel ilFile = new IconLabel(this.TabFontIconFontFamily, 0xF15C)
                    {
                        Margin = fgField.ComponentMargin,
                        FontSize = fgField.ComponentFontSize,
                        FilePath = fgrfFile.ResultFilePath,
                        FileName = fgrfFile.ResultFileName,
                    };
                    mfbDownloadFiles.Add(ilFile);
                }
            }
            else
            {
                // With no stored files, one placeholder named "No File" pointing at this.FilePath
                // is still shown, so the value row is never empty.
                IconLabel ilFile = new IconLabel(this.TabFontIconFontFamily, 0xF15C)
                {
                    Margin = fgField.ComponentMargin,
                    FontSize = fgField.ComponentFontSize,
                    FilePath = this.FilePath,
                    FileName = "No File",
                };
                mfbDownloadFiles.Add(ilFile);
            }
            fgField.ViewControl = mfbDownloadFiles;


            Grid MainGrid = new Grid() { Padding = new Thickness(5, 5, 5, 5) };
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(lblLabel, 0);
            MainGrid.Children.Add(lblLabel);
            Grid.SetRow(mfbDownloadFiles, 1);
            MainGrid.Children.Add(mfbDownloadFiles);

            return MainGrid;
        }

        /// <summary>
        /// Create a hyperlink for viewing stored data.
        /// </summary>
        /// <param name="intTabIndex"></param>
        /// <param name="bBinding"> The object binding to use for the component in the form (custom form format).</param>
        /// <returns></returns>
        private View CreateViewHyperLinkQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lblLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            // Tapping opens Text as a link, so the value written here must be a full URI.
            Hyperlink hlDisplay = new Hyperlink
            {
                FontSize = fgField.ComponentFontSize,
                Margin = fgField.ComponentMargin,
            };

            fgField.ViewControl = hlDisplay;


            Grid MainGrid = new Grid() { Padding = new Thickness(5, 5, 5, 5) };
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(lblLabel, 0);
            MainGrid.Children.Add(lblLabel);
            Grid.SetRow(hlDisplay, 1);
            MainGrid.Children.Add(hlDisplay);

            return MainGrid;
        }
        #endregion

        /// <summary>
        /// Function to create the colour <paramref name="cBack"/> and text <paramref name="strText" /> for the
        /// digital/floating action buttons.
        /// </summary>
        /// <param name="bButton"> The button to populate with material icon font text.</param>
        /// <param name="strText"> The text/uncide for the material font icon.</param>
        /// <param name="strImage"> The image file for the button icon (empty for none).</param>
        /// <param name="cBack"> The colour for the button.</param>
        private void CreateFAB(SfButton bButton, string strText, string strImage, Color cBack)
        {
            try
            {
                // PositionProportional makes 0.95,0.95 fractions of the parent, near the
                // bottom-right corner, while the 80 by 80 size stays absolute.
                AbsoluteLayout.SetLayoutBounds(bButton, new Rectangle(0.95, 0.95, 80, 80));
                AbsoluteLayout.SetLayoutFlags(bButton, AbsoluteLayoutFlags.PositionProportional);

                bButton.BackgroundColor = cBack;
                bButton.FontAttributes = FontAttributes.Bold;
                // A font size of 40 fills half the 80-unit button, leaving room around a single
                // icon glyph.
                bButton.FontSize = 40;
                bButton.Text = strText;
                // Any strImage other than string.Empty is loaded as an image file and shown as the
                // button icon.
                if (strImage != string.Empty)
                {
                    bButton.ImageSource = ImageSource.FromFile(strImage);
                    bButton.ShowIcon = true;
                }
                bButton.WidthRequest = 80;
                bButton.HeightRequest = 80;
                // Half of the 80 width gives a radius of 40, which makes the button a circle.
                bButton.CornerRadius = bButton.WidthRequest / 2;
            }
            catch (Exception exc)
            {
                DebugLog.ManageExceptions(exc);
            }
        }
        #endregion

        /// <summary>
        /// Shared by all DynamicFormGen instances and by DebugLog. It is null until assigned, and
        /// DebugLog writes nothing while it is null.
        /// </summary>
        private static SQLiteAsyncConnection m_sacSqLiteConnection = null;
        /// <summary>
        /// Each converter is a single shared instance reused by every binding rather than created
        /// per field.
        /// </summary>
        private static TimeConverter ms_TimeConverter = new TimeConverter();
        private static ByteToImageFieldConverter ms_ImageConverter = new ByteToImageFieldConverter();

        #region Attached Object Definitions
        /// <summary>
        /// Attribute for defining all relevant information about a form.
        /// </summary>
        public class FormDetailsAttribute : Attribute
        {
            /// <summary>
            /// The name of the form.
            /// </summary>
            public string FormName { get;set; } = string.Empty;
            /// <summary>
            /// The actual display title on/above the Dynamic Form.
            /// </summary>
            public string Title { get; set; } = string.Empty;

            /// <summary>
            /// The tab display title on the side of the Dynamic Form.
            /// </summary>
            public string TabTitle { get; set; } = string.Empty;
            /// <summary>
            /// The icon associated with the tab for the form. This is purely used for the Dynamic Form and this is
            /// not defining the emplorer list item icon displayed in the Files Upload & Review (FUR) screen.
            /// </summary>
            public string TabIcon { get; set; } = string.Empty;
            /// <summary>
            /// The unicode for the tab form icon. This is used to set the icon for the form tab and also the emplorer
            /// list item icon displayed in the Files Upload & Review (FUR) screen.
            /// </summary>
            public int TabIconUnicode { get; set; } = 0;

            /// <summary>
            /// Creates an Attribute for defining all relevant information about a form.
            /// </summary>
            /// <param name="strFormName"> The name for the form.</param>
            /// <param name="strTitle">   The actual display title on/above the Dynamic Form.</param>
            /// <param name="strTabTitle"> The tab display title on the side of the Dynamic Form.</param>
            /// <param name="strTabIcon"> The icon associated with the tab for the form. This is purely used for the Dynamic Form and this is
            /// not defining the emplorer list item icon displayed in the Files Upload & Review (FUR) screen.</param>
            /// <param name="intTabIconUnicode">The unicode for the tab form icon. This is used to set the icon for the form tab and also the emplorer
            /// list item icon displayed in the Files Upload & Review (FUR) screen.</param>
            public FormDetailsAttribute(string strFormName, string strTitle, string strTabTitle, string strTabIcon, int intTabIconUnicode)
            {
                this.FormName = strFormName;
                this.Title = strTitle;
                this.TabTitle = strTabTitle;
                this.TabIcon = strTabIcon;
                this.TabIconUnicode = intTabIconUnicode;
            }
        }
        /// <summary>
        /// Attribute for defining all relevant information about Property in a form.
        /// </summary>
        public class FormGeneratorAttribute : Attribute
        {
            /// <summary>
            /// The label - this is always on top of a component.
            /// </summary>
            public string LabelContent
            {
                // The asterisk is added when the label is read, so the setter stores the bare
                // label and the constructors may set Required after LabelContent. Writing the read
                // value back stores the asterisk, and a second one is then added on the next read.
                get
                {
                    if (Required)
                        return m_strLabelContent + "*";
                    else
                        return m_strLabelContent;
                }
                set { m_strLabelContent = value; }
            }
            private string m_strLabelContent = "";

            /// <summary>
            /// The radio button labels when radio button.
            /// </summary>
            public List<string> RadioButtonLabels = new List<string>();
            /// <summary>
            /// The variable field legnth of a text entry component.
            /// </summary>
            public int VariableLength { get; set; } = 0;
            /// <summary>
            /// The component type.
            /// </summary>
            public ComponentTypeEnum Type { get; set; } = ComponentTypeEnum.ShortString;
            /// <summary>
            /// The order of the component on dynamic form.
            /// </summary>
            public int Order { get; set; } = 0;
            /// <summary>
            /// Whether an input is required for the component.
            /// </summary>
            public bool Required { get; set; } = false;
            /// <summary>
            /// Whether the variable legnth field actually has a variable length.
            /// </summary>
            public bool IsVariableLength { get; set; } = false;
            /// <summary>
            /// The date format.
            /// </summary>
            public string DateFormat { get; set; } = "dd/MM/yyyy";
            /// <summary>
            /// The date time format.
            /// </summary>
            public string DateTimeFormat { get; set; } = "dd/MM/yyyy hh:mm:ss tt";
            /// <summary>
            /// The time format.
            /// </summary>
            public string TimeFormat { get; set; } = "hh:mm:ss tt";
            /// <summary>
            /// Whether the component is active and readable (but not editable).
            /// To allow the saving of values/readability in the component this should be set to true. However
            /// for some cases (such as the view switcher), this should remain false to allow others to save
            /// this value and not interfere with the stream.
            /// </summary>
            public bool Enabled { get; set; } = true;
            /// <summary>
            /// The label font attribute.
            /// </summary>
            public FontAttributes LabelFontAttribute { get; set; } = FontAttributes.Bold;
            /// <summary>
            /// The label font size.
            /// </summary>
            public int LabelFontSize { get; set; } = 15;
            /// <summary>
            /// The component font size.
            /// </summary>
            public int ComponentFontSize { get; set; } = 15;
            /// <summary>
            /// The label margin.
            /// </summary>
            public Thickness LabelMargin { get; set; } = new Thickness(5,0,5,0);
            /// <summary>
            /// The component margin.
            /// </summary>
            public Thickness ComponentMargin { get; set; } = new Thickness(5, 0, 5, 0);

            /// <summary>
            /// The place holder.
            /// </summary>
            public string PlaceHolder { get; set; } = "";
            /// <summary>
            /// The auto complete select mode.
            /// </summary>
            public MultiSelectMode AutoCompleteSelectMode = MultiSelectMode.Delimiter;

            //The above options do not apply to all compononets. The Radio Buttons have their own respective
            //display settings.

            /// <summary>
            /// The signature height
            /// </summary>
            public int SignatureHeight { get; set; } = 200;

            /// <summary>
            /// The PDF viewer height
            /// </summary>
            public int PDFViewerHeight { get; set; } = 300;
            /// <summary>
            /// The file picker height
            /// </summary>
            public int FilePickerHeight { get; set; } = 100;

            /// <summary>
            /// A default Constructor to be used when necessary.
            /// </summary>
            public FormGeneratorAttribute()
            {

            }

            /// <summary>
            /// Constructor for the Attribute to define properties of the custom
            /// forms component. Normally used for AutoComplete fields.
            /// </summary>
            /// <param name="ctType"> The component type.</param>
            /// <param name="strLabel">  The label defining the component.</param>
            /// <param name="intOrder"></param>
            /// <param name="blnRequired"> Whether or not the form component required input (required fields).</param>
            /// <param name="msmSelectMode"> The type to select mode to set when using AutoCompleteField.</param>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool blnRequired, MultiSelectMode msmSelectMode)
            {
                this.Type = ctType;
                this.LabelContent = strLabel;
                this.Order = intOrder;
                this.Required = blnRequired;
                this.AutoCompleteSelectMode = msmSelectMode;
            }

            /// <summary>
            /// Constructor for the Attribute to define properties of the custom
            /// forms component.
            /// </summary>
            /// <param name="ctType"> The component type.</param>
            /// <param name="strLabel">  The label defining the component.</param>
            /// <param name="intOrder"></param>
            /// <param name="blnRequired"> Whether or not the form component required input (required fields).</param>
            /// <param name="blnEnabled"> Whether or not the form component is enabled or disabled.</param>
            /// <param name="intVariableLength"> The variable length of the string.</param>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool blnRequired, bool blnEnabled, int intVariableLength)
            {
                this.Type = ctType;
                this.LabelContent = strLabel;
                this.Order = intOrder;
                this.Required = blnRequired;
                this.Enabled = blnEnabled;
                this.VariableLength = intVariableLength;
            }

            /// <summary>
            /// Constructor for the Attribute to define properties of the custom
            /// forms component.
            /// This is to be used with radio buttons (therefore label is actually the heading
            /// of the form component radio buttons.) Required fields is still applicable.
            /// </summary>
            /// <param name="ctType"> The component type.</param>
            /// <param name="strLabel">  The label defining the component.</param>
            /// <param name="intOrder"></param>
            /// <param name="blnRequired"> Whether or not the form component required input (required fields).</param>
            /// <param name="lstRadioButtons"> The radio button lables).</param>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool blnRequired, params string[] lstRadioButtons)
            {
                // A call with exactly one trailing string binds to the placeholder constructor,
                // because C# prefers a normal-form match over a params expansion. A radio group
                // with a single label must therefore pass an explicit string array. Passing no
                // labels gives an empty list.
                this.Type = ctType;
                this.LabelContent = strLabel;
                this.RadioButtonLabels = lstRadioButtons.ToList();
                this.Order = intOrder;
                this.Required = blnRequired;
            }

            /// <summary>
            /// Constructor for the Attribute to define properties of the custom forms component.
            /// Required fields is still applicable.
            /// </summary>
            /// <param name="ctType"> The component type.</param>
            /// <param name="strLabel">  The label defining the component.</param>
            /// <param name="intOrder"></param>
            /// <param name="blnRequired"> Whether or not the form component required input (required fields).</param>
            /// <param name="strPlaceholder"> The placeholder for the component.</param>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool blnRequired, string strPlaceholder)
            {
                // This is also the overload chosen when a single trailing string is given, so that
                // string becomes PlaceHolder rather than a radio label.
                this.Type = ctType;
                this.LabelContent = strLabel;
                this.Order = intOrder;
                this.Required = blnRequired;
                this.PlaceHolder = strPlaceholder;
            }
        }

        /// <summary>
        /// Attriubte used to define the header of a list within the DataGrid for
        /// viewing files within the folder of that data row.
        /// </summary>
        public class ListGeneratorAttribute : Attribute
        {
            /// <summary>
            /// The header.
            /// </summary>
            public string Header { get; set; }
            /// <summary>
            /// The header font attribute.
            /// </summary>
            public FontAttributes HeaderFontAttribute { get; set; } = FontAttributes.Bold;
            /// <summary>
            /// The header font size.
            /// </summary>
            public int HeaderFontSize { get; set; } = 15;
            /// <summary>
            /// The item font attribute.
            /// </summary>
            public FontAttributes ItemFontAttribute { get; set; } = FontAttributes.None;
            /// <summary>
            /// The item font size.
            /// </summary>
            public int ItemFontSize { get; set; } = 15;
            /// <summary>
            /// The type.
            /// </summary>
            public ListItemTypeEnum Type { get; set; } = ListItemTypeEnum.Label;
            /// <summary>
            /// The date format.
            /// </summary>
            public string DateFormat { get; set; } = "dd/MM/yyyy hh:mm:ss tt";
            /// <summary>
            /// Whether is is visible i.e. shows on Data Grid
            /// </summary>
            public bool Visible { get; set; } = true;
            /// <summary>
            /// Default constructor used to allow for other default values to be used
            /// for the remaining fields.
            /// </summary>
            public ListGeneratorAttribute()
            {
            }

            /// <summary>
            /// Constructor for the attribute to define and create a single list item field. The rest of the fields will
            /// have default values.
            /// </summary>
            /// <param name="strHeader">The header of the list item field.</param>
            /// <param name="litType">The type of the list item to be created for the entry to be displayed on the list.</param>
            /// <param name="blnVisible">Whether the item is visible on the datagrid or not.</param>
            public ListGeneratorAttribute(string strHeader, ListItemTypeEnum litType, bool blnVisible)
            {
                Header = strHeader;
                Type = litType;
                Visible = blnVisible;
            }
        }

        /// <summary>
        /// To be used with above ListGeneratorAttribute for DataGridGroupingColumns (i.e. instead of
        /// having a header and everything else, you get a data grid with grouping as normal.)
        /// We will parse one DataGridGroupByColumnAttribute and provide the appropiate grouping colum header.
        /// </summary>
        public class DataGridGroupByColumnAttribute : Attribute
        {
            /// <summary>
            /// Default constructor.
            /// </summary>
            public DataGridGroupByColumnAttribute()
            {
            }
        }

        /// <summary>
        /// Class used for the Form Generator Attribute to define additional properties
        /// required for Auto Complete Fields (i.e. which list to get and what field to get).
        /// </summary>
        public class LookUpListAttribute : Attribute
        {
            /// <summary>
            /// The attribute type of the list being retrieved.
            /// </summary>
            public Type ListType = null;
            /// <summary>
            /// The table name of the list to retrieve for the auto-complete field.
            /// </summary>
            public string AutoCompleteListTableName = string.Empty;
            /// <summary>
            /// The value field from the list to retrieve for the auto-complete field.
            /// </summary>
            public string AutoCompleteListTableField = string.Empty;
            /// <summary>
            /// The value field to display from the list to retrieve for the auto-complete field.
            /// </summary>
            public string AutoCompleteListTableDisplayField = string.Empty;

            /// <summary>
            /// An empty default constructor.
            /// </summary>
            public LookUpListAttribute()
            {
            }

            /// <summary>
            /// A constructor of the attribute with parameters to set the list type, table name and field
            /// to retrieve for the Auto Complete Field.
            /// </summary>
            /// <param name="tType"> The type of the list of type attribute.</param>
            /// <param name="strTable">  The list table name.</param>
            /// <param name="strFieldName"> The field to retrieve.</param>
            public LookUpListAttribute(Type tType, string strTable, string strFieldName)
            {
                // With no display field given, the value field is also the one displayed.
                this.ListType = tType;
                this.AutoCompleteListTableName = strTable;
                this.AutoCompleteListTableField = strFieldName;
                this.AutoCompleteListTableDisplayField = strFieldName;
            }
            /// <summary>
            /// A constructor of the attribute with parameters to set the list type, table name, field
            /// to retrieve and display field for the Auto Complete Field.
            /// </summary>
            /// <param name="tType"> The type of the list of type attribute.</param>
            /// <param name="strTable">  The list table name.</param>
            /// <param name="strFieldName"> The field to retrieve.</param>
            /// <param name="strDisplayField"> The field to display.</param>
            public LookUpListAttribute(Type tType, string strTable, string strFieldName, string strDisplayField)
            {
                // The display field can differ from the stored value field, for example showing a
                // name while storing a code.
                this.ListType = tType;
                this.AutoCompleteListTableName = strTable;
                this.AutoCompleteListTableField = strFieldName;
                this.AutoCompleteListTableDisplayField = strDisplayField;
            }
        }

        /// <summary>
        /// Attribute class which is used to define a multi field data combination operation.
        /// </summary>
        public class DataCombineAttribute : Attribute
        {
            /// <summary>
            /// The string array list continaing the name of all the properties to combine.
            /// </summary>
            public string[] Properties {get;set;}

            /// <summary>
            /// The combination type.
            /// </summary>
            public CombineEnum CombinationType { get; set; } = CombineEnum.Addition;

            /// <summary>
            /// Constructor for this attribute class.
            /// </summary>
            /// <param name="eCombinationType"> The combination type to complete.</param>
            /// <param name="arrProperties"> The array string list of properties that need to be combined.</param>
            public DataCombineAttribute(CombineEnum eCombinationType, params string[] arrProperties)
            {
                // The property names are kept in the order given.
                this.Properties = arrProperties;
                this.CombinationType = eCombinationType;
            }
        }
        #endregion

        #region Custom Event Arguments

        /// <summary>
        /// Class used to define the Dynamic Form Generator System Event Args.
        /// </summary>
        public class FormGenArgs : EventArgs
        {
            /// <summary>
            /// The form name associated with the event.
            /// </summary>
            public string FormName { get; set; }

            /// <summary>
            /// Constructor for the class.
            /// </summary>
            /// <param name="strFormName">The form name.</param>
            public FormGenArgs(string strFormName)
            {
                this.FormName = strFormName;
            }
        }

        /// <summary>
        /// Class used to define the types of Dynamic Form Generator Events dealing with individual form fields.
        /// </summary>
        public class FormGenFieldArgs : EventArgs
        {
            /// <summary>
            /// The form field associated with the event.
            /// </summary>
            public FormGenField Field { get; set; }

            /// <summary>
            /// Constructor for the class.
            /// </summary>
            /// <param name="fgField">The form field.</param>
            public FormGenFieldArgs(FormGenField fgField)
            {
                this.Field = fgField;
            }
        }
        #endregion

        #region Custom DataGrid Styling Definitions

        /// <summary>
        /// Default DataGrid Styling.
        /// </summary>
        public class DefaultStyle : DataGridStyle
        {
            /// <summary>
            /// Constructor for the style definition class.
            /// </summary>
            public DefaultStyle()
            {
            }

            /// <summary>
            /// Default column horizitional gridlines visibility - all rows.
            /// </summary>
            /// <returns></returns>
            public override GridLinesVisibility GetGridLinesVisibility()
            {
                // Only horizontal lines are drawn, between rows.
                return GridLinesVisibility.Horizontal;
            }
        }

        /// <summary>
        /// Dark Style Datagrid Definition
        /// </summary>
        public class DarkStyle : DataGridStyle
        {
            /// <summary>
            /// Constructor for the dark style class.
            /// </summary>
            public DarkStyle()
            {
            }

            /// <summary>
            /// Getter for the overriden header background color.
            /// </summary>
            /// <returns>Black</returns>
            public override Xamarin.Forms.Color GetHeaderBackgroundColor()
            {
                return Color.Black;
            }

            /// <summary>
            /// Getter for the overriden header foreground color.
            /// </summary>
            /// <returns>White</returns>
            public override Xamarin.Forms.Color GetHeaderForegroundColor()
            {
                return Color.White;
            }

            /// <summary>
            /// Getter for the overriden record background color.
            /// </summary>
            /// <returns>Black</returns>
            public override Xamarin.Forms.Color GetRecordBackgroundColor()
            {
                return Color.Black;
            }

            /// <summary>
            /// Getter for the overriden record foreground color.
            /// </summary>
            /// <returns>White</returns>
            public override Xamarin.Forms.Color GetRecordForegroundColor()
            {
                return Color.White;
            }

            /// <summary>
            /// Getter for the overriden row selection background color.
            /// </summary>
            /// <returns>LightGray</returns>
            public override Xamarin.Forms.Color GetSelectionBackgroundColor()
            {
                return Color.LightGray;
            }

            /// <summary>
            /// Getter for the overriden selected row foreground color.
            /// </summary>
            /// <returns>White</returns>
            public override Xamarin.Forms.Color GetSelectionForegroundColor()
            {
                return Color.White;
            }

            /// <summary>
            /// Getter for the overriden group summary background color.
            /// </summary>
            /// <returns>FromRgb(2, 2, 2)</returns>
            public override Xamarin.Forms.Color GetCaptionSummaryRowBackgroundColor()
            {
                // Nearly black (2,2,2), so group captions are only one shade apart from the black
                // records.
                return Color.FromRgb(2, 2, 2);
            }

            /// <summary>
            /// Getter for the overriden border color.
            /// </summary>
            /// <returns>LightGray</returns>
            public override Xamarin.Forms.Color GetBorderColor()
            {
                return Color.LightGray;
            }

            /// <summary>
            /// Getter for the overriden alternating rows background color.
            /// </summary>
            /// <returns>Black</returns>
            public override Xamarin.Forms.Color GetAlternatingRowBackgroundColor()
            {
                // This matches GetRecordBackgroundColor, so rows do not visibly alternate in the
                // dark style.
                return Color.Black;
            }

            /// <summary>
            /// Default column horizitional gridlines visibility - all rows.
            /// </summary>
            /// <returns></returns>
            public override GridLinesVisibility GetGridLinesVisibility()
            {
                return GridLinesVisibility.Horizontal;
            }
        }
        #endregion

        #region DG_FormGen
        /// <summary>
        /// Specific Converter overrides for the dyanmic form generation binding property value converters.
        /// </summary>
        public class ObjectToPropertyFieldConverter : IValueConverter
        {
            /// <summary>
            /// Converter for object to property control to avoid DG01 error messages.
            /// Does not affect the actual value and value setter.
            /// </summary>
            /// <param name="value">The bound value.</param>
            /// <param name="targetType">The bound target type.</param>
            /// <param name="parameter">This is always null, so is not used.</param>
            /// <param name="culture">The culture.</param>
            /// <returns> The bound value.</returns>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
            /// <summary>
            /// Converter for object to property control to avoid DG01 error messages.
            /// Does not affect the actual value and value setter.
            /// </summary>
            /// <param name="value">The bound value.</param>
            /// <param name="targetType">The bound target type.</param>
            /// <param name="parameter">This is always null, so is not used.</param>
            /// <param name="culture">The culture.</param>
            /// <returns> The bound value.</returns>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        /// <summary>
        /// Specific Converter overrides for the dyanmic form generation binding property value converters.
        /// </summary>
        public class ByteToPDFFieldConverter : IValueConverter
        {
            /// <summary>
            /// Writes the bytes to temp.pdf and returns the FileStream still open; the binding
            /// target owns closing it. A null value produces an empty file.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Create PDF Stream.
                string path = System.IO.Path.GetTempPath();
                // All three byte-to-PDF converters use the same temp.pdf path, so each conversion
                // replaces the file written by the previous one, whichever converter wrote it.
                string fileName = System.IO.Path.Combine(path, "temp.pdf");
                if (File.Exists(fileName)) File.Delete(fileName);
                FileStream fs = new FileStream(fileName, FileMode.Create);

                try
                {
                    if (value != null)
                    {
                        byte[] arrBuffer = (byte[])value;
                        for (int i = 0; i < arrBuffer.Length; i++)
                        {
                            fs.WriteByte(arrBuffer[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }

                return fs;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // One-way only: the bytes cannot be rebuilt from a stream.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Specific Converter overrides for the dyanmic form generation binding property value converters.
        /// </summary>
        public class ByteToUriConverter : IValueConverter
        {
            /// <summary>
            /// Returns the file path instead of a stream, so the target opens the file itself.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Create PDF Stream.
                string path = System.IO.Path.GetTempPath();
                string fileName = System.IO.Path.Combine(path, "temp.pdf");
                if (File.Exists(fileName)) File.Delete(fileName);
                FileStream fs = new FileStream(fileName, FileMode.Create);

                try
                {
                    if (value != null)
                    {
                        byte[] arrBuffer = (byte[])value;
                        for (int i = 0; i < arrBuffer.Length; i++)
                        {
                            fs.WriteByte(arrBuffer[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
                // The stream is disposed before returning, so the file is flushed and closed and
                // other code can open it by path.
                fs.Dispose();

                return fileName;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Specific Converter overrides for the dyanmic form generation binding property value converters.
        /// </summary>
        public class ByteToPDFImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // This viewer is created only to render the document and is never added to a page.
                Syncfusion.SfPdfViewer.XForms.SfPdfViewer pdfViewerControl = new Syncfusion.SfPdfViewer.XForms.SfPdfViewer();
                ImageSource imageSource = null;
                // Create PDF Stream.
                string path = System.IO.Path.GetTempPath();
                string fileName = System.IO.Path.Combine(path, "temp.pdf");
                if (File.Exists(fileName)) File.Delete(fileName);
                FileStream fs = new FileStream(fileName, FileMode.Create);

                try
                {
                    if (value != null)
                    {
                        byte[] arrBuffer = (byte[])value;
                        for (int i = 0; i < arrBuffer.Length; i++)
                        {
                            fs.WriteByte(arrBuffer[i]);
                        }

                        pdfViewerControl.LoadDocument(fs);
                        // The export runs when the image source is read, not here, and renders
                        // page index 0, the first page.
                        imageSource = ImageSource.FromStream(() => pdfViewerControl.ExportAsImage(0));
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }

                // Returns null when value is null, or when loading fails and the error has been
                // logged.
                return imageSource;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Specific Converter overrides for the dyanmic form generation binding property value converters.
        /// </summary>
        public class ByteToImageFieldConverter : IValueConverter
        {
            /// <summary>
            /// Converter for byte[] to image stream.
            /// </summary>
            /// <param name="value">The bound value.</param>
            /// <param name="targetType">The bound target type.</param>
            /// <param name="parameter">This is always null, so is not used.</param>
            /// <param name="culture">The culture.</param>
            /// <returns> The bound value as image (from file or stream).</returns>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                ImageSource image = null;
                try
                {
                    if (value != null)
                    {
                        var imageAsBytes = value as byte[];
                        // Each read of the source creates a fresh MemoryStream over the same
                        // array, so the image can be reloaded without reusing a stream that has
                        // already been read.
                        image = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));

                    }
                }
                catch (Exception)
                {

                }
                // Returns null for a null value or a failed conversion; the failure is not logged.
                return image;
            }
            /// <summary>
            /// Converting an image back to bytes is not supported.
            /// </summary>
            /// <param name="value">The bound value.</param>
            /// <param name="targetType">The bound target type.</param>
            /// <param name="parameter">This is always null, so is not used.</param>
            /// <param name="culture">The culture.</param>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Specific Converter overrides for the dyanmic form generation binding property value converters.
        /// </summary>
        public class ByteToStreamFieldConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                Stream stream = null;
                if (value != null)
                {
                    byte[] arrBuffer = (byte[])value;
                    // MemoryStream wraps the array without copying, so later changes to the bound
                    // array show through. A null value stays null.
                    stream = new MemoryStream(arrBuffer);
                }
                return stream;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Specific Converter overrides for the dyanmic form generation binding property value converters.
        /// </summary>
        public class ObjectCombineFieldConverter : IValueConverter
        {
            /// <summary> Private holder for the binding objects (the fields which will be used to do calculations). </summary>
            private BindableObject[] m_arrBindingObjects;

            /// <summary> Private holder for the access/calcationcombine type for the fields. </summary>
            private CombineEnum m_ceCombineType = CombineEnum.Addition;

            /// <summary>
            /// The constructor for the convert class.
            /// </summary>
            /// <param name="arrBindingObjects">  The array of bindable objects (i.e. the fields.)/param>
            /// <param name="ceCombineType"> The type of mathematical combination to perform.</param>
            public ObjectCombineFieldConverter(BindableObject[] arrBindingObjects, CombineEnum ceCombineType)
            {
                m_arrBindingObjects = arrBindingObjects;
                m_ceCombineType = ceCombineType;
            }

            /// <summary>
            /// Converter method for object to the actual object.
            /// Does not affect the actual bindable value and value setter.
            /// 
            /// This avoids the DG01 error messages.
            /// </summary>
            /// <param name="value">The bound value.</param>
            /// <param name="targetType">The bound target type.</param>
            /// <param name="parameter">This is always null, so is not used.</param>
            /// <param name="culture">The culture.</param>
            /// <returns> The bound value.</returns>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Passes the value straight through in both directions; the stored fields and
                // combine type do not change it.
                return value;
            }

            /// <summary>
            /// Converter method for combining an object.
            /// Does not affect the actual bindable value and value setter.
            /// 
            /// This avoids the DG01 error messages.
            /// </summary>
            /// <param name="value">The bound value.</param>
            /// <param name="targetType">The bound target type.</param>
            /// <param name="parameter">This is always null, so is not used.</param>
            /// <param name="culture">The culture.</param>
            /// <returns> The bound value.</returns>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }

            private object CombineValues()
            {
                object objOutcome = null;

                switch(m_ceCombineType)
                {
                    case CombineEnum.Addition:
                        break;
                    case CombineEnum.Subtraction:
                        break;
                    case CombineEnum.Division:
                        break;
                    case CombineEnum.Multiplication:
                        break;
                    case CombineEnum.Difference:
                        break;
                    
                }

                return objOutcome;
            }
        }

        /// <summary>
        /// Convert the times to days: Used for checking the submission status of the datagrid.
        /// </summary>
        public class DateDifferenceFieldConverter : IValueConverter
        {
            /// <summary> Date Time of the Date1. </summary>
            private DateTime m_dtDate1;

            /// <summary> Date Time of the Date2. </summary>
            private DateTime m_dtDate2;

            /// <summary>
            /// The constructor for the convert class.
            /// </summary>
            /// <param name="dtDate1"> The earlier date of the difference.</param>
            /// <param name="dtDate2"> The later date of the difference.</param>
            public DateDifferenceFieldConverter(DateTime dtDate1, DateTime dtDate2)
            {
                // The dates are fixed at construction, so every binding that uses this instance
                // shows the same span.
                m_dtDate1 = dtDate1;
                m_dtDate2 = dtDate2;
            }

            /// <summary>
            /// Converter method for binding to the datagrid which returns the time span between the
            /// two dates given to the constructor.
            /// </summary>
            /// <param name="value">The bound value.</param>
            /// <param name="targetType">The bound target type.</param>
            /// <param name="parameter">This is always null, so is not used.</param>
            /// <param name="culture">The culture.</param>
            /// <returns> The difference of the two dates.</returns>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The bound value is ignored; the result is dtDate2 minus dtDate1 as a TimeSpan.
                // If dtDate2 is three days after dtDate1, the result is 3.00:00:00, and it is
                // negative when dtDate1 is the later date.
                return m_dtDate2 - m_dtDate1;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return m_dtDate2 - m_dtDate1;
            }
        }

        /// <summary>
        /// Formats the group captions of the datagrid with a given format.
        /// </summary>
        public partial class GroupFormatStringConverter : IValueConverter
        {
            /// <summary> Format of the date </summary>
            private string Format = "dd/MM/yyyy";

            /// <summary>
            /// The constructor for the convert class.
            /// </summary>
            /// <param name="strFormat"> The format to use.</param>
            public GroupFormatStringConverter(string strFormat)
            {
                // Replaces the dd/MM/yyyy default for this instance only.
                Format = strFormat;
            }
        }
        #endregion
    }
}
