/*
 * Settings page code-behind that forwards taps on vcErrorLogs to the bound page model's error-logs
 * command.
 */
using FreshMvvm;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseSettingsPage
    {
        public SettingsPage()
		{
			InitializeComponent();

            vcErrorLogs.Tapped += (s,e) => { ViewModel.ErrorLogsCommand.Execute(null);  } ;

        }

        /// <summary>
        /// Casts on each access, so BindingContext must already be a SettingsPageModel when a tap
        /// arrives.
        /// </summary>
        public SettingsPageModel ViewModel => (SettingsPageModel)BindingContext;

    }
}
