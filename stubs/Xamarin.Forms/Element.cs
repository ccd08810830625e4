// Stand-in for Xamarin.Forms (not the real package): the element tree, visual elements and layouts.
// Nothing here measures or draws; visual properties hold their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public abstract class Element : BindableObject
    {
        private Element m_elParent;
        internal readonly Dictionary<string, object> m_dicNames = new Dictionary<string, object>();


        public Element Parent
        {
            get { return m_elParent; }
            set
            {
                if (m_elParent == value)
                    return;
                m_elParent = value;
                if (value != null)
                    SetInheritedBindingContext(this, value.BindingContext);
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        protected virtual void OnParentSet()
        {
        }

        // The children whose BindingContext follows this element's.
        internal virtual IEnumerable<Element> LogicalChildrenInternal
        {
            get { return Enumerable.Empty<Element>(); }
        }

        protected override void OnBindingContextChanged()
        {
            foreach (Element elChild in LogicalChildrenInternal.ToList())
                if (elChild != null)
                    SetInheritedBindingContext(elChild, BindingContext);
            base.OnBindingContextChanged();
        }

        protected void OnChildAdded(Element child)
        {
            if (child != null)
                child.Parent = this;
        }

        protected void OnChildRemoved(Element child)
        {
            if (child != null && child.Parent == this)
                child.Parent = null;
        }

        public object FindByName(string name)
        {
            for (Element elScope = this; elScope != null; elScope = elScope.Parent)
            {
                object objFound;
                if (elScope.m_dicNames.TryGetValue(name, out objFound))
                    return objFound;
            }
            return null;
        }

        internal ResourceDictionary FindResources(Func<ResourceDictionary, bool> fnHas)
        {
            for (Element elScope = this; elScope != null; elScope = elScope.Parent)
            {
                ResourceDictionary rdResources = (elScope as VisualElement)?.ResourcesOrNull ?? (elScope as Application)?.ResourcesOrNull;
                if (rdResources != null && fnHas(rdResources))
                    return rdResources;
            }
            ResourceDictionary rdApp = Application.Current?.ResourcesOrNull;
            return rdApp != null && fnHas(rdApp) ? rdApp : null;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return (T)element.FindByName(name);
        }
    }

    // A list of child elements that makes its owner their parent.
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        private readonly Element m_elOwner;

        public ElementCollection(Element elOwner) { m_elOwner = elOwner; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item != null)
                item.Parent = m_elOwner;
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            if (item != null && item.Parent == m_elOwner)
                item.Parent = null;
        }

        /// <summary>
        /// Replacing an item raises a removal and then an insertion, where ObservableCollection
        /// raises one Replace notification; the old item loses this owner as its parent before the
        /// new item gains it.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            foreach (T item in this.ToList())
                if (item != null && item.Parent == m_elOwner)
                    item.Parent = null;
            base.ClearItems();
        }
    }

    public class FocusEventArgs : EventArgs
    {
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create("Opacity", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create("MinimumHeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty TabIndexProperty = BindableProperty.Create("TabIndex", typeof(int), typeof(VisualElement), 0);
        public static readonly BindableProperty IsTabStopProperty = BindableProperty.Create("IsTabStop", typeof(bool), typeof(VisualElement), true);
        /// <summary>
        /// A new style is applied over the current values, and nothing the old style set is undone;
        /// in Xamarin.Forms the old style's setters are removed first.
        /// </summary>
        public static readonly BindableProperty StyleProperty = BindableProperty.Create("Style", typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((Style)n)?.ApplyTo(b));

        private ResourceDictionary m_rdResources;

        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
        public double WidthRequest { get { return (double)GetValue(WidthRequestProperty); } set { SetValue(WidthRequestProperty, value); } }
        public double HeightRequest { get { return (double)GetValue(HeightRequestProperty); } set { SetValue(HeightRequestProperty, value); } }
        public double MinimumHeightRequest { get { return (double)GetValue(MinimumHeightRequestProperty); } set { SetValue(MinimumHeightRequestProperty, value); } }
        public int TabIndex { get { return (int)GetValue(TabIndexProperty); } set { SetValue(TabIndexProperty, value); } }
        public bool IsTabStop { get { return (bool)GetValue(IsTabStopProperty); } set { SetValue(IsTabStopProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        /// <summary>
        /// Always -1 here, because nothing is laid out; in Xamarin.Forms these hold -1 only until
        /// the first layout and then the element's real size.
        /// </summary>
        public double Width { get { return -1; } }
        public double Height { get { return -1; } }

        public ResourceDictionary Resources
        {
            get { return m_rdResources ?? (m_rdResources = new ResourceDictionary()); }
            set { m_rdResources = value; }
        }

        internal ResourceDictionary ResourcesOrNull { get { return m_rdResources; } }


        public INavigation Navigation
        {
            get
            {
                for (Element elScope = this; elScope != null; elScope = elScope.Parent)
                    if (elScope is NavigationPage npPage)
                        return npPage.NavigationProxy;
                return Application.Current?.NavigationProxy;
            }
        }

        /// <summary>
        /// Always reports success and moves no focus; in Xamarin.Forms the platform is asked and
        /// the result says whether the element took focus.
        /// </summary>
        public bool Focus()
        {
            return true;
        }

        // Raised by the device as the user moves between controls and closes its pickers: nothing here raises them.
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        // An implicit style (keyed by its target type) applies when the element joins a tree.
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Style != null || Parent == null)
                return;
            // Runs only when no style is set and the element has just joined a tree. The first
            // style found wins, searching the element's own type and then each base type up to but
            // not including VisualElement, keyed by full type name; in Xamarin.Forms an implicit
            // style reaches a derived type only when its ApplyToDerivedTypes is set.
            for (Type tType = GetType(); tType != null && tType != typeof(VisualElement); tType = tType.BaseType)
            {
                string strKey = tType.FullName;
                ResourceDictionary rdFound = FindResources(rd => rd.ContainsKey(strKey));
                if (rdFound != null && rdFound[strKey] is Style sStyle)
                {
                    sStyle.ApplyTo(this);
                    return;
                }
            }
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View), default(Thickness));

        public LayoutOptions HorizontalOptions { get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); } set { SetValue(HorizontalOptionsProperty, value); } }
        public LayoutOptions VerticalOptions { get { return (LayoutOptions)GetValue(VerticalOptionsProperty); } set { SetValue(VerticalOptionsProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        /// <summary>
        /// A plain list: an added recognizer gets no parent, so its BindingContext does not follow
        /// the view's, unlike Xamarin.Forms, which makes the view the parent of each recognizer
        /// added.
        /// </summary>
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Layout), default(Thickness));
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        private readonly ElementCollection<T> m_ecChildren;

        protected Layout() { m_ecChildren = CreateChildren(); }

        internal virtual ElementCollection<T> CreateChildren() { return new ElementCollection<T>(this); }

        public IList<T> Children { get { return m_ecChildren; } }

        internal override IEnumerable<Element> LogicalChildrenInternal { get { return m_ecChildren; } }
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(double), typeof(StackLayout), 6d);
        public StackOrientation Orientation { get { return (StackOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public double Spacing { get { return (double)GetValue(SpacingProperty); } set { SetValue(SpacingProperty, value); } }
    }

    public class RowDefinition : BindableObject
    {
        public RowDefinition() { Height = GridLength.Star; }
        public RowDefinition(GridLength height) { Height = height; }
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition : BindableObject
    {
        public ColumnDefinition() { Width = GridLength.Star; }
        public ColumnDefinition(GridLength width) { Width = width; }
        public GridLength Width { get; set; }
    }

    public sealed class RowDefinitionCollection : List<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public interface IGridList<T> : IList<T> where T : View
    {
        void Add(View view, int left, int top);
        void Add(View view, int left, int right, int top, int bottom);
    }

    public class Grid : Layout<View>
    {
        private sealed class GridChildren : ElementCollection<View>, IGridList<View>
        {
            public GridChildren(Grid gOwner) : base(gOwner) { }

            public void Add(View view, int left, int top) { Add(view, left, left + 1, top, top + 1); }

            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left);
                SetColumnSpan(view, right - left);
                SetRow(view, top);
                SetRowSpan(view, bottom - top);
                Add(view);
            }
        }

        internal override ElementCollection<View> CreateChildren() { return new GridChildren(this); }

        public new IGridList<View> Children { get { return (IGridList<View>)base.Children; } }

        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create("RowSpacing", typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create("ColumnSpacing", typeof(double), typeof(Grid), 6d);

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get { return (double)GetValue(RowSpacingProperty); } set { SetValue(RowSpacingProperty, value); } }
        public double ColumnSpacing { get { return (double)GetValue(ColumnSpacingProperty); } set { SetValue(ColumnSpacingProperty, value); } }

        public static int GetRow(BindableObject bindable) { return (int)bindable.GetValue(RowProperty); }
        public static void SetRow(BindableObject bindable, int value) { bindable.SetValue(RowProperty, value); }
        public static int GetColumn(BindableObject bindable) { return (int)bindable.GetValue(ColumnProperty); }
        public static void SetColumn(BindableObject bindable, int value) { bindable.SetValue(ColumnProperty, value); }
        public static int GetRowSpan(BindableObject bindable) { return (int)bindable.GetValue(RowSpanProperty); }
        public static void SetRowSpan(BindableObject bindable, int value) { bindable.SetValue(RowSpanProperty, value); }
        public static int GetColumnSpan(BindableObject bindable) { return (int)bindable.GetValue(ColumnSpanProperty); }
        public static void SetColumnSpan(BindableObject bindable, int value) { bindable.SetValue(ColumnSpanProperty, value); }
    }

    [Flags]
    public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = 15 }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), default(Rectangle));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) { bindable.SetValue(LayoutBoundsProperty, bounds); }
        public static Rectangle GetLayoutBounds(BindableObject bindable) { return (Rectangle)bindable.GetValue(LayoutBoundsProperty); }
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) { bindable.SetValue(LayoutFlagsProperty, flags); }
        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) { return (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty); }
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);
    }

    public enum ConstraintType { RelativeToParent, RelativeToView, Constant }

    // A layout rule kept as written; nothing lays out here.
    public sealed class Constraint
    {
        public ConstraintType Type { get; set; }
        public string Property { get; set; }
        public double Factor { get; set; }
        public double Constant { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => { ((Element)b).Content_Changed((View)o, (View)n); });
        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        internal override IEnumerable<Element> LogicalChildrenInternal { get { return new Element[] { Content }; } }
    }

    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) => { ((Element)b).Content_Changed((View)o, (View)n); });
        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public ScrollOrientation Orientation { get; set; }
        internal override IEnumerable<Element> LogicalChildrenInternal { get { return new Element[] { Content }; } }
    }

    public static class ElementContentExtensions
    {
        internal static void Content_Changed(this Element elOwner, Element elOld, Element elNew)
        {
            if (elOld != null && elOld.Parent == elOwner)
                elOld.Parent = null;
            if (elNew != null)
                elNew.Parent = elOwner;
        }
    }


    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand), typeof(TapGestureRecognizer), null);
        public System.Windows.Input.ICommand Command { get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get; set; }
        public int NumberOfTapsRequired { get; set; } = 1;
        public event EventHandler Tapped;

        // What a tap on the view does: the handlers and the command.
        public void SendTapped(View vSender)
        {
            Tapped?.Invoke(vSender, new TappedEventArgs(CommandParameter));
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; private set; }
    }
}
