/*
 * Pages showing the current generated form, one its entry view, the other its data view and delete
 * toolbar item; each reads CurrentForm once, when constructed.
 */
using SOLMEREX.Form_Creator;

namespace SOLMEREX.Views.Forms
{
    public class FormPage : BaseFormPage
    {
        public FormPage()
        {
            Content = GeneratedForms.CurrentForm.DataEntryFormView;
        }
    }

    public class FormViewPage : BaseFormPage
    {
        public FormViewPage()
        {
            Content = GeneratedForms.CurrentForm.DataViewFormView;
            this.ToolbarItems.Add(GeneratedForms.CurrentForm.DataViewDeleteToolbarItem);
        }
    }
}
