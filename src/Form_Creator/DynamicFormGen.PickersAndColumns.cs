/*
 * Builds the Xamarin.Forms views and Syncfusion grid columns that a generated form is made of, one
 * FormGenField at a time. Each question builder returns a Grid with 5-unit padding, the field's
 * label in row 0 and its control in row 1. It also stores that control on the field, as
 * EntryControl or as ViewControl for the checkbox, so later code can reach it without walking the
 * layout. CreateListComponent and CreateGridComponent choose a list cell or grid column by the
 * field's ListItemType. CreateViewComponent builds one two-way binding and chooses a question
 * builder by ComponentTypeEnum. All three log any exception and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SOLMEREX.Form_Creator.DynamicFormGen;

namespace SOLMEREX.Form_Creator
{
    public partial class DynamicFormGen : INotifyPropertyChanged
    {

        #region Form_Components


        #region Question_Components
        /// <summary>
        /// Date and time entry: a DateAndTimePicker with a Now button beside it, and the label
        /// spanning both columns above them.
        /// </summary>
        private View CreateDateTimeQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            // The tab index comes from the caller, so fields tab in the order the caller numbers
            // them. IsEnabled follows the field, so a disabled field shows a picker the user
            // cannot change.
            DateAndTimePicker dpDatePicker = new DateAndTimePicker()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgField.ComponentMargin,
                IsEnabled = fgField.Enabled,
                VerticalOptions = LayoutOptions.Center
            };
            // The picker is stored on the field before layout, so code holding the field can read
            // or set its date and time later.
            fgField.EntryControl = dpDatePicker;

            Button btn = new Button()
            {
                Text = "Now",
                Margin = fgField.ComponentMargin,
                FontSize = fgField.ComponentFontSize
            };

            btn.Clicked += (sender, args) => {

                try
                {
                    // One DateTime.Now reading fills both halves of the picker, so the date and
                    // the time of day come from the same instant. An exception thrown while
                    // setting them is caught and not passed on.
                    DateTime currenDateTime = DateTime.Now;
                    dpDatePicker.DatePicker.Date = currenDateTime;
                    dpDatePicker.TimePicker.Time = currenDateTime.TimeOfDay;
                }
                catch (Exception e) { }
            };

            // Padding of 5 on every side shrinks the space the columns share. For example, a
            // 400-wide grid has 390 inside.
            Grid gGrid = new Grid()
            {
                Padding = new Thickness(5, 5, 5, 5)
            };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Column 0 is one star and column 1 is 0.3 star. With 390 units inside the padding,
            // column 1 gets 390 × 0.3 / 1.3 = 90 and column 0 gets 300.
            gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            // The label spans both columns of row 0. The picker is given no column, so it stays in
            // the default column 0, and the Now button takes column 1 of row 1.
            Grid.SetColumnSpan(lLabel, 2);
            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);
            Grid.SetRow(dpDatePicker, 1);
            Grid.SetColumn(lLabel, 0);
            gGrid.Children.Add(dpDatePicker);
            Grid.SetRow(btn, 1);
            Grid.SetColumn(btn, 1);
            gGrid.Children.Add(btn);

            return gGrid;
        }

        /// <summary>
        /// Same layout as the date and time question, but with a plain TimePicker driven by the
        /// caller's binding.
        /// </summary>
        private View CreateTimeQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            // Unlike the date and time picker, this one also takes the field's component font
            // size.
            TimePicker tpTimePicker = new TimePicker()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgField.ComponentMargin,
                IsEnabled = fgField.Enabled,
                FontSize = fgField.ComponentFontSize
            };
            // The caller's binding drives TimePicker.Time, a TimeSpan. When Now sets Time below,
            // the new value goes out through this binding as far as its mode writes back.
            tpTimePicker.SetBinding(TimePicker.TimeProperty, bBinding);
            fgField.EntryControl = tpTimePicker;

            Button btn = new Button()
            {
                Text = "Now",
                Margin = fgField.ComponentMargin,
                FontSize = fgField.ComponentFontSize
            };

            btn.Clicked += (sender, args) => {

                try
                {
                    // Only the time of day is taken from the clock, seconds and fractions
                    // included. For example, 14:30:05.2 today gives a TimeSpan of 14:30:05.2.
                    // Failures go to DebugLog.ManageExceptions.
                    tpTimePicker.Time = DateTime.Now.TimeOfDay;
                }
                catch (Exception e)
                {
                    DebugLog.ManageExceptions(e);
                }
            };

            Grid gGrid = new Grid()
            {
                Padding = new Thickness(5, 5, 5, 5)
            };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Same 1 : 0.3 column split as the date and time question: about 77% of the width for
            // the picker and 23% for the button.
            gGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            Grid.SetColumnSpan(lLabel, 2);
            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);
            Grid.SetRow(tpTimePicker, 1);
            Grid.SetColumn(lLabel, 0);
            gGrid.Children.Add(tpTimePicker);
            Grid.SetRow(btn, 1);
            Grid.SetColumn(btn, 1);
            gGrid.Children.Add(btn);

            return gGrid;
        }

        /// <summary>
        /// Signature entry: a single column, with the label above the pad and the pad's height
        /// taken from fgField.SignatureHeight.
        /// </summary>
        private View CreateSignatureQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            SignaturePad spSignaturePad = new SignaturePad()
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgField.ComponentMargin,
                IsEnabled = fgField.Enabled,
                HeightRequest = fgField.SignatureHeight
            };
            // The pad's ImageData is tied to the caller's binding, so the field's value and the
            // pad follow each other as far as the binding's mode allows.
            spSignaturePad.SetBinding(SignaturePad.ImageDataProperty, bBinding);
            fgField.EntryControl = spSignaturePad;

            Grid gGrid = new Grid()
            {
                Padding = new Thickness(5, 5, 5, 5)
            };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // With no column definitions, both children share one full-width column.
            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);
            Grid.SetRow(spSignaturePad, 1);
            gGrid.Children.Add(spSignaturePad);

            return gGrid;
        }

        /// <summary>
        /// Single file entry: a PDFFilePicker built with a new, unconfigured PickOptions and
        /// captioned FILE, in one column below the label.
        /// </summary>
        private View CreateFilePickerQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            PickOptions pickOptions = new PickOptions();
            // The height comes from fgField.FilePickerHeight, the same setting the multi-file
            // picker uses.
            PDFFilePicker PDFpicker = new PDFFilePicker(pickOptions)
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgField.ComponentMargin,
                IsEnabled = fgField.Enabled,
                HeightRequest = fgField.FilePickerHeight,
                Text = "FILE"
            };

            // No binding is set on this picker; other code reaches it through
            // fgField.EntryControl.
            fgField.EntryControl = PDFpicker;

            Grid gGrid = new Grid()
            {
                Padding = new Thickness(5, 5, 5, 5)
            };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);
            Grid.SetRow(PDFpicker, 1);
            gGrid.Children.Add(PDFpicker);

            return gGrid;
        }

        /// <summary>
        /// Multi-file entry: like the single picker, but handed the files already held for this
        /// field's column.
        /// </summary>
        private View CreateMultiFilePickerQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            PickOptions pickOptions = new PickOptions();
            List<FormGenResultFiles> filesList = new List<FormGenResultFiles>();
            // Files is looked up by column name. For example, a field whose ColumnName is
            // Attachments gets Files["Attachments"] when that key exists, otherwise a new empty
            // list.
            if (Files.ContainsKey(fgField.ColumnName))
                filesList = Files[fgField.ColumnName];
            // The list found above is passed to the picker's constructor together with the default
            // PickOptions.
            MultiFilePicker MultiFilePDFpicker = new MultiFilePicker(pickOptions, filesList)
            {
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgField.ComponentMargin,
                IsEnabled = fgField.Enabled,
                HeightRequest = fgField.FilePickerHeight
            };

            fgField.EntryControl = MultiFilePDFpicker;

            Grid gGrid = new Grid()
            {
                Padding = new Thickness(5, 5, 5, 5)
            };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);
            Grid.SetRow(MultiFilePDFpicker, 1);
            gGrid.Children.Add(MultiFilePDFpicker);

            return gGrid;
        }

        #endregion Question_Components


        #region Grid_Components

        /// <summary>
        /// Only exactly int, Int64, double, float and decimal get the numeric keyboard. Any other
        /// type, including int?, short or string, gets the default keyboard.
        /// </summary>
        private Xamarin.Forms.Keyboard KeyboardFromType(Type tType)
        {
            bool bIsNumeric = tType == typeof(int) ||
                              tType == typeof(Int64) || tType == typeof(double) || tType == typeof(float) ||
                              tType == typeof(decimal);
            if (bIsNumeric == true)
                return Xamarin.Forms.Keyboard.Numeric;
            else
                return Xamarin.Forms.Keyboard.Default;
        }

        /// <summary>
        /// Builds a list cell for a field. Label and Date both give a text label bound to the
        /// column, Signature gives an image, and any other ListItemType falls back to the text
        /// label.
        /// </summary>
        private View CreateListComponent(FormGenField fgField)
        {
            View control = null;
            try
            {
                switch (fgField.ListItemType)
                {
                    case ListItemTypeEnum.Label:
                        control = this.CreateListItemLabel(fgField);
                        break;
                    case ListItemTypeEnum.Date:
                        control = this.CreateListItemDate(fgField);
                        break;
                    case ListItemTypeEnum.Signature:
                        control = this.CreateListItemSignature(fgField);
                        break;
                    // A ListItemType with no case here, such as Time or Link, is shown as plain
                    // text.
                    default:
                        control = this.CreateListItemLabel(fgField);
                        break;
                }
            }
            catch (Exception ex)
            {
                // On failure the exception is logged and null is returned, so callers must allow
                // for a null view.
                DebugLog.ManageExceptions(ex);
            }
            return control;
        }

        /// <summary>
        /// Header text and style come from the field's Header settings, not its Label settings.
        /// </summary>
        private View CreateListHeaderLabel(FormGenField fgField)
        {
            Label lControl = new Label()
            {
                Text = fgField.Header,
                FontAttributes = fgField.HeaderFontAttribute,
                FontSize = fgField.HeaderFontSize
            };
            return lControl;
        }
        /// <summary>
        /// The binding has no Source, so it reads the ColumnName property from whatever
        /// BindingContext the cell receives, such as a row item.
        /// </summary>
        private View CreateListItemLabel(FormGenField fgField)
        {
            Label lControl = new Label()
            {
                FontAttributes = fgField.ItemFontAttribute,
                FontSize = fgField.ItemFontSize
            };
            lControl.SetBinding(Label.TextProperty, new Binding(fgField.ColumnName));
            return lControl;
        }
        /// <summary>
        /// Shows the date through the same plain text binding as a label; no date format is applied
        /// here.
        /// </summary>
        private View CreateListItemDate(FormGenField fgField)
        {
            Label lControl = new Label()
            {
                FontAttributes = fgField.ItemFontAttribute,
                FontSize = fgField.ItemFontSize
            };
            lControl.SetBinding(Label.TextProperty, new Binding(fgField.ColumnName));
            return lControl;
        }
        private View CreateListItemSignature(FormGenField fgField)
        {
            Image iControl = new Image();
            // The column's value passes through ByteToImageFieldConverter before it reaches
            // Image.Source.
            iControl.SetBinding(Image.SourceProperty, new Binding(fgField.ColumnName) { Converter= new ByteToImageFieldConverter() });
            return iControl;
        }

        /// <summary>
        /// Builds a grid column for a field by its ListItemType. Link and any unlisted type get a
        /// plain text column, and a failure is logged and yields null.
        /// </summary>
        private Syncfusion.SfDataGrid.XForms.GridColumn CreateGridComponent(FormGenField fgField)
        {
            Syncfusion.SfDataGrid.XForms.GridColumn control = null;
            try
            {
                switch (fgField.ListItemType)
                {
                    case ListItemTypeEnum.Label:
                        control = this.CreateGridTextColumn(fgField);
                        break;
                    case ListItemTypeEnum.Date:
                        control = this.CreateGridDateColumn(fgField);
                        break;
                    case ListItemTypeEnum.DateTime:
                        control = this.CreateGridDateTimeColumn(fgField);
                        break;
                    case ListItemTypeEnum.Time:
                        control = this.CreateGridTimeColumn(fgField);
                        break;
                    case ListItemTypeEnum.Signature:
                        control = this.CreateGridImageColumn(fgField);
                        break;
                    case ListItemTypeEnum.Link:
                        control = this.CreateGridTextColumn(fgField);
                        break;
                    // This default also covers any enum value added later without its own case.
                    default:
                        control = this.CreateGridTextColumn(fgField);
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return control;
        }
        /// <summary>
        /// MappingName ties the column to the row property named by ColumnName; the header text,
        /// font and size come from the field.
        /// </summary>
        private Syncfusion.SfDataGrid.XForms.GridTextColumn CreateGridTextColumn(FormGenField fgField)
        {            
            Syncfusion.SfDataGrid.XForms.GridTextColumn tcControl = new Syncfusion.SfDataGrid.XForms.GridTextColumn()
            {
                HeaderText = fgField.Header,
                HeaderFontAttribute = fgField.HeaderFontAttribute,
                HeaderCellTextSize = fgField.HeaderFontSize,
                MappingName = fgField.ColumnName
            };
            return tcControl;
        }
        /// <summary>
        /// The Date and DateTime columns differ only in their format string: DateFormat here,
        /// DateTimeFormat for the DateTime column.
        /// </summary>
        private Syncfusion.SfDataGrid.XForms.GridDateTimeColumn CreateGridDateColumn(FormGenField fgField)
        {
            Syncfusion.SfDataGrid.XForms.GridDateTimeColumn dcControl = new Syncfusion.SfDataGrid.XForms.GridDateTimeColumn()
            {
                HeaderText = fgField.Header,
                HeaderFontAttribute = fgField.HeaderFontAttribute,
                HeaderCellTextSize = fgField.HeaderFontSize,
                MappingName = fgField.ColumnName,
                Format = fgField.DateFormat
            };
            return dcControl;
        }

        private Syncfusion.SfDataGrid.XForms.GridDateTimeColumn CreateGridDateTimeColumn(FormGenField fgField)
        {
            Syncfusion.SfDataGrid.XForms.GridDateTimeColumn dtcControl = new Syncfusion.SfDataGrid.XForms.GridDateTimeColumn()
            {
                HeaderText = fgField.Header,
                HeaderFontAttribute = fgField.HeaderFontAttribute,
                HeaderCellTextSize = fgField.HeaderFontSize,
                MappingName = fgField.ColumnName,
                Format = fgField.DateTimeFormat
            };
            return dtcControl;
        }
        /// <summary>
        /// A time column is a text column whose DisplayBinding passes the value through
        /// ms_TimeConverter, while MappingName still names the raw column.
        /// </summary>
        private Syncfusion.SfDataGrid.XForms.GridTextColumn CreateGridTimeColumn(FormGenField fgField)
        {            
            Syncfusion.SfDataGrid.XForms.GridTextColumn tcControl = new Syncfusion.SfDataGrid.XForms.GridTextColumn()
            {
                HeaderText = fgField.Header,
                HeaderFontAttribute = fgField.HeaderFontAttribute,
                HeaderCellTextSize = fgField.HeaderFontSize,
                MappingName = fgField.ColumnName,
                DisplayBinding = new Binding(fgField.ColumnName, converter: ms_TimeConverter)
            };
            return tcControl;
        }
        /// <summary>
        /// MappingName adds _ImageSource to the column name, so a field named Signature maps to
        /// Signature_ImageSource. The column reads a row property by that name, not the raw column.
        /// </summary>
        private Syncfusion.SfDataGrid.XForms.GridImageColumn CreateGridImageColumn(FormGenField fgField)
        {
            Syncfusion.SfDataGrid.XForms.GridImageColumn icControl = new Syncfusion.SfDataGrid.XForms.GridImageColumn()
            {
                HeaderText = fgField.Header,
                HeaderFontAttribute = fgField.HeaderFontAttribute,
                HeaderCellTextSize = fgField.HeaderFontSize,
                MappingName = fgField.ColumnName + "_ImageSource"
            };
            return icControl;
        }

        /// <summary>
        /// Template column: each cell builds a centred, aspect-fit Image whose source is the column
        /// value passed through ms_ImageConverter.
        /// </summary>
        private Syncfusion.SfDataGrid.XForms.GridTemplateColumn CreateGridSignatureColumn(FormGenField fgField)
        {

            Syncfusion.SfDataGrid.XForms.GridTemplateColumn tcControl = new Syncfusion.SfDataGrid.XForms.GridTemplateColumn()
            {
                HeaderText = fgField.Header,
                HeaderFontAttribute = fgField.HeaderFontAttribute,
                HeaderCellTextSize = fgField.HeaderFontSize,
                MappingName = fgField.ColumnName
            };

            tcControl.CellTemplate = new DataTemplate(() =>
            {
                var image = new Image()
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit
                };
                // The image binding has no Source, so it reads ColumnName from the cell's
                // BindingContext.
                image.SetBinding(Image.SourceProperty, fgField.ColumnName, converter: ms_ImageConverter);
                return image;
            });

            return tcControl;
        }


        /// <summary>
        /// Builds a view of a field chosen by ComponentTypeEnum. Most types, and any unlisted one,
        /// fall back to the label question, and a failure is logged and yields null.
        /// </summary>
        private View CreateViewComponent(int intTabIndex, FormGenField fgField)
        {
            View control = null;
            // Each call builds one TwoWay binding on the Value path of a new DataRowBindingProxy
            // made from this generator and the field. The binding goes to whichever builder the
            // switch chooses.
            try
            {
                //Setting bindings between fields and their controls
                Binding bBinding = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Path = "Value",
                    Source = new DataRowBindingProxy(this, fgField)
                };
                switch (fgField.ComponentTypeEnum)
                {
                    case ComponentTypeEnum.Boolean:
                        control = this.CreateViewBooleanQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.RadioGroup:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.Number:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.NumberUpDown:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.Currency:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.Decimal:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.DecimalUpDown:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.ShortString:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.LargeString:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.AutoCompleteList:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                    // DateTime, Time, Signature, PDFFilePicker and Link are the only types here
                    // with builders of their own besides Boolean.
                    case ComponentTypeEnum.DateTime:
                        control = this.CreateViewDateQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.Time:
                        control = this.CreateViewTimeQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.Signature:
                        control = this.CreateViewSignatureQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.PDFFilePicker:
                        control = this.CreateViewDownloadQuestion(intTabIndex, bBinding, fgField);
                        break;
                    case ComponentTypeEnum.Link:
                        control = this.CreateViewHyperLinkQuestion(intTabIndex, bBinding, fgField);
                        break;
                    default:
                        control = this.CreateViewLabelQuestion(intTabIndex, bBinding, fgField);
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return control;
        }

        #region Question_Components
        /// <summary>
        /// Boolean view question: a checkbox that starts unchecked, with the label above it.
        /// </summary>
        private View CreateViewBooleanQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            Label lLabel = new Label()
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            Syncfusion.XForms.Buttons.SfCheckBox cbCheckBox = new Syncfusion.XForms.Buttons.SfCheckBox()
            {
                IsChecked = false,
                TabIndex = intTabIndex,
                IsTabStop = true,
                Margin = fgField.ComponentMargin
            };
            // The checkbox is stored in ViewControl, whereas the entry builders in this file store
            // their controls in EntryControl.
            fgField.ViewControl = cbCheckBox;

            Grid gGrid = new Grid()
            {
                Padding = new Thickness(5, 5, 5, 5)
            };
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(lLabel, 0);
            gGrid.Children.Add(lLabel);
            Grid.SetRow(cbCheckBox, 1);
            gGrid.Children.Add(cbCheckBox);

            return gGrid;
        }
        #endregion

        #endregion Grid_Components

        #endregion Form_Components
    }
}
