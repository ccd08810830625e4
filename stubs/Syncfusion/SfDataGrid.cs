// Stand-in for the Syncfusion.Xamarin.SfDataGrid package (not the real one): the data grid, its columns
// and its style. Nothing is measured or drawn; the grid's records are those of its ItemsSource, and its
// events are raised when a caller acts the way a user's touch would (SendGridTapped, SendLoadMore).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer { None, LastColumnFill, SizeToHeader, Auto, Star }

    public enum GridLinesVisibility { None, Horizontal, Vertical, Both }

    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex) { RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
    }

    public class GridTappedEventArgs : EventArgs
    {
        public GridTappedEventArgs(RowColumnIndex rowColumnIndex, object rowData) { RowColumnIndex = rowColumnIndex; RowData = rowData; }
        public RowColumnIndex RowColumnIndex { get; private set; }
        public object RowData { get; private set; }
    }

    public delegate void GridTappedEventHandler(object sender, GridTappedEventArgs e);

    /// <summary>
    /// No QueryRowHeight event exists here, so nothing raises these arguments; the real SfDataGrid
    /// raises it to ask each row's height.
    /// </summary>
    public class QueryRowHeightEventArgs : EventArgs
    {
        public QueryRowHeightEventArgs(int rowIndex, double height) { RowIndex = rowIndex; Height = height; }
        public int RowIndex { get; private set; }
        public double Height { get; set; }
        public bool Handled { get; set; }
    }

    // The colours the grid would draw with; a subclass overrides the ones it changes.
    public class DataGridStyle
    {
        public virtual Color GetHeaderBackgroundColor() { return Color.Default; }
        public virtual Color GetHeaderForegroundColor() { return Color.Default; }
        public virtual Color GetRecordBackgroundColor() { return Color.Default; }
        public virtual Color GetRecordForegroundColor() { return Color.Default; }
        public virtual Color GetSelectionBackgroundColor() { return Color.Default; }
        public virtual Color GetSelectionForegroundColor() { return Color.Default; }
        public virtual Color GetCaptionSummaryRowBackgroundColor() { return Color.Default; }
        public virtual Color GetBorderColor() { return Color.Default; }
        public virtual Color GetAlternatingRowBackgroundColor() { return Color.Default; }
        public virtual GridLinesVisibility GetGridLinesVisibility() { return GridLinesVisibility.Horizontal; }
    }

    public class GridColumn : BindableObject
    {
        public string MappingName { get; set; }
        public string HeaderText { get; set; }
        public FontAttributes HeaderFontAttribute { get; set; }
        public double HeaderCellTextSize { get; set; } = 14;
        public string Format { get; set; }
        public BindingBase DisplayBinding { get; set; }
    }

    public class GridTextColumn : GridColumn
    {
    }

    public class GridDateTimeColumn : GridColumn
    {
    }

    public class GridImageColumn : GridColumn
    {
    }

    public class GridTemplateColumn : GridColumn
    {
        public DataTemplate CellTemplate { get; set; }
    }

    public class Columns : ObservableCollection<GridColumn>
    {
    }

    public class SfDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(object), typeof(SfDataGrid), null);

        public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public Columns Columns { get; set; } = new Columns();
        public bool AutoGenerateColumns { get; set; } = true;
        /// <summary>
        /// ColumnSizer, AllowDiagonalScrolling, AllowEditing and AllowSorting are kept but change
        /// nothing here; the real grid uses them to size columns, scroll, edit and sort.
        /// </summary>
        public ColumnSizer ColumnSizer { get; set; } = ColumnSizer.None;
        public bool AllowDiagonalScrolling { get; set; }
        public bool AllowEditing { get; set; }
        public bool AllowSorting { get; set; }
        public bool AllowLoadMore { get; set; }
        /// <summary>
        /// A plain property here, unlike the real grid's bindable LoadMoreCommand, so a XAML
        /// Binding cannot set it.
        /// </summary>
        public ICommand LoadMoreCommand { get; set; }
        public bool IsBusy { get; set; }
        public bool ShowColumnWhenGrouped { get; set; } = true;
        public bool CanUseViewFilter { get; set; }
        public double RowHeight { get; set; } = 48;
        public DataGridStyle GridStyle { get; set; } = new DataGridStyle();

        public event GridTappedEventHandler GridTapped;

        // Nothing is measured here: every row is RowHeight high.
        public double GetRowHeight(int rowIndex)
        {
            return RowHeight;
        }

        // What a tap on a record's row does: GridTapped with that record. intRecordIndex counts the
        // records of ItemsSource from 0 (for a DataTable or DataView, the rows its view shows, as
        // DataRowView); RowColumnIndex.RowIndex counts the header row as 0, as the real grid does.
        public void SendGridTapped(int intRecordIndex, int intColumnIndex = 0)
        {
            List<object> lstRecords = GetRecords();
            if (intRecordIndex < 0 || intRecordIndex >= lstRecords.Count)
                throw new ArgumentOutOfRangeException(nameof(intRecordIndex), "The grid shows " + lstRecords.Count + " records.");
            if (IsEnabled)
                GridTapped?.Invoke(this, new GridTappedEventArgs(new RowColumnIndex(intRecordIndex + 1, intColumnIndex), lstRecords[intRecordIndex]));
        }

        // The same, for a record given by itself (one of the records of ItemsSource).
        public void SendGridTapped(object objRecord, int intColumnIndex = 0)
        {
            int intRecordIndex = GetRecords().IndexOf(objRecord);
            if (intRecordIndex < 0)
                throw new ArgumentException("The record is not one the grid shows.", nameof(objRecord));
            SendGridTapped(intRecordIndex, intColumnIndex);
        }

        // What scrolling to the end does when AllowLoadMore is on: LoadMoreCommand runs.
        public void SendLoadMore()
        {
            ICommand cmdLoadMore = LoadMoreCommand;
            if (IsEnabled && AllowLoadMore && cmdLoadMore != null && cmdLoadMore.CanExecute(null))
                cmdLoadMore.Execute(null);
        }

        private List<object> GetRecords()
        {
            object objSource = ItemsSource;
            if (objSource is IListSource ilsSource)
                objSource = ilsSource.GetList();
            IEnumerable ieSource = objSource as IEnumerable;
            return ieSource == null || objSource is string ? new List<object>() : ieSource.Cast<object>().ToList();
        }
    }
}
