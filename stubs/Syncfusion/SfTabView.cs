// Stand-in for the Syncfusion.Xamarin.SfTabView package (not the real one): the tab view and its tabs.
// Nothing is drawn; the tabs and their content are part of the element tree, and SelectionChanged is
// raised when SelectedIndex changes (a tap on a tab header sets it).
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Internals;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public enum TabDisplayMode { Text, Image, ImageWithText, NoHeader }

    public enum OverflowMode { Scroll, DropDown, CenterButton }

    public enum TabHeaderPosition { Top, Bottom }

    public enum SelectionIndicatorPosition { Top, Bottom, Fill }

    public class SelectionIndicatorSettings
    {
        public Color Color { get; set; }
        public SelectionIndicatorPosition Position { get; set; } = SelectionIndicatorPosition.Bottom;
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int index) { Index = index; }
        public int Index { get; private set; }
    }

    // The tabs of a tab view: adding one makes the tab view its parent.
    public class TabItemCollection : ElementCollection<SfTabItem>
    {
        public TabItemCollection(Element owner) : base(owner) { }
    }

    [ContentProperty("Content")]
    public class SfTabItem : View
    {
        private View m_vContent;

        public string Title { get; set; }
        public Color SelectionColor { get; set; }
        public Color TitleFontColor { get; set; }
        public Color FontIconFontColor { get; set; }
        public double TitleFontSize { get; set; }
        public string FontIconFontFamily { get; set; }
        public string IconFont { get; set; }

        public View Content
        {
            get { return m_vContent; }
            set
            {
                ChildElements.Replace(this, m_vContent, value);
                m_vContent = value;
                OnPropertyChanged();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ChildElements.Inherit(this, new Element[] { m_vContent });
        }
    }

    [ContentProperty("Items")]
    public class SfTabView : View
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfTabView)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs((int)n)));

        public SfTabView()
        {
            Items = new TabItemCollection(this);
        }

        public TabItemCollection Items { get; private set; }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public TabDisplayMode DisplayMode { get; set; } = TabDisplayMode.Text;
        public bool EnableSwiping { get; set; } = true;
        public OverflowMode OverflowMode { get; set; } = OverflowMode.Scroll;
        public int VisibleHeaderCount { get; set; } = -1;
        public Color TabHeaderBackgroundColor { get; set; }
        public double TabHeight { get; set; } = 48;
        public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; } = new SelectionIndicatorSettings();
        public TabHeaderPosition TabHeaderPosition { get; set; } = TabHeaderPosition.Top;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ChildElements.Inherit(this, Items.Cast<Element>());
        }
    }
}
