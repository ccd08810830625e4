/*
 * Builds a Xamarin.Forms data-entry form from a tree of procedures, groups and questions, and
 * keeps each question's answer in step with the control that edits it. Question.CreateComponent
 * turns one question into a ViewCell holding a label and an input control chosen by its type,
 * seeds a default answer when none is set, and wires a change handler that writes the control's
 * value back into QuestionAnswer. SetUpForm reads the procedure at ProcedureIndex, sorts its
 * groups and questions, gives every question the next tab index, and fills three public content
 * views: a title at the top, a scrolling table in the middle and Cancel/Save buttons at the
 * bottom. SetUpForm must run before those views show anything.
 */
using Newtonsoft.Json;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace SOLMEREX.Models
{
    /// <summary>
    /// Holds the procedure tree and the three content views a page can host; the views stay empty
    /// until SetUpForm runs.
    /// </summary>
    public class QuestionGen
    {
        /// <summary>
        /// CreateComponent has a branch for ten of these twelve values; Blob and Signature reach
        /// its default branch and get an empty cell.
        /// </summary>
        public enum QuestionTypeEnum
        {
            Boolean = 0,
            Number = 1,
            NumberUpDown = 2,
            Currency = 3,
            Decimal = 4,
            DecimalUpDown = 5,
            ShortString = 6,
            LargeString = 7,
            Blob = 8,
            AutoCompleteList = 9,
            DateTime = 10,
            Signature = 11
        }

        /// <summary>
        /// Top level of the tree; SetUpForm renders the Groups of only one procedure, the one at
        /// ProcedureIndex.
        /// </summary>
        public class Procedure
        {
            public string ProcedureName { get; set; }
            public Guid ProcedureID { get; set; } = Guid.NewGuid();
            public ObservableCollection<Group> Groups { get; set; } = new ObservableCollection<Group>();
        }

        /// <summary>
        /// Becomes one TableSection headed by GroupName, but only while it has at least one
        /// question.
        /// </summary>
        public class Group
        {
            public string GroupName { get; set; }
            public Guid GroupID { get; set; } = Guid.NewGuid();
            public ObservableCollection<Question> Questions { get; set; } = new ObservableCollection<Question>();
            public string TableName { get; set; }
        }

        /// <summary>
        /// Describes one form field and also stores its current answer, so the same instance must
        /// be kept to read back what the user entered.
        /// </summary>
        public class Question
        {
            /// <summary>
            /// Raw text without the required marker; the marker is added only on read.
            /// </summary>
            private string m_strQuestionContent = "";

            /// <summary>
            /// Label text for the field, for example "Name" with Required set reads as "Name*".
            /// Assigning the value read from a required question stores the asterisk, so a later
            /// read shows two.
            /// </summary>
            public string QuestionContent
            {
                get
                {
                    // Appends the marker on every read instead of storing it, so switching
                    // Required later changes the label the next time a control is built.
                    if (Required) return m_strQuestionContent + "*";
                    else return m_strQuestionContent;
                }
                // Stores the text as given, with no marker added or removed.
                set => m_strQuestionContent = value;
            }

            public Guid QuestionID { get; set; } = Guid.NewGuid();

            /// <summary>
            /// Chooses which Create method CreateComponent calls.
            /// </summary>
            public QuestionTypeEnum QuestionTypeName { get; set; }
            /// <summary>
            /// Used as the maximum number of fraction digits by the Decimal, DecimalUpDown and
            /// Currency controls; for example 2 allows at most two digits after the point.
            /// </summary>
            public int QuestionTypeVariableLength { get; set; }

            public Guid GroupID { get; set; }
            public string GroupName { get; set; }

            public Guid ProcedureID { get; set; }
            public string ProcedureName { get; set; }

            /// <summary>
            /// Sort key within a group; OrderBy is stable, so questions with equal Order keep the
            /// order they were added in.
            /// </summary>
            public int Order { get; set; }

            /// <summary>
            /// Controls only the asterisk on the label; no shown code blocks an empty answer.
            /// </summary>
            public bool Required { get; set; }

            public bool IsVariableLength { get; set; }

            /// <summary>
            /// Null until a control is built; each Create method fills in a type-specific default
            /// when it is null, and the change handlers overwrite it afterwards. The type it holds
            /// depends on the control: bool, number, string or DateTime.
            /// </summary>
            public object QuestionAnswer { get; set; } = null;

            /// <summary>
            /// Standard .NET format string giving day/month/year and a 12-hour clock with an AM/PM
            /// designator; used only by the date picker.
            /// </summary>
            public string DateFormat { get; set; } = "dd/MM/yyyy hh:mm:ss tt";

            /// <summary>
            /// Suggestion source for the AutoCompleteList control; it is passed to ItemsSource as
            /// is, so it may be null.
            /// </summary>
            public List<SfAutoCompleteItem> ItemList { get; set; }

            /// <summary>
            /// Copied into IsEnabled of the input control when it is built; changing it afterwards
            /// does not affect controls already created.
            /// </summary>
            public bool Enabled { get; set; } = true;

            //Style Definitions
            public FontAttributes LabelFontAttribute { get; set; } = FontAttributes.Bold;
            /// <summary>
            /// Label and control font sizes and margins shared by every Create method; margins give
            /// 5 units left and right and none above or below.
            /// </summary>
            public int LabelFontSize { get; set; } = 15;
            public int QuestionFontSize { get; set; } = 15;
            public Thickness LabelMargin { get; set; } = new Thickness(5, 0, 5, 0);
            public Thickness QuestionMargin { get; set; } = new Thickness(5, 0, 5, 0);

            /// <summary>
            /// Used as the watermark or placeholder by the Decimal, DecimalUpDown, Currency and
            /// text controls; the whole-number control uses a fixed "0" instead.
            /// </summary>
            public string PlaceHolder { get; set; } = "";

            /// <summary>
            /// Builds a new ViewCell for this question and lets a type-specific method fill it;
            /// intTabIndex sets the control's place in keyboard tab order, and SetUpForm passes an
            /// increasing counter.
            /// </summary>
            public ViewCell CreateComponent(int intTabIndex)
            {
                ViewCell cell = new ViewCell();

                switch (QuestionTypeName)
                {
                    case QuestionTypeEnum.Boolean:
                        return CreateBooleanQuestion(cell, intTabIndex);
                    case QuestionTypeEnum.Number:
                        return CreateNumericQuestion(cell, intTabIndex);
                    case QuestionTypeEnum.NumberUpDown:
                        return CreateNumericUpDownQuestion(cell, intTabIndex);
                    case QuestionTypeEnum.Currency:
                        return CreateCurrencyQuestion(cell, intTabIndex);
                    case QuestionTypeEnum.Decimal:
                        return CreateDecimalQuestion(cell, intTabIndex);
                    case QuestionTypeEnum.DecimalUpDown:
                        return CreateDecimalUpDownQuestion(cell, intTabIndex);
                    case QuestionTypeEnum.ShortString:
                        return CreateShortTextQuestion(cell, intTabIndex);
                    case QuestionTypeEnum.LargeString:
                        return CreateLongTextQuestion(cell, intTabIndex);
                    case QuestionTypeEnum.AutoCompleteList:
                        return CreateAutoCompleteList(cell, intTabIndex);
                    case QuestionTypeEnum.DateTime:
                        return CreateDateQuestion(cell, intTabIndex);

                    // Blob, Signature or any value outside the enum returns the cell without a
                    // View, so the section gets an empty row.
                    default:
                        return cell;
                }
            }

            /// <summary>
            /// Builds a checkbox below the label; the answer is kept as a bool.
            /// </summary>
            private ViewCell CreateBooleanQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                SfCheckBox chkCheckBox = new SfCheckBox()
                {
                    IsChecked = false,
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled
                };
                // Subscribed before the initial state is set, so any StateChanged raised by that
                // assignment also writes back into QuestionAnswer.
                chkCheckBox.StateChanged += ChkCheckBox_StateChanged;

                // A new question starts unchecked; an existing answer is restored below.
                if (QuestionAnswer == null) QuestionAnswer = false;

                // Convert.ToBoolean also accepts stored strings such as "True" and numbers, where
                // any non-zero value gives true.
                chkCheckBox.IsChecked = Convert.ToBoolean(QuestionAnswer);

                // Same two-row layout as every labelled question: an outer padding of 5, with both
                // rows sized to their content.
                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                // Label goes in row 0 and the control in row 1.
                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(chkCheckBox, 1);
                grid.Children.Add(chkCheckBox);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Whole-number entry: format "n" shows group separators and zero fraction digits, for
            /// example 12345 shows as 12,345 in an en-US culture.
            /// </summary>
            private ViewCell CreateNumericQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                // With OnLostFocus the value is committed when focus leaves the box, so
                // QuestionAnswer updates then rather than on each keystroke.
                SfNumericTextBox objNumericText = new SfNumericTextBox
                {
                    ValueChangeMode = Syncfusion.SfNumericTextBox.XForms.ValueChangeMode.OnLostFocus,
                    FormatString = "n",
                    MaximumNumberDecimalDigits = 0,
                    Watermark = "0",
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    FontSize = QuestionFontSize
                };
                // Shares its handler with the Decimal and Currency boxes, since all three store
                // e.Value unchanged.
                objNumericText.ValueChanged += ObjNumericText_ValueChanged;

                // Seeds an int 0 here, while Decimal and Currency seed a double 0.0, so code
                // reading an untouched answer sees different numeric types.
                if (QuestionAnswer == null) QuestionAnswer = 0;

                objNumericText.Value = QuestionAnswer;

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(objNumericText, 1);
                grid.Children.Add(objNumericText);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Whole-number spinner; unlike the text box no limit on fraction digits is set here.
            /// </summary>
            private ViewCell CreateNumericUpDownQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                // Value is committed on loss of focus, as with the numeric text box.
                SfNumericUpDown objNumericUpDownText = new SfNumericUpDown
                {
                    ValueChangeMode = Syncfusion.SfNumericUpDown.XForms.ValueChangeMode.OnLostFocus,
                    FormatString = "n",
                    Watermark = "0",
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    FontSize = QuestionFontSize
                };
                objNumericUpDownText.ValueChanged += ObjNumericUpDownText_ValueChanged;

                // Seeds an int 0 when no answer exists, then pushes the answer into the spinner.
                if (QuestionAnswer == null) QuestionAnswer = 0;

                objNumericUpDownText.Value = QuestionAnswer;

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(objNumericUpDownText, 1);
                grid.Children.Add(objNumericUpDownText);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Decimal entry with no FormatString set; the fraction-digit limit comes from
            /// QuestionTypeVariableLength and the hint text from PlaceHolder.
            /// </summary>
            private ViewCell CreateDecimalQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                // If QuestionTypeVariableLength was never set it is 0, which leaves no fraction
                // digits.
                SfNumericTextBox objNumericText = new SfNumericTextBox
                {
                    ValueChangeMode = Syncfusion.SfNumericTextBox.XForms.ValueChangeMode.OnLostFocus,
                    MaximumNumberDecimalDigits = QuestionTypeVariableLength,
                    Watermark = PlaceHolder,
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    FontSize = QuestionFontSize
                };
                objNumericText.ValueChanged += ObjNumericText_ValueChanged;

                // Seeds a double 0.0 when no answer exists.
                if (QuestionAnswer == null) QuestionAnswer = 0.0;

                objNumericText.Value = QuestionAnswer;

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(objNumericText, 1);
                grid.Children.Add(objNumericText);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Decimal spinner; note this control's limit property is MaximumDecimalDigits rather
            /// than the text box's MaximumNumberDecimalDigits.
            /// </summary>
            private ViewCell CreateDecimalUpDownQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                // Value is committed on loss of focus; digits limited by
                // QuestionTypeVariableLength.
                SfNumericUpDown objNumericUpDownText = new SfNumericUpDown
                {
                    ValueChangeMode = Syncfusion.SfNumericUpDown.XForms.ValueChangeMode.OnLostFocus,
                    MaximumDecimalDigits = QuestionTypeVariableLength,
                    Watermark = PlaceHolder,
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    FontSize = QuestionFontSize
                };
                objNumericUpDownText.ValueChanged += ObjNumericUpDownText_ValueChanged;

                // Seeds a double 0.0 when no answer exists.
                if (QuestionAnswer == null) QuestionAnswer = 0.0;

                objNumericUpDownText.Value = QuestionAnswer;

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(objNumericUpDownText, 1);
                grid.Children.Add(objNumericUpDownText);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Currency entry: format "c" shows the current culture's currency symbol, with
            /// QuestionTypeVariableLength as the maximum number of fraction digits.
            /// </summary>
            private ViewCell CreateCurrencyQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                // Uses the same value handler as the other numeric text boxes, so the stored
                // answer is the raw number without the symbol.
                SfNumericTextBox objNumericText = new SfNumericTextBox
                {
                    ValueChangeMode = Syncfusion.SfNumericTextBox.XForms.ValueChangeMode.OnLostFocus,
                    MaximumNumberDecimalDigits = QuestionTypeVariableLength,
                    FormatString = "c",
                    Watermark = PlaceHolder,
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    FontSize = QuestionFontSize
                };
                objNumericText.ValueChanged += ObjNumericText_ValueChanged;

                // Seeds a double 0.0 when no answer exists.
                if (QuestionAnswer == null) QuestionAnswer = 0.0;

                objNumericText.Value = QuestionAnswer;

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(objNumericText, 1);
                grid.Children.Add(objNumericText);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Single-line text entry; every text change updates QuestionAnswer.
            /// </summary>
            private ViewCell CreateShortTextQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                Entry objEntry = new Entry
                {
                    Keyboard = Keyboard.Text,
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Placeholder = PlaceHolder,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    FontSize = QuestionFontSize
                };
                objEntry.TextChanged += ObjEntry_TextChanged;

                // Seeds an empty string so ToString below has a value to work on.
                if (QuestionAnswer == null) QuestionAnswer = "";

                // ToString lets a non-string answer, such as a number, show as text; once edited,
                // the answer is stored as a string.
                objEntry.Text = QuestionAnswer.ToString();

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(objEntry, 1);
                grid.Children.Add(objEntry);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Multi-line editor that starts 200 units high and resizes as the text changes.
            /// </summary>
            private ViewCell CreateLongTextQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                // AutoSize TextChanges lets the editor resize with its content, and HeightRequest
                // 200 sets its starting height.
                Editor objEditor = new Editor
                {
                    Keyboard = Keyboard.Text,
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    AutoSize = EditorAutoSizeOption.TextChanges,
                    HeightRequest = 200,
                    Placeholder = PlaceHolder,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    FontSize = QuestionFontSize
                };
                objEditor.TextChanged += ObjEditor_TextChanged;

                if (QuestionAnswer == null) QuestionAnswer = "";

                objEditor.Text = QuestionAnswer.ToString();

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(objEditor, 1);
                grid.Children.Add(objEditor);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// The only layout without a separate label: the question text, asterisk included, is
            /// shown as the watermark, in a grid with a single row.
            /// </summary>
            private ViewCell CreateAutoCompleteList(ViewCell cell, int intTabIndex)
            {
                // TextSize is this control's font size property, set from QuestionFontSize.
                SfAutoComplete objAutoComplete = new SfAutoComplete
                {
                    Watermark = QuestionContent,
                    ItemsSource = ItemList,
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    TextSize = QuestionFontSize
                };
                // Seeds an empty string, then shows any stored answer as the initial text.
                if (QuestionAnswer == null) QuestionAnswer = "";

                objAutoComplete.Text = QuestionAnswer.ToString();
                // Subscribed after the initial Text is set, so setting that text does not pass
                // through this handler.
                objAutoComplete.ValueChanged += SacAutoComplete_ValueChanged;

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                // One row only, since there is no label row.
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(objAutoComplete, 0);
                grid.Children.Add(objAutoComplete);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Date picker below the label; the answer is kept as a DateTime.
            /// </summary>
            private ViewCell CreateDateQuestion(ViewCell cell, int intTabIndex)
            {
                Label lblTitle = new Label()
                {
                    Text = QuestionContent,
                    FontAttributes = LabelFontAttribute,
                    FontSize = LabelFontSize,
                    Margin = LabelMargin
                };

                // Format uses DateFormat; DatePicker selects a date only, so the time part of the
                // format comes from the Date value.
                DatePicker dpDatePicker = new DatePicker
                {
                    TabIndex = intTabIndex,
                    IsTabStop = true,
                    Format = DateFormat,
                    Margin = QuestionMargin,
                    IsEnabled = Enabled,
                    FontSize = QuestionFontSize
                };
                dpDatePicker.DateSelected += DpDatePicker_DateSelected;

                // A new question defaults to the moment the control is built, and that value
                // becomes the answer even if the user never picks a date.
                if (QuestionAnswer == null) QuestionAnswer = DateTime.Now;

                // Direct cast: QuestionAnswer must be null or a DateTime here; a string or other
                // type throws InvalidCastException.
                dpDatePicker.Date = (DateTime)QuestionAnswer;

                Grid grid = new Grid
                {
                    Padding = new Thickness(5, 5, 5, 5)
                };

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                Grid.SetRow(lblTitle, 0);
                grid.Children.Add(lblTitle);
                Grid.SetRow(dpDatePicker, 1);
                grid.Children.Add(dpDatePicker);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Each handler below copies the control's new value into QuestionAnswer, which is how
            /// answers get out of the form; the editor stores the full new text.
            /// </summary>
            private void ObjEditor_TextChanged(object sender, TextChangedEventArgs e)
            {
                QuestionAnswer = e.NewTextValue;
            }

            /// <summary>
            /// Stores the full entry text after each change.
            /// </summary>
            private void ObjEntry_TextChanged(object sender, TextChangedEventArgs e)
            {
                QuestionAnswer = e.NewTextValue;
            }

            /// <summary>
            /// Stores the checkbox state as the answer.
            /// </summary>
            private void ChkCheckBox_StateChanged(object sender, StateChangedEventArgs e)
            {
                QuestionAnswer = e.IsChecked;
            }

            /// <summary>
            /// e.Value is stored as given, after the box commits on loss of focus.
            /// </summary>
            private void ObjNumericText_ValueChanged(object sender, Syncfusion.SfNumericTextBox.XForms.ValueEventArgs e)
            {
                QuestionAnswer = e.Value;
            }

            /// <summary>
            /// Same for the spinners, after commit on loss of focus.
            /// </summary>
            private void ObjNumericUpDownText_ValueChanged(object sender, Syncfusion.SfNumericUpDown.XForms.ValueEventArgs e)
            {
                QuestionAnswer = e.Value;
            }

            /// <summary>
            /// Stores the autocomplete's value as reported by its ValueChanged event.
            /// </summary>
            private void SacAutoComplete_ValueChanged(object sender, Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
            {
                QuestionAnswer = e.Value;
            }

            /// <summary>
            /// Stores the newly picked date.
            /// </summary>
            private void DpDatePicker_DateSelected(object sender, DateChangedEventArgs e)
            {
                QuestionAnswer = e.NewDate;
            }            
        }

        /// <summary>
        /// Slots a page places itself; SetUpForm replaces their Content each time it runs, so the
        /// same ContentView instances can stay in the page.
        /// </summary>
        public ContentView TopContentView = new ContentView();
        public ContentView MiddleContentView = new ContentView();
        public ContentView BottomContentView = new ContentView();

        /// <summary>
        /// Rebuilt from scratch by SetUpForm; a reference to an earlier TableView will not show
        /// later changes.
        /// </summary>
        public TableView Table = new TableView();

        /// <summary>
        /// Filled by GenerateFromClasses or by the caller; SetUpForm needs at least ProcedureIndex
        /// + 1 entries.
        /// </summary>
        public ObservableCollection<Procedure> ProcedureList = new ObservableCollection<Procedure>();

        /// <summary>
        /// Selects which procedure SetUpForm renders; an index past the end throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int ProcedureIndex = 0;

        /// <summary>
        /// Running counter used by SetUpForm to number questions in display order across all
        /// sections.
        /// </summary>
        public int TabIndex = 0;

        public string Title = "";

        /// <summary>
        /// Sets only the title; fill ProcedureList and call SetUpForm before showing the content
        /// views.
        /// </summary>
        public QuestionGen(string strTitle)
        {
            Title = strTitle;
        }

        /// <summary>
        /// Sets the title, then builds and renders a procedure from the given types in one step.
        /// </summary>
        public QuestionGen(string strTitle, List<Type> lstClassType)
        {
            Title = strTitle;
            GenerateFromClasses(lstClassType);
        }

        /// <summary>
        /// Makes one Group per type, in list order, and wraps them all in one new Procedure
        /// appended to ProcedureList.
        /// </summary>
        public void GenerateFromClasses(List<Type> lstClassType)
        {
            // Groups are collected here first and attached to the procedure only after all types
            // are processed.
            ObservableCollection<Group> lstGroup = new ObservableCollection<Group>();

            string strProcName = "";

            foreach (Type objType in lstClassType)
            {
                ObservableCollection<Question> lstQuestions = new ObservableCollection<Question>();
                var objPropInfos = objType.GetProperties();

                foreach (var objPropInfo in objPropInfos)
                {
                }
                // GroupName and TableName both take the type's short name, so two types with the
                // same name in different namespaces give identically named sections.
                lstGroup.Add(new Group()
                {
                    GroupName = objType.Name,
                    TableName = objType.Name,
                    Questions = lstQuestions
                });
            }

            // Appends rather than replaces: ProcedureIndex is not changed, so after a second call
            // SetUpForm still renders the procedure at the current index, not the new one.
            ProcedureList.Add(new Procedure()
            {
                ProcedureName = strProcName,
                Groups = lstGroup
            });

            // Renders the form at once, so the content views are populated when this returns.
            SetUpForm();
        }

        private void DoCancel()
        {

        }

        private void DoSave()
        {

        }

        /// <summary>
        /// Builds a single 50-unit row with two equal star columns: Cancel on the left, Save on the
        /// right.
        /// </summary>
        private Grid CreateFormButtons()
        {
            Grid grid = new Grid()
            {
                Padding = new Thickness(10, 10, 10, 10),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Fixed height so the buttons keep their size whatever the bottom view's height.
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });

            // Two star columns split the width evenly between the buttons.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Button btnCancel = new Button()
            {
                Text = "Cancel",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                Command = new Command(() => DoCancel()),
            };
            Grid.SetRow(btnCancel, 0);
            Grid.SetColumn(btnCancel, 0);

            Button btnSave = new Button()
            {
                Text = "Save",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                Command = new Command(() => DoSave()),
            };
            Grid.SetRow(btnSave, 0);
            Grid.SetColumn(btnSave, 1);

            grid.Children.Add(btnCancel);
            grid.Children.Add(btnSave);

            return grid;
        }

        /// <summary>
        /// Rebuilds the whole form from ProcedureList[ProcedureIndex]; call it again after changing
        /// questions, answers' types or ProcedureIndex. It also calls CreateComponent on every
        /// question, which seeds defaults into unanswered ones.
        /// </summary>
        public void SetUpForm()
        {
            // Reset so tab order restarts at 0 on each rebuild instead of continuing from the last
            // one.
            TabIndex = 0;

            // Form intent with uneven rows lets each cell take its own height, needed because
            // editor cells and checkbox cells differ in size.
            Table = new TableView
            {
                Root = new TableRoot(),
                HasUnevenRows = true,
                Intent = TableIntent.Form
            };

            StackLayout tempTopContentView = new StackLayout();

            tempTopContentView.Children.Add(new Label() { Text = Title, FontAttributes = FontAttributes.Bold,
                FontSize = 20, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand });

            Grid grdBottomContentButtons = CreateFormButtons();

            ScrollView scrollView = new ScrollView();

            // Sections appear in GroupName order using the default string comparer, not in
            // insertion order.
            IOrderedEnumerable<Group> lstGroups = ProcedureList[ProcedureIndex].Groups.OrderBy(x => x.GroupName);

            foreach (Group objGroup in lstGroups)
            {
                // Skips empty groups so no header appears without rows.
                if(objGroup.Questions.Count > 0)
                {
                    TableSection tblTableSection = new TableSection(objGroup.GroupName);

                    // Questions are laid out by Order within each section.
                    IOrderedEnumerable<Question> serQuestions = objGroup.Questions.OrderBy(x => x.Order);

                    foreach (Question objQuestion in serQuestions)
                    {
                        // Tab indices run across sections: with two questions in the first section
                        // and three in the second, they receive 0, 1, then 2, 3, 4.
                        ViewCell cell = objQuestion.CreateComponent(TabIndex);
                        tblTableSection.Add(cell);
                        TabIndex++;
                    }

                    //Add Section
                    Table.Root.Add(tblTableSection);
                }
            }

            // The table sits in a one-row Auto grid inside the ScrollView assigned to the middle
            // view.
            Grid grid = new Grid();

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(Table, 0);
            grid.Children.Add(Table);

            scrollView.Content = grid;

            // Only the title label goes to the top view; the table and buttons go to the middle
            // and bottom views.
            TopContentView.Content = tempTopContentView;

            MiddleContentView.Content = scrollView;

            // update bottom content view
            BottomContentView.Content = grdBottomContentButtons;

        }
    }
}
