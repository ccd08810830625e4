// The host's part of the app, what the Android head does and no more: it initialises Forms, creates the App,
// shows its main page, answers its alerts the way a platform does (the user dismisses each one), and hands it
// the platform service that closes the app, and asks once for an update when an update server is given.
// It prints what is on screen and stops.
using System;
using System.Linq;
using SOLMEREX;
using SOLMEREX.Helpers;
using SOLMEREX.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public class AndroidMethods : IAndroidMethods
    {
        public void CloseApp()
        {
            Console.WriteLine("CloseApp");
            Environment.Exit(0);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            Forms.Init();
            DependencyService.Register<IAndroidMethods, AndroidMethods>();
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Program), Page.AlertSignalName, (p, a) =>
            {
                Console.WriteLine("Alert: " + a.Title + ": " + a.Message + " [" + a.Cancel + "]");
                a.SetResult(false);
            });

            App appApp = new App();
            appApp.SendStart();
            if (Existco.AndroidUpdate.UpdateManager.UpdateCapable)
                Existco.AndroidUpdate.UpdateManager.CheckForUpdates().Wait();

            Page pgShown = ((NavigationPage)appApp.MainPage).CurrentPage;
            Console.WriteLine("Page: " + pgShown.GetType().FullName);
            Console.WriteLine("Title: " + pgShown.Title);
            Console.WriteLine("Toolbar: " + string.Join(", ", pgShown.ToolbarItems.Select(t => t.Text)));
            Console.WriteLine("Licence: " + LicensingData.Licensing.LicenseState + " (" + (pgShown.BindingContext as SOLMEREX.Views.BasePageModel)?.LicenseState + ")");
        }
    }
}
