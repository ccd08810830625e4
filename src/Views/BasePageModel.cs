/*
 * Base view model that each page inherits for busy-state binding, alerts, navigation commands,
 * licence status, barcode-driven form opening and two-way data exchange between a local SQLite
 * store and SQL Server. Each command handler follows one pattern: ScreenLoading disables the page,
 * the action runs inside try/catch, and ScreenFinished re-enables it in finally. Background sync
 * is driven by BackgroundTask events, which push locally captured form result headers, results and
 * files to the server in that order and then flag them as uploaded in SQLite. The download helpers
 * do the reverse: they empty a local table and refill it from server rows. The download helpers
 * run in a fixed sequence before GeneratedForms is initialised and refreshed. Barcode scans are
 * serialised by a busy flag that page appearance and disappearance also toggle.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Essentials;
using static SOLMEREX.Form_Creator.DynamicFormGen;
using SOLMEREX.Form_Creator;
using SOLMEREX.Models.Lists;
using SOLMEREX.Helpers;
using Existco.Licensing;
using SOLMEREX.Views.Licensing;
using SOLMEREX.Interface;
using SOLMEREX.Views.Forms;
using SOLMEREX.Views.Settings;
using Existco.AndroidUpdate;
using System.Data.SqlClient;
using SQLite;
using SOLMEREX.Models;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace SOLMEREX.Views
{
    public class BasePageModel : FreshBasePageModel, IBarcodeListener
    {
        /// <summary>
        /// Backing field for IsBusy; set together with m_isPageEnabled by ScreenLoading and
        /// ScreenFinished so the two always move in opposite directions.
        /// </summary>
        private bool m_isBusy               = false;
        /// <summary>
        /// Stays false until the constructor sets it to true, so a page starts enabled.
        /// </summary>
        private bool m_isPageEnabled;
        private string m_strTitle           = string.Empty;
        private string m_strHeading         = string.Empty;
        private string m_strSyncStatus      = string.Empty;
        /// <summary>
        /// Default loading caption; ScreenLoading overwrites it with whatever message each action
        /// passes.
        /// </summary>
        private string m_loadingText        = "Loading...";
        /// <summary>
        /// Starts as null and stays so until UpdateLicenseState runs and picks a message from the
        /// licence status.
        /// </summary>
        private string m_strLicenseState;
        /// <summary>
        /// Bound through LoginActive; UpdateLicenseState copies AppSettings.LicenseActive into it,
        /// so login stays available until a licence check says otherwise.
        /// </summary>
        private bool m_blnLoginActive       = true;
        /// <summary>
        /// Guards BarcodeScanned against overlapping scans and is also forced on while the page is
        /// off screen.
        /// </summary>
        private bool m_blnScannerBusy       = false;

        /// <summary>
        /// Text shown while a background sync runs; BackgroundSync_Event sets it before Sync and
        /// clears it to an empty string afterwards.
        /// </summary>
        public string SyncStatus
        {
            get { return m_strSyncStatus; }
            set
            {
                m_strSyncStatus = value;
                RaisePropertyChanged(nameof(SyncStatus));
            }
        }

        public bool IsWindowsPhone
        {
            get
            {
                return Device.OS == TargetPlatform.WinPhone;
            }
        }

        /// <summary>
        /// Page padding chosen per platform: iOS gets 25 units at the top, every other platform 10
        /// on all sides.
        /// </summary>
        public Thickness MyPadding
        {
            get
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    return new Thickness(10, 25, 10, 10);
                }
                else
                {
                    return new Thickness(10, 10, 10, 10);
                }
            }
        }

        public string Title
        {
            get { return m_strTitle; }
            set
            {
                m_strTitle = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Heading
        {
            get { return m_strHeading; }
            set
            {
                m_strHeading = value;
                RaisePropertyChanged(nameof(Heading));
            }
        }

        public bool IsBusy
        {
            //remember busy state to lock up the UI
            get { return m_isBusy; }
            set
            {
                m_isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public bool IsPageEnabled
        {
            get { return m_isPageEnabled; }
            set
            {
                m_isPageEnabled = value;
                RaisePropertyChanged(nameof(IsPageEnabled));
            }
        }

        public string LoadingText
        {
            get { return m_loadingText; }
            set
            {
                m_loadingText = value;
                RaisePropertyChanged(nameof(LoadingText));
            }
        }

        /// <summary>
        /// Read straight from Xamarin.Essentials AppInfo each time, so it never needs a change
        /// notification.
        /// </summary>
        public string AppVersion
        {
            get
            {
                return AppInfo.VersionString;
            }
        }

        public string LicenseState
        {
            get { return m_strLicenseState; }
            set
            {
                m_strLicenseState = value;
                RaisePropertyChanged(nameof(LicenseState));
            }
        }

        public bool LoginActive
        {
            get { return m_blnLoginActive; }
            set
            {
                m_blnLoginActive = value;
                RaisePropertyChanged(nameof(LoginActive));
            }
        }

        public Command CheckForUpdateCommand { get; }

        public Command DownloadDataCommand { get; }

        public Command SyncFormsCommand { get; }

        public Command UploadCommand { get; }

        public Command RefreshCommand { get; }

        public Command SettingsCommand { get; }

        public Command LogOutCommand { get; }

        public Command ClearCommand { get; }

        public Command ExitCommand { get; }

        public Command BackCommand { get; }

        /// <summary>
        /// Handler for BackCommand: pops the current page model, logs any navigation error instead
        /// of showing it, and always re-enables the page.
        /// </summary>
        private async void Back()
        {
            ScreenLoading("Loading...");
            try
            {
                await CoreMethods.PopPageModel(false, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
            finally
            {
                ScreenFinished();
            }
        }

        public Command LicenseCommand { get; }

        /// <summary>
        /// Handler for LicenseCommand; it has no busy handling or error catch, unlike the other
        /// command handlers.
        /// </summary>
        private async void License()
        {
            await CoreMethods.PushPageModel<LicensePageModel>();
        }

        /// <summary>
        /// Each command is wired to an async void handler, so executing a command starts the work
        /// and returns at once; the handlers manage the busy state themselves.
        /// </summary>
        public BasePageModel()
        {
            m_isPageEnabled = true;
            m_isBusy = false;
            CheckForUpdateCommand = new Command(DoCheckForUpdate);
            DownloadDataCommand = new Command(DownloadData);
            SyncFormsCommand = new Command(SyncForms);
            UploadCommand = new Command(UploadData);
            RefreshCommand = new Command(Refresh);
            SettingsCommand = new Command(Settings);
            ExitCommand = new Command(Exit);
            LogOutCommand = new Command(LogOut);
            ClearCommand = new Command(Clear);
            BackCommand = new Command(Back);
            LicenseCommand = new Command(License);
        }

        /// <summary>
        /// IBarcodeListener entry point. A scan that arrives while m_blnScannerBusy is true is
        /// dropped, not queued; the flag is cleared in finally so a failed scan does not block the
        /// next one.
        /// </summary>
        public async void BarcodeScanned(string strBarcode, string strSymbologyName)
        {
            if (!m_blnScannerBusy)
            {
                m_blnScannerBusy = true;
                try
                {
                    await ProcessFormBarcode(strBarcode, strSymbologyName);
                }
                finally
                {
                    m_blnScannerBusy = false;
                }
            }
        }

        /// <summary>
        /// Treats the trimmed barcode text as a form name and opens it. An unknown name throws
        /// AlertException, which the same catch shows as an error alert, so the scan never crashes
        /// the page.
        /// </summary>
        public async Task ProcessFormBarcode(string strBarcode, string strSymbologyName)
        {
            try
            {
                ScreenLoading("Scanning...");
                // Surrounding whitespace is removed before the lookup, so " Form1 " and "Form1"
                // select the same form.
                string strFormName = strBarcode.Trim();

                //find a form
                if (!GeneratedForms.Forms.ContainsKey(strFormName))
                    throw new AlertException("Form: " + strFormName + " not found!");

                // The current form must be set before FormPageModel is pushed, since the pushed
                // page gets no form name as a parameter.
                GeneratedForms.SetCurrentForm(strFormName);

                await base.CoreMethods.PushPageModel<FormPageModel>();
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        /// <summary>
        /// Puts the page into its busy state: caption updated, page disabled, busy indicator on.
        /// Paired with ScreenFinished in each handler's finally block.
        /// </summary>
        protected void ScreenLoading(string message = "Loading...")
        {
            LoadingText = message;
            IsPageEnabled = false;
            IsBusy = true;
        }

        /// <summary>
        /// Reverses ScreenLoading; LoadingText is left as it was and is overwritten at the next
        /// ScreenLoading.
        /// </summary>
        protected void ScreenFinished()
        {
            IsPageEnabled = true;
            IsBusy = false;
        }

        /// <summary>
        /// Two-button prompt; returns true when the user picks strOption1 and false for strOption2.
        /// </summary>
        public async Task<bool> Alert(string strTitle, string strMsg, string strOption1, string strOption2)
        {
            return await CoreMethods.DisplayAlert(strTitle, strMsg, strOption1, strOption2);
        }

        public async Task Alert(string strTitle, string strMsg, string strOk)
        {
            await CoreMethods.DisplayAlert(strTitle, strMsg, strOk);
        }

        public async Task Alert(string strTitle, string strMsg)
        {
            await CoreMethods.DisplayAlert(strTitle, strMsg, "Ok");
        }

        /// <summary>
        /// Shortest overload: title defaults to "Alert" and the button to "Ok".
        /// </summary>
        public async Task Alert(string strMsg)
        {
            await CoreMethods.DisplayAlert("Alert", strMsg, "Ok");
        }

        /// <summary>
        /// Applies a stored licence key only when the licence is not yet Licensed, then always runs
        /// a licence check. Any exception from the config lookup, activation or check is swallowed
        /// without logging, so the caller never sees a failure here.
        /// </summary>
        public async Task ConfigureCustomerLicense()
        {
            try
            {
                if (Helpers.LicensingData.Licensing.LicenseState != LicenseStatus.Licensed)
                {
                    // Apply license key
                    Config objConfig = await Config.GetConfig("SOLMEREXLicenseKey");
                    if (objConfig != null)
                    {
                        // A missing config row or a blank value skips activation, and the method
                        // goes straight to the licence check.
                        if (string.IsNullOrWhiteSpace(objConfig.fldConfigValue) == false)
                            await Helpers.LicensingData.Licensing.ActivateLicenseAsync(objConfig.fldConfigValue);
                    }
                }

                await Helpers.LicensingData.Licensing.CheckLicenseAsync();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Event handler that just refreshes the displayed licence state when the licensing
        /// component reports a change.
        /// </summary>
        public void m_lLicensing_LicenseUpdated(object sender, EventArgs e)
        {
            UpdateLicenseState();
        }

        /// <summary>
        /// Maps the licence status to AppSettings.LicenseActive and a user-facing message, then
        /// mirrors the flag into LoginActive. Trial and Licensed enable login; Expired and every
        /// other status disable it.
        /// </summary>
        public void UpdateLicenseState()
        {
            // Captured before the switch but not read afterwards; the switch alone decides
            // AppSettings.LicenseActive.
            bool blnLicenseAccess = AppSettings.LicenseActive;
            switch (Helpers.LicensingData.Licensing.LicenseState)
            {
                case LicenseStatus.Trial:
                    AppSettings.LicenseActive = true;
                    // Expiry is stored in UTC and converted to local time before it is formatted
                    // as year/month/day hours:minutes:seconds.
                    LicenseState = "Trial, expires " + Helpers.LicensingData.Licensing.ExpiryUTC.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                    break;
                case LicenseStatus.Licensed:
                    AppSettings.LicenseActive = true;
                    // An unlimited licence shows a no-expiry message and ExpiryUTC is not read.
                    if (Helpers.LicensingData.Licensing.ExpiryUnlimited)
                        LicenseState = "License is valid, no expiry";
                    else
                        LicenseState = "License is valid, expires " + Helpers.LicensingData.Licensing.ExpiryUTC.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                    break;
                case LicenseStatus.Expired:
                    AppSettings.LicenseActive = false;
                    LicenseState = "Your license has expired, new license key required.";
                    break;
                default:
                    AppSettings.LicenseActive = false;
                    LicenseState = "Error invalid License state!";
                    break;
            }
            LoginActive = AppSettings.LicenseActive;
        }


        /// <summary>
        /// Handler for CheckForUpdateCommand. HasPromptedForUpdate is true for the whole check and
        /// is reset in finally even if an update call throws; there is no catch here, so such an
        /// exception still leaves the handler.
        /// </summary>
        private async void DoCheckForUpdate()
        {
            AppSettings.HasPromptedForUpdate = true;
            try
            {
                // Platforms without update support get an explanatory alert and no update check.
                if (UpdateManager.UpdateCapable == true)
                {
                    if (await UpdateManager.CheckForUpdates() == true)
                    {
                        if (await CoreMethods.DisplayAlert("Update", "There is an update available! Do you wish to install?", "Yes", "No"))
                        {
                            // The update page is pushed on the application's main page navigation
                            // directly, not through CoreMethods.
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new UpdateUIPage());
                        }

                    }
                    else
                    {
                        await CoreMethods.DisplayAlert("Update", "You are already using the latest version.", "Ok");
                    }
                }
                else
                    await CoreMethods.DisplayAlert("Update", "Checking for updates is not supported on this platform.", "Ok");
            }
            finally
            {
                AppSettings.HasPromptedForUpdate = false;
            }
        }

        /// <summary>
        /// Opens DownloadDataPageModel with the "SyncData" parameter; SyncForms below opens the
        /// same page model with "SyncForms", so the parameter alone tells the page which download
        /// to run.
        /// </summary>
        private async void DownloadData()
        {
            ScreenLoading("Loading...");
            // The short delay yields to the UI loop after the page is disabled and before
            // navigation starts.
            await Task.Delay(100);
            try
            {
                // The two boolean arguments are passed straight to FreshMvvm's PushPageModel,
                // which uses them for modal and animated.
                await this.CoreMethods.PushPageModel<DownloadDataPageModel>("SyncData", false, true);
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        private async void SyncForms()
        {
            ScreenLoading("Loading...");
            await Task.Delay(100);
            try
            {
                await this.CoreMethods.PushPageModel<DownloadDataPageModel>("SyncForms", false, true);
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        private async void UploadData()
        {
            ScreenLoading("Loading...");
            await Task.Delay(100);
            try
            {
                await this.CoreMethods.PushPageModel<UploadDataPageModel>();
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        /// <summary>
        /// Handler for RefreshCommand; reloads the generated forms and shows any failure as an
        /// alert. Clear also calls it after wiping records.
        /// </summary>
        private async void Refresh()
        {
            ScreenLoading("Loading...");
            await Task.Delay(100);
            try
            {
                await GeneratedForms.Refresh();
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        private async void Settings()
        {
            ScreenLoading("Loading...");
            await Task.Delay(100);
            try
            {
                await this.CoreMethods.PushPageModel<SettingsPageModel>();
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        /// <summary>
        /// Asks for confirmation; on YES it clears the current operator and replaces the root
        /// navigation with the login container. NO leaves everything as it was.
        /// </summary>
        private async void LogOut()
        {
            ScreenLoading("Loading...");
            await Task.Delay(100);
            try
            {
                bool blnAccepted = await CoreMethods.DisplayAlert("Confirmation", "Are you sure you want to log out?", "YES", "NO");
                if (blnAccepted)
                {
                    AppSettings.Operator = null;
                    CoreMethods.SwitchOutRootNavigation(MyNavigationContainerNames.LoginContainer);
                }
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        /// <summary>
        /// Unlike the other handlers it has no delay before the prompt. On confirmation it clears
        /// all records through GeneratedForms and then starts Refresh, which runs its own busy
        /// handling.
        /// </summary>
        private async void Clear()
        {
            ScreenLoading("Clearing...");
            try
            {
                bool blnAccepted = await CoreMethods.DisplayAlert("Confirmation", "Are you sure you want to clear all records permanently?", "YES", "NO");
                if (blnAccepted)
                {
                    await GeneratedForms.ClearAll();
                    // Refresh is async void, so it is started here but not awaited, and execution
                    // moves straight on to the finally block.
                    Refresh();
                }
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        /// <summary>
        /// After confirmation the app is closed through a platform service resolved from
        /// DependencyService. Only Android and Windows have a branch; on other platforms a Yes
        /// answer does nothing further.
        /// </summary>
        private async void Exit()
        {
            ScreenLoading("Loading...");
            await Task.Delay(100);
            try
            {
                if (await CoreMethods.DisplayAlert("Alert", "Are you sure you wish to exit the app.", "Yes", "No"))
                {
                    if (Device.OS == TargetPlatform.Android)
                    {
                        IAndroidMethods iAndroidMethods = DependencyService.Get<IAndroidMethods>();
                        iAndroidMethods.CloseApp();
                    }
                    else if (Device.OS == TargetPlatform.Windows)
                    {
                        IWindowsMethods iWindowsMethods = DependencyService.Get<IWindowsMethods>();
                        iWindowsMethods.CloseApp();
                    }
                }
            }
            catch (Exception e)
            {
                await CoreMethods.DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        /// <summary>
        /// Starts the background sync task only when syncing is enabled in settings.
        /// </summary>
        public void StartSync()
        {
            if (AppSettings.SyncActive)
            {
                // Removing the handler before adding it means calling StartSync twice still leaves
                // exactly one subscription, so one event runs Sync once, not twice.
                BackgroundTask.Event -= BackgroundSync_Event;
                BackgroundTask.Event += BackgroundSync_Event;
                BackgroundTask.Instance.StartTask();
            }
        }

        /// <summary>
        /// Stops the background task only when syncing is enabled, matching the condition in
        /// StartSync.
        /// </summary>
        public void EndSync()
        {
            if (AppSettings.SyncActive)
                BackgroundTask.Instance.EndTask();
        }

        /// <summary>
        /// Runs on each background task event. Sync catches its own errors, so SyncStatus is always
        /// cleared afterwards.
        /// </summary>
        public async void BackgroundSync_Event(object sender, EventArgs e)
        {
            SyncStatus = "Syncing Data...";
            await Sync();
            SyncStatus = "";
        }

        /// <summary>
        /// Opens one SQL Server connection and one SQLite connection and uses them for the three
        /// upload steps in order: headers, results, files. Each step catches and logs its own
        /// errors, so a failure in one does not stop the later ones. Only a failure to open the
        /// server connection or create the SQLite connection skips all three.
        /// </summary>
        private async Task Sync()
        {
            try
            {
                using (SqlConnection scConnection = new SqlConnection(AppSettings.SQLConnectionString))
                {
                    await scConnection.OpenAsync();

                    // Dates are stored as ticks; the download helpers open their SQLite
                    // connections with the same setting.
                    SQLiteAsyncConnection sacConnect = new SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase, storeDateTimeAsTicks: true);

                    //sync forms headers with server tables
                    await SyncResultHeaders(scConnection, sacConnect);
                    //sync forms results with server tables
                    await SyncResults(scConnection, sacConnect);
                    //sync forms result files with server tables
                    await SyncResultFiles(scConnection, sacConnect);

                    scConnection.Close();
                }
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Uploads local result headers. Each local row lands in exactly one group, checked in this
        /// order: Deleted rows become delete IDs, rows not yet uploaded become inserts, and every
        /// remaining row becomes an update. Example: A deleted, B not uploaded, C uploaded gives
        /// delete [A], insert [B], update [C].
        /// </summary>
        private async Task SyncResultHeaders(SqlConnection scConnection, SQLiteAsyncConnection sacConnect)
        {
            try
            {
                DataRow drRow = null;

                //get results headers schema
                DataTable dtResultHeaders = SQLServer.GetTableSchema(scConnection, tableName: typeof(FormGenResultHeader).Name);
                // Clone copies the server table's columns without rows, so the insert and update
                // tables match the server schema that the bulk helpers write to.
                DataTable dtUpdateResultHeaders = dtResultHeaders.Clone();
                DataTable dtInsertResultHeaders = dtResultHeaders.Clone();
                List<Guid> lstDeleteIDs = new List<Guid>();

                List<FormGenResultHeader> lstResultHeaders = await sacConnect.Table<FormGenResultHeader>().ToListAsync();
                int intTotalRecords = lstResultHeaders.Count;
                // With no local headers nothing is sent and nothing is flagged.
                if (intTotalRecords > 0)
                {
                    for (int intIndex = 0; intIndex < intTotalRecords; intIndex++)
                    {
                        // Deleted is checked first, so a header that is both deleted and never
                        // uploaded is sent only as a delete, never inserted.
                        if (lstResultHeaders[intIndex].Deleted)
                        {
                            lstDeleteIDs.Add(lstResultHeaders[intIndex].ResultHeaderID);
                        }
                        else if (!lstResultHeaders[intIndex].Uploaded)
                        {
                            drRow = dtInsertResultHeaders.NewRow();
                            drRow["FormID"] = lstResultHeaders[intIndex].FormID;
                            drRow["OperatorCode"] = lstResultHeaders[intIndex].OperatorCode;
                            drRow["CreatedDate"] = lstResultHeaders[intIndex].CreatedDate;
                            drRow["ResultHeaderID"] = lstResultHeaders[intIndex].ResultHeaderID;

                            dtInsertResultHeaders.Rows.Add(drRow);
                        }
                        else if (lstResultHeaders[intIndex].Uploaded)
                        {
                            drRow = dtUpdateResultHeaders.NewRow();
                            drRow["FormID"] = lstResultHeaders[intIndex].FormID;
                            drRow["OperatorCode"] = lstResultHeaders[intIndex].OperatorCode;
                            drRow["CreatedDate"] = lstResultHeaders[intIndex].CreatedDate;
                            drRow["ResultHeaderID"] = lstResultHeaders[intIndex].ResultHeaderID;

                            dtUpdateResultHeaders.Rows.Add(drRow);
                        }
                    }

                    // Server writes run in order insert, update, delete, each only when its group
                    // is non-empty.
                    if (dtInsertResultHeaders.Rows.Count > 0)
                        SQLServer.BulkInsert(scConnection, typeof(FormGenResultHeader).Name, nameof(FormGenResultHeader.ResultHeaderID), dtInsertResultHeaders, isIdentity: true);

                    if (dtUpdateResultHeaders.Rows.Count > 0)
                        SQLServer.BulkUpdate(scConnection, typeof(FormGenResultHeader).Name, nameof(FormGenResultHeader.ResultHeaderID), dtUpdateResultHeaders, isIdentity: false);

                    if(lstDeleteIDs.Count > 0)
                        SQLServer.BulkDelete(scConnection, typeof(FormGenResultHeader).Name, nameof(FormGenResultHeader.ResultHeaderID), lstDeleteIDs);

                    // Every local header read above is flagged Uploaded = 1 in one SQLite
                    // transaction, deleted ones included. If any bulk call throws before this
                    // line, the catch skips it and nothing is flagged, so the same rows are
                    // considered again on the next sync.
                    await sacConnect.RunInTransactionAsync(sctConnect => lstResultHeaders.ForEach(fgrhHeader => sctConnect.Execute("UPDATE " + typeof(FormGenResultHeader).Name + " SET Uploaded = 1 WHERE ResultHeaderID = ?", fgrhHeader.ResultHeaderID)));
                }
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Same three-way split as SyncResultHeaders, applied to individual results keyed by
        /// ResultID: deleted rows become deletes, rows not yet uploaded become inserts, and all
        /// other rows become updates.
        /// </summary>
        private async Task SyncResults(SqlConnection scConnection, SQLiteAsyncConnection sacConnect)
        {
            try
            {
                DataRow drRow = null;

                //get results schema
                DataTable dtResults = SQLServer.GetTableSchema(scConnection, tableName: typeof(FormGenResult).Name);
                DataTable dtInsertResults = dtResults.Clone();
                DataTable dtUpdateResults = dtResults.Clone();
                List<Guid> lstDeleteIDs = new List<Guid>();

                List<FormGenResult> lstResults = await sacConnect.Table<FormGenResult>().ToListAsync();
                int intTotalRecords = lstResults.Count;
                if (intTotalRecords > 0)
                {
                    for (int intIndex = 0; intIndex < intTotalRecords; intIndex++)
                    {
                        // Deleted takes precedence over the upload flag here too, so a deleted
                        // result is never inserted.
                        if (lstResults[intIndex].Deleted)
                        {
                            lstDeleteIDs.Add(lstResults[intIndex].ResultID);
                        }
                        else if (!lstResults[intIndex].Uploaded)
                        {
                            drRow = dtInsertResults.NewRow();
                            drRow["FieldID"] = lstResults[intIndex].FieldID;
                            drRow["FormID"] = lstResults[intIndex].FormID;
                            drRow["Result"] = lstResults[intIndex].Result;
                            drRow["ResultID"] = lstResults[intIndex].ResultID;
                            drRow["ResultsHeaderID"] = lstResults[intIndex].ResultsHeaderID;

                            dtInsertResults.Rows.Add(drRow);
                        }
                        else if (lstResults[intIndex].Uploaded)
                        {
                            drRow = dtUpdateResults.NewRow();
                            drRow["FieldID"] = lstResults[intIndex].FieldID;
                            drRow["FormID"] = lstResults[intIndex].FormID;
                            drRow["Result"] = lstResults[intIndex].Result;
                            drRow["ResultID"] = lstResults[intIndex].ResultID;
                            drRow["ResultsHeaderID"] = lstResults[intIndex].ResultsHeaderID;

                            dtUpdateResults.Rows.Add(drRow);
                        }
                    }

                    // Insert, then update, then delete, with each bulk call skipped when it has no
                    // rows.
                    if (dtInsertResults.Rows.Count > 0)
                        SQLServer.BulkInsert(scConnection, typeof(FormGenResult).Name, nameof(FormGenResult.ResultID), dtInsertResults, isIdentity: true);

                    if (dtUpdateResults.Rows.Count > 0)
                        SQLServer.BulkUpdate(scConnection, typeof(FormGenResult).Name, nameof(FormGenResult.ResultID), dtUpdateResults, isIdentity: false);

                    if (lstDeleteIDs.Count > 0)
                        SQLServer.BulkDelete(scConnection, typeof(FormGenResult).Name, nameof(FormGenResult.ResultID), lstDeleteIDs);

                    // Flags every result read above as uploaded in one transaction; if an earlier
                    // bulk call throws, this line is skipped and no row is flagged.
                    await sacConnect.RunInTransactionAsync(sctConnect => lstResults.ForEach(fgrResult => sctConnect.Execute("UPDATE " + typeof(FormGenResult).Name + " SET Uploaded = 1 WHERE ResultID = ?", fgrResult.ResultID)));
                }
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Uploads result files with their contents read from disk. Only deletes and inserts are
        /// sent; rows already uploaded are neither re-sent nor updated. Example: D deleted, E new
        /// and readable, F new but unreadable, G already uploaded gives delete [D] and insert [E];
        /// only D and E are flagged, and F is tried again next sync.
        /// </summary>
        private async Task SyncResultFiles(SqlConnection scConnection, SQLiteAsyncConnection sacConnect)
        {
            try
            {
                DataRow drRow = null;

                //get results files schema
                DataTable dtResultFiles = SQLServer.GetTableSchema(scConnection, tableName: typeof(FormGenResultFiles).Name);
                DataTable dtInsertResultFiles = dtResultFiles.Clone();
                DataTable dtUpdateResultFiles = dtResultFiles.Clone();
                List<Guid> lstDeleteIDs = new List<Guid>();

                List<FormGenResultFiles> lstResultFiles = await sacConnect.Table<FormGenResultFiles>().ToListAsync();
                int intTotalRecords = lstResultFiles.Count;
                if (intTotalRecords > 0)
                {
                    for (int intIndex = 0; intIndex < intTotalRecords; intIndex++)
                    {
                        // Reset to null for each record so a failed read can never reuse the bytes
                        // of the previous file.
                        byte[] bytFileData = null;
                        try
                        {
                            // The file is read even for deleted records; a missing or unreadable
                            // path is logged and leaves bytFileData null rather than ending the
                            // loop.
                            bytFileData = File.ReadAllBytes(lstResultFiles[intIndex].ResultFilePath);
                        }
                        catch (Exception e)
                        {
                            DebugLog.ManageExceptions(e);
                        }

                        if (lstResultFiles[intIndex].Deleted)
                        {
                            lstDeleteIDs.Add(lstResultFiles[intIndex].ResultFileID);
                        }
                        else if (!lstResultFiles[intIndex].Uploaded && bytFileData != null)
                        {
                            drRow = dtInsertResultFiles.NewRow();
                            drRow["FormID"] = lstResultFiles[intIndex].FormID;
                            drRow["ResultFileData"] = bytFileData;
                            drRow["ResultFileID"] = lstResultFiles[intIndex].ResultFileID;
                            drRow["ResultFileName"] = lstResultFiles[intIndex].ResultFileName;
                            drRow["ResultID"] = lstResultFiles[intIndex].ResultID;
                            drRow["ResultsHeaderID"] = lstResultFiles[intIndex].ResultsHeaderID;

                            dtInsertResultFiles.Rows.Add(drRow);
                        }
                    }

                    if (dtInsertResultFiles.Rows.Count > 0)
                        SQLServer.BulkInsert(scConnection, typeof(FormGenResultFiles).Name, nameof(FormGenResultFiles.ResultFileID), dtInsertResultFiles, isIdentity: true);

                    if (lstDeleteIDs.Count > 0)
                        SQLServer.BulkDelete(scConnection, typeof(FormGenResultFiles).Name, nameof(FormGenResultFiles.ResultFileID), lstDeleteIDs);

                    //files that could not be read stay to be uploaded
                    List<Guid> lstUploadedIDs = lstDeleteIDs.Concat(dtInsertResultFiles.Rows.Cast<DataRow>().Select(drFile => (Guid)drFile["ResultFileID"])).ToList();
                    await sacConnect.RunInTransactionAsync(sctConnect => lstUploadedIDs.ForEach(gID => sctConnect.Execute("UPDATE " + typeof(FormGenResultFiles).Name + " SET Uploaded = 1 WHERE ResultFileID = ?", gID)));
                }
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Rebuilds the local form definitions from the server. It creates the form table, replaces
        /// forms, makes sure the result tables exist, then creates the field table and replaces
        /// fields. All errors are logged and swallowed.
        /// </summary>
        private async Task SyncFormFields()
        {
            try
            {
                //Create SQL connection
                SQLiteAsyncConnection sacConnect = new SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase, storeDateTimeAsTicks: true);

                using (SqlConnection scConnection = new SqlConnection(AppSettings.SQLConnectionString))
                {
                    await scConnection.OpenAsync();

                    //===========================================DOWNLOADING FORMS===========================================
                    sacConnect.CreateTableAsync<FormGenForm>().Wait();
                    await DownloadForms(sacConnect, scConnection);

                    // The result tables are only created here, not filled; they hold data captured
                    // on the device that Sync uploads.
                    sacConnect.CreateTableAsync<FormGenResultHeader>().Wait();
                    sacConnect.CreateTableAsync<FormGenResult>().Wait();
                    sacConnect.CreateTableAsync<FormGenResultFiles>().Wait();

                    //get the fields and their details from SQL and store them in the SQLite database
                    sacConnect.CreateTableAsync<FormGenField>().Wait();
                    await DownloadFields(sacConnect, scConnection);

                    scConnection.Close();
                }
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Gets data from SQL and stores it in SQLlite
        /// </summary>
        /// <param name="sacConnect">SQLite connection</param>
        /// <param name="scConnection">SQL Server connection</param>
        private async Task DownloadForms(SQLiteAsyncConnection sacConnect, SqlConnection scConnection)
        {
            // Forms are collected in memory and inserted together after the loop.
            List<FormGenForm> lstForms = new List<FormGenForm>();
            try
            {
                // Only forms enabled on the server are fetched, so a form disabled there
                // disappears from the device after this download.
                DataTable dtTable = SQLServer.GetDataTable(scConnection, typeof(FormGenForm), "WHERE [Enabled] = 1");
                int intTotalRecords = dtTable.Rows.Count;

                //clear all the previous entries   
                await sacConnect.DeleteAllAsync<FormGenForm>();
                for (int i = 0; i < intTotalRecords; i++)
                {
                    DataRow dr = dtTable.Rows[i];
                    // Values go through ToString before conversion. A DBNull column becomes an
                    // empty string and makes Guid, Convert.ToInt32, ToInt16 and ToBoolean throw,
                    // so these columns must be non-null on the server. A boolean value turns into
                    // "True" or "False", which Convert.ToBoolean parses back.
                    FormGenForm fgForm = new FormGenForm()
                    {
                        FormID = new Guid(dr[nameof(FormGenForm.FormID)].ToString()),
                        FormName = dr[nameof(FormGenForm.FormName)].ToString(),
                        Title = dr[nameof(FormGenForm.Title)].ToString(),
                        TabTitle = dr[nameof(FormGenForm.TabTitle)].ToString(),
                        TabIcon = dr[nameof(FormGenForm.TabIcon)].ToString(),
                        TabIconUnicode = Convert.ToInt32(dr[nameof(FormGenForm.TabIconUnicode)].ToString()),
                        FormOrder = Convert.ToInt16(dr[nameof(FormGenForm.FormOrder)].ToString()),
                        Enabled = Convert.ToBoolean(dr[nameof(FormGenForm.Enabled)].ToString())
                    };
                    lstForms.Add(fgForm);
                }
                // The second argument makes sqlite-net insert the whole list in one transaction.
                await sacConnect.InsertAllAsync(lstForms, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Replaces every local field definition with the full server field table, with no filter.
        /// Like DownloadForms it clears the local table first, so a conversion failure on any row
        /// leaves the table empty.
        /// </summary>
        private async Task DownloadFields(SQLiteAsyncConnection sacConnect, SqlConnection scConnection)
        {
            List<FormGenField> lstFields = new List<FormGenField>();
            try
            {
                DataTable dtTable = SQLServer.GetDataTable(scConnection, typeof(FormGenField), "");
                int intTotalRecords = dtTable.Rows.Count;

                //clear all the previous entries
                await sacConnect.DeleteAllAsync<FormGenField>();

                for (int i = 0; i < intTotalRecords; i++)
                {
                    DataRow dr = dtTable.Rows[i];
                    // Every column in this initializer must be non-null on the server: a DBNull
                    // turns into an empty string, which the Guid, Int16, Double and Boolean
                    // conversions reject.
                    FormGenField fgField = new FormGenField()
                    {
                        FieldID = new Guid(dr[nameof(FormGenField.FieldID)].ToString()),
                        FormID = new Guid(dr[nameof(FormGenField.FormID)].ToString()),
                        FieldName = dr[nameof(FormGenField.FieldName)].ToString(),
                        FieldType = dr[nameof(FormGenField.FieldType)].ToString(),
                        Label = dr[nameof(FormGenField.Label)].ToString(),
                        RadioButtonLabels = dr[nameof(FormGenField.RadioButtonLabels)].ToString(),
                        ComponentType = Convert.ToInt16(dr[nameof(FormGenField.ComponentType)].ToString()),
                        VariableLength = Convert.ToInt16(dr[nameof(FormGenField.VariableLength)].ToString()),
                        Order = Convert.ToInt16(dr[nameof(FormGenField.Order)].ToString()),
                        Required = Convert.ToBoolean(dr[nameof(FormGenField.Required)].ToString()),
                        IsVariableLength = Convert.ToBoolean(dr[nameof(FormGenField.IsVariableLength)].ToString()),
                        DateFormat = dr[nameof(FormGenField.DateFormat)].ToString(),
                        DateTimeFormat = dr[nameof(FormGenField.DateTimeFormat)].ToString(),
                        TimeFormat = dr[nameof(FormGenField.TimeFormat)].ToString(),
                        Enabled = Convert.ToBoolean(dr[nameof(FormGenField.Enabled)].ToString()),

                        FontAttribute = Convert.ToInt16(dr[nameof(FormGenField.FontAttribute)].ToString()),
                        LabelFontSize = Convert.ToInt16(dr[nameof(FormGenField.LabelFontSize)].ToString()),
                        ComponentFontSize = Convert.ToInt16(dr[nameof(FormGenField.ComponentFontSize)].ToString()),
                        LabelMarginLeft = Convert.ToDouble(dr[nameof(FormGenField.LabelMarginLeft)].ToString()),
                        LabelMarginRight = Convert.ToDouble(dr[nameof(FormGenField.LabelMarginRight)].ToString()),
                        LabelMarginTop = Convert.ToDouble(dr[nameof(FormGenField.LabelMarginTop)].ToString()),
                        ComponentMarginLeft = Convert.ToDouble(dr[nameof(FormGenField.ComponentMarginLeft)].ToString()),
                        ComponentMarginRight = Convert.ToDouble(dr[nameof(FormGenField.ComponentMarginRight)].ToString()),
                        ComponentMarginTop = Convert.ToDouble(dr[nameof(FormGenField.ComponentMarginTop)].ToString()),
                        ComponentMarginBottom = Convert.ToDouble(dr[nameof(FormGenField.ComponentMarginBottom)].ToString()),

                        PlaceHolder = dr[nameof(FormGenField.PlaceHolder)].ToString(),
                        ListSelectMode = Convert.ToInt16(dr[nameof(FormGenField.ListSelectMode)].ToString()),
                        SignatureHeight = Convert.ToInt16(dr[nameof(FormGenField.SignatureHeight)].ToString()),
                        FilePickerHeight = Convert.ToInt16(dr[nameof(FormGenField.FilePickerHeight)].ToString()),
                        PDFViewerHeight = Convert.ToInt16(dr[nameof(FormGenField.PDFViewerHeight)].ToString()),
                        Header = dr[nameof(FormGenField.Header)].ToString(),
                        HeaderFont = Convert.ToInt16(dr[nameof(FormGenField.HeaderFont)].ToString()),
                        HeaderFontSize = Convert.ToInt16(dr[nameof(FormGenField.HeaderFontSize)].ToString()),
                        ItemFont = Convert.ToInt16(dr[nameof(FormGenField.ItemFont)].ToString()),
                        ItemFontSize = Convert.ToInt16(dr[nameof(FormGenField.ItemFontSize)].ToString()),
                        ListType = Convert.ToInt16(dr[nameof(FormGenField.ListType)].ToString()),
                        Visible = Convert.ToBoolean(dr[nameof(FormGenField.Visible)].ToString())

                    };

                    //AutoCompleteList - LookupList
                    if (dr[nameof(FormGenField.AutoCompleteListTableName)] != DBNull.Value)
                        fgField.AutoCompleteListTableName = dr[nameof(FormGenField.AutoCompleteListTableName)].ToString();
                    // From here on, columns that may be null on the server are copied only when
                    // present; otherwise the property keeps whatever default FormGenField gives
                    // it.
                    if (dr[nameof(FormGenField.AutoCompleteListTableField)] != DBNull.Value)
                        fgField.AutoCompleteListTableField = dr[nameof(FormGenField.AutoCompleteListTableField)].ToString();
                    if (dr[nameof(FormGenField.AutoCompleteListTableDisplayField)] != DBNull.Value)
                        fgField.AutoCompleteListTableDisplayField = dr[nameof(FormGenField.AutoCompleteListTableDisplayField)].ToString();
                    //Data Combine Result
                    if (dr[nameof(FormGenField.IsDataCombine)] != DBNull.Value)
                        fgField.IsDataCombine = Convert.ToBoolean(dr[nameof(FormGenField.IsDataCombine)].ToString());
                    if (dr[nameof(FormGenField.DataCombine)] != DBNull.Value)
                        fgField.DataCombine = dr[nameof(FormGenField.DataCombine)].ToString();
                    if (dr[nameof(FormGenField.DataCombineResult)] != DBNull.Value)
                        fgField.DataCombineResult = dr[nameof(FormGenField.DataCombineResult)].ToString();
                    if (dr[nameof(FormGenField.DataCombineType)] != DBNull.Value)
                        fgField.DataCombineType = Convert.ToInt16(dr[nameof(FormGenField.DataCombineType)].ToString());
                    //setDefault
                    if (dr[nameof(FormGenField.IsDefault)] != DBNull.Value)
                        fgField.IsDefault = Convert.ToBoolean(dr[nameof(FormGenField.IsDefault)].ToString());
                    //Grouping
                    if (dr[nameof(FormGenField.DataGrouping)] != DBNull.Value)
                        fgField.DataGrouping = Convert.ToBoolean(dr[nameof(FormGenField.DataGrouping)].ToString());
                    if (dr[nameof(FormGenField.DataGroupingFormat)] != DBNull.Value)
                        fgField.DataGroupingFormat = dr[nameof(FormGenField.DataGroupingFormat)].ToString();
                    if (dr[nameof(FormGenField.DataGroupingASC)] != DBNull.Value)
                        fgField.DataGroupingASC = Convert.ToBoolean(dr[nameof(FormGenField.DataGroupingASC)].ToString());
                    //Stepping
                    if (dr[nameof(FormGenField.StepValue)] != DBNull.Value)
                        fgField.StepValue = Convert.ToDouble(dr[nameof(FormGenField.StepValue)].ToString());

                    lstFields.Add(fgField);
                }
                // Inserted in one transaction after all rows converted, so either every field is
                // stored or none is.
                await sacConnect.InsertAllAsync(lstFields, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Refreshes the lookup tables from the server in a fixed order: batches, products,
        /// operators, pallet locations, days and suppliers. Each table is created if missing before
        /// it is filled. GeneratedForms is then initialised on the SQLite file and reloads its
        /// lookup lists and forms.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                //Create SQL connection
                SQLiteAsyncConnection sacConnect = new SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase, storeDateTimeAsTicks: true);

                using (SqlConnection scConnection = new SqlConnection(AppSettings.SQLConnectionString))
                {
                    await scConnection.OpenAsync();

                    // Wait blocks until table creation finishes, so each download writes into a
                    // table that exists.
                    sacConnect.CreateTableAsync<Batch>().Wait();
                    await DownloadBatch(sacConnect, scConnection);

                    sacConnect.CreateTableAsync<Product>().Wait();
                    await DownloadProduct(sacConnect, scConnection);

                    sacConnect.CreateTableAsync<Operator>().Wait();
                    await DownloadOperator(sacConnect, scConnection);

                    sacConnect.CreateTableAsync<PalletLocation>().Wait();
                    await DownloadPalletLocation(sacConnect, scConnection);

                    sacConnect.CreateTableAsync<Days>().Wait();
                    await DownloadDays(sacConnect, scConnection);

                    sacConnect.CreateTableAsync<Supplier>().Wait();
                    await DownloadSuppliers(sacConnect, scConnection);

                    scConnection.Close();
                }
                // Runs after the server connection is disposed and only when no exception escaped
                // the block above, so a failed connection open also skips the form refresh.
                GeneratedForms.InitialiseSQLite(MyDeclaration.SQLiteDatabase);
                await GeneratedForms.GetLookUpLists();
                await GeneratedForms.Refresh();
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }
        #region Handling Data

        /// <summary>
        /// Downloads batches no older than the window set by AppSettings.BatchMonths. With
        /// BatchMonths set to -3, the filter keeps batches dated on or after three months before
        /// the server's current date.
        /// </summary>
        private async Task DownloadBatch(SQLiteAsyncConnection sacConnect, SqlConnection scConnection)
        {
            List<Batch> lstBatches = new List<Batch>();
            try
            {
                // BatchMonths is placed straight into the WHERE text, so its value decides the
                // date offset sent to the server.
                DataTable dtTable = SQLServer.GetDataTable(scConnection, typeof(Batch), "WHERE fldBatchDate >= DATEADD(MONTH, " + AppSettings.BatchMonths + ", GETDATE())");
                int intTotalRecords = dtTable.Rows.Count;

                //clear all the previous entries
                await sacConnect.DeleteAllAsync<Batch>();
                for (int i = 0; i < intTotalRecords; i++)
                {
                    DataRow dr = dtTable.Rows[i];

                    Batch bBatch = new Batch()
                    {
                        fldBatchID = Convert.ToInt64(dr[nameof(Batch.fldBatchID)].ToString()),
                        fldBatchNo = dr[nameof(Batch.fldBatchNo)].ToString()
                    };
                    lstBatches.Add(bBatch);
                }
                await sacConnect.InsertAllAsync(lstBatches, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Unlike the other downloads it uses an explicit SELECT, fetching only code and
        /// description of active products.
        /// </summary>
        private async Task DownloadProduct(SQLiteAsyncConnection sacConnect, SqlConnection scConnection)
        {
            List<Product> lstProducts = new List<Product>();
            try
            {
                // The two selected columns must match the Product property names, because the rows
                // are read back using nameof.
                DataTable dtTable = SQLServer.GetDataTable(scConnection, "SELECT fldProductCode, fldProductDescription FROM [PRODUCT] WHERE fldProductActive = 1");
                int intTotalRecords = dtTable.Rows.Count;

                //clear all the previous entries
                await sacConnect.DeleteAllAsync<Product>();
                for (int i = 0; i < intTotalRecords; i++)
                {
                    DataRow dr = dtTable.Rows[i];

                    Product pProduct = new Product()
                    {
                        fldProductCode = dr[nameof(Product.fldProductCode)].ToString(),
                        fldProductDescription = dr[nameof(Product.fldProductDescription)].ToString()
                    };

                    lstProducts.Add(pProduct);
                }
                await sacConnect.InsertAllAsync(lstProducts, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Downloads active operators, password column included, replacing the local operator
        /// table.
        /// </summary>
        private async Task DownloadOperator(SQLiteAsyncConnection sacConnect, SqlConnection scConnection)
        {
            List<Operator> lstOperators = new List<Operator>();
            try
            {
                DataTable dtTable = SQLServer.GetDataTable(scConnection, typeof(Operator), "WHERE fldOperatorActive = 1");
                int intTotalRecords = dtTable.Rows.Count;

                //clear all the previous entries
                await sacConnect.DeleteAllAsync<Operator>();
                for (int i = 0; i < intTotalRecords; i++)
                {
                    DataRow dr = dtTable.Rows[i];

                    Operator oOperator = new Operator()
                    {
                        fldOperatorCode = Convert.ToInt16(dr[nameof(Operator.fldOperatorCode)].ToString()),
                        fldOperatorName = dr[nameof(Operator.fldOperatorName)].ToString(),
                        fldOperatorPassword = dr[nameof(Operator.fldOperatorPassword)].ToString()
                    };

                    lstOperators.Add(oOperator);
                }
                await sacConnect.InsertAllAsync(lstOperators, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Downloads active pallet locations, converting IDs to Int64.
        /// </summary>
        private async Task DownloadPalletLocation(SQLiteAsyncConnection sacConnect, SqlConnection scConnection)
        {
            List<PalletLocation> lstPalletLocations = new List<PalletLocation>();
            try
            {
                DataTable dtTable = SQLServer.GetDataTable(scConnection, typeof(PalletLocation), "WHERE fldPalletLocationActive = 1");
                int intTotalRecords = dtTable.Rows.Count;

                //clear all the previous entries
                await sacConnect.DeleteAllAsync<PalletLocation>();
                for (int i = 0; i < intTotalRecords; i++)
                {
                    DataRow dr = dtTable.Rows[i];

                    PalletLocation plLocation = new PalletLocation()
                    {
                        fldPalletLocationID = Convert.ToInt64(dr[nameof(PalletLocation.fldPalletLocationID)].ToString()),
                        fldPalletLocationDescription = dr[nameof(PalletLocation.fldPalletLocationDescription)].ToString()
                    };

                    lstPalletLocations.Add(plLocation);
                }
                await sacConnect.InsertAllAsync(lstPalletLocations, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Downloads active suppliers, copying code and name as strings.
        /// </summary>
        private async Task DownloadSuppliers(SQLiteAsyncConnection sacConnect, SqlConnection scConnection)
        {
            List<Supplier> lstSuppliers = new List<Supplier>();
            try
            {
                DataTable dtTable = SQLServer.GetDataTable(scConnection, typeof(Supplier), "WHERE fldSupplierActive = 1");
                int intTotalRecords = dtTable.Rows.Count;

                //clear all the previous entries
                await sacConnect.DeleteAllAsync<Supplier>();
                for (int i = 0; i < intTotalRecords; i++)
                {
                    DataRow dr = dtTable.Rows[i];

                    Supplier sSupplier = new Supplier()
                    {
                        fldSupplierCode = dr[nameof(Supplier.fldSupplierCode)].ToString(),
                        fldSupplierName = dr[nameof(Supplier.fldSupplierName)].ToString()
                    };

                    lstSuppliers.Add(sSupplier);
                }
                await sacConnect.InsertAllAsync(lstSuppliers, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        /// <summary>
        /// Builds the day list locally without querying the server; scConnection is not used. The
        /// table is filled with 368 entries: "Testing Days", "Initial", then "1" through "366".
        /// </summary>
        private async Task DownloadDays(SQLiteAsyncConnection sacConnect, SqlConnection scConnection)
        {
            List<Days> lstDays = new List<Days>();
            try
            {
                int intTotalRecords = 366;

                //clear all the previous entries
                await sacConnect.DeleteAllAsync<Days>();

                lstDays.Add(new Days { Day = "Testing Days" });
                lstDays.Add(new Days { Day = "Initial" });
                // The loop runs i from 0 to 365 and stores i + 1, so the numbers are 1 to 366, not
                // 0 to 365.
                for (int i = 0; i < intTotalRecords; i++)
                {
                    Days dDays = new Days { Day = (i + 1).ToString() };
                    lstDays.Add(dDays);
                }
                await sacConnect.InsertAllAsync(lstDays, true);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
        }

        #endregion

        /// <summary>
        /// A newly shown page clears the scanner flag so scans are handled again.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            m_blnScannerBusy = false;
        }

        /// <summary>
        /// Setting the flag while the page is hidden makes BarcodeScanned ignore scans until the
        /// page appears again.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            m_blnScannerBusy = true;
        }
    }
}
