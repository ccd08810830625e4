/*
 * Builds a data-entry tab for one form definition and moves its records between a SQLite store and
 * an in-memory DataTable. InitialiseForm loads the field definitions, derives the table columns
 * from them, wires the caller's events and commands, and places a scrolling list with a floating
 * add button into a tab item. GetList refills the table, one DataRow per result header with one
 * column per field, and binds it to the grid. InsertRecord and SaveRecord write SelectedRow back
 * as a header plus per-field results and files, while the delete methods only set Deleted flags,
 * which GetResultHeaders, GetResults and GetResultFiles filter out. Every query goes through
 * m_sacSqLiteConnection, which InitialiseSQLite creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using SQLite;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;


namespace SOLMEREX.Form_Creator
{

    public partial class DynamicFormGen : INotifyPropertyChanged
    {
        #region Form Creator Methods
        // Initialise the tab for the selected form
        public async Task InitialiseForm(Page pCurrentPage,
                                         SfTabView tvTabView,
                                         EventHandler<FormGenArgs> eTapItemEvent,
                                         EventHandler<FormGenArgs> eDataEntryEvent,
                                         EventHandler<FormGenArgs> eDataEditEvent,
                                         Command cCancel,
                                         Command cScreenLoad,
                                         Command cScreenFinished)
        {
            // Any exception during setup is logged and the method returns normally, so a failure
            // part-way leaves the tab partly built and never added to tvTabView.
            try
            {
                // Keep track of what screen is currently showing (Ex: Tablet SideBar)
                this.CurrentPage = pCurrentPage;

                // Fields must be loaded before SetupDataTable because the table columns come from
                // them; GetFields returns them sorted by Order, so later loops follow the form's
                // field order.
                Fields = await GetFields(Form.FormID);

                SetupDataTable();
                NewRecord();

                this.TapEvent = eTapItemEvent;
                this.DataEntryClickEvent = eDataEntryEvent;

                // Save is this class's own handler, while cancel, screen-load and screen-finished
                // commands are supplied by the caller.
                SaveCommand = new Command(Save);
                this.CancelCommand = cCancel;
                this.ScreenLoadCommand = cScreenLoad;
                this.ScreenFinishCommand = cScreenFinished;

                DeleteSelectedItemCommand = new Command(Delete);
                // The toolbar item runs DeleteSelectedItemCommand, so it and any other user of
                // that command both end up in Delete.
                DataViewDeleteToolbarItem = new ToolbarItem { Command = this.DeleteSelectedItemCommand, Text = "Delete" };
                
                // These run before the layout step below, which reads ListViewContentView and
                // TabItem.
                SetUpDataGridView();
                SetUpTabItem();

                ScrollView svView = new ScrollView { Content = this.ListViewContentView };

                AbsoluteLayout alLayout = new AbsoluteLayout();

                // Proportional bounds (0,0,1,1) with AbsoluteLayoutFlags.All stretch the scroll
                // view over the whole layout; the add button is added after it, so it is drawn on
                // top of the list.
                AbsoluteLayout.SetLayoutBounds(svView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(svView, AbsoluteLayoutFlags.All);

                CreateFAB(AddButton, "+", String.Empty, AddButtonBackgroundColor);

                // Unsubscribing first keeps a single subscription if InitialiseForm runs again on
                // the same AddButton, so one tap raises DataEntryClickEvent only once.
                AddButton.Clicked -= AddButton_Clicked;
                AddButton.Clicked += AddButton_Clicked;

                alLayout.Children.Add(svView);
                alLayout.Children.Add(AddButton);

                TabItem.Content = alLayout;

                tvTabView.Items.Add(this.TabItem);
                // NavIndex is the tab's position after adding it; with two tabs already present it
                // becomes 2.
                NavIndex = tvTabView.Items.IndexOf(this.TabItem);
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// The edit handler is assigned here, separately from the other handlers set in
        /// InitialiseForm.
        /// </summary>
        public void SetEditEventHandler(EventHandler<FormGenArgs> eDataEditEvent)
        {
            this.DataEditClickEvent = eDataEditEvent;
        }

        #endregion

        #region Data Methods

        /// <summary>
        /// Adds only the columns that are missing, so repeated calls never add duplicates. Each
        /// signature field gets two companion columns: a field named Sig yields Sig,
        /// Sig_ImageSource for the rendered image and Sig_Strokes for the point lists. Only the
        /// base name is checked, so companions are added only alongside a new base column.
        /// </summary>
        public void SetupDataTable()
        {
            // A table whose name is exactly empty takes the form's name.
            if (this.Table.TableName == String.Empty) this.Table.TableName = this.Form.FormName;
            // ID holds the result header's ResultHeaderID, linking each DataRow to its stored
            // record.
            if (!this.Table.Columns.Contains("ID")) this.Table.Columns.Add(new DataColumn("ID", typeof(Guid)) { AllowDBNull = true });

            foreach (FormGenField fgField in this.Fields)
            {
                if (!this.Table.Columns.Contains(fgField.ColumnName))
                {
                    if (fgField.ComponentTypeEnum == ComponentTypeEnum.Signature)
                    {
                        this.Table.Columns.Add(new DataColumn(fgField.ColumnName, fgField.PropertyType) { AllowDBNull = true });
                        this.Table.Columns.Add(new DataColumn(fgField.ColumnName + "_ImageSource", typeof(ImageSource)) { AllowDBNull = true });
                        this.Table.Columns.Add(new DataColumn(fgField.ColumnName + "_Strokes", typeof(IEnumerable<IEnumerable<Point>>)) { AllowDBNull = true });
                    }
                    else
                    {
                        this.Table.Columns.Add(new DataColumn(fgField.ColumnName, fgField.PropertyType) { AllowDBNull = true });
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Table rows from storage: each result header becomes a row, and each of that
        /// header's results is converted into the column of its field. Results whose FieldID
        /// matches no loaded field are skipped. Exceptions are logged, and any rows added before
        /// the failure stay in the table.
        /// </summary>
        public async Task GetDataTable()
        {
            byte[] bImage = null;

            try
            {
                List<FormGenResultHeader> ResultHeaders = await GetResultHeaders(this.Form.FormID);
                // Keeps the first RecordListLimit headers in query order: limit 50 with 30 headers
                // gives intLimit 30 and keeps all, with 80 headers keeps the first 50. A negative
                // limit makes GetRange throw, which the catch logs before the table is cleared.
                if (this.EnforceRecordListLimit)
                {
                    int intLimit = this.RecordListLimit;
                    if (ResultHeaders.Count < intLimit) intLimit = ResultHeaders.Count;
                    ResultHeaders = ResultHeaders.GetRange(0, intLimit);
                }

                List<FormGenResult> Results = await GetResults(this.Form.FormID);
                List<FormGenResultFiles> ResultFiles = await GetResultFiles(this.Form.FormID);

                Dictionary<Guid, FormGenField> dicFields = new Dictionary<Guid, FormGenField>();
                foreach (FormGenField fgField in this.Fields)
                {
                    // Dictionary.Add throws on a duplicate FieldID; because that happens before
                    // Rows.Clear, the existing rows survive the logged failure.
                    dicFields.Add(fgField.FieldID, fgField);
                }

                // Only rows are removed; the columns made by SetupDataTable remain.
                this.Table.Rows.Clear();
                foreach (FormGenResultHeader fgResultHeader in ResultHeaders)
                {
                    DataRow drRow = this.Table.NewRow();

                    drRow["ID"] = fgResultHeader.ResultHeaderID;

                    // Results are matched to the header by ResultsHeaderID, scanning the whole
                    // result list once per header.
                    foreach (FormGenResult fgResult in Results.FindAll(x => x.ResultsHeaderID == fgResultHeader.ResultHeaderID))
                    {
                        if (dicFields.ContainsKey(fgResult.FieldID))
                        {
                            FormGenField fgField = dicFields[fgResult.FieldID];
                            object oData = ConvertResult(fgField.PropertyType, fgResult.Result);
                            drRow[fgField.ColumnName] = oData;
                            if (fgField.ComponentTypeEnum == ComponentTypeEnum.Signature)
                            {
                                bool add;

                                // The companion columns are filled only when the converted value
                                // is a byte array: the image is built from those bytes and the
                                // strokes are deserialised from SignatureStrokes. DBNull or any
                                // other type sets both companions to null.
                                if (oData != DBNull.Value)
                                {
                                    bImage = oData as byte[];
                                    add = (bImage != null);
                                }
                                else
                                    add = false;

                                if (add)
                                {
                                    drRow[fgField.ColumnName + "_ImageSource"] = ByteToImage(bImage);
                                    drRow[fgField.ColumnName + "_Strokes"] = SignaturePad.DeserializeSignature(fgResult.SignatureStrokes);
                                }
                                else
                                {
                                    drRow[fgField.ColumnName + "_ImageSource"] = null;
                                    drRow[fgField.ColumnName + "_Strokes"] = null;
                                }

                                bImage = null;
                            }
                        }
                    }
                    // The row is added only after all its columns are filled.
                    this.Table.Rows.Add(drRow);
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Rebuilds Files for SelectedRow, mapping each field's column name to the non-deleted file
        /// rows linked to that field's result. A Guid.Empty ID skips the queries and leaves Files
        /// empty; an ID that does not parse as a Guid throws into the catch with Files already
        /// cleared.
        /// </summary>
        public async Task GetFiles()
        {
            try
            {
                Files.Clear();

                Guid gID = Guid.Parse(SelectedRow["ID"].ToString());
                Dictionary<Guid, FormGenField> dicFields = new Dictionary<Guid, FormGenField>();
                foreach (FormGenField fgField in this.Fields)
                {
                    dicFields.Add(fgField.FieldID, fgField);
                }

                if (gID != Guid.Empty)
                {
                    var lstResults = await m_sacSqLiteConnection.Table<FormGenResult>().Where(c => c.ResultsHeaderID == gID).ToListAsync();
                    foreach (FormGenResult fgResult in lstResults)
                    {
                        // A result whose FieldID is not among Fields makes the indexer throw
                        // KeyNotFoundException, and the catch ends the loop with only the columns
                        // filled so far.
                        FormGenField fgField = dicFields[fgResult.FieldID];
                        if (fgField != null)
                        {
                            List<FormGenResultFiles> lstFiles = await m_sacSqLiteConnection.Table<FormGenResultFiles>().Where(c => c.ResultID == fgResult.ResultID && c.Deleted == false).ToListAsync();

                            // If two results share a column, the later one's file list replaces
                            // the earlier.
                            if (!Files.ContainsKey(fgField.ColumnName))
                                Files.Add(fgField.ColumnName, lstFiles);
                            else
                                Files[fgField.ColumnName] = lstFiles;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }
        #endregion

        #region DataGrid Events
        // Triggers when a row is tapped
        private void DataGrid_GridTapped(object sender, GridTappedEventArgs e)
        {
            // The grid is bound to the DataTable, so RowData arrives as a DataRowView and its Row
            // becomes SelectedRow, the row GetFiles, GetCurrentRecord, InsertRecord and SaveRecord
            // work on.
            try
            {
                if (e.RowData != null)
                {
                    this.SelectedRow = ((DataRowView)e.RowData).Row;

                    if (this.SelectedRow != null)
                        TapEvent?.Invoke(this, new FormGenArgs(this.FormName));
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        // Triggers when list item row is tapped
        private void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                if (e.ItemData != null)
                {
                    // List view items are DataRows directly, unlike the grid's DataRowView, so the
                    // cast differs from DataGrid_GridTapped.
                    this.SelectedRow = (DataRow)e.ItemData;
                    TapEvent?.Invoke(this, new FormGenArgs(this.FormName));
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        // Triggers when add button is tapped
        private void AddButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The add button only raises DataEntryClickEvent; the subscriber decides what
                // entry screen to show.
                DataEntryClickEvent?.Invoke(this, new FormGenArgs(this.FormName));
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        // Edit button
        private void EditButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Editing needs a selected row, so without one the tap does nothing.
                if (this.SelectedRow != null)
                {
                    DataEditClickEvent?.Invoke(this, new FormGenArgs(this.FormName));
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        // Recalculates the combined field when a field's data changes
        private void FormDataChanged(string strField)
        {
            try
            { 
                // The field is found by column name; a name matching no field is ignored and
                // nothing is recalculated.
                FormGenField fgChangedField = this.Fields.FirstOrDefault(c => c.ColumnName == strField);
                if (fgChangedField != null)
                    CalcDataCombineField(fgChangedField);
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        /// <summary>
        /// Supplies fitted heights for data rows which resolves cell height issue
        /// </summary>
        private void DataGrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            try
            {
                // Only rows still at the grid's default RowHeight are given a fitted height, and
                // row 0 keeps the default; GetRowHeight measures the row's contents.
                if (e.Height != DataGrid.RowHeight) return;
                if (e.RowIndex != 0)
                {
                    e.Height = DataGrid.GetRowHeight(e.RowIndex);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }
        #endregion

        #region UI Element Creation
        // Creates cancel and save buttons
        private Grid CreateFormButtons()
        {
            // The grid is created outside the try, so it is returned even if adding the buttons
            // fails, possibly empty.
            Grid gButtons = new Grid
            {
                Padding = new Thickness(10, 10, 10, 10),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            try
            {
                // One 50-unit row with two equal star columns puts Cancel left and Save right; on
                // a 300-wide grid each gets (300 - 20 padding) / 2 = 140.
                gButtons.RowDefinitions.Add(new RowDefinition { Height = 50 });

                gButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                gButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });


                Button CancelButton = new Button
                {
                    Text = "Cancel",
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    Command = CancelCommand,
                };

                Grid.SetRow(CancelButton, 0);
                Grid.SetColumn(CancelButton, 0);

                Button SaveButton = new Button
                {
                    Text = "Save",
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    Command = SaveCommand,
                };

                Grid.SetRow(SaveButton, 0);
                Grid.SetColumn(SaveButton, 1);

                gButtons.Children.Add(CancelButton);
                gButtons.Children.Add(SaveButton);
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
            return gButtons;
        }

        // Creates element for each component
        private View CreateComponent(int intTabIndex, FormGenField fgField)
        {
            try
            {
                // Every control binds two-way to the Value property of a DataRowBindingProxy made
                // for this field, so edits flow back through the proxy rather than to the control
                // alone.
                Binding bindValue = new Binding();
                bindValue.Mode = BindingMode.TwoWay;
                bindValue.Path = "Value";
                bindValue.Source = new DataRowBindingProxy(this, fgField);

                switch (fgField.ComponentTypeEnum)
                {
                    case ComponentTypeEnum.Boolean:
                        return CreateBooleanQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.RadioGroup:
                        return CreateRadioQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.Number:
                        return CreateNumericQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.NumberUpDown:
                        return CreateNumericUpDownQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.Currency:
                        return CreateCurrencyQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.Decimal:
                        return CreateDecimalQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.DecimalUpDown:
                        return CreateDecimalUpDownQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.ShortString:
                        return CreateShortTextQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.LargeString:
                        return CreateLongTextQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.AutoCompleteList:
                        return CreateAutoCompleteList(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.Date:
                        return CreateDateQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.DateTime:
                        return CreateDateTimeQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.Time:
                        return CreateTimeQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.Signature:
                        return CreateSignatureQuestion(intTabIndex, bindValue, fgField);
                    case ComponentTypeEnum.PDFFilePicker:
                        return CreateMultiFilePickerQuestion(intTabIndex, bindValue, fgField);
                    // Link fields and any unlisted component type fall back to a short text entry.
                    case ComponentTypeEnum.Link:
                        return CreateShortTextQuestion(intTabIndex, bindValue, fgField);
                    default:
                        return CreateShortTextQuestion(intTabIndex, bindValue, fgField);
                }
            }
            catch (Exception e)
            {
                DebugLog.ManageExceptions(e);
            }
            // On failure an empty Grid is returned so the caller always gets a View.
            return new Grid();
        }
        #endregion

        #region SQLite Methods

        private void InitialiseSQLite()
        {
            try
            {
                // In sqlite-net the second argument stores DateTime values as ticks.
                m_sacSqLiteConnection = new SQLiteAsyncConnection(this.SQLiteDatabaseConnection, true);
            }
            catch (Exception ex)
            {
                // On failure the connection stays unassigned and the error is shown as an alert on
                // CurrentPage.
                CurrentPage.DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        private async Task<List<FormGenField>> GetFields(Guid gFormID)
        {
            // Field definitions are not filtered on Deleted and come back sorted by Order.
            return await m_sacSqLiteConnection.Table<FormGenField>().Where(c => c.FormID == gFormID).OrderBy(o => o.Order).ToListAsync();
        }

        private async Task<List<FormGenResult>> GetResults(Guid gFormID)
        {
            return await m_sacSqLiteConnection.Table<FormGenResult>().Where(c => c.FormID == gFormID && c.Deleted == false).ToListAsync();
        }

        private async Task<List<FormGenResultFiles>> GetResultFiles(Guid gFormID)
        {
            return await m_sacSqLiteConnection.Table<FormGenResultFiles>().Where(c => c.FormID == gFormID && c.Deleted == false).ToListAsync();
        }

        private async Task<List<FormGenResultHeader>> GetResultHeaders(Guid gFormID)
        {
            // No ordering is applied, so the record limit in GetDataTable keeps whichever headers
            // SQLite returns first.
            return await m_sacSqLiteConnection.Table<FormGenResultHeader>().Where(c => c.FormID == gFormID && c.Deleted == false).ToListAsync();
        }

        // Gets list from result headers and result files
        public async Task GetList()
        {
            try
            {
                // The table is filled before the filter column is set up and before it is bound as
                // the grid's source.
                await GetDataTable();

                SetupFilterColumn();

                DataGrid.ItemsSource = this.Table;
                NewRecord();
            }
            #region catch
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            #endregion
        }

        // Adds Records to Results Header and Results Tables based off data from Form Fields
        public async Task<int> InsertRecord()
        {
            // The new header ID is written into SelectedRow first, so the in-memory row points at
            // the record being saved. Each field gets one new result; its file rows are linked to
            // that result and inserted, with the second InsertAllAsync argument running the insert
            // in a transaction.
            int intRowsAffected = 0;
            try
            {
                FormGenResultHeader fgResultHeader = new FormGenResultHeader();
                List<FormGenResult> lstResults = new List<FormGenResult>();

                fgResultHeader.ResultHeaderID = Guid.NewGuid();
                SelectedRow["ID"] = fgResultHeader.ResultHeaderID;
                fgResultHeader.FormID = this.Form.FormID;
                fgResultHeader.OperatorCode = this.OperatorCode;

                foreach (FormGenField fgField in this.Fields)
                {
                    FormGenResult fgResult = new FormGenResult();

                    fgResult.ResultID = Guid.NewGuid();
                    fgResult.FieldID = fgField.FieldID;
                    fgResult.FormID = this.Form.FormID;
                    fgResult.ResultsHeaderID = fgResultHeader.ResultHeaderID;

                    if (this.Files.ContainsKey(fgField.ColumnName))
                    {
                        List<FormGenResultFiles> lstFiles = this.Files[fgField.ColumnName];

                        // The column shows a file summary: one file gives its name, three give
                        // "Multiple Files (3)", and an empty list leaves the value as it was.
                        if (lstFiles.Count == 1)
                            SelectedRow[fgField.ColumnName] = lstFiles[0].ResultFileName;
                        else if (lstFiles.Count > 1)
                            SelectedRow[fgField.ColumnName] = "Multiple Files (" + lstFiles.Count.ToString() + ")";

                        foreach (FormGenResultFiles fgFile in lstFiles)
                        {
                            fgFile.ResultID = fgResult.ResultID;
                            fgFile.ResultsHeaderID = fgResult.ResultsHeaderID;
                        }
                        await m_sacSqLiteConnection.InsertAllAsync(lstFiles, true);
                    }

                    // For a signature control its current strokes are serialised onto the result.
                    if (fgField.EntryControl is SignaturePad spPad)
                    {
                        fgResult.SignatureStrokes = SignaturePad.SerializeSignature(spPad.Strokes);
                    }

                    // This runs after the file summary is written, so a file field stores that
                    // summary text as its result.
                    fgResult.Result = ConvertToResult(fgField.PropertyType, SelectedRow[fgField.ColumnName]);
                    lstResults.Add(fgResult);
                }

                intRowsAffected = await m_sacSqLiteConnection.InsertOrReplaceAsync(fgResultHeader);
                // The returned count comes from the results insert, replacing the header count; a
                // form with 5 fields returns 5.
                intRowsAffected = await m_sacSqLiteConnection.InsertAllAsync(lstResults, true);
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return intRowsAffected;
        }

        // Updates Result Files, Result, and Result Headers
        public async Task<int> SaveRecord()
        {
            // Updates an existing record: the header's operator code is refreshed and each stored
            // result is rewritten from SelectedRow. Only results that already exist are touched,
            // so a field with no stored result gets none. The returned count is from the final
            // header write.
            int intRowsAffected = 0;
            try
            {
                FormGenResultHeader fgResultHeader = new FormGenResultHeader();
                List<FormGenResult> lstResults = new List<FormGenResult>();
                List<FormGenResultFiles> fgResultFiles = new List<FormGenResultFiles>();

                Dictionary<Guid, FormGenField> dicFields = new Dictionary<Guid, FormGenField>();
                foreach (FormGenField fgField in this.Fields)
                {
                    dicFields.Add(fgField.FieldID, fgField);
                }

                // Header and results are loaded by the ID in SelectedRow; the results query does
                // not filter on Deleted.
                if (SelectedRow["ID"] != null)
                {
                    Guid gID = Guid.Parse(SelectedRow["ID"].ToString());
                    fgResultHeader = await m_sacSqLiteConnection.FindAsync<FormGenResultHeader>(gID);
                    lstResults = await m_sacSqLiteConnection.Table<FormGenResult>().Where(c => c.ResultsHeaderID == gID).ToListAsync();

                    if (fgResultHeader != null)
                    {
                        fgResultHeader.OperatorCode = this.OperatorCode;
                    }

                    foreach (FormGenResult fgResult in lstResults)
                    {
                        // A stored result whose FieldID is not among Fields throws
                        // KeyNotFoundException here, and the catch stops the save part-way.
                        FormGenField fgField = dicFields[fgResult.FieldID];
                        if (this.Files.ContainsKey(fgField.ColumnName))
                        {
                            List<FormGenResultFiles> lstFiles = this.Files[fgField.ColumnName];

                            if (lstFiles.Count == 1)
                                SelectedRow[fgField.ColumnName] = lstFiles[0].ResultFileName;
                            else if (lstFiles.Count > 1)
                                SelectedRow[fgField.ColumnName] = "Multiple Files (" + lstFiles.Count.ToString() + ")";

                            if (lstFiles.Count > 0)
                            {
                                foreach (FormGenResultFiles fgFile in lstFiles)
                                {
                                    fgFile.ResultID = fgResult.ResultID;
                                    fgFile.ResultsHeaderID = fgResult.ResultsHeaderID;
                                    // Files are written one at a time with InsertOrReplace, so
                                    // existing file rows are updated and new ones added.
                                    await m_sacSqLiteConnection.InsertOrReplaceAsync(fgFile);
                                }
                            }
                        }

                        if (fgField.EntryControl is SignaturePad spPad)
                        {
                            fgResult.SignatureStrokes = SignaturePad.SerializeSignature(spPad.Strokes);
                        }

                        // The result takes the column's current value, including any file summary
                        // set just above.
                        fgResult.Result = ConvertToResult(fgField.PropertyType, SelectedRow[fgField.ColumnName]);
                        await m_sacSqLiteConnection.InsertOrReplaceAsync(fgResult);
                    }
                    intRowsAffected = await m_sacSqLiteConnection.InsertOrReplaceAsync(fgResultHeader);
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return intRowsAffected;
        }

        // Gets each result and stores result with the corresponding form field 
        public async Task GetCurrentRecord()
        {
            try
            {
                // Reloads the stored value of each field into SelectedRow, overwriting unsaved
                // edits; the query does not filter on Deleted, and only base columns are set, not
                // signature companions.
                Guid gID = Guid.Parse(SelectedRow["ID"].ToString());
                var lstResults = await m_sacSqLiteConnection.Table<FormGenResult>().Where(i => i.ResultsHeaderID == gID).ToListAsync();

                foreach (FormGenResult fgrResult in lstResults)
                {
                    FormGenField fgfField = this.Fields.FirstOrDefault(i => i.FieldID == fgrResult.FieldID);
                    if(fgfField != null)
                        SelectedRow[fgfField.ColumnName] = ConvertResult(fgfField.PropertyType, fgrResult.Result);
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
        }

        // Marks the record's files, results and header as deleted
        public async Task<int> DeleteRecord(Guid gRowID)
        {
            int intRowsAffected = 0;
            try
            {
                // Files, results and header are flagged in that order; intRowsAffected ends as the
                // header count, so the in-memory row is deleted only when a header row was marked.
                intRowsAffected = await m_sacSqLiteConnection.ExecuteAsync("UPDATE FormGenResultFiles SET Deleted = 1 WHERE ResultsHeaderID = ?", gRowID);
                intRowsAffected = await m_sacSqLiteConnection.ExecuteAsync("UPDATE FormGenResult SET Deleted = 1 WHERE ResultsHeaderID = ?", gRowID);
                intRowsAffected = await m_sacSqLiteConnection.ExecuteAsync("UPDATE FormGenResultHeader SET Deleted = 1 WHERE ResultHeaderID = ?", gRowID);

                if (intRowsAffected > 0)
                {
                    this.SelectedRow.Delete();
                    NewRecord();
                }
            }
            catch (Exception ex)
            {
                DebugLog.ManageExceptions(ex);
            }
            return intRowsAffected;
        }

        // Changes result files to be deleted
        public async Task<int> DeleteFile(Guid gID)
        {
            // Returns the number of flagged rows, 0 when no file has that ID.
            return await m_sacSqLiteConnection.ExecuteAsync("UPDATE FormGenResultFiles SET Deleted = 1 WHERE ResultFileID = ?", gID);
        }

        // auto complete list handle previous results
        public async Task<List<object>> GetAutoCompletList(Type tType, string strTable, string strField)
        {
            // Rows are mapped to tType through a TableMapping; the SQL is built by concatenating
            // table and field names, so both must be valid SQLite identifiers.
            return await m_sacSqLiteConnection.QueryAsync(new TableMapping(tType), this.GetSelectStatement(strTable, strField));
        }

        /// <summary>
        /// Lists every field's column in field order, so fields A and B on form Orders give "SELECT
        /// A,B FROM Orders".
        /// </summary>
        private string GetSelectStatement()
        {
            string strTable = this.Form.FormName;
            List<string> lstFields = new List<string>();

            foreach (FormGenField fgField in this.Fields)
            {
                lstFields.Add(fgField.ColumnName);
            }

            return "SELECT " + string.Join(",", lstFields.ToArray()) + " FROM " + strTable;
        }

        /// <summary>
        /// Same column list with a row cap: limit 10 appends " LIMIT 10".
        /// </summary>
        private string GetSelectStatement(int intLimit)
        {
            string strTable = this.Form.FormName;
            List<string> lstFields = new List<string>();

            foreach (FormGenField fgField in this.Fields)
            {
                lstFields.Add(fgField.ColumnName);
            }

            return "SELECT " + string.Join(",", lstFields.ToArray()) + " FROM " + strTable + " LIMIT " + intLimit.ToString();
        }

        /// <summary>
        /// A single column from the named table, such as "SELECT Name FROM Customers".
        /// </summary>
        private string GetSelectStatement(string strTable, string strField)
        {
            return "SELECT " + strField + " FROM " + strTable;
        }
        #endregion
    }
}
