/*
 * Shows a license page whose model takes a license key and activates it through the shared
 * licensing object. TestSaveCommand runs TestLicenseKey, which removes a current license before
 * activating the new key and saves only when activation succeeds. The license-updated handler
 * stays subscribed only while the page is visible.
 */
using Existco.Licensing;
using SOLMEREX.Helpers;
using static SOLMEREX.Form_Creator.DynamicFormGen;
using SOLMEREX.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Views.Licensing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensePage : BaseLicensePage
    {
        public LicensePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the inherited ViewModel by casting BindingContext; this gives null when no context
        /// is set and throws if the context is another type.
        /// </summary>
        public new LicensePageModel ViewModel
        {
            get { return (LicensePageModel)BindingContext; }
        }
    }
    public class LicensePageModel : BasePageModel
    {
        private string m_strLicenseKey = "";
        public string LicenseKey
        {
            get { return m_strLicenseKey; }
            set
            {
                m_strLicenseKey = value;
                RaisePropertyChanged("LicenseKey");
            }
        }
        /// <summary>
        /// Runs from a Command as async void, so it handles every exception itself; an exception
        /// escaping here could not be awaited or caught by the caller.
        /// </summary>
        private async void TestLicenseKey()
        {
            try
            {
                ScreenLoading("Checking...");
                if (!string.IsNullOrWhiteSpace(LicenseKey))
                {
                    // A licensed state is cleared first, so activating a new key replaces the old
                    // license instead of adding to it.
                    if (LicensingData.Licensing.LicenseState == LicenseStatus.Licensed)
                        await LicensingData.Licensing.DeleteLicenseAsync();

                    var rsResult = await LicensingData.Licensing.ActivateLicenseAsync(LicenseKey);

                    // Only these four results are handled; any other result ends the check with no
                    // message and nothing saved.
                    switch (rsResult)
                    {
                        case ResultStatus.LicenseActivated:
                            // Saving happens only after a successful activation, so a rejected key
                            // leaves nothing stored.
                            LicensingData.Licensing.Save();
                            break;
                        case ResultStatus.LicenseNoFreeSeatsAvailable:
                            await Alert("License Key", "There are no free seats for this license key", "OK");
                            break;
                        case ResultStatus.LicenseExpired:
                            await Alert("License Key", "This license key has expired", "OK");
                            break;
                        case ResultStatus.ServerLicenseNotFound:
                            await Alert("License Key", "Invalid license key", "OK");
                            break;
                    }
                }
                else
                    await Alert("License Key", "License Key is empty!", "OK");
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
                DebugLog.ManageExceptions(ex);

            }
            finally
            {
                // Closes the "Checking..." indicator on every path, including the empty-key alert
                // and exceptions.
                ScreenFinished();
            }
        }

        public Command TestSaveCommand { get; }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // Paired with the unsubscribe in ViewIsDisappearing, so each visible period has
            // exactly one subscription; the state is refreshed at once rather than waiting for the
            // next update event.
            LicensingData.Licensing.LicenseUpdated += m_lLicensing_LicenseUpdated;
            UpdateLicenseState();
        }
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            LicensingData.Licensing.LicenseUpdated -= m_lLicensing_LicenseUpdated;
        }

        public LicensePageModel()
        {
            TestSaveCommand = new Command(TestLicenseKey);
        }
    }
}
