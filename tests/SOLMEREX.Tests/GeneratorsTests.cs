/*
 * Drives form-building helpers directly, without starting the app: FormGen over attributed model
 * objects, DynamicFormGen's picker and web view, QuestionGen's questions and forms, DynamicClass,
 * and the copy from a DataRow into an object. Each test builds its subject, changes a control or
 * property, and then checks the bound model, the rendered text or the stored rows. The FormGen
 * test shares one temporary SQLite file across its three forms, so the Cook rows inserted there
 * are the ones List later returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SOLMEREX.Form_Creator;
using SOLMEREX.Models;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;

namespace SOLMEREX.Tests
{
    // The older generators and models that no screen starts yet (FormGen with the attributed models, QuestionGen,
    // DynamicClass, the DataRow copy), with the faults their rules had.
    public class GeneratorsTests
    {
        // The control FormGen built under a field's label
        private static T Control<T>(FormGen fgForm, string strLabel)
        {
            // Finds the one Grid whose first child is a Label with the given text and returns that
            // Grid's one child of type T. Single throws when no row or more than one row matches,
            // or when the row holds no T or more than one, so a renamed label makes the test fail
            // at once.
            return fgForm.FormTable.Children.Cast<Grid>().Single(g => (g.Children.FirstOrDefault() as Label)?.Text == strLabel).Children.OfType<T>().Single();
        }

        [Fact]
        public void FormGenBindsItsControlsListsEachRowAndSavesAnEditOnce()
        {
            // A new file name on each run keeps the Insert counts and the single listed Cook clear
            // of rows left by earlier runs.
            string strDatabase = Path.Combine(Path.GetTempPath(), "solmerex-formgen-" + Guid.NewGuid().ToString("N") + ".db");
            InternalAudit iaAudit = new InternalAudit();
            FormGen fgAudit = new FormGen(iaAudit, strDatabase);
            fgAudit.SetUpDataEntryForm();
            // Ticking the checkbox must change the model's property, so the binding writes from
            // the control back into the object.
            Control<SfCheckBox>(fgAudit, "Vehicle").IsChecked = true;
            Assert.True(iaAudit.Vehicle);

            // HoldingTime is worked out from the two CCP times: 07:00 to 08:30 gives "01:30".
            Cook cCook = new Cook { StartCCP_70C = new DateTime(2024, 5, 6, 7, 0, 0), EndCCP_70C = new DateTime(2024, 5, 6, 8, 30, 0) };
            Assert.Equal("01:30", cCook.HoldingTime);
            FormGen fgCook = new FormGen(cCook, strDatabase);
            fgCook.SetUpDataEntryForm();
            // The picker's Content is a StackLayout whose Entry shows the value in the 12-hour
            // dd/MM/yyyy hh:mm:ss tt form.
            StackLayout slPicker = (StackLayout)Control<FormGen.DateTimePicker>(fgCook, "Start CCP @ 70C").Content;
            Assert.Equal(cCook.StartCCP_70C.ToString("dd/MM/yyyy hh:mm:ss tt"), slPicker.Children.OfType<Entry>().Single().Text);

            // Both Inserts must report one row, and List must then hold only the same Cook
            // instance, so saving after an edit does not list a second record.
            Assert.Equal(1, fgCook.Insert().Result);
            cCook.CookNumber = 2;
            Assert.Equal(1, fgCook.Insert().Result);
            Assert.Same(cCook, fgCook.List.Single());

            fgCook.SetUpListView(null);
            // Each CreateContent call must build a new view, so list rows do not share one cell.
            Assert.NotSame(fgCook.ListView.ItemTemplate.CreateContent(), fgCook.ListView.ItemTemplate.CreateContent());
            // Convert writes the bytes to a file and returns its path, and reading that file back
            // must give the same four bytes.
            string strChart = (string)new FormGen.ByteToUriConverter().Convert(new byte[] { 37, 80, 68, 70 }, typeof(string), null, null);
            Assert.Equal(new byte[] { 37, 80, 68, 70 }, File.ReadAllBytes(strChart));

            FormGen fgTimes = new FormGen(new TimeRecording(), strDatabase);
            fgTimes.SetUpDataGridView(null);
            // The TimeNeeded column must be built as a text column in the grid.
            Assert.IsType<GridTextColumn>(fgTimes.DataGrid.Columns.Single(c => c.MappingName == nameof(TimeRecording.TimeNeeded)));
        }

        [Fact]
        public void DynamicFormGenPickerAndWebViewShowTheirBoundValues()
        {
            Label lSource = new Label { Text = "https://example.org/chart.pdf" };
            DynamicFormGen.CustomWebView cwvView = new DynamicFormGen.CustomWebView();
            // Binding UriProperty to a label's Text must push the URL into Source as a
            // UrlWebViewSource.
            cwvView.SetBinding(DynamicFormGen.CustomWebView.UriProperty, new Binding("Text", source: lSource));
            Assert.Equal("https://example.org/chart.pdf", ((UrlWebViewSource)cwvView.Source).Url);

            // StringFormat is set first, and then the DateTime, which must render in the picker's
            // Label using that 24-hour format.
            DynamicFormGen.DateTimePicker dtpPicker = new DynamicFormGen.DateTimePicker { StringFormat = "dd/MM/yyyy HH:mm" };
            dtpPicker.DateTime = new DateTime(2024, 5, 6, 7, 8, 0);
            Assert.Equal("06/05/2024 07:08", ((StackLayout)dtpPicker.Content).Children.OfType<Label>().Single().Text);
        }

        [Fact]
        public void QuestionGenShowsStoredAnswersAndBuildsItsForms()
        {
            QuestionGen.Question qWho = new QuestionGen.Question { QuestionTypeName = QuestionGen.QuestionTypeEnum.AutoCompleteList, QuestionAnswer = "Bob" };
            // A stored answer must show as the auto-complete's text when the component is built.
            Assert.Equal("Bob", ((Grid)qWho.CreateComponent(0).View).Children.OfType<SfAutoComplete>().Single().Text);
            // On a disabled Boolean question, a click on the checkbox must leave QuestionAnswer
            // false.
            QuestionGen.Question qDone = new QuestionGen.Question { QuestionTypeName = QuestionGen.QuestionTypeEnum.Boolean, Enabled = false };
            ((Grid)qDone.CreateComponent(0).View).Children.OfType<SfCheckBox>().Single().SendClicked();
            Assert.Equal(false, qDone.QuestionAnswer);

            // A form with one empty procedure must still build, with only the question Table
            // inside the scroll view's grid and some content in the bottom area.
            QuestionGen qgEmpty = new QuestionGen("Audit");
            qgEmpty.ProcedureList.Add(new QuestionGen.Procedure());
            qgEmpty.SetUpForm();
            Assert.Same(qgEmpty.Table, ((Grid)((ScrollView)qgEmpty.MiddleContentView.Content).Content).Children.Single());
            Assert.NotNull(qgEmpty.BottomContentView.Content);

            // Building from model types must give one procedure with one group per type, named
            // after the type and kept in list order, and each group must have its own Questions
            // collection.
            QuestionGen qgModels = new QuestionGen("Audits", new List<Type> { typeof(Cook), typeof(Machinery) });
            List<QuestionGen.Group> lstGroups = qgModels.ProcedureList.Single().Groups.ToList();
            Assert.Equal(new[] { "Cook", "Machinery" }, lstGroups.Select(g => g.GroupName));
            Assert.NotSame(lstGroups[0].Questions, lstGroups[1].Questions);
        }

        [Fact]
        public void DynamicClassAndTheRowCopyTakeNullsAndDerivedValues()
        {
            // A string field must accept null after it held a value, and an object field must
            // accept any value. Assigning an int to the string field throws Exception, and reading
            // an undeclared member fails in runtime binding.
            dynamic dcRecord = new DynamicClass(new List<DynamicClass.Field> { new DynamicClass.Field("Note", typeof(string)), new DynamicClass.Field("Value", typeof(object)) });
            dcRecord.Note = "first";
            dcRecord.Note = null;
            dcRecord.Value = "text";
            Assert.Equal((null, "text"), ((string)dcRecord.Note, (object)dcRecord.Value));
            Assert.Throws<Exception>(() => dcRecord.Note = 5);
            Assert.Throws<Microsoft.CSharp.RuntimeBinder.RuntimeBinderException>(() => dcRecord.Missing);

            DataTable dtOperators = new DataTable();
            dtOperators.Columns.Add(nameof(Operator.fldOperatorCode), typeof(int));
            dtOperators.Columns.Add(nameof(Operator.fldOperatorName), typeof(string));
            dtOperators.Columns.Add(nameof(Operator.fldOperatorPassword), typeof(string));
            // The password column is DBNull, and the object's password starts as "old". The copy
            // must overwrite it with null rather than leave it unchanged.
            DataRow drOperator = dtOperators.Rows.Add(12, "Bob", DBNull.Value);
            Operator oOperator = new Operator { fldOperatorPassword = "old" };
            Extensions.DataRowExtensions.DataRowToObject(drOperator, oOperator);
            Assert.Equal((12, "Bob", null), (oOperator.fldOperatorCode, oOperator.fldOperatorName, oOperator.fldOperatorPassword));
        }
    }
}
