/*
 * A button whose text is a single icon glyph taken from a font. Setting IconUnicode turns the code
 * point into a string for Text and stores the number in the bindable property. The constructor
 * sets a transparent background, black medium-size text, a default glyph and a font family whose
 * format depends on the platform.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Hamburger : Button
    {
        public static readonly BindableProperty IconUnicodeProperty =
            BindableProperty.Create("IconUnicode", typeof(int), typeof(Hamburger), null, BindingMode.TwoWay);

        public int IconUnicode
        {
            get { return (int)GetValue(IconUnicodeProperty); }
            set
            {
                // Text only changes when the value goes through this setter; a binding that calls
                // SetValue directly updates the property without changing the shown glyph.
                Text = char.ConvertFromUtf32(value);
                SetValue(IconUnicodeProperty, value);
            }
        }

        public Hamburger()
        {
            InitializeComponent();

            this.BackgroundColor = Color.Transparent;
            this.TextColor = Color.Black;
            this.FontSize = Device.GetNamedSize(NamedSize.Medium, this);

            // Default menu icon. Font Awesome 5
            IconUnicode = 0xf0c9;
            FontFamily = GetFontFamily("Font Awesome 5 Free-Solid-900.otf");
        }

        private string GetFontFamily(string strIconFontFamily)
        {
            // Each platform locates the font differently: iOS gets the bare file name, Android
            // appends "#Font Awesome" (e.g. "X.otf#Font Awesome"), and other platforms get
            // "/Assets/Fonts/X.otf#Font Awesome 5 Free".
            if (Device.RuntimePlatform == "iOS")
                return strIconFontFamily;
            else if (Device.RuntimePlatform == "Android")
                return strIconFontFamily + "#Font Awesome";
            else
                return "/Assets/Fonts/" + strIconFontFamily + "#Font Awesome 5 Free";
        }
    }
}
