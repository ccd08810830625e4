// Stand-in for Existco.AndroidUpdate (not the real package). The real UpdateManager asks Existco's update
// server for a newer APK and installs it; there is no update server here, so UpdateManager says it cannot
// update (UpdateCapable false), finds no update and never raises UpdateAvailable. UpdateUIPage is a plain page.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Existco.AndroidUpdate
{
    public static class UpdateManager
    {
        public static event Action UpdateAvailable;

        public static bool UpdateCapable
        {
            get { return false; }
        }

        public static Task<bool> CheckForUpdates()
        {
            return Task.FromResult(false);
        }

        public static bool HasInstallPermission()
        {
            return false;
        }

        public static void ShowInstallPermissionScreen()
        {
        }
    }

    public class UpdateUIPage : ContentPage
    {
    }
}
