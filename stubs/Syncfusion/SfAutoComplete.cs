// Stand-in for the Syncfusion.Xamarin.SfAutoComplete package (not the real one): the auto-complete box.
// No suggestion list is drawn. Text holds what is typed (ValueChanged is raised when it changes), and
// SendSuggestionSelected does what picking a suggestion does: the item's value (SelectedValuePath)
// becomes SelectedValue and its text (DisplayMemberPath) the Text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public enum AutoCompleteMode { Suggest, Append, SuggestAppend }

    public enum SuggestionMode { StartsWith, StartsWithCaseSensitive, Contains, ContainsWithCaseSensitive, EndsWith, EndsWithCaseSensitive, Equals, EqualsWithCaseSensitive, Custom }

    public enum MultiSelectMode { None, Token, Delimiter }

    public class TokenSettings
    {
        public double FontSize { get; set; } = 14;
    }

    // An item of a suggestion list; the project only names the type.
    public class SfAutoCompleteItem
    {
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(string value) { Value = value; }
        public string Value { get; private set; }
    }

    public class SfAutoComplete : View
    {
        private const string Delimiter = ",";

        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(SfAutoComplete), string.Empty, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((string)n)));
        public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create("SelectedValue", typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).SelectedValue_Changed(n));

        private readonly List<object> m_lstSelectedItems = new List<object>();
        private bool m_blnSelecting;

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public object SelectedValue { get { return GetValue(SelectedValueProperty); } set { SetValue(SelectedValueProperty, value); } }

        // The suggestions. AutoCompleteSource and ItemsSource are other names the project uses for it.
        public IEnumerable DataSource { get; set; }
        public IEnumerable AutoCompleteSource { get { return DataSource; } set { DataSource = value; } }
        public IEnumerable ItemsSource { get { return DataSource; } set { DataSource = value; } }

        public string DisplayMemberPath { get; set; }
        public string SelectedValuePath { get; set; }
        public string Watermark { get; set; }
        public AutoCompleteMode AutoCompleteMode { get; set; } = AutoCompleteMode.Suggest;
        public SuggestionMode SuggestionMode { get; set; } = SuggestionMode.StartsWith;
        public MultiSelectMode MultiSelectMode { get; set; } = MultiSelectMode.None;
        public TokenSettings TokenSettings { get; set; } = new TokenSettings();
        public Keyboard Keyboard { get; set; } = Keyboard.Default;
        public bool ShowSuggestionsOnFocus { get; set; }
        public bool EnableAutoSize { get; set; }
        public double TextSize { get; set; } = 14;
        public double DropDownTextSize { get; set; } = 14;
        public double IndicatorTextSize { get; set; } = 14;
        public double NoResultsFoundFontSize { get; set; } = 14;

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        // What picking a suggestion does. With MultiSelectMode None the item replaces the selection;
        // with Token or Delimiter it is added to it, SelectedValue is the list of the values and Text
        // the items' texts joined by commas.
        public void SendSuggestionSelected(object objItem)
        {
            if (!IsEnabled)
                return;
            m_blnSelecting = true;
            try
            {
                if (MultiSelectMode == MultiSelectMode.None)
                {
                    m_lstSelectedItems.Clear();
                    m_lstSelectedItems.Add(objItem);
                    SelectedValue = ValueOf(objItem);
                }
                else
                {
                    m_lstSelectedItems.Add(objItem);
                    SelectedValue = m_lstSelectedItems.Select(ValueOf).ToList();
                }
                Text = string.Join(Delimiter, m_lstSelectedItems.Select(DisplayOf));
            }
            finally
            {
                m_blnSelecting = false;
            }
        }

        // A value set from outside (e.g. by a binding) selects the suggestion that has it and shows its text.
        private void SelectedValue_Changed(object objValue)
        {
            if (m_blnSelecting)
                return;
            m_lstSelectedItems.Clear();
            if (objValue == null || DataSource == null)
                return;
            IEnumerable<object> ieValues = objValue is IEnumerable ieList && !(objValue is string) ? ieList.Cast<object>() : new[] { objValue };
            foreach (object objWanted in ieValues)
            {
                object objMatch = DataSource.Cast<object>().FirstOrDefault(o => SameValue(ValueOf(o), objWanted));
                if (objMatch != null)
                    m_lstSelectedItems.Add(objMatch);
            }
            if (m_lstSelectedItems.Count > 0)
                Text = string.Join(Delimiter, m_lstSelectedItems.Select(DisplayOf));
        }

        private object ValueOf(object objItem)
        {
            return PathValue(objItem, SelectedValuePath);
        }

        private string DisplayOf(object objItem)
        {
            return PathValue(objItem, DisplayMemberPath)?.ToString() ?? string.Empty;
        }

        private static object PathValue(object objItem, string strPath)
        {
            if (objItem == null || string.IsNullOrEmpty(strPath))
                return objItem;
            PropertyInfo piPath = objItem.GetType().GetProperty(strPath, BindingFlags.Public | BindingFlags.Instance);
            return piPath == null ? objItem : piPath.GetValue(objItem);
        }

        private static bool SameValue(object objA, object objB)
        {
            return Equals(objA, objB) || (objA != null && objB != null && objA.ToString() == objB.ToString());
        }
    }
}
