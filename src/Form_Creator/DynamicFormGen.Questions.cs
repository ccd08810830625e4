/*
 * Builds the input views for single fields of a generated form. Each builder takes a tab index, a
 * binding and a FormGenField. It makes a label from the field's label settings and an input
 * control set up from the field, then binds the control's value property to the given binding. It
 * stores the control in the field's EntryControl and returns a Grid with the label above the
 * control. The date builder adds a second column with a button that sets the picker to the current
 * date. The autocomplete builder reads the shared AutoCompleteLists dictionary and switches the
 * passed binding to two-way before using it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SOLMEREX;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace SOLMEREX.Form_Creator
{
    #region PageAndFormCreator
    public partial class DynamicFormGen
    {
        #region FormCreator
        /// <summary>
        /// Builds a checkbox question: the label goes in row 0 and an SfCheckBox bound through
        /// ToggleButton.IsCheckedProperty goes in row 1, so the bound source property should hold a
        /// bool.
        /// </summary>
        private View CreateBooleanQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            var lblLableContent = new Label {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute
                ,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            // IsChecked = false is only the starting state; once SetBinding below is applied, the
            // value comes from the binding source.
            var cbInput = new SfCheckBox { 
                IsChecked = false
                ,TabIndex = intTabIndex
                ,IsTabStop = true
                ,Margin = fgField.ComponentMargin
                
            };

            cbInput.SetBinding(ToggleButton.IsCheckedProperty, bBinding);

            // Keeps a reference to the created control on the field, so other code can reach the
            // live input through the FormGenField rather than searching the returned Grid.
            fgField.EntryControl = cbInput;

            // Two Auto rows size to their content and there are no column definitions, so the Grid
            // has a single column; Padding adds 5 units on every side.
            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(cbInput, 0, 1);

            return layout;
        }

        /// <summary>
        /// Builds a single-choice question: one SfRadioButton per string in fgField.RadioButtons,
        /// all inside one RadioGroup, with the group's SelectedItemProperty bound to the binding.
        /// </summary>
        private View CreateRadioQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute
            ,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            RadioGroup rgGroup = new RadioGroup();

            // Buttons are added in the order of RadioButtons, and each button's Text is the option
            // string. An empty list gives an empty group, while a null list makes foreach throw.
            foreach (string Element in fgField.RadioButtons)
            {
                SfRadioButton radio = new SfRadioButton {IsChecked = false, Margin = fgField.ComponentMargin, IsTabStop = true, Text = Element };

                rgGroup.Add(radio);

            }

            // The binding goes on the group, not on the individual buttons, so the group's
            // selected item is the only value sent to the source.
            rgGroup.SetBinding(RadioGroup.SelectedItemProperty, bBinding);

            // EntryControl holds the RadioGroup itself, not any single SfRadioButton.
            fgField.EntryControl = rgGroup;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(rgGroup, 0, 1);

            return layout;
        }

        /// <summary>
        /// Builds a number entry from SfNumericTextBox with FormatString "n". Decimal places are
        /// allowed only when the field opts in through IsVariableLength.
        /// </summary>
        private View CreateNumericQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            // With the default of 0, MaximumNumberDecimalDigits is 0 and the box takes whole
            // numbers only. For example, IsVariableLength true with VariableLength 3 allows up to
            // 3 decimal digits.
            int varLength = 0;

            if (fgField.IsVariableLength)
            {
                varLength = fgField.VariableLength;
            }

            var lblLableContent = new Label {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            //Numeric Entry - SFNumericTextBox - https://help.syncfusion.com/cr/cref_files/xamarin/Syncfusion.SfNumericTextBox.XForms~Syncfusion.SfNumericTextBox.SfNumericTextBox.html
            var dpNumeric = new SfNumericTextBox
            {
                TabIndex = intTabIndex
                ,IsTabStop = true
                , FormatString = "n"
                , MaximumNumberDecimalDigits = varLength
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
                , FontSize = fgField.ComponentFontSize
            };

            // SfNumericTextBox.ValueProperty is the bound value, so the source property should be
            // numeric; the displayed text is only its formatted form.
            dpNumeric.SetBinding(SfNumericTextBox.ValueProperty, bBinding);

            fgField.EntryControl = dpNumeric;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(dpNumeric, 0, 1);

            return layout;
        }

        /// <summary>
        /// Same as the numeric text box builder, but uses SfNumericUpDown, which adds step buttons
        /// that change the value by fgField.StepValue.
        /// </summary>
        private View CreateNumericUpDownQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            // Defaults to 0 decimal digits, so values stay whole unless IsVariableLength supplies
            // VariableLength. For example, VariableLength 2 with StepValue 0.25 lets steps give
            // 0.25, 0.5, 0.75.
            int varLength = 0;

            if (fgField.IsVariableLength)
            {
                varLength = fgField.VariableLength;
            }

            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };
            //Numeric Up Down - SFNumericUpDown - https://help.syncfusion.com/cr/xamarin/Syncfusion.SfNumericUpDown.XForms.SfNumericUpDown.html
            var dpNumeric = new SfNumericUpDown
            {
                TabIndex = intTabIndex
                ,IsTabStop = true
                , FormatString = "n"
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
                , FontSize = fgField.ComponentFontSize
                , MaximumDecimalDigits = varLength
                , StepValue = fgField.StepValue
            };

            // Binds the up-down's ValueProperty, so both typed values and step-button changes
            // reach the source through the same binding.
            dpNumeric.SetBinding(SfNumericUpDown.ValueProperty, bBinding);

            fgField.EntryControl = dpNumeric;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(dpNumeric, 0, 1);

            return layout;
        }

        /// <summary>
        /// Builds a decimal entry from SfNumericTextBox. It differs from the numeric builder only
        /// in the default precision and in leaving FormatString unset.
        /// </summary>
        private View CreateDecimalQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            // The default here is 1 decimal digit, so without IsVariableLength one fractional
            // digit is still allowed. VariableLength replaces it outright, so a VariableLength of
            // 0 would give whole numbers.
            int varLength = 1;

            if (fgField.IsVariableLength)
            {
                varLength = fgField.VariableLength;
            }

            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            //Decimal Entry - SFNumericTextBox - https://help.syncfusion.com/cr/cref_files/xamarin/Syncfusion.SfNumericTextBox.XForms~Syncfusion.SfNumericTextBox.SfNumericTextBox.html
            var dpDecimal = new SfNumericTextBox
            {
                MaximumNumberDecimalDigits = varLength,
                FontSize = fgField.ComponentFontSize
                ,TabIndex = intTabIndex
                ,IsTabStop = true
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
            };

            dpDecimal.SetBinding(SfNumericTextBox.ValueProperty, bBinding);

            fgField.EntryControl = dpDecimal;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(dpDecimal, 0, 1);

            return layout;
        }

        /// <summary>
        /// Up-down version of the decimal question: SfNumericUpDown with one decimal digit by
        /// default and steps of fgField.StepValue.
        /// </summary>
        private View CreateDecimalUpDownQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            // Starts at 1 decimal digit. For example, IsVariableLength false with StepValue 0.1
            // allows values such as 0.1 and 0.2 to one digit of precision.
            int varLength = 1;

            if (fgField.IsVariableLength)
            {
                varLength = fgField.VariableLength;
            }

            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };
            //Decimal Up Down - SFNumericUpDown - https://help.syncfusion.com/cr/xamarin/Syncfusion.SfNumericUpDown.XForms.SfNumericUpDown.html
            var dpDecimal = new SfNumericUpDown
            {
                MaximumDecimalDigits = varLength,
                FontSize = fgField.ComponentFontSize
                ,TabIndex = intTabIndex
                ,IsTabStop = true
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
                , StepValue = fgField.StepValue
            };

            dpDecimal.SetBinding(SfNumericUpDown.ValueProperty, bBinding);

            fgField.EntryControl = dpDecimal;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(dpDecimal, 0, 1);

            return layout;
        }

        /// <summary>
        /// Builds a currency entry from SfNumericTextBox with FormatString "c", the standard
        /// currency format string, with two decimal digits unless the field overrides them.
        /// </summary>
        private View CreateCurrencyQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            // The default of 2 matches the usual cents precision. VariableLength replaces it when
            // IsVariableLength is true, for example 4 for prices kept to four decimal places.
            int varLength = 2;

            if (fgField.IsVariableLength)
            {
                varLength = fgField.VariableLength;
            }

            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            //Currency Entry - SFNumericTextBox - https://help.syncfusion.com/cr/cref_files/xamarin/Syncfusion.SfNumericTextBox.XForms~Syncfusion.SfNumericTextBox.SfNumericTextBox.html
            var dpCurrency = new SfNumericTextBox
            {
                MaximumNumberDecimalDigits = varLength,
                FontSize = fgField.ComponentFontSize
                ,TabIndex = intTabIndex
                ,IsTabStop = true
                , FormatString = "c"
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
            };

            dpCurrency.SetBinding(SfNumericTextBox.ValueProperty, bBinding);

            fgField.EntryControl = dpCurrency;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(dpCurrency, 0, 1);

            return layout;
        }

        /// <summary>
        /// Builds a single-line text question from an Entry bound through Entry.TextProperty, with
        /// the field's PlaceHolder shown while the text is empty.
        /// </summary>
        private View CreateShortTextQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };
            //Text Entry - Entry - https://docs.microsoft.com/en-us/xamarin/xamarin-forms/user-interface/text/entry
            var txtEntry = new Entry
            {
                Keyboard = Keyboard.Text
                ,FontSize = fgField.ComponentFontSize
                ,TabIndex = intTabIndex
                ,IsTabStop = true
                , Placeholder = fgField.PlaceHolder
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
            };

            txtEntry.SetBinding(Entry.TextProperty, bBinding);

            fgField.EntryControl = txtEntry;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(txtEntry, 0, 1);

            return layout;
        }

        /// <summary>
        /// Builds a multi-line text question from an Editor bound through Editor.TextProperty.
        /// </summary>
        private View CreateLongTextQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            //Text Editor - Editor - https://docs.microsoft.com/en-us/xamarin/xamarin-forms/user-interface/text/editor
            Editor etrEditor = new Editor
            {
                Keyboard = Keyboard.Text
                ,FontSize = fgField.ComponentFontSize
                ,TabIndex = intTabIndex
                ,IsTabStop = true
                , AutoSize = EditorAutoSizeOption.TextChanges
                , HeightRequest = 200
                , Placeholder = fgField.PlaceHolder
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
            };

            etrEditor.SetBinding(Editor.TextProperty, bBinding);

            fgField.EntryControl = etrEditor;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(etrEditor, 0, 1);

            return layout;
        }

        /// <summary>
        /// Builds a searchable drop-down from ComboBox. It uses the field's display and value
        /// member paths and a data source looked up by AutoCompleteListTableName in
        /// AutoCompleteLists.
        /// </summary>
        private View CreateAutoCompleteList(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };

            // DisplayMemberPath picks the member shown in suggestions and SelectedValuePath the
            // member used as the value. ShowSuggestionsOnFocus and SuggestionMode.Contains make
            // the list open on focus and match typed text anywhere inside an item.
            ComboBox dlDropDown = new ComboBox
            {
                TabIndex = intTabIndex
                ,IsTabStop = true
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
                , TextSize = fgField.ComponentFontSize
                , MultiSelectMode = fgField.AutoCompleteSelectMode
                , DisplayMemberPath = fgField.AutoCompleteListTableDisplayField
                , SelectedValuePath = fgField.AutoCompleteListTableField
                , Keyboard = KeyboardFromType(fgField.PropertyType)
                , ShowSuggestionsOnFocus = true
                , EnableAutoSize = true
                , SuggestionMode = SuggestionMode.Contains
            };

            // When no list is stored under the table name, DataSource is left unset and the
            // control has nothing to suggest; no exception is raised for a missing key.
            if (AutoCompleteLists.ContainsKey(fgField.AutoCompleteListTableName))
                dlDropDown.DataSource = AutoCompleteLists[fgField.AutoCompleteListTableName];

            // Changes the Mode on the caller's Binding object itself, not on a copy. It must run
            // before SetBinding, because a Xamarin.Forms binding cannot be changed once it is
            // applied.
            bBinding.Mode = BindingMode.TwoWay;
            // Binds ComboBox.StringValueProperty, so the source property is exchanged as a string
            // in both directions.
            dlDropDown.SetBinding(ComboBox.StringValueProperty, bBinding);

            fgField.EntryControl = dlDropDown;

            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    }
            };

            layout.Children.Add(lblLableContent, 0, 0);
            layout.Children.Add(dlDropDown, 0, 1);

            return layout;
        }

        /// <summary>
        /// Builds a date question: a DatePicker shown with fgField.DateFormat, plus a "Now" button
        /// in a second column that fills in the current date and time.
        /// </summary>
        private View CreateDateQuestion(int intTabIndex, Binding bBinding, FormGenField fgField)
        {
            var lblLableContent = new Label
            {
                Text = fgField.LabelContent,
                FontAttributes = fgField.LabelFontAttribute,
                FontSize = fgField.LabelFontSize,
                Margin = fgField.LabelMargin
            };
            //Date Entry - DatePicker - https://docs.microsoft.com/en-us/xamarin/xamarin-forms/user-interface/datetimepicker
            var dpDatePicker = new DatePicker
            {
                TabIndex = intTabIndex
                ,IsTabStop = true
                , Format = fgField.DateFormat
                , Margin = fgField.ComponentMargin
                , IsEnabled = fgField.Enabled
                , FontSize = fgField.ComponentFontSize
                , VerticalOptions = LayoutOptions.Center
            };

            // DatePicker.DateProperty is bound, so the source property should be a DateTime.
            dpDatePicker.SetBinding(DatePicker.DateProperty, bBinding);

            fgField.EntryControl = dpDatePicker;

            //Fill with Today's date
            var btnNowDate = new Button
            {
                Text = "Now", Margin = fgField.ComponentMargin, FontSize = fgField.ComponentFontSize
            };

            // Setting Date on the picker, not on the source, lets the existing binding carry the
            // new value back to the bound property.
            btnNowDate.Clicked += (sender, args) => {
                // Any exception from the assignment is discarded, so a failed update leaves the
                // picker unchanged and nothing is reported.
                try
                {
                    dpDatePicker.Date = DateTime.Now;
                }
                catch (Exception) { }
            };

            // Column widths of Star and 0.3 Star split the width in a 1 : 0.3 ratio, so the picker
            // gets about 77% of the width and the button about 23%.
            var layout = new Grid
            {
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                    {
                        new RowDefinition() {Height = GridLength.Auto},
                        new RowDefinition() {Height = GridLength.Auto},
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = new GridLength(.3, GridUnitType.Star)}
                    }
            };

            // This overload takes left, right, top and bottom. Columns 0 up to 2 and row 0 up to 1
            // make the label span both columns in the first row.
            layout.Children.Add(lblLableContent, 0, 2, 0, 1);
            // Picker and button share row 1, the picker in column 0 and the button in column 1
            // beside it.
            layout.Children.Add(dpDatePicker, 0, 1);
            layout.Children.Add(btnNowDate, 1, 1);

            return layout;
        }

        #endregion FormCreator
    }

    #endregion PageAndFormCreator
}
