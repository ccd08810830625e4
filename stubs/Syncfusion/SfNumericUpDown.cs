// Stand-in for the Syncfusion.Xamarin.SfNumericUpDown package (not the real one): the numeric up-down.
// Nothing is drawn; Value holds the number, and ValueChanged is raised when it changes (what committing
// a typed number or a tap on a spin button does).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    public enum ValueChangeMode { OnKeyFocus, OnLostFocus }

    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(object value) { Value = value; }
        public object Value { get; private set; }
    }

    public class SfNumericUpDown : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(SfNumericUpDown), 0d, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ValueChanged?.Invoke(b, new ValueEventArgs(n)));

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public string FormatString { get; set; }
        public string Watermark { get; set; }
        public int MaximumDecimalDigits { get; set; } = 2;
        public double StepValue { get; set; } = 1;
        public double FontSize { get; set; } = 14;
        public ValueChangeMode ValueChangeMode { get; set; } = ValueChangeMode.OnLostFocus;

        public event EventHandler<ValueEventArgs> ValueChanged;

        // What a tap on the up (or down) spin button does: Value goes up (or down) by StepValue.
        public void SendSpinUp()
        {
            Spin(StepValue);
        }

        public void SendSpinDown()
        {
            Spin(-StepValue);
        }

        private void Spin(double dblStep)
        {
            // No Minimum or Maximum bounds the spun value here, unlike Syncfusion's control.
            if (IsEnabled)
                Value = (Value == null ? 0d : Convert.ToDouble(Value, CultureInfo.InvariantCulture)) + dblStep;
        }
    }
}
