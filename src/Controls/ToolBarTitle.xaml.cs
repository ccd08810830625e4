/*
 * Loads the toolbar header from its XAML and sets the same fixed title text in both constructors.
 * The second constructor also attaches a caller-supplied handler to the hamburger button.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToolBarTitle : StackLayout
	{
		public ToolBarTitle()
		{
			InitializeComponent();
            lblTitle.Text = "IXRORIO QA";
        }

        public ToolBarTitle(EventHandler hbTapEvent)
        {
            InitializeComponent();

            lblTitle.Text = "IXRORIO QA";

            // The handler is added to the click event rather than replacing it.
            btnHamburgerButton.Clicked += hbTapEvent;
        }
    }
}
