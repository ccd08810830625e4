/*
 * A stack layout from compiled XAML showing a fixed title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolBarSimpleTitle : StackLayout
    {
        public ToolBarSimpleTitle()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, which creates lblTitle from the XAML.
            lblTitle.Text = "IXRORIO QA";
        }
    }
}
