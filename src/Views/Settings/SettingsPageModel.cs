/*
 * Backs the settings screen. Most properties read and write AppSettings directly, so bound edits
 * are stored as soon as they are made, and the four SQL fields also rebuild the stored connection
 * string on every change. Sync settings are copied into BackgroundTask.Instance as they change.
 * Sync is suspended while the page is visible and restarted when it disappears. The commands open
 * the error log page or run connection tests, each wrapped between ScreenLoading and
 * ScreenFinished and reporting its outcome in an alert.
 */
namespace SOLMEREX.Views.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Helpers;
    using Syncfusion.XForms.TabView;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class SettingsPageModel : BasePageModel
    {
        public TabHeaderPosition TabViewPosition
        {
            get => AppSettings.TabViewPosition;
            set
            {
                AppSettings.TabViewPosition = value;
                RaisePropertyChanged(nameof(TabViewPosition));
            }
        }

        /// <summary>
        /// Fixed list of the two header positions the picker offers; the chosen value itself lives
        /// in TabViewPosition and AppSettings.
        /// </summary>
        private List<TabHeaderPosition> m_lstTabViewPositions = new List<TabHeaderPosition>() { TabHeaderPosition.Bottom, TabHeaderPosition.Top };
        public List<TabHeaderPosition> TabViewPositions
        {
            get => m_lstTabViewPositions;
            set
            {
                m_lstTabViewPositions = value;
                RaisePropertyChanged(nameof(TabViewPositions));
            }
        }

        private string m_strVersion = string.Empty;
        public string Version
        {
            get => m_strVersion;
            set
            {
                m_strVersion = value;
                RaisePropertyChanged(nameof(Version));
            }
        }

        public string SQLDBServerName
        {
            get => AppSettings.SQLDBServerName;
            set
            {
                AppSettings.SQLDBServerName = value;
                // Rebuilding after the store combines the new server name with the current values
                // of the other three fields.
                SetConnectionString();
                RaisePropertyChanged(nameof(SQLDBServerName));
            }
        }

        public string SQLDBName
        {
            get => AppSettings.SQLDBName;
            set
            {
                AppSettings.SQLDBName = value;
                SetConnectionString();
                RaisePropertyChanged(nameof(SQLDBName));
            }
        }

        public string SQLDBLogin
        {
            get => AppSettings.SQLDBLogin;
            set
            {
                AppSettings.SQLDBLogin = value;
                SetConnectionString();
                RaisePropertyChanged(nameof(SQLDBLogin));
            }
        }

        public string SQLDBPassword
        {
            get => AppSettings.SQLDBPassword;
            set
            {
                AppSettings.SQLDBPassword = value;
                SetConnectionString();
                RaisePropertyChanged(nameof(SQLDBPassword));
            }
        }

        public int BatchMonths
        {
            get => AppSettings.BatchMonths;
            set
            {
                AppSettings.BatchMonths = value;
                RaisePropertyChanged(nameof(BatchMonths));
            }
        }

        public int SyncIntervalMinutes
        {
            get => AppSettings.SyncIntervalMinutes;
            set
            {
                AppSettings.SyncIntervalMinutes = value;
                // Keeps the background task's session length in step with the stored interval,
                // e.g. a value of 15 becomes a 15-minute TimeSpan.
                BackgroundTask.Instance.SessionDuration = TimeSpan.FromMinutes(AppSettings.SyncIntervalMinutes);
                RaisePropertyChanged(nameof(SyncIntervalMinutes));
            }
        }

        public bool SyncActive
        {
            get => AppSettings.SyncActive;
            set
            {
                AppSettings.SyncActive = value;
                // Copies the stored flag onto the shared background task instance so it follows
                // this setting.
                BackgroundTask.Instance.SessionActive = AppSettings.SyncActive;
                RaisePropertyChanged(nameof(SyncActive));
            }
        }

        /// <summary>
        /// Not persisted: filled from the device in Init and used as the ping target by
        /// TestNetwork.
        /// </summary>
        private string m_strIPAddress = string.Empty;
        public string IPAddress
        {
            get => m_strIPAddress;
            set
            {
                m_strIPAddress = value;
                RaisePropertyChanged(nameof(IPAddress));
            }
        }

        public bool EnforceRecordListLimit
        {
            get => AppSettings.EnforceRecordListLimit;
            set
            {
                AppSettings.EnforceRecordListLimit = value;
                RaisePropertyChanged(nameof(EnforceRecordListLimit));
            }
        }

        public int RecordListLimit
        {
            get => AppSettings.RecordListLimit;
            set
            {
                AppSettings.RecordListLimit = value;
                RaisePropertyChanged(nameof(RecordListLimit));
            }
        }

        public Command ErrorLogsCommand { get; }

        public Command TestConnectionCommand { get; }
        /// <summary>
        /// Example: server "srv", database "db", login "u" and password "p" give "Data
        /// Source=srv;Initial Catalog=db; User ID=u; Password=p". Every key is always written, so
        /// an empty field yields an empty value rather than a missing key.
        /// </summary>
        private void SetConnectionString()
        {
            AppSettings.SQLConnectionString = "Data Source=" + SQLDBServerName + ";Initial Catalog=" + SQLDBName + "; User ID=" + SQLDBLogin + "; Password=" + SQLDBPassword;
        }

        /// <summary>
        /// As a Command callback this returns void, so navigation failures are caught and shown
        /// here instead of propagating, and finally clears the loading indicator either way.
        /// </summary>
        private async void ErrorLogs()
        {
            ScreenLoading("Loading...");

            try
            {
                await CoreMethods.PushPageModel<ErrorLogsPageModel>(true);
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        private async void TestConnection()
        {
            ScreenLoading("Loading...");
            // The test below is called without await, so this short delay lets the loading
            // indicator appear before that call runs.
            await Task.Delay(100);

            try
            {
                // Adds a 5-second timeout so an unreachable server fails quickly. The success
                // alert is reached only if this call does not throw.
                SQLServer.TestConnection(AppSettings.SQLConnectionString + "; Connection Timeout = 5", true);
                await CoreMethods.DisplayAlert("Information", "Tested Successfully!", "OK");
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        public Command TestNetworkCommand { get; }

        public Command TestSQLCommand { get; }

        /// <summary>
        /// Read by the CanExecute predicates of the two test commands; each flag is cleared while
        /// its test runs, so the button cannot start a second run.
        /// </summary>
        private bool m_blnTestSQLCommandCanExecute = true;
        private bool m_blnTestNetworkCommandCanExecute = true;

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Pairs with StartSync in ViewIsDisappearing; both must stay in place or sync stays
            // stopped or runs during editing.
            EndSync();
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            StartSync();
        }
        public SettingsPageModel()
        {
            Version = VersionTracking.CurrentVersion;

            ErrorLogsCommand = new Command(ErrorLogs);
            TestConnectionCommand = new Command(TestConnection);
            // Only the two test commands get CanExecute predicates; ErrorLogsCommand and
            // TestConnectionCommand stay enabled while running.
            TestNetworkCommand = new Command(TestNetwork, () => m_blnTestNetworkCommandCanExecute);
            TestSQLCommand = new Command(TestSQL, () => m_blnTestSQLCommandCanExecute);
        }

        public override void Init(object initData)
        {
            ScreenLoading("Loading...");
            base.Init(initData);

            try
            {
                // If this throws, the exception is logged without an alert and IPAddress keeps its
                // empty initial value.
                IPAddress = Network.GetLocalIPAddress();
            }
            catch (Exception ex)
            {
                Form_Creator.DynamicFormGen.DebugLog.ManageExceptions(ex);
            }
            finally
            {
                ScreenFinished();
            }
        }

        private async void TestSQL()
        {
            // Clear the flag first, then call ChangeCanExecute, so bound controls re-query the
            // predicate and disable.
            m_blnTestSQLCommandCanExecute = false;
            TestSQLCommand.ChangeCanExecute();
            ScreenLoading("Loading...");
            try
            {
                // Exceptions from the test are logged via DebugLog rather than shown, so the user
                // gets an alert only when a result comes back.
                Network.NetworkResult nrResult = Network.TestSQLConnection(AppSettings.SQLConnectionString);
                await CoreMethods.DisplayAlert("Test", "Time: " + nrResult.PingMilliseconds.ToString() + " ms" + "\nError: " + nrResult.ErrorMessage, "Ok");

            }
            catch (Exception ex)
            {
                Form_Creator.DynamicFormGen.DebugLog.ManageExceptions(ex);
            }
            finally
            {
                // Re-enabling in finally ensures an exception cannot leave the button disabled.
                ScreenFinished();
                m_blnTestSQLCommandCanExecute = true;
                TestSQLCommand.ChangeCanExecute();
            }
        }
        private async void TestNetwork()
        {
            m_blnTestNetworkCommandCanExecute = false;
            TestNetworkCommand.ChangeCanExecute();
            ScreenLoading("Loading...");
            try
            {
                // Pings the device's own local address read in Init, not the SQL server.
                Network.NetworkResult nrResult = Network.TestPingHost(IPAddress);
                await CoreMethods.DisplayAlert("Test", "Time: " + nrResult.PingMilliseconds.ToString() + " ms" + "\nError: " + nrResult.ErrorMessage, "Ok");
            }
            catch (Exception ex)
            {
                Form_Creator.DynamicFormGen.DebugLog.ManageExceptions(ex);
            }
            finally
            {
                ScreenFinished();
                m_blnTestNetworkCommandCanExecute = true;
                TestNetworkCommand.ChangeCanExecute();
            }
        }
    }
}
