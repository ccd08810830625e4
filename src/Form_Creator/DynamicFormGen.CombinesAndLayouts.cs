/*
 * Computes derived values for a generated data form and builds the Xamarin.Forms layouts that show
 * its fields. When a field changes, CalcDataCombineField finds the first field whose DataToCombine
 * list names that column. It combines the listed columns of SelectedRow by difference, sum,
 * quotient or product, then writes the result into that field's entry control. Each arithmetic
 * helper picks its numeric branch from a Type argument and returns DBNull.Value for an unhandled
 * type or a caught exception. The setup methods build the entry form, the read-only view form, the
 * list view, the data grid and the tab item, and store them in shared properties such as
 * DataEntryFormView, ListViewContentView and DatabaseView.
 */
using FreshMvvm;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.Math;
using Syncfusion.SfAutoComplete.XForms;
using Plugin.Settings;

namespace SOLMEREX.Form_Creator
{
    #region Dynamic Form Generator
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public partial class DynamicFormGen : INotifyPropertyChanged
    {

        #region Public UI Components

        /// <summary>
        /// Multiplies the values in the fields.
        /// </summary>
        /// <param name="tType">Type of the t.</param>
        /// <param name="arrFields">The array fields.</param>
        /// <returns></returns>
        private object MultiplyFields(Type tType, List<string> arrFields)
        {
            // Any conversion or cast failure inside the branches is caught below and logged, so
            // the caller receives DBNull.Value instead of an exception.
            try
            {
                // Only the first two names in the list are used. A list with fewer than two names
                // falls through to DBNull.Value.
                if (arrFields.Count > 1)
                {
                    // The branches are tested in order and the first matching type returns. A type
                    // not listed here, such as DateTime, gets DBNull.Value.
                    if (tType == typeof(int))
                    {
                        int iRetVal = 0;
                        // Convert.ToInt32 throws on DBNull or on a value outside the int range.
                        // That exception is caught and logged below.
                        int iOrigVal = Convert.ToInt32(SelectedRow[arrFields[0]]);
                        int iMultiplierVal = Convert.ToInt32(SelectedRow[arrFields[1]]);
                        // Example: columns holding 6 and 7 give 42 as a boxed int.
                        iRetVal = iOrigVal * iMultiplierVal;
                        return iRetVal;
                    }
                    if (tType == typeof(Int64))
                    {
                        Int64 iRetVal = 0;
                        Int64 iOrigVal = Convert.ToInt64(SelectedRow[arrFields[0]]);
                        Int64 iMultiplierVal = Convert.ToInt64(SelectedRow[arrFields[1]]);
                        iRetVal = iOrigVal * iMultiplierVal;
                        return iRetVal;
                    }
                    if (tType == typeof(double))
                    {
                        double iRetVal = 0;
                        double iOrigVal = Convert.ToDouble(SelectedRow[arrFields[0]]);
                        double iMultiplierVal = Convert.ToDouble(SelectedRow[arrFields[1]]);
                        iRetVal = iOrigVal * iMultiplierVal;
                        return iRetVal;
                    }
                    if (tType == typeof(float))
                    {
                        float iRetVal = 0;
                        float iOrigVal = Convert.ToSingle(SelectedRow[arrFields[0]]);
                        float iMultiplierVal = Convert.ToSingle(SelectedRow[arrFields[1]]);
                        iRetVal = iOrigVal * iMultiplierVal;
                        return iRetVal;
                    }
                    if (tType == typeof(decimal))
                    {
                        // new decimal() is decimal zero. The value is overwritten by the product
                        // on the next lines.
                        decimal iRetVal = new decimal();
                        decimal iOrigVal = Convert.ToDecimal(SelectedRow[arrFields[0]]);
                        decimal iMultiplierVal = Convert.ToDecimal(SelectedRow[arrFields[1]]);
                        iRetVal = iOrigVal * iMultiplierVal;
                        return iRetVal;
                    }

                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            // DBNull.Value, not null, marks "no result". CalcDataCombineField checks only for
            // null, so this value still reaches the target control.
            return DBNull.Value;
        }


        /// <summary>
        /// Calculates the total values in the field.
        /// </summary>
        /// <param name="tType">Type of the t.</param>
        /// <param name="arrFields">The array fields.</param>
        /// <returns></returns>
        private object SumFields(Type tType, List<string> arrFields)
        {
            // Unlike the other combine helpers, this one has no minimum count: every name in the
            // list is added in order.
            try
            {
                if (tType == typeof(int))
                {
                    // With an empty list the loop never runs and the typed zero is returned. With
                    // one name the result is that column's value converted to int.
                    int iRetVal = 0;
                    foreach (var rField in arrFields)
                        iRetVal += Convert.ToInt32(SelectedRow[rField]);
                    return iRetVal;
                }
                if (tType == typeof(Int64))
                {
                    Int64 iRetVal = 0;
                    foreach (var rField in arrFields)
                        iRetVal += Convert.ToInt64(SelectedRow[rField]);
                    return iRetVal;
                }
                if (tType == typeof(double))
                {
                    double iRetVal = 0;
                    foreach (var rField in arrFields)
                        iRetVal += Convert.ToDouble(SelectedRow[rField]);
                    return iRetVal;
                }
                if (tType == typeof(float))
                {
                    float iRetVal = 0;
                    foreach (var rField in arrFields)
                        iRetVal += Convert.ToSingle(SelectedRow[rField]);
                    return iRetVal;
                }
                // A decimal sum keeps exact base-10 digits. The double and float branches above
                // can round values such as 0.1.
                if (tType == typeof(decimal))
                {
                    decimal iRetVal = new decimal();
                    foreach (var rField in arrFields)
                        iRetVal += Convert.ToDecimal(SelectedRow[rField]);
                    return iRetVal;
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return DBNull.Value;
        }
       

        /// <summary>
        /// Calculates the difference field.
        /// </summary>
        /// <param name="tType">Type of the t.</param>
        /// <param name="arrFields">The array fields.</param>
        /// <returns></returns>
        private object DifferenceFields(Type tType, List<string> arrFields)
        {
            // Computes the first listed column minus the second. Any further names are ignored,
            // and fewer than two names give DBNull.Value.
            try
            {
                if (arrFields.Count > 1)
                {
                    if (tType == typeof(int))
                    {
                        int iRetVal = 0;
                        int iOrigVal = Convert.ToInt32(SelectedRow[arrFields[0]]);
                        int iMinusVal1 = Convert.ToInt32(SelectedRow[arrFields[1]]);
                        // Example: 10 and 4 give 6. The order of names in DataToCombine fixes
                        // which column is subtracted.
                        iRetVal = iOrigVal - iMinusVal1;
                        return iRetVal;
                    }
                    if (tType == typeof(Int64))
                    {
                        Int64 iRetVal = 0;
                        Int64 iOrigVal = Convert.ToInt64(SelectedRow[arrFields[0]]);
                        Int64 iMinusVal1 = Convert.ToInt64(SelectedRow[arrFields[1]]);
                        iRetVal = iOrigVal - iMinusVal1;
                        return iRetVal;
                    }
                    if (tType == typeof(double))
                    {
                        double iRetVal = 0;
                        double iOrigVal = Convert.ToDouble(SelectedRow[arrFields[0]]);
                        double iMinusVal1 = Convert.ToDouble(SelectedRow[arrFields[1]]);
                        iRetVal = iOrigVal - iMinusVal1;
                        return iRetVal;
                    }
                    if (tType == typeof(float))
                    {
                        float iRetVal = 0;
                        float iOrigVal = Convert.ToSingle(SelectedRow[arrFields[0]]);
                        float iMinusVal1 = Convert.ToSingle(SelectedRow[arrFields[1]]);
                        iRetVal = iOrigVal - iMinusVal1;
                        return iRetVal;
                    }
                    if (tType == typeof(decimal))
                    {
                        decimal iRetVal = new decimal();
                        decimal iOrigVal = Convert.ToDecimal(SelectedRow[arrFields[0]]);
                        decimal iMinusVal1 = Convert.ToDecimal(SelectedRow[arrFields[1]]);
                        iRetVal = iOrigVal - iMinusVal1;
                        return iRetVal;
                    }
                    // For dates the result type changes: subtracting two DateTime values gives a
                    // TimeSpan, not a DateTime.
                    if (tType == typeof(DateTime))
                    {
                        TimeSpan span = new TimeSpan();
                        // Convert.ToDateTime throws on DBNull. The exception is caught, so an
                        // empty date column yields DBNull.Value.
                        DateTime iOrigVal = Convert.ToDateTime(SelectedRow[arrFields[0]]);
                        DateTime iMinusVal1 = Convert.ToDateTime(SelectedRow[arrFields[1]]);
                        span = iOrigVal - iMinusVal1;
                        return span;
                    }
                    if (tType == typeof(TimeSpan))
                    {
                        TimeSpan span = new TimeSpan();
                        // An unboxing cast only succeeds when the stored object is exactly a
                        // TimeSpan. Anything else throws and is caught below.
                        TimeSpan iOrigVal = (TimeSpan)SelectedRow[arrFields[0]];
                        TimeSpan iMinusVal1 = (TimeSpan)SelectedRow[arrFields[1]];
                        span = iOrigVal - iMinusVal1;
                        return span;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return DBNull.Value;
        }

        /// <summary>
        /// Calculates the division field.
        /// </summary>
        /// <param name="tType">Type of the t.</param>
        /// <param name="arrFields">The array fields.</param>
        /// <returns></returns>
        private object DivisionFields(Type tType, List<string> arrFields)
        {
            // Divides the first listed column by the second, ignoring any further names.
            try
            {
                if (arrFields.Count > 1)
                {
                    if (tType == typeof(int))
                    {
                        int iRetVal = 0;
                        int iOrigVal = Convert.ToInt32(SelectedRow[arrFields[0]]);
                        int iDivisorVal = Convert.ToInt32(SelectedRow[arrFields[1]]);
                        // A zero dividend or zero divisor skips the division and returns the typed
                        // zero, so an int division by zero cannot raise DivideByZeroException
                        // here.
                        if (iOrigVal != 0 && iDivisorVal != 0)
                            iRetVal = iOrigVal / iDivisorVal;
                        return iRetVal;
                    }
                    if (tType == typeof(Int64))
                    {
                        Int64 iRetVal = 0;
                        Int64 iOrigVal = Convert.ToInt64(SelectedRow[arrFields[0]]);
                        Int64 iDivisorVal = Convert.ToInt64(SelectedRow[arrFields[1]]);
                        if (iOrigVal != 0 && iDivisorVal != 0)
                            iRetVal = iOrigVal / iDivisorVal;
                        return iRetVal;
                    }
                    if (tType == typeof(double))
                    {
                        double iRetVal = 0;
                        double iOrigVal = Convert.ToDouble(SelectedRow[arrFields[0]]);
                        double iDivisorVal = Convert.ToDouble(SelectedRow[arrFields[1]]);
                        // For double and float the same check returns 0 where plain division by
                        // zero would give Infinity or NaN.
                        if (iOrigVal != 0 && iDivisorVal != 0)
                            iRetVal = iOrigVal / iDivisorVal;
                        return iRetVal;
                    }
                    if (tType == typeof(float))
                    {
                        float iRetVal = 0;
                        float iOrigVal = Convert.ToSingle(SelectedRow[arrFields[0]]);
                        float iDivisorVal = Convert.ToSingle(SelectedRow[arrFields[1]]);
                        if (iOrigVal != 0 && iDivisorVal != 0)
                            iRetVal = iOrigVal / iDivisorVal;
                        return iRetVal;
                    }
                    if (tType == typeof(decimal))
                    {
                        decimal iRetVal = new decimal();
                        decimal iOrigVal = Convert.ToDecimal(SelectedRow[arrFields[0]]);
                        decimal iDivisorVal = Convert.ToDecimal(SelectedRow[arrFields[1]]);
                        // decimal division by zero would throw, so this check also keeps the
                        // decimal branch from reaching the catch block.
                        if (iOrigVal != decimal.Zero && iDivisorVal != decimal.Zero)
                            iRetVal = iOrigVal / iDivisorVal;
                        return iRetVal;
                    }


                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return DBNull.Value;
        }


        /// <summary>
        /// Calculates the difference dates.
        /// </summary>
        /// <param name="arrFields">The array fields.</param>
        /// <returns></returns>
        private string DifferenceDates(List<string> arrFields)
        {

            // Returns the gap between two date columns as "hours:minutes" text. The string "0:00"
            // is the fallback for missing values, short lists or errors.
            try
            {
                if (arrFields.Count > 1)
                {
                    // Both columns must be non-null. Otherwise no subtraction is tried and "0:00"
                    // is returned.
                    if (SelectedRow[arrFields[0]] != DBNull.Value && SelectedRow[arrFields[1]] != DBNull.Value)
                    {
                        var diffOfDates = Convert.ToDateTime(SelectedRow[arrFields[0]]) - Convert.ToDateTime(SelectedRow[arrFields[1]]);
                        // TotalHours includes whole days, so hours can exceed 23. Example: a gap
                        // of 1 day 2 hours 15 minutes gives TotalHours 26.25 and hours 26.
                        double hours = Math.Floor(diffOfDates.TotalHours);
                        // The fractional hour left after Floor lies in [0, 1), so minutes falls
                        // between 0 and 59. Example: 26.25 gives 0.25 × 60 = 15.
                        double minutes = Math.Floor((diffOfDates.TotalHours - hours) * 60);
                        // The "00" format pads minutes to two digits, so 26 hours 5 minutes prints
                        // as "26:05".
                        return hours.ToString() + ":" + minutes.ToString("00");
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return "0:00";
        }

        /// <summary>
        /// Calculates the time.
        /// </summary>
        /// <param name="arrFields">The array fields.</param>
        /// <returns></returns>
        private string DifferenceTime(List<string> arrFields)
        {

            // Same text format as DifferenceDates, but for two TimeSpan columns. It returns "0:00"
            // when either column is null, not a TimeSpan, or when fewer than two names are given.
            try
            {
                if (arrFields.Count > 1)
                {
                    if (SelectedRow[arrFields[0]] != DBNull.Value && SelectedRow[arrFields[1]] != DBNull.Value)
                    {
                        // The is-checks guard the unboxing casts below, so a column of another
                        // type returns "0:00" rather than throwing.
                        if (SelectedRow[arrFields[0]] is TimeSpan && SelectedRow[arrFields[1]] is TimeSpan)
                        {
                            var diffOfTimes = (TimeSpan)SelectedRow[arrFields[0]] - (TimeSpan)SelectedRow[arrFields[1]];
                            // Hours and Minutes are the components of the span, not totals. Whole
                            // days in the difference are not counted in the text, and 1 day 3
                            // hours 20 minutes prints as "3:20".
                            double hours = diffOfTimes.Hours;
                            double minutes = diffOfTimes.Minutes;
                            return hours.ToString() + ":" + minutes.ToString("00");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return "0:00";
        }

        /// <summary>
        /// For Data Combine
        /// </summary>
        private void CreateCombineEvents()
        {
            foreach (var rTabField in Fields)
            {
                if (rTabField.IsDataCombine)
                {
                }
            }
        }

        /// <summary>
        /// Calculates the data combine field.
        /// </summary>
        /// <param name="fgField">The fg field.</param>
        private void CalcDataCombineField(FormGenField fgField)
        {
            // Called with the field whose value changed. It recalculates the one combined field
            // that lists this field's column and writes the new value into its control.
            try
            {

                if (fgField != null)
                {
                    // FirstOrDefault picks only the first matching calculated field. If several
                    // combined fields list the same column, only the earliest in Fields is
                    // updated.
                    var fgCalcField = Fields.FirstOrDefault(c => c.DataToCombine.Contains(fgField.ColumnName) && c.IsDataCombine);
                    if (fgCalcField != null)
                    {
                        // Stays null when the combine type matches none of the branches below. A
                        // null result leaves the target control untouched.
                        object objRetVal = null;
                        // The result type is taken from the changed field's PropertyType, not from
                        // the calculated field. The source columns are expected to share one type.
                        if (fgCalcField.DataCombineTypeEnum == CombineEnum.Difference)
                        {
                            // For Difference, dates and time spans produce "h:mm" text through the
                            // string helpers, while other types produce a typed number.
                            if (fgField.PropertyType == typeof(DateTime))
                                objRetVal = DifferenceDates(fgCalcField.DataToCombine);
                            else if (fgField.PropertyType == typeof(TimeSpan))
                                objRetVal = DifferenceTime(fgCalcField.DataToCombine);
                            else
                                objRetVal = DifferenceFields(fgField.PropertyType, fgCalcField.DataToCombine);
                        }
                        else if (fgCalcField.DataCombineTypeEnum == CombineEnum.Addition)
                        {
                            objRetVal = SumFields(fgField.PropertyType, fgCalcField.DataToCombine);
                        }
                        else if (fgCalcField.DataCombineTypeEnum == CombineEnum.Division)
                        {
                            objRetVal = DivisionFields(fgField.PropertyType, fgCalcField.DataToCombine);
                        }
                        else if (fgCalcField.DataCombineTypeEnum == CombineEnum.Multiplication)
                        {
                            objRetVal = MultiplyFields(fgField.PropertyType, fgCalcField.DataToCombine);
                        }
                        else if (fgCalcField.DataCombineTypeEnum == CombineEnum.Subtraction)
                        {
                            // Subtraction always uses the numeric helper. For a DateTime column it
                            // returns a TimeSpan object rather than "h:mm" text.
                            objRetVal = DifferenceFields(fgField.PropertyType, fgCalcField.DataToCombine);
                        }
                        // A non-null result is pushed into the calculated field's control
                        // according to the control's runtime type. Entry and Editor receive text,
                        // while the two numeric controls receive the object itself.
                        if (objRetVal != null)
                        {
                            // Controls of any other type are left unchanged.
                            if (fgCalcField.EntryControl is Entry)
                                ((Entry)fgCalcField.EntryControl).Text = objRetVal.ToString();
                            else if (fgCalcField.EntryControl is SfNumericTextBox)
                                ((SfNumericTextBox)fgCalcField.EntryControl).Value = objRetVal;
                            else if (fgCalcField.EntryControl is SfNumericUpDown)
                                ((SfNumericUpDown)fgCalcField.EntryControl).Value = objRetVal;
                            else if (fgCalcField.EntryControl is Editor)
                                ((Editor)fgCalcField.EntryControl).Text = objRetVal.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }
        #endregion

        /// <summary>
        /// Sets the entry form.
        /// </summary>
        public void SetEntryForm()
        {
            // Reattaches the layout built by SetUpDataEntryForm without rebuilding it, so field
            // controls keep their current contents.
            DataEntryFormView.Content = DataEntryFormLayout;
        }

        /// <summary>
        /// Sets the view form.
        /// </summary>
        public void SetViewForm()
        {
            // Reattaches the layout built by SetUpDataViewForm without rebuilding it.
            DataViewFormView.Content = DataViewFormLayout;
        }

        /// <summary>
        /// Sets up data entry form.
        /// </summary>
        public void SetUpDataEntryForm()
        {
            try
            {
                // TabIndex is shared state. Here it serves as both the grid row number and the
                // index passed to CreateComponent, so each enabled field gets the next consecutive
                // row.
                TabIndex = 0;
                // A new Grid, ScrollView and StackLayout are created on every call, so calling
                // this again replaces the previously built entry form.
                FormTable = new Grid();
                DataEntryFormScrollView = new ScrollView();
                DataEntryFormLayout = new StackLayout();
                StackLayout TLayout = new StackLayout();

                TLayout.Children.Add(new Label() { Text = Title, FontAttributes = FontAttributes.Bold, FontSize = 20, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(5, 5, 5, 5) });
                // The button grid is built before the field loop and placed in the bottom content
                // view further down.
                Grid bGrid = CreateFormButtons();



                TableSection tSection = new TableSection();

                // Fields are laid out in list order, and disabled fields get no row at all. Three
                // enabled fields produce rows 0, 1 and 2, and TabIndex ends at 3.
                foreach (var rField in Fields)
                {
                    if (rField.Enabled)
                    {
                        var Tview = CreateComponent(TabIndex, rField);
                        // Auto row height lets each row size to its component.
                        FormTable.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        Grid.SetRow(Tview, TabIndex);
                       
                        FormTable.Children.Add(Tview);
                        TabIndex++;
                    }

                }

                // FormTable is wrapped in a one-row auto-height grid, and that wrapper becomes the
                // ScrollView's content.
                var FormScrollContent = new Grid();
                FormScrollContent.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                Grid.SetRow(FormTable, 0);
                FormScrollContent.Children.Add(FormTable);
                DataEntryFormScrollView.Content = FormScrollContent;

                FormTopContentView.Content = TLayout;
                FormMiddleContentView.Content = DataEntryFormScrollView;
                FormBottomContentView.Content = bGrid;

                // Children are added top to bottom: title, scrollable fields, then buttons.
                DataEntryFormLayout.Children.Add(FormTopContentView);
                DataEntryFormLayout.Children.Add(FormMiddleContentView);
                DataEntryFormLayout.Children.Add(FormBottomContentView);
                DataEntryFormView.Content = DataEntryFormLayout;
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }

        }

        /// <summary>
        /// Sets up data view form.
        /// </summary>
        public void SetUpDataViewForm()
        {
            try
            {
                // TabIndex is reset here too, so it reflects whichever form was set up last.
                TabIndex = 0;

                DataViewFormLayout = new AbsoluteLayout();
                ViewFormTable = new Grid();

                StackLayout vLayout = new StackLayout();
                StackLayout TLayout = new StackLayout();
                TLayout.Children.Add(new Label() { Text = Title, FontAttributes = FontAttributes.Bold, FontSize = 20, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(5, 5, 5, 5) });


                ScrollView sView = new ScrollView();
                TableSection tSection = new TableSection();

                // Only enabled fields for which CreateViewComponent returns a view get a row, so
                // skipped fields leave no gaps in the row numbering.
                foreach (var rField in Fields)
                {
                    if (rField.Enabled)
                    {
                        var Tview = CreateViewComponent(TabIndex, rField);
                        if (Tview != null)
                        {
                            ViewFormTable.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                            Grid.SetRow(Tview, TabIndex);
                           
                            ViewFormTable.Children.Add(Tview);
                            // TabIndex only advances when a row is added, which keeps rows
                            // contiguous.
                            TabIndex++;
                        }

                    }
                }

                sView.Content = ViewFormTable;
                ViewFormTopContentView.Content = TLayout;
                ViewFormMiddleContentView.Content = sView;

                vLayout.Children.Add(ViewFormTopContentView);
                vLayout.Children.Add(ViewFormMiddleContentView);
                // Bounds (0, 0, 1, 1) with AbsoluteLayoutFlags.All are proportional, so the
                // stacked content fills the whole AbsoluteLayout.
                AbsoluteLayout.SetLayoutBounds(vLayout, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(vLayout, AbsoluteLayoutFlags.All);

                CreateFAB(EditButton, "✎", string.Empty, EditButtonBackgroundColor);

                // Removing the handler before adding it keeps a repeated setup from attaching
                // EditButton_Clicked twice to the same button.
                EditButton.Clicked -= new EventHandler<EventArgs>(EditButton_Clicked);
                EditButton.Clicked += new EventHandler<EventArgs>(EditButton_Clicked);

                DataViewFormLayout.Children.Add(vLayout);
                // EditButton is added after the content, so it is drawn above it as a floating
                // button.
                DataViewFormLayout.Children.Add(EditButton);

                DataViewFormView.Content = DataViewFormLayout;
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Sets up list view.
        /// </summary>
        public void SetUpListView(Page pCurrentPage)
        {
            try
            {
                // Builds a search bar over an SfListView whose rows are drawn from the enabled and
                // visible fields.
                StackLayout ListLayout = new StackLayout();
                SearchBar AppSearchBar = new SearchBar();
                AppSearchBar.Placeholder = "Search...";

                // The handler is added on every call without being removed first.
                AppSearchBar.TextChanged += FilterTextChanged;
                CurrentPage = pCurrentPage;
                ListView = new SfListView();
                View TLabel = null;
                Grid gHeader = new Grid();


                gHeader.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });


                // The header template returns the same gHeader instance every time it is invoked,
                // rather than a new grid.
                var dtHeaderTemplate = new DataTemplate(() =>
                {
                    return gHeader;
                });
                // The item template's lambda captures this list by reference. The list is filled
                // by the loop below before the ListView invokes the template, so each item gets
                // one column per collected field.
                List<FormGenField> lstItemFields = new List<FormGenField>();
                var dtItemTemplate = new DataTemplate(() =>
                {
                    //each item gets its own row view
                    Grid gItems = new Grid();
                    gItems.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    // Every item row is built fresh, with one equal star-width column per field,
                    // in the same order as the header columns.
                    for (int iItemColumn = 0; iItemColumn < lstItemFields.Count; iItemColumn++)
                    {
                        gItems.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                        View FLabel = CreateListComponent(lstItemFields[iItemColumn]);
                        Grid.SetColumn(FLabel, iItemColumn);
                        gItems.Children.Add(FLabel);
                    }
                    return gItems;
                });
                {
                    int iColumnCount = 0;
                    // A field needs both Enabled and Visible to appear. Header columns and item
                    // fields are added together, so column indexes line up between header and
                    // rows.
                    foreach (var rField in Fields)
                    {
                        if (rField.Enabled)
                        {

                            if (rField.Visible)
                            {
                                gHeader.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                                TLabel = CreateListHeaderLabel(rField);
                                Grid.SetColumn(TLabel, iColumnCount);
                                gHeader.Children.Add(TLabel);

                                lstItemFields.Add(rField);
                                iColumnCount++;
                                
                            }
                        }
                    }
                }


                // A new DataView over Table replaces DatabaseView, and the list is bound to that
                // view.
                DatabaseView = new DataView(Table); //Set Database Datatable Here

                ListView.ItemsSource = DatabaseView;
                ListView.HeaderTemplate = dtHeaderTemplate;       
                ListView.ItemTemplate = dtItemTemplate;

                ListView.Margin = new Thickness(5, 5, 5, 5);

                // Remove then add, so repeated setup leaves a single ItemTapped subscription.
                ListView.ItemTapped -= new ItemTappedEventHandler(ListView_ItemTapped);
                ListView.ItemTapped += new ItemTappedEventHandler(ListView_ItemTapped);

                ListLayout.Children.Add(AppSearchBar);
                ListLayout.Children.Add(ListView);

                ListViewContentView.Content = ListLayout;


            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }

        }

        /// <summary>
        /// Sets up datagrid view.
        /// </summary>
        public void SetUpDataGridView()
        {
            try
            {
                // Builds a 2×2 filter area above an SfDataGrid bound to a DataView over Table.
                StackLayout ListLayout = new StackLayout();                   

                var FilterGrid = new Grid()
                {
                    Padding = new Thickness(15),
                };
                FilterGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                FilterGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                FilterGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                FilterGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

                // Row 0 holds the search entry spanning both columns. Row 1 holds the "Filter
                // Columns:" label in the auto-width column and the autocomplete in the star
                // column.
                SearchTextField = new Entry { Placeholder = "Search..." , FontSize = FilteringFontSize};
                SearchTextField.TextChanged += FilterTextChanged;
                SearchTextField.Completed += SearchTextField_Completed;
                Grid.SetRow(SearchTextField, 0);
                Grid.SetColumn(SearchTextField, 0);
                Grid.SetColumnSpan(SearchTextField, 2);

                Label lFilterColumns = new Label() { Text = "Filter Columns:", VerticalOptions = LayoutOptions.Center, FontSize = FilteringFontSize };
                Grid.SetRow(lFilterColumns, 1);
                Grid.SetColumn(lFilterColumns, 0);

                
                FilterColumns = new SfAutoComplete()
                {
                    AutoCompleteMode = AutoCompleteMode.SuggestAppend,
                    SuggestionMode = SuggestionMode.Contains,
                    MultiSelectMode = MultiSelectMode.None,
                    TokenSettings = new TokenSettings
                    {
                        FontSize = FilteringFontSize
                    },
                    TextSize = FilteringFontSize,
                    DropDownTextSize = FilteringFontSize,
                    IndicatorTextSize = FilteringFontSize,
                    NoResultsFoundFontSize = FilteringFontSize
                };
                Grid.SetRow(FilterColumns, 1);
                Grid.SetColumn(FilterColumns, 1);
                FilterGrid.Children.Add(SearchTextField);
                FilterGrid.Children.Add(lFilterColumns);
                FilterGrid.Children.Add(FilterColumns);



                // AutoGenerateColumns is false, so only the columns added in the loop below are
                // shown. Editing is off, and sorting and load-more are enabled.
                DataGrid = new SfDataGrid()
                {
                    AllowDiagonalScrolling = true,
                    AllowEditing = false,
                    AutoGenerateColumns = false,
                    AllowSorting = true,
                    ColumnSizer = Syncfusion.SfDataGrid.XForms.ColumnSizer.Auto,
                    GridStyle = GridStyle,
                    ShowColumnWhenGrouped = false,
                    RowHeight = 60,
                    AllowLoadMore = true,
                    LoadMoreCommand = this.LoadMoreCommand = new Command(LoadMore),

                    CanUseViewFilter = true,
                };

                GridColumn gcColumn = null;
                // Unlike the list view, the grid checks only Visible. A visible field that is
                // disabled still gets a column.
                foreach (var rField in Fields)
                {
                    if (rField.Visible)
                    {
                        gcColumn = CreateGridComponent(rField);
                        DataGrid.Columns.Add(gcColumn);
                    }
                }

                // DatabaseView is replaced again here, so after this call it refers to the view
                // that the grid uses.
                DatabaseView = new DataView(Table); //Set Database Datatable Here
                DataGrid.ItemsSource = DatabaseView;
                // Remove then add, so repeated setup leaves a single GridTapped subscription.
                DataGrid.GridTapped -= new GridTappedEventHandler(DataGrid_GridTapped);
                DataGrid.GridTapped += new GridTappedEventHandler(DataGrid_GridTapped);

                ListLayout.Children.Add(FilterGrid);
                ListLayout.Children.Add(DataGrid);

                ListViewContentView.Content = ListLayout;
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }


        /// <summary>
        /// Sets up tab item.
        /// </summary>
        public void SetUpTabItem()
        {
            try
            {
                // Copies the tab's configured title, colors, font size, icon font family and icon
                // onto TabItem. A failure in any assignment is logged, and the assignments after
                // it are skipped.
                TabItem.Title = TabTitle;
                TabItem.SelectionColor = TabSelectionColor;
                TabItem.TitleFontColor = TabTitleFontColor;
                TabItem.FontIconFontColor = TabFontIconFontColor;
                TabItem.TitleFontSize = TabTitleFontSize;
                TabItem.FontIconFontFamily = FontFamily(TabFontIconFontFamily);
                TabItem.IconFont = TabIconFont;
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

    }
    #endregion


}
