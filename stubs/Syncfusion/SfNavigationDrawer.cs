// Stand-in for the Syncfusion.Xamarin.SfNavigationDrawer package (not the real one): the navigation
// drawer. Nothing slides or is drawn; its views are part of the element tree, and ToggleDrawer (what
// the hamburger button calls) flips IsOpen.
using Syncfusion.Internals;
using Xamarin.Forms;

namespace Syncfusion.SfNavigationDrawer.XForms
{
    [ContentProperty("ContentView")]
    public class SfNavigationDrawer : View
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create("IsOpen", typeof(bool), typeof(SfNavigationDrawer), false, BindingMode.TwoWay);

        private View m_vContentView;
        private View m_vDrawerContentView;
        private View m_vDrawerHeaderView;

        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }

        // The main view, shown beside (under) the drawer.
        public View ContentView
        {
            get { return m_vContentView; }
            set { ChildElements.Replace(this, m_vContentView, value); m_vContentView = value; OnPropertyChanged(); }
        }

        public View DrawerContentView
        {
            get { return m_vDrawerContentView; }
            set { ChildElements.Replace(this, m_vDrawerContentView, value); m_vDrawerContentView = value; OnPropertyChanged(); }
        }

        public View DrawerHeaderView
        {
            get { return m_vDrawerHeaderView; }
            set { ChildElements.Replace(this, m_vDrawerHeaderView, value); m_vDrawerHeaderView = value; OnPropertyChanged(); }
        }

        // Opens the drawer when it is closed and closes it when it is open.
        public void ToggleDrawer()
        {
            IsOpen = !IsOpen;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ChildElements.Inherit(this, new Element[] { m_vContentView, m_vDrawerContentView, m_vDrawerHeaderView });
        }
    }
}
