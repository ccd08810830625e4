using System;
using SOLMEREX.Form_Creator;
using static SOLMEREX.Form_Creator.DynamicFormGen;

namespace SOLMEREX.Views.Forms
{
    public class FormPageModel : BasePageModel
    {
        public const string EDIT_RECORD = "Edit";

        // The entry form of the current form: a new record, or the selected one when opened to edit it
        public override async void Init(object initData)
        {
            base.Init(initData);
            DynamicFormGen dfgForm = GeneratedForms.CurrentForm;
            // Only the string "Edit" opens the form in edit mode. Null, true or any other value
            // starts a new record.
            dfgForm.IsEdit = EDIT_RECORD.Equals(initData);
            if (!dfgForm.IsEdit)
                dfgForm.NewRecord();

            // The form is laid out before SetEntryData fills it with values.
            dfgForm.SetUpDataEntryForm();
            dfgForm.SetEntryForm();
            await dfgForm.SetEntryData();
        }
    }

    public class FormViewPageModel : BasePageModel
    {
        // The view form of the selected record and its files; its Edit button opens the entry form with the record's values
        public override async void Init(object initData)
        {
            base.Init(initData);
            DynamicFormGen dfgForm = GeneratedForms.CurrentForm;
            // Registered before the view is built, so the view's Edit button raises
            // DataEdit_Click.
            dfgForm.SetEditEventHandler(DataEdit_Click);
            await dfgForm.GetFiles();
            dfgForm.SetUpDataViewForm();
            dfgForm.SetViewForm();
            dfgForm.SetViewData();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Reloads the values each time the page reappears, such as after returning from the
            // entry form.
            GeneratedForms.CurrentForm.SetViewData();
        }

        private async void DataEdit_Click(object sender, FormGenArgs e)
        {
            ScreenLoading("Loading...");
            try
            {
                await CoreMethods.PushPageModel<FormPageModel>(FormPageModel.EDIT_RECORD);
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
    }
}
