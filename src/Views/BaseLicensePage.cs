/*
 * Base page for license screens: it builds a navigation bar with a simple title view and a
 * secondary menu of download, sync, settings and exit items. Each item binds its command by name
 * to the BindingContext, so the page model decides what happens. Back presses are swallowed.
 */
using SOLMEREX.Controls;
using Xamarin.Forms;

namespace SOLMEREX.Views
{
    public class BaseLicensePage : ContentPage
    {
        public BaseLicensePage()
        {

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetTitleView(this, new ToolBarSimpleTitle());

            var DownloadDataBtn = new ToolbarItem();
            DownloadDataBtn.Text = "Download Data";
            DownloadDataBtn.Order = ToolbarItemOrder.Secondary;
            DownloadDataBtn.SetBinding(ToolbarItem.CommandProperty, "DownloadDataCommand");
            this.ToolbarItems.Add(DownloadDataBtn);

            var SyncFormsBtn = new ToolbarItem();
            SyncFormsBtn.Text = "Sync Forms";
            SyncFormsBtn.Order = ToolbarItemOrder.Secondary;
            // Does nothing unless the BindingContext has a SyncFormsCommand property.
            SyncFormsBtn.SetBinding(ToolbarItem.CommandProperty, "SyncFormsCommand");
            this.ToolbarItems.Add(SyncFormsBtn);

            var SettingsBtn = new ToolbarItem();
            SettingsBtn.Text = "Settings";
            SettingsBtn.Order = ToolbarItemOrder.Secondary;
            SettingsBtn.SetBinding(ToolbarItem.CommandProperty, "SettingsCommand");
            this.ToolbarItems.Add(SettingsBtn);

            var ExitBtn = new ToolbarItem();
            ExitBtn.Text = "Exit";
            ExitBtn.Order = ToolbarItemOrder.Secondary;
            ExitBtn.SetBinding(ToolbarItem.CommandProperty, "ExitCommand");
            this.ToolbarItems.Add(ExitBtn);

        }

        /// <summary>
        /// Always reports the back press as handled, so the hardware back button cannot leave this
        /// page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

       
    }
}
