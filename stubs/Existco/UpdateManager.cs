// Stand-in for Existco.AndroidUpdate (not the real package). The real UpdateManager asks Existco's update
// server for a newer APK and installs it. Here the update server is a text file holding the one version it
// offers, named by the host in the EXISTCO_UPDATE_SERVER environment variable; with none named, UpdateManager
// cannot update (UpdateCapable false). The install-permission screen is the device's: showing it grants the
// permission. UpdateUIPage is a plain page.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Existco.AndroidUpdate
{
    public static class UpdateManager
    {
        private static bool m_blnInstallPermission;

        public static event Action UpdateAvailable;

        private static string ServerFile
        {
            get { return Environment.GetEnvironmentVariable("EXISTCO_UPDATE_SERVER"); }
        }

        public static bool UpdateCapable
        {
            get { return Device.RuntimePlatform == Device.Android && !string.IsNullOrEmpty(ServerFile); }
        }

        public static Task<bool> CheckForUpdates()
        {
            bool blnNewer = Version.Parse(File.ReadAllText(ServerFile).Trim()) > Version.Parse(AppInfo.VersionString);
            if (blnNewer)
                UpdateAvailable?.Invoke();
            return Task.FromResult(blnNewer);
        }

        public static bool HasInstallPermission()
        {
            return m_blnInstallPermission;
        }

        public static void ShowInstallPermissionScreen()
        {
            m_blnInstallPermission = true;
        }
    }

    public class UpdateUIPage : ContentPage
    {
    }
}
