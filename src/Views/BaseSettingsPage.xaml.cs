/*
 * A base page that adds a navigation bar with a custom title view and a secondary toolbar menu,
 * whose items run commands taken by name from the page's BindingContext.
 */
using Xamarin.Forms;
using SOLMEREX.Controls;

namespace SOLMEREX.Views
{
	public class BaseSettingsPage : ContentPage
	{
		public BaseSettingsPage()
		{
			NavigationPage.SetHasNavigationBar(this, true);
			NavigationPage.SetTitleView(this, new ToolBarSimpleTitle());

			ToolbarItem downloadData = new ToolbarItem
			{
				Text = "Download Data",
				Order = ToolbarItemOrder.Secondary,
			};
			// The command is looked up by name on the BindingContext, so a derived page's view
			// model must expose DownloadDataCommand for this item to act.
			downloadData.SetBinding(MenuItem.CommandProperty, new Binding("DownloadDataCommand"));
			ToolbarItems.Add(downloadData);

			ToolbarItem syncForms = new ToolbarItem
			{
				Text = "Sync Forms",
				Order = ToolbarItemOrder.Secondary,
			};
			syncForms.SetBinding(MenuItem.CommandProperty, new Binding("SyncFormsCommand"));
			ToolbarItems.Add(syncForms);

			// Only UWP gets a Go Back item, and it is added before Exit so Exit stays last in the
			// menu.
			if (Device.RuntimePlatform == "UWP")
			{
				ToolbarItem goback = new ToolbarItem
				{
					Text = "Go Back",
					Order = ToolbarItemOrder.Secondary,
				};
				goback.SetBinding(MenuItem.CommandProperty, new Binding("BackCommand"));
				ToolbarItems.Add(goback);
			}

			ToolbarItem exit = new ToolbarItem
			{
				Text = "Exit",
				Order = ToolbarItemOrder.Secondary,
			};
			exit.SetBinding(MenuItem.CommandProperty, new Binding("ExitCommand"));
			ToolbarItems.Add(exit);
		}
		/// <summary>
		/// Returning true consumes the hardware back press, so leaving the page goes through the
		/// bound commands instead.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}
	}
}
