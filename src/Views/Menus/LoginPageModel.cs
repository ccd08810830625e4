/*
 * Logs an operator in by checking a numeric code and a password against the Operator table in the
 * local SQLite database. LoginCommand runs Login, which first confirms the table has rows, then
 * validates the input, finds the operator by code and compares passwords. On a match it stores the
 * operator in AppSettings and replaces the root navigation with the main container. Init sets up
 * the hardware scanner before the customer license. Appearing and disappearing pair the
 * license-update subscription with ending and restarting sync.
 */
using SOLMEREX.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLMEREX.Models;
using SOLMEREX.Form_Creator;
using SQLite;
using System.Linq;
using Existco.Licensing;

namespace SOLMEREX.Views.Menus
{
    public class LoginPageModel : BasePageModel
    {
        private List<Operator> m_lstOperators = new List<Operator>();

        private string m_strOperatorCode = null;
        public string OperatorCode
        {
            get
            {
                return m_strOperatorCode;
            }
            set
            {
                m_strOperatorCode = value;
                RaisePropertyChanged("OperatorCode");
            }
        }
        private string m_strOperatorPassword = null;
        public string OperatorPassword
        {
            get
            {
                return m_strOperatorPassword;
            }
            set
            {
                m_strOperatorPassword = value;
                RaisePropertyChanged("OperatorPassword");
            }
        }
        private string m_strLicensedCompany;
        public string LicensedCompany
        {
            get
            {
                return m_strLicensedCompany;
            }
            set
            {
                m_strLicensedCompany = value;
                RaisePropertyChanged("LicensedCompany");
            }
        }
        public Command LoginCommand { get; }
        /// <summary>
        /// Checks run in order and stop at the first failure, each with its own alert. int.TryParse
        /// accepts surrounding whitespace and a sign, so " 42" passes as 42 and "-5" passes too,
        /// while "12a" fails. A password made only of spaces is not empty, so it passes.
        /// </summary>
        private async Task<bool> ValidateCredentials(string strOperatorCode, string strPassword)
        {
            if (string.IsNullOrEmpty(strOperatorCode))
            {
                await CoreMethods.DisplayAlert("Error", "Please enter Operator Code!", "OK");
                return false;
            }
            int intOperatorCode = -1;
            bool blnSuccess = int.TryParse(strOperatorCode, out intOperatorCode);
            if (!blnSuccess)
            {
                await CoreMethods.DisplayAlert("Error", "Invalid Operator Code!", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(strPassword))
            {
                await CoreMethods.DisplayAlert("Error", "Please enter Password!", "OK");
                return false;
            }
            return true;
        }
        private async void Login()
        {
            try
            {
                // A new connection is opened on each attempt to the database path held in
                // MyDeclaration.
                SQLiteAsyncConnection sacConnect = new SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase);
                int intCount = await sacConnect.Table<Operator>().CountAsync();
                if (intCount < 1)
                {
                    // Thrown so the general catch below shows this text as the error message.
                    throw new Exception("No Data Available, Please Download Data!");
                }
                bool blnCheckInput = await ValidateCredentials(OperatorCode, OperatorPassword);
                if (blnCheckInput)
                {
                    // Cannot fail here, because ValidateCredentials has already confirmed that the
                    // code parses.
                    int intOperatorCode = int.Parse(OperatorCode);
                    // Returns the first operator with this code, or null when none matches.
                    Operator objOperator = await sacConnect.FindAsync<Operator>(c => c.fldOperatorCode == intOperatorCode);
                    if (objOperator != null)
                    {
                        // Plain string equality, so the comparison is case-sensitive and exact.
                        if (OperatorPassword == objOperator.fldOperatorPassword)
                        {
                            AppSettings.Operator = objOperator;
                            CoreMethods.SwitchOutRootNavigation(MyNavigationContainerNames.MainContainer);
                        }
                        else
                        {
                            await CoreMethods.DisplayAlert("Error", "Invalid Operator Code or Password!", "OK");
                        }
                    }
                    else
                    {
                        // An unknown code and a wrong password give the same message.
                        await CoreMethods.DisplayAlert("Error", "Invalid Operator Code or Password!", "OK");
                    }
                }
            }
            catch (SQLiteException)
            {
                // Any SQLiteException from opening, counting or looking up is reported as a
                // database that has not been set up.
                await CoreMethods.DisplayAlert("Database Error", "Database has not been configured, Please Download Data or Configure Database Connection!", "OK");
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                // Both fields are cleared after every attempt, whether it succeeds or fails.
                OperatorCode = "";
                OperatorPassword = "";
            }
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Reread on each appearance, so a change to AppSettings shows when the user returns to
            // this page.
            LicensedCompany = AppSettings.LicensedCompany;

            LicensingData.Licensing.LicenseUpdated += m_lLicensing_LicenseUpdated;
            UpdateLicenseState();

            // Sync is stopped while the login page is visible and restarted when it is left.
            EndSync();
        }
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            LicensingData.Licensing.LicenseUpdated -= m_lLicensing_LicenseUpdated;

            StartSync();
        }
        public LoginPageModel()
        {
            LoginCommand = new Command(Login);
        }

        public async override void Init(object initData)
        {
            base.Init(initData);
            try
            {
                // Awaited before the license setup, so if the scanner fails,
                // ConfigureCustomerLicense is skipped and only the error is shown.
                await HardwareScanner.Init(new Existco.Xamarin.HardwareBarcode.ScannerSettings { EnableQrCode = true });

                await ConfigureCustomerLicense();
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
