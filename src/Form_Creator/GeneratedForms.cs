/*
 * Static shared state that builds dynamic forms from a local SQLite database and presents them in
 * a tab view and navigation drawer. MainTabView, NavDraw, CurrentPage and the handlers and
 * commands must be set before Initialise. Initialise reads the form definitions and keeps those
 * the current operator may use. It then loads lookup tables, initialises each form, builds the
 * drawer's header and navigation table, and loads each form's records. Refresh reloads records,
 * ClearAll removes stored results and their files, and SelectedIndex remembers the last selected
 * tab so it can be restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using SOLMEREX.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using static SOLMEREX.Form_Creator.DynamicFormGen;
using SQLite;
using Syncfusion.SfNavigationDrawer.XForms;
using Syncfusion.XForms.TabView;

namespace SOLMEREX.Form_Creator
{
    public static class GeneratedForms
    {
        static string m_strLocalApplicationDataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        #region Variable Declarations
        // CreateForms
        public static Dictionary<string, DynamicFormGen> Forms = new Dictionary<string, DynamicFormGen>();
        
        // DynamicForms.cs
        public static DynamicFormGen CurrentForm;
        /// <summary>
        /// Holds every form row read from the database, including those filtered out for the
        /// current operator.
        /// </summary>
        public static List<FormGenForm> FormList = new List<FormGenForm>();

        // Data
        public static Dictionary<string, List<Object>> AutoCompleteLists = new Dictionary<string, List<Object>>();

        // Form Control Settings
        public static bool ReInitialise      = false;
        public static bool RefreshForms      = false;
        public static bool InitialiseForms   = false;

        // Form Presentation
        public static Grid Header;
        public static TableView NavTable;
        public static TableSection MainSection;
        public static Page CurrentPage;
        public static SfTabView MainTabView;
        public static SfNavigationDrawer NavDraw;    
        
        public static Color BackgroundColour = Color.FromHex("#2196F3");
        
        /// <summary>
        /// Updated from the tab view's SelectionChanged and reapplied by GoToTab and Cell_Tapped.
        /// </summary>
        public static int SelectedIndex = 0;

        // Event Handlers.
        public static EventHandler<FormGenArgs> ListView_ItemTapped;
        /// <summary>
        /// These values are passed to each form when Initialise runs, so assigning them afterwards
        /// does not reach forms that are already built.
        /// </summary>
        public static EventHandler<FormGenArgs> DataEntry_Click;
        public static EventHandler<FormGenArgs> DataEdit_Click;
        public static Command CancelCommand;
        public static Command ScreenLoadCommand;
        public static Command ScreenFinishedCommand;

        // DataBase Variables
        private static SQLiteAsyncConnection m_sacSqLiteConnection = null;
        #endregion

        /// <summary>
        /// Throws KeyNotFoundException for a name not in Forms, including a form filtered out for
        /// the current operator.
        /// </summary>
        public static void SetCurrentForm(string strFormName)
	    {
            CurrentForm = Forms[strFormName];
	    }

        /// <summary>
        /// Creates a connection only when none exists, whereas Initialise always replaces it.
        /// </summary>
        public static void InitialiseSQLite(string strSQLiteConnection)
        {
            if (m_sacSqLiteConnection == null)
                m_sacSqLiteConnection = new SQLiteAsyncConnection(strSQLiteConnection, true);
        }

        #region Initialiser
        public static async Task Initialise(string strSQLiteConnection)
        {
            try
            {
                // Clearing first means a repeated call rebuilds the tabs rather than appending to
                // them.
                MainTabView.Items.Clear();
                MainSection = new TableSection();

                MainTabView.SelectionChanged += MainTabView_SelectionChanged;

                // Connect to local Sqlite Database
                m_sacSqLiteConnection = new SQLiteAsyncConnection(strSQLiteConnection, true);

                // Get the list of Forms to create
                FormList = await m_sacSqLiteConnection.Table<FormGenForm>().ToListAsync(); // Use SQLite Async Connection

                // Replaced rather than cleared; a duplicate FormName makes Add throw, which jumps
                // to the catch and leaves the remaining forms unbuilt.
                Forms = new Dictionary<string, DynamicFormGen>();
                DebugLog.Log($"5 - {FormList.Count}");
                // Loop through the list of Forms to create and add them one by one
                foreach (FormGenForm fgForm in FormList.OrderBy(c => c.FormName))
                {
                    if (fgForm.FormAllowAllOperators)
                        Forms.Add(fgForm.FormName, new DynamicFormGen(fgForm,
                                                                      MyDeclaration.SQLiteDatabase,
                                                                      Helpers.AppSettings.Operator.fldOperatorCode));
                    else
                    {
                        // Codes must match exactly with no trimming: "3,7" matches operator 7, but
                        // "3, 7" yields " 7" and does not.
                        List<string> lstCodes = fgForm.FormOperatorCodes.Split(',').ToList();

                        if (lstCodes.Contains(Helpers.AppSettings.Operator.fldOperatorCode.ToString()))
                        {
                            Forms.Add(fgForm.FormName, new DynamicFormGen(fgForm,
                                                                          MyDeclaration.SQLiteDatabase,
                                                                          Helpers.AppSettings.Operator.fldOperatorCode));
                        }
                    }
                }

                // Create the AutoComplete lists to populate correctly for each field that needs it
                await GetLookUpLists();

                // Carry out the processing within the Form records to retrive the list of objects and all required variables like RecordListColumns and initialises the form
                foreach (KeyValuePair<string, DynamicFormGen> kvpForm in Forms)
                {
                    kvpForm.Value.EnforceRecordListLimit = Helpers.AppSettings.EnforceRecordListLimit;
                    kvpForm.Value.RecordListLimit        = Helpers.AppSettings.RecordListLimit;
                    // Runs after GetLookUpLists, which hands the lists only to forms already in
                    // Forms, so filling Forms first and loading lookups second is required before
                    // this call.
                    await kvpForm.Value.InitialiseForm(CurrentPage, MainTabView, ListView_ItemTapped, DataEntry_Click, DataEdit_Click, CancelCommand, ScreenLoadCommand, ScreenFinishedCommand); // Using the AutoComplete Lists
                    // Each nav item goes into MainSection, which is attached to NavTable only
                    // after this loop.
                    MainSection.Add(kvpForm.Value.CreateNavItem(MainTabView, NavDraw));

                    await kvpForm.Value.GetList();
                }

                // Set the Header
                Header = new Grid();
                Image imIcon = new Image();

                // UWP looks for the image under Assets, while the other platforms use the bare
                // file name.
                if (Device.RuntimePlatform == "UWP")
                    imIcon.Source = ImageSource.FromFile("Assets/icon.png");
                else
                    imIcon.Source = ImageSource.FromFile("icon.png");

                Header.BackgroundColor = BackgroundColour;

                // One auto-height row holding only the icon.
                Header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(imIcon, 0);
                Header.Children.Add(imIcon);

                NavTable = new TableView()
                {
                    Root = new TableRoot(),
                    HasUnevenRows = true,
                    Intent = TableIntent.Form
                };

                NavTable.Root.Add(MainSection);

                NavDraw.DrawerHeaderView = Header;
                NavDraw.DrawerContentView = NavTable;

                // Cleared only on success; after an exception it keeps its previous value.
                ReInitialise = false;
            }
            catch (Exception ex)
            {
                // The error is shown and logged but not rethrown, so the awaiting caller continues
                // and Forms may be partly built.
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
                DebugLog.Log(ex);
            }
        }

         static void MainTabView_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            SelectedIndex = e.Index;
        }
        
        static void Cell_Tapped(object sender, EventArgs e)
        {
            MainTabView.SelectedIndex = SelectedIndex;
        }
        #endregion

        #region Lookup lists
        /// <summary>
        /// Loads every row of the table through the given mapping and overwrites any list already
        /// stored under that table name.
        /// </summary>
        static async Task AddAutoCompleteList(TableMapping tmMapping, string strTable)
        {
            List<Object> lstLookUp = await m_sacSqLiteConnection.QueryAsync(tmMapping, "SELECT * FROM " + strTable);
            
            if (lstLookUp != null)
            {
                if (!AutoCompleteLists.ContainsKey(strTable))
                    AutoCompleteLists.Add(strTable, lstLookUp);
                else
                    AutoCompleteLists[strTable] = lstLookUp;
            }
        }

        /// <summary>
        /// Tables load one after another; an exception shows an alert without logging and skips the
        /// remaining tables and the hand-off to the forms.
        /// </summary>
        public static async Task GetLookUpLists()
        {
            try
            {
                await AddAutoCompleteList(new TableMapping(typeof(Batch)), "Batch");
                await AddAutoCompleteList(new TableMapping(typeof(Days)), "Days");                
                await AddAutoCompleteList(new TableMapping(typeof(Operator)), "Operator");
                await AddAutoCompleteList(new TableMapping(typeof(PalletLocation)), "PalletLocation");                
                await AddAutoCompleteList(new TableMapping(typeof(Product)), "Product");
                await AddAutoCompleteList(new TableMapping(typeof(Supplier)), "Supplier");

                // Copy that Autocomplete Lists to the Forms.
                foreach (KeyValuePair<string, DynamicFormGen> kvpForm in Forms)
                    kvpForm.Value.AutoCompleteLists = AutoCompleteLists;
            }
            catch (Exception ex)
            {
                await CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
            }
        }
        #endregion

        #region Refresh routines
        /// <summary>
        /// Reapplies the current record-limit settings before reloading. With no catch here, an
        /// exception propagates and RefreshForms stays true.
        /// </summary>
        public static async Task Refresh()
        {
            foreach (KeyValuePair<string, DynamicFormGen> kvpForm in Forms)
            {
                kvpForm.Value.EnforceRecordListLimit = Helpers.AppSettings.EnforceRecordListLimit;
                kvpForm.Value.RecordListLimit = Helpers.AppSettings.RecordListLimit;
                await kvpForm.Value.GetList();
            }

            RefreshForms = false;
        }

        /// <summary>
        /// Files go first because their paths are read from FormGenResultFiles, which is emptied
        /// afterwards. Requires the connection to exist already.
        /// </summary>
        public async static Task ClearAll()
        {
            await ClearAllFiles();

            await m_sacSqLiteConnection.DeleteAllAsync<FormGenResultHeader>();
            await m_sacSqLiteConnection.DeleteAllAsync<FormGenResult>();
            await m_sacSqLiteConnection.DeleteAllAsync<FormGenResultFiles>();
        }
        #endregion

        public async static Task ClearAllFiles()
        {
            List<FormGenResultFiles> lstFiles = await m_sacSqLiteConnection.Table<FormGenResultFiles>().ToListAsync();

            foreach (FormGenResultFiles frfFile in lstFiles)
            {
                // A path to a file that no longer exists does not throw, but the first failure
                // from any other cause stops the loop.
                File.Delete(frfFile.ResultFilePath);
            }
        }

        #region Data Onboarding
        /// <summary>
        /// Returns all rows of the named SQL Server table; SqlDataAdapter.Fill opens and closes the
        /// connection itself if it is closed.
        /// </summary>
        public static System.Data.DataTable GetDataTable(System.Data.SqlClient.SqlConnection scConnection, string strTableName)
        {
            System.Data.DataTable dtResult = new System.Data.DataTable();
            using (System.Data.SqlClient.SqlCommand scComm = scConnection.CreateCommand())
            {
                // The name is bracket-quoted with "]" doubled, so "a]b" becomes "[a]]b]".
                scComm.CommandText = "SELECT * FROM [" + strTableName?.Replace("]", "]]") + "];";
                using (System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(scComm))
                {
                    da.Fill(dtResult);
                }
            }
            return dtResult;
        }
        #endregion

        /// <summary>
        /// Restores the tab last reported by SelectionChanged.
        /// </summary>
        public static void GoToTab()
        {
            MainTabView.SelectedIndex = SelectedIndex;
        }
    }
}
