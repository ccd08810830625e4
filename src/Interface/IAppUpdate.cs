/*
 * Declares platform app updating: a capability flag, the package name and version, and an install
 * step that takes APK bytes.
 */
namespace SOLMEREX.Interface
{
    public interface IAppUpdate
    {
        bool UpdateCapable { get; }
        string GetPackageName();
        int GetPackageVersion();
        void DoUpdate(byte[] abytApk);
    }
}
