/*
 * Defines the stored data types and small controls behind a SQLite-backed dynamic form system,
 * plus a static registry that builds one DynamicFormGen per stored form. FormGenForm,
 * FormGenField, FormGenResultHeader, FormGenResult and FormGenResultFiles are sqlite-net row
 * classes: a form owns fields, and each submission is a header whose results and files point back
 * to it by GUID. DataRowBindingProxy sits between a field's control and the form's current
 * DataRow, flattening list values to comma-joined text and reporting each change back to the form.
 * DynamicGeneratedForms.Initialise must run before SetCurrentForm or Refresh, since it fills
 * Forms; DebugLog writes exceptions and messages to a DebugLog table whenever its connection is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Timers;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Diagnostics;
using System.Collections.ObjectModel;
using SignaturePad.Forms;
using Xamarin.Forms;
using Syncfusion.SfAutoComplete.XForms;
using FreshMvvm;
using Syncfusion.SfDataGrid.XForms;
using SQLite;
using Syncfusion.Licensing;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;
using Syncfusion.XForms.TabView;
using System.IO;
using System.Net.Http;
using System.Linq.Expressions;
using System.Reflection;
using SOLMEREX.Helpers;
using Syncfusion.XForms.Border;
using Syncfusion.SfNavigationDrawer.XForms;

namespace SOLMEREX.Form_Creator
{
    public partial class DynamicFormGen : INotifyPropertyChanged
    {
        /// <summary>
        /// Stored in FormGenField.ComponentType as its int value, so the member order is part of
        /// the saved data: ShortString is 7, and inserting or reordering members changes what
        /// existing rows mean.
        /// </summary>
        public enum ComponentTypeEnum { Boolean, RadioGroup, Number, NumberUpDown, Currency, Decimal, DecimalUpDown, ShortString, LargeString, Blob, AutoCompleteList, Date, DateTime, Time, Signature, PDFFilePicker, Link };

        /// <summary>
        /// Stored in FormGenField.ListType as an int; Label is 0 and is the default there.
        /// </summary>
        public enum ListItemTypeEnum { Label, Date, Signature, PDF, DateTime, Time, Link };

        /// <summary>
        /// Read back through FormGenField.DataCombineTypeEnum from the stored int DataCombineType;
        /// Addition is 0 and the default, None is 5.
        /// </summary>
        public enum CombineEnum { Addition, Subtraction, Division, Multiplication, Difference, None };

        public partial class OpenFileLabel : Label
        {
            /// <summary>
            /// Two-way bindable byte array for file content; while unset it reads as null, the
            /// default for byte[].
            /// </summary>
            public static readonly BindableProperty FileDataProperty = BindableProperty.Create(propertyName: "FileData", returnType: typeof(byte[]), declaringType: typeof(PDFFilePicker), propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

            /// <summary>
            /// Writes the bytes to strPath combined with strFileName, replacing any file of that
            /// name, then asks the platform launcher to open it with the default app. Exceptions
            /// from the write or the launcher go to the caller, unlike the single-argument
            /// overload.
            /// </summary>
            async Task OpenFile(string strPath, string strFileName, byte[] arrBytes)
            {
                string strFilePath = Path.Combine(strPath, strFileName);
                File.WriteAllBytes(strFilePath, arrBytes);

                var ofRequest = new OpenFileRequest
                {
                    File = new ReadOnlyFile(strFilePath)
                };
                await Launcher.OpenAsync(ofRequest);
            }

            /// <summary>
            /// Opens a file that already exists at strPath; any exception from building the request
            /// or launching is caught and logged through DebugLog rather than thrown.
            /// </summary>
            async Task OpenFile(string strPath)
            {
                try
                {
                    var ofRequest = new OpenFileRequest
                    {
                        File = new ReadOnlyFile(strPath)
                    };
                    await Launcher.OpenAsync(ofRequest);
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
            }
        }

        /// <summary>
        /// Stack of file-opening icon labels that also keeps them in OpenFileButtons, so callers
        /// can reach the buttons without walking Children.
        /// </summary>
        public class MultiFileButtons : StackLayout
        {
            public List<IconLabel> OpenFileButtons = new List<IconLabel>();

            public MultiFileButtons()
            {
            }

            /// <summary>
            /// Adds the button to the list and to the visible children in one step; buttons put
            /// straight into Children bypass this and are absent from OpenFileButtons. Being
            /// declared new, this method is chosen only when the call is made through a
            /// MultiFileButtons reference.
            /// </summary>
            public new void Add(IconLabel obButton)
            {
                OpenFileButtons.Add(obButton);
                Children.Add(obButton);
                
            }
        }

        /// <summary>
        /// Label that opens its own Text as a URI when tapped.
        /// </summary>
        public class Hyperlink : Label
        {
            public Hyperlink()
            {
                // Attaching the recogniser in the constructor makes every instance tappable with
                // no extra setup.
                GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OpenLink()) });
            }

            /// <summary>
            /// async void so the tap command can start it; the whole body sits in the try, so
            /// launcher errors, for example from Text that is not a valid URI, are logged instead
            /// of reaching the UI.
            /// </summary>
            public async void OpenLink()
            {
                try
                {
                    await Launcher.OpenAsync(Text);
                }
                catch (Exception ex)
                {
                    DebugLog.ManageExceptions(ex);
                }
            }
        }

        /// <summary>
        /// Autocomplete box that mirrors its value into the StringValue property, giving bindings a
        /// plain string to work with.
        /// </summary>
        public class ComboBox : SfAutoComplete
        {

            /// <summary>
            /// TwoWay by default, so a binding writes changes back without setting Mode explicitly.
            /// </summary>
            public static readonly BindableProperty StringValueProperty = BindableProperty.Create(propertyName: "StringValue", returnType: typeof(string), declaringType: typeof(ComboBox), propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

            public string StringValue
            {
                get { return (string)GetValue(StringValueProperty); }
                set { SetValue(StringValueProperty, value); }
            }

            public ComboBox()
            {
                ValueChanged += ComboBox_ValueChanged;
            }

            /// <summary>
            /// Copies the bound StringValue into Text; call it once the binding context is set so a
            /// saved value shows. A null StringValue sets Text to null.
            /// </summary>
            public void SetSelected()
            {
                Text = StringValue;
            }

            /// <summary>
            /// Each ValueChanged overwrites StringValue with e.Value, which then flows back out
            /// through a two-way binding.
            /// </summary>
            void ComboBox_ValueChanged(object sender, Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
            {
                StringValue = e.Value;
            }
        }

        /// <summary>
        /// Row class for the DebugLog table plus static helpers around it. Each static helper first
        /// checks m_sacSqLiteConnection and does nothing, or returns an empty list, while it is
        /// null.
        /// </summary>
        public class DebugLog
        {
            /// <summary>
            /// Key and timestamp are filled at construction, so Log only has to supply the text
            /// fields.
            /// </summary>
            public Guid LogsID { get; set; } = Guid.NewGuid();
            public DateTime Timestamp { get; set; } = DateTime.Now;
            public string Page { get; set; } = "";
            public string Function { get; set; } = "";
            public string Description { get; set; } = "";
            public string StackTrace { get; set; } = "";
            public string LineNumber { get; set; } = "";
            public string ColumnNumber { get; set; } = "";
            /// <summary>
            /// Joins the fields with a blank line between each. LineNumber and ColumnNumber already
            /// carry the "Line: " and "Column: " prefixes added in Log, so no label is added here;
            /// for string-only entries both are empty and show as blank lines.
            /// </summary>
            public string Message()
            {
                string strDebugLog = "Timestamp: " + Timestamp.ToString() + "\n\n";
                strDebugLog += "Page: " + Page + "\n\n";
                strDebugLog += "Function: " + Function + "\n\n";
                strDebugLog += "Description: " + Description + "\n\n";
                strDebugLog += "StackTrace: " + StackTrace + "\n\n";
                strDebugLog += LineNumber + "\n\n";
                strDebugLog += ColumnNumber + "\n\n";
                return strDebugLog;
            }

            public static async Task DeletePastLogs()
            {
                if (m_sacSqLiteConnection != null)
                    await m_sacSqLiteConnection.ExecuteAsync("DELETE FROM DebugLog");
            }

            /// <summary>
            /// Deletes rows stamped at or before now plus intDays, so the argument must be negative
            /// to keep recent entries: -30 removes everything 30 or more days old, while 0 removes
            /// everything up to the present moment.
            /// </summary>
            public static async Task DeletePastLogs(int intDays)
            {
                if (m_sacSqLiteConnection != null)
                    await m_sacSqLiteConnection.ExecuteAsync("DELETE FROM DebugLog WHERE Timestamp <= ?", DateTime.Now.AddDays(intDays));
            }

            /// <summary>
            /// async void, so callers cannot await it: the insert completes after the caller has
            /// moved on, and errors thrown inside do not reach the caller's catch block. The table
            /// is created if absent, and entries older than 30 days are pruned on every exception
            /// logged.
            /// </summary>
            public static async void Log(Exception exException)
            {
                if (m_sacSqLiteConnection != null)
                {
                    await m_sacSqLiteConnection.CreateTableAsync<DebugLog>();
                    await DeletePastLogs(-30);
                    // With file information requested, frame 0 is the method where the exception
                    // was thrown; its source file name goes into Page. Without debug symbols the
                    // file name can be null and line and column read 0.
                    StackTrace stTrace = new StackTrace(exException, true);
                    string strClassName = stTrace.GetFrame(0).GetFileName();
                    string strFunctionName = stTrace.GetFrame(0).GetMethod().Name;
                    string strLineNumber = "Line: " + stTrace.GetFrame(0).GetFileLineNumber().ToString();
                    string strColumnNumber = "Column: " + stTrace.GetFrame(0).GetFileColumnNumber().ToString();
                    string strStackTrace = exException.StackTrace;

                    // Only one level of inner exception is appended; deeper InnerException chains
                    // are not followed.
                    if (exException.InnerException != null)
                    {
                        strStackTrace += "\n\nInner Exception: \n" + exException.InnerException.Message + "\n\nStack Trace: \n" + exException.InnerException.StackTrace;
                    }

                    await m_sacSqLiteConnection.InsertAsync(new DebugLog
                    {
                        Page = strClassName,
                        Function = strFunctionName,
                        Description = exException.Message,
                        StackTrace = strStackTrace,
                        LineNumber = strLineNumber,
                        ColumnNumber = strColumnNumber
                    });
                }
            }

            /// <summary>
            /// Plain message entry; unlike the exception overload it does not prune old rows, and
            /// it is also fire-and-forget.
            /// </summary>
            public static async void Log(string strDesc)
            {
                if (m_sacSqLiteConnection != null)
                {
                    await m_sacSqLiteConnection.CreateTableAsync<DebugLog>();
                    
                    await m_sacSqLiteConnection.InsertAsync(new DebugLog
                    {
                        Page = "",
                        Function = "",
                        Description = strDesc,
                        StackTrace = "",
                        LineNumber = "",
                        ColumnNumber = ""
                    });
                    
                }
            }

            /// <summary>
            /// Returns entries newest first. Creating the table beforehand lets this run on a fresh
            /// database, where it returns an empty list.
            /// </summary>
            public static async Task<List<DebugLog>> GetDebugLogs()
            {
                if (m_sacSqLiteConnection != null)
                {
                    await m_sacSqLiteConnection.CreateTableAsync<DebugLog>();
                    return await m_sacSqLiteConnection.Table<DebugLog>().OrderByDescending(d => d.Timestamp).ToListAsync();
                }
                else
                    return new List<DebugLog>();
            }

            /// <summary>
            /// Single entry point used by the controls above; it starts Log and returns at once
            /// without waiting for the insert.
            /// </summary>
            public static void ManageExceptions(Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Adds nothing beyond the three standard exception constructors.
        /// </summary>
        public class AlertException : Exception
        {
            public AlertException() { }
            public AlertException(string message) : base(message) { }
            public AlertException(string message, Exception inner) : base(message, inner) { }
        }

        /// <summary>
        /// sqlite-net row for one form. FormName becomes the key in DynamicGeneratedForms.Forms, so
        /// two rows with the same FormName make Initialise throw on Dictionary.Add.
        /// </summary>
        public class FormGenForm
        {
            /// <summary>
            /// A new instance gets a random key, so a row built in code can be inserted without
            /// assigning one.
            /// </summary>
            [PrimaryKey]
            public Guid FormID
            {
                get;
                set;
            } = Guid.NewGuid();
            public string FormName
            {
                get;
                set;
            } = String.Empty;
            public string Title
            {
                get;
                set;
            } = String.Empty;
            public string TabTitle
            {
                get;
                set;
            } = String.Empty;
            public string TabIcon
            {
                get;
                set;
            } = String.Empty;
            public int TabIconUnicode
            {
                get;
                set;
            } = 0;
            public int FormOrder
            {
                get;
                set;
            } = 0;
            public bool Enabled
            {
                get;
                set;
            } = true;
            public string FormOperatorCodes
            {
                get;
                set;
            } = "";
            public bool FormAllowAllOperators
            {
                get;
                set;
            } = true;

            public FormGenForm()
            {
            }
        }
        /// <summary>
        /// One row per saved submission of a form. FormID has no default and stays Guid.Empty until
        /// set. Result and file rows refer back to it through a property named ResultsHeaderID,
        /// spelled differently from ResultHeaderID here.
        /// </summary>
        public class FormGenResultHeader
        {
            public Guid FormID
            {
                get;
                set;
            }
            [PrimaryKey]
            public Guid ResultHeaderID
            {
                get;
                set;
            } = Guid.NewGuid();
            /// <summary>
            /// Stamped with local time when the object is constructed, not when it is saved.
            /// </summary>
            public DateTime CreatedDate
            {
                get;
                set;
            } = System.DateTime.Now;

            
            /// <summary>
            /// Stays -1 until an operator code is assigned.
            /// </summary>
            public int OperatorCode
            {
                get;
                set;
            } = -1;

            /// <summary>
            /// Uploaded and Deleted both start false on a new object.
            /// </summary>
            public bool Uploaded
            {
                get;
                set;
            } = false;
            public bool Deleted
            {
                get;
                set;
            } = false;

            public FormGenResultHeader()
            {
            }
        }

        /// <summary>
        /// One answer to one field within a submission. The header, form and field GUIDs have no
        /// defaults, so each stays Guid.Empty unless set before saving. Result holds the value as
        /// text; SignatureStrokes holds raw bytes.
        /// </summary>
        public class FormGenResult
        {
            public Guid ResultsHeaderID
            {
                get;
                set;
            }
            public Guid FormID
            {
                get;
                set;
            }
            public Guid FieldID
            {
                get;
                set;
            }
            public string Result
            {
                get;
                set;
            }
            public byte[] SignatureStrokes
            {
                get;
                set;
            }

            [PrimaryKey]
            public Guid ResultID
            {
                get;
                set;
            } = Guid.NewGuid();


            public bool Uploaded
            {
                get;
                set;
            } = false;
            public bool Deleted
            {
                get;
                set;
            } = false;

            public FormGenResult()
            {
            }
        }

        /// <summary>
        /// File attached to one result, linked by form, header and result GUIDs; its content is
        /// kept as a string in ResultFileData next to the file's name and path.
        /// </summary>
        public class FormGenResultFiles
        {
            public Guid FormID
            {
                get;
                set;
            }
            public Guid ResultsHeaderID
            {
                get;
                set;
            }
            public Guid ResultID
            {
                get;
                set;
            }
            [PrimaryKey]
            public Guid ResultFileID
            {
                get;
                set;
            } = Guid.NewGuid();
            public string ResultFileData
            {
                get;
                set;
            }
            public string ResultFileName
            {
                get;
                set;
            }
            public string ResultFilePath
            {
                get;
                set;
            }

            public bool Uploaded
            {
                get;
                set;
            } = false;
            public bool Deleted
            {
                get;
                set;
            } = false;

            public FormGenResultFiles()
            {
            }
        }

        /// <summary>
        /// Definition of one form field. Plain properties are sqlite-net columns holding type,
        /// layout and list settings, while [Ignore] members are computed views or live controls
        /// that are never stored.
        /// </summary>
        public class FormGenField
        {
            public Guid FormID
            {
                get;
                set;
            }
            public string FieldName
            {
                get;
                set;
            }
            public string FieldType
            {
                get;
                set;
            }
            /// <summary>
            /// FieldID as text; DataRowBindingProxy uses it as the DataRow column name, so each
            /// field's data column is named by its GUID.
            /// </summary>
            [Ignore]
            public string ColumnName
            {
                get { return FieldID.ToString(); }
            }
            /// <summary>
            /// Resolves FieldType with Type.GetType, which returns null for a name it cannot
            /// resolve and throws when FieldType is null, as it is on a new object.
            /// </summary>
            [Ignore]
            public Type PropertyType
            {
                get { return Type.GetType(FieldType); }
            }
            public string Label
            {
                get;
                set;
            }
            /// <summary>
            /// Appends an asterisk for required fields: Label "Age" with Required true gives
            /// "Age*".
            /// </summary>
            [Ignore]
            public String LabelContent
            {
                get
                {
                    if (Required)
                        return Label + "*";
                    else
                        return Label;
                }
            }
            public string RadioButtonLabels
            {
                get;
                set;
            }
            /// <summary>
            /// Splits RadioButtonLabels on commas without trimming, so "Yes, No" gives "Yes" and "
            /// No". RadioButtonLabels has no default, so reading this before it is set throws.
            /// </summary>
            [Ignore]
            public List<string> RadioButtons
            {
                get
                {
                    return RadioButtonLabels.Split(',').ToList();
                }
            }
            /// <summary>
            /// This and the other enum views are plain casts of stored ints; an out-of-range number
            /// is not checked and yields an unnamed enum value.
            /// </summary>
            [Ignore]
            public ComponentTypeEnum ComponentTypeEnum
            {
                get { return (ComponentTypeEnum)ComponentType; }
            }
            [Ignore]
            public FontAttributes LabelFontAttribute
            {
                get { return (FontAttributes)FontAttribute; }
            }
            /// <summary>
            /// Thickness takes left, top, right, bottom, so the margin defaults below give 5, 0, 5,
            /// 0 for both label and component.
            /// </summary>
            [Ignore]
            public Thickness LabelMargin
            {
                get { return new Thickness(LabelMarginLeft, LabelMarginTop, LabelMarginRight, LabelMarginBottom); }
            }
            [Ignore]
            public Thickness ComponentMargin
            {
                get { return new Thickness(ComponentMarginLeft, ComponentMarginTop, ComponentMarginRight, ComponentMarginBottom); }
            }
            [Ignore]
            public MultiSelectMode AutoCompleteSelectMode
            {
                get { return (MultiSelectMode)ListSelectMode; }
            }
            [PrimaryKey]
            public Guid FieldID
            {
                get;
                set;
            } = Guid.NewGuid();
            /// <summary>
            /// Defaults to ShortString stored as its int value.
            /// </summary>
            public int ComponentType
            {
                get;
                set;
            } = (int)ComponentTypeEnum.ShortString;
            public int VariableLength
            {
                get;
                set;
            } = 0;
            public double StepValue
            {
                get;
                set;
            } = 0.1;
            public int Order
            {
                get;
                set;
            } = 0;
            public bool Required
            {
                get;
                set;
            } = false;
            public bool IsVariableLength
            {
                get;
                set;
            } = false;
            /// <summary>
            /// Date defaults are day-first; DateTimeFormat uses a 12-hour clock with an AM/PM
            /// designator, and TimeFormat also uses hh, a 12-hour hour, but without a designator.
            /// </summary>
            public string DateFormat
            {
                get;
                set;
            } = "dd/MM/yyyy";
            public string DateTimeFormat
            {
                get;
                set;
            } = "dd/MM/yyyy hh:mm:ss tt";
            public string TimeFormat
            {
                get;
                set;
            } = "hh:mm:ss";
            public bool Enabled
            {
                get;
                set;
            } = true;
            /// <summary>
            /// FontAttribute, HeaderFont and ItemFont hold FontAttributes flags as ints; labels and
            /// headers default to Bold, list items to None.
            /// </summary>
            public int FontAttribute
            {
                get;
                set;
            } = (int)FontAttributes.Bold;
            public int LabelFontSize
            {
                get;
                set;
            } = 15;
            public int ComponentFontSize
            {
                get;
                set;
            } = 15;
            public double LabelMarginLeft
            {
                get;
                set;
            } = 5;
            public double LabelMarginRight
            {
                get;
                set;
            } = 5;
            public double LabelMarginTop
            {
                get;
                set;
            } = 0;
            public double LabelMarginBottom
            {
                get;
                set;
            } = 0;
            public double ComponentMarginLeft
            {
                get;
                set;
            } = 5;
            public double ComponentMarginRight
            {
                get;
                set;
            } = 5;
            public double ComponentMarginTop
            {
                get;
                set;
            } = 0;
            public double ComponentMarginBottom
            {
                get;
                set;
            } = 0;
            public string PlaceHolder
            {
                get;
                set;
            } = "";
            /// <summary>
            /// Stored as an int and read through AutoCompleteSelectMode; defaults to Delimiter.
            /// </summary>
            public int ListSelectMode
            {
                get;
                set;
            } = (int)MultiSelectMode.Delimiter;
            public int SignatureHeight
            {
                get;
                set;
            } = 200;
            public int FilePickerHeight
            {
                get;
                set;
            } = 100;
            public int PDFViewerHeight
            {
                get;
                set;
            } = 300;
            public string Header
            {
                get;
                set;
            }
            [Ignore]
            public FontAttributes HeaderFontAttribute
            {
                get
                {
                    return (FontAttributes)HeaderFont;
                }
            }
            public int HeaderFont
            {
                get;
                set;
            } = (int)FontAttributes.Bold;
            public int HeaderFontSize
            {
                get;
                set;
            } = 15;
            [Ignore]
            public FontAttributes ItemFontAttribute
            {
                get
                {
                    return (FontAttributes)ItemFont;
                }
            }
            public int ItemFont
            {
                get;
                set;
            } = (int)FontAttributes.None;
            public int ItemFontSize
            {
                get;
                set;
            } = 15;
            [Ignore]
            public ListItemTypeEnum ListItemType
            {
                get
                {
                    return (ListItemTypeEnum)ListType;
                }
            }
            public bool Visible
            {
                get;
                set;
            } = true;
            public int ListType
            {
                get;
                set;
            } = (int)ListItemTypeEnum.Label;
            public string AutoCompleteListTableName
            {
                get;
                set;
            } = string.Empty;
            public string AutoCompleteListTableField
            {
                get;
                set;
            } = string.Empty;
            public string AutoCompleteListTableDisplayField
            {
                get;
                set;
            } = string.Empty;
            /// <summary>
            /// Comma-split of DataCombine; with the empty default this yields one empty string
            /// rather than an empty list.
            /// </summary>
            [Ignore]
            public List<string> DataToCombine
            {
                get { return DataCombine.Split(',').ToList(); }
            }
            public bool IsDataCombine
            {
                get;
                set;
            } = false;
            public string DataCombine
            {
                get;
                set;
            } = string.Empty;
            public string DataCombineResult
            {
                get;
                set;
            } = string.Empty;
            [Ignore]
            public CombineEnum DataCombineTypeEnum
            {
                get { return (CombineEnum)DataCombineType; }
            }
            public bool IsDefault
            {
                get;
                set;
            } = false;
            public int DataCombineType
            {
                get;
                set;
            } = (int)CombineEnum.Addition;
            /// <summary>
            /// Live views created at run time for entry and for display; [Ignore] keeps both out of
            /// the table.
            /// </summary>
            [Ignore]
            public View EntryControl
            {
                get;
                set;
            }
            [Ignore]
            public View ViewControl
            {
                get;
                set;
            }
            public bool DataGrouping
            {
                get;
                set;
            } = false;
            public bool DataGroupingASC
            {
                get;
                set;
            } = false;
            /// <summary>
            /// No default, so it is null until set.
            /// </summary>
            public string DataGroupingFormat
            {
                get;
                set;
            }

            public FormGenField() { }
        }

        /// <summary>
        /// Links one field's control to the form's current row: reads and writes go to SelectedRow
        /// under the field's ColumnName, and every real change is reported back through
        /// FormDataChanged.
        /// </summary>
        public class DataRowBindingProxy
        {
            public FormGenField Field;
            private DynamicFormGen m_dgfForm;

            public DataRowBindingProxy(DynamicFormGen dgfForm, FormGenField fgfField)
            {
                m_dgfForm = dgfForm;
                Field = fgfField;
            }

            /// <summary>
            /// Flattens list-style values to one comma-joined string so they fit a single column: a
            /// List&lt;string&gt; of "a" and "b" becomes "a,b". Only List and ObservableCollection
            /// of string or object are matched; any other value, including a List&lt;int&gt;, is
            /// returned unchanged.
            /// </summary>
            public object SetResult(Object oValue)
            {
                object oRetValue = oValue;
                if (oValue is List<String>)
                    oRetValue = String.Join(",", (oValue as List<String>).ToArray());
                else if (oValue is List<Object>)
                    oRetValue = String.Join(",", (oValue as List<Object>).ToArray());
                else if (oValue is ObservableCollection<String>)
                    oRetValue = String.Join(",", (oValue as ObservableCollection<String>).ToArray());
                else if (oValue is ObservableCollection<Object>)
                    oRetValue = String.Join(",", (oValue as ObservableCollection<Object>).ToArray());

                return oRetValue;
            }

            /// <summary>
            /// Turns a database null into a C# null so bound controls see null rather than DBNull.
            /// </summary>
            public object GetResult(Object oValue)
            {
                if (oValue is DBNull)
                    return null;
                else
                    return oValue;
            }

            public Object Value
            {
                get
                {
                    return GetResult(m_dgfForm.SelectedRow[Field.ColumnName]);
                }

                set
                {
                    // Compares the incoming value before flattening, so equal scalars skip the
                    // write and the notification, while a list never equals the stored joined
                    // string and so is always written and announced again.
                    if (!object.Equals(m_dgfForm.SelectedRow[Field.ColumnName], value))
                    {
                        m_dgfForm.SelectedRow[Field.ColumnName] = SetResult(value);
                        // Notification comes after the write so the form reads the new value.
                        m_dgfForm.FormDataChanged(Field.ColumnName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Process-wide registry of generated forms and the shared navigation drawer and tab view built
    /// around them.
    /// </summary>
    public static class DynamicGeneratedForms
    {
        public static List<DynamicFormGen.FormGenForm> FormList = new List<DynamicFormGen.FormGenForm>();
        /// <summary>
        /// Null until Initialise runs; SetCurrentForm and Refresh both depend on it.
        /// </summary>
        public static Dictionary<string, DynamicFormGen> Forms;
        public static bool Initialised = false;
        public static Color BackgroundColour = Color.FromHex("#2196F3");

        public static DynamicFormGen CurrentForm;
        public static Grid Header;
        public static TableView NavTable;
        public static TableSection MainSection;
        public static SfTabView MainTabView;
        public static Command ScreenLoadCommand;
        public static Command ScreenFinishedCommand;
        public static int SelectedIndex = 0;

        /// <summary>
        /// Opened by the first Initialise call and kept for the life of the process.
        /// </summary>
        static SQLiteAsyncConnection m_sacSqLiteConnection = null;

        /// <summary>
        /// Throws KeyNotFoundException for a name that is not a loaded FormName, and fails before
        /// Initialise because Forms is still null.
        /// </summary>
        public static void SetCurrentForm(string strFormName)
        {
            CurrentForm = Forms[strFormName];
        }

        /// <summary>
        /// First call: opens the connection, loads every FormGenForm row, builds the drawer header
        /// and tab view settings, and creates one DynamicFormGen per form. Every call then reloads
        /// each form's list, but only the first initialises each form and adds its navigation item,
        /// so the callbacks and cCancel take effect on the first call alone.
        /// </summary>
        public static async void Initialise(Page pCurrentPage, string strSQLiteConnection, SfTabView sfMainTabView, SfNavigationDrawer sfNavDraw, EventHandler<DynamicFormGen.FormGenArgs> ListView_ItemTapped = null, EventHandler<DynamicFormGen.FormGenArgs> DataEntry_Click = null, EventHandler<DynamicFormGen.FormGenArgs> DataEdit_Click = null, Command cCancel = null  )
        {
            if (!Initialised)
            {
                MainTabView = sfMainTabView;
                // The second argument makes sqlite-net store DateTime values as ticks.
                m_sacSqLiteConnection = new SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase, true);
                FormList = await m_sacSqLiteConnection.Table<DynamicFormGen.FormGenForm>().ToListAsync();

                Header = new Grid();
                Image imIcon = new Image();
                // UWP loads the icon from the Assets folder by relative URI; other platforms
                // resolve it by file name.
                if (Device.RuntimePlatform == "UWP")
                    imIcon.Source = new Uri("Assets/icon.png", UriKind.Relative);
                else
                    imIcon.Source = ImageSource.FromFile("icon.png");
                Header.BackgroundColor = BackgroundColour;
                Header.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                Grid.SetRow(imIcon, 0);
                Header.Children.Add(imIcon);

                NavTable = new TableView { Root = new TableRoot(), HasUnevenRows = true, Intent = TableIntent.Form };
                MainSection = new TableSection();
                // Existing tabs are cleared so only the forms initialised below occupy the tab
                // view.
                MainTabView.Items.Clear();
                MainTabView.DisplayMode = TabDisplayMode.ImageWithText;
                MainTabView.EnableSwiping = false;
                MainTabView.OverflowMode = OverflowMode.Scroll;
                MainTabView.IsTabStop = false;
                MainTabView.TabHeaderPosition = TabHeaderPosition.Bottom;
                // Three tab headers are visible at once; OverflowMode.Scroll lets further tabs be
                // scrolled into view.
                MainTabView.VisibleHeaderCount = 3;
                MainTabView.TabHeaderBackgroundColor = BackgroundColour;
                MainTabView.TabHeight = 70;
                MainTabView.SelectionIndicatorSettings = new SelectionIndicatorSettings() { Color = Color.White, Position = SelectionIndicatorPosition.Top };

                Forms = new Dictionary<string, DynamicFormGen>();

                // Dictionary.Add throws ArgumentException on a repeated FormName, so form names
                // must be unique for initialisation to complete.
                foreach (DynamicFormGen.FormGenForm fgForm in FormList)
                {
                    Forms.Add(fgForm.FormName, new DynamicFormGen(fgForm, MyDeclaration.SQLiteDatabase, AppSettings.Operator.fldOperatorCode));
                }
            }

            // GetList is awaited before InitialiseForm, so on the first call each form's list is
            // loaded before its UI is built.
            foreach (KeyValuePair<string, DynamicFormGen> kvpForm in Forms)
            {
                await kvpForm.Value.GetList();
                if (!Initialised)
                {
                    // ScreenLoadCommand and ScreenFinishedCommand are passed with whatever values
                    // they hold now, so they must be assigned before the first Initialise to take
                    // effect.
                    await kvpForm.Value.InitialiseForm(pCurrentPage, MainTabView, ListView_ItemTapped, DataEntry_Click, DataEdit_Click, cCancel, ScreenLoadCommand, ScreenFinishedCommand);
                    // Navigation items are added in the order Forms enumerates its entries.
                    MainSection.Add(kvpForm.Value.CreateNavItem(MainTabView, sfNavDraw));
                }
            }

            if (!Initialised)
            {
                NavTable.Root.Add(MainSection);
                sfNavDraw.DrawerHeaderView = Header;
                sfNavDraw.DrawerContentView = NavTable;
            }
            // Set only after every form has been processed, so the first-call branches above run
            // until this point.
            Initialised = true;
        }

        /// <summary>
        /// Switches the tab view to the stored SelectedIndex.
        /// </summary>
        private static void Cell_Tapped(object sender, EventArgs e)
        {
            MainTabView.SelectedIndex = SelectedIndex;
        }

        /// <summary>
        /// Reloads each form's list one after another; Forms must already exist, so Initialise has
        /// to have run first.
        /// </summary>
        public static async void Refresh()
        {
            foreach (KeyValuePair<string, DynamicFormGen> kvpForm in Forms)
            {
                await kvpForm.Value.GetList();
            }
        }

        /// <summary>
        /// Reads an entire SQL Server table into a new DataTable; SqlDataAdapter.Fill opens a
        /// closed connection itself and closes it again. Doubling each ] keeps the name inside the
        /// bracketed identifier, so "a]b" becomes [a]]b], and a null name gives empty brackets.
        /// </summary>
        public static DataTable GetDataTable(SqlConnection scConnection, string strTableName)
        {
            DataTable dtResult = new DataTable();
            using (var cmd = scConnection.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM [" + strTableName?.Replace("]", "]]") + "];";
                using (var adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(dtResult);
                }
            }
            return dtResult;
        }
    }
}
