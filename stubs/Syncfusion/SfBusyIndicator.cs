// Stand-in for the Syncfusion.Xamarin.SfBusyIndicator package (not the real one). Nothing is drawn;
// the project declares its XAML namespace and calls no member of its own.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    /// <summary>
    /// Has no IsBusy or AnimationType, unlike the real SfBusyIndicator.
    /// </summary>
    public class SfBusyIndicator : View
    {
    }
}
