// Stand-in for Existco.Licensing (not the real package). The real library asks Existco's licence server;
// that server is not rebuilt here, and this stand-in answers for it the one way it can: it always
// refuses. No key activates, and nothing makes the state Licensed or Trial.
//
// States: the state is Unhandled, the state the real library reports while no licence has been handled
// for this device, and no answer of this server ever changes it: CheckLicenseAsync finds no licence,
// ActivateLicenseAsync refuses every key with ServerLicenseNotFound (LicensePage shows "Invalid license
// key"), DeleteLicenseAsync has nothing to delete, so LicenseUpdated is never raised.
// BasePageModel.UpdateLicenseState takes its default branch for it ("Error invalid License state!",
// LicenseActive and LoginActive false).
using System;
using System.Threading.Tasks;

namespace Existco.Licensing
{
    public enum LicenseStatus
    {
        Unhandled,
        Unlicensed,
        Trial,
        Licensed,
        Expired
    }

    public enum ResultStatus
    {
        LicenseActivated,
        LicenseNoFreeSeatsAvailable,
        LicenseExpired,
        ServerLicenseNotFound
    }

    public class Licensing
    {
        public event EventHandler LicenseUpdated;

        public LicenseStatus LicenseState { get; } = LicenseStatus.Unhandled;

        // No licence, so no expiry.
        public DateTime ExpiryUTC
        {
            get { return DateTime.MinValue; }
        }

        public bool ExpiryUnlimited
        {
            get { return false; }
        }

        // The licence file, product, device and public key would go to the licence server with each
        // request; there is no server, so nothing here keeps them.
        public void Initialize(string licenseFile, Guid productId, string deviceName, string deviceDescription, string publicKey)
        {
        }

        public Task CheckLicenseAsync()
        {
            return Task.CompletedTask;
        }

        public Task<ResultStatus> ActivateLicenseAsync(string licenseKey)
        {
            return Task.FromResult(ResultStatus.ServerLicenseNotFound);
        }

        public Task DeleteLicenseAsync()
        {
            return Task.CompletedTask;
        }

        // Writes the licence file of an activated licence; none is ever activated, so there is nothing to write.
        public void Save()
        {
        }
    }
}
