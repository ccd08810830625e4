/*
 * Code-behind for the upload data page: it loads its compiled XAML and exposes its binding context
 * cast to UploadDataPageModel.
 */
namespace SOLMEREX.Views.Settings
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadDataPage: BaseInitialPage
    {
        public UploadDataPage()
        {
            InitializeComponent();
        }

        public UploadDataPageModel ViewModel => (UploadDataPageModel)BindingContext;
    }
}
