// Stand-in for the Syncfusion.Xamarin.Buttons package (not the real one): button, check box, radio
// button and radio group. Nothing is drawn; SendClicked does what a tap does (Clicked and the command; a
// check box toggles, a radio button checks itself and unchecks the others of its GroupKey), and
// StateChanged is raised when IsChecked changes.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(SfButton), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public ImageSource ImageSource { get; set; }
        public bool ShowIcon { get; set; }
        public Thickness CornerRadius { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        public event EventHandler<EventArgs> Clicked;

        // What a tap on the button does: Clicked, then the command when it can run.
        public void SendClicked()
        {
            if (!IsEnabled)
                return;
            OnTapped();
            Clicked?.Invoke(this, EventArgs.Empty);
            ICommand cmdCommand = Command;
            if (cmdCommand != null && cmdCommand.CanExecute(CommandParameter))
                cmdCommand.Execute(CommandParameter);
        }

        protected virtual void OnTapped()
        {
        }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(bool? isChecked) { IsChecked = isChecked; }
        public bool? IsChecked { get; private set; }
    }

    public class ToggleButton : SfButton
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool?), typeof(ToggleButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ToggleButton)b).IsChecked_Changed((bool?)n));

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        protected virtual void IsChecked_Changed(bool? blnChecked)
        {
            StateChanged?.Invoke(this, new StateChangedEventArgs(blnChecked));
        }
    }

    public class SfCheckBox : ToggleButton
    {
        // A tap checks an unchecked box and unchecks a checked one.
        protected override void OnTapped()
        {
            IsChecked = IsChecked != true;
        }
    }

    public class SfRadioButton : ToggleButton
    {
        private SfRadioGroupKey m_rgkGroupKey;

        // The radio buttons that share a key are one group: one of them at most is checked.
        public SfRadioGroupKey GroupKey
        {
            get { return m_rgkGroupKey; }
            set
            {
                m_rgkGroupKey?.Leave(this);
                m_rgkGroupKey = value;
                if (IsChecked == true)
                    m_rgkGroupKey?.Checked(this);
            }
        }

        // A tap checks the button (a checked one stays checked).
        protected override void OnTapped()
        {
            IsChecked = true;
        }

        protected override void IsChecked_Changed(bool? blnChecked)
        {
            base.IsChecked_Changed(blnChecked);
            if (blnChecked == true)
                m_rgkGroupKey?.Checked(this);
            else
                m_rgkGroupKey?.Leave(this);
        }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(SfRadioButton currentItem) { CurrentItem = currentItem; }
        public SfRadioButton CurrentItem { get; private set; }
    }

    public class SfRadioGroupKey
    {
        private SfRadioButton m_rbChecked;

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        internal void Checked(SfRadioButton rbButton)
        {
            if (m_rbChecked == rbButton)
                return;
            SfRadioButton rbPrevious = m_rbChecked;
            m_rbChecked = rbButton;
            if (rbPrevious != null)
                rbPrevious.IsChecked = false;
            CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(rbButton));
        }

        internal void Leave(SfRadioButton rbButton)
        {
            if (m_rbChecked == rbButton)
                m_rbChecked = null;
        }
    }

    public class SfRadioGroup : StackLayout
    {
    }
}
