// Stand-in for Xamarin.Forms (not the real package): value types (Color, Thickness, GridLength,
// LayoutOptions, geometry, Font) with the string forms XAML writes for them.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    [TypeConverter(typeof(ColorTypeConverter))]
    public struct Color
    {
        private readonly bool m_blnSet;

        /// <summary>
        /// Components are stored as given in this stub; Xamarin.Forms clamps each to the range 0 to
        /// 1, so FromRgb(300, 0, 0) gives R = 1 there but about 1.18 here.
        /// </summary>
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; m_blnSet = true; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault { get { return !m_blnSet; } }

        public static readonly Color Default = default(Color);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color LightBlue = FromRgb(173, 216, 230);

        public static Color FromRgb(int r, int g, int b) { return new Color(r / 255.0, g / 255.0, b / 255.0, 1); }
        public static Color FromRgb(double r, double g, double b) { return new Color(r, g, b, 1); }
        public static Color FromRgba(int r, int g, int b, int a) { return new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0); }

        // #RGB, #ARGB, #RRGGBB or #AARRGGBB.
        public static Color FromHex(string hex)
        {
            string strHex = hex.TrimStart('#');
            if (strHex.Length == 3 || strHex.Length == 4)
                strHex = string.Concat(strHex.Select(c => new string(c, 2)));
            uint uiValue = uint.Parse(strHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int intAlpha = strHex.Length == 8 ? (int)(uiValue >> 24) : 255;
            return FromRgba((int)(uiValue >> 16) & 0xFF, (int)(uiValue >> 8) & 0xFF, (int)uiValue & 0xFF, intAlpha);
        }

    }

    public sealed class ColorTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }

        /// <summary>
        /// Only hex strings and the few named fields declared here convert; Xamarin.Forms'
        /// converter also reads a "Color." prefix, the rgb(), rgba(), hsl() and hsla() forms and
        /// many more named colors, all of which throw InvalidOperationException here.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string strValue = ((string)value).Trim();
            if (strValue.StartsWith("#"))
                return Color.FromHex(strValue);
            FieldInfo fiNamed = typeof(Color).GetField(strValue, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (fiNamed == null)
                throw new InvalidOperationException("Cannot convert \"" + strValue + "\" into Xamarin.Forms.Color");
            return fiNamed.GetValue(null);
        }
    }

    [TypeConverter(typeof(ThicknessTypeConverter))]
    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static implicit operator Thickness(double uniformSize) { return new Thickness(uniformSize); }
    }

    public sealed class ThicknessTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            double[] arrParts = ((string)value).Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            switch (arrParts.Length)
            {
                case 1: return new Thickness(arrParts[0]);
                case 2: return new Thickness(arrParts[0], arrParts[1]);
                case 4: return new Thickness(arrParts[0], arrParts[1], arrParts[2], arrParts[3]);
                default: throw new InvalidOperationException("Cannot convert \"" + value + "\" into Xamarin.Forms.Thickness");
            }
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public struct GridLength
    {
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static implicit operator GridLength(double absoluteValue) { return new GridLength(absoluteValue); }
    }

    public sealed class GridLengthTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string strValue = ((string)value).Trim();
            if (strValue.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
            if (strValue.EndsWith("*"))
                return new GridLength(strValue.Length == 1 ? 1 : double.Parse(strValue.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(strValue, CultureInfo.InvariantCulture));
        }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    [TypeConverter(typeof(LayoutOptionsConverter))]
    public struct LayoutOptions
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
    }

    public sealed class LayoutOptionsConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only the bare field name converts here; Xamarin.Forms also accepts the prefixed form
            // such as "LayoutOptions.Start", which throws InvalidOperationException in this stub.
            FieldInfo fiNamed = typeof(LayoutOptions).GetField(((string)value).Trim(), BindingFlags.Public | BindingFlags.Static);
            if (fiNamed == null)
                throw new InvalidOperationException("Cannot convert \"" + value + "\" into Xamarin.Forms.LayoutOptions");
            return fiNamed.GetValue(null);
        }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    [TypeConverter(typeof(FontTypeConverter))]
    public struct Font
    {
        public double FontSize { get; private set; }
        public NamedSize NamedSize { get; private set; }
        public FontAttributes FontAttributes { get; private set; }
        public static Font SystemFontOfSize(double size) { return new Font { FontSize = size }; }
        public static Font SystemFontOfSize(NamedSize size) { return new Font { NamedSize = size, FontSize = Device.GetNamedSize(size, typeof(Label)) }; }
    }

    public sealed class FontTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return Font.SystemFontOfSize((double)new FontSizeConverter().ConvertFrom(context, culture, value));
        }
    }

    // A font size written as a number or as a NamedSize (Small, Medium...).
    public sealed class FontSizeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            double dblSize;
            if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out dblSize))
                return dblSize;
            return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), (string)value), typeof(Label));
        }
    }
}
