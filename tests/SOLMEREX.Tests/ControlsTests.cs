/*
 * Builds three app controls against a small INotifyPropertyChanged page model, then checks their
 * layout, their bindings to that model and the handlers they raise. The title bar is checked for
 * its hamburger, its title and its tap handler. The base page is checked for toolbar items bound
 * to the model's status text and commands. The loading overlay is checked for visibility that
 * follows the model's IsBusy.
 */
using System;
using System.Linq;
using SOLMEREX.Controls;
using SOLMEREX.Views;
using Xamarin.Forms;
using Xunit;

namespace SOLMEREX.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Binding source for the page and the overlay; LastCommand records which command ran last,
        /// so a test can tell the two toolbar commands apart.
        /// </summary>
        private class PageModel : System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public string LastCommand;
            public string SyncStatus { get; set; } = "Sync: Off";
            public bool IsBusy { get; private set; }
            public string LoadingText { get { return "Loading..."; } }
            public Command LogOutCommand { get { return new Command(() => LastCommand = "LogOut"); } }
            public Command ExitCommand { get { return new Command(() => LastCommand = "Exit"); } }
            /// <summary>
            /// Raising PropertyChanged is what makes a binding on IsBusy read the new value;
            /// setting the property alone would leave the overlay as it was.
            /// </summary>
            public void SetBusy(bool blnBusy) { IsBusy = blnBusy; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsBusy))); }
        }

        [Fact]
        public void ToolBarTitleHoldsHamburgerAndTitleAndRaisesHandler()
        {
            int intTaps = 0;
            // The handler given to the constructor only counts calls, so one click can be shown to
            // reach it exactly once.
            ToolBarTitle tbtTitle = new ToolBarTitle((s, e) => intTaps++);

            Grid gGrid = (Grid)tbtTitle.Children.Single();
            Hamburger hbButton = gGrid.Children.OfType<Hamburger>().Single();
            Label lblTitle = gGrid.Children.OfType<Label>().Single();
            Assert.Equal("IXRORIO QA", lblTitle.Text);
            Assert.Equal(1, Grid.GetColumn(lblTitle));
            Assert.Equal(char.ConvertFromUtf32(0xf0c9), hbButton.Text);
            Assert.Equal(LayoutOptions.CenterAndExpand, hbButton.VerticalOptions);

            hbButton.SendClicked();
            Assert.Equal(1, intTaps);
        }

        [Fact]
        public void BasePageToolbarItemsRunThePageModelCommands()
        {
            PageModel pmModel = new PageModel();
            BasePage bpPage = new BasePage { BindingContext = pmModel };

            // The first toolbar item takes its text from the model's SyncStatus through its
            // binding.
            Assert.Equal("Sync: Off", bpPage.ToolbarItems[0].Text);
            bpPage.ToolbarItems.Single(t => t.Text == "Log Out").Activate();
            Assert.Equal("LogOut", pmModel.LastCommand);
            bpPage.ToolbarItems.Single(t => t.Text == "Exit").Activate();
            Assert.Equal("Exit", pmModel.LastCommand);
            Assert.IsType<ToolBarTitle>(NavigationPage.GetTitleView(bpPage));
        }

        [Fact]
        public void LoadingShowsWhileItsContextIsBusy()
        {
            PageModel pmModel = new PageModel();
            Loading lLoading = new Loading { BindingContext = pmModel };
            Label lblText = (Label)((StackLayout)lLoading.Children.Single()).Children.Single();

            // IsBusy starts false, so the overlay starts hidden before any SetBusy call.
            Assert.False(lLoading.IsVisible);
            Assert.Equal("Loading...", lblText.Text);
            Assert.Equal(24, lblText.FontSize);
            pmModel.SetBusy(true);
            Assert.True(lLoading.IsVisible);
            pmModel.SetBusy(false);
            Assert.False(lLoading.IsVisible);
        }
    }
}
