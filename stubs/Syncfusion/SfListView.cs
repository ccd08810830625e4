// Stand-in for the Syncfusion.Xamarin.SfListView package (not the real one): the list view. Nothing is
// drawn; the templates' views are made part of the element tree (the header view takes the list's
// BindingContext, each item view its item), and ItemTapped is raised when a caller taps an item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Syncfusion.Internals;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData) { ItemData = itemData; }
        public object ItemData { get; private set; }
    }

    public delegate void ItemTappedEventHandler(object sender, ItemTappedEventArgs e);

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(object), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).ItemsSource_Changed(o, n));

        private DataTemplate m_dtItemTemplate;
        private DataTemplate m_dtHeaderTemplate;
        private View m_vHeader;
        private readonly List<View> m_lstItemViews = new List<View>();

        public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }

        /// <summary>
        /// A plain property here, unlike the real list view's bindable ItemTemplate, so a XAML
        /// Binding cannot set it.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return m_dtItemTemplate; }
            set { m_dtItemTemplate = value; RealizeItems(); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return m_dtHeaderTemplate; }
            set
            {
                m_dtHeaderTemplate = value;
                View vHeader = value?.CreateContent() as View;
                ChildElements.Replace(this, m_vHeader, vHeader);
                m_vHeader = vHeader;
            }
        }

        public event ItemTappedEventHandler ItemTapped;

        // What a tap on an item does: ItemTapped with that item (one of ItemsSource's; for a DataTable
        // or DataView, a DataRowView of the rows its view shows).
        public void SendItemTapped(object objItem)
        {
            if (IsEnabled)
                ItemTapped?.Invoke(this, new ItemTappedEventArgs(objItem));
        }

        // The same, for the item at intIndex (from 0) of ItemsSource.
        public void SendItemTapped(int intIndex)
        {
            List<object> lstItems = GetItems();
            if (intIndex < 0 || intIndex >= lstItems.Count)
                throw new ArgumentOutOfRangeException(nameof(intIndex), "The list shows " + lstItems.Count + " items.");
            SendItemTapped(lstItems[intIndex]);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ChildElements.Inherit(this, new Element[] { m_vHeader });
        }

        private void ItemsSource_Changed(object objOld, object objNew)
        {
            if (objOld is INotifyCollectionChanged inccOld)
                inccOld.CollectionChanged -= ItemsSource_CollectionChanged;
            if (objNew is INotifyCollectionChanged inccNew)
                inccNew.CollectionChanged += ItemsSource_CollectionChanged;
            RealizeItems();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RealizeItems();
        }

        // One view from ItemTemplate per item, with the item as its BindingContext.
        private void RealizeItems()
        {
            foreach (View vItem in m_lstItemViews)
                ChildElements.Replace(this, vItem, null);
            m_lstItemViews.Clear();
            if (m_dtItemTemplate == null)
                return;
            foreach (object objItem in GetItems())
            {
                if (m_dtItemTemplate.CreateContent() is View vItem)
                {
                    vItem.BindingContext = objItem;
                    ChildElements.Replace(this, null, vItem);
                    m_lstItemViews.Add(vItem);
                }
            }
        }

        private List<object> GetItems()
        {
            object objSource = ItemsSource;
            if (objSource is IListSource ilsSource)
                objSource = ilsSource.GetList();
            IEnumerable ieSource = objSource as IEnumerable;
            return ieSource == null || objSource is string ? new List<object>() : ieSource.Cast<object>().ToList();
        }
    }
}
