/*
 * Builds and drives a data-bound form over a DataTable, with a row being entered or viewed, a text
 * filter over a DataView, and save, delete and load-more actions. Field definitions in Fields tie
 * each table column to an entry control and a view control; SetEntryData and SetViewData copy
 * SelectedRow into those controls, and GetData copies entry controls back into the row and into
 * the Files map. Save runs GetData, writes the record, gathers files and folds a new row into
 * Table, wrapped in ScreenLoadCommand and ScreenFinishCommand. Typing in the search field sets
 * FilterText, which rebuilds DatabaseView.RowFilter from the column types and hands the view to
 * both the list and the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;

namespace SOLMEREX.Form_Creator
{
    public partial class DynamicFormGen : INotifyPropertyChanged
    {
        const string DATE_FORMAT = "yyyy-MM-dd";
        /// <summary>
        /// Used by ConvertToResult to turn DateTime values into text, so a value of 14:30:05 on
        /// some day becomes that day as year-month-day followed by "14:30:05".
        /// </summary>
        const string DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Source definition passed to the constructor; its FormID is stamped onto every file
        /// record that GetData builds.
        /// </summary>
        private FormGenForm Form = null;

        /************* MAIN FORM VARIABLES *************/

        public event EventHandler<FormGenArgs> DataEntryClickEvent;
        public event EventHandler<FormGenArgs> DataEditClickEvent;
        public event EventHandler<FormGenArgs> TapEvent;
        /// <summary>
        /// Executed at the start of Save and Delete and, paired with ScreenFinishCommand in their
        /// finally blocks, at the end; both must be assigned before either action runs.
        /// </summary>
        public Command ScreenLoadCommand;
        public Command ScreenFinishCommand;
        /// <summary>
        /// Host page for every alert and confirmation shown by Save and Delete; it starts null and
        /// must be set before those actions run.
        /// </summary>
        public Page CurrentPage { get; set; } = null;

        private DataView m_dvView = null;
        /// <summary>
        /// View that Filter writes its RowFilter into; while it is null, filtering does nothing at
        /// all.
        /// </summary>
        public DataView DatabaseView
        {
            get { return m_dvView; }
            set { m_dvView = value; }
        }

        DataTable m_dtTable = new DataTable();
        /// <summary>
        /// Its columns supply the filter column names and the types that choose how each filter
        /// clause is written; setting it raises PropertyChanged with "Table".
        /// </summary>
        public DataTable Table { get { return m_dtTable; } set { m_dtTable = value; OnPropertyChanged("Table"); } }

        public string FormName = String.Empty;
        /// <summary>
        /// Passed to NavItem by CreateNavItem as the item's position.
        /// </summary>
        public int NavIndex = 0;

        public bool EnforceRecordListLimit { get; set; } = false;
        /// <summary>
        /// Default cap on listed records, used together with EnforceRecordListLimit.
        /// </summary>
        public int RecordListLimit { get; set; } = 100;
        public string FilePath = Path.GetTempPath();

        /************* DATA ENTRY VARIABLES *************/

        public ScrollView DataEntryFormScrollView = new ScrollView();
        public ContentView DataEntryFormView = new ContentView();
        public StackLayout DataEntryFormLayout = new StackLayout();
        public ContentView FormTopContentView = new ContentView() { }; 
        public ContentView FormMiddleContentView = new ContentView() { };
        public ContentView FormBottomContentView = new ContentView() { };
        public Grid FormTable = new Grid() {  };
        /// <summary>
        /// Row currently being entered or viewed. NewRecord makes a detached row from Table's
        /// schema, and Save adds it to Table only if it is still detached.
        /// </summary>
        public DataRow SelectedRow = null;

        public Command CancelCommand = null;
        public Command SaveCommand = null;
        /// <summary>
        /// File records gathered by GetData, keyed by column name. NewRecord clears it, and each
        /// new pick for a column replaces that column's earlier list.
        /// </summary>
        public Dictionary<string, List<FormGenResultFiles>> Files = new Dictionary<string, List<FormGenResultFiles>>();
        /// <summary>
        /// Chooses between SaveRecord (true) and InsertRecord (false) in Save.
        /// </summary>
        public bool IsEdit = false;

        public ContentView DataViewFormView = new ContentView();
        public AbsoluteLayout DataViewFormLayout = new AbsoluteLayout();
        public ContentView ViewFormTopContentView = new ContentView() { };
        public ContentView ViewFormMiddleContentView = new ContentView() { };
        public Grid ViewFormTable = new Grid() {  };

        public ToolbarItem DataViewDeleteToolbarItem = new ToolbarItem() { };

        public Command DeleteSelectedItemCommand = null;

        SfButton EditButton = new SfButton() { };
        public Color EditButtonBackgroundColor = Color.Red;

        public Dictionary<string, List<object>> AutoCompleteLists = new Dictionary<string, List<object>>();

        /************* DATA VIEW VARIABLES *************/
        public ContentView ListViewContentView = new ContentView();
        public SfListView ListView = new SfListView();

        /************* DATA GRID VARIABLES *************/
        public SfDataGrid DataGrid = new SfDataGrid();
        public DataGridStyle GridStyle = new DefaultStyle();

        /// <summary>
        /// Current load size. LoadMore raises it in steps of 100 while it is below LimitMax, so
        /// from 100 it reaches 1000 after nine calls and then stays there.
        /// </summary>
        public int Limit = 100;
        public int LimitMax = 1000;
        public Command LoadMoreCommand = null;

        SfButton AddButton = new SfButton() { };
        public Color AddButtonBackgroundColor = Color.Red;

        /************* TABVIEW VARIABLES *************/

        public SfTabItem TabItem = new SfTabItem() { };
        public string TabTitle = string.Empty;
        public string TabIconFont = string.Empty;
        public int TabIconUnicode = 0;
        public Color TabSelectionColor = Color.White;
        public Color TabTitleFontColor = Color.LightBlue;
        public Color TabFontIconFontColor = Color.LightBlue;
        public int TabTitleFontSize = 12;
        public string TabFontIconFontFamily = "Font Awesome 5 Free-Solid-900.otf";
        public int TabIndex = 0;
        public string Title = "";

        /// <summary>
        /// One definition per table column; every row method walks this list and reads or writes
        /// SelectedRow by ColumnName.
        /// </summary>
        List<FormGenField> Fields = new List<FormGenField>();
        public string SQLiteDatabaseConnection = string.Empty;

        /// <summary>
        /// Operator code given to the constructor; -1 until then.
        /// </summary>
        private int OperatorCode = -1;

        /************* FILTERING VARIABLES *************/
        public int FilteringFontSize = 14;
        public Entry SearchTextField = new Entry();
        public SfAutoComplete FilterColumns = new SfAutoComplete();
        public List<string> ColumnList = new List<string>();
        /// <summary>
        /// Backing text for FilterText; an empty or whitespace value clears the row filter.
        /// </summary>
        string m_strFilterText = string.Empty;

        /// <summary>
        /// Copies the form's name, titles and tab icon into this instance, then stores the operator
        /// code and connection string before InitialiseSQLite is called.
        /// </summary>
        public DynamicFormGen(FormGenForm fgForm, string strSQliteConnection, int intOperatorCode)
        { 
            Form = fgForm;
            FormName = fgForm.FormName;
            Title = fgForm.Title;
            TabTitle = fgForm.TabTitle;
            TabIconFont = fgForm.TabIcon;
            TabIconUnicode = fgForm.TabIconUnicode;
            OperatorCode = intOperatorCode;
            SQLiteDatabaseConnection = strSQliteConnection;

            InitialiseSQLite();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /************* FILTER METHODS *************/

        public List<string> FilteredColumnList
        {
            // A multi-select SelectedValue comes back as a List<string>; any other value is
            // wrapped as a one-item list of its text. With no control or no selection the list is
            // empty, so FilterQuery builds no clauses and the filter matches every row.
            get
            {
                if( FilterColumns != null)
                {
                    if(FilterColumns.SelectedValue != null)
                        return FilterColumns.SelectedValue as List<string> ?? new List<string> { FilterColumns.SelectedValue.ToString() };
                    else
                        return new List<string>();
                }
                else
                    return new List<string>();
            }
        }

        public string FilterText
        {
            get { return m_strFilterText; }
            // Each assignment re-runs Filter at once, so both text handlers below refresh the view
            // on every change.
            set 
            {
                m_strFilterText = value; 
                Filter();
            }
        }

        /// <summary>
        /// Rebuilds the choice list from Table's current columns and hands it to the column picker;
        /// run it again whenever Table's columns change.
        /// </summary>
        private void SetupFilterColumn()
        {
            ColumnList = new List<string>();
            foreach (DataColumn dcColumn in Table.Columns)
                ColumnList.Add(dcColumn.ColumnName);

            FilterColumns.AutoCompleteSource = ColumnList;
        }

        /// <summary>
        /// Joins the clauses with OR, so a row stays visible if any selected column matches. Both
        /// the list and the grid are pointed at the same filtered view. Errors, such as a filter
        /// expression the view rejects, are logged and not rethrown.
        /// </summary>
        void Filter()
        {
            try
            {
                if(DatabaseView != null)
                {
                    DatabaseView.RowFilter = FilterQuery(m_strFilterText, "OR");

                    ListView.ItemsSource = DatabaseView;
                    DataGrid.ItemsSource = DatabaseView;
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Returns "" for a blank value, which clears the filter. Columns are taken in Table order
        /// and kept only if selected. With Name (string) and Age (int) selected and a value of
        /// "42", the result is "[Name] like '%42%' OR [Age] = 42". With a value of "abc", the Age
        /// clause is dropped because the number does not parse.
        /// </summary>
        public string FilterQuery(string strValue, string strAndOr)
        {
            string strQuery = string.Empty;
            string strQueryColumn = string.Empty;
            
            List<string> lstQuery = new List<string>();

            if (string.IsNullOrWhiteSpace(strValue))
                return "";

            List<DataColumn> lstValidColumn = new List<DataColumn>();
            foreach (DataColumn dcColumn in Table.Columns)
            {
                if (FilteredColumnList.Contains(dcColumn.ColumnName))
                    lstValidColumn.Add(dcColumn);
            }

            foreach(DataColumn dcColumn in lstValidColumn)
            {
                strQueryColumn = QueryGenerator(dcColumn.ColumnName, dcColumn.DataType, strValue);
                if (!string.IsNullOrWhiteSpace(strQueryColumn))
                    lstQuery.Add(strQueryColumn);
            }

            if (lstQuery.Count > 0)
                strQuery = string.Join(" " + strAndOr + " ", lstQuery);
            else
                strQuery = "";

            return strQuery;
        }

        /// <summary>
        /// Writes one DataView filter clause for a column, based on its type. Text uses a LIKE
        /// match, and bool uses 1 or 0. Numbers are parsed with the current culture but written
        /// with the invariant culture, so 3,5 typed under a comma culture becomes 3.5. DateTime
        /// becomes a #...# literal, TimeSpan a quoted string, and any other type a quoted equality
        /// with each quote doubled. A value that fails to parse gives "", which FilterQuery drops.
        /// </summary>
        public string QueryGenerator(string strColumn, Type tType, string strValue) 
        {
            string strQuery = string.Empty;

            if (tType == typeof(string))
                strQuery = "[" + strColumn + "]" + " like '%" + EscapeLikeValue(strValue) + "%'";
            else if (tType == typeof(bool))
            {
                bool blnResult;
                if (bool.TryParse(strValue, out blnResult))
                {
                    strQuery = "[" + strColumn + "]" + " = " + (blnResult == true ? "1" : "0");
                }
            }
            else if (tType == typeof(int))
            {
                int intResult;
                if (int.TryParse(strValue, out intResult))
                    strQuery = string.Format(CultureInfo.InvariantCulture, "[{0}] = {1}",strColumn, intResult);
            }
            else if (tType == typeof(long))
            {
                long lngResult;
                if (long.TryParse(strValue, out lngResult))
                    strQuery = string.Format(CultureInfo.InvariantCulture, "[{0}] = {1}", strColumn, lngResult);
            }
            else if (tType == typeof(double))
            {
                double dblResult;
                if (double.TryParse(strValue, out dblResult))
                    strQuery = string.Format(CultureInfo.InvariantCulture, "[{0}] = {1}", strColumn, dblResult);
            }
            else if (tType == typeof(decimal))
            {
                decimal decResult;
                if (decimal.TryParse(strValue, out decResult))
                    strQuery =  string.Format(CultureInfo.InvariantCulture, "[{0}] = {1}", strColumn, decResult);
            }
            else if (tType == typeof(DateTime))
            {
                DateTime dtResult;
                if (DateTime.TryParse(strValue, out dtResult))
                    strQuery =  string.Format(CultureInfo.InvariantCulture, "[{0}] = #{1}#", strColumn, dtResult);
            }
            else if (tType == typeof(TimeSpan))
            {
                TimeSpan tsResult;
                if (TimeSpan.TryParse(strValue, out tsResult))
                    strQuery = string.Format("[{0}] = '{1}'", strColumn, tsResult);
            }
            else
            {
                strQuery = "[" + strColumn + "]" + " = '" + strValue.Replace("'", "''") + "'";
            }
            return strQuery;
        }

        /// <summary>
        /// Puts each LIKE wildcard or bracket inside brackets so it matches literally, and doubles
        /// single quotes: "50%" becomes "50[%]" and "O'Neil" becomes "O''Neil".
        /// </summary>
        private string EscapeLikeValue(string strValue)
        {
            StringBuilder sbValue = new StringBuilder();
            foreach (char chValue in strValue)
            {
                if (chValue == '*' || chValue == '%' || chValue == '[' || chValue == ']')
                    sbValue.Append('[').Append(chValue).Append(']');
                else if (chValue == '\'')
                    sbValue.Append("''");
                else
                    sbValue.Append(chValue);
            }
            return sbValue.ToString();
        }

        /// <summary>
        /// Fires on each keystroke in the search field, so filtering follows the text as it is
        /// typed.
        /// </summary>
        private void FilterTextChanged(Object sender, TextChangedEventArgs e)
        {
            FilterText = e.NewTextValue;
        }

        /// <summary>
        /// Applies the field's full text when entry is completed, which also covers changes that
        /// raised no text-changed event.
        /// </summary>
        private void SearchTextField_Completed(Object sender, EventArgs e)
        {
            FilterText = SearchTextField.Text;
        }

        /// <summary>
        /// Builds the navigation entry for this form from its tab title, NavIndex and icon, with a
        /// font family suited to the platform.
        /// </summary>
        public NavItem CreateNavItem(SfTabView tvTabView, SfNavigationDrawer ndNav)
        {
            return new NavItem(TabTitle, NavIndex, FontFamily(TabFontIconFontFamily), TabIconUnicode, tvTabView, ndNav);
        }

        /// <summary>
        /// Makes the font reference each platform expects. With the default font on Android, the
        /// result is "Font Awesome 5 Free-Solid-900.otf#Font Awesome". Platforms other than iOS and
        /// Android get an /Assets/Fonts/ path with "#Font Awesome 5 Free" appended.
        /// </summary>
        private string FontFamily(string strIconFontFamily)
        {
            if (Device.RuntimePlatform == "iOS")
                    return strIconFontFamily;
            else if (Device.RuntimePlatform == "Android")
                return strIconFontFamily + "#Font Awesome";
            else
                return "/Assets/Fonts/" + strIconFontFamily + "#Font Awesome 5 Free";
        }

        /// <summary>
        /// Starts a blank record. Earlier file picks are cleared, and a detached row is made with
        /// an "ID" of Guid.Empty, so Table must have an "ID" column. The fields marked as defaults
        /// are then filled. The row joins Table only when Save adds it.
        /// </summary>
        public void NewRecord()
        {
            try
            {
                Files.Clear();
                SelectedRow = Table.NewRow();
                SelectedRow["ID"] = Guid.Empty;
                DefaultRows();
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Fills only the fields marked IsDefault with a value for their type: false, zero, the
        /// current time, an empty string, a one-byte array, an empty list or Guid.Empty. Any other
        /// type gets DBNull. One try wraps the whole loop, so the first failed assignment leaves
        /// the fields after it untouched, and the error is logged.
        /// </summary>
        public void DefaultRows()
        {
            try
            {
                foreach (FormGenField fgField in Fields)
                {
                    if (fgField.IsDefault)
                    {
                        if (fgField.PropertyType == typeof(bool))
                            SelectedRow[fgField.ColumnName] = false;
                        else if (fgField.PropertyType == typeof(int))
                            SelectedRow[fgField.ColumnName] = 0;
                        else if (fgField.PropertyType == typeof(long))
                            SelectedRow[fgField.ColumnName] = 0;
                        else if (fgField.PropertyType == typeof(decimal))
                            SelectedRow[fgField.ColumnName] = 0.0;
                        else if (fgField.PropertyType == typeof(double))
                            SelectedRow[fgField.ColumnName] = 0;
                        else if (fgField.PropertyType == typeof(float))
                            SelectedRow[fgField.ColumnName] = 0;
                        else if (fgField.PropertyType == typeof(DateTime))
                            SelectedRow[fgField.ColumnName] = DateTime.Now;
                        else if (fgField.PropertyType == typeof(TimeSpan))
                            SelectedRow[fgField.ColumnName] = DateTime.Now.TimeOfDay;
                        else if (fgField.PropertyType == typeof(string))
                            SelectedRow[fgField.ColumnName] = String.Empty;
                        else if (fgField.PropertyType == typeof(byte[]))
                            SelectedRow[fgField.ColumnName] = new byte[1];
                        else if (fgField.PropertyType == typeof(List<string>))
                            SelectedRow[fgField.ColumnName] = new List<string>();
                        else if (fgField.PropertyType == typeof(IEnumerable))
                            SelectedRow[fgField.ColumnName] = null;
                        else if (fgField.PropertyType == typeof(Guid))
                            SelectedRow[fgField.ColumnName] = Guid.Empty;
                        else
                            SelectedRow[fgField.ColumnName] = DBNull.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Runs CalcDataCombineField for each field in order; a throw stops the remaining fields
        /// and is logged.
        /// </summary>
        public void CalculateCombineRows()
        {
            try
            {
                foreach (FormGenField fgField in Fields)
                {
                    CalcDataCombineField(fgField);
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Sets every defined field's column to DBNull. Columns that have no field definition, such
        /// as companion columns, keep their values.
        /// </summary>
        public void ResetRow()
        {
            try
            {
                foreach (FormGenField fgField in Fields)
                {
                    SelectedRow[fgField.ColumnName] = DBNull.Value;
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Pushes SelectedRow into the entry controls by control type. A radio group takes the
        /// value's text and then re-checks its item. A signature pad loads the image bytes and the
        /// strokes from the column's "_Strokes" companion. A date-time picker splits one DateTime
        /// into its date and time parts, and a combo box reselects itself. A DBNull value clears
        /// only the radio group; the other controls keep what they showed. Controls of any other
        /// type are not touched here.
        /// </summary>
        public async Task SetEntryData()
        {
            try
            {
                foreach (FormGenField fgField in Fields)
                {
                    if (fgField.EntryControl != null)
                    {
                        RadioGroup rgRadio = fgField.EntryControl as RadioGroup;
                        if (rgRadio != null)
                        {
                            if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                            {
                                rgRadio.SelectedItem = SelectedRow[fgField.ColumnName].ToString();
                                rgRadio.CheckItem();
                            }
                            else
                                rgRadio.SelectedItem = null;
                        }
                        else
                        {
                            SignaturePad spPad = fgField.EntryControl as SignaturePad;
                            if (spPad != null)
                            {
                                if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                                {
                                    byte[] arrImageData = (byte[])SelectedRow[fgField.ColumnName];
                                    IEnumerable<IEnumerable<Point>> ieStrokes = (IEnumerable<IEnumerable<Point>>)SelectedRow[fgField.ColumnName + "_Strokes"];
                                    spPad.ImageData = arrImageData;
                                    await spPad.LoadStrokes(ieStrokes);
                                }
                            }
                            else
                            {
                                DateAndTimePicker dpDatePicker = fgField.EntryControl as DateAndTimePicker;
                                if (dpDatePicker != null)
                                {
                                    if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                                    {
                                        DateTime dtDate = Convert.ToDateTime(SelectedRow[fgField.ColumnName]);

                                        dpDatePicker.DatePicker.Date = dtDate;
                                        dpDatePicker.TimePicker.Time = dtDate.TimeOfDay;
                                    }
                                }
                                else
                                {
                                    ComboBox cbCombo = fgField.EntryControl as ComboBox;
                                    if (cbCombo != null)
                                    {
                                        if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                                        {
                                            cbCombo.SetSelected();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Copies the entry controls back into SelectedRow and Files, which is the reverse of
        /// SetEntryData. Errors are logged and then rethrown, so Save stops before it writes
        /// anything.
        /// </summary>
        public async Task GetData()
        {
            try
            {
                foreach (FormGenField fgField in Fields)
                {
                    if (fgField.EntryControl != null)
                    {
                        SfCheckBox chCheck = fgField.EntryControl as SfCheckBox;
                        if (chCheck != null)
                        {
                            // A checkbox in the indeterminate state reads as null and is stored as
                            // false.
                            if(chCheck.IsChecked != null)
                                SelectedRow[fgField.ColumnName] = chCheck.IsChecked;
                            else
                                SelectedRow[fgField.ColumnName] = false;
                        }
                        else
                        {
                            SignaturePad spPad = fgField.EntryControl as SignaturePad;
                            if (spPad != null)
                            {
                                // Awaited first so the pad can write its image into the row. Only
                                // after that is the value checked and used to fill the
                                // "_ImageSource" and "_Strokes" companion columns, which must
                                // exist in Table.
                                await spPad.SetImageData();
                                if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                                {
                                    SelectedRow[fgField.ColumnName + "_ImageSource"] = ByteToImage((byte[])SelectedRow[fgField.ColumnName]);
                                    SelectedRow[fgField.ColumnName + "_Strokes"] = spPad.Strokes;
                                }
                            }
                            else
                            {
                                PDFFilePicker pfPicker = fgField.EntryControl as PDFFilePicker;
                                if (pfPicker != null)
                                {
                                    // An empty FileName means no new pick, so the stored records
                                    // stay as they are. A new pick deletes the files recorded
                                    // earlier for this column through RemoveFiles and starts a
                                    // fresh list, so each column holds only its latest pick.
                                    if (pfPicker.FileName != string.Empty)
                                    {
                                        if (Files.ContainsKey(fgField.ColumnName))
                                        {
                                            await RemoveFiles(Files[fgField.ColumnName]);
                                            Files[fgField.ColumnName] = new List<FormGenResultFiles>();
                                        }

                                        // The single-file record carries no ResultFileID, unlike
                                        // the records built from a multi-file pick below.
                                        FormGenResultFiles fgFile = new FormGenResultFiles()
                                        {
                                            FormID = Form.FormID,
                                            ResultFileName = pfPicker.FileName,
                                            ResultFilePath = pfPicker.FilePath
                                        };

                                        if (!Files.ContainsKey(fgField.ColumnName))
                                            Files.Add(fgField.ColumnName, new List<FormGenResultFiles> { fgFile });
                                        else
                                            Files[fgField.ColumnName].Add(fgFile);
                                    }
                                }
                                else
                                {
                                    MultiFilePicker mfpPicker = fgField.EntryControl as MultiFilePicker;
                                    if (mfpPicker != null)
                                    {
                                        // As with the single picker, any picked files replace the
                                        // column's earlier ones. Each picked file becomes its own
                                        // record, with its FileID kept for later deletion.
                                        if (mfpPicker.Files.Count > 0)
                                        {
                                            if (Files.ContainsKey(fgField.ColumnName))
                                            {
                                                await RemoveFiles(Files[fgField.ColumnName]);
                                                Files[fgField.ColumnName] = new List<FormGenResultFiles>();
                                            }

                                            foreach (MultiFilePicker.PickedFile pfFile in mfpPicker.Files)
                                            {
                                                FormGenResultFiles fgFile = new FormGenResultFiles()
                                                {
                                                    FormID = Form.FormID,
                                                    ResultFileName = pfFile.FileName,
                                                    ResultFilePath = pfFile.FilePath,
                                                    ResultFileID = pfFile.FileID
                                                };

                                                if (!Files.ContainsKey(fgField.ColumnName))
                                                    Files.Add(fgField.ColumnName, new List<FormGenResultFiles> { fgFile });
                                                else
                                                    Files[fgField.ColumnName].Add(fgFile);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        DateAndTimePicker datDateTimePicker = fgField.EntryControl as DateAndTimePicker;
                                        if (datDateTimePicker != null)
                                        {
                                            // DatePicker.Date is the chosen day at midnight;
                                            // adding the picker's time gives one value. For
                                            // example, a day plus 14:30 gives that day at 14:30.
                                            SelectedRow[fgField.ColumnName] = datDateTimePicker.DatePicker.Date + datDateTimePicker.TimePicker.Time;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes each record's file by ResultFileID, in order. A failure stops the remaining
        /// deletes and is logged, not rethrown, so GetData goes on to record the new picks anyway.
        /// </summary>
        public async Task RemoveFiles(List<FormGenResultFiles> lstFiles)
        {
            try
            {
                foreach (FormGenResultFiles fgrfFile in lstFiles)
                {
                    await DeleteFile(fgrfFile.ResultFileID); 
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Shows SelectedRow in the read-only controls. Each field has its own try, so one bad
        /// value is logged and the other fields still display.
        /// </summary>
        public void SetViewData()
        {
            try
            {
                foreach (FormGenField fgField in Fields)
                {
                    try
                    {
                        if (fgField.ViewControl != null)
                        {
                            SfCheckBox chCheck = fgField.ViewControl as SfCheckBox;
                            if (chCheck != null)
                            {
                                // DBNull shows as the indeterminate checkbox state rather than as
                                // unchecked.
                                if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                                    chCheck.IsChecked = Convert.ToBoolean(SelectedRow[fgField.ColumnName]);
                                else
                                    chCheck.IsChecked = null;
                            }
                            else
                            {
                                Label lblLabel = fgField.ViewControl as Label;
                                if (lblLabel != null)
                                {
                                    if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                                    {
                                        // Dates and date-times use the field's own format strings.
                                        // Times are shown as hours, minutes and seconds with two
                                        // digits each, so 1 h 5 m 9 s shows as "01:05:09".
                                        if (fgField.ComponentTypeEnum == ComponentTypeEnum.Date)
                                            lblLabel.Text = ((DateTime)SelectedRow[fgField.ColumnName]).ToString(fgField.DateFormat);
                                        else if (fgField.ComponentTypeEnum == ComponentTypeEnum.DateTime)
                                            lblLabel.Text = ((DateTime)SelectedRow[fgField.ColumnName]).ToString(fgField.DateTimeFormat);
                                        else if (fgField.ComponentTypeEnum == ComponentTypeEnum.Time)
                                            lblLabel.Text = ((TimeSpan)SelectedRow[fgField.ColumnName]).ToString(@"hh\:mm\:ss");
                                        else
                                            lblLabel.Text = SelectedRow[fgField.ColumnName].ToString();
                                    }
                                    else
                                        lblLabel.Text = string.Empty;
                                }
                                else
                                {
                                    Hyperlink hpHyperlink = fgField.ViewControl as Hyperlink;
                                    if (hpHyperlink != null)
                                    {
                                        if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                                            hpHyperlink.Text = SelectedRow[fgField.ColumnName].ToString();
                                        else
                                            hpHyperlink.Text = string.Empty;
                                    }
                                    else
                                    {
                                        Image imgImage = fgField.ViewControl as Image;
                                        if (imgImage != null)
                                        {
                                            // The image is hidden when the column is DBNull, so an
                                            // empty picture takes no space.
                                            if (SelectedRow[fgField.ColumnName] != DBNull.Value)
                                            {
                                                byte[] arrImageData = SelectedRow[fgField.ColumnName] as byte[];
                                                imgImage.Source = ByteToImage(arrImageData);
                                                imgImage.IsVisible = true;
                                            }
                                            else
                                                imgImage.IsVisible = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugLog.ManageExceptions(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// True when every character is a Unicode number. "-5" and "1.5" give false, and an empty
        /// string gives true.
        /// </summary>
        bool IsNumeric(string strValue)
        {
            return strValue.All(char.IsNumber);
        }

        /// <summary>
        /// Swaps format tokens for unpadded component values, then strips backslashes, so "hh\:mm"
        /// for 1 h 5 m gives "1:5". The "tt" token is replaced with milliseconds.
        /// </summary>
        string TimeSpanToString(TimeSpan tsTime, string strFormat)
        {
            return strFormat.Replace("hh", tsTime.Hours.ToString()).Replace("mm", tsTime.Minutes.ToString()).Replace("ss", tsTime.Seconds.ToString()).Replace("tt", tsTime.Milliseconds.ToString()).Replace("\\", "");
        }

        private ImageSource ByteToImage(byte[] bytImage)
        {
            // The factory opens a new stream over the same array each time the image source is
            // read, so the array must not be changed afterwards.
            return ImageSource.FromStream(() => new MemoryStream(bytImage));
        }

        /// <summary>
        /// Turns stored text back into a value of the column's type, using the current culture for
        /// numbers and dates and Base64 for byte arrays. Null or empty text gives DBNull. Text that
        /// fails to convert gives null, which callers can tell apart from DBNull. Types not listed,
        /// including list types, come back as the text itself.
        /// </summary>
        private object ConvertResult(Type tType, string strResult)
        {
            try
            {
                if (strResult == null || strResult == string.Empty)
                    return DBNull.Value;
                else if (tType == typeof(bool))
                    return Convert.ToBoolean(strResult);
                else if (tType == typeof(int))
                    return Convert.ToInt32(strResult);
                else if (tType == typeof(long))
                    return Convert.ToInt64(strResult);
                else if (tType == typeof(decimal))
                    return Convert.ToDecimal(strResult);
                else if (tType == typeof(double))
                    return Convert.ToDouble(strResult);
                else if (tType == typeof(float))
                    return Convert.ToSingle(strResult);
                else if (tType == typeof(DateTime))
                    return Convert.ToDateTime(strResult);
                else if (tType == typeof(TimeSpan))
                    return TimeSpan.Parse(strResult);
                else if (tType == typeof(byte[]))
                    return Convert.FromBase64String(strResult);
                else
                    return strResult;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Turns a value into stored text based on the declared column type. DateTime uses
        /// DATETIME_FORMAT, byte arrays use Base64, and string lists and collections are joined
        /// with commas, so ["a","b"] gives "a,b". The IEnumerable branch applies only when the
        /// declared type is exactly IEnumerable. Null, DBNull and any conversion error give an
        /// empty string.
        /// </summary>
        private string ConvertToResult(Type tType, object objResult)
        {
            try
            {
                if (objResult == null || objResult == DBNull.Value)
                    return string.Empty;
                else if (tType == typeof(bool))
                    return objResult.ToString();
                else if (tType == typeof(int))
                    return objResult.ToString();
                else if (tType == typeof(long))
                    return objResult.ToString();
                else if (tType == typeof(decimal))
                    return objResult.ToString();
                else if (tType == typeof(double))
                    return objResult.ToString();
                else if (tType == typeof(float))
                    return objResult.ToString();
                else if (tType == typeof(DateTime))
                    return ((DateTime)objResult).ToString(DATETIME_FORMAT);
                else if (tType == typeof(TimeSpan))
                    return objResult.ToString();
                else if (tType == typeof(byte[]))
                    return Convert.ToBase64String((byte[])objResult);
                else if (tType == typeof(List<string>))
                    return string.Join(",", (List<string>)objResult);
                else if (tType == typeof(ObservableCollection<string>))
                    return string.Join(",", (ObservableCollection<string>)objResult);
                else if (tType == typeof(IEnumerable))
                    return string.Join(",", ((IEnumerable)objResult).Cast<object>());
                else
                    return objResult.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same conversion, but it branches on the value's runtime type and has no IEnumerable
        /// branch. GetType is called before the null check, so a null value throws and ends in the
        /// catch, which still returns an empty string.
        /// </summary>
        private string ConvertToResult(object objResult)
        {
            try
            {
                Type tType = objResult.GetType();
                if (objResult == null || objResult is DBNull)
                    return string.Empty;
                else if (tType == typeof(bool))
                    return objResult.ToString();
                else if (tType == typeof(int))
                    return objResult.ToString();
                else if (tType == typeof(long))
                    return objResult.ToString();
                else if (tType == typeof(decimal))
                    return objResult.ToString();
                else if (tType == typeof(double))
                    return objResult.ToString();
                else if (tType == typeof(float))
                    return objResult.ToString();
                else if (tType == typeof(DateTime))
                    return ((DateTime)objResult).ToString(DATETIME_FORMAT);
                else if (tType == typeof(TimeSpan))
                    return objResult.ToString();
                else if (tType == typeof(byte[]))
                    return Convert.ToBase64String((byte[])objResult);
                else if (tType == typeof(List<string>))
                    return string.Join(",", (List<string>)objResult);
                else if (tType == typeof(ObservableCollection<string>))
                    return string.Join(",", (ObservableCollection<string>)objResult);
                else
                    return objResult.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs the save in order. GetData comes first so the row holds the control values, then
        /// the record is updated or inserted according to IsEdit, and GetFiles runs after that. A
        /// new detached row is added to Table and accepted; an edited row only has its changes
        /// accepted. On success a confirmation is shown and CancelCommand runs. Any error is kept
        /// and reported after the inner catch, and ScreenFinishCommand always runs.
        /// </summary>
        private async void Save()
        {
            try
            {
                object o = null;
                int error = 0;
                try
                {
                    ScreenLoadCommand.Execute(null);

                    await GetData();
                    if (IsEdit)
                        await SaveRecord();
                    else
                        await InsertRecord();

                    await GetFiles();

                    if (SelectedRow.RowState == DataRowState.Detached)
                    {
                        Table.Rows.Add(SelectedRow);
                        SelectedRow.AcceptChanges();
                    }
                    else if (SelectedRow.RowState == DataRowState.Modified)
                    {
                        SelectedRow.AcceptChanges();
                    }

                    await CurrentPage.DisplayAlert("Alert", "Saved!", "Ok");

                    CancelCommand.Execute(null);
                }
                catch (Exception ex)
                {
                    // The exception is stored here and handled after the catch block, where the
                    // alert is awaited before the error is logged.
                    error = 1;
                    o = ex;
                }
                if (error == 1)
                {
                    Exception ex = (Exception)o;
                    await CurrentPage.DisplayAlert("Alert", "Error occured during saving, please check Error Logs!", "Ok");
                    DebugLog.ManageExceptions(ex);
                }
            }
            finally
            {
                ScreenFinishCommand.Execute(null);
            }
        }

        /// <summary>
        /// Shows the busy state before the confirmation, so the prompt appears while it is active.
        /// Nothing happens when the user answers No or the row's ID is DBNull. The ID is parsed as
        /// a Guid from its text, so a value that is not a Guid throws and is logged. This method
        /// removes no row from Table; it only calls DeleteRecord and then CancelCommand.
        /// </summary>
        private async void Delete()
        {
            try
            {
                ScreenLoadCommand.Execute(null);

                if (await CurrentPage.DisplayAlert("Remove", "Are you sure you want to remove?", "Yes", "No"))
                {
                    if (SelectedRow["ID"] != DBNull.Value)
                    {
                        Guid gResultID = Guid.Parse(SelectedRow["ID"].ToString());
                        await DeleteRecord(gResultID);

                        await CurrentPage.DisplayAlert("Alert", "Deleted!", "Ok");

                        CancelCommand.Execute(null);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            finally
            {
                ScreenFinishCommand.Execute(null);
            }
        }

        /// <summary>
        /// Marks the grid busy and raises Limit by 100 up to LimitMax, then reloads with GetList.
        /// Once Limit reaches LimitMax, a call reloads the same amount. The busy flag is cleared in
        /// finally even when loading fails.
        /// </summary>
        private async void LoadMore()
        {
            try
            {
                DataGrid.IsBusy = true;

                if (Limit < LimitMax)
                    Limit += 100;

                await GetList();

            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            finally
            {
                DataGrid.IsBusy = false;
            }
        }
    }
}
