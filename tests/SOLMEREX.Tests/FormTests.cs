/*
 * Drives the app from a server database through login into the form screens, then checks what each
 * screen shows and what each action leaves in the local SQLite database. Helpers write form and
 * field rows as SQL, write records straight into SQLite, log in after running both download
 * commands, and find the controls the generator built under each label. Screens load
 * asynchronously, so each step waits on a condition before it asserts. Waits for the main screen
 * hinge on NavTable being replaced, so callers read it before the action that reloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Existco.Xamarin.HardwareBarcode;
using SOLMEREX.Controls;
using SOLMEREX.Form_Creator;
using SOLMEREX.Helpers;
using SOLMEREX.Models;
using SOLMEREX.Views.Forms;
using SOLMEREX.Views.Menus;
using SOLMEREX.Views.Settings;
using SQLite;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;
using static SOLMEREX.Form_Creator.DynamicFormGen;
using SignPad = SOLMEREX.Form_Creator.DynamicFormGen.SignaturePad;

namespace SOLMEREX.Tests
{
    // The form screens (main screen, new record, view/edit/delete, barcode) and the rules they rest on, with
    // forms and fields defined on the SQL Server stand-in, synced and downloaded through the app's own pages.
    public class FormTests
    {
        /// <summary>
        /// Incremented by each Field call, so fields get their [Order] in the sequence they are
        /// written; nothing resets it, so the values keep rising across tests.
        /// </summary>
        private static int ms_intOrder;

        private static string Form(Guid gForm, string strName, string strOperatorCodes = null)
        {
            // With no codes the form is open to every operator (NULL, 1); with "5,12" the last two
            // values become '5,12', 0. These fill the two columns that LogIn appends with ALTER
            // TABLE, so that statement must run before this INSERT.
            string strAllowed = strOperatorCodes == null ? "NULL, 1" : "'" + strOperatorCodes + "', 0";
            return $"INSERT INTO FormGenForm VALUES ('{gForm}', '{strName}', '{strName} Checks', '{strName}', '', 61641, 0, 1, {strAllowed});";
        }

        // A field row; strSet names the further columns it needs ("Required = 1, ...")
        private static string Field(Guid gForm, Guid gField, string strLabel, ComponentTypeEnum ctType, Type tType, string strSet = null)
        {
            string strSql = $"INSERT INTO FormGenField (FieldID, FormID, FieldName, FieldType, Label, Header, ComponentType, [Order]) " +
                $"VALUES ('{gField}', '{gForm}', '{strLabel}', '{tType.FullName}', '{strLabel}', '{strLabel}', {(int)ctType}, {++ms_intOrder});";
            // Without strSet every other column keeps the table's default; with it, a second
            // statement sets them, for example "Required = 1".
            return strSet == null ? strSql : strSql + $"UPDATE FormGenField SET {strSet} WHERE FieldID = '{gField}';";
        }

        // Sync Forms and Download Data as the login page offers them, then operator 12 logs in
        private static MainPageModel LogIn(TestServer tsServer, TestPlatform tpPlatform, string strSql)
        {
            // The ALTER TABLE statements come first in the batch because the form rows in strSql
            // fill the two columns they add; operator 12 and two products are seeded for the login
            // and for the autocomplete list.
            tsServer.Execute("ALTER TABLE FormGenForm ADD FormOperatorCodes VARCHAR(MAX) NULL; ALTER TABLE FormGenForm ADD FormAllowAllOperators BIT NULL;" +
                "INSERT INTO Operator VALUES (12, 'Bob', 'pw', 1); INSERT INTO PRODUCT VALUES ('P1', 'Pie', 1), ('P2', 'Pasty', 1);" + strSql);
            // Clearing the stored operator and the sync flag before Start puts the app on its
            // login page, whatever an earlier test left behind.
            AppSettings.Operator = null;
            AppSettings.SyncActive = false;
            tpPlatform.Start();
            LoginPageModel lpmLogin = tpPlatform.PageModel<LoginPageModel>();
            // Forms are synced before data is downloaded; each command opens the download page,
            // which is waited on until it reports a result and is then closed before the next
            // command.
            foreach (Command cmdDownload in new[] { lpmLogin.SyncFormsCommand, lpmLogin.DownloadDataCommand })
            {
                cmdDownload.Execute(null);
                DownloadDataPageModel ddpmDownload = tpPlatform.PageModel<DownloadDataPageModel>();
                TestPlatform.WaitUntil(() => ddpmDownload.SyncFinished && ddpmDownload.SyncResult != "", "the download");
                Assert.DoesNotContain("Failed", ddpmDownload.SyncResult);
                ddpmDownload.CloseCommand.Execute(null);
                // Waits until the login page is current again, so the next command and the login
                // run from it.
                tpPlatform.PageModel<LoginPageModel>();
            }
            tpPlatform.CurrentPage.FindByName<Entry>("txtCode").Text = "12";
            tpPlatform.CurrentPage.FindByName<Entry>("txtPassword").Text = "pw";
            lpmLogin.LoginCommand.Execute(null);
            // Passing null as the earlier table lets the first loaded NavTable end the wait.
            return WaitForMain(tpPlatform, null);
        }

        // The main screen shown again, its forms loaded anew
        private static MainPageModel WaitForMain(TestPlatform tpPlatform, TableView tvBefore)
        {
            MainPageModel mpmMain = tpPlatform.PageModel<MainPageModel>();
            // A table other than tvBefore shows that a reload has happened since tvBefore was
            // read; the drawer holding that table and IsBusy being false show that the reload has
            // finished.
            TestPlatform.WaitUntil(() => GeneratedForms.NavTable != tvBefore && GeneratedForms.NavDraw.DrawerContentView == GeneratedForms.NavTable && !mpmMain.IsBusy, "the forms to load");
            return mpmMain;
        }

        // A record as the entry form leaves it in SQLite: its header and its results
        private static Guid AddRecord(Guid gForm, params (Guid, string)[] arrResults)
        {
            SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
            // Creating the tables lets a record be written before the app has ever run;
            // CreateTable leaves an existing table and its rows in place.
            scConnect.CreateTable<FormGenResultHeader>();
            scConnect.CreateTable<FormGenResult>();
            FormGenResultHeader fgrhHeader = new FormGenResultHeader { FormID = gForm, OperatorCode = 12 };
            scConnect.Insert(fgrhHeader);
            foreach ((Guid gField, string strResult) in arrResults)
                scConnect.Insert(new FormGenResult { ResultsHeaderID = fgrhHeader.ResultHeaderID, FormID = gForm, FieldID = gField, Result = strResult });
            scConnect.Close();
            // The header's ResultHeaderID, as it stands after Insert, is what links each result to
            // it and what tests later look the record up by.
            return fgrhHeader.ResultHeaderID;
        }

        private static List<T> Local<T>() where T : new()
        {
            // A new connection for each read sees whatever the app has written up to that point.
            SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
            List<T> lstRows = scConnect.Table<T>().ToList();
            scConnect.Close();
            return lstRows;
        }

        // The stored result of each field of the form's one live record, by field
        private static Dictionary<Guid, string> Stored(Guid gForm)
        {
            // Single throws unless the form has exactly one header not flagged Deleted, so this
            // only serves forms with one live record.
            Guid gHeader = Local<FormGenResultHeader>().Single(h => h.FormID == gForm && !h.Deleted).ResultHeaderID;
            return Local<FormGenResult>().Where(r => r.ResultsHeaderID == gHeader).ToDictionary(r => r.FieldID, r => r.Result);
        }

        // The records the form's grid shows
        private static List<DataRowView> Records(DynamicFormGen dfgForm)
        {
            object objSource = dfgForm.DataGrid.ItemsSource;
            // A source that implements IListSource is opened through GetList; any other source is
            // enumerated as it is. Either way, each row must be a DataRowView.
            return ((IEnumerable)(objSource is IListSource ilsSource ? ilsSource.GetList() : objSource)).Cast<DataRowView>().ToList();
        }

        // The control the generator built under a field's label, in the entry or the view form
        private static T Control<T>(Grid gTable, string strLabel)
        {
            // Each child of the table is a Grid whose first child is the Label holding the field's
            // label; a required field's label carries a trailing "*", as in "Room*". The control
            // returned is the first child of type T after that label.
            return gTable.Children.Cast<Grid>().Single(g => ((Label)g.Children[0]).Text == strLabel).Children.Skip(1).OfType<T>().First();
        }

        // The + of a form's tab opens its entry form
        private static DynamicFormGen OpenNew(TestPlatform tpPlatform, string strForm)
        {
            // Each form's tab holds an AbsoluteLayout whose single SfButton is the + that starts a
            // new record.
            View vTab = GeneratedForms.MainTabView.Items.Single(t => t.Title == strForm).Content;
            ((AbsoluteLayout)vTab).Children.OfType<SfButton>().Single().SendClicked();
            tpPlatform.PageModel<FormPageModel>();
            // The entry form must be the content of the page just pushed, and CurrentForm is the
            // form it belongs to.
            Assert.Same(GeneratedForms.CurrentForm.DataEntryFormView, ((ContentPage)tpPlatform.CurrentPage).Content);
            return GeneratedForms.CurrentForm;
        }

        // Save (or Cancel) on the entry form; after Save, the "Saved!" alert
        private static void Press(TestPlatform tpPlatform, DynamicFormGen dfgForm, string strButton)
        {
            // Counting the messages before the click means only a "Saved!" shown after it counts,
            // so one left by an earlier save cannot end the wait.
            int intSeen = tpPlatform.Messages.Count;
            ((Grid)dfgForm.FormBottomContentView.Content).Children.OfType<Button>().Single(b => b.Text == strButton).SendClicked();
            // Cancel shows no alert to wait for; its callers wait for the main screen themselves.
            if (strButton == "Save")
                TestPlatform.WaitUntil(() => tpPlatform.Messages.Skip(intSeen).Contains("Saved!"), "Saved!; seen: " + string.Join(" | ", tpPlatform.Messages));
        }

        private static DynamicFormGen SaveToMain(TestPlatform tpPlatform, DynamicFormGen dfgForm)
        {
            // Read before the save so that WaitForMain can tell the reload after it from the table
            // already shown.
            TableView tvBefore = GeneratedForms.NavTable;
            Press(tpPlatform, dfgForm, "Save");
            WaitForMain(tpPlatform, tvBefore);
            // The form is looked up again by name to get the object the reloaded main screen
            // holds, and tests carry on with the returned one.
            return GeneratedForms.Forms[dfgForm.FormName];
        }

        // A tap on the grid's first record opens its view form
        private static DynamicFormGen OpenView(TestPlatform tpPlatform, DynamicFormGen dfgForm)
        {
            dfgForm.DataGrid.SendGridTapped(0);
            tpPlatform.PageModel<FormViewPageModel>();
            Assert.Same(dfgForm.DataViewFormView, ((ContentPage)tpPlatform.CurrentPage).Content);
            // The view form's content is filled after the page appears, so its controls exist only
            // once Content is set.
            TestPlatform.WaitUntil(() => dfgForm.DataViewFormView.Content != null, "the view form");
            return dfgForm;
        }

        private static void Edit(TestPlatform tpPlatform, DynamicFormGen dfgForm)
        {
            ((AbsoluteLayout)dfgForm.DataViewFormView.Content).Children.OfType<SfButton>().Single().SendClicked();
            // The view form's single SfButton, clicked above, brings back the entry form with
            // IsEdit set.
            tpPlatform.PageModel<FormPageModel>();
            Assert.True(dfgForm.IsEdit);
        }

        [Fact]
        public void MainScreenShowsTheOperatorsFormsWithTheirLists()
        {
            // Both records are written for Temps before login, so the list the grid shows must
            // come from local SQLite.
            Guid gTemps = Guid.NewGuid(), gSwabs = Guid.NewGuid(), gRoom = Guid.NewGuid();
            AddRecord(gTemps, (gRoom, "Chiller"));
            AddRecord(gTemps, (gRoom, "Freezer"));
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                // Swabs lists operator 12 among its codes and Temps is open to all, while Audit
                // lists only 99, so operator 12 gets two tabs and none for Audit.
                LogIn(tsServer, tpPlatform, Form(gTemps, "Temps") + Form(gSwabs, "Swabs", "5,12") + Form(Guid.NewGuid(), "Audit", "99") +
                    Field(gTemps, gRoom, "Room", ComponentTypeEnum.ShortString, typeof(string)) + Field(gSwabs, Guid.NewGuid(), "Area", ComponentTypeEnum.ShortString, typeof(string)));
                Assert.Equal(new[] { "Swabs", "Temps" }, GeneratedForms.MainTabView.Items.Select(t => t.Title));
                DynamicFormGen dfgTemps = GeneratedForms.Forms["Temps"];
                // Grid columns are named by the field ID as a string, so a row's value is read
                // with gRoom.ToString().
                Assert.Equal(new[] { "Chiller", "Freezer" }, Records(dfgTemps).Select(r => r[gRoom.ToString()]).OrderBy(o => o));
                Assert.Empty(Records(GeneratedForms.Forms["Swabs"]));

                ToolBarTitle tbtTitle = (ToolBarTitle)NavigationPage.GetTitleView(tpPlatform.CurrentPage);
                ((Grid)tbtTitle.Children.Single()).Children.OfType<Hamburger>().Single().SendClicked();
                Assert.True(GeneratedForms.NavDraw.IsOpen);
                // The drawer's table has one section whose NavItems carry the form names; tapping
                // Temps selects its tab, index 1 after Swabs, and closes the drawer.
                NavItem niTemps = GeneratedForms.NavTable.Root.Single().OfType<NavItem>().Single(n => n.NavText == "Temps");
                niTemps.OnTapped();
                Assert.Equal(1, GeneratedForms.MainTabView.SelectedIndex);
                Assert.False(GeneratedForms.NavDraw.IsOpen);

                // A third record written after login shows only after Refresh reloads the list.
                AddRecord(gTemps, (gRoom, "Dairy"));
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Refresh").Activate();
                TestPlatform.WaitUntil(() => Records(dfgTemps).Count == 3, "the refreshed list");

                // With Room chosen, typing "ZE" keeps Freezer alone out of Chiller, Freezer and
                // Dairy, so the match ignores case and can fall anywhere inside the value.
                dfgTemps.FilterColumns.SendSuggestionSelected(gRoom.ToString());
                dfgTemps.SearchTextField.Text = "ZE";
                Assert.Equal("Freezer", Records(dfgTemps).Single()[gRoom.ToString()]);

                // Loading more raises Limit to 200; with only three records the count stays at 3.
                dfgTemps.DataGrid.SendLoadMore();
                TestPlatform.WaitUntil(() => dfgTemps.Limit == 200 && Records(dfgTemps).Count == 3, "more records");

                dfgTemps.SetUpListView(tpPlatform.CurrentPage);
                // Two calls on the template give two distinct views, so rows never share one view.
                Assert.NotSame(dfgTemps.ListView.ItemTemplate.CreateContent(), dfgTemps.ListView.ItemTemplate.CreateContent());
            }
        }

        [Fact]
        public void NewRecordIsSavedAndCancelSavesNothing()
        {
            Guid gTemps = Guid.NewGuid(), gRoom = Guid.NewGuid(), gReading = Guid.NewGuid();
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                // Required = 1 is what gives the label its trailing "*", as in "Room*".
                LogIn(tsServer, tpPlatform, Form(gTemps, "Temps") + Field(gTemps, gRoom, "Room", ComponentTypeEnum.ShortString, typeof(string), "Required = 1") +
                    Field(gTemps, gReading, "Reading", ComponentTypeEnum.Decimal, typeof(double)));
                DynamicFormGen dfgForm = OpenNew(tpPlatform, "Temps");
                Control<Entry>(dfgForm.FormTable, "Room*").Text = "Dairy";
                Control<SfNumericTextBox>(dfgForm.FormTable, "Reading").Value = 4.5;
                dfgForm = SaveToMain(tpPlatform, dfgForm);

                // Values come back into the grid typed: Room as a string and Reading as the double
                // 4.5.
                Assert.Equal(("Dairy", 4.5), ((string)Records(dfgForm).Single()[gRoom.ToString()], (double)Records(dfgForm).Single()[gReading.ToString()]));
                Assert.Equal(12, Local<FormGenResultHeader>().Single(h => h.FormID == gTemps).OperatorCode);
                // Stored results are text, one per field: "Dairy" and "4.5".
                Assert.Equal(new Dictionary<Guid, string> { [gRoom] = "Dairy", [gReading] = "4.5" }, Stored(gTemps));

                // Read before Cancel, because Press waits for nothing when Cancel is pressed.
                TableView tvBefore = GeneratedForms.NavTable;
                dfgForm = OpenNew(tpPlatform, "Temps");
                Control<Entry>(dfgForm.FormTable, "Room*").Text = "Junk";
                Press(tpPlatform, dfgForm, "Cancel");
                WaitForMain(tpPlatform, tvBefore);
                // Cancel adds neither a grid row nor a header, even though Room was filled in.
                Assert.Single(Records(GeneratedForms.Forms["Temps"]));
                Assert.Single(Local<FormGenResultHeader>(), h => h.FormID == gTemps);
            }
        }

        [Fact]
        public void ARecordIsViewedEditedAndDeleted()
        {
            Guid gTemps = Guid.NewGuid(), gRoom = Guid.NewGuid();
            // The record exists before login, and its ID is kept so the header can be found after
            // deletion.
            Guid gRecord = AddRecord(gTemps, (gRoom, "Chiller"));
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                LogIn(tsServer, tpPlatform, Form(gTemps, "Temps") + Field(gTemps, gRoom, "Room", ComponentTypeEnum.ShortString, typeof(string)));
                DynamicFormGen dfgForm = OpenView(tpPlatform, GeneratedForms.Forms["Temps"]);
                // The view form loads its values after it opens, so the label is waited on.
                TestPlatform.WaitUntil(() => Control<Label>(dfgForm.ViewFormTable, "Room").Text == "Chiller", "the record's values");

                Edit(tpPlatform, dfgForm);
                Entry eRoom = Control<Entry>(dfgForm.FormTable, "Room");
                Assert.Equal("Chiller", eRoom.Text);
                eRoom.Text = "Freezer";
                Press(tpPlatform, dfgForm, "Save");
                // After an edit, Save returns to the view form rather than the main screen.
                tpPlatform.PageModel<FormViewPageModel>();
                TestPlatform.WaitUntil(() => Control<Label>(dfgForm.ViewFormTable, "Room").Text == "Freezer", "the saved values");
                Assert.Equal(new Dictionary<Guid, string> { [gRoom] = "Freezer" }, Stored(gTemps));

                TableView tvBefore = GeneratedForms.NavTable;
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Delete").Activate();
                // Two alerts come in turn, a confirmation and then "Deleted!", before the main
                // screen reloads.
                tpPlatform.WaitForAlert("Are you sure you want to remove?");
                tpPlatform.WaitForAlert("Deleted!");
                WaitForMain(tpPlatform, tvBefore);
                Assert.Empty(Records(GeneratedForms.Forms["Temps"]));
                FormGenResultHeader fgrhHeader = Local<FormGenResultHeader>().Single(h => h.ResultHeaderID == gRecord);
                // Deletion flags the header Deleted and not Uploaded and flags its result Deleted;
                // the rows themselves stay in SQLite.
                Assert.True(fgrhHeader.Deleted && !fgrhHeader.Uploaded);
                Assert.True(Local<FormGenResult>().Single(r => r.ResultsHeaderID == gRecord).Deleted);
            }
        }

        [Fact]
        public void AScanOfAFormsNameOpensItsEntryForm()
        {
            Guid gTemps = Guid.NewGuid();
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                LogIn(tsServer, tpPlatform, Form(gTemps, "Temps") + Field(gTemps, Guid.NewGuid(), "Room", ComponentTypeEnum.ShortString, typeof(string)));
                // A scan of a name that no form has raises an alert; the second scan, with a
                // trailing CR LF, still matches Temps.
                BarcodeScanner.Current.Scan("Swabs");
                tpPlatform.WaitForAlert("Form: Swabs not found!");
                BarcodeScanner.Current.Scan("Temps\r\n");
                tpPlatform.PageModel<FormPageModel>();
                Assert.Equal("Temps", GeneratedForms.CurrentForm.FormName);
                Assert.Same(GeneratedForms.CurrentForm.DataEntryFormView, ((ContentPage)tpPlatform.CurrentPage).Content);
                // A scanned form opens as a new record, not as an edit.
                Assert.False(GeneratedForms.CurrentForm.IsEdit);
            }
        }

        [Fact]
        public void DefaultValuesFillANewRecord()
        {
            Guid gForm = Guid.NewGuid();
            // Eight fields: seven with IsDefault = 1, one for each type, and Extra without it.
            Guid[] arrFields = Enumerable.Range(0, 8).Select(i => Guid.NewGuid()).ToArray();
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                LogIn(tsServer, tpPlatform, Form(gForm, "Defaults") + Field(gForm, arrFields[0], "Done", ComponentTypeEnum.Boolean, typeof(bool), "IsDefault = 1") +
                    Field(gForm, arrFields[1], "Qty", ComponentTypeEnum.Number, typeof(int), "IsDefault = 1") +
                    Field(gForm, arrFields[2], "Price", ComponentTypeEnum.Currency, typeof(decimal), "IsDefault = 1") +
                    Field(gForm, arrFields[3], "Level", ComponentTypeEnum.Decimal, typeof(double), "IsDefault = 1") +
                    Field(gForm, arrFields[4], "Day", ComponentTypeEnum.Date, typeof(DateTime), "IsDefault = 1") +
                    Field(gForm, arrFields[5], "At", ComponentTypeEnum.Time, typeof(TimeSpan), "IsDefault = 1") +
                    Field(gForm, arrFields[6], "Memo", ComponentTypeEnum.ShortString, typeof(string), "IsDefault = 1") +
                    Field(gForm, arrFields[7], "Extra", ComponentTypeEnum.Number, typeof(int)));
                // Read before opening so the default time can be bounded, from one second before
                // this moment up to now.
                DateTime dtOpened = DateTime.Now;
                DynamicFormGen dfgForm = OpenNew(tpPlatform, "Defaults");
                Grid gTable = dfgForm.FormTable;
                Assert.False(Control<SfCheckBox>(gTable, "Done").IsChecked);
                // The defaults for Number, Currency and Decimal come back as 0 typed as int,
                // decimal and double.
                Assert.Equal(new object[] { 0, 0m, 0d }, new[] { "Qty", "Price", "Level" }.Select(s => Control<SfNumericTextBox>(gTable, s).Value));
                Assert.Equal(dtOpened.Date, Control<DatePicker>(gTable, "Day").Date.Date);
                Assert.InRange(Control<TimePicker>(gTable, "At").Time, dtOpened.TimeOfDay.Add(TimeSpan.FromSeconds(-1)), DateTime.Now.TimeOfDay);
                // Memo's default is an empty string, while Extra, which has no IsDefault, has no
                // value at all.
                Assert.Equal(("", (object)null), (Control<Entry>(gTable, "Memo").Text, Control<SfNumericTextBox>(gTable, "Extra").Value));

                dfgForm = SaveToMain(tpPlatform, dfgForm);
                Dictionary<Guid, string> dicStored = Stored(gForm);
                // Stored as text: the bool as "False" and each number as "0".
                Assert.Equal(new[] { "False", "0", "0", "0" }, arrFields.Take(4).Select(g => dicStored[g]));
                // The date is stored as "yyyy-MM-dd " followed by a time, so only the date part is
                // compared.
                Assert.StartsWith(dtOpened.ToString("yyyy-MM-dd "), dicStored[arrFields[4]]);
                Assert.InRange(TimeSpan.Parse(dicStored[arrFields[5]]), dtOpened.TimeOfDay.Add(TimeSpan.FromSeconds(-1)), DateTime.Now.TimeOfDay);
                // Both the empty string and the missing number are stored as "".
                Assert.Equal(new[] { "", "" }, new[] { dicStored[arrFields[6]], dicStored[arrFields[7]] });
                DataRowView drvRecord = Records(dfgForm).Single();
                // In the grid, "" becomes DBNull for both the string and the number, while the
                // bool and the int read back typed.
                Assert.Equal(new object[] { false, 0, DBNull.Value, DBNull.Value }, new[] { 0, 1, 6, 7 }.Select(i => drvRecord[arrFields[i].ToString()]));
            }
        }

        [Fact]
        public void EachComponentsValueIsStoredAndReadBack()
        {
            Guid gForm = Guid.NewGuid();
            // Each label is also the key to its field's ID, and F below writes a field of this
            // form by its label.
            string[] arrLabels = { "Passed", "Grade", "Count", "Trays", "Cost", "Temp", "Weight", "Note", "Comments", "Product", "Made", "Checked", "Start", "Sign", "Report", "Site" };
            Dictionary<string, Guid> dicFields = arrLabels.ToDictionary(s => s, s => Guid.NewGuid());
            string F(string strLabel, ComponentTypeEnum ctType, Type tType, string strSet = null) => Field(gForm, dicFields[strLabel], strLabel, ctType, tType, strSet);
            // The file sits in its own temp directory so the whole directory can be removed at the
            // end.
            string strFile = Path.Combine(Directory.CreateTempSubdirectory("solmerex-").FullName, "report.pdf");
            File.WriteAllText(strFile, "lab report");
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                LogIn(tsServer, tpPlatform, Form(gForm, "Checks") + F("Passed", ComponentTypeEnum.Boolean, typeof(bool)) +
                    F("Grade", ComponentTypeEnum.RadioGroup, typeof(string), "RadioButtonLabels = 'A,B,C'") + F("Count", ComponentTypeEnum.Number, typeof(int)) +
                    F("Trays", ComponentTypeEnum.NumberUpDown, typeof(int), "StepValue = 2") + F("Cost", ComponentTypeEnum.Currency, typeof(decimal)) +
                    F("Temp", ComponentTypeEnum.Decimal, typeof(double)) + F("Weight", ComponentTypeEnum.DecimalUpDown, typeof(double), "StepValue = 0.5") +
                    F("Note", ComponentTypeEnum.ShortString, typeof(string)) + F("Comments", ComponentTypeEnum.LargeString, typeof(string)) +
                    F("Product", ComponentTypeEnum.AutoCompleteList, typeof(string),
                        "AutoCompleteListTableName = 'Product', AutoCompleteListTableField = 'fldProductCode', AutoCompleteListTableDisplayField = 'fldProductDescription'") +
                    F("Made", ComponentTypeEnum.Date, typeof(DateTime), "DateFormat = 'dd/MM/yyyy'") +
                    F("Checked", ComponentTypeEnum.DateTime, typeof(DateTime), "DateTimeFormat = 'dd/MM/yyyy HH:mm'") +
                    F("Start", ComponentTypeEnum.Time, typeof(TimeSpan)) + F("Sign", ComponentTypeEnum.Signature, typeof(byte[])) +
                    F("Report", ComponentTypeEnum.PDFFilePicker, typeof(string)) + F("Site", ComponentTypeEnum.Link, typeof(string)));
                DynamicFormGen dfgForm = OpenNew(tpPlatform, "Checks");
                Grid gTable = dfgForm.FormTable;
                Control<SfCheckBox>(gTable, "Passed").SendClicked();
                Control<RadioGroup>(gTable, "Grade").Children.OfType<SfRadioButton>().Single(r => r.Text == "B").SendClicked();
                Control<SfNumericTextBox>(gTable, "Count").Value = 7d;
                // Trays steps by 2 from 0, so two spins give 4; Weight steps by 0.5, so three
                // spins give 1.5.
                Control<SfNumericUpDown>(gTable, "Trays").SendSpinUp();
                Control<SfNumericUpDown>(gTable, "Trays").SendSpinUp();
                Control<SfNumericTextBox>(gTable, "Cost").Value = 12.5;
                Control<SfNumericTextBox>(gTable, "Temp").Value = 36.6;
                Enumerable.Range(0, 3).ToList().ForEach(i => Control<SfNumericUpDown>(gTable, "Weight").SendSpinUp());
                Control<Entry>(gTable, "Note").Text = "Clean";
                Control<Editor>(gTable, "Comments").Text = "All good";
                ComboBox cbProduct = Control<ComboBox>(gTable, "Product");
                // The list holds Product rows; picking P2 stores its description "Pasty", the
                // display field set for this field above.
                cbProduct.SendSuggestionSelected(cbProduct.DataSource.Cast<Product>().Single(p => p.fldProductCode == "P2"));
                Control<DatePicker>(gTable, "Made").Date = new DateTime(2024, 5, 6);
                Control<DateAndTimePicker>(gTable, "Checked").DatePicker.Date = new DateTime(2024, 5, 7);
                Control<DateAndTimePicker>(gTable, "Checked").TimePicker.Time = new TimeSpan(8, 30, 0);
                Control<TimePicker>(gTable, "Start").Time = new TimeSpan(6, 15, 0);
                Control<SignPad>(gTable, "Sign").SendStroke(new[] { new Point(1, 2), new Point(3, 4) });
                // A path that does not exist leaves the picker on its "FILE" caption; the real
                // file then sets the caption to its file name.
                Xamarin.Essentials.FilePicker.PickNext(strFile + ".gone");
                Control<MultiFilePicker>(gTable, "Report").SendClicked();
                Assert.Equal("FILE", Control<MultiFilePicker>(gTable, "Report").Text);
                Xamarin.Essentials.FilePicker.PickNext(strFile);
                Control<MultiFilePicker>(gTable, "Report").SendClicked();
                TestPlatform.WaitUntil(() => Control<MultiFilePicker>(gTable, "Report").Text == "report.pdf", "the picked file");
                // Opening the file with FileShare.None succeeds only if the app has let go of it
                // after the pick.
                File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
                Control<Entry>(gTable, "Site").Text = "https://example.org/lab";
                dfgForm = SaveToMain(tpPlatform, dfgForm);

                Dictionary<Guid, string> dicStored = Stored(gForm);
                // Each value is stored as text: the bool as "True", the radio choice by its label,
                // numbers in invariant form, dates and date-times as "yyyy-MM-dd HH:mm:ss" and the
                // time as "hh:mm:ss".
                Assert.Equal(new[] { "True", "B", "7", "4", "12.5", "36.6", "1.5", "Clean", "All good", "Pasty", "2024-05-06 00:00:00", "2024-05-07 08:30:00", "06:15:00" },
                    arrLabels.Take(13).Select(s => dicStored[dicFields[s]]));
                // The signature result is Base64 of text holding one stroke per line, with each
                // point as "x,y" and spaces between points; SignatureStrokes holds the same
                // strokes for DeserializeSignature.
                Assert.Equal("1,2 3,4" + Environment.NewLine, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(dicStored[dicFields["Sign"]])));
                Assert.Equal(new[] { new Point(1, 2), new Point(3, 4) }, SignPad.DeserializeSignature(Local<FormGenResult>().Single(r => r.FieldID == dicFields["Sign"]).SignatureStrokes).Single());
                Assert.Equal(("report.pdf", "https://example.org/lab"), (dicStored[dicFields["Report"]], dicStored[dicFields["Site"]]));
                // The picked file is recorded in FormGenResultFiles with its name, the ID of the
                // Report result and the path of a copy that still reads "lab report".
                FormGenResultFiles fgrfReport = Local<FormGenResultFiles>().Single(f => f.FormID == gForm);
                Assert.Equal(("report.pdf", Local<FormGenResult>().Single(r => r.FieldID == dicFields["Report"]).ResultID), (fgrfReport.ResultFileName, fgrfReport.ResultID));
                Assert.Equal("lab report", File.ReadAllText(fgrfReport.ResultFilePath));

                Grid gView = OpenView(tpPlatform, dfgForm).ViewFormTable;
                TestPlatform.WaitUntil(() => Control<Label>(gView, "Site").Text == "https://example.org/lab", "the record's values");
                Assert.True(Control<SfCheckBox>(gView, "Passed").IsChecked);
                // The view form shows dates through the field's DateFormat and DateTimeFormat
                // rather than the stored form, and shows every other type as a label.
                Assert.Equal(new[] { "B", "7", "4", "12.5", "36.6", "1.5", "Clean", "All good", "Pasty", "06/05/2024", "07/05/2024 08:30", "06:15:00" },
                    arrLabels.Skip(1).Take(12).Select(s => Control<Label>(gView, s).Text));
                // The signature is shown as an image, and the file as a single open button named
                // after it.
                Assert.True(Control<Image>(gView, "Sign").IsVisible);
                Assert.Equal("report.pdf", Control<MultiFileButtons>(gView, "Report").OpenFileButtons.Single().FileName);

                Edit(tpPlatform, dfgForm);
                gTable = dfgForm.FormTable;
                Assert.True(Control<SfCheckBox>(gTable, "Passed").IsChecked);
                Assert.True(Control<RadioGroup>(gTable, "Grade").Children.OfType<SfRadioButton>().Single(r => r.Text == "B").IsChecked);
                // Edit restores typed values: Count as int 7 even though 7d was set, Cost as
                // decimal and Temp as double.
                Assert.Equal(new object[] { 7, 12.5m, 36.6 }, new[] { "Count", "Cost", "Temp" }.Select(s => Control<SfNumericTextBox>(gTable, s).Value));
                Assert.Equal(new object[] { 4, 1.5 }, new[] { "Trays", "Weight" }.Select(s => Control<SfNumericUpDown>(gTable, s).Value));
                Assert.Equal(new[] { "Clean", "All good", "Pasty", "https://example.org/lab", "report.pdf" }, new[] { Control<Entry>(gTable, "Note").Text,
                    Control<Editor>(gTable, "Comments").Text, Control<ComboBox>(gTable, "Product").Text, Control<Entry>(gTable, "Site").Text, Control<MultiFilePicker>(gTable, "Report").Text });
                DateAndTimePicker dtpChecked = Control<DateAndTimePicker>(gTable, "Checked");
                Assert.Equal((new DateTime(2024, 5, 6), new DateTime(2024, 5, 7, 8, 30, 0), new TimeSpan(6, 15, 0)),
                    (Control<DatePicker>(gTable, "Made").Date, dtpChecked.DatePicker.Date + dtpChecked.TimePicker.Time, Control<TimePicker>(gTable, "Start").Time));
                SignPad spSign = Control<SignPad>(gTable, "Sign");
                // The strokes load into the pad after the form opens, so they are waited on.
                TestPlatform.WaitUntil(() => spSign.Strokes.Count() == 1, "the signature's strokes");
                Assert.Equal(new[] { new Point(1, 2), new Point(3, 4) }, spSign.Strokes.Single());
            }
            // Removes the temp directory and the file in it once the checks have passed.
            Directory.Delete(Path.GetDirectoryName(strFile), true);
        }

        [Fact]
        public void CombineFieldsFollowTheFieldsTheyCombine()
        {
            Guid gForm = Guid.NewGuid();
            string[] arrLabels = { "A1", "A2", "Sum", "B1", "B2", "Less", "C1", "C2", "Times", "D1", "D2", "Share", "E1", "E2", "Span", "F1", "F2", "Shift" };
            Dictionary<string, Guid> dicFields = arrLabels.ToDictionary(s => s, s => Guid.NewGuid());
            // Writes three fields from intFirst: two sources and a result whose DataCombine lists
            // both source IDs in order and whose DataCombineType picks the operation.
            string Trio(int intFirst, ComponentTypeEnum ctSource, Type tSource, ComponentTypeEnum ctResult, Type tResult, CombineEnum ceType)
            {
                Guid gA = dicFields[arrLabels[intFirst]], gB = dicFields[arrLabels[intFirst + 1]];
                return Field(gForm, gA, arrLabels[intFirst], ctSource, tSource) + Field(gForm, gB, arrLabels[intFirst + 1], ctSource, tSource) +
                    Field(gForm, dicFields[arrLabels[intFirst + 2]], arrLabels[intFirst + 2], ctResult, tResult, $"IsDataCombine = 1, DataCombine = '{gA},{gB}', DataCombineType = {(int)ceType}");
            }
            // An entry 40 days old is put in the debug log before login so that its removal can be
            // seen.
            SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
            scConnect.CreateTable<DebugLog>();
            scConnect.Insert(new DebugLog { Timestamp = DateTime.Now.AddDays(-40), Description = "Scanner jammed last month" });
            scConnect.Close();
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                LogIn(tsServer, tpPlatform, Form(gForm, "Sums") + Trio(0, ComponentTypeEnum.Number, typeof(int), ComponentTypeEnum.Number, typeof(int), CombineEnum.Addition) +
                    Trio(3, ComponentTypeEnum.Number, typeof(int), ComponentTypeEnum.Number, typeof(int), CombineEnum.Subtraction) +
                    Trio(6, ComponentTypeEnum.Decimal, typeof(double), ComponentTypeEnum.Decimal, typeof(double), CombineEnum.Multiplication) +
                    Trio(9, ComponentTypeEnum.Currency, typeof(decimal), ComponentTypeEnum.Currency, typeof(decimal), CombineEnum.Division) +
                    Trio(12, ComponentTypeEnum.Date, typeof(DateTime), ComponentTypeEnum.ShortString, typeof(string), CombineEnum.Difference) +
                    Trio(15, ComponentTypeEnum.Time, typeof(TimeSpan), ComponentTypeEnum.ShortString, typeof(string), CombineEnum.Difference));
                DynamicFormGen dfgForm = OpenNew(tpPlatform, "Sums");
                Grid gTable = dfgForm.FormTable;
                // IDs of the entries present before the edit, so only a new entry can match below.
                List<Guid> lstBefore = DebugLog.GetDebugLogs().Result.Select(l => l.LogsID).ToList();
                Control<SfNumericTextBox>(gTable, "A1").Value = 3d;
                // A2 is still empty: the sum fails, and the log gets it (and drops what is older than 30 days)
                TestPlatform.WaitUntil(() => DebugLog.GetDebugLogs().Result.Any(l => !lstBefore.Contains(l.LogsID) && l.StackTrace.Contains("SumFields")), "the failed sum in the log");
                List<DebugLog> lstLogs = DebugLog.GetDebugLogs().Result;
                DebugLog dlSum = lstLogs.First(l => !lstBefore.Contains(l.LogsID) && l.StackTrace.Contains("SumFields"));
                Assert.Equal("Object cannot be cast from DBNull to other types.", dlSum.Description);
                Assert.Contains("Description: Object cannot be cast from DBNull to other types.\n\nStackTrace: ", dlSum.Message());
                // GetDebugLogs returns its entries newest first.
                Assert.Equal(lstLogs.OrderByDescending(l => l.Timestamp).Select(l => l.LogsID), lstLogs.Select(l => l.LogsID));
                Assert.DoesNotContain(lstLogs, l => l.Description == "Scanner jammed last month");

                // Once both sources are set, each result follows them: 3+4=7, 10-4=6, 1.5*4=6 and
                // 10/4=2.5.
                foreach ((string strLabel, double dblValue) in new[] { ("A2", 4d), ("B1", 10d), ("B2", 4d), ("C1", 1.5), ("C2", 4d), ("D1", 10d), ("D2", 4d) })
                    Control<SfNumericTextBox>(gTable, strLabel).Value = dblValue;
                // Two days apart give "48:00", in total hours and minutes; 17:30 less 8:15 gives
                // "9:15".
                Control<DatePicker>(gTable, "E1").Date = new DateTime(2024, 5, 8, 0, 0, 0);
                Control<DatePicker>(gTable, "E2").Date = new DateTime(2024, 5, 6);
                Control<TimePicker>(gTable, "F1").Time = new TimeSpan(17, 30, 0);
                Control<TimePicker>(gTable, "F2").Time = new TimeSpan(8, 15, 0);
                // Each result keeps its type: int for Number, double for Decimal and decimal for
                // Currency.
                Assert.Equal(new object[] { 7, 6, 6d, 2.5m }, new[] { "Sum", "Less", "Times", "Share" }.Select(s => Control<SfNumericTextBox>(gTable, s).Value));
                Assert.Equal(new[] { "48:00", "9:15" }, new[] { "Span", "Shift" }.Select(s => Control<Entry>(gTable, s).Text));

                SaveToMain(tpPlatform, dfgForm);
                Dictionary<Guid, string> dicStored = Stored(gForm);
                // Stored results drop the types, giving "6" for the double and "2.5" for the
                // decimal.
                Assert.Equal(new[] { "7", "6", "6", "2.5", "48:00", "9:15" }, new[] { "Sum", "Less", "Times", "Share", "Span", "Shift" }.Select(s => dicStored[dicFields[s]]));
            }
        }

        [Fact]
        public void SearchBuildsTheFilterForEachColumnType()
        {
            Guid gForm = Guid.NewGuid();
            (string, ComponentTypeEnum, Type)[] arrFields = { ("Ok", ComponentTypeEnum.Boolean, typeof(bool)), ("Units", ComponentTypeEnum.Number, typeof(int)),
                ("Big", ComponentTypeEnum.Number, typeof(long)), ("Ph", ComponentTypeEnum.Decimal, typeof(double)), ("Cost", ComponentTypeEnum.Currency, typeof(decimal)),
                ("Taken", ComponentTypeEnum.DateTime, typeof(DateTime)), ("At", ComponentTypeEnum.Time, typeof(TimeSpan)), ("Name", ComponentTypeEnum.ShortString, typeof(string)) };
            Dictionary<string, Guid> dicFields = arrFields.ToDictionary(f => f.Item1, f => Guid.NewGuid());
            (Guid, string)[] Results(params string[] arrResults) => arrFields.Select((f, i) => (dicFields[f.Item1], arrResults[i])).ToArray();
            // The first record's name holds a quote and its Big value is beyond int range, which
            // exercises escaping and long columns.
            Guid gFirst = AddRecord(gForm, Results("True", "5", "9000000000", "6.5", "12.5", "2024-05-06 07:08:09", "01:02:03", "O'Brien"));
            AddRecord(gForm, Results("False", "6", "1", "7", "3", "2024-05-07 00:00:00", "04:05:06", "Smith"));
            using (TestServer tsServer = new TestServer())
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                LogIn(tsServer, tpPlatform, Form(gForm, "Lab") + string.Concat(arrFields.Select(f => Field(gForm, dicFields[f.Item1], f.Item1, f.Item2, f.Item3))));
                DynamicFormGen dfgForm = GeneratedForms.Forms["Lab"];
                DataRowView drvFirst = Records(dfgForm).Single(r => (Guid)r["ID"] == gFirst);
                // Each grid column is typed by the field's FieldType, from bool through string, so
                // 9000000000 reads back as a long.
                Assert.Equal(new object[] { true, 5, 9000000000L, 6.5, 12.5m, new DateTime(2024, 5, 6, 7, 8, 9), new TimeSpan(1, 2, 3), "O'Brien" },
                    arrFields.Select(f => drvFirst[dicFields[f.Item1].ToString()]));

                dfgForm.SearchTextField.Text = "Smith";
                // With no column chosen the query is empty and both records stay.
                Assert.Equal(("", 2), (dfgForm.FilterQuery("Smith", "OR"), Records(dfgForm).Count));
                (string, string, string, int)[] arrSearches = { ("Ok", "true", "[{0}] = 1", 1), ("Units", "5", "[{0}] = 5", 1), ("Units", "five", "", 2),
                    ("Big", "9000000000", "[{0}] = 9000000000", 1), ("Ph", "6.5", "[{0}] = 6.5", 1), ("Cost", "12.5", "[{0}] = 12.5", 1),
                    ("Taken", "2024-05-06 07:08:09", "[{0}] = #05/06/2024 07:08:09#", 1), ("Name", "o'b", "[{0}] like '%o''b%'", 1),
                    ("Name", "50%", "[{0}] like '%50[%]%'", 0), ("ID", gFirst.ToString(), "[{0}] = '" + gFirst + "'", 1) };
                // Each case picks a column, types text, and checks both the query and the rows
                // left. Numbers and bools become equality tests, and text that does not parse
                // ("five") gives no filter. Dates are written as #MM/dd/yyyy HH:mm:ss#. Strings
                // use like, with ' doubled and % bracketed so it matches literally. ID is compared
                // as a quoted string.
                foreach ((string strLabel, string strText, string strQuery, int intCount) in arrSearches)
                {
                    // The record ID column is named "ID", while field columns are named by the
                    // field's ID.
                    string strColumn = strLabel == "ID" ? "ID" : dicFields[strLabel].ToString();
                    dfgForm.FilterColumns.SendSuggestionSelected(strColumn);
                    dfgForm.SearchTextField.Text = strText;
                    Assert.Equal((string.Format(strQuery, strColumn), intCount), (dfgForm.FilterQuery(strText, "OR"), Records(dfgForm).Count));
                }
                // QueryGenerator also pads a short time such as "1:2:3" to '01:02:03'.
                Assert.Equal("[At] = '01:02:03'", dfgForm.QueryGenerator("At", typeof(TimeSpan), "1:2:3"));

                // on a device that writes 6,5 and 06.05.2024 the filter still holds what the grid reads
                CultureInfo ciDevice = CultureInfo.CurrentCulture;
                // Under de-DE the text is read with comma decimals and day-first dates, and the
                // query is still written in invariant form.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    foreach ((string strLabel, string strText, string strQuery) in new[] { ("Ph", "6,5", "[{0}] = 6.5"), ("Cost", "12,5", "[{0}] = 12.5"),
                        ("Taken", "06.05.2024 07:08:09", "[{0}] = #05/06/2024 07:08:09#") })
                    {
                        dfgForm.FilterColumns.SendSuggestionSelected(dicFields[strLabel].ToString());
                        dfgForm.SearchTextField.Text = strText;
                        Assert.Equal((string.Format(strQuery, dicFields[strLabel]), 1), (dfgForm.FilterQuery(strText, "OR"), Records(dfgForm).Count));
                    }
                }
                finally
                {
                    // Restored in finally so that a failing assert still leaves the culture as it
                    // was for later tests.
                    CultureInfo.CurrentCulture = ciDevice;
                }
            }
        }
    }
}
