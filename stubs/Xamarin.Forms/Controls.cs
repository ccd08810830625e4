// Stand-in for Xamarin.Forms (not the real package): the controls and cells. Nothing is drawn;
// each control's properties hold their values and its events are raised when a caller acts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum TextAlignment { Start, Center, End }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum TableIntent { Menu, Settings, Form, Data }

    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Text { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
        public static Keyboard Email { get; } = new Keyboard();
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; private set; }
        public string NewTextValue { get; private set; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; private set; }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; private set; }
        public DateTime NewDate { get; private set; }
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Label), -1d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Label), FontAttributes.None);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Label), null);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(Label), TextAlignment.Start);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }
        public Font Font { get { return Font.SystemFontOfSize(FontSize); } set { FontSize = value.FontSize; } }
        /// <summary>
        /// FormattedText is a plain property here, and setting it or Text leaves the other
        /// unchanged; in Xamarin.Forms it is bindable, and setting one of the two to a non-null
        /// value clears the other.
        /// </summary>
        public FormattedString FormattedText { get; set; }
    }

    public class Span : BindableObject
    {
        public string Text { get; set; }
    }

    public class FormattedString
    {
        public IList<Span> Spans { get; } = new List<Span>();
        public static implicit operator FormattedString(string text) { FormattedString fsText = new FormattedString(); fsText.Spans.Add(new Span { Text = text }); return fsText; }
        public override string ToString() { return string.Concat(System.Linq.Enumerable.Select(Spans, s => s.Text)); }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button), null,
            propertyChanged: (b, o, n) => ((Button)b).OnCommandChanged((ICommand)o, (ICommand)n));
        /// <summary>
        /// This property has no change handler here, so a new CommandParameter does not run
        /// CanExecute again or update IsEnabled; Xamarin.Forms re-evaluates the command when the
        /// parameter changes.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(Button), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Button), -1d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Button), FontAttributes.None);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Button), null);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(double), typeof(Button), -1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(Button), -1);
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(Button), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public double BorderWidth { get { return (double)GetValue(BorderWidthProperty); } set { SetValue(BorderWidthProperty, value); } }
        public int CornerRadius { get { return (int)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }

        public event EventHandler Clicked;

        private void OnCommandChanged(ICommand cmdOld, ICommand cmdNew)
        {
            if (cmdOld != null)
                cmdOld.CanExecuteChanged -= Command_CanExecuteChanged;
            if (cmdNew != null)
            {
                cmdNew.CanExecuteChanged += Command_CanExecuteChanged;
                Command_CanExecuteChanged(cmdNew, EventArgs.Empty);
            }
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            ICommand cmdCommand = Command;
            if (cmdCommand != null)
                IsEnabled = cmdCommand.CanExecute(CommandParameter);
        }

        // What a press on the button does on a device: Clicked, then the command when it can run.
        public void SendClicked()
        {
            if (!IsEnabled)
                return;
            // Here Clicked is raised before the command, and the command runs only if CanExecute
            // is true at that moment; Xamarin.Forms runs the command first without asking
            // CanExecute again, then raises Clicked.
            Clicked?.Invoke(this, EventArgs.Empty);
            ICommand cmdCommand = Command;
            if (cmdCommand != null && cmdCommand.CanExecute(CommandParameter))
                cmdCommand.Execute(CommandParameter);
        }
    }

    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(InputView), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(InputView), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(InputView), -1d);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(InputView), Keyboard.Default);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string Placeholder { get { return (string)GetValue(PlaceholderProperty); } set { SetValue(PlaceholderProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public Keyboard Keyboard { get { return (Keyboard)GetValue(KeyboardProperty); } set { SetValue(KeyboardProperty, value); } }
        public FontAttributes FontAttributes { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;

        public void SendCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(Entry), false);
        public bool IsPassword { get { return (bool)GetValue(IsPasswordProperty); } set { SetValue(IsPasswordProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public enum EditorAutoSizeOption { Disabled, TextChanges }

    public class Editor : InputView
    {
        public EditorAutoSizeOption AutoSize { get; set; }
    }

    public class SearchBar : InputView
    {
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(Switch), false, BindingMode.TwoWay);
        public bool IsToggled { get { return (bool)GetValue(IsToggledProperty); } set { SetValue(IsToggledProperty, value); } }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public bool IsChecked { get { return (bool)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public Color Color { get; set; }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public class DatePicker : View
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create("Date", typeof(DateTime), typeof(DatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)),
            coerceValue: (b, v) => CoerceDate((DatePicker)b, ((DateTime)v).Date), defaultValueCreator: b => DateTime.Today);
        // As the real one: the date part only, within MinimumDate and MaximumDate
        private static object CoerceDate(DatePicker dpPicker, DateTime dtDate)
        {
            return dtDate > dpPicker.MaximumDate ? dpPicker.MaximumDate : dtDate < dpPicker.MinimumDate ? dpPicker.MinimumDate : dtDate;
        }
        public static readonly BindableProperty FormatProperty = BindableProperty.Create("Format", typeof(string), typeof(DatePicker), "d");
        public DateTime Date { get { return (DateTime)GetValue(DateProperty); } set { SetValue(DateProperty, value); } }
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        /// <summary>
        /// MinimumDate and MaximumDate are plain properties here, so changing one does not pull a
        /// Date that is already set back into range; the coercion only acts on the next Date set.
        /// In Xamarin.Forms they are bindable, and a change moves Date back inside the range.
        /// </summary>
        public DateTime MinimumDate { get; set; } = new DateTime(1900, 1, 1);
        public DateTime MaximumDate { get; set; } = new DateTime(2100, 12, 31);
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class TimePicker : View
    {
        /// <summary>
        /// TimeProperty has no validation here, so any TimeSpan is kept; Xamarin.Forms rejects a
        /// time below zero, or of 24 hours or more, with an ArgumentException from SetValue.
        /// </summary>
        public static readonly BindableProperty TimeProperty = BindableProperty.Create("Time", typeof(TimeSpan), typeof(TimePicker), TimeSpan.Zero, BindingMode.TwoWay);
        public static readonly BindableProperty FormatProperty = BindableProperty.Create("Format", typeof(string), typeof(TimePicker), "t");
        public TimeSpan Time { get { return (TimeSpan)GetValue(TimeProperty); } set { SetValue(TimeProperty, value); } }
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
    }

    public class Picker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(Picker), null);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(Picker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).SelectedItem_Changed(n));
        /// <summary>
        /// SelectedIndex is not coerced here, so an index past the end stays as set while
        /// SelectedItem becomes null. With 3 items, SelectedIndex = 7 stays 7 here, where
        /// Xamarin.Forms clamps it to 2 (its range is -1 up to the last item's index).
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).SelectedIndex_Changed((int)n));
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Picker), null);

        public IList ItemsSource { get { return (IList)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        /// <summary>
        /// Items is never filled from ItemsSource here, and ItemList reads ItemsSource directly;
        /// Xamarin.Forms fills Items with each source item's display text when ItemsSource is set.
        /// </summary>
        public IList<string> Items { get; } = new List<string>();

        private IList ItemList { get { return ItemsSource ?? (IList)Items; } }

        private void SelectedItem_Changed(object objItem)
        {
            SelectedIndex = objItem == null ? -1 : ItemList.IndexOf(objItem);
        }

        private void SelectedIndex_Changed(int intIndex)
        {
            SelectedItem = intIndex >= 0 && intIndex < ItemList.Count ? ItemList[intIndex] : null;
        }
    }

    public class ProgressBar : View
    {
        /// <summary>
        /// Progress is not clamped here; Xamarin.Forms coerces it into the range 0 to 1, so setting
        /// 1.5 reads back as 1 there but as 1.5 here.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create("Progress", typeof(double), typeof(ProgressBar), 0d);
        public double Progress { get { return (double)GetValue(ProgressProperty); } set { SetValue(ProgressProperty, value); } }
    }

    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) { return new FileImageSource { File = file }; }
        public static ImageSource FromStream(Func<Stream> stream) { return new StreamImageSource { Stream = stream }; }
        /// <summary>
        /// A string always becomes a FileImageSource here, even an absolute http address;
        /// Xamarin.Forms gives a UriImageSource for an absolute URI whose scheme is not file.
        /// </summary>
        public static implicit operator ImageSource(string source) { return FromFile(source); }
        public static implicit operator ImageSource(Uri uri) { return new UriImageSource { Uri = uri }; }
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }
    }

    public sealed class ImageSourceConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
        /// <summary>
        /// As with the implicit conversion, every string becomes a FileImageSource here; the
        /// Xamarin.Forms converter turns an absolute non-file URI into a UriImageSource.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) { return ImageSource.FromFile((string)value); }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create("Aspect", typeof(Aspect), typeof(Image), Aspect.AspectFit);
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Aspect Aspect { get { return (Aspect)GetValue(AspectProperty); } set { SetValue(AspectProperty, value); } }
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) { return new UrlWebViewSource { Url = url }; }
    }

    public sealed class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(WebViewSource), typeof(WebView), null);
        public WebViewSource Source { get { return (WebViewSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
    }

    public class DataTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
        public DataTemplate(Type type) { LoadTemplate = () => Activator.CreateInstance(type); }
        public Func<object> LoadTemplate { get; set; }
        public object CreateContent() { return LoadTemplate?.Invoke(); }
    }

    public abstract class Cell : Element
    {
        public bool IsEnabled { get; set; } = true;
        public double Height { get; set; } = -1;
        public event EventHandler Tapped;
        public void OnTapped() { Tapped?.Invoke(this, EventArgs.Empty); }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        private View m_vView;
        public View View
        {
            get { return m_vView; }
            set { this.Content_Changed(m_vView, value); m_vView = value; }
        }
        internal override IEnumerable<Element> LogicalChildrenInternal { get { return new Element[] { m_vView }; } }
    }

    [ContentProperty("Children")]
    public class TableSectionBase<T> : Element, IList<T> where T : Element
    {
        private readonly ElementCollection<T> m_ecChildren;
        public TableSectionBase() { m_ecChildren = new ElementCollection<T>(this); }
        public TableSectionBase(string title) : this() { Title = title; }
        public string Title { get; set; }
        public IList<T> Children { get { return m_ecChildren; } }
        internal override IEnumerable<Element> LogicalChildrenInternal { get { return m_ecChildren; } }
        public T this[int index] { get { return m_ecChildren[index]; } set { m_ecChildren[index] = value; } }
        public int Count { get { return m_ecChildren.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(T item) { m_ecChildren.Add(item); }
        public void Add(IEnumerable<T> items) { foreach (T item in items) m_ecChildren.Add(item); }
        public void Clear() { m_ecChildren.Clear(); }
        public bool Contains(T item) { return m_ecChildren.Contains(item); }
        public void CopyTo(T[] array, int arrayIndex) { m_ecChildren.CopyTo(array, arrayIndex); }
        public IEnumerator<T> GetEnumerator() { return m_ecChildren.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_ecChildren.GetEnumerator(); }
        public int IndexOf(T item) { return m_ecChildren.IndexOf(item); }
        public void Insert(int index, T item) { m_ecChildren.Insert(index, item); }
        public bool Remove(T item) { return m_ecChildren.Remove(item); }
        public void RemoveAt(int index) { m_ecChildren.RemoveAt(index); }
    }

    public class TableSection : TableSectionBase<Cell>
    {
        public TableSection() { }
        public TableSection(string title) : base(title) { }
    }

    public sealed class TableRoot : TableSectionBase<TableSection>
    {
        public TableRoot() { }
        public TableRoot(string title) : base(title) { }
    }

    [ContentProperty("Root")]
    public class TableView : View
    {
        private TableRoot m_trRoot;
        public TableView() { Root = new TableRoot(); }
        public TableView(TableRoot root) { Root = root; }
        public TableRoot Root
        {
            get { return m_trRoot; }
            set { this.Content_Changed(m_trRoot, value); m_trRoot = value; }
        }
        public TableIntent Intent { get; set; }
        public bool HasUnevenRows { get; set; }
        public int RowHeight { get; set; } = -1;
        internal override IEnumerable<Element> LogicalChildrenInternal { get { return new Element[] { m_trRoot }; } }
    }
}
