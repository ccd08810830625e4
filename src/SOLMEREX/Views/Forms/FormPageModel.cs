namespace SOLMEREX.Views.Forms
{
    public class FormPageModel : BasePageModel
    {
    }

    public class FormViewPageModel : BasePageModel
    {
    }
}
