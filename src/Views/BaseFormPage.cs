/*
 * Base page for form screens: it shows a navigation bar with a simple title view and builds a
 * secondary toolbar menu. Each menu item binds its command by name to the page's BindingContext.
 * The page also swallows the hardware back button, so leaving relies on those bound commands.
 */
using SOLMEREX.Controls;
using Xamarin.Forms;

namespace SOLMEREX.Views
{
    public class BaseFormPage : ContentPage
    {
        public BaseFormPage()
        {

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetTitleView(this, new ToolBarSimpleTitle());

            var DownloadDataBtn = new ToolbarItem();
            DownloadDataBtn.Text = "Download Data";
            DownloadDataBtn.Order = ToolbarItemOrder.Secondary;
            // A binding by path does nothing until the BindingContext exposes a
            // DownloadDataCommand property; without it the item has no command to run.
            DownloadDataBtn.SetBinding(ToolbarItem.CommandProperty, "DownloadDataCommand");
            this.ToolbarItems.Add(DownloadDataBtn);


            var SettingsBtn = new ToolbarItem();
            SettingsBtn.Text = "Settings";
            SettingsBtn.Order = ToolbarItemOrder.Secondary;
            SettingsBtn.SetBinding(ToolbarItem.CommandProperty, "SettingsCommand");
            this.ToolbarItems.Add(SettingsBtn);

            // Added only on UWP and inserted before Exit, so the menu there reads Download Data,
            // Settings, Go Back, Exit.
            if (Device.RuntimePlatform == "UWP")
            {
                var BackBtn = new ToolbarItem();
                BackBtn.Text = "Go Back";
                BackBtn.Order = ToolbarItemOrder.Secondary;
                BackBtn.SetBinding(ToolbarItem.CommandProperty, "BackCommand");
                this.ToolbarItems.Add(BackBtn);
            }

            var ExitBtn = new ToolbarItem();
            ExitBtn.Text = "Exit";
            ExitBtn.Order = ToolbarItemOrder.Secondary;
            ExitBtn.SetBinding(ToolbarItem.CommandProperty, "ExitCommand");
            this.ToolbarItems.Add(ExitBtn);

        }

        /// <summary>
        /// Returning true marks the back press as handled, so the platform back button never pops
        /// this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }


    }
}
