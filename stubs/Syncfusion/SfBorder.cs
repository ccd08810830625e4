// Stand-in for the Syncfusion.Xamarin.Core package's SfBorder (not the real one). Nothing is drawn; it
// holds its Content in the element tree as a ContentView does. The project calls no member of its own.
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    /// <summary>
    /// Has no BorderColor or CornerRadius, unlike the real SfBorder.
    /// </summary>
    public class SfBorder : ContentView
    {
    }
}
