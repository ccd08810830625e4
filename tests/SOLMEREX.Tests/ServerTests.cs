/*
 * Runs the app's server-facing page models from start to end. A TestPlatform starts the app and
 * gives the current page and page model, and a TestServer holds the SQL Server tables that each
 * test fills with Execute and reads back with Query. Local rows go into the app's SQLite file
 * through SetLocal, which replaces a table's contents, and come back through GetLocal. Download
 * commands go through RunDownload, which waits for the download page to finish, and alerts are
 * read in order through NextAlert from a count of those already seen. AppSettings is static and
 * shared between tests, so each test sets the values it depends on, such as Operator and
 * SyncActive.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SOLMEREX.Helpers;
using SOLMEREX.Models;
using SOLMEREX.Models.Lists;
using SOLMEREX.Views.Menus;
using SOLMEREX.Views.Settings;
using SQLite;
using Xamarin.Forms;
using Xunit;
using static SOLMEREX.Form_Creator.DynamicFormGen;

namespace SOLMEREX.Tests
{
    // What talks to the SQL Server (Settings, Download Data, Sync Forms, Sync Data, background sync),
    // through the page models, against the stand-in with the rows each test puts in it.
    public class ServerTests
    {
        /// <summary>
        /// A fixed creation time, so server rows can be compared with known values, including an
        /// offset of 500 ms.
        /// </summary>
        private static readonly DateTime m_dtCreated = new DateTime(2024, 5, 6, 7, 8, 9);

        /// <summary>
        /// Creates the table if needed, empties it and inserts the given rows, so each call
        /// replaces the table's contents. A call with no rows, as used for FormGenForm, just leaves
        /// the table empty.
        /// </summary>
        private static void SetLocal<T>(params T[] arrRows)
        {
            SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
            scConnect.CreateTable<T>();
            scConnect.DeleteAll<T>();
            scConnect.InsertAll(arrRows);
            scConnect.Close();
        }

        /// <summary>
        /// Opens a connection of its own on every call, so repeated polling inside the waits below
        /// reads whatever the app has written by then.
        /// </summary>
        private static List<T> GetLocal<T>() where T : new()
        {
            SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
            List<T> lstRows = scConnect.Table<T>().ToList();
            scConnect.Close();
            return lstRows;
        }

        // The rows of a server query, a row's values joined by ",", the rows by " | "
        private static string Rows(TestServer tsServer, string strSql)
        {
            // Values are joined using their default string conversion, so expected DateTime and
            // Guid values must be formatted the same way in the checks.
            return string.Join(" | ", tsServer.Query(strSql).Rows.Cast<DataRow>().Select(dr => string.Join(",", dr.ItemArray)));
        }

        /// <summary>
        /// Waits until more than intSeen alerts exist and returns the alert at that index. A caller
        /// passes the count it had before running a command, so it reads that command's alert even
        /// when earlier ones are still in the list.
        /// </summary>
        private static string NextAlert(TestPlatform tpPlatform, int intSeen)
        {
            TestPlatform.WaitUntil(() => tpPlatform.Messages.Count > intSeen, "an alert");
            return tpPlatform.Messages[intSeen];
        }

        private static FormGenResult Result(FormGenResultHeader fgrhHeader, string strResult)
        {
            // The result takes its header's ID, form, Uploaded and Deleted, so it starts in the
            // same sync state as its header, and each result gets a new FieldID.
            return new FormGenResult { ResultsHeaderID = fgrhHeader.ResultHeaderID, FormID = fgrhHeader.FormID, FieldID = Guid.NewGuid(), Result = strResult, Uploaded = fgrhHeader.Uploaded, Deleted = fgrhHeader.Deleted };
        }

        private static FormGenResultFiles ResultFile(FormGenResult fgrResult, byte[] bytData)
        {
            // The bytes are written beside the SQLite database under a new .jpg name, and the
            // record points to that path. Deleting the file afterwards gives a record whose data
            // cannot be read.
            string strPath = Path.Combine(Path.GetDirectoryName(MyDeclaration.SQLiteDatabase), Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(strPath, bytData);
            return new FormGenResultFiles { FormID = fgrResult.FormID, ResultsHeaderID = fgrResult.ResultsHeaderID, ResultID = fgrResult.ResultID, ResultFileName = "photo.jpg", ResultFilePath = strPath };
        }

        private static DownloadDataPageModel RunDownload(TestPlatform tpPlatform, Command cmdDownload)
        {
            // Running the command opens the download page. The wait needs both SyncFinished and a
            // non-empty SyncResult before the caller checks either of them.
            cmdDownload.Execute(null);
            DownloadDataPageModel ddpmDownload = tpPlatform.PageModel<DownloadDataPageModel>();
            TestPlatform.WaitUntil(() => ddpmDownload.SyncFinished && ddpmDownload.SyncResult != "", "the download");
            return ddpmDownload;
        }

        [Fact]
        public void SettingsBuildTheConnectionStringAndTestIt()
        {
            // With no operator the app opens on the login page, whose Settings command is used
            // below.
            AppSettings.Operator = null;
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                // Every connection setting is emptied, so the connection string checked below can
                // only come from the typed entries.
                AppSettings.SQLDBServerName = AppSettings.SQLDBName = AppSettings.SQLDBLogin = AppSettings.SQLDBPassword = AppSettings.SQLConnectionString = "";
                tpPlatform.Start();
                tpPlatform.PageModel<LoginPageModel>().SettingsCommand.Execute(null);
                SettingsPageModel spmSettings = tpPlatform.PageModel<SettingsPageModel>();
                Page pgSettings = tpPlatform.CurrentPage;

                // Typing the server, database, login and password must rebuild SQLConnectionString
                // to exactly the server's own string.
                pgSettings.FindByName<Entry>("eServerName").Text = tsServer.Server.Server;
                pgSettings.FindByName<Entry>("eDatabaseName").Text = "QA";
                pgSettings.FindByName<Entry>("eLoginUser").Text = "qa";
                pgSettings.FindByName<Entry>("ePassword").Text = "secret";
                Assert.Equal(tsServer.ConnectionString, AppSettings.SQLConnectionString);

                spmSettings.TestConnectionCommand.Execute(null);
                // Test Connection must report success as an alert.
                tpPlatform.WaitForAlert("Tested Successfully!");

                // The alerts are counted first, so NextAlert reads the TestSQL alert, which must
                // give a time in milliseconds and no error.
                int intSeen = tpPlatform.Messages.Count;
                spmSettings.TestSQLCommand.Execute(null);
                Assert.Matches(@"^Time: [\d.,]+ ms\nError: None$", NextAlert(tpPlatform, intSeen));

                // The IP entry has no name, so it is found by its placeholder inside the grids of
                // the TableView's ViewCells and their StackLayouts.
                Entry eIPAddress = ((Grid)((ContentPage)pgSettings).Content).Children.OfType<TableView>().Single().Root
                    .SelectMany(tsSection => tsSection).OfType<ViewCell>().Select(vcCell => vcCell.View).OfType<Grid>()
                    .SelectMany(gGrid => gGrid.Children).OfType<StackLayout>().SelectMany(slStack => slStack.Children)
                    .OfType<Entry>().Single(eEntry => eEntry.Placeholder == "IP Address");
                eIPAddress.Text = "127.0.0.1";
                // Typing into the entry updates IPAddress on the page model. The network test
                // against loopback must then add the next alert, with a time and no error.
                Assert.Equal("127.0.0.1", spmSettings.IPAddress);
                spmSettings.TestNetworkCommand.Execute(null);
                Assert.Matches(@"^Time: [\d.,]+ ms\nError: None$", NextAlert(tpPlatform, intSeen + 1));
            }
        }

        [Fact]
        public void DownloadDataBringsTheActiveListsAndRecentBatches()
        {
            AppSettings.Operator = null;
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                // Every list gets one active and one inactive row, and the batches are one and
                // twelve months old, so the checks below show which rows the download keeps. Both
                // Config rows are meant to arrive, including the one whose last value is NULL.
                tsServer.Execute("INSERT INTO Config VALUES ('LicensedCompany', 'Acme Foods', 'Company'), ('Other', 'x', NULL);" +
                    "INSERT INTO Batch VALUES (1, 'B-NEW', DATEADD(MONTH, -1, GETDATE())), (2, 'B-OLD', DATEADD(MONTH, -12, GETDATE()));" +
                    "INSERT INTO PRODUCT VALUES ('P1', 'Pie', 1), ('P2', 'Old Pie', 0);" +
                    "INSERT INTO Operator VALUES (12, 'Bob', 'pw', 1), (13, 'Ann', 'pw', 0);" +
                    "INSERT INTO PalletLocation VALUES (1, 'Bay 1', 1), (2, 'Bay 2', 0);" +
                    "INSERT INTO Supplier VALUES ('S1', 'Farm', 1), ('S2', 'Gone', 0);");
                // With a six-month window, the one-month-old batch falls inside and the
                // twelve-month-old one outside, which leaves only B-NEW locally.
                AppSettings.BatchMonths = -6;
                // Emptied, so the company checked later can only come from the downloaded Config.
                AppSettings.LicensedCompany = "";
                tpPlatform.Start();
                LoginPageModel lpmLogin = tpPlatform.PageModel<LoginPageModel>();

                DownloadDataPageModel ddpmDownload = RunDownload(tpPlatform, lpmLogin.DownloadDataCommand);
                Assert.Equal("Download Data Completed!", tpPlatform.CurrentPage.FindByName<Label>("lblStatus").Text);
                // SyncResult names each table in this order, each on a CRLF line followed by Done.
                Assert.Equal("\r\n->Supplier\r\nDone\r\n->Days\r\nDone\r\n->PalletLocation\r\nDone\r\n->OPERATOR\r\nDone" +
                    "\r\n->Product\r\nDone\r\n->Batch\r\nDone\r\n->Config\r\nDone", ddpmDownload.SyncResult);
                // Progress must reach 1.0 once every table has been handled.
                Assert.Equal(1.0, ddpmDownload.SyncProcess);

                Assert.Equal(new[] { "LicensedCompany", "Other" }, GetLocal<Config>().Select(c => c.fldConfigKey).OrderBy(s => s));
                // Only active rows of each list and only the batch inside the window are stored
                // locally.
                Assert.Equal("B-NEW", GetLocal<Batch>().Single().fldBatchNo);
                Assert.Equal("Pie", GetLocal<Product>().Single().fldProductDescription);
                Assert.Equal("Bob", GetLocal<Operator>().Single().fldOperatorName);
                Assert.Equal("Bay 1", GetLocal<PalletLocation>().Single().fldPalletLocationDescription);
                Assert.Equal("Farm", GetLocal<Supplier>().Single().fldSupplierName);
                Assert.Equal(368, GetLocal<Days>().Count);
                // The download sets LicensedCompany from Config. Closing the page goes back to
                // login, which must then show the new company.
                Assert.Equal("Acme Foods", AppSettings.LicensedCompany);

                ddpmDownload.CloseCommand.Execute(null);
                TestPlatform.WaitUntil(() => lpmLogin.LicensedCompany == "Acme Foods", "the company on the login screen");
            }
        }

        [Fact]
        public void AnUnreachableServerGivesItsMessage()
        {
            AppSettings.Operator = null;
            // Binding to port 0 and stopping again gives a local port with nothing listening on
            // it, so connecting there is refused.
            TcpListener tlClosed = new TcpListener(IPAddress.Loopback, 0);
            tlClosed.Start();
            int intPort = ((IPEndPoint)tlClosed.LocalEndpoint).Port;
            tlClosed.Stop();
            //SqlClient retries a refused connection until its timeout (15 s unless told)
            AppSettings.SQLConnectionString = "Data Source=127.0.0.1," + intPort + ";Initial Catalog=QA; User ID=qa; Password=secret; Connect Timeout=3";
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                LoginPageModel lpmLogin = tpPlatform.PageModel<LoginPageModel>();
                string strMessage = "Unable to connect to SQL Server. Please check the wifi connection or application settings.";

                // Download Data must end with the connection message and an error status.
                DownloadDataPageModel ddpmDownload = RunDownload(tpPlatform, lpmLogin.DownloadDataCommand);
                Assert.Equal(strMessage, ddpmDownload.SyncResult);
                Assert.Equal("Download Data Error!", ddpmDownload.SyncStatus);

                // Waiting for the login page model again makes sure Sync Forms runs from the login
                // screen. It must give the same message with its own error status.
                ddpmDownload.CloseCommand.Execute(null);
                tpPlatform.PageModel<LoginPageModel>();
                DownloadDataPageModel ddpmForms = RunDownload(tpPlatform, lpmLogin.SyncFormsCommand);
                Assert.Equal(strMessage, ddpmForms.SyncResult);
                Assert.Equal("Sync Forms Error!", ddpmForms.SyncStatus);
            }
        }

        [Fact]
        public void SyncFormsBringsFormsAndFieldsAndAddsTheOperatorColumns()
        {
            AppSettings.Operator = null;
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                Guid gForm = Guid.NewGuid(), gField = Guid.NewGuid();
                // A second form goes in with different last values, and only the first may come
                // down, since GetLocal below expects a single form.
                tsServer.Execute($"INSERT INTO FormGenForm VALUES ('{gForm}', 'Temps', 'Temperature Checks', 'Temps', 'thermo', 61641, 1, 1), ('{Guid.NewGuid()}', 'Old', 'Old', 'Old', '', 0, 2, 0);" +
                    $"INSERT INTO FormGenField (FieldID, FormID, FieldName, Label, ComponentType, LabelMarginLeft, LabelMarginTop) VALUES ('{gField}', '{gForm}', 'Temp', 'Temperature', 3, 1, 3);");
                // Cleared, so the check at the end shows that Sync Forms sets it.
                Form_Creator.GeneratedForms.ReInitialise = false;
                tpPlatform.Start();

                DownloadDataPageModel ddpmForms = RunDownload(tpPlatform, tpPlatform.PageModel<LoginPageModel>().SyncFormsCommand);
                Assert.Equal("Sync Forms Completed!", ddpmForms.SyncStatus);
                // Fields are synced before forms.
                Assert.Equal("\r\n->Fields\r\nDone\r\n->Forms\r\nDone", ddpmForms.SyncResult);

                FormGenForm fgfForm = GetLocal<FormGenForm>().Single();
                Assert.Equal((gForm, "Temps", 61641, true), (fgfForm.FormID, fgfForm.FormName, fgfForm.TabIconUnicode, fgfForm.FormAllowAllOperators));
                FormGenField fgfField = GetLocal<FormGenField>().Single();
                Assert.Equal((gField, gForm, "Temperature", 3, 1.0, 3.0), (fgfField.FieldID, fgfField.FormID, fgfField.Label, fgfField.ComponentType, fgfField.LabelMarginLeft, fgfField.LabelMarginTop));
                // Sync Forms adds both operator-limit columns to the server's FormGenForm table,
                // so both must exist afterwards.
                Assert.Equal("FormAllowAllOperators | FormOperatorCodes", Rows(tsServer, "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'FormGenForm' AND COLUMN_NAME IN ('FormOperatorCodes', 'FormAllowAllOperators') ORDER BY COLUMN_NAME"));
                Assert.True(Form_Creator.GeneratedForms.ReInitialise);
            }
        }

        [Fact]
        public void SyncDataInsertsUpdatesAndDeletesOnTheServer()
        {
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                Guid gForm = Guid.NewGuid();
                // Three headers cover the upload cases: a new one not yet uploaded, an uploaded
                // one whose server copy is out of date, and an uploaded one since deleted locally.
                FormGenResultHeader fgrhNew = new FormGenResultHeader { FormID = gForm, OperatorCode = 12, CreatedDate = m_dtCreated };
                FormGenResultHeader fgrhChanged = new FormGenResultHeader { FormID = gForm, OperatorCode = 12, CreatedDate = m_dtCreated.AddDays(1), Uploaded = true };
                FormGenResultHeader fgrhDeleted = new FormGenResultHeader { FormID = gForm, OperatorCode = 12, Uploaded = true, Deleted = true };
                FormGenResult fgrNew = Result(fgrhNew, "4.5"), fgrChanged = Result(fgrhChanged, "ok"), fgrDeleted = Result(fgrhDeleted, "gone");
                // The new result has two files. The second file is deleted from disk, so its data
                // cannot be read and it must stay not uploaded.
                FormGenResultFiles fgrfNew = ResultFile(fgrNew, new byte[] { 1, 2, 3 }), fgrfUnread = ResultFile(fgrNew, new byte[] { 4 });
                File.Delete(fgrfUnread.ResultFilePath);
                // The server already holds the changed and deleted headers, with operator 7 and an
                // old date, and their results. The changed result reads 'bad' there.
                tsServer.Execute($"INSERT INTO FormGenResultHeader VALUES ('{fgrhChanged.ResultHeaderID}', '{gForm}', 7, '2020-01-01 00:00:00.000'), ('{fgrhDeleted.ResultHeaderID}', '{gForm}', 7, '2020-01-01 00:00:00.000');" +
                    $"INSERT INTO FormGenResult VALUES ('{fgrChanged.ResultID}', '{fgrhChanged.ResultHeaderID}', '{gForm}', '{fgrChanged.FieldID}', 'bad'), ('{fgrDeleted.ResultID}', '{fgrhDeleted.ResultHeaderID}', '{gForm}', '{fgrDeleted.FieldID}', 'gone');");
                SetLocal(fgrhNew, fgrhChanged, fgrhDeleted);
                SetLocal(fgrNew, fgrChanged, fgrDeleted);
                SetLocal(fgrfNew, fgrfUnread);
                SetLocal<FormGenForm>();
                // Background sync is off, so only the button uploads, and because an operator is
                // set the app opens on the main page.
                AppSettings.SyncActive = false;
                AppSettings.Operator = new Operator { fldOperatorCode = 12, fldOperatorName = "Bob" };
                tpPlatform.Start();
                tpPlatform.PageModel<MainPageModel>();

                // The toolbar item opens the upload page. The button labelled Sync Data in its
                // ControlContainer gives the command that runs twice below.
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Sync Data").Activate();
                UploadDataPageModel udpmUpload = tpPlatform.PageModel<UploadDataPageModel>();
                System.Windows.Input.ICommand cmdSync = tpPlatform.CurrentPage.FindByName<StackLayout>("ControlContainer").Children.OfType<Button>().Single(b => b.Text == "Sync Data").Command;
                // a run that fails (the server's files table away for a while), then one that succeeds
                tsServer.Execute("ALTER TABLE FormGenResultFiles RENAME TO FormGenResultFilesAway");
                cmdSync.Execute(null);
                TestPlatform.WaitUntil(() => udpmUpload.UploadFinished, "Sync Data");
                // A run with a failing step still ends as completed, with the errors note in its
                // status.
                Assert.Equal("Sync Data Completed! (Errors have occured, scroll down for information!)", udpmUpload.UploadStatus);
                tsServer.Execute("ALTER TABLE FormGenResultFilesAway RENAME TO FormGenResultFiles");
                // With the table back, the second run must finish without errors, leave an empty
                // result log and finish the uploads the first run left.
                cmdSync.Execute(null);
                TestPlatform.WaitUntil(() => udpmUpload.UploadFinished, "Sync Data");
                Assert.Equal("Sync Data Completed!", udpmUpload.UploadStatus);
                Assert.Equal("", udpmUpload.UploadResult);

                // On the server the new header has been inserted, the changed one updated to
                // operator 12 and its local date, and the deleted one removed. Sorting by
                // CreatedDate lists the new header first.
                Assert.Equal($"{fgrhNew.ResultHeaderID},{gForm},12,{m_dtCreated} | {fgrhChanged.ResultHeaderID},{gForm},12,{m_dtCreated.AddDays(1)}",
                    Rows(tsServer, "SELECT * FROM FormGenResultHeader ORDER BY CreatedDate"));
                // Results follow their headers: the new one is inserted, 'bad' is replaced by
                // 'ok', and 'gone' is removed.
                Assert.Equal($"{fgrNew.ResultID},{fgrNew.FieldID},4.5 | {fgrChanged.ResultID},{fgrChanged.FieldID},ok",
                    Rows(tsServer, "SELECT ResultID, FieldID, Result FROM FormGenResult ORDER BY Result"));
                // Only the readable file reaches the server, with its bytes in ResultFileData.
                Assert.Equal($"{fgrfNew.ResultFileID},{fgrNew.ResultID},{fgrhNew.ResultHeaderID},photo.jpg", Rows(tsServer, "SELECT ResultFileID, ResultID, ResultsHeaderID, ResultFileName FROM FormGenResultFiles"));
                Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])tsServer.Query("SELECT ResultFileData FROM FormGenResultFiles").Rows[0][0]);

                // Every header and result is marked uploaded locally, but the file whose data
                // could not be read is not.
                Assert.All(GetLocal<FormGenResultHeader>(), fgrhHeader => Assert.True(fgrhHeader.Uploaded));
                Assert.All(GetLocal<FormGenResult>(), fgrResult => Assert.True(fgrResult.Uploaded));
                Assert.Equal(new[] { true, false }, new[] { fgrfNew, fgrfUnread }.Select(f => GetLocal<FormGenResultFiles>().Single(l => l.ResultFileID == f.ResultFileID).Uploaded));
                // Cleared, so later tests open on the login page.
                AppSettings.Operator = null;
            }
        }

        [Fact]
        public void BackgroundSyncUploadsOnEachPass()
        {
            AppSettings.Operator = null;
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                FormGenResultHeader fgrhNew = new FormGenResultHeader { FormID = Guid.NewGuid(), OperatorCode = 12, CreatedDate = m_dtCreated };
                FormGenResult fgrNew = Result(fgrhNew, "4.5");
                SetLocal(fgrhNew);
                SetLocal(fgrNew);
                FormGenResultFiles fgrfUnread = ResultFile(fgrNew, new byte[] { 8 });
                File.Delete(fgrfUnread.ResultFilePath);
                SetLocal(ResultFile(fgrNew, new byte[] { 9 }), fgrfUnread);
                SetLocal<FormGenForm>();
                // A local operator with a password lets the login below succeed.
                SetLocal(new Operator { fldOperatorCode = 12, fldOperatorName = "Bob", fldOperatorPassword = "pw" });
                // SyncActive turns on the background passes that start after login.
                AppSettings.SyncActive = true;
                tpPlatform.Start();
                LoginPageModel lpmLogin = tpPlatform.PageModel<LoginPageModel>();
                MainPageModel mpmMain = null;
                try
                {
                    // A 200 ms session duration lets several passes run within the waits below.
                    BackgroundTask.Instance.SessionDuration = TimeSpan.FromMilliseconds(200);
                    lpmLogin.OperatorCode = "12";
                    lpmLogin.OperatorPassword = "pw";
                    lpmLogin.LoginCommand.Execute(null);
                    mpmMain = tpPlatform.PageModel<MainPageModel>();

                    // A pass must upload one header, one result and the one readable file, and
                    // then mark those rows uploaded locally.
                    TestPlatform.WaitUntil(() => Rows(tsServer, "SELECT COUNT(*) FROM FormGenResultHeader") == "1" && Rows(tsServer, "SELECT COUNT(*) FROM FormGenResult") == "1"
                        && Rows(tsServer, "SELECT COUNT(*) FROM FormGenResultFiles") == "1", "a pass to upload");
                    TestPlatform.WaitUntil(() => GetLocal<FormGenResultHeader>().Single().Uploaded && GetLocal<FormGenResult>().Single().Uploaded
                        && GetLocal<FormGenResultFiles>().Count(f => f.Uploaded) == 1, "the rows marked uploaded");

                    // Marking the header deleted locally must make a later pass remove it from the
                    // server, while the file row already there stays.
                    SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
                    scConnect.Execute("UPDATE FormGenResultHeader SET Deleted = 1");
                    scConnect.Close();
                    TestPlatform.WaitUntil(() => Rows(tsServer, "SELECT COUNT(*) FROM FormGenResultHeader") == "0", "the next pass to delete");
                    Assert.Equal("1", Rows(tsServer, "SELECT COUNT(*) FROM FormGenResultFiles"));
                    // The unreadable file is never marked uploaded, even after several passes.
                    Assert.False(GetLocal<FormGenResultFiles>().Single(f => f.ResultFileID == fgrfUnread.ResultFileID).Uploaded);

                    // After EndTask and a short pause, the SyncStatus of both page models must
                    // clear once the last pass ends.
                    BackgroundTask.Instance.EndTask();
                    System.Threading.Thread.Sleep(300);
                    TestPlatform.WaitUntil(() => lpmLogin.SyncStatus == "" && mpmMain.SyncStatus == "", "the last pass to end");
                }
                finally
                {
                    //both page models stay subscribed to the static event (StartSync on the login page leaving and on the main page appearing)
                    BackgroundTask.Instance.EndTask();
                    // Unless they are removed, the static event would go on calling these page
                    // models in later tests.
                    BackgroundTask.Event -= lpmLogin.BackgroundSync_Event;
                    if (mpmMain != null) BackgroundTask.Event -= mpmMain.BackgroundSync_Event;
                    // Background sync is switched off and the operator cleared, so later tests
                    // start as they expect.
                    AppSettings.SyncActive = false;
                    AppSettings.Operator = null;
                }
            }
        }

        // Faults: what a record really holds goes up whole (a photo, a signature kept as Base64 text, other scripts, an empty field)
        [Fact]
        public void SyncDataUploadsLargeAndUnusualValuesWhole()
        {
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                // The photo is 300,000 bytes of a repeating pattern. The signature is the Base64
                // of its first 30,000 bytes, which is 40,000 characters.
                byte[] bytPhoto = Enumerable.Range(0, 300000).Select(intByte => (byte)(intByte * 7)).ToArray();
                string strSignature = Convert.ToBase64String(bytPhoto, 0, 30000);
                // Half a second past the fixed time, to check that milliseconds survive the
                // upload.
                FormGenResultHeader fgrhNew = new FormGenResultHeader { FormID = Guid.NewGuid(), OperatorCode = 12, CreatedDate = m_dtCreated.AddMilliseconds(500) };
                // The null result must reach the server as NULL, and the other result keeps
                // accented letters, a dash and a check mark.
                FormGenResult fgrSignature = Result(fgrhNew, strSignature), fgrText = Result(fgrhNew, "Température 4 °C – Zoë ✓"), fgrEmpty = Result(fgrhNew, null);
                SetLocal(fgrhNew);
                SetLocal(fgrSignature, fgrText, fgrEmpty);
                SetLocal(ResultFile(fgrSignature, bytPhoto));
                SetLocal<FormGenForm>();
                AppSettings.SyncActive = false;
                AppSettings.Operator = new Operator { fldOperatorCode = 12, fldOperatorName = "Bob" };
                tpPlatform.Start();
                // Opens the upload page from the main page and runs its upload-all command.
                tpPlatform.PageModel<MainPageModel>().UploadCommand.Execute(null);
                UploadDataPageModel udpmUpload = tpPlatform.PageModel<UploadDataPageModel>();
                udpmUpload.UploadAllCommand.Execute(null);
                TestPlatform.WaitUntil(() => udpmUpload.UploadFinished, "Sync Data");
                Assert.Equal("", udpmUpload.UploadResult);

                DataTable dtResults = tsServer.Query("SELECT ResultID, Result FROM FormGenResult");
                // Each value must come back from the server exactly as it was stored locally: the
                // whole signature, the text in other scripts and the NULL.
                Assert.Equal(strSignature, dtResults.Select($"ResultID = '{fgrSignature.ResultID}'").Single()["Result"]);
                Assert.Equal("Température 4 °C – Zoë ✓", dtResults.Select($"ResultID = '{fgrText.ResultID}'").Single()["Result"]);
                Assert.Equal(DBNull.Value, dtResults.Select($"ResultID = '{fgrEmpty.ResultID}'").Single()["Result"]);
                // The whole 300,000-byte photo must arrive in ResultFileData.
                Assert.Equal(bytPhoto, (byte[])tsServer.Query("SELECT ResultFileData FROM FormGenResultFiles").Rows[0][0]);
                Assert.Equal(m_dtCreated.AddMilliseconds(500), (DateTime)tsServer.Query("SELECT CreatedDate FROM FormGenResultHeader").Rows[0][0]);
                AppSettings.Operator = null;
            }
        }

        // Faults: what the server's lists really hold comes down (operator codes past 32767, other scripts and brackets, long texts),
        // and Sync Forms run again finds its columns there and brings the operators a form is limited to
        [Fact]
        public void DownloadsBringWhatTheServerReallyHolds()
        {
            AppSettings.Operator = null;
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                Guid gForm = Guid.NewGuid();
                // Field1 to Field900 joined by commas make 7,991 characters: 9×6 + 90×7 + 801×8 =
                // 7,092 characters, plus 899 commas.
                string strCombine = string.Join(",", Enumerable.Range(1, 900).Select(intField => "Field" + intField));
                // The N prefix keeps the non-Latin characters in the company name. Operator code
                // 40001 is above the largest 16-bit signed value, 32767.
                tsServer.Execute("INSERT INTO Config VALUES ('LicensedCompany', N'Café Zoë – Ωmega [HQ]', NULL);" +
                    "INSERT INTO Operator VALUES (40001, 'Łukasz', 'pw', 1);" +
                    $"INSERT INTO FormGenForm VALUES ('{gForm}', 'Temps', 'Temps', 'Temps', '', 0, 1, 1);" +
                    $"INSERT INTO FormGenField (FieldID, FormID, FieldName, DataCombine, StepValue) VALUES ('{Guid.NewGuid()}', '{gForm}', 'F', '{strCombine}', 0.25);");
                tpPlatform.Start();
                LoginPageModel lpmLogin = tpPlatform.PageModel<LoginPageModel>();

                DownloadDataPageModel ddpmDownload = RunDownload(tpPlatform, lpmLogin.DownloadDataCommand);
                Assert.Equal("Download Data Completed!", ddpmDownload.SyncStatus);
                Assert.Equal("Café Zoë – Ωmega [HQ]", AppSettings.LicensedCompany);
                Assert.Equal((40001, "Łukasz"), GetLocal<Operator>().Select(o => (o.fldOperatorCode, o.fldOperatorName)).Single());
                ddpmDownload.CloseCommand.Execute(null);
                tpPlatform.PageModel<LoginPageModel>();

                // The first Sync Forms adds the operator columns. The server row is then limited
                // to two operators, and a second Sync Forms must find those columns already there
                // and bring down the new values.
                ddpmDownload = RunDownload(tpPlatform, lpmLogin.SyncFormsCommand);
                ddpmDownload.CloseCommand.Execute(null);
                tpPlatform.PageModel<LoginPageModel>();
                tsServer.Execute($"UPDATE FormGenForm SET FormAllowAllOperators = 0, FormOperatorCodes = '12,40001' WHERE FormID = '{gForm}'");
                ddpmDownload = RunDownload(tpPlatform, lpmLogin.SyncFormsCommand);
                Assert.Equal("Sync Forms Completed!", ddpmDownload.SyncStatus);
                Assert.Equal((false, "12,40001"), GetLocal<FormGenForm>().Select(f => (f.FormAllowAllOperators, f.FormOperatorCodes)).Single());
                // The long DataCombine text and the fractional StepValue must arrive unchanged.
                Assert.Equal((strCombine, 0.25), GetLocal<FormGenField>().Select(f => (f.DataCombine, f.StepValue)).Single());
            }
        }
    }
}
