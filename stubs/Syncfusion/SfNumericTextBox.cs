// Stand-in for the Syncfusion.Xamarin.SfNumericTextBox package (not the real one): the numeric entry.
// Nothing is drawn or parsed from keystrokes; Value holds the number, and ValueChanged is raised when it
// changes (what committing a typed number does).
using System;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public enum ValueChangeMode { OnKeyFocus, OnLostFocus }

    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(object value) { Value = value; }
        public object Value { get; private set; }
    }

    public class SfNumericTextBox : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(SfNumericTextBox), 0d, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfNumericTextBox)b).ValueChanged?.Invoke(b, new ValueEventArgs(n)));

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        /// <summary>
        /// This is only held here. Syncfusion's control formats the shown number with it.
        /// </summary>
        public string FormatString { get; set; }
        public string Watermark { get; set; }
        public int MaximumNumberDecimalDigits { get; set; } = 2;
        public double FontSize { get; set; } = 14;
        public ValueChangeMode ValueChangeMode { get; set; } = ValueChangeMode.OnLostFocus;

        public event EventHandler<ValueEventArgs> ValueChanged;
    }
}
