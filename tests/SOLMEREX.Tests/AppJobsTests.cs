using System.Linq;
using System.Threading.Tasks;
using Existco.Licensing;
using SOLMEREX.Helpers;
using SOLMEREX.Models;
using SOLMEREX.Views.Licensing;
using SOLMEREX.Views.Menus;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace SOLMEREX.Tests
{
    public class AppJobsTests
    {
        private static void SetOperators(params Operator[] arrOperators)
        {
            SQLiteConnection scConnect = new SQLiteConnection(MyDeclaration.SQLiteDatabase);
            scConnect.CreateTable<Operator>();
            scConnect.DeleteAll<Operator>();
            scConnect.InsertAll(arrOperators);
            scConnect.Close();
        }

        [Fact]
        public void StartShowsLoginUnlessAnOperatorIsRemembered()
        {
            AppSettings.Operator = null;
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                Assert.Equal("LoginContainer", tpPlatform.MainContainer);
                Assert.IsType<LoginPage>(tpPlatform.CurrentPage);
                Assert.Equal(LicenseStatus.Unhandled, LicensingData.Licensing.LicenseState);
                Assert.Equal("Error invalid License state!", tpPlatform.PageModel<LoginPageModel>().LicenseState);
                Assert.False(AppSettings.LicenseActive);
            }

            AppSettings.Operator = new Operator { fldOperatorCode = 7, fldOperatorName = "Ann" };
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                Assert.Equal("MainContainer", tpPlatform.MainContainer);
                Assert.IsType<MainPage>(tpPlatform.CurrentPage);
            }
            AppSettings.Operator = null;
        }

        [Fact]
        public void LoginRefusesBadInputAndLetsTheRightOperatorIn()
        {
            AppSettings.Operator = null;
            SetOperators();
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                LoginPageModel lpmLogin = tpPlatform.PageModel<LoginPageModel>();
                Entry eCode = (Entry)tpPlatform.CurrentPage.FindByName("txtCode");
                Entry ePassword = (Entry)tpPlatform.CurrentPage.FindByName("txtPassword");

                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("No Data Available, Please Download Data!");

                SetOperators(new Operator { fldOperatorCode = 12, fldOperatorName = "Bob", fldOperatorPassword = "pw" });
                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("Please enter Operator Code!");

                eCode.Text = "ab";
                Assert.Equal("ab", lpmLogin.OperatorCode);
                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("Invalid Operator Code!");

                eCode.Text = "12";
                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("Please enter Password!");

                eCode.Text = "12";
                ePassword.Text = "nope";
                lpmLogin.LoginCommand.Execute(null);
                tpPlatform.WaitForAlert("Invalid Operator Code or Password!");
                Assert.Equal("", eCode.Text);

                eCode.Text = "12";
                ePassword.Text = "pw";
                lpmLogin.LoginCommand.Execute(null);
                TestPlatform.WaitUntil(() => tpPlatform.MainContainer == "MainContainer");
                Assert.Equal("Bob", AppSettings.Operator.fldOperatorName);

                MainPageModel mpmMain = tpPlatform.PageModel<MainPageModel>();
                tpPlatform.CurrentPage.ToolbarItems.Single(t => t.Text == "Log Out").Activate();
                TestPlatform.WaitUntil(() => tpPlatform.MainContainer == "LoginContainer");
                Assert.Contains("Are you sure you want to log out?", tpPlatform.Messages);
                Assert.Null(AppSettings.Operator);
            }
        }

        [Fact]
        public void CheckLicenseRefusesEveryKey()
        {
            AppSettings.Operator = null;
            using (TestPlatform tpPlatform = new TestPlatform())
            {
                tpPlatform.Start();
                Button btnLogin = tpPlatform.CurrentPage.FindByName<StackLayout>("ControlContainer").Children.OfType<Button>().Single();
                tpPlatform.PageModel<LoginPageModel>().LicenseCommand.Execute(null);
                LicensePageModel lpmLicense = tpPlatform.PageModel<LicensePageModel>();

                lpmLicense.TestSaveCommand.Execute(null);
                tpPlatform.WaitForAlert("License Key is empty!");

                lpmLicense.LicenseKey = "AAAA-BBBB-CCCC";
                lpmLicense.TestSaveCommand.Execute(null);
                tpPlatform.WaitForAlert("Invalid license key");
                Assert.Equal(LicenseStatus.Unhandled, LicensingData.Licensing.LicenseState);
                Assert.Equal("Error invalid License state!", lpmLicense.LicenseState);
                Assert.False(btnLogin.IsEnabled);
            }
        }
    }
}
