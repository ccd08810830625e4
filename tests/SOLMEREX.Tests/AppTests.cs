/*
 * Drives the app end to end through a TestPlatform: each test sets up the remembered operator and,
 * where needed, rows in the SQLite file at MyDeclaration.SQLiteDatabase, then starts the app and
 * acts through page models, named controls and toolbar items as a user would. Results are checked
 * with WaitForAlert and WaitUntil rather than asserted right after a command runs, because the
 * effect of a command can land after Execute returns. AppSettings.Operator, the database file, the
 * in-memory clipboard, static counters and environment variables outlive each TestPlatform, so
 * most tests clear the operator first and put back what they change at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Existco.Licensing;
using Existco.Xamarin.HardwareBarcode;
using SOLMEREX.Form_Creator;
using SOLMEREX.Views.Settings;
using Syncfusion.SfDataGrid.XForms;
using SOLMEREX.Helpers;
using SOLMEREX.Models;
using SOLMEREX.Views.Licensing;
using SOLMEREX.Views.Menus;
using SQLite;
using Xamarin.Forms;
using Xunit;
using static SOLMEREX.Form_Creator.DynamicFormGen;

namespace SOLMEREX.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Replaces every row of the Operator table with the given operators; CreateTable first
        /// makes the delete work on a fresh database, and a call with none leaves the table present
        /// but empty, which the login test uses to reach the no-data branch.
        /// </summary>
        private static void SetOperators(params Operator[] arrOperators)
        {
            SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
            scConnect.CreateTable<Operator>();
            scConnect.DeleteAll<Operator>();
            scConnect.InsertAll(arrOperators);
            scConnect.Close();
        }

        [Fact]
        public void StartShowsLoginUnlessAnOperatorIsRemembered()
        {
            AppSettings.Operator = null;
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                Assert.Equal("LoginContainer", tpPlatform.MainContainer);
                Assert.IsType<LoginPage>(tpPlatform.CurrentPage);
                Assert.Equal(LicenseStatus.Unhandled, LicensingData.Licensing.LicenseState);
                Assert.Equal("Error invalid License state!", tpPlatform.PageModel<LoginPageModel>().LicenseState);
                Assert.False(AppSettings.LicenseActive);
            }

            AppSettings.Operator = new Operator { fldOperatorCode = 7, fldOperatorName = "Ann" };
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                Assert.Equal("MainContainer", tpPlatform.MainContainer);
                Assert.IsType<MainPage>(tpPlatform.CurrentPage);
            }
            // Cleared so that tests run after this one start logged out.
            AppSettings.Operator = null;
        }

        [Fact]
        public void LoginRefusesBadInputAndLetsTheRightOperatorIn()
        {
            AppSettings.Operator = null;
            // An empty Operator table gives the no-data alert before any field is looked at.
            SetOperators();
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                LoginPageModel lpmLogin = tpPlatform.PageModel<LoginPageModel>();
                Entry eCode = (Entry)tpPlatform.CurrentPage.FindByName("txtCode");
                Entry ePassword = (Entry)tpPlatform.CurrentPage.FindByName("txtPassword");

                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("No Data Available, Please Download Data!");
                TestPlatform.WaitUntil(() => lpmLogin.OperatorCode == "" && lpmLogin.OperatorPassword == "");

                SetOperators(new Operator { fldOperatorCode = 12, fldOperatorName = "Bob", fldOperatorPassword = "pw" });
                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("Please enter Operator Code!");
                TestPlatform.WaitUntil(() => lpmLogin.OperatorCode == "" && lpmLogin.OperatorPassword == "");

                // Typing into the Entry must reach the page model, so this also checks the binding
                // from control to model.
                eCode.Text = "ab";
                Assert.Equal("ab", lpmLogin.OperatorCode);
                // A code made of letters fails as an invalid code before the password is asked
                // for.
                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("Invalid Operator Code!");
                TestPlatform.WaitUntil(() => lpmLogin.OperatorCode == "" && lpmLogin.OperatorPassword == "");

                eCode.Text = "12";
                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("Please enter Password!");
                TestPlatform.WaitUntil(() => lpmLogin.OperatorCode == "" && lpmLogin.OperatorPassword == "");

                eCode.Text = "12";
                ePassword.Text = "nope";
                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("Invalid Operator Code or Password!");
                TestPlatform.WaitUntil(() => lpmLogin.OperatorCode == "" && lpmLogin.OperatorPassword == "");
                // The model clearing its code also empties the Entry, so the binding works from
                // model back to control.
                Assert.Equal("", eCode.Text);

                eCode.Text = "12";
                ePassword.Text = "pw";
                lpmLogin.LoginCommand.Execute(null);
                TestPlatform.WaitUntil(() => tpPlatform.MainContainer == "MainContainer");
                Assert.Equal("Bob", AppSettings.Operator.fldOperatorName);

                MainPageModel mpmMain = tpPlatform.PageModel<MainPageModel>();
                // Logging out goes through a confirmation whose text is recorded in Messages;
                // afterwards the login container is shown and the remembered operator is gone.
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Log Out").Activate();
                TestPlatform.WaitUntil(() => tpPlatform.MainContainer == "LoginContainer");
                Assert.Contains("Are you sure you want to log out?", tpPlatform.Messages);
                Assert.Null(AppSettings.Operator);
            }
        }

        [Fact]
        public void CheckLicenseRefusesEveryKey()
        {
            AppSettings.Operator = null;
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                // Taken before leaving the login page; Single throws unless ControlContainer holds
                // exactly one Button, so adding a second button to that layout breaks this test.
                Button btnLogin = tpPlatform.CurrentPage.FindByName<StackLayout>("ControlContainer").Children.OfType<Button>().Single();
                tpPlatform.PageModel<LoginPageModel>().LicenseCommand.Execute(null);
                LicensePageModel lpmLicense = tpPlatform.PageModel<LicensePageModel>();

                lpmLicense.TestSaveCommand.Execute(null);
                tpPlatform.WaitForAlert("License Key is empty!");

                lpmLicense.LicenseKey = "AAAA-BBBB-CCCC";
                lpmLicense.TestSaveCommand.Execute(null);
                tpPlatform.WaitForAlert("Invalid license key");
                Assert.Equal(LicenseStatus.Unhandled, LicensingData.Licensing.LicenseState);
                Assert.Equal("Error invalid License state!", lpmLicense.LicenseState);
                // The login page's button stays disabled while no license is active.
                Assert.False(btnLogin.IsEnabled);
            }
        }

        [Fact]
        public void CheckForUpdatesComparesTheServersVersionAndExitClosesTheApp()
        {
            AppSettings.Operator = null;
            string strServer = Path.GetTempFileName();
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Check for Updates").Activate();
                tpPlatform.WaitForAlert("Checking for updates is not supported on this platform.");
                Environment.SetEnvironmentVariable("EXISTCO_UPDATE_SERVER", strServer);
                File.WriteAllText(strServer, Xamarin.Essentials.AppInfo.VersionString);
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Check for Updates").Activate();
                tpPlatform.WaitForAlert("You are already using the latest version.");

                // CloseAppCalls is static and counts across every TestPlatform, so the test
                // compares against the count read just before Exit rather than against zero.
                int intClosed = TestPlatform.CloseAppCalls;
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Exit").Activate();
                tpPlatform.WaitForAlert("Are you sure you wish to exit the app.");
                TestPlatform.WaitUntil(() => TestPlatform.CloseAppCalls == intClosed + 1);

                // The update offer and the UpdateUIPage that follows rely on 1.0.100 ranking above
                // the three-part version of the app's assembly.
                File.WriteAllText(strServer, "1.0.100");
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Check for Updates").Activate();
                tpPlatform.WaitForAlert("There is an update available! Do you wish to install?");
                TestPlatform.WaitUntil(() => tpPlatform.CurrentPage is Existco.AndroidUpdate.UpdateUIPage, "the update page");
            }
            // The variable is process-wide, so it is unset again for later tests.
            Environment.SetEnvironmentVariable("EXISTCO_UPDATE_SERVER", null);
            File.Delete(strServer);
        }

        [Fact]
        public void ErrorLogsListReadAndClear()
        {
            AppSettings.Operator = null;
            // Only the constructor's effect on the database is wanted; the object itself is not
            // kept.
            new DynamicFormGen(new FormGenForm { FormName = "Logs" }, MyDeclaration.SQLiteDatabase, 1);
            DebugLog.Log("Scanner jammed");
            // Polled until the entry can be read back, so the page below does not open before the
            // log entry is stored.
            TestPlatform.WaitUntil(() => DebugLog.GetDebugLogs().Result.Any(l => l.Description == "Scanner jammed"));
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Settings").Activate();
                tpPlatform.PageModel<SettingsPageModel>().ErrorLogsCommand.Execute(null);
                ErrorLogsPageModel elpmLogs = tpPlatform.PageModel<ErrorLogsPageModel>();
                TestPlatform.WaitUntil(() => elpmLogs.ErrorLogs.Count > 0);
                // The label text follows the number of rows in the page model's list.
                Assert.Equal("Log Count: " + elpmLogs.ErrorLogs.Count, tpPlatform.CurrentPage.FindByName<Label>("lblLogCount").Text);

                DebugLog dlLog = elpmLogs.ErrorLogs.First(l => l.Description == "Scanner jammed");
                // Stands in for the user tapping the row; the alert must show the entry's own
                // Message() text and the clipboard must then hold its description.
                tpPlatform.CurrentPage.FindByName<SfDataGrid>("dgErrorLogs").SendGridTapped(dlLog);
                tpPlatform.WaitForAlert(dlLog.Message());
                // The clipboard is null until something is copied, hence the empty-string
                // fallback.
                TestPlatform.WaitUntil(() => (Xamarin.Essentials.Clipboard.GetTextAsync().Result ?? "").Contains("Description: Scanner jammed"));

                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Clear").Activate();
                tpPlatform.WaitForAlert("Cleared");
                // Clearing empties both the list and the count label, which resets to 0.
                Assert.Empty(elpmLogs.ErrorLogs);
                Assert.Equal("Log Count: 0", tpPlatform.CurrentPage.FindByName<Label>("lblLogCount").Text);
            }
        }

        [Fact]
        public void ClearAllDataRemovesResultsAndTheirFiles()
        {
            string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            File.WriteAllText(strFile, "lab test");
            SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
            scConnect.CreateTable<FormGenForm>();
            scConnect.CreateTable<FormGenField>();
            scConnect.CreateTable<FormGenResultHeader>();
            scConnect.CreateTable<FormGenResult>();
            scConnect.CreateTable<FormGenResultFiles>();
            scConnect.Insert(new FormGenResultHeader());
            scConnect.Insert(new FormGenResult { Result = "1" });
            scConnect.Insert(new FormGenResultFiles { ResultFilePath = strFile });
            AppSettings.Operator = new Operator { fldOperatorCode = 7, fldOperatorName = "Ann" };
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                tpPlatform.PageModel<MainPageModel>();
                // Clearing is only tried once the forms have loaded into the drawer.
                TestPlatform.WaitUntil(() => GeneratedForms.NavDraw.DrawerContentView != null, "the forms to load");
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Clear All Data").Activate();
                tpPlatform.WaitForAlert("Are you sure you want to clear all records permanently?");
                // Only the files table is waited on, so the two assertions after it rely on the
                // header and result tables being emptied no later than it.
                TestPlatform.WaitUntil(() => scConnect.Table<FormGenResultFiles>().Count() == 0);
                Assert.Equal(0, scConnect.Table<FormGenResultHeader>().Count());
                Assert.Equal(0, scConnect.Table<FormGenResult>().Count());
                // The result's file is deleted from disk as well, not only its row.
                Assert.False(File.Exists(strFile));
            }
            scConnect.Close();
            AppSettings.Operator = null;
        }

        [Fact]
        public void AScanOfAnUnknownFormNameReachesThePageOnTop()
        {
            AppSettings.Operator = null;
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                tpPlatform.PageModel<LoginPageModel>();
                // Scan cannot be called before the app has opened the scanner and set
                // BarcodeScanner.Current.
                TestPlatform.WaitUntil(() => BarcodeScanner.Current != null, "the scanner to open");
                BarcodeScanner.Current.Scan("NoSuchForm");
                tpPlatform.WaitForAlert("Form: NoSuchForm not found!");
            }
        }
    }
}
