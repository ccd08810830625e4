/*
 * A content view whose markup is compiled XAML, loaded by InitializeComponent in its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuLogo : ContentView
    {
        public MenuLogo()
        {
            this.InitializeComponent();
        }
    }
}
