// Stand-in for Existco.Licensing (not the real package). The real library asks Existco's licence server;
// that server is not rebuilt here, and this stand-in answers for it the one way it can: it always
// refuses. No key activates, and nothing makes the state Licensed or Trial.
//
// States: before any check the state is Unhandled, the "not known yet" state the real library reports
// before it has an answer. CheckLicenseAsync, ActivateLicenseAsync and DeleteLicenseAsync each end with
// the answer "not licensed", LicenseStatus.Unlicensed, which comes back asynchronously as a server's
// answer does, and raise LicenseUpdated when that changes the state. So once LicensingData.Init's check
// has its answer the state is Unlicensed and BasePageModel.UpdateLicenseState takes its default branch
// ("Error invalid License state!", LicenseActive and LoginActive false). ActivateLicenseAsync answers
// ServerLicenseNotFound, which LicensePage shows as "Invalid license key".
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

        public LicenseStatus LicenseState { get; private set; } = LicenseStatus.Unhandled;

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

        public async Task CheckLicenseAsync()
        {
            await Task.Yield();
            SetState(LicenseStatus.Unlicensed);
        }

        public async Task<ResultStatus> ActivateLicenseAsync(string licenseKey)
        {
            await Task.Yield();
            SetState(LicenseStatus.Unlicensed);
            return ResultStatus.ServerLicenseNotFound;
        }

        public async Task DeleteLicenseAsync()
        {
            await Task.Yield();
            SetState(LicenseStatus.Unlicensed);
        }

        // Writes the licence file of an activated licence; none is ever activated, so there is nothing to write.
        public void Save()
        {
        }

        private void SetState(LicenseStatus lsState)
        {
            if (LicenseState != lsState)
            {
                LicenseState = lsState;
                LicenseUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
