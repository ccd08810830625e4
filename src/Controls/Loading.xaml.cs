/*
 * A stack layout whose child content comes from compiled XAML, loaded when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : StackLayout
    {
        public Loading()
        {
            this.InitializeComponent();
        }
    }
}
