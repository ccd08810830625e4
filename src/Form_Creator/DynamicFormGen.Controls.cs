/*
 * Provides the custom Xamarin.Forms controls and value converters nested in DynamicFormGen. These
 * cover signature capture with a compact binary stroke format, single- and multi-file pickers, a
 * navigation-drawer row that switches tabs, bindable web and PDF viewers, a radio group that
 * reports the checked text, date/time pickers, and views that hand a file path to the platform
 * launcher. Most controls expose their value as a two-way BindableProperty (ImageData, FileData,
 * PDFData, SelectedItem, DateTime), so a binding can read back what the user entered. The pickers
 * copy each chosen file into LocalApplicationData under a GUID-plus-extension name and replace
 * FilePath with that copy. Most failures are passed to DebugLog.ManageExceptions instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections;
using Syncfusion.XForms.TabView;
using static SOLMEREX.Form_Creator.DynamicFormGen.MultiFilePicker;
using static Xamarin.Essentials.Permissions;
using Syncfusion.SfNavigationDrawer.XForms;
using Plugin.Settings.Abstractions;



namespace SOLMEREX.Form_Creator
{
    public partial class DynamicFormGen : INotifyPropertyChanged
    {
        public partial class GroupFormatStringConverter : IValueConverter
        {
            /// <summary>
            /// Produces an empty string for every input, whatever the value, target type or
            /// parameter.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return "";
            }

            /// <summary>
            /// Only one-way bindings are supported; a two-way binding that writes back through this
            /// converter throws.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        public class GroupConverter : IValueConverter
        {
            public GroupConverter()
            {
            }

            /// <summary>
            /// Returns an empty string regardless of value, so a bound target always shows blank
            /// text.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return "";
            }

            /// <summary>
            /// Also yields an empty string rather than throwing, so a write-back through this
            /// converter stores "" in the source.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return "";
            }
        }

        public class TimeConverter : IValueConverter
        {
            public TimeConverter()
            {
            }

            /// <summary>
            /// Formats a TimeSpan as zero-padded hours, minutes and seconds, dropping days and
            /// fractions. For example, 1 day 2:03:04.5 becomes "02:03:04". Null or any non-TimeSpan
            /// value yields an empty string.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                string strTime = "";
                try
                {
                    if (value != null)
                    {
                        // The hh specifier prints only the hours component (0-23), so the total
                        // hours of a span over a day are not shown.
                        if (value is TimeSpan)
                            strTime = ((TimeSpan)value).ToString("hh\\:mm\\:ss");
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
                return strTime;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        public class SignaturePad : global::SignaturePad.Forms.SignaturePadView
        {
            /// <summary>
            /// Two-way so that the PNG bytes produced by SetImageData flow back to whatever the
            /// form bound this property to.
            /// </summary>
            public static readonly BindableProperty ImageDataProperty = BindableProperty.Create("ImageData", typeof(byte[]), typeof(SignaturePad), null, BindingMode.TwoWay);

            public SignaturePad()
            {
            }

            public byte[] ImageData
            {
                get { return (byte[])GetValue(ImageDataProperty); }
                set { SetValue(ImageDataProperty, value); }
            }

            /// <summary>
            /// Renders the current signature as PNG and stores the bytes in ImageData. A null
            /// stream clears ImageData to null. Any exception is logged and leaves ImageData
            /// unchanged.
            /// </summary>
            public async Task SetImageData()
            {
                try
                {
                    using Stream sStream = await GetImageStreamAsync(global::SignaturePad.Forms.SignatureImageFormat.Png, true, true);
                    if (sStream == null)
                        ImageData = null;
                    else
                    {
                        // Copies into a MemoryStream so the whole image can be taken as one byte
                        // array regardless of the source stream type.
                        using (MemoryStream ms = new MemoryStream())
                        {
                            sStream.CopyTo(ms);
                            ImageData = ms.ToArray();
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
            }

            /// <summary>
            /// Replaces the drawn strokes at once. For example, this can restore points returned by
            /// DeserializeSignature.
            /// </summary>
            public void SetStrokes(IEnumerable<IEnumerable<Point>> iStrokes)
            {
                Strokes = iStrokes;
            }

            /// <summary>
            /// Same as SetStrokes but waits one second first, so callers that await it see the
            /// strokes assigned only after that delay.
            /// </summary>
            public async Task LoadStrokes(IEnumerable<IEnumerable<Point>> iStrokes)
            {
                await Task.Delay(1000);
                Strokes = iStrokes;
            }

            /// <summary>
            /// Writes strokes as a little-endian Int32 stroke count, then for each stroke an Int32
            /// point count followed by X and Y doubles. One stroke of two points takes 4 + 4 + 2*16
            /// = 40 bytes. Any exception, including a null argument, is logged and an empty array
            /// is returned.
            /// </summary>
            public static byte[] SerializeSignature(IEnumerable<IEnumerable<Point>> ieieStrokes)
            {
                try
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (BinaryWriter writer = new BinaryWriter(ms))
                        {
                            IEnumerable<Point>[] arrStrokes = ieieStrokes.ToArray();
                            writer.Write(arrStrokes.Length);
                            foreach (IEnumerable<Point> stroke in arrStrokes)
                            {
                                Point[] arrPoints = stroke.ToArray();
                                writer.Write(arrPoints.Length);
                                foreach (Point point in arrPoints)
                                {
                                    writer.Write(point.X);
                                    writer.Write(point.Y);
                                }
                            }
                        }
                        // Reached after the writer's using block has flushed and disposed it.
                        // MemoryStream.ToArray still works on a closed stream, so the full buffer
                        // is returned.
                        return ms.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
                return new byte[0];
            }

            /// <summary>
            /// Reads the layout written by SerializeSignature. Null or empty input gives an empty
            /// array. Truncated data raises EndOfStreamException, which is logged, and only the
            /// strokes completed before that point are returned; a partially read stroke is
            /// discarded.
            /// </summary>
            public static Point[][] DeserializeSignature(byte[] abytStrokes)
            {
                List<Point[]> lstStrokes = new List<Point[]>();
                try
                {
                    if (abytStrokes != null)
                    {
                        using (MemoryStream ms = new MemoryStream(abytStrokes))
                        using (BinaryReader reader = new BinaryReader(ms))
                        {
                            int intStrokeCount = reader.ReadInt32();
                            for (int intStroke = 0; intStroke < intStrokeCount; intStroke++)
                            {
                                int intPointCount = reader.ReadInt32();
                                List<Point> lstPoints = new List<Point>();
                                for (int intPoint = 0; intPoint < intPointCount; intPoint++)
                                {
                                    // C# evaluates arguments left to right, so the first double
                                    // read is X and the second is Y, matching the write order.
                                    Point point = new Point(reader.ReadDouble(), reader.ReadDouble());
                                    lstPoints.Add(point);
                                }
                                lstStrokes.Add(lstPoints.ToArray());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
                return lstStrokes.ToArray();
            }
        }

        public class PDFFilePicker : Button
        {
            /// <summary>
            /// Holds the picked file's bytes; two-way so the form can read the content after a
            /// pick.
            /// </summary>
            public static readonly BindableProperty FileDataProperty = BindableProperty.Create("FileData", typeof(byte[]), typeof(PDFFilePicker), null, BindingMode.TwoWay);

            /// <summary>
            /// Forms the local copy's file name together with FileType, so distinct pickers need
            /// distinct IDs to keep separate copies.
            /// </summary>
            public Guid FileID { get; set; }
            public PickOptions FileOptions = new PickOptions();
            /// <summary>
            /// Overwritten from the picked file's extension before saving, so this default only
            /// stands until a file is picked.
            /// </summary>
            public string FileType { get; set; } = ".PNG";
            public string FileName { get; set; } = string.Empty;
            public string FilePath { get; set; } = string.Empty;

            private string m_strLocalApplicationDataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            public PDFFilePicker(PickOptions pkFileOptions)
            {
                FileOptions = pkFileOptions;
                Clicked += PDFFilePicker_Clicked;
            }

            /// <summary>
            /// Opens the system picker. Cancelling returns null and leaves every property as it
            /// was. On a pick, the name, extension and source path are taken first, and then the
            /// content is copied locally, which also replaces FilePath with the local copy's path.
            /// </summary>
            private async void PDFFilePicker_Clicked(object sender, EventArgs e)
            {
                try
                {
                    FileResult frFile = await FilePicker.PickAsync(FileOptions);
                    if (frFile != null)
                    {
                        FileName = frFile.FileName;
                        // Path.GetExtension keeps the dot, e.g. "report.pdf" gives ".pdf". A name
                        // without an extension gives "", and the copy is then saved without one.
                        FileType = Path.GetExtension(FileName);
                        FilePath = frFile.FullPath;
                        using (Stream sFile = await frFile.OpenReadAsync())
                            await SaveFileData(sFile);
                        // Runs even when SaveFileData failed, because that method logs its own
                        // exceptions instead of throwing.
                        Text = FileName;
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
            }

            public byte[] FileData
            {
                get { return (byte[])GetValue(FileDataProperty); }
                set { SetValue(FileDataProperty, value); }
            }

            /// <summary>
            /// Buffers the stream into FileData and writes it to LocalApplicationData as FileID
            /// followed by FileType, e.g. "&lt;guid&gt;.pdf". FilePath is reassigned only after the
            /// write succeeds, so on failure it keeps its previous value.
            /// </summary>
            public async Task SaveFileData(Stream sStream)
            {
                try
                {
                    string strFilePath = Path.Combine(m_strLocalApplicationDataFilePath, FileID.ToString() + FileType);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        await sStream.CopyToAsync(ms);
                        FileData = ms.ToArray();
                        File.WriteAllBytes(strFilePath, FileData);
                        FilePath = strFilePath;
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
            }
        }

        public class MultiFilePicker : Button
        {
            public PickOptions FileOptions = new PickOptions();
            /// <summary>
            /// Public list of the files currently chosen, each carrying its ID, name, path and,
            /// once picked in this session, its bytes.
            /// </summary>
            public List<PickedFile> Files = new List<PickedFile>();

            /// <summary>
            /// Seeds Files from previously stored result records, so the button shows their names
            /// before any new pick. Those entries carry name, ID and path but no FileData. The list
            /// must not be null, since it is enumerated.
            /// </summary>
            public MultiFilePicker(PickOptions pkFileOptions, List<FormGenResultFiles> lstFiles)
            {
                FileOptions = pkFileOptions;
                SetFiles(lstFiles);
                SetButtonText();
                Clicked += MultiFilePicker_Clicked;
            }

            private void SetFiles(List<FormGenResultFiles> lstFiles)
            {
                foreach (FormGenResultFiles resultFile in lstFiles)
                {
                    PickedFile pfFile = new PickedFile(resultFile.ResultFileName, resultFile.ResultFileID, resultFile.ResultFilePath);
                    Files.Add(pfFile);
                }
            }

            /// <summary>
            /// Chooses the caption from the count: 0 files gives "FILE", 1 file gives that file's
            /// name, and 3 files give "Multiple Files(3)".
            /// </summary>
            private void SetButtonText()
            {
                if (!(Files.Count > 0))
                    Text = "FILE";
                else if (Files.Count == 1)
                    Text = Files[0].FileName;
                else
                    Text = "Multiple Files(" + Files.Count.ToString() + ")";
            }

            /// <summary>
            /// A new pick replaces the whole selection rather than adding to it. Cancelling returns
            /// null and keeps the existing files.
            /// </summary>
            private async void MultiFilePicker_Clicked(object sender, EventArgs e)
            {
                try
                {
                    IEnumerable<FileResult> ieFiles = await FilePicker.PickMultipleAsync(FileOptions);
                    if (ieFiles != null)
                    {
                        Text = "Loading Files...";
                        try
                        {
                            // Cleared only after the picker returns a result, so the stored files
                            // are lost only once a new selection is made.
                            Files.Clear();
                            foreach (FileResult frFile in ieFiles)
                            {
                                // Each picked file gets a fresh GUID, so picking the same file
                                // twice produces two separate local copies.
                                PickedFile pfFile = new PickedFile(frFile.FileName, Guid.NewGuid(), frFile.FullPath);
                                using (Stream sFile = await frFile.OpenReadAsync())
                                    await pfFile.SaveFileData(sFile);
                                Files.Add(pfFile);
                            }
                        }
                        finally
                        {
                            // In finally so that the "Loading Files..." caption is always
                            // replaced, even if opening a file stream throws midway. In that case
                            // the caption reflects only the files added before the failure.
                            SetButtonText();
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
            }

            /// <summary>
            /// One entry in MultiFilePicker.Files. FilePath starts as the given path and is
            /// switched to the local copy after SaveFileData succeeds.
            /// </summary>
            public class PickedFile
            {
                public string FileName { get; set; }
                public Guid FileID { get; set; }
                public string FilePath { get; set; }
                public byte[] FileData { get; set; }

                private string m_strLocalApplicationDataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                public string FileType { get; set; } = ".PNG";

                public PickedFile(string strFileName, Guid gFileID, string strFilePath)
                {
                    FileName = strFileName;
                    FileID = gFileID;
                    FilePath = strFilePath;
                    // Derives the saved extension from the name, so a name without an extension
                    // yields "" rather than keeping the ".PNG" default.
                    FileType = Path.GetExtension(strFileName);
                }

                /// <summary>
                /// Same local-copy logic as PDFFilePicker.SaveFileData: the data is buffered into
                /// FileData and written to LocalApplicationData as FileID plus FileType. Errors are
                /// logged, and FilePath then keeps its earlier value.
                /// </summary>
                public async Task SaveFileData(Stream sStream)
                {
                    try
                    {
                        string strFilePath = Path.Combine(m_strLocalApplicationDataFilePath, FileID.ToString() + FileType);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            await sStream.CopyToAsync(ms);
                            FileData = ms.ToArray();
                            File.WriteAllBytes(strFilePath, FileData);
                            FilePath = strFilePath;
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugLog.ManageExceptions(ex);
                    }
                }
            }
        }

        /// <summary>
        /// A drawer list row that shows an icon glyph beside a caption. Tapping it selects a tab in
        /// the supplied tab view and toggles the supplied drawer.
        /// </summary>
        public class NavItem : ViewCell
        {
            private SfTabView MainTabView;
            private SfNavigationDrawer NavDraw;

            public string NavText { get; set; } = string.Empty;
            public int NavIndex { get; set; } = 0;
            public string IconFontFamily = "";
            public int IconUnicode = 0;

            public NavItem(string strText, int intNavIndex, string strIconFontFamily, int intIconUnicode, SfTabView tvMainTabView, SfNavigationDrawer ndNavDraw)
            {
                NavText = strText;
                NavIndex = intNavIndex;
                MainTabView = tvMainTabView;
                NavDraw = ndNavDraw;
                IconFontFamily = strIconFontFamily;
                IconUnicode = intIconUnicode;

                Xamarin.Forms.Grid grid = new Xamarin.Forms.Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.White
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                // ConvertFromUtf32 turns the numeric code point into the glyph string. It throws
                // ArgumentOutOfRangeException for surrogate values or values above 0x10FFFF, so
                // IconUnicode must be a valid scalar value.
                Label iconLabel = new Label() { Text = char.ConvertFromUtf32(IconUnicode), FontFamily = IconFontFamily, TextColor = Color.Black };
                iconLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, iconLabel);
                Label textLabel = new Label() { Text = NavText, TextColor = Color.Black };
                textLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, textLabel);

                Xamarin.Forms.Grid.SetColumn(iconLabel, 0);
                Xamarin.Forms.Grid.SetColumn(textLabel, 1);
                grid.Children.Add(iconLabel);
                grid.Children.Add(textLabel);

                Tapped += NavItem_Tapped;
                View = grid;
            }

            /// <summary>
            /// Sets the tab first and then toggles the drawer. Because ToggleDrawer flips the
            /// state, an open drawer closes after the selection.
            /// </summary>
            private void NavItem_Tapped(object sender, EventArgs e)
            {
                MainTabView.SelectedIndex = NavIndex;
                NavDraw.ToggleDrawer();
            }
        }

        public class CustomWebView : WebView
        {
            /// <summary>
            /// The change callback copies each new Uri string into Source through the implicit
            /// string-to-WebViewSource conversion, so binding Uri is enough to navigate.
            /// </summary>
            public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(CustomWebView), null, BindingMode.OneWay, propertyChanged: (b, o, n) => ((CustomWebView)b).Source = (string)n);

            public CustomWebView()
            {
            }

            public string Uri
            {
                get { return (string)GetValue(UriProperty); }
                set { SetValue(UriProperty, value); }
            }
        }

        public class PDFViewer : Syncfusion.SfPdfViewer.XForms.SfPdfViewer
        {
            /// <summary>
            /// Setting PDFData triggers OnPDFDataChanged, which loads the bytes into the viewer.
            /// </summary>
            public static readonly BindableProperty PDFDataProperty = BindableProperty.Create("PDFData", typeof(byte[]), typeof(PDFViewer), null, BindingMode.TwoWay, null, OnPDFDataChanged);

            /// <summary>
            /// Kept alive after loading so that Load can pass the same stream again, and so it can
            /// be disposed when new data replaces it.
            /// </summary>
            private MemoryStream m_msPdfDocument;

            public PDFViewer()
            {
            }

            /// <summary>
            /// Only a non-null byte array loads anything. Setting PDFData to null leaves the
            /// current document and stream in place. The previous stream is disposed before the new
            /// one is created.
            /// </summary>
            private static void OnPDFDataChanged(BindableObject bindable, object oldValue, object newValue)
            {
                PDFViewer viewer = bindable as PDFViewer;
                if (viewer != null && newValue is byte[] arrBytes)
                {
                    if (viewer.m_msPdfDocument != null)
                    {
                        viewer.m_msPdfDocument.Dispose();
                        viewer.m_msPdfDocument = null;
                    }
                    viewer.m_msPdfDocument = new MemoryStream(arrBytes);
                    viewer.LoadDocument(viewer.m_msPdfDocument);
                }
            }

            public byte[] PDFData
            {
                get => (byte[])GetValue(PDFDataProperty);
                set => SetValue(PDFDataProperty, value);
            }

            /// <summary>
            /// Reloads whatever stream the last PDFData change created; before any data has been
            /// set, the field holds null.
            /// </summary>
            public void Load()
            {
                LoadDocument(m_msPdfDocument);
            }
        }

        public class RadioGroup : SfRadioGroup
        {
            /// <summary>
            /// Two-way string that mirrors the Text of the checked button, and that CheckItem reads
            /// to restore a selection.
            /// </summary>
            public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(string), typeof(RadioGroup), null, BindingMode.TwoWay);

            /// <summary>
            /// Shared by every button added through Add, so they act as one exclusive group and
            /// report changes through a single event.
            /// </summary>
            private SfRadioGroupKey m_rgkGroupKey;

            public RadioGroup()
            {
                m_rgkGroupKey = new SfRadioGroupKey();
                m_rgkGroupKey.CheckedChanged += m_rgkGroupKey_CheckedChanged;
            }

            /// <summary>
            /// Ignores events without a current item, so SelectedItem keeps its last value when
            /// nothing is reported as checked.
            /// </summary>
            private void m_rgkGroupKey_CheckedChanged(object sender, Syncfusion.XForms.Buttons.CheckedChangedEventArgs e)
            {
                if (e.CurrentItem != null)
                    SelectedItem = e.CurrentItem.Text;
            }

            /// <summary>
            /// Buttons must be added through this method rather than straight to Children, or they
            /// will not join the key and their checks will not update SelectedItem.
            /// </summary>
            public void Add(SfRadioButton rbButton)
            {
                rbButton.GroupKey = m_rgkGroupKey;
                Children.Add(rbButton);
            }

            /// <summary>
            /// Checks each child whose Text equals SelectedItem. Call it after the buttons are
            /// added and SelectedItem is set. Every child must be an SfRadioButton, because the
            /// foreach casts each one.
            /// </summary>
            public void CheckItem()
            {
                foreach (SfRadioButton rbButton in Children)
                {
                    if (rbButton.Text == SelectedItem)
                        rbButton.IsChecked = true;
                }
            }

            public string SelectedItem
            {
                get => (string)GetValue(SelectedItemProperty);
                set => SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// Shows the value as a label. Tapping the label focuses a hidden date picker, closing it
        /// moves focus to a hidden time picker, and each picker writes its part back into DateTime
        /// when it loses focus.
        /// </summary>
        public class DateTimePicker : ContentView, INotifyPropertyChanged
        {
            /// <summary>
            /// The default System.DateTime.Now is evaluated once, when the BindableProperty is
            /// created, so every picker without a set value starts at that single moment.
            /// </summary>
            public static readonly BindableProperty DateTimeProperty = BindableProperty.Create("DateTime", typeof(System.DateTime), typeof(DateTimePicker), System.DateTime.Now, BindingMode.TwoWay, null, DTPropertyChanged);

            private Label m_lLabel;
            private DatePicker m_dpDatePicker;
            private TimePicker m_tpTimePicker;

            public DateTimePicker()
            {
                m_lLabel = new Label();
                m_dpDatePicker = new DatePicker { IsVisible = false };
                m_tpTimePicker = new TimePicker { IsVisible = false };
                // One-way from this control, so the pickers open on the current value. User
                // choices come back only through the Unfocused handlers.
                m_dpDatePicker.SetBinding(DatePicker.DateProperty, new Binding("DateTime", BindingMode.OneWay, source: this));
                m_tpTimePicker.SetBinding(TimePicker.TimeProperty, new Binding("DateTime.TimeOfDay", BindingMode.OneWay, source: this));
                m_lLabel.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(FocusDatePicker) });
                m_dpDatePicker.Unfocused += DatePicker_Unfocused;
                m_tpTimePicker.Unfocused += TimePicker_Unfocused;
                Content = new StackLayout { Children = { m_lLabel, m_dpDatePicker, m_tpTimePicker } };
            }

            /// <summary>
            /// Replaces only the time of day. With DateTime at 14:30 on some day and a value of
            /// 09:15, the result is that same day at 09:15.
            /// </summary>
            private TimeSpan m_tsTime
            {
                get { return DateTime.TimeOfDay; }
                set { DateTime = DateTime.Date + value; }
            }

            /// <summary>
            /// Replaces only the date, keeping the existing time of day.
            /// </summary>
            private System.DateTime m_dtDate
            {
                get { return DateTime.Date; }
                set { DateTime = value.Date + DateTime.TimeOfDay; }
            }

            /// <summary>
            /// Passed to DateTime.ToString; a null or empty format gives the general "G" pattern.
            /// </summary>
            public string StringFormat { get; set; }

            public System.DateTime DateTime
            {
                get { return (System.DateTime)GetValue(DateTimeProperty); }
                set
                {
                    // SetValue invokes DTPropertyChanged only when the value actually changes. The
                    // label therefore stays empty until a differing value is assigned, because the
                    // constructor does not fill it.
                    SetValue(DateTimeProperty, value);
                    OnPropertyChanged("DateTime");
                }
            }

            private void UpdateEntryText()
            {
                m_lLabel.Text = DateTime.ToString(StringFormat);
            }

            private static void DTPropertyChanged(BindableObject bindable, object oldValue, object newValue)
            {
                DateTimePicker picker = bindable as DateTimePicker;
                picker.UpdateEntryText();
            }

            /// <summary>
            /// Merges the chosen time. The resulting DateTime change refreshes the label through
            /// DTPropertyChanged.
            /// </summary>
            private void TimePicker_Unfocused(object sender, FocusEventArgs args) => m_tsTime = m_tpTimePicker.Time;

            private void Picker_Unfocused(object sender, FocusEventArgs args) => UpdateEntryText();

            private void FocusDatePicker() => m_dpDatePicker.Focus();

            /// <summary>
            /// Queued onto the main thread. It moves focus to the time picker first, so the
            /// date-then-time sequence continues, then merges the chosen date and refreshes the
            /// label.
            /// </summary>
            private void DatePicker_Unfocused(object sender, FocusEventArgs args)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    m_tpTimePicker.Focus();
                    m_dtDate = m_dpDatePicker.Date;
                    UpdateEntryText();
                });
            }
        }

        /// <summary>
        /// A plain vertical pair of public pickers with no combined value. Callers read
        /// DatePicker.Date and TimePicker.Time themselves.
        /// </summary>
        public class DateAndTimePicker : ContentView
        {
            public DatePicker DatePicker;
            public TimePicker TimePicker;

            public DateAndTimePicker()
            {
                DatePicker = new DatePicker();
                TimePicker = new TimePicker();
                StackLayout stack = new StackLayout();
                stack.Children.Add(DatePicker);
                stack.Children.Add(TimePicker);
                Content = stack;
            }
        }

        public class OpenFileButton : Button
        {
            public static readonly BindableProperty FileDataProperty = BindableProperty.Create("FileData", typeof(byte[]), typeof(PDFFilePicker), null, BindingMode.TwoWay);

            public string FilePath { get; set; }

            /// <summary>
            /// Shows the bare file name as the button caption once assigned.
            /// </summary>
            public string FileName
            {
                get { return m_strFileName; }
                set
                {
                    m_strFileName = value;
                    Text = m_strFileName;
                }
            }

            public byte[] FileData
            {
                get { return (byte[])GetValue(FileDataProperty); }
                set { SetValue(FileDataProperty, value); }
            }

            private string m_strFileName = string.Empty;

            public OpenFileButton()
            {
                // FileName is still empty here, so the initial caption is just the prefix until
                // FileName is set.
                Text = "Open File: " + FileName;
                Clicked += OpenFileButton_Clicked;
            }

            /// <summary>
            /// Opens whatever FilePath holds when clicked, so FilePath must be set before the user
            /// taps.
            /// </summary>
            private async void OpenFileButton_Clicked(object sender, EventArgs e)
            {
                await OpenFile(FilePath);
            }

            private async Task OpenFile(string strPath, string strFileName, byte[] arrBytes)
            {
                string strFilePath = Path.Combine(strPath, strFileName);
                File.WriteAllBytes(strFilePath, arrBytes);
                OpenFileRequest ofRequest = new OpenFileRequest() { File = new ReadOnlyFile(strFilePath) };
                await Launcher.OpenAsync(ofRequest);
            }

            /// <summary>
            /// Hands the path to the platform launcher, which opens it in an app registered for
            /// that file type. Errors, such as no handler or a bad path, are logged rather than
            /// thrown.
            /// </summary>
            private async Task OpenFile(string strPath)
            {
                try
                {
                    OpenFileRequest ofRequest = new OpenFileRequest() { File = new ReadOnlyFile(strPath) };
                    await Launcher.OpenAsync(ofRequest);
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
            }
        }

        /// <summary>
        /// A horizontal icon-plus-name row that opens FilePath through the launcher when tapped.
        /// </summary>
        public class IconLabel : StackLayout
        {
            public static readonly BindableProperty FileDataProperty = BindableProperty.Create("FileData", typeof(byte[]), typeof(PDFFilePicker), null, BindingMode.TwoWay);

            /// <summary>
            /// The stored size is applied to both labels only when this setter runs. Until then
            /// they keep the Label default rather than 15.
            /// </summary>
            public double FontSize
            {
                get { return m_dblFontSize; }
                set
                {
                    m_dblFontSize = value;
                    Icon.FontSize = m_dblFontSize;
                    TextLabel.FontSize = m_dblFontSize;
                }
            }

            public string FilePath { get; set; }

            public string FileName
            {
                get { return m_strFileName; }
                set
                {
                    m_strFileName = value;
                    TextLabel.Text = m_strFileName;
                }
            }

            public byte[] FileData
            {
                get { return (byte[])GetValue(FileDataProperty); }
                set { SetValue(FileDataProperty, value); }
            }

            private double m_dblFontSize = 15;
            private string m_strFileName = string.Empty;
            public Label Icon = new Label();
            public Label TextLabel = new Label();

            public IconLabel(string strFont, int intIcon)
            {
                Orientation = StackOrientation.Horizontal;
                HorizontalOptions = LayoutOptions.StartAndExpand;
                // The icon font name is adjusted per platform by FontAwesome, and the code point
                // is turned into its glyph.
                Icon = new Label() { Text = char.ConvertFromUtf32(intIcon), FontFamily = FontAwesome(strFont), TextColor = Color.Black };
                TextLabel = new Label() { Text = FileName, TextColor = Color.Black };
                GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Open()) });
                Children.Add(Icon);
                Children.Add(TextLabel);
            }

            private async void Open()
            {
                await OpenFile(FilePath);
            }

            private async Task OpenFile(string strPath, string strFileName, byte[] arrBytes)
            {
                string strFilePath = Path.Combine(strPath, strFileName);
                File.WriteAllBytes(strFilePath, arrBytes);
                OpenFileRequest ofRequest = new OpenFileRequest() { File = new ReadOnlyFile(strFilePath) };
                await Launcher.OpenAsync(ofRequest);
            }

            /// <summary>
            /// Passes the path to the platform launcher and logs any failure instead of throwing.
            /// </summary>
            private async Task OpenFile(string strPath)
            {
                try
                {
                    OpenFileRequest ofRequest = new OpenFileRequest() { File = new ReadOnlyFile(strPath) };
                    await Launcher.OpenAsync(ofRequest);
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
            }

            /// <summary>
            /// Maps a font file name to the reference each platform expects. For "fa.otf", iOS
            /// keeps "fa.otf", Android gets "fa.otf#Font Awesome", and other platforms get
            /// "Assets/Fonts/fa.otf#Font Awesome".
            /// </summary>
            private string FontAwesome(string strIconFontFamily)
            {
                if (Device.RuntimePlatform == "iOS")
                    return strIconFontFamily;
                else if (Device.RuntimePlatform == "Android")
                    return strIconFontFamily + "#Font Awesome";
                else
                    return "Assets/Fonts/" + strIconFontFamily + "#Font Awesome";
            }
        }

        public partial class OpenFileLabel : Label
        {
            /// <summary>
            /// Path that a tap passes to OpenFile, so it should be set before the label is tapped.
            /// </summary>
            public string FilePath { get; set; }

            /// <summary>
            /// Shows the name after a "File: " prefix; before any assignment the label reads "File:
            /// ".
            /// </summary>
            public string FileName
            {
                get { return m_strFileName; }
                set
                {
                    m_strFileName = value;
                    Text = "File: " + m_strFileName;
                }
            }

            public byte[] FileData
            {
                get { return (byte[])GetValue(FileDataProperty); }
                set { SetValue(FileDataProperty, value); }
            }

            private string m_strFileName = string.Empty;

            public OpenFileLabel()
            {
                Text = "File: " + m_strFileName;
                GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Open()) });
            }

            /// <summary>
            /// Tap handler: forwards the current FilePath to OpenFile.
            /// </summary>
            private async void Open()
            {
                await OpenFile(FilePath);
            }
        }
    }
}
