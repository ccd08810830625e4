/*
 * Builds Xamarin.Forms screens by reflection over one SQLite-mapped object. These are a tab whose
 * data grid lists stored rows, an entry form whose controls are two-way bound to the object's
 * properties, and a read-only view of a tapped row. Nested attributes on the object's class and
 * properties choose the titles, labels, control kinds, grid columns and lookup tables. Rows flow
 * from SQLite through GetList into the shared List collection and the grid; a tap stores
 * SelectedItem, edit copies it into SourceObject, and Save flushes signature pads before writing
 * SourceObject with InsertOrReplace. Host code must run InitialiseForm and LookUpLists before
 * SetUpDataEntryForm, because commands and lookup sources are copied into controls when those
 * controls are built.
 */
using Plugin.Settings;
using SQLite;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syncfusion.XForms.Buttons;
using SignaturePad.Forms;
using System.Windows.Input;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.XForms.TabView;
using Syncfusion.SfNavigationDrawer.XForms;

namespace SOLMEREX.Form_Creator
{
    /// <summary>
    /// One instance serves one record type. It owns the SQLite connection, the List collection and
    /// every view it builds, and it raises events so the host page decides what to show when a row
    /// is tapped, added or edited.
    /// </summary>
    public class FormGen : INotifyPropertyChanged
    {
        /// <summary>
        /// Order matters here. SourceObject and the connection string must be set before
        /// InitialiseSQLite, which creates the table from SourceObject's type, and ErrorLogging
        /// then receives that same connection so later failures can be stored. The form details
        /// come from a FormDetailsAttribute on the object's class; when the class has none, the
        /// name, titles and icon keep their empty or zero defaults.
        /// </summary>
        public FormGen(object oObject, string strSQliteConnection)
        {
            SourceObject = oObject;
            SQLiteDatabaseConnection = strSQliteConnection;
            InitialiseSQLite();
            ErrorLogging.Initialise(m_sacSqLiteConnection);
            
            // The attribute is looked up on the runtime type of the passed object, not on a
            // declared type, so a subclass instance reads the subclass's attribute.
            FormDetailsAttribute fdaDetails = (FormDetailsAttribute)SourceObject.GetType().GetCustomAttribute(typeof(FormDetailsAttribute));
            
            if (fdaDetails != null) {
                FormName = fdaDetails.FormName;
                Title = fdaDetails.Title;
                TabTitle = fdaDetails.TabTitle;
                TabIconFont = fdaDetails.TabIcon;
                TabIconUnicode = fdaDetails.TabIconUnicode;
            }
        }

        /// <summary>
        /// Same setup as the attribute-driven constructor, but the caller supplies the names
        /// directly. TabIconUnicode is not among the arguments, so it stays 0 unless the caller
        /// assigns the field afterwards, before CreateNavItem builds the drawer icon.
        /// </summary>
        public FormGen(string strFormName, string strTitle, string strTabTitle, string strTabIconFont, object oObject, string strSQliteConnection)
        {
            SourceObject = oObject;
            SQLiteDatabaseConnection = strSQliteConnection;
            InitialiseSQLite();
            ErrorLogging.Initialise(m_sacSqLiteConnection);

            FormName = strFormName;
            Title = strTitle;
            TabTitle = strTabTitle;
            TabIconFont = strTabIconFont;
        }

        /// <summary>
        /// Class-level attribute read by the first FormGen constructor; its five values map one to
        /// one onto FormName, Title, TabTitle, TabIconFont and TabIconUnicode.
        /// </summary>
        public class FormDetailsAttribute : Attribute
        {
            public string FormName { get; set; } = string.Empty;
            public string Title { get; set; } = string.Empty;
            public string TabTitle { get; set; } = string.Empty;
            public string TabIcon { get; set; } = string.Empty;
            public int TabIconUnicode { get; set; } = 0;

            public FormDetailsAttribute(string strFormName, string strTitle, string strTabTitle, string strTabIcon, int intTabIconUnicode)
            {
                FormName = strFormName;
                Title = strTitle;
                TabTitle = strTabTitle;
                TabIcon = strTabIcon;
                TabIconUnicode = intTabIconUnicode;
            }
        }

        /// <summary>
        /// Per-property attribute that tells CreateComponent and CreateViewComponent which control
        /// to build and how to style it. A property without it makes those builders throw on
        /// atr.Type; the exception is caught and logged, so the entry form gets an empty Grid row
        /// and the view form leaves the row out.
        /// </summary>
        public class FormGeneratorAttribute : Attribute
        {
            public ComponentTypeEnum Type { get; set; } = ComponentTypeEnum.ShortString;

            /// <summary>
            /// Holds the label exactly as given; the required marker is added only when
            /// LabelContent is read.
            /// </summary>
            public string m_strLabelContent = "";

            /// <summary>
            /// Computed on every read, so the asterisk follows Required whatever order the two are
            /// set in: a label "Name" with Required true reads back as "Name*", and with Required
            /// false as "Name".
            /// </summary>
            public string LabelContent {
                get
                {
                    if (Required == true)
                        return m_strLabelContent + "*";
                    else
                        return m_strLabelContent;
                }
                set
                {
                    m_strLabelContent = value;
                }
            }

            /// <summary>
            /// Radio button texts in display order. CreateRadioQuestion creates one SfRadioButton
            /// per entry, and the checked button's text becomes the bound string value, so these
            /// strings are what ends up stored.
            /// </summary>
            public List<string> RadioButtonLabels = new List<string>();

            /// <summary>
            /// Read as the maximum number of decimal digits by the Decimal, DecimalUpDown and
            /// Currency controls; the default 0 allows whole numbers only.
            /// </summary>
            public int VariableLength { get; set; } = 0;

            public int Order { get; set; } = 0;
            public bool Required { get; set; } = false;
            public bool IsVariableLength { get; set; } = false;
            /// <summary>
            /// Format strings handed to DatePicker, DateTimePicker and TimePicker. "hh" is a
            /// 12-hour clock and "tt" the AM/PM designator, so 14:05 shows as 02:05 with a PM
            /// marker.
            /// </summary>
            public string DateFormat { get; set; } = "dd/MM/yyyy";
            public string DateTimeFormat { get; set; } = "dd/MM/yyyy hh:mm:ss tt";
            public string TimeFormat { get; set; } = "hh:mm:ss tt";
            /// <summary>
            /// When false the built entry control is created disabled, so the bound value is shown
            /// on the entry form but cannot be changed there.
            /// </summary>
            public bool Enabled { get; set; } = true;
            public FontAttributes LabelFontAttribute { get; set; } = FontAttributes.Bold;
            public int LabelFontSize { get; set; } = 15;
            public int ComponentFontSize { get; set; } = 15;
            public Thickness LabelMargin { get; set; } = new Thickness(5,0,5,0);
            public Thickness ComponentMargin { get; set; } = new Thickness(5,0,5,0);
            public string PlaceHolder { get; set; } = "";

            /// <summary>
            /// Passed to SfAutoComplete.MultiSelectMode by CreateAutoCompleteList; only the
            /// constructor that takes a MultiSelectMode changes it from Delimiter.
            /// </summary>
            public MultiSelectMode AutoCompleteSelectMode = MultiSelectMode.Delimiter;

            /// <summary>
            /// Heights in device-independent units for the signature pad, the file picker buttons
            /// and the PDF viewers respectively.
            /// </summary>
            public int SignatureHeight { get; set; } = 200;

            public int FilePickerHeight { get; set; } = 100;

            public int PDFViewerHeight { get; set; } = 300;

            public FormGeneratorAttribute() {}

            /// <summary>
            /// Overload for autocomplete lookups that need a multi-select mode other than
            /// Delimiter.
            /// </summary>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool blnRequired, MultiSelectMode msmSelectMode)
            {
                Type = ctType;
                LabelContent = strLabel;
                Order = intOrder;
                Required = blnRequired;
                AutoCompleteSelectMode = msmSelectMode;
            }

            /// <summary>
            /// Overload that also sets Enabled and the decimal-digit limit; intVariableLength
            /// defaults to 0, so numeric controls built from it accept whole numbers unless told
            /// otherwise.
            /// </summary>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool blnRequired, bool blnEnabled, int intVariableLength = 0 )
            {
                Type = ctType;
                LabelContent = strLabel;
                Order = intOrder;
                Required = blnRequired;
                Enabled = blnEnabled;
                VariableLength = intVariableLength;
            }

            /// <summary>
            /// params overload for radio groups: the strings after the Required flag become
            /// RadioButtonLabels, so (RadioGroup, "Size", 3, true, "S", "M", "L") gives three
            /// buttons.
            /// </summary>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool blnRequired, params string[] lstRadioButtons )
            {
                Type = ctType;
                LabelContent = strLabel;
                RadioButtonLabels = lstRadioButtons.ToList();
                Order = intOrder;
                Required = blnRequired;
            }

            /// <summary>
            /// options takes precedence over components, and when both are null the list is empty:
            /// options null with components {"A","B"} yields ["A","B"].
            /// </summary>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool required = false, string defaultValue = "", string[] options = null, string[] components = null)
            {
                Type = ctType;
                LabelContent = strLabel;
                Order = intOrder;
                Required = required;
                RadioButtonLabels = (options ?? components ?? new string[0]).ToList();
            }

            public double StepValue { get; set; } = 1;

            /// <summary>
            /// Overload for text entries that show placeholder text while they are empty.
            /// </summary>
            public FormGeneratorAttribute(ComponentTypeEnum ctType, string strLabel, int intOrder, bool blnRequired, string strPlaceholder)
            {
                Type = ctType;
                LabelContent = strLabel;
                Order = intOrder;
                Required = blnRequired;
                PlaceHolder = strPlaceholder;
            }
        }

        /// <summary>
        /// Per-property attribute for list and grid columns. SetUpListView and SetUpDataGridView
        /// add a column only when it is present and Visible is true, and Type chooses the cell or
        /// column kind.
        /// </summary>
        public class ListGeneratorAttribute : Attribute
        {
            public string Header { get; set; }

            public FontAttributes HeaderFontAttribute { get; set; } = FontAttributes.Bold;
            public int HeaderFontSize { get; set; } = 15;
            public FontAttributes ItemFontAttribute { get; set; } = FontAttributes.None;
            public int ItemFontSize { get; set; } = 15;
            /// <summary>
            /// Label gives text, Date a date-time grid column, and Signature an image decoded from
            /// stored bytes; PDF has no case in either switch and falls through to the text
            /// default.
            /// </summary>
            public ListItemTypeEnum Type { get; set; } = ListItemTypeEnum.Label;
            public string DateFormat { get; set; } = "dd/MM/yyyy hh:mm:ss tt";
            public bool Visible { get; set; } = true;

            public ListGeneratorAttribute() { }

            /// <summary>
            /// Header and Type come from the arguments, while Visible keeps its default of true.
            /// </summary>
            public ListGeneratorAttribute(string strHeader, ListItemTypeEnum litType = ListItemTypeEnum.Label, bool isCritial = false, bool falseifEmpty = true)
            {
                Header = strHeader;
                Type = litType;
            }

            /// <summary>
            /// Overload that can hide a property from the list and grid by passing false for
            /// blnVisible.
            /// </summary>
            public ListGeneratorAttribute(string strHeader, ListItemTypeEnum litType, bool blnVisible)
            {
                Header = strHeader;
                Type = litType;
                Visible = blnVisible;
            }
            
        }

        /// <summary>
        /// Marker attribute with no data of its own.
        /// </summary>
        public class DataGridGroupByColumnAttribute : Attribute
        {
            public DataGridGroupByColumnAttribute() {}
        }

        /// <summary>
        /// Points an autocomplete property at another table. ListType is the row type SQLite maps
        /// results into, the table is queried with SELECT *, the field becomes SelectedValuePath
        /// and the display field becomes DisplayMemberPath.
        /// </summary>
        public class LookUpListAttribute : Attribute
        {
            public System.Type ListType = null;
            public string AutoCompleteListTableName = string.Empty;
            public string AutoCompleteListTableField = string.Empty;
            public string AutoCompleteListTableDisplayField = string.Empty;

            public LookUpListAttribute() { }

            /// <summary>
            /// Uses the same field for the stored value and the displayed text.
            /// </summary>
            public LookUpListAttribute(System.Type tType, string strTable, string strFieldName)
            {
                ListType = tType;
                AutoCompleteListTableName = strTable;
                AutoCompleteListTableField = strFieldName;
                AutoCompleteListTableDisplayField = strFieldName;
            }

            public LookUpListAttribute(System.Type tType, string strTable, string strFieldName, string strDisplayField)
            {
                ListType = tType;
                AutoCompleteListTableName = strTable;
                AutoCompleteListTableField = strFieldName;
                AutoCompleteListTableDisplayField = strDisplayField;
            }
        }

        /// <summary>
        /// Records which named properties to merge and how; CombinationType defaults to Addition
        /// when no kind is given.
        /// </summary>
        public class DataCombineAttribute : Attribute
        {
            public string[] Properties { get; set; }
            public CombineEnum CombinationType { get; set; } = CombineEnum.Addition;

            public DataCombineAttribute(CombineEnum eCombinationType, params string[] arrProperties)
            {
                Properties = arrProperties;
                CombinationType = eCombinationType;
            }
        }
        
        /// <summary>
        /// CreateComponent maps each value to one builder; Blob has no case there and renders as a
        /// short text entry. In CreateViewComponent, Date, Blob and PictureFilePicker fall to the
        /// plain label view.
        /// </summary>
        public enum ComponentTypeEnum
        {
            Boolean = 0,
            RadioGroup = 1,
            Number = 2,
            NumberUpDown = 3,
            Currency = 4,
            Decimal = 5,
            DecimalUpDown = 6,
            ShortString = 7,
            LargeString = 8,
            Blob = 9,
            AutoCompleteList = 10,
            Date = 11,
            DateTime = 12,
            Time = 13,
            Signature = 14,
            PDFFilePicker = 15,
            PictureFilePicker = 16
        }

        /// <summary>
        /// Chooses list cell and grid column kinds through CreateListComponent and
        /// CreateGridComponent.
        /// </summary>
        public enum ListItemTypeEnum
        {
            Label = 0,
            Date = 1,
            Signature = 2,
            PDF = 3
        }
        /// <summary>
        /// Page used for alerts. SetUpListView or SetUpDataGridView stores it, and InitialiseForm
        /// calls the latter, so one of them must run before Save, Delete, LoadMore or GetList try
        /// to show a message.
        /// </summary>
        public Page CurrentPage = null;
        public string FormName = String.Empty;
        /// <summary>
        /// Position of this form's tab in the SfTabView, recorded by InitialiseForm after the tab
        /// is added and read by CreateNavItem.
        /// </summary>
        public int NavIndex = 0;
        /// <summary>
        /// SetUpDataEntryForm replaces this scroll view and fills DataEntryFormView through the
        /// top, middle and bottom views with the title, the field grid and the buttons.
        /// </summary>
        public ScrollView DataEntryFormScrollView = new ScrollView();
        public ContentView DataEntryFormView = new ContentView();
        public ContentView FormTopContentView = new ContentView();
        public ContentView FormMiddleContentView = new ContentView();
        public ContentView FormBottomContentView = new ContentView();
        /// <summary>
        /// Replaced on each SetUpDataEntryForm call; it holds one Auto row per non-key property,
        /// and the row number doubles as the control's TabIndex.
        /// </summary>
        public Grid FormTable = new Grid();
        /// <summary>
        /// CancelCommand comes from the host through InitialiseForm and also runs after every Save;
        /// SaveCommand is created there. CreateFormButtons copies both into its buttons, so they
        /// must exist before the entry form is built.
        /// </summary>
        public Command CancelCommand = null;
        public Command SaveCommand = null;
        /// <summary>
        /// Pads created for the current entry form. Save asks each one to write its PNG into the
        /// bound property before inserting.
        /// </summary>
        private List<SignaturePad> Signatures = new List<SignaturePad>();

        /// <summary>
        /// Read-only view of SelectedItem built by SetUpDataViewForm; an AbsoluteLayout lets the
        /// edit button float above the scrolling content.
        /// </summary>
        public ContentView DataViewFormView = new ContentView();
        public AbsoluteLayout DataViewFormLayout = new AbsoluteLayout();
        public ContentView ViewFormTopContentView = new ContentView();
        public ContentView ViewFormMiddleContentView = new ContentView();
        public Grid ViewFormTable = new Grid();
        /// <summary>
        /// InitialiseForm replaces this item with one bound to DeleteSelectedItemCommand, so
        /// activating it runs Delete against SelectedItem.
        /// </summary>
        public ToolbarItem DataViewDeleteToolbarItem = new ToolbarItem();
        public Command DeleteSelectedItemCommand = null;
        private SfButton EditButton = new SfButton();
        /// <summary>
        /// Background colour passed to CreateFAB for the edit button; AddButtonBackgroundColor does
        /// the same for the add button.
        /// </summary>
        public Color EditButtonBackgroundColor = Color.Red;

        /// <summary>
        /// Lookup rows keyed by property name. LookUpLists fills each key once, and
        /// CreateAutoCompleteList uses the entry as that property's SfAutoComplete data source.
        /// </summary>
        public Dictionary<string, List<object>> AutoCompleteLists = new Dictionary<string, List<object>>();

        /// <summary>
        /// PDF viewers created by CreateViewPDFQuestion for the view form.
        /// </summary>
        private List<PDFViewer> PDFViewers = new List<PDFViewer>();

        public ContentView ListViewContentView = new ContentView();
        /// <summary>
        /// List-view alternative to the data grid. SetUpListView and SetUpDataGridView each put
        /// their control into ListViewContentView, so whichever runs last is the one shown.
        /// </summary>
        public SfListView ListView = new SfListView();
        private ObservableCollection<object> m_ocList = new ObservableCollection<object>();
        /// <summary>
        /// Rows shown in the grid and list. Insert and DeleteRecord change it in place, while
        /// GetList replaces the whole instance, which raises PropertyChanged for "List".
        /// </summary>
        public ObservableCollection<object> List
        {
            get => m_ocList;
            set
            {
                m_ocList = value;
                this.OnPropertyChanged("List");
            }
        }
        /// <summary>
        /// Replaced by SetUpDataGridView, which also applies GridStyle at that moment, so changing
        /// GridStyle later takes effect only after another setup call.
        /// </summary>
        public SfDataGrid DataGrid = new SfDataGrid();
        public DataGridStyle GridStyle = new DefaultStyle();
        /// <summary>
        /// Row cap for GetList's SELECT. LoadMore raises it by 100 per call while it is below
        /// LimitMax, so it goes 100, 200 and so on up to 1000 and then stays there.
        /// </summary>
        public int Limit = 100;
        public int LimitMax = 1000;
        /// <summary>
        /// Set by InitialiseForm. Each one is raised with a FormGenArgs carrying FormName, so one
        /// handler can serve several forms.
        /// </summary>
        public event EventHandler<FormGenArgs> DataEntryClickEvent;
        public event EventHandler<FormGenArgs> DataEditClickEvent;
        public event EventHandler<FormGenArgs> TapEvent;
        /// <summary>
        /// Created by SetUpDataGridView and given to the grid, which invokes it for load-more
        /// requests.
        /// </summary>
        public Command LoadMoreCommand = null;
        private SfButton AddButton = new SfButton();
        public Color AddButtonBackgroundColor = Color.Red;

        /// <summary>
        /// Tab for the list screen. SetUpTabItem copies the tab fields below onto it, and
        /// InitialiseForm sets its content and adds it to the tab view.
        /// </summary>
        public SfTabItem TabItem = new SfTabItem();
        public string TabTitle = string.Empty;
        public string TabIconFont = string.Empty;
        public int TabIconUnicode = 0;
        public Color TabSelectionColor = Color.White;
        public Color TabTitleFontColor = Color.LightBlue;
        public Color TabFontIconFontColor = Color.LightBlue;
        public int TabTitleFontSize = 12;
        /// <summary>
        /// Font file name. FontFamily turns it into a per-platform reference for drawer items,
        /// while SetUpTabItem passes it to the tab unchanged.
        /// </summary>
        public string TabFontIconFontFamily = "Font Awesome 5 Free-Solid-900.otf";

        /// <summary>
        /// Running counter used as both grid row and tab order while a form is built; each form
        /// builder resets it to 0 first.
        /// </summary>
        public int TabIndex = 0;
        public string Title = "";

        /// <summary>
        /// Object the entry form binds to and Insert saves. EditButton_Clicked replaces it with
        /// SelectedItem, so editing changes the listed instance itself.
        /// </summary>
        private Object SourceObject = null;
        /// <summary>
        /// Row last tapped in the grid or list; the view form, the edit button and Delete all work
        /// on it.
        /// </summary>
        private Object SelectedItem = null;
        
        public List<Dictionary<string, ImageSource>> Images = new List<Dictionary<string, ImageSource>>();

        public String SQLiteDatabaseConnection = string.Empty;
        /// <summary>
        /// Shared by every database call here and handed to ErrorLogging. With storeDateTimeAsTicks
        /// set to true, DateTime columns are stored as tick counts.
        /// </summary>
        private SQLiteAsyncConnection m_sacSqLiteConnection = null;

        //Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised when List is replaced, so bindings that watch this instance's List path pick up
        /// the new collection.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public void LoadPDFs()
        {
            foreach (PDFViewer pvPDFViewer in PDFViewers)
            {
            }
        }

        /// <summary>
        /// Builds a drawer entry that selects this form's tab. Call it after InitialiseForm,
        /// because NavIndex is only known once the tab has been added.
        /// </summary>
        public NavItem CreateNavItem(SfTabView tvTabView, SfNavigationDrawer ndNav)
        {
            return new NavItem(TabTitle, NavIndex, FontFamily(TabFontIconFontFamily), TabIconUnicode, tvTabView, ndNav);
        }

        /// <summary>
        /// Resolves the icon font reference per platform. With the default file, Android gets "Font
        /// Awesome 5 Free-Solid-900.otf#Font Awesome", iOS gets the bare file name, and any other
        /// platform gets "Assets/Fonts/" followed by the Android form.
        /// </summary>
        private string FontFamily(string strIconFontFamily)
        {
            if (Device.RuntimePlatform == Device.iOS)
                return strIconFontFamily;
            else if (Device.RuntimePlatform == Device.Android)
                return strIconFontFamily + "#Font Awesome";
            else
                return "Assets/Fonts/" + strIconFontFamily + "#Font Awesome";
        }

        public static string Combine(CombineEnum ceCombineType, params string[] arrProps) {
            string strCombine = "";

            foreach (string strProp in arrProps) {

            }

            switch (ceCombineType) {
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

            return strCombine;
        }

        /// <summary>
        /// Kinds of merge named by DataCombineAttribute and ObjectCombineFieldConverter.
        /// </summary>
        public enum CombineEnum {
            Addition,
            Subtraction,
            Division,
            Multiplication,
            Difference
        }

        /// <summary>
        /// Resets SourceObject for a fresh entry. A Guid property gets a new value, so a Guid
        /// primary key makes the next InsertOrReplace add a row instead of overwriting one. Strings
        /// become empty, int and long become 0, and DateTime becomes the current time. Every other
        /// type receives null, which reflection turns into the default value for value types such
        /// as bool or double.
        /// </summary>
        public void RefreshSource()
        {
            foreach (PropertyInfo prop in SourceObject.GetType().GetProperties())
            {
                if (prop.PropertyType == typeof(Guid))
                    prop.SetValue(SourceObject, Guid.NewGuid());
                else if (prop.PropertyType == typeof(string))
                    prop.SetValue(SourceObject, string.Empty);
                else if (prop.PropertyType == typeof(int))
                    prop.SetValue(SourceObject, 0);
                else if (prop.PropertyType == typeof(long))
                    prop.SetValue(SourceObject, 0L);
                else if (prop.PropertyType == typeof(DateTime))
                    prop.SetValue(SourceObject, DateTime.Now);
                else if(prop.PropertyType == typeof(byte[]))
                    prop.SetValue(SourceObject, null);
                else
                    prop.SetValue(SourceObject, null);
            }
        }

        /// <summary>
        /// Awaits the pads one at a time. Each copies its drawing into ImageData, and because
        /// ImageDataProperty defaults to TwoWay and the binding sets no mode, the PNG bytes flow
        /// back into the bound property of SourceObject.
        /// </summary>
        private async Task SaveSignatures() {
            
            foreach (SignaturePad sSignature in Signatures)
            {
                await sSignature.SetImageData();  
            }
        }

        /// <summary>
        /// Signatures must be flushed before Insert, or the record is saved without the latest
        /// drawings. Insert reports its own errors and returns 0, so "Saved!" appears only when a
        /// row was written, and the finally block runs the host's cancel command whether or not the
        /// save worked.
        /// </summary>
        private async void Save()
        {
            try
            {
                await SaveSignatures();
                if (await Insert() > 0)
                    await CurrentPage.DisplayAlert("Alert", "Saved!", "Ok");
                
            }
            catch (Exception ex)
            {
                // Shown before the log call, so the user sees the message even when writing the
                // log fails afterwards.
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
            finally {
                CancelCommand.Execute(null);
            }
        }

        /// <summary>
        /// Asks for confirmation first. Only a "Yes" followed by at least one deleted row shows the
        /// message, clears SelectedItem and runs the cancel command; a "No" or a failed delete
        /// leaves the selection and the screen as they were.
        /// </summary>
        private async void Delete() {
             
            try
            {
                bool bAccepted = await CurrentPage.DisplayAlert("Remove", "Are you sure you want to remove?", "Yes", "No");

                if (bAccepted == true && await DeleteRecord(SelectedItem) > 0) {
                    await CurrentPage.DisplayAlert("Alert", "Deleted!", "Ok");

                    SelectedItem = null;
                    CancelCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// IsBusy shows the grid's busy indicator while the larger query runs, and the finally
        /// block clears it even when GetList fails.
        /// </summary>
        private async void LoadMore() {
            try
            {
                DataGrid.IsBusy = true;

                // Worked example: at 900 the test passes and Limit becomes 1000; at 1000 it fails,
                // so the query repeats with the same cap and returns the same rows.
                if (Limit < LimitMax)
                    Limit += 100;

                await GetList();
            }
            catch (Exception ex)
            {
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
            finally
            {
                DataGrid.IsBusy = false;
            }
        }

        /// <summary>
        /// Rebuilds the add/edit form from SourceObject's properties, leaving out primary key
        /// properties. It needs SaveCommand and CancelCommand already created by InitialiseForm,
        /// because CreateFormButtons copies them, and it needs LookUpLists to have finished so
        /// autocomplete controls find their data.
        /// </summary>
        public void SetUpDataEntryForm()
        {
            try
            {
                TabIndex = 0;
                FormTable = new Grid();
                DataEntryFormScrollView = new ScrollView();
                StackLayout sBody = new StackLayout();
                StackLayout sTitle = new StackLayout();

                sTitle.Children.Add(new Label() { Text = Title, FontAttributes = FontAttributes.Bold, FontSize = 20, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(5, 5, 5, 5) });

                // Built before the fields, but it reads only the two commands, so its position
                // relative to the field loop does not matter.
                Grid gButtons = CreateFormButtons();

                PropertyInfo[] properties = SourceObject.GetType().GetProperties();

                TableSection tsCategorySection = new TableSection();
                // A fresh list so Save flushes only this form's pads and not those left from
                // earlier builds.
                Signatures = new List<SignaturePad>();

                foreach (PropertyInfo prop in properties)
                {
                    // Key columns get no control, so a key set by RefreshSource or carried by the
                    // edited row cannot be typed over.
                    if (Attribute.GetCustomAttribute(prop, typeof(PrimaryKeyAttribute)) == null)
                    {
                        // TabIndex is both tab order and grid row: the third non-key property
                        // lands in row 2 with TabIndex 2.
                        View vComponent = CreateComponent(TabIndex, prop);

                        FormTable.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                        Grid.SetRow(vComponent, TabIndex);
                        FormTable.Children.Add(vComponent);

                        TabIndex++;
                    }
                }
            
                // FormTable sits inside a one-row outer grid, and that outer grid is what the
                // ScrollView scrolls.
                Grid gTableGrid = new Grid();

                gTableGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                Grid.SetRow(FormTable, 0);
                gTableGrid.Children.Add(FormTable);

                DataEntryFormScrollView.Content = gTableGrid;

                FormTopContentView.Content = sTitle;
                FormMiddleContentView.Content = DataEntryFormScrollView;
                FormBottomContentView.Content = gButtons;

                sBody.Children.Add(FormTopContentView);
                sBody.Children.Add(FormMiddleContentView);
                sBody.Children.Add(FormBottomContentView);

                DataEntryFormView.Content = sBody;

            }
            catch(Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Builds the read-only view of SelectedItem, so a row must have been tapped first. With
        /// SelectedItem null, GetType throws, the error is logged and the previous view content
        /// stays.
        /// </summary>
        public void SetUpDataViewForm()
        {
            try
            {
                TabIndex = 0;
                DataViewFormLayout = new AbsoluteLayout();
                ViewFormTable = new Grid();
                StackLayout sBody = new StackLayout();
                StackLayout sTitle = new StackLayout();

                sTitle.Children.Add(new Label() { Text = Title, FontAttributes = FontAttributes.Bold, FontSize = 20, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(5, 5, 5, 5) });

                ScrollView myScrollView = new ScrollView();

                PropertyInfo[] properties = SelectedItem.GetType().GetProperties();

                TableSection tsCategorySection = new TableSection();

                foreach (PropertyInfo prop in properties)
                {
                    if (Attribute.GetCustomAttribute(prop, typeof(PrimaryKeyAttribute)) == null)
                    {
                        // Properties whose value is null get no row, and builders that fail return
                        // null and are skipped too, so TabIndex counts only the rows actually
                        // shown.
                        if (prop.GetValue(SelectedItem) != null)
                        {
                            View vComponent = CreateViewComponent(TabIndex, prop);
                            if(vComponent != null)
                            {
                                ViewFormTable.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                                Grid.SetRow(vComponent, TabIndex);
                                ViewFormTable.Children.Add(vComponent);
                                TabIndex++;
                            }
                        }
                    }
                }

                myScrollView.Content = ViewFormTable;
                ViewFormTopContentView.Content = sTitle;
                ViewFormMiddleContentView.Content = myScrollView;

                sBody.Children.Add(ViewFormTopContentView);
                sBody.Children.Add(ViewFormMiddleContentView);

                
                // Bounds (0,0,1,1) with the All flags make the body fill the whole layout, and the
                // edit button added after it floats on top.
                AbsoluteLayout.SetLayoutBounds(sBody, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(sBody, AbsoluteLayoutFlags.All);
                
                CreateFAB(EditButton, "✎", string.Empty, EditButtonBackgroundColor);
                // Removing before adding keeps exactly one subscription on the shared EditButton
                // however often the view is rebuilt.
                EditButton.Clicked -= EditButton_Clicked;
                EditButton.Clicked += EditButton_Clicked;

                DataViewFormLayout.Children.Add(sBody);
                DataViewFormLayout.Children.Add(EditButton);

                DataViewFormView.Content = DataViewFormLayout;
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Chooses a builder from the property's FormGeneratorAttribute. Each binding uses
        /// SourceObject as source and the property name as path, so the control writes straight
        /// into the object. A failure is logged and replaced by an empty Grid, which keeps the row
        /// count in step with TabIndex.
        /// </summary>
        private View CreateComponent(int intTabIndex, PropertyInfo piProp)
        {
            try
            {
                FormGeneratorAttribute atr = (FormGeneratorAttribute)Attribute.GetCustomAttribute(piProp, typeof(FormGeneratorAttribute));

                Binding bBinding = new Binding(piProp.Name)
                {
                    Source = SourceObject,
                };

                switch (atr.Type)
                {
                    case ComponentTypeEnum.Boolean:
                        return CreateBooleanQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.RadioGroup:
                        return CreateRadioQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.Number:
                        return CreateNumericQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.NumberUpDown:
                        return CreateNumericUpDownQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.Currency:
                        return CreateCurrencyQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.Decimal:
                        return CreateDecimalQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.DecimalUpDown:
                        return CreateDecimalUpDownQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.ShortString:
                        return CreateShortTextQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.LargeString:
                        return CreateLongTextQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.AutoCompleteList:
                        // Read only for this case. Without a LookUpListAttribute the builder
                        // throws, and the catch below yields the empty Grid.
                        LookUpListAttribute llAttribute = (LookUpListAttribute)Attribute.GetCustomAttribute(piProp, typeof(LookUpListAttribute));
                        return CreateAutoCompleteList(intTabIndex, bBinding, atr, llAttribute, piProp);
                    case ComponentTypeEnum.Date:
                        return CreateDateQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.DateTime:
                        return CreateDateTimeQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.Time:
                        return CreateTimeQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.Signature:
                        return CreateSignatureQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.PDFFilePicker:
                        return CreateFilePickerQuestion(intTabIndex, bBinding, atr);
                    case ComponentTypeEnum.PictureFilePicker:
                        return CreatePicturePickerQuestion(intTabIndex, bBinding, atr);
                    default:
                        return CreateShortTextQuestion(intTabIndex, bBinding, atr);
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
            return new Grid();
        }

        /// <summary>
        /// Each entry builder follows the same pattern: a label in row 0 and the bound control in
        /// row 1 of a two-row grid with 5-unit padding.
        /// </summary>
        private View CreateBooleanQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfCheckBox cbBoolean = new SfCheckBox()
            {
                IsChecked = false,
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled
            };

            cbBoolean.SetBinding(SfCheckBox.IsCheckedProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(cbBoolean, 1);
            gGrid.Children.Add(cbBoolean);

            return gGrid;
        }

        /// <summary>
        /// Creates one button per label, all joined through the group's shared key so checking one
        /// unchecks the rest. The group's SelectedItem holds the checked button's text and is bound
        /// to the property.
        /// </summary>
        private View CreateRadioQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            RadioGroup rbGroup = new RadioGroup();

            foreach (string strLabel in fgAttribute.RadioButtonLabels) {
                SfRadioButton rbButton = new SfRadioButton() {
                    IsChecked = false,
                    Margin = fgAttribute.ComponentMargin,
                    IsTabStop = true,
                    IsEnabled = fgAttribute.Enabled,
                    Text = strLabel
                };

                rbGroup.Add(rbButton);
            }

            rbGroup.SetBinding(RadioGroup.SelectedItemProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(rbGroup, 1);
            gGrid.Children.Add(rbGroup);

            return gGrid;
        }

        /// <summary>
        /// FormatString "n" with no decimal digits shows grouped whole numbers, such as 1234
        /// displayed as "1,234" under an English culture.
        /// </summary>
        private View CreateNumericQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfNumericTextBox nqNumericEntry = new SfNumericTextBox()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                FormatString = "n",
                MaximumNumberDecimalDigits = 0,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                FontSize = fgAttribute.ComponentFontSize
            };

            nqNumericEntry.SetBinding(SfNumericTextBox.ValueProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(nqNumericEntry, 1);
            gGrid.Children.Add(nqNumericEntry);

            return gGrid;
        }

        /// <summary>
        /// Same whole-number formatting as the numeric box, in a spinner control whose step stays
        /// at the control's default.
        /// </summary>
        private View CreateNumericUpDownQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfNumericUpDown nqNumericUpDownEntry = new SfNumericUpDown()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,

                FormatString = "n",
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                FontSize = fgAttribute.ComponentFontSize,
                MaximumDecimalDigits = 0
            };

            nqNumericUpDownEntry.SetBinding(SfNumericUpDown.ValueProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(nqNumericUpDownEntry, 1);
            gGrid.Children.Add(nqNumericUpDownEntry);

            return gGrid;
        }

        /// <summary>
        /// No format string is set; the number of digits after the point is capped at
        /// VariableLength, so the default 0 allows none.
        /// </summary>
        private View CreateDecimalQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfNumericTextBox nqNumericEntry = new SfNumericTextBox()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,

                MaximumNumberDecimalDigits = fgAttribute.VariableLength,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                FontSize = fgAttribute.ComponentFontSize
            };

            nqNumericEntry.SetBinding(SfNumericTextBox.ValueProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(nqNumericEntry, 1);
            gGrid.Children.Add(nqNumericEntry);

            return gGrid;
        }

        /// <summary>
        /// Each spin changes the value by 0.1, so three presses from 1.0 give 1.3; the shown
        /// decimals are capped by VariableLength.
        /// </summary>
        private View CreateDecimalUpDownQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfNumericUpDown nqNumericUpDownEntry = new SfNumericUpDown()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,

                MaximumDecimalDigits = fgAttribute.VariableLength,
                StepValue = 0.1,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                FontSize = fgAttribute.ComponentFontSize
            };

            nqNumericUpDownEntry.SetBinding(SfNumericUpDown.ValueProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(nqNumericUpDownEntry, 1);
            gGrid.Children.Add(nqNumericUpDownEntry);

            return gGrid;
        }

        /// <summary>
        /// "c" formats with the current culture's currency symbol, and VariableLength sets the
        /// decimals, so 2 shows amounts with cents.
        /// </summary>
        private View CreateCurrencyQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfNumericTextBox nqNumericEntry = new SfNumericTextBox()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,

                FormatString = "c",
                MaximumNumberDecimalDigits = fgAttribute.VariableLength,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                FontSize = fgAttribute.ComponentFontSize
            };

            nqNumericEntry.SetBinding(SfNumericTextBox.ValueProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(nqNumericEntry, 1);
            gGrid.Children.Add(nqNumericEntry);

            return gGrid;
        }

        /// <summary>
        /// Entry.Text binds two-way by default, so the string property changes as the user types.
        /// </summary>
        private View CreateShortTextQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            Entry qTextEntry = new Entry()
            {
                Keyboard = Keyboard.Text,
                FontSize = fgAttribute.ComponentFontSize,
                TabIndex = intTabIndex,
                IsTabStop = true,
                Placeholder = fgAttribute.PlaceHolder,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled
            };

            qTextEntry.SetBinding(Entry.TextProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(qTextEntry, 1);
            gGrid.Children.Add(qTextEntry);

            return gGrid;
        }

        /// <summary>
        /// The Editor starts at 200 units tall and grows with its content because AutoSize follows
        /// text changes.
        /// </summary>
        private View CreateLongTextQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            Editor qTextEntry = new Editor()
            {
                Keyboard = Keyboard.Text,
                FontSize = fgAttribute.ComponentFontSize,
                TabIndex = intTabIndex,
                IsTabStop = true,
                AutoSize = EditorAutoSizeOption.TextChanges,
                HeightRequest = 200,
                Placeholder = fgAttribute.PlaceHolder,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled
            };

            qTextEntry.SetBinding(Editor.TextProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(qTextEntry, 1);
            gGrid.Children.Add(qTextEntry);

            return gGrid;
        }

        /// <summary>
        /// Bound to SelectedValue, so the chosen row's AutoCompleteListTableField value goes into
        /// the property while the display field is what the user sees. Suggestions match text
        /// anywhere in the display value and appear as soon as the control gets focus.
        /// </summary>
        private View CreateAutoCompleteList(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute, LookUpListAttribute llAttribute, PropertyInfo piProp)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfAutoComplete qTextEntry = new SfAutoComplete()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,

                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                TextSize = fgAttribute.ComponentFontSize,

                MultiSelectMode = fgAttribute.AutoCompleteSelectMode,
                DisplayMemberPath = llAttribute.AutoCompleteListTableDisplayField,
                SelectedValuePath = llAttribute.AutoCompleteListTableField,
                Keyboard = KeyboardFromType(piProp.PropertyType),
                ShowSuggestionsOnFocus = true,
                EnableAutoSize = true,
                SuggestionMode = SuggestionMode.Contains
            };

            // With no cached list for this property the control has no suggestions, which is why
            // LookUpLists has to finish before the form is built.
            if(AutoCompleteLists.ContainsKey(piProp.Name))
                qTextEntry.DataSource = AutoCompleteLists[piProp.Name];

            // Setting TwoWay on the Binding itself writes the selection back regardless of the
            // property's default binding mode.
            bBinding.Mode = BindingMode.TwoWay;
            qTextEntry.SetBinding(SfAutoComplete.SelectedValueProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(qTextEntry, 1);
            gGrid.Children.Add(qTextEntry);

            return gGrid;
        }

        /// <summary>
        /// A date picker with a "Now" button in a second column. Columns of 1 star and 0.3 star
        /// split the width 1 to 0.3, so 390 units become 300 and 90.
        /// </summary>
        private View CreateDateQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            DatePicker dpDatePicker = new DatePicker()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Format = fgAttribute.DateFormat,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                FontSize = fgAttribute.ComponentFontSize
            };

            dpDatePicker.SetBinding(DatePicker.DateProperty, bBinding);

            Button bNowButton = new Button() { 
                Text = "Now",
                Margin = fgAttribute.ComponentMargin,
                FontSize = fgAttribute.ComponentFontSize,
            };

            // Setting the picker's Date goes through its two-way binding into the property,
            // exactly like a user pick.
            bNowButton.Clicked += delegate (object sender, EventArgs args) {
                dpDatePicker.Date = DateTime.Now;
            };

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            Grid.SetColumnSpan(lLabel, 2);
            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(dpDatePicker, 1);
            Grid.SetColumn(lLabel, 0);
            gGrid.Children.Add(dpDatePicker);

            Grid.SetRow(bNowButton, 1);
            Grid.SetColumn(bNowButton, 1);
            gGrid.Children.Add(bNowButton);

            return gGrid;
        }

        /// <summary>
        /// Composite date-time input. A visible Entry shows the value; focusing it opens a hidden
        /// DatePicker, and closing that opens a hidden TimePicker. Each pick rewrites only its half
        /// of DateTime.
        /// </summary>
        public class DateTimePicker : ContentView, INotifyPropertyChanged
        {
            /// <summary>
            /// Fires when the time dialog closes; assigning through m_tsTime keeps the date part
            /// unchanged.
            /// </summary>
            private void OnTimeChosen(object sender, FocusEventArgs args) => m_tsTime = m_tpTimePicker.Time;

            /// <summary>
            /// Reads and writes the time-of-day part of DateTime: setting 14:30 keeps the current
            /// date and replaces only the clock time.
            /// </summary>
            private TimeSpan m_tsTime 
            {
                get { return DateTime.TimeOfDay; } 
                set { DateTime = DateTime.Date + value; }
            }

            /// <summary>
            /// Date-part counterpart of m_tsTime: the new value's date joined with the current time
            /// of day.
            /// </summary>
            private DateTime m_dtDate
            {
                get { return DateTime.Date; }
                set { DateTime = value.Date + DateTime.TimeOfDay; }
            }

            private void OnRefreshEntry(object s, FocusEventArgs a) => UpdateEntryText();

            private void FocusDatePicker() => m_dpDatePicker.Focus();

            /// <summary>
            /// Deferred to the main thread so the date picker receives focus after the entry's own
            /// focus handling has finished.
            /// </summary>
            private void OnEntryFocused(object sender, FocusEventArgs args) {
                Device.BeginInvokeOnMainThread(() => m_dpDatePicker.Focus());
            }

            /// <summary>
            /// After the date dialog closes, the time dialog is opened next, the picked date is
            /// stored and the text is refreshed, all on the main thread.
            /// </summary>
            private void OnDateChosen(object sender, FocusEventArgs args) {
                 Device.BeginInvokeOnMainThread(() => 
                 {
                     m_tpTimePicker.Focus();
                     m_dtDate = m_dpDatePicker.Date;
                     UpdateEntryText();
                 });
            }
            
            private Entry m_eEntry;
            private DatePicker m_dpDatePicker;
            private TimePicker m_tpTimePicker;

            /// <summary>
            /// TwoWay by default, so the bound source property follows every pick. The DateTime.Now
            /// default is evaluated once, when the class is first initialised, and every change
            /// calls DTPropertyChanged to refresh the Entry text.
            /// </summary>
            public static readonly BindableProperty DateTimeProperty = BindableProperty.Create("DateTime", typeof(DateTime), typeof(DateTimePicker), DateTime.Now, BindingMode.TwoWay, propertyChanged: DTPropertyChanged);

            public DateTimePicker()
            {
                m_eEntry = new Entry();
                // Both pickers stay invisible; they are used only for their dialogs, opened
                // through Focus.
                m_dpDatePicker = new DatePicker { IsVisible = false };
                m_tpTimePicker = new TimePicker { IsVisible = false };
                // OneWay from this control into the hidden pickers so each dialog opens on the
                // current value; changes come back only through the Unfocused handlers.
                m_dpDatePicker.SetBinding(DatePicker.DateProperty, new Binding("DateTime", BindingMode.OneWay, source: this));
                m_tpTimePicker.SetBinding(TimePicker.TimeProperty, new Binding("DateTime.TimeOfDay", BindingMode.OneWay, source: this));
                m_eEntry.Focused += OnEntryFocused;
                m_dpDatePicker.Unfocused += OnDateChosen;
                m_tpTimePicker.Unfocused += OnTimeChosen;
                m_eEntry.Unfocused += OnRefreshEntry;
                Content = new StackLayout { Children = { m_eEntry, m_dpDatePicker, m_tpTimePicker } };
            }
            
            /// <summary>
            /// Format for the Entry text; CreateDateTimeQuestion sets it from the attribute's
            /// DateTimeFormat.
            /// </summary>
            public string StringFormat { get; set;}

            public DateTime DateTime
            {
                get { return (DateTime)GetValue(DateTimeProperty); }
                set
                {
                    SetValue(DateTimeProperty, value);
                    OnPropertyChanged("DateTime");
                }
            }
            private void UpdateEntryText()
            {
                // With StringFormat null, ToString uses the culture's general format.
                m_eEntry.Text = DateTime.ToString(StringFormat);
            }
            /// <summary>
            /// Static callback required by BindableProperty; it refreshes the Entry for changes
            /// made either by a pick or by the binding.
            /// </summary>
            private static void DTPropertyChanged(BindableObject bindable, object oldValue, object newValue)
            {
                DateTimePicker dp = bindable as DateTimePicker;
                dp.UpdateEntryText();
            }
        }

        /// <summary>
        /// Wraps DateTimePicker. The binding sets no mode, so the property's TwoWay default carries
        /// picks back into the DateTime property.
        /// </summary>
        private View CreateDateTimeQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            DateTimePicker dtpicker = new DateTimePicker()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                StringFormat = fgAttribute.DateTimeFormat,
            };

            dtpicker.SetBinding(DateTimePicker.DateTimeProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(dtpicker, 1);
            gGrid.Children.Add(dtpicker);

            return gGrid;
        }
        

        /// <summary>
        /// Same layout as the date question; "Now" sets the picker to the current time of day,
        /// which flows through the two-way binding into the TimeSpan property.
        /// </summary>
        private View CreateTimeQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            TimePicker tpTimePicker = new TimePicker()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Format = fgAttribute.TimeFormat,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                FontSize = fgAttribute.ComponentFontSize
            };

            tpTimePicker.SetBinding(TimePicker.TimeProperty, bBinding);

            Button bNowButton = new Button() { 
                Text = "Now",
                Margin = fgAttribute.ComponentMargin,
                FontSize = fgAttribute.ComponentFontSize,
            };

            bNowButton.Clicked += delegate (object sender, EventArgs args) {
                tpTimePicker.Time = DateTime.Now.TimeOfDay;
            };

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            Grid.SetColumnSpan(lLabel, 2);
            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(tpTimePicker, 1);
            Grid.SetColumn(lLabel, 0);
            gGrid.Children.Add(tpTimePicker);

            Grid.SetRow(bNowButton, 1);
            Grid.SetColumn(bNowButton, 1);
            gGrid.Children.Add(bNowButton);

            return gGrid;
        }

        /// <summary>
        /// The pad's bytes reach the property only when Save calls SetImageData, and registering
        /// the pad in Signatures is what makes Save call it.
        /// </summary>
        private View CreateSignatureQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SignaturePad sSignature = new SignaturePad()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                HeightRequest = fgAttribute.SignatureHeight
            };

            sSignature.SetBinding(SignaturePad.ImageDataProperty, bBinding);

            Signatures.Add(sSignature);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(sSignature, 1);
            gGrid.Children.Add(sSignature);

            return gGrid;
        }

        /// <summary>
        /// Button that picks a file and exposes its bytes as FileData. FilePickerFileType.Pdf makes
        /// it a PDF picker and FilePickerFileType.Images a picture picker.
        /// </summary>
        public class PDFFilePicker: Button
        {
            public PickOptions FileOptions = new PickOptions();
            
            public PDFFilePicker(FilePickerFileType fpfType)
            {
                FileOptions.FileTypes = fpfType;
                Clicked += PDFFilePicker_Clicked;
            }

            /// <summary>
            /// async void because it is an event handler. A cancelled pick returns null and leaves
            /// Text and FileData unchanged, and failures are logged instead of thrown.
            /// </summary>
            private async void PDFFilePicker_Clicked(object sender, EventArgs e)
            {
                try
                {
                    FileResult frFile = await FilePicker.PickAsync(FileOptions);
                    if (frFile != null)
                    {
                        // The button shows the picked file's name in place of its "PDF" or
                        // "Picture" caption.
                        Text = frFile.FileName;

                        using (Stream sFile = await frFile.OpenReadAsync())
                            await SetFileData(sFile);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogging.LogError(nameof(PDFFilePicker_Clicked), ex.Message);
                }
            }

            /// <summary>
            /// TwoWay by default, so assigning FileData writes the bytes into the bound property.
            /// </summary>
            public static readonly BindableProperty FileDataProperty = BindableProperty.Create("FileData", typeof(byte[]), typeof(PDFFilePicker), null, BindingMode.TwoWay, null, null, null, null, null);

            public byte[] FileData
            {
                get { return (byte[])GetValue(FileDataProperty); }
                set { SetValue(FileDataProperty, value); }
            }

            /// <summary>
            /// Copies the whole stream into memory first and assigns once, so the binding sees one
            /// complete array.
            /// </summary>
            public async Task SetFileData(Stream sStream) {
                using (var ms = new MemoryStream())
                {
                    await sStream.CopyToAsync(ms);
                    FileData = ms.ToArray();
                }    
            }
        }

        /// <summary>
        /// The button starts with the caption "PDF" and shows the chosen file name once a file is
        /// picked.
        /// </summary>
        private View CreateFilePickerQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            PDFFilePicker pPDFPicker = new PDFFilePicker(FilePickerFileType.Pdf)
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                HeightRequest = fgAttribute.FilePickerHeight,
                Text = "PDF"
            };

            pPDFPicker.SetBinding(PDFFilePicker.FileDataProperty, bBinding);

            Grid gGrid = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5)
            };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(pPDFPicker, 1);
            gGrid.Children.Add(pPDFPicker);

            return gGrid;
        }

        /// <summary>
        /// Same picker class limited to image types; the picture bytes reach the property the same
        /// way PDF bytes do.
        /// </summary>
        private View CreatePicturePickerQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            PDFFilePicker pImagePicker = new PDFFilePicker(FilePickerFileType.Images)
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                IsEnabled = fgAttribute.Enabled,
                HeightRequest = fgAttribute.FilePickerHeight,
                Text = "Picture"
            };

            pImagePicker.SetBinding(PDFFilePicker.FileDataProperty, bBinding);

            Grid gGrid = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5)
            };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(pImagePicker, 1);
            gGrid.Children.Add(pImagePicker);

            return gGrid;
        }

        /// <summary>
        /// Numeric keyboard for int, long, double, float and decimal properties; every other type,
        /// nullable numbers included, gets the default keyboard.
        /// </summary>
        private Keyboard KeyboardFromType(System.Type tType) {
            if (tType == typeof(int) || tType == typeof(long) || tType == typeof(double) || tType == typeof(float) || tType == typeof(decimal))
                return Keyboard.Numeric;
            else
                return Keyboard.Default;
        }

        /// <summary>
        /// Builds the SfListView form of the list: one header column and one cell per visible
        /// ListGenerator property, in property order. The handler is detached before attaching so
        /// repeated calls keep a single subscription.
        /// </summary>
        public void SetUpListView(Page pCurrentPage)
        {
            try
            {
                CurrentPage = pCurrentPage;
                ListView = new SfListView();
                View vListHeader = null;

                Grid gHeader = new Grid();                
                gHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                DataTemplate dtHead;

                List<KeyValuePair<ListGeneratorAttribute, string>> lstItems = new List<KeyValuePair<ListGeneratorAttribute, string>>();
                DataTemplate dtBody;

                PropertyInfo[] pProperties = SourceObject.GetType().GetProperties();

                int intColumn = 0;

                foreach (PropertyInfo prop in pProperties)
                {
                    if (Attribute.GetCustomAttribute(prop, typeof(PrimaryKeyAttribute)) == null)
                    {
                        ListGeneratorAttribute atr = (ListGeneratorAttribute)Attribute.GetCustomAttribute(prop, typeof(ListGeneratorAttribute));

                        if (atr != null)
                        {
                            if (atr.Visible == true)
                            {
                                gHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                                vListHeader = CreateListHeaderLabel(prop);
                                Grid.SetColumn(vListHeader, intColumn);
                                gHeader.Children.Add(vListHeader);

                                lstItems.Add(new KeyValuePair<ListGeneratorAttribute, string>(atr, prop.Name));

                                intColumn++;
                            }
                        }
                    }
                }


                // The header template hands back the same gHeader instance every time, while the
                // item template builds a new grid for each row.
                dtHead = new DataTemplate(() => {return gHeader;});
                dtBody = new DataTemplate(() => {
                    //each item gets its own row view
                    Grid gItems = new Grid();
                    gItems.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    for (int intItem = 0; intItem < lstItems.Count; intItem++)
                    {
                        gItems.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        // Cell bindings have no Source, so each one resolves against its row's
                        // BindingContext, that is, the listed object.
                        View vListItem = CreateListComponent(lstItems[intItem].Key, lstItems[intItem].Value);
                        Grid.SetColumn(vListItem, intItem);
                        gItems.Children.Add(vListItem);
                    }
                    return gItems;
                });

                // Takes the List instance current at this moment; a later GetList replaces List
                // with a new collection.
                ListView.ItemsSource = List;
                ListView.HeaderTemplate = dtHead;
                ListView.ItemTemplate = dtBody;
                ListView.Margin = new Thickness(5,5,5,5);

                ListView.ItemTapped -= ListView_ItemTapped;
                ListView.ItemTapped += ListView_ItemTapped;
                ListViewContentView.Content = ListView;
            }
            catch(Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Grid form of the list. Columns are defined by hand from visible ListGenerator
        /// properties, sorting is on and editing is off, and LoadMore runs when the grid asks for
        /// more rows.
        /// </summary>
        public void SetUpDataGridView(Page pCurrentPage)
        {
            try
            {
                CurrentPage = pCurrentPage;
                DataGrid = new SfDataGrid();
                DataGrid.AllowDiagonalScrolling = true;
                DataGrid.AllowEditing = false;
                DataGrid.AutoGenerateColumns = false;
                DataGrid.AllowSorting = true;
                DataGrid.ColumnSizer = ColumnSizer.Star;
                DataGrid.GridStyle = GridStyle;
                DataGrid.AllowLoadMore = true;

                LoadMoreCommand = new Command(LoadMore);
                DataGrid.LoadMoreCommand = LoadMoreCommand;

                GridColumn gGridColumn = null;

                PropertyInfo[] pProperties = SourceObject.GetType().GetProperties();

                foreach (PropertyInfo prop in pProperties)
                {
                    if (Attribute.GetCustomAttribute(prop, typeof(PrimaryKeyAttribute)) == null)
                    {
                        ListGeneratorAttribute atr = (ListGeneratorAttribute)Attribute.GetCustomAttribute(prop, typeof(ListGeneratorAttribute));

                        if (atr != null)
                        {
                            if (atr.Visible == true)
                            {
                                gGridColumn = CreateGridComponent(atr, prop.Name);
                                DataGrid.Columns.Add(gGridColumn);
                            }
                        }
                    }
                }


                // A Binding with a Source and no path binds to that collection object itself,
                // which is why GetList also assigns ItemsSource directly after swapping in a new
                // collection.
                DataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding { Source = List });
                DataGrid.GridTapped -= DataGrid_GridTapped;
                DataGrid.GridTapped += DataGrid_GridTapped;

                ListViewContentView.Content = DataGrid;
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Copies the tab fields onto TabItem. Run it again after changing any of them, because
        /// nothing else copies them across.
        /// </summary>
        public void SetUpTabItem()
        {
            try
            {
                TabItem.Title = TabTitle;
                TabItem.SelectionColor = TabSelectionColor;
                TabItem.TitleFontColor = TabTitleFontColor;
                TabItem.FontIconFontColor = TabFontIconFontColor;
                TabItem.TitleFontSize = TabTitleFontSize;
                TabItem.FontIconFontFamily = TabFontIconFontFamily;
                TabItem.IconFont = TabIconFont;
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Wires the host's handlers and cancel command, creates the save and delete commands,
        /// builds the grid and places it with a floating add button in a new tab. It must come
        /// before SetUpDataEntryForm, whose buttons copy SaveCommand and CancelCommand, and before
        /// CreateNavItem, which needs NavIndex.
        /// </summary>
        public void InitialiseForm(Page pCurrentPage, SfTabView tvTabView, EventHandler<FormGenArgs> eTapItemEvent, EventHandler<FormGenArgs> eDataEntryEvent, EventHandler<FormGenArgs> eDataEditEvent, Command cCancel)
        {
            try
            {
                TapEvent = eTapItemEvent;
                DataEntryClickEvent = eDataEntryEvent;
                DataEditClickEvent = eDataEditEvent;

                SaveCommand = new Command(Save);
                CancelCommand = cCancel;

                DeleteSelectedItemCommand = new Command(Delete);
                DataViewDeleteToolbarItem = new ToolbarItem
                {
                    Command = DeleteSelectedItemCommand,
                    Text = "Delete",
                };

                SetUpDataGridView(pCurrentPage);
                SetUpTabItem();

                ScrollView ScrollListView = new ScrollView { Content = ListViewContentView };
                AbsoluteLayout AbsoluteFormLayout = new AbsoluteLayout();

                AbsoluteLayout.SetLayoutBounds(ScrollListView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(ScrollListView, AbsoluteLayoutFlags.All);

                // CreateFAB puts the button near the bottom-right corner; the -=/+= pair keeps one
                // subscription on repeated calls.
                CreateFAB(AddButton, "+", string.Empty, AddButtonBackgroundColor);
                AddButton.Clicked -= AddButton_Clicked;
                AddButton.Clicked += AddButton_Clicked;

                AbsoluteFormLayout.Children.Add(ScrollListView);
                AbsoluteFormLayout.Children.Add(AddButton);

                TabItem.Content = AbsoluteFormLayout;

                tvTabView.Items.Add(TabItem);

                // Read after adding, so the index accounts for any tabs the host added earlier.
                NavIndex = tvTabView.Items.IndexOf(TabItem);
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Loads each LookUpList property's rows once. Properties already present in
        /// AutoCompleteLists are not queried again, so reloading one needs its entry removed first.
        /// Passing "*" as the field gives SELECT * FROM the table, mapped into ListType.
        /// </summary>
        public async Task LookUpLists()
        {
            try
            {
                PropertyInfo[] pProperties = SourceObject.GetType().GetProperties();

                foreach (PropertyInfo piProp in pProperties)
                {
                    LookUpListAttribute llAttribute = (LookUpListAttribute)Attribute.GetCustomAttribute(piProp, typeof(LookUpListAttribute));

                    if (llAttribute != null)
                    {
                        if (!AutoCompleteLists.ContainsKey(piProp.Name))
                        {
                            List<object> lstList = await GetAutoCompletList(llAttribute.ListType, llAttribute.AutoCompleteListTableName, "*");

                            AutoCompleteLists.Add(piProp.Name, lstList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(nameof(LookUpLists), ex.Message);
            }
            
        }

        public void GetTable(string strTableName)
        {

        }

        /// <summary>
        /// Selects every public property of SourceObject's type from a table named after the type:
        /// properties Id and Name on a type Person give "SELECT Id,Name FROM Person".
        /// </summary>
        private string GetSelectStatement()
        {
            string strSelect = "";
            string strTable = SourceObject.GetType().Name;
            List<string> lstFields = new List<string>();

            PropertyInfo[] pProperties = SourceObject.GetType().GetProperties();

            foreach (PropertyInfo piProp in pProperties)
            {
                lstFields.Add(piProp.Name);
            }

            strSelect = "SELECT " + String.Join(",", lstFields.ToArray()) + " FROM " + strTable;

            return strSelect;
        }

        /// <summary>
        /// Same as the plain version with " LIMIT n" appended; GetList passes Limit, so the first
        /// load ends with "LIMIT 100".
        /// </summary>
        private string GetSelectStatement(int intLimit)
        {
            string strSelect = "";
            string strTable = SourceObject.GetType().Name;
            List<string> lstFields = new List<string>();

            PropertyInfo[] pProperties = SourceObject.GetType().GetProperties();

            foreach (PropertyInfo piProp in pProperties)
            {
                lstFields.Add(piProp.Name);
            }

            strSelect = "SELECT " + String.Join(",", lstFields.ToArray()) + " FROM " + strTable + " LIMIT " + intLimit.ToString();

            return strSelect;
        }

        /// <summary>
        /// Plain concatenation of the given field and table names.
        /// </summary>
        private string GetSelectStatement(string strTable, string strField)
        {
            return "SELECT " + strField + " FROM " + strTable;
        }

        /// <summary>
        /// Blocks on CreateTableAsync so the table exists before the constructor goes on; a failure
        /// is shown as an alert on the app's main page.
        /// </summary>
        private void InitialiseSQLite()
        {
            try
            {
                m_sacSqLiteConnection = new SQLiteAsyncConnection(SQLiteDatabaseConnection, storeDateTimeAsTicks: true);
                m_sacSqLiteConnection.CreateTableAsync(SourceObject.GetType()).Wait();
            }
            catch (Exception ex)
            {
                Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Queries up to Limit rows mapped to SourceObject's type, then replaces List and points
        /// the grid at the new collection directly.
        /// </summary>
        public async Task GetList()
        {
            try
            {
                List = new ObservableCollection<object>(await m_sacSqLiteConnection.QueryAsync(new TableMapping(SourceObject.GetType()), GetSelectStatement(Limit)));
                DataGrid.ItemsSource = List;
            }
            catch (Exception ex)
            {
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// InsertOrReplace keys on the primary key, so an edited object updates its row and a new
        /// key adds one. Errors show an alert and give 0.
        /// </summary>
        public async Task<int> Insert()
        {
            int intRowsAffected = 0;

            try
            {
                intRowsAffected = await m_sacSqLiteConnection.InsertOrReplaceAsync(SourceObject);

                // The object is added only when it is not already listed, so an edited row, which
                // is the same instance, does not appear twice.
                if (intRowsAffected > 0 && !List.Contains(SourceObject))
                    List.Add(SourceObject);

            }
            catch (Exception ex)
            {
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
            }

            return intRowsAffected;
        }

        /// <summary>
        /// Null input deletes nothing and returns 0; the item leaves List only after the database
        /// reports a deleted row.
        /// </summary>
        public async Task<int> DeleteRecord(Object oObjectToDelete)
        {
            int intRowsAffected = 0;

            try
            {
                if (oObjectToDelete != null)
                {
                    intRowsAffected = await m_sacSqLiteConnection.DeleteAsync(oObjectToDelete);

                    if (intRowsAffected > 0)
                        List.Remove(oObjectToDelete);
                }
            }
            catch (Exception ex)
            {
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
            }
            return intRowsAffected;
        }

        /// <summary>
        /// Empties the table in the database only; List keeps its rows until GetList runs again.
        /// </summary>
        public async void DeleteAll()
        {
            try
            {
                await m_sacSqLiteConnection.DeleteAllAsync(new TableMapping(SourceObject.GetType()));
            }
            catch (Exception ex)
            {
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Runs SELECT field FROM table and maps each row into tType.
        /// </summary>
        public async Task<List<object>> GetAutoCompletList(System.Type tType, string strTable, string strField)
        {
            return await m_sacSqLiteConnection.QueryAsync(new TableMapping(tType), GetSelectStatement(strTable, strField));
        }

        /// <summary>
        /// Runs a caller-supplied SELECT and maps each row into tType.
        /// </summary>
        public async Task<List<object>> GetAutoCompletList(System.Type tType, string strSelect)
        {
            return await m_sacSqLiteConnection.QueryAsync(new TableMapping(tType), strSelect);
        }

        /// <summary>
        /// Taps without RowData are ignored; a row tap stores its object as SelectedItem and raises
        /// TapEvent for the host.
        /// </summary>
        private void DataGrid_GridTapped(object sender, GridTappedEventArgs e)
        {
            try
            {
                if (e.RowData != null)
                {
                    SelectedItem = e.RowData;
                    TapEvent?.Invoke(this, new FormGenArgs(FormName));
                }
            }
            catch (Exception ex)
            {

                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// List-view twin of the grid tap handler: stores the tapped item and raises TapEvent.
        /// </summary>
        private void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                if (e.ItemData != null)
                {
                    SelectedItem = e.ItemData;
                    TapEvent?.Invoke(this, new FormGenArgs(FormName));
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Only raises DataEntryClickEvent; the host decides which form to show and whether
        /// SourceObject is reset.
        /// </summary>
        private void AddButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                DataEntryClickEvent?.Invoke(this, new FormGenArgs(FormName));
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Edit proceeds only with a selected row. SourceObject then becomes that same instance, so
        /// the entry form edits the listed object and Save replaces its row.
        /// </summary>
        private void EditButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (SelectedItem != null)
                {
                    SourceObject = SelectedItem;
                    DataEditClickEvent?.Invoke(this, new FormGenArgs(FormName));
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Two equal columns with Cancel on the left and Save on the right. The commands are copied
        /// at this moment, so commands set later do not reach these buttons.
        /// </summary>
        private Grid CreateFormButtons()
        {
            Grid gButtonsGrid = new Grid { Padding = new Thickness(10, 10, 10, 10), VerticalOptions = LayoutOptions.CenterAndExpand };

            try
            {
                gButtonsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

                gButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                gButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                Button bCancelButton = new Button()
                {
                    Text = "Cancel",
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    Command = CancelCommand
                };
                Grid.SetRow(bCancelButton, 0);
                Grid.SetColumn(bCancelButton, 0);

                Button bSaveButton = new Button()
                {
                    Text = "Save",
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    Command = SaveCommand
                };
                Grid.SetRow(bSaveButton, 0);
                Grid.SetColumn(bSaveButton, 1);

                gButtonsGrid.Children.Add(bCancelButton);
                gButtonsGrid.Children.Add(bSaveButton);
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            return gButtonsGrid;
        }

        /// <summary>
        /// Picks the list cell builder by item type; Date produces a bound label, and any type
        /// without a case falls back to a label. Errors are logged and give null.
        /// </summary>
        private View CreateListComponent(ListGeneratorAttribute lgaAttribute, string strPropName)
        {
            View vGridComponent = null;
            try
            {
                switch (lgaAttribute.Type)
                {
                    case ListItemTypeEnum.Label:
                        vGridComponent = CreateListItemLabel(lgaAttribute, strPropName);
                        break;
                    case ListItemTypeEnum.Date:
                        vGridComponent = CreateListItemDate(lgaAttribute, strPropName);
                        break;
                    case ListItemTypeEnum.Signature:
                        vGridComponent = CreateListItemSignature(lgaAttribute, strPropName);
                        break;
                    default:
                        vGridComponent = CreateListItemLabel(lgaAttribute, strPropName);
                        break;

                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            return vGridComponent;
        }

        /// <summary>
        /// Reads the attribute again from the property to get the header text and style.
        /// </summary>
        private View CreateListHeaderLabel(PropertyInfo piProp)
        {
            ListGeneratorAttribute atr = (ListGeneratorAttribute)Attribute.GetCustomAttribute(piProp, typeof(ListGeneratorAttribute));

            return new Label() { Text = atr.Header, FontAttributes = atr.HeaderFontAttribute, FontSize = atr.HeaderFontSize };
        }

        private View CreateListItemLabel(ListGeneratorAttribute lgaAttribute, string strName)
        {
            Label lItemLabel = new Label() { FontAttributes = lgaAttribute.ItemFontAttribute, FontSize = lgaAttribute.ItemFontSize };
            lItemLabel.SetBinding(Label.TextProperty, new Binding(strName));

            return lItemLabel;
        }

        private View CreateListItemDate(ListGeneratorAttribute lgaAttribute, string strName)
        {
            Label lItemLabel = new Label() { FontAttributes = lgaAttribute.ItemFontAttribute, FontSize = lgaAttribute.ItemFontSize };
            lItemLabel.SetBinding(Label.TextProperty, new Binding(strName));

            return lItemLabel;
        }

        /// <summary>
        /// The converter turns the stored bytes into an ImageSource for the cell.
        /// </summary>
        private View CreateListItemSignature(ListGeneratorAttribute lgaAttribute, string strName)
        {
            Image iSignature = new Image ();
            iSignature.SetBinding(Image.SourceProperty, new Binding(strName, converter: new ByteToImageFieldConverter()));

            return iSignature;
        }

        /// <summary>
        /// Maps item types to grid column classes; a failure is logged and returns null.
        /// </summary>
        private GridColumn CreateGridComponent(ListGeneratorAttribute lgaAttribute, string strPropName)
        {
            GridColumn gcGridColumn = null;
            try
            {
                switch (lgaAttribute.Type)
                {
                    case ListItemTypeEnum.Label:
                        gcGridColumn = CreateGridTextColumn(lgaAttribute, strPropName);
                        break;
                    case ListItemTypeEnum.Date:
                        gcGridColumn = CreateGridDateColumn(lgaAttribute, strPropName);
                        break;
                    case ListItemTypeEnum.Signature:
                        gcGridColumn = CreateGridSignatureColumn(lgaAttribute, strPropName);
                        break;
                    default:
                        gcGridColumn = CreateGridTextColumn(lgaAttribute, strPropName);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            return gcGridColumn;
        }

        private GridTextColumn CreateGridTextColumn(ListGeneratorAttribute lgaAttribute, string strName)
        {
            GridTextColumn gtcColumn = new GridTextColumn();
            gtcColumn.HeaderText = lgaAttribute.Header;
            gtcColumn.HeaderFontAttribute = lgaAttribute.HeaderFontAttribute;
            gtcColumn.HeaderCellTextSize = lgaAttribute.HeaderFontSize;
            gtcColumn.MappingName = strName;

            return gtcColumn;
        }

        private GridDateTimeColumn CreateGridDateColumn(ListGeneratorAttribute lgaAttribute, string strName)
        {
            GridDateTimeColumn gdcColumn = new GridDateTimeColumn();
            gdcColumn.HeaderText = lgaAttribute.Header;
            gdcColumn.HeaderFontAttribute = lgaAttribute.HeaderFontAttribute;
            gdcColumn.HeaderCellTextSize = lgaAttribute.HeaderFontSize;
            gdcColumn.MappingName = strName;

            return gdcColumn;
        }

        private GridImageColumn CreateGridSignatureColumn(ListGeneratorAttribute lgaAttribute, string strName)
        {
            GridImageColumn gicColumn = new GridImageColumn();
            gicColumn.HeaderText = lgaAttribute.Header;
            gicColumn.HeaderFontAttribute = lgaAttribute.HeaderFontAttribute;
            gicColumn.HeaderCellTextSize = lgaAttribute.HeaderFontSize;
            gicColumn.MappingName = strName;
            // The cell shows the converted image instead of the raw bytes named by MappingName.
            gicColumn.DisplayBinding = new Binding(strName, BindingMode.Default, new ByteToImageFieldConverter());

            return gicColumn;
        }

        /// <summary>
        /// Read-only counterpart of CreateComponent, bound to SelectedItem. Most value kinds show
        /// as a label of the value's text, while booleans, date-times, times, signatures and PDFs
        /// get their own views. A failure is logged and returns null, which SetUpDataViewForm
        /// skips.
        /// </summary>
        private View CreateViewComponent(int intTabIndex, PropertyInfo piProp)
        {
            View vComponent = null;
            try
            {
                FormGeneratorAttribute atr = (FormGeneratorAttribute)Attribute.GetCustomAttribute(piProp, typeof(FormGeneratorAttribute));

                Binding bBinding = new Binding(piProp.Name)
                {
                    Source = SelectedItem,
                };

                switch (atr.Type)
                {
                    case ComponentTypeEnum.Boolean:
                        vComponent = CreateViewBooleanQuestion(intTabIndex, bBinding, atr);
                        break;
                    case ComponentTypeEnum.RadioGroup:
                    case ComponentTypeEnum.Number:
                    case ComponentTypeEnum.NumberUpDown:
                    case ComponentTypeEnum.Currency:
                    case ComponentTypeEnum.Decimal:
                    case ComponentTypeEnum.DecimalUpDown:
                    case ComponentTypeEnum.ShortString:
                    case ComponentTypeEnum.LargeString:
                    case ComponentTypeEnum.AutoCompleteList:
                        vComponent = CreateViewLabelQuestion(intTabIndex, bBinding, atr);
                        break;
                    case ComponentTypeEnum.DateTime:
                        vComponent = CreateViewDateQuestion(intTabIndex, bBinding, atr);
                        break;
                    case ComponentTypeEnum.Time:
                        vComponent = CreateViewTimeQuestion(intTabIndex, bBinding, atr);
                        break;
                    case ComponentTypeEnum.Signature:
                        vComponent = CreateViewSignatureQuestion(intTabIndex, bBinding, atr);
                        break;
                    case ComponentTypeEnum.PDFFilePicker:
                        vComponent = CreateViewPDFQuestion(intTabIndex, bBinding, atr);
                        break;
                    default:
                        vComponent = CreateViewLabelQuestion(intTabIndex, bBinding, atr);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogError(MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            return vComponent;
        }

        /// <summary>
        /// Check box bound to the stored value; unlike the entry version it leaves IsEnabled at its
        /// default.
        /// </summary>
        private View CreateViewBooleanQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfCheckBox cbBoolean = new SfCheckBox()
            {
                IsChecked = false,
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin
            };

            cbBoolean.SetBinding(SfCheckBox.IsCheckedProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(cbBoolean, 1);
            gGrid.Children.Add(cbBoolean);

            return gGrid;
        }

        /// <summary>
        /// The label shows the bound value's string form, so numbers and lookup keys appear as
        /// stored, not as display text.
        /// </summary>
        private View CreateViewLabelQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            Label lValue = new Label
            {
                FontSize = fgAttribute.ComponentFontSize,
                Margin = fgAttribute.ComponentMargin
            };

            lValue.SetBinding(Label.TextProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(lValue, 1);
            gGrid.Children.Add(lValue);

            return gGrid;
        }

        /// <summary>
        /// Used for DateTime properties; the label shows the value's default string form.
        /// </summary>
        private View CreateViewDateQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            Label lValue = new Label
            {
                FontSize = fgAttribute.ComponentFontSize,
                Margin = fgAttribute.ComponentMargin
            };

            lValue.SetBinding(Label.TextProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(lValue, 1);
            gGrid.Children.Add(lValue);

            return gGrid;
        }

        private View CreateViewTimeQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            Label lValue = new Label
            {
                FontSize = fgAttribute.ComponentFontSize,
                Margin = fgAttribute.ComponentMargin,
                FormattedText = fgAttribute.TimeFormat
            };

            lValue.SetBinding(Label.TextProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(lValue, 1);
            gGrid.Children.Add(lValue);

            return gGrid;
        }

        /// <summary>
        /// Shows a stored signature as an image instead of an editable pad.
        /// </summary>
        private View CreateViewSignatureQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            Image iSignature = new Image()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                HeightRequest = fgAttribute.SignatureHeight
            };

            // Each CreateViewComponent call creates its own Binding, so adding a converter here
            // affects only this row.
            bBinding.Converter = new ByteToImageFieldConverter();
            iSignature.SetBinding(Image.SourceProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(iSignature, 1);
            gGrid.Children.Add(iSignature);

            return gGrid;
        }

        /// <summary>
        /// Viewer whose PDFData follows the bound bytes; it is also recorded in PDFViewers.
        /// </summary>
        private View CreateViewPDFQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            PDFViewer pvPDFViewer = new PDFViewer()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                HeightRequest = fgAttribute.PDFViewerHeight
            };

            pvPDFViewer.SetBinding(PDFViewer.PDFDataProperty, bBinding);

            PDFViewers.Add(pvPDFViewer);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(pvPDFViewer, 1);
            gGrid.Children.Add(pvPDFViewer);

            return gGrid;
        }

        /// <summary>
        /// Shows the first page of the stored PDF as a picture through ByteToPDFImageConverter.
        /// </summary>
        private View CreateViewPDFImageQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            Image iPDFImage = new Image()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                HeightRequest = fgAttribute.PDFViewerHeight
            };

            bBinding.Converter = new ByteToPDFImageConverter();
            iPDFImage.SetBinding(Image.SourceProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(iPDFImage, 1);
            gGrid.Children.Add(iPDFImage);

            return gGrid;
        }

        /// <summary>
        /// Writes the bytes to a temporary file through ByteToUriConverter and loads that file path
        /// into the web view.
        /// </summary>
        private View CreateViewPDFWebViewQuestion(int intTabIndex, Binding bBinding, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            CustomWebView wvWebView = new CustomWebView()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                HeightRequest = fgAttribute.PDFViewerHeight
            };

            bBinding.Converter = new ByteToUriConverter();
            bBinding.Mode = BindingMode.TwoWay;
            wvWebView.SetBinding(CustomWebView.UriProperty, bBinding);

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(wvWebView, 1);
            gGrid.Children.Add(wvWebView);

            return gGrid;
        }

        /// <summary>
        /// Overload taking the property: reads the bytes once from SelectedItem and loads them, so
        /// later changes to the property are not shown.
        /// </summary>
        private View CreateViewPDFQuestion(int intTabIndex, PropertyInfo piProp, FormGeneratorAttribute fgAttribute)
        {
            Label lLabel = new Label
            {
                Text = fgAttribute.LabelContent,
                FontAttributes = fgAttribute.LabelFontAttribute,
                FontSize = fgAttribute.LabelFontSize,
                Margin = fgAttribute.LabelMargin
            };

            SfPdfViewer pvPDFViewer = new SfPdfViewer()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgAttribute.ComponentMargin,
                HeightRequest = fgAttribute.PDFViewerHeight
            };

            object oValue = piProp.GetValue(SelectedItem);

            if (oValue != null)
            {
                byte[] bytes = (byte[])oValue;
                pvPDFViewer.LoadDocument(new MemoryStream(bytes));
            }

            Grid gGrid = new Grid { Padding = new Thickness(5, 5, 5, 5) };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);

            Grid.SetRow(pvPDFViewer, 1);
            gGrid.Children.Add(pvPDFViewer);

            return gGrid;
        }

        /// <summary>
        /// Makes a round floating button. PositionProportional with 0.95 places the 80x80 box at
        /// 95% of the free space, so in a 400-wide layout x is (400-80)*0.95 = 304. CornerRadius is
        /// half the width, 40, and an icon is set only when a path is given.
        /// </summary>
        private void CreateFAB(SfButton bButton, string strText, string strImage, Color cBack)
        {
            AbsoluteLayout.SetLayoutBounds(bButton, new Rectangle(0.95, 0.95, 80, 80));
            AbsoluteLayout.SetLayoutFlags(bButton, AbsoluteLayoutFlags.PositionProportional);

            bButton.BackgroundColor = cBack;
            bButton.FontAttributes = FontAttributes.Bold;
            bButton.FontSize = 40;
            bButton.Text = strText;

            if (strImage != string.Empty)
            {
                bButton.ImageSource = ImageSource.FromFile(strImage);
                bButton.ShowIcon = true;
            }

            bButton.WidthRequest = 80;
            bButton.HeightRequest = 80;
            bButton.CornerRadius = bButton.WidthRequest / 2;
        }

        /// <summary>
        /// Writes the bytes to temp.pdf in the temp folder, replacing any earlier file, and returns
        /// the stream still open; null input leaves an empty file.
        /// </summary>
        public class ByteToPDFFieldConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string tPath = System.IO.Path.GetTempPath();
                string fileName = System.IO.Path.Combine(tPath, "temp.pdf");

                if (File.Exists(fileName))
                    File.Delete(fileName);

                // FileMode.Create makes a new file or truncates an existing one.
                FileStream fsStream = new FileStream(fileName, FileMode.Create);

                try
                {
                    if (value != null)
                    {
                        byte[] bytes = (byte[])value;

                        for (int i = 0; i < bytes.Length; i++)
                        {
                            fsStream.WriteByte(bytes[i]);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ErrorLogging.LogError(nameof(Convert), ex.Message);
                }

                return fsStream;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The same temp.pdf write, but the stream is closed and the path is returned for a web
        /// view. These converters all use one file name, so each conversion overwrites the previous
        /// file.
        /// </summary>
        public class ByteToUriConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string tPath = System.IO.Path.GetTempPath();
                string fileName = System.IO.Path.Combine(tPath, "temp.pdf");

                if (File.Exists(fileName))
                    File.Delete(fileName);

                FileStream fsStream = new FileStream(fileName, FileMode.Create);

                try
                {
                    if (value != null)
                    {
                        byte[] bytes = (byte[])value;

                        for (int i = 0; i < bytes.Length; i++)
                        {
                            fsStream.WriteByte(bytes[i]);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ErrorLogging.LogError(nameof(Convert), ex.Message);
                }
                // Closing here flushes the bytes to disk before the path is handed on.
                fsStream.Dispose();

                return fileName;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Writes the bytes to temp.pdf, loads that stream into an off-screen SfPdfViewer and
        /// returns an image source for page index 0. Null input or a failure gives a null image.
        /// </summary>
        public class ByteToPDFImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                SfPdfViewer pdfViewerControl = new SfPdfViewer();
                ImageSource imgImage = null;

                string tPath = System.IO.Path.GetTempPath();
                string fileName = System.IO.Path.Combine(tPath, "temp.pdf");

                if (File.Exists(fileName))
                    File.Delete(fileName);

                FileStream fsStream = new FileStream(fileName, FileMode.Create);

                try
                {
                    if (value != null)
                    {
                        byte[] bytes = (byte[])value;

                        for (int i = 0; i < bytes.Length; i++)
                        {
                            fsStream.WriteByte(bytes[i]);
                        }
                    
                        pdfViewerControl.LoadDocument(fsStream);
                        // The lambda runs when the image loads, so the page export happens at that
                        // time, not during Convert.
                        imgImage = ImageSource.FromStream(() => pdfViewerControl.ExportAsImage(0));
                    }
                }
                catch (System.Exception ex)
                {
                    ErrorLogging.LogError(nameof(Convert), ex.Message);
                }

                return imgImage;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The factory makes a new MemoryStream each time the source is loaded, so the image can be
        /// read more than once. Null input gives no image.
        /// </summary>
        public class ByteToImageFieldConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                ImageSource imgImage = null;

                if (value != null)
                {
                    byte[] imageAsBytes = (byte[])value;
                    imgImage = ImageSource.FromStream(()=> new MemoryStream(imageAsBytes));
                }

                return imgImage;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Wraps the bytes in a new MemoryStream; null input gives null.
        /// </summary>
        public class ByteToStreamFieldConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                Stream sStream = null;

                if (value != null)
                {
                    byte[] imageAsBytes = (byte[])value;
                    sStream = new MemoryStream(imageAsBytes);
                }

                return sStream;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Keeps the objects and the combination kind given at construction; Convert and
        /// ConvertBack pass the value through unchanged.
        /// </summary>
        public class ObjectCombineFieldConverter : IValueConverter
        {
            private BindableObject[] m_arrBindingObjects;
            private CombineEnum m_ceCombineType = CombineEnum.Addition;
            public ObjectCombineFieldConverter(BindableObject[] arrBindingObjects, CombineEnum ceCombineType)
            {
                m_arrBindingObjects = arrBindingObjects;
                m_ceCombineType = ceCombineType;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }

            private object CombineValues() {
                object oValue = null;

                switch (m_ceCombineType)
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
                
                return oValue;
            }
        }

        /// <summary>
        /// Ignores the bound value and returns the TimeSpan from the first date to the second, both
        /// fixed when the converter was made: dates two days apart give a two-day TimeSpan in
        /// either direction.
        /// </summary>
        public class DateDifferenceFieldConverter : IValueConverter
        {
            private DateTime m_dtDate1, m_dtDate2;

            public DateDifferenceFieldConverter(DateTime dtDate1, DateTime dtDate2)
            {
                m_dtDate1 = dtDate1;
                m_dtDate2 = dtDate2;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (m_dtDate2 - m_dtDate1);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (m_dtDate2 - m_dtDate1);
            }
        }

        /// <summary>
        /// Signature pad with a bindable byte[] ImageData; the drawing is copied into it only when
        /// SetImageData is called.
        /// </summary>
        public class SignaturePad : SignaturePadView
        {
            public static readonly BindableProperty ImageDataProperty = BindableProperty.Create("ImageData", typeof(byte[]), typeof(SignaturePad), null, BindingMode.TwoWay, null, null, null, null, null);

            public SignaturePad()
            {
                
            }

            public byte[] ImageData
            {
                get { return (byte[])GetValue(ImageDataProperty); }
                set { SetValue(ImageDataProperty, value); }
            }

            /// <summary>
            /// Exports the strokes as PNG. A null stream clears ImageData; otherwise the bytes are
            /// copied and assigned once. Errors are logged and ImageData keeps its previous value.
            /// </summary>
            public async Task SetImageData() {
                try
                {
                    using Stream sStream = await GetImageStreamAsync(SignatureImageFormat.Png);

                    if (sStream == null)
                        ImageData = null;
                    else
                    {
                        using (var ms = new MemoryStream())
                        {
                            sStream.CopyTo(ms);
                            ImageData = ms.ToArray();
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    ErrorLogging.LogError(nameof(SetImageData), ex.Message);
                }
            }
        }

        /// <summary>
        /// Lets one handler serve several forms by telling them apart through FormName.
        /// </summary>
        public class FormGenArgs : EventArgs
        {
            public string FormName { get; set; }

            public FormGenArgs(string strFormName)
            {
                FormName = strFormName;
            }
        }

        /// <summary>
        /// Default grid look with horizontal lines only.
        /// </summary>
        public class DefaultStyle : DataGridStyle
        {
            public DefaultStyle() { }

            public override GridLinesVisibility GetGridLinesVisibility()
            {
                return GridLinesVisibility.Horizontal;
            }
        }

        /// <summary>
        /// Dark grid theme: black header and rows with white text, light gray selection and
        /// borders, horizontal lines only.
        /// </summary>
        public class DarkStyle : DataGridStyle
        {
            public DarkStyle() { }

            public override Color GetHeaderBackgroundColor()
            {
                return Color.Black;
            }

            public override Color GetHeaderForegroundColor()
            {
                return Color.White;
            }

            public override Color GetRecordBackgroundColor()
            {
                return Color.Black;
            }

            public override Color GetRecordForegroundColor()
            {
                return Color.White;
            }
            public override Color GetSelectionBackgroundColor()
            {
                return Color.LightGray;
            }

            public override Color GetSelectionForegroundColor()
            {
                return Color.White;
            }

            public override Color GetCaptionSummaryRowBackgroundColor()
            {
                return Color.FromRgb(2, 2, 2);
            }

            public override Color GetBorderColor()
            {
                return Color.LightGray;
            }

            public override Color GetAlternatingRowBackgroundColor()
            {
                return Color.Black;
            }

            public override GridLinesVisibility GetGridLinesVisibility()
            {
                return GridLinesVisibility.Horizontal;
            }
        }

        /// <summary>
        /// Pass-through converter in both directions.
        /// </summary>
        public class ObjectToPropertyFieldConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }
        }

        /// <summary>
        /// WebView whose string Uri property is copied into Source on every change, so a binding
        /// can drive what is loaded.
        /// </summary>
        public class CustomWebView : WebView
        {
            public CustomWebView() { }

            public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(CustomWebView), null, BindingMode.OneWay, null, (b, o, n) => ((CustomWebView)b).Source = (string)n, null, null, null);
            public string Uri
            {
                get { return (string)GetValue(UriProperty); }
                set { SetValue(UriProperty, value); }
            }
        }

        /// <summary>
        /// SfPdfViewer that loads its document from a bindable byte array.
        /// </summary>
        public class PDFViewer : SfPdfViewer
        {
            public static readonly BindableProperty PDFDataProperty = BindableProperty.Create("PDFData", typeof(byte[]), typeof(PDFViewer), null, BindingMode.TwoWay, null, OnPDFDataChanged, null, null, null);

            private MemoryStream m_msPdfDocument;

            public PDFViewer() {
               
            }

            public byte[] PDFData
            {
                get => (byte[])GetValue(PDFDataProperty);
                set => SetValue(PDFDataProperty, value);
            }

            /// <summary>
            /// Reloads the stream kept from the last PDFData change.
            /// </summary>
            public void Load()
            {
                LoadDocument(m_msPdfDocument);
            }

            #region Event Handlers

            /// <summary>
            /// Disposes the previous stream before loading the new bytes. A null newValue does not
            /// match the byte[] pattern, so the document already loaded stays.
            /// </summary>
            private static void OnPDFDataChanged(BindableObject bindable, object oldValue, object newValue)
            {
                var viewer = bindable as PDFViewer;
                if (viewer is PDFViewer && newValue is byte[] bytes)
                {
                    if (viewer.m_msPdfDocument != null)
                    {
                        viewer.m_msPdfDocument.Dispose();
                        viewer.m_msPdfDocument = null;
                    }
                    if (bytes != null)
                        viewer.m_msPdfDocument = new MemoryStream(bytes);

                    viewer.LoadDocument(viewer.m_msPdfDocument);
                }
            }

            #endregion
        }

        /// <summary>
        /// Drawer row for one form, with an icon glyph and a title; tapping it selects the form's
        /// tab and toggles the drawer.
        /// </summary>
        public class NavItem : ViewCell
        {
            private SfTabView MainTabView;
            private SfNavigationDrawer NavDraw;
            public string NavText { get; set; } = String.Empty;
            public int NavIndex { get; set; } = 0;
            public string IconFontFamily = "";
            public int IconUnicode = 0;

            public NavItem(string strText, int intNavIndex, string strIconFontFamily, int intIconUnicode, SfTabView tvMainTabView, SfNavigationDrawer ndNavDraw) {
                NavText = strText;
                NavIndex = intNavIndex;
                MainTabView = tvMainTabView;
                NavDraw = ndNavDraw;

                IconFontFamily = strIconFontFamily;
                IconUnicode = intIconUnicode;

                Grid gGrid = new Grid() { Padding = new Thickness(10,10,10,10), BackgroundColor = Color.White };

                gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // char.ConvertFromUtf32 turns the code point into the glyph's string; values
                // outside the Unicode range or inside the surrogate range throw.
                Label IconLabel = new Label() { Text = char.ConvertFromUtf32(IconUnicode), FontFamily = IconFontFamily, TextColor = Color.Black };
                IconLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, IconLabel);

                Label TitleLabel = new Label() { Text = NavText, TextColor = Color.Black };
                TitleLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, TitleLabel);

                Grid.SetColumn(IconLabel, 0);
                Grid.SetColumn(TitleLabel, 1);

                gGrid.Children.Add(IconLabel);
                gGrid.Children.Add(TitleLabel);

                Tapped += NavItem_Tapped;

                View = gGrid;
            }

            private void NavItem_Tapped(object sender, EventArgs e)
            {
                // Selecting by index relies on NavIndex matching the tab's position when
                // InitialiseForm added it.
                MainTabView.SelectedIndex = NavIndex;
                NavDraw.ToggleDrawer();
            }
        }

        /// <summary>
        /// Radio group whose buttons share one SfRadioGroupKey, so checking one unchecks the
        /// others; the checked button's text is copied into SelectedItem.
        /// </summary>
        public class RadioGroup : SfRadioGroup
        {
            private SfRadioGroupKey m_rgkGroupKey;

            public RadioGroup()
            {
                m_rgkGroupKey = new SfRadioGroupKey();

                // Added buttons receive this key in Add, which is what links them to this handler.
                m_rgkGroupKey.CheckedChanged += m_rgkGroupKey_CheckedChanged;
            }

            private void m_rgkGroupKey_CheckedChanged(object sender, Syncfusion.XForms.Buttons.CheckedChangedEventArgs e)
            {
                if (e.CurrentItem != null)
                    SelectedItem = e.CurrentItem.Text;
            }

            public void Add(SfRadioButton rbButton)
            {
                rbButton.GroupKey = m_rgkGroupKey;
                Children.Add(rbButton);
            }

            /// <summary>
            /// TwoWay by default, so a checked button's text flows to the bound string property.
            /// </summary>
            public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(string), typeof(RadioGroup), null, BindingMode.TwoWay);

            public string SelectedItem
            {
                get => (string)GetValue(SelectedItemProperty);
                set => SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// Static error log kept in the same database as the records. Initialise must run before
        /// LogError, and the FormGen constructors call it right after opening the connection.
        /// </summary>
        public static class ErrorLogging
        {
            private static SQLiteAsyncConnection m_sacConnect;

            public class ErrorLog
            {
                /// <summary>
                /// A new Guid per entry means InsertOrReplace always adds a row; the date is when
                /// the entry object was created.
                /// </summary>
                [PrimaryKey]
                public Guid ErrorLogID { get; set; } = Guid.NewGuid();
                public DateTime ErrorLogDate { get; set; } = DateTime.Now;
                public string FuncName { get; set; } = String.Empty;
                public string LogDetails { get; set; } = String.Empty;
            }

            public static void Initialise(SQLiteAsyncConnection sacConnect)
            {
                m_sacConnect = sacConnect;
                // Blocks until the log table exists, so the first LogError has a table to write
                // to.
                m_sacConnect.CreateTableAsync<ErrorLog>().Wait();
            }

            /// <summary>
            /// async void, so callers cannot await it or catch its errors; the insert completes in
            /// the background.
            /// </summary>
            public static async void LogError(string strFuncName, string strLog)
            {
                await m_sacConnect.InsertOrReplaceAsync(new ErrorLog() { FuncName = strFuncName, LogDetails = strLog});
            }

            public static async Task<List<ErrorLog>> GetLogs()
            {
                return await m_sacConnect.Table<ErrorLog>().ToListAsync();
            }

            /// <summary>
            /// Returns the number of log rows deleted.
            /// </summary>
            public static async Task<int> ClearAll()
            {
                return await m_sacConnect.DeleteAllAsync<ErrorLog>();
            }
        }
    }
}
