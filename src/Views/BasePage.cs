/*
 * Base page for the main screens: it shows a navigation bar with the full title view and a primary
 * toolbar item that displays sync status text. A secondary menu holds data, sync, refresh, clear,
 * settings, log-out and exit actions. Every item gets its text or command through bindings to the
 * BindingContext, so one page model must supply all of these names.
 */
using SOLMEREX.Controls;
using Xamarin.Forms;

namespace SOLMEREX.Views
{
    public class BasePage : ContentPage
    {

        public BasePage()
        {
    
            NavigationPage.SetHasNavigationBar(this, true);
            // Uses ToolBarTitle, unlike the simple title view of the form and license base pages.
            NavigationPage.SetTitleView(this, new ToolBarTitle());

            var SyncStatusItem = new ToolbarItem();
            SyncStatusItem.Order = ToolbarItemOrder.Primary;
            // Has no fixed Text. Its label is whatever the BindingContext's SyncStatus property
            // holds, and it updates when that property raises a change notification. As a Primary
            // item it sits on the bar itself, not in the overflow menu.
            SyncStatusItem.SetBinding(ToolbarItem.TextProperty, "SyncStatus");
            this.ToolbarItems.Add(SyncStatusItem);


            var DownloadDataBtn = new ToolbarItem();
            DownloadDataBtn.Text = "Download Data";
            DownloadDataBtn.Order = ToolbarItemOrder.Secondary;
            DownloadDataBtn.SetBinding(ToolbarItem.CommandProperty, "DownloadDataCommand");
            this.ToolbarItems.Add(DownloadDataBtn);

            var SyncFormsBtn = new ToolbarItem();
            SyncFormsBtn.Text = "Sync Forms";
            SyncFormsBtn.Order = ToolbarItemOrder.Secondary;
            SyncFormsBtn.SetBinding(ToolbarItem.CommandProperty, "SyncFormsCommand");
            this.ToolbarItems.Add(SyncFormsBtn);

            var UploadFormsBtn = new ToolbarItem();
            // The shown label is "Sync Data" but the bound command is UploadCommand, so renaming
            // one does not rename the other.
            UploadFormsBtn.Text = "Sync Data";
            UploadFormsBtn.Order = ToolbarItemOrder.Secondary;
            UploadFormsBtn.SetBinding(ToolbarItem.CommandProperty, "UploadCommand");
            this.ToolbarItems.Add(UploadFormsBtn);


            var RefreshBtn = new ToolbarItem();
            RefreshBtn.Text = "Refresh";
            RefreshBtn.Order = ToolbarItemOrder.Secondary;
            RefreshBtn.SetBinding(ToolbarItem.CommandProperty, "RefreshCommand");
            this.ToolbarItems.Add(RefreshBtn);

            var ClearBtn = new ToolbarItem();
            ClearBtn.Text = "Clear All Data";
            ClearBtn.Order = ToolbarItemOrder.Secondary;
            ClearBtn.SetBinding(ToolbarItem.CommandProperty, "ClearCommand");
            // The page adds no confirmation step, so any prompt before clearing must come from the
            // bound command.
            this.ToolbarItems.Add(ClearBtn);

            var SettingsBtn = new ToolbarItem();
            SettingsBtn.Text = "Settings";
            SettingsBtn.Order = ToolbarItemOrder.Secondary;
            SettingsBtn.SetBinding(ToolbarItem.CommandProperty, "SettingsCommand");
            this.ToolbarItems.Add(SettingsBtn);

            var LogOutBtn = new ToolbarItem();
            LogOutBtn.Text = "Log Out";
            LogOutBtn.Order = ToolbarItemOrder.Secondary;
            LogOutBtn.SetBinding(ToolbarItem.CommandProperty, "LogOutCommand");
            this.ToolbarItems.Add(LogOutBtn);

            var ExitBtn = new ToolbarItem();
            ExitBtn.Text = "Exit";
            ExitBtn.Order = ToolbarItemOrder.Secondary;
            ExitBtn.SetBinding(ToolbarItem.CommandProperty, "ExitCommand");
            this.ToolbarItems.Add(ExitBtn);

        }

        /// <summary>
        /// Always handled, so the back button never navigates away; Log Out and Exit are the exits.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
		
		
    }
}
