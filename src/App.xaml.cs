/*
 * Sets up the app at startup. It initialises licensing, registers the Syncfusion license, installs
 * the custom page mapper and builds a login and a main navigation container. It shows the main
 * container only when the license state is Unhandled or Licensed and an operator is stored;
 * otherwise it shows login. It then copies the sync interval into the shared background task and
 * listens for update notifications.
 */
using System;
using Xamarin.Forms;
using FreshMvvm;
using SOLMEREX.Views.Menus;
using Syncfusion.Licensing;
using SOLMEREX.Helpers;
using Existco.AndroidUpdate;

namespace SOLMEREX
{
    public partial class App : Application { 
        public App()
        {
            InitializeComponent();
            LicensingData.Init();
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            MainPage = new MainPage();
            // The mapper is installed before the ResolvePageModel calls below so that those
            // resolutions use it to find each model's page.
            FreshPageModelResolver.PageModelMapper = new MyFreshPageModelMapper();

            var loginPage = FreshPageModelResolver.ResolvePageModel<LoginPageModel>();
            var mainPage = FreshPageModelResolver.ResolvePageModel<MainPageModel>();
            var container = new FreshNavigationContainer(loginPage, MyNavigationContainerNames.LoginContainer);
            var mainContainer = new FreshNavigationContainer(mainPage, MyNavigationContainerNames.MainContainer);     

            // A stored operator is only honoured with a usable license. Any other license state
            // falls to the login container even when an operator is saved.
            if ((LicensingData.Licensing.LicenseState == Existco.Licensing.LicenseStatus.Unhandled) || (LicensingData.Licensing.LicenseState == Existco.Licensing.LicenseStatus.Licensed))
            {
                if(AppSettings.Operator != null)
                    Application.Current.MainPage = mainContainer;
                else
                    Application.Current.MainPage = container;
            }
            else
            {
                Application.Current.MainPage = container;
            }

            // This only sets the sync period, for example 15 minutes when SyncIntervalMinutes is
            // 15. It does not start the task.
            BackgroundTask.Instance.SessionDuration = TimeSpan.FromMinutes(AppSettings.SyncIntervalMinutes);

            UpdateManager.UpdateAvailable += UpdateManager_UpdateAvailable;
        }

        /// <summary>
        /// Asks the user on the current main page. Answering Yes pushes the update page onto that
        /// page's navigation stack.
        /// </summary>
        async void UpdateManager_UpdateAvailable()
        {
            if (!AppSettings.HasPromptedForUpdate)
            {
                if (await Current.MainPage.DisplayAlert("Alert", "There is an update available! Do you wish to install?", "Yes", "No"))
                {
                    await Current.MainPage.Navigation.PushAsync(new UpdateUIPage());
                }
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
