/*
 * Login page that loads its compiled XAML, puts a simple toolbar title in the navigation bar, and
 * exposes its binding context as a typed view model.
 */
using SOLMEREX.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BaseInitialPage
    {
        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetTitleView(this, new Controls.ToolBarSimpleTitle());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// The cast throws if BindingContext is set to another type; a null context yields null.
        /// </summary>
        public LoginPageModel ViewModel => (LoginPageModel)BindingContext;
    }
}
