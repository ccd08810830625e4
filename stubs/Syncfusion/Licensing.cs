// Stand-in for the Syncfusion.Licensing package (not the real one).
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        // The real provider checks the key and unlocks the controls. This stand-in validates nothing and
        // unlocks nothing: the call is a no-op, and no control here asks for a licence.
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
