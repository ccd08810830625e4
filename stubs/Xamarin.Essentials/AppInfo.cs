// Stand-in for Xamarin.Essentials AppInfo and VersionTracking (not the real package): the app's version
// is the version of the app's own assembly, the one that holds SOLMEREX.App when it is loaded, else the
// entry assembly.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString
        {
            get { return AppAssembly().GetName().Version.ToString(3); }
        }

        internal static Assembly AppAssembly()
        {
            foreach (Assembly aAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (aAssembly.GetType("SOLMEREX.App", false) != null)
                    return aAssembly;
            }
            return Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly;
        }
    }

    public static class VersionTracking
    {
        // The real Track() keeps a history of versions in the device's preferences; nothing here reads
        // that history, so there is nothing to keep.
        public static void Track()
        {
        }

        public static string CurrentVersion
        {
            get { return AppInfo.VersionString; }
        }
    }
}
