/*
 * Sets up the main screen as a Syncfusion tab view with a navigation drawer and passes both
 * controls to the shared GeneratedForms state. Each time the view appears, MainPageModel gives
 * GeneratedForms its tap, entry, cancel and loading callbacks, builds the forms from the SQLite
 * database, then starts sync. Tapping a list item or a data-entry item sets the current form and
 * then pushes a view or entry page model. Init checks whether the app may install updates from
 * unknown sources.
 */
using FreshMvvm;
using SOLMEREX.Controls;
using SOLMEREX.Form_Creator;
using static SOLMEREX.Form_Creator.DynamicFormGen;
using SOLMEREX.Models;
using SOLMEREX.Helpers;
using SOLMEREX.Views.Forms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using Syncfusion.XForms.TabView;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : BasePage
    {
        public MainPage()
        {
            InitializeComponent();
            try
            {
                // The custom title view calls ToggleNavDrawer to open or close the drawer.
                NavigationPage.SetTitleView(this, new ToolBarTitle(ToggleNavDrawer));

                // Tabs are cleared here, leaving GeneratedForms to fill them once it has the
                // control.
                sfMainTabView.Items.Clear();
                sfMainTabView.DisplayMode = TabDisplayMode.ImageWithText;
                sfMainTabView.EnableSwiping = false;
                sfMainTabView.OverflowMode = OverflowMode.Scroll;
                sfMainTabView.IsTabStop = false;
                // With scroll overflow, only three tab headers show at once and any further tabs
                // scroll.
                sfMainTabView.VisibleHeaderCount = 3;
                sfMainTabView.TabHeaderBackgroundColor = GeneratedForms.BackgroundColour;
                sfMainTabView.TabHeight = 70;
                sfMainTabView.SelectionIndicatorSettings = new SelectionIndicatorSettings { Color = Color.White, Position = SelectionIndicatorPosition.Bottom };
                // Generated forms reach these controls only through these static references.
                GeneratedForms.MainTabView = sfMainTabView;
                GeneratedForms.NavDraw = sfNavDraw;
            }
            catch (Exception)
            {

            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Set on each appearance so GeneratedForms points at the visible main page; the
                // header position is reread so a changed setting applies on return.
                GeneratedForms.CurrentPage = this;
                sfMainTabView.TabHeaderPosition = AppSettings.TabViewPosition;
            }
            catch (Exception)
            {

            }
        }
        void ToggleNavDrawer(object sender, EventArgs e)
        {
            try
            {
                sfNavDraw.ToggleDrawer();
            }
            catch (Exception)
            {

            }
        }
        public MainPageModel ViewModel
        {
            get { return (MainPageModel)BindingContext; }
        }

    }
    public class MainPageModel : BasePageModel
    {
        public async void Cancel()
        {
            ScreenLoading("Loading...");
            try
            {
                // Pops the current page model, passing "TEST" as the return data.
                await CoreMethods.PopPageModel("TEST", false, true);
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                ScreenFinished();
            }
        }
        public async Task LoadForms()
        {
            ScreenLoading("Loading...");
            try
            {
                // Without a logged-in operator nothing is loaded, though the loading indicator
                // still opens and closes.
                if (AppSettings.Operator != null)
                {
                    // The callbacks are set before Initialise so the forms it builds can call back
                    // into this model.
                    GeneratedForms.ListView_ItemTapped = ListView_ItemTapped;
                    GeneratedForms.DataEntry_Click = DataEntry_Click;
                    GeneratedForms.CancelCommand = new Command(Cancel);
                    GeneratedForms.ScreenLoadCommand = new Command<string>(ScreenLoading);
                    GeneratedForms.ScreenFinishedCommand = new Command(ScreenFinished);
                    await GeneratedForms.Initialise(MyDeclaration.SQLiteDatabase);
                }
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "Ok");
                DebugLog.Log(ex);
            }
            finally
            {
                ScreenFinished();
            }
        }

        private async void ObtainInstallPermission()
        {
            // Short-circuits, so the permission check runs only on devices that can update
            // themselves.
            var doIt = Existco.AndroidUpdate.UpdateManager.UpdateCapable && !Existco.AndroidUpdate.UpdateManager.HasInstallPermission();

            if (doIt)
                doIt = await CoreMethods.DisplayAlert("Permission Required", "This software needs permission \"Install from unknown sources\" to install updates.\r\n\r\nDo you want to enable this permission?", "Yes", "No");

            if (doIt)
                Existco.AndroidUpdate.UpdateManager.ShowInstallPermissionScreen();
        }
        private async void ListView_ItemTapped(object sender, FormGenArgs e)
        {
            ScreenLoading("Loading...");
            try
            {
                // The current form is set before the push, so the new page model can read it.
                GeneratedForms.SetCurrentForm(e.FormName);
                await CoreMethods.PushPageModel<FormViewPageModel>(true);
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }
        private async void DataEntry_Click(object sender, FormGenArgs e)
        {
            ScreenLoading("Loading...");
            try
            {
                GeneratedForms.SetCurrentForm(e.FormName);
                await CoreMethods.PushPageModel<FormPageModel>(true);
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "Ok");
            }
            finally
            {
                ScreenFinished();
            }
        }

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            try
            {
                await LoadForms();
                // Runs even when loading forms failed, because LoadForms handles its own
                // exceptions.
                StartSync();
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "Ok");
            }
        }
        public async override void Init(object initData)
        {
            base.Init(initData);
            try
            {
                // Not awaited because the method is async void, so this catch only sees exceptions
                // thrown before its first await.
                ObtainInstallPermission();
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
            }

        }
    }
}
