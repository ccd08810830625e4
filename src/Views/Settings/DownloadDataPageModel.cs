/*
 * Copies reference data and dynamic-form definitions from a SQL Server database into the device's
 * local SQLite store, reporting progress through bindable properties. Init picks one of two runs
 * from its init data: SyncForms for form and field definitions, or SyncData for config, batches,
 * products, operators, pallet locations, days and suppliers. Each run checks the server
 * connection, opens one SqlConnection and calls the per-table Download methods in a fixed order;
 * each of these clears its local table and bulk-inserts the new rows. The Download methods catch
 * their own exceptions, prepend a line to SyncResult and set the shared error flag, so a failing
 * table does not stop later tables, and the flag then picks the final SyncStatus text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SOLMEREX.Views.Settings
{
    public class DownloadDataPageModel : BasePageModel
    {
        /// <summary>
        /// Set to true by any Download method whose work throws, and read at the end of SyncData
        /// and SyncForms to add the "Errors have occured" note. Nothing in this class sets it back
        /// to false, so once set it stays true for the life of this page model.
        /// </summary>
        private bool blnHasErrorOcurred = false;
        private bool blnSyncForms = true;

        private string m_strSyncStatus;
        /// <summary>
        /// Status line for the UI. Init sets it to "Please wait...", UpdateProgressBar rewrites it
        /// on every row, and the run ends with a completed or error message.
        /// </summary>
        public string SyncStatus
        {
            set
            {
                m_strSyncStatus = value;
                RaisePropertyChanged(nameof(SyncStatus));
            }
            get
            {
                return m_strSyncStatus;
            }
        }

        private string m_strSyncResult;
        /// <summary>
        /// Per-table log. Each Download method puts its new entry in front of the existing text, so
        /// the newest table is listed first.
        /// </summary>
        public string SyncResult
        {
            set
            {
                m_strSyncResult = value;
                RaisePropertyChanged(nameof(SyncResult));
            }
            get
            {
                return m_strSyncResult;
            }
        }

        private bool m_blnSyncFinished;
        /// <summary>
        /// False while a run is in progress. Both sync methods set it back to true in their finally
        /// block, which also runs after the early return on a failed connection test.
        /// </summary>
        public bool SyncFinished
        {
            set
            {
                m_blnSyncFinished = value;
                RaisePropertyChanged(nameof(SyncFinished));
            }
            get
            {
                return m_blnSyncFinished;
            }
        }

        private double m_dblSyncProcess;
        /// <summary>
        /// Progress as a fraction from 0 to 1, not a percentage; UpdateProgressBar writes the same
        /// ratio whose whole-number percentage it shows in SyncStatus.
        /// </summary>
        public double SyncProcess
        {
            set
            {
                m_dblSyncProcess = value;
                RaisePropertyChanged(nameof(SyncProcess));
            }
            get
            {
                return m_dblSyncProcess;
            }
        }

        /// <summary>
        /// A new Command is built on each read. It pops this page model and hands "TEMP_DATA" to
        /// the previous page model as return data.
        /// </summary>
        public Command CloseCommand
        {
            get
            {
                return new Command(async () =>
                {                    
                    await CoreMethods.PopPageModel("TEMP_DATA", false, true);
                });
            }
        }
        public DownloadDataPageModel()
        {
        }

        /// <summary>
        /// The init data selects the run: the string "SyncForms" starts SyncForms, any other
        /// non-null value starts SyncData, and null starts neither, leaving the status at "Please
        /// wait...".
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);
            try
            {                
                SyncStatus = "Please wait...";
                SyncFinished = false;
                if (initData != null)
                {
                    // Both methods are async void, so Init does not wait for them. Their errors
                    // are handled by their own catch blocks, and this catch covers only the lines
                    // above.
                    if (initData.ToString() == "SyncForms")
                        SyncForms();
                    else
                        SyncData();
                }
                
            }
            catch(Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
            }
        }
               
        /// <summary>
        /// Shows per-table progress. Example: step 3 of 8 gives 0.375 for SyncProcess and "(37%)"
        /// in the status, because the cast to int truncates 37.5. Callers only reach it inside
        /// their row loops, so intTotalSteps is at least 1 there.
        /// </summary>
        private void UpdateProgressBar(int intCurrStep, int intTotalSteps, string strTableName)
        {
            // Multiplying by 1.00 makes both operands double. Integer division would give 0 for
            // every step before the last.
            double dblPercentage = ((intCurrStep * 1.00) / (intTotalSteps * 1.00));
            int intPerc = (int)(dblPercentage * 100.00);
            string strPerc = "(" + intPerc.ToString() + "%)";
            SyncProcess = dblPercentage;
            SyncStatus = "Downloading " + strTableName + "..." + strPerc;
        }

        /// <summary>
        /// Refreshes the lookup tables in this order: Config, Batch, Product, Operator,
        /// PalletLocation, Days, Supplier. After that the generated forms are reloaded from the
        /// updated SQLite file.
        /// </summary>
        private async void SyncData()
        {
            try
            {
                SyncFinished = false;
                SyncResult = "";
                // If the server is unreachable, no local table is touched: the method only writes
                // the error texts and returns.
                if (!Helpers.SQLServer.TestConnection(Helpers.AppSettings.SQLConnectionString, false))
                {
                    SyncStatus = "Download Data Error!";
                    SyncFinished = true;
                    SyncResult = "Unable to connect to SQL Server. Please check the wifi connection or application settings.";
                    return;
                }
                // Every Download call uses this one SQLite connection, and each CreateTableAsync
                // is blocked on with Wait() so that its table exists before the matching download
                // starts.
                SQLite.SQLiteAsyncConnection sacConnect = new SQLite.SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase);
                using (System.Data.SqlClient.SqlConnection scConnection = new System.Data.SqlClient.SqlConnection(Helpers.AppSettings.SQLConnectionString))
                {
                    // This one open server connection is passed to every Download method and
                    // closed once all of them are done.
                    await scConnection.OpenAsync();

                    //Config
                    sacConnect.CreateTableAsync<Models.Lists.Config>().Wait();
                    // Config comes first. Through SetConfigs it also updates the licensed company
                    // setting and calls ConfigureCustomerLicense before any other table is
                    // downloaded.
                    await DownloadConfig(sacConnect, scConnection);

                    //Batch
                    sacConnect.CreateTableAsync<Models.Batch>().Wait();
                    await DownloadBatch(sacConnect, scConnection);

                    //Product
                    sacConnect.CreateTableAsync<Models.Product>().Wait();
                    await DownloadProduct(sacConnect, scConnection);

                    //Operator
                    sacConnect.CreateTableAsync<Models.Operator>().Wait();
                    await DownloadOperator(sacConnect, scConnection);

                    //Pallet Location
                    sacConnect.CreateTableAsync<Models.PalletLocation>().Wait();
                    await DownloadPalletLocation(sacConnect, scConnection);

                    //Days
                    sacConnect.CreateTableAsync<Models.Days>().Wait();
                    await DownloadDays(sacConnect, scConnection);

                    //Supplier
                    sacConnect.CreateTableAsync<Models.Supplier>().Wait();
                    await DownloadSuppliers(sacConnect, scConnection);

                    scConnection.Close();
                }

                // These calls run only after the server connection is closed and all the local
                // tables are refilled, so the form layer reads the new lookup data from the same
                // SQLite file.
                Form_Creator.GeneratedForms.InitialiseSQLite(MyDeclaration.SQLiteDatabase);

                //Refresh Form Nav
                await Form_Creator.GeneratedForms.GetLookUpLists();

                await Form_Creator.GeneratedForms.Refresh();                

                await System.Threading.Tasks.Task.Delay(500);
                // Any table failure still ends in a "Completed" status, and the error note points
                // the user to SyncResult for the details.
                if(!blnHasErrorOcurred)
                    SyncStatus = "Download Data Completed!";
                else
                    SyncStatus = "Download Data Completed! (Errors have occured, scroll down for information!)";
            }
            catch(Exception ex)
            {
                // Reached only for errors outside the per-table catch blocks, for example in the
                // connection test, in opening the connection or in the form refresh calls.
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
                SyncStatus = "Error. Please try again!";
            }
            finally
            {
                SyncFinished = true;
            }
        }

        /// <summary>
        /// Downloads the form and field definitions. It also makes sure the three result tables
        /// exist locally, without downloading any rows for them.
        /// </summary>
        private async void SyncForms()
        {
            try
            {
                SyncFinished = false;
                SyncResult = "";
                if (!Helpers.SQLServer.TestConnection(Helpers.AppSettings.SQLConnectionString, false))
                {
                    SyncStatus = "Sync Forms Error!";
                    SyncFinished = true;
                    SyncResult = "Unable to connect to SQL Server. Please check the wifi connection or application settings.";
                    return;
                }
                SQLite.SQLiteAsyncConnection sacConnect = new SQLite.SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase);
                using (System.Data.SqlClient.SqlConnection scConnection = new System.Data.SqlClient.SqlConnection(Helpers.AppSettings.SQLConnectionString))
                {
                    await scConnection.OpenAsync();

                    // Ensures that the server's FormGenForm table has the two nullable columns
                    // DownloadForms reads, so indexing those columns on a DataRow does not throw
                    // for a missing column.
                    Helpers.SQLServer.AddColumn(scConnection, "FormGenForm", "FormOperatorCodes", "VARCHAR(MAX)", "NULL");
                    Helpers.SQLServer.AddColumn(scConnection, "FormGenForm", "FormAllowAllOperators", "BIT", "NULL");

                    //FormGenForm
                    sacConnect.CreateTableAsync<Form_Creator.DynamicFormGen.FormGenForm>().Wait();
                    // Forms go before fields. Both downloads replace their local tables
                    // completely.
                    await DownloadForms(sacConnect, scConnection);

                    //FormGenResultHeader
                    sacConnect.CreateTableAsync<Form_Creator.DynamicFormGen.FormGenResultHeader>().Wait();

                    //FormGenResult
                    sacConnect.CreateTableAsync<Form_Creator.DynamicFormGen.FormGenResult>().Wait();

                    //FormGenResultFiles
                    sacConnect.CreateTableAsync<Form_Creator.DynamicFormGen.FormGenResultFiles>().Wait();

                    //FormGenField
                    sacConnect.CreateTableAsync<Form_Creator.DynamicFormGen.FormGenField>().Wait();
                    // Unlike SyncData, this run does not refresh the generated forms directly; it
                    // sets the ReInitialise flag below instead.
                    await DownloadFields(sacConnect, scConnection);

                    scConnection.Close();
                }

                Form_Creator.GeneratedForms.ReInitialise = true;

                await System.Threading.Tasks.Task.Delay(500);
                if (!blnHasErrorOcurred)
                    SyncStatus = "Sync Forms Completed!";
                else
                    SyncStatus = "Sync Forms Completed! (Errors have occured, scroll down for information!)";
            }
            catch(Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
                SyncStatus = "Error. Please try again!";
            }
            finally
            {
                SyncFinished = true;
            }
        }

        /// <summary>
        /// Takes the first Config row whose key is "LicensedCompany". If no such row exists, the
        /// previous AppSettings value is kept, and ConfigureCustomerLicense is called in either
        /// case.
        /// </summary>
        private async System.Threading.Tasks.Task SetConfigs(List<Models.Lists.Config> lstConfigs)
        {
            Models.Lists.Config cConfig = lstConfigs.Where(c => c.fldConfigKey == "LicensedCompany").FirstOrDefault();
            if(cConfig != null)
                Helpers.AppSettings.LicensedCompany = cConfig.fldConfigValue;

            await ConfigureCustomerLicense();
        }

        /// <summary>
        /// Every Download method follows the same pattern: read the server rows into a DataTable,
        /// empty the local table, map each row to a model while updating progress, insert the whole
        /// list in one call, then log Done or Failed.
        /// </summary>
        private async System.Threading.Tasks.Task DownloadConfig(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {
            string strTableName = "Config";
            List<Models.Lists.Config> lstConfigs = new List<Models.Lists.Config>();
            try
            {
                // An empty filter string means the whole table is read.
                var dtTable = Helpers.SQLServer.GetDataTable(scConnection, typeof(Models.Lists.Config), "");
                int intTotalRecords = dtTable.Rows.Count;
                // The delete comes after the server read, so a failed query leaves the old local
                // rows in place. An exception during the mapping below leaves the local table
                // empty, because the insert is never reached.
                await sacConnect.DeleteAllAsync<Models.Lists.Config>();                

                for (int i = 0; i < intTotalRecords; i++)
                {
                    var dr = dtTable.Rows[i];

                    Models.Lists.Config cConfig = new Models.Lists.Config
                    {
                        fldConfigKey = dr["fldConfigKey"].ToString(),
                        fldConfigValue = dr["fldConfigValue"].ToString(),
                        ConfigDescription = dr["ConfigDescription"].ToString()
                    };

                    lstConfigs.Add(cConfig);

                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                // One InsertAllAsync for the whole list, so no rows are written until every row
                // has been mapped.
                await sacConnect.InsertAllAsync(lstConfigs);

                await SetConfigs(lstConfigs);

                // Prepends the new entry. After Config and then Batch succeed, the text is
                // "\r\n->Batch\r\nDone\r\n->Config\r\nDone".
                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                // The exception message goes into the log, and the flag makes the final status
                // mention the errors. The caller then goes on to the next table.
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }

        private async System.Threading.Tasks.Task DownloadBatch(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {            
            string strTableName = "Batch";
            List<Models.Batch> lstBatches = new List<Models.Batch>();
            try
            {
                // Keeps batches dated on or after GETDATE() shifted by BatchMonths months. With a
                // value of -3 the cutoff is three months ago; with a positive value it lies in the
                // future.
                var dtTable = Helpers.SQLServer.GetDataTable(scConnection, typeof(Models.Batch), "WHERE fldBatchDate >= DATEADD(MONTH, " + Helpers.AppSettings.BatchMonths + ", GETDATE())");
                int intTotalRecords = dtTable.Rows.Count;
                await sacConnect.DeleteAllAsync<Models.Batch>();

                for (int i = 0; i < intTotalRecords; i++)
                {
                    var dr = dtTable.Rows[i];

                    // A NULL fldBatchID turns into an empty string, which Convert.ToInt64 rejects,
                    // so the whole Batch table is logged as Failed.
                    Models.Batch bBatch = new Models.Batch
                    {
                        fldBatchID = Convert.ToInt64(dr["fldBatchID"].ToString()),
                        fldBatchNo = dr["fldBatchNo"].ToString()
                    };

                    lstBatches.Add(bBatch);
                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                await sacConnect.InsertAllAsync(lstBatches);

                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }

        private async System.Threading.Tasks.Task DownloadProduct(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {            
            string strTableName = "Product";
            List<Models.Product> lstProducts = new List<Models.Product>();
            try
            {
                // Unlike the other downloads, this uses a literal query: only the two mapped
                // columns, and only active products.
                var dtTable = Helpers.SQLServer.GetDataTable(scConnection, "SELECT fldProductCode, fldProductDescription FROM [PRODUCT] WHERE fldProductActive = 1");
                int intTotalRecords = dtTable.Rows.Count;
                await sacConnect.DeleteAllAsync<Models.Product>();

                for (int i = 0; i < intTotalRecords; i++)
                {
                    var dr = dtTable.Rows[i];

                    Models.Product pProduct = new Models.Product
                    {
                        fldProductCode = dr["fldProductCode"].ToString(),
                        fldProductDescription = dr["fldProductDescription"].ToString()
                    };

                    lstProducts.Add(pProduct);
                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                await sacConnect.InsertAllAsync(lstProducts);

                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }

        private async System.Threading.Tasks.Task DownloadOperator(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {            
            // This name appears in the status and log exactly as written, in capitals.
            string strTableName = "OPERATOR";
            List<Models.Operator> lstOperators = new List<Models.Operator>();
            try
            {
                // Only active operators are stored locally, together with their code, name and
                // password columns.
                var dtTable = Helpers.SQLServer.GetDataTable(scConnection, typeof(Models.Operator), "WHERE fldOperatorActive = 1");
                int intTotalRecords = dtTable.Rows.Count;
                await sacConnect.DeleteAllAsync<Models.Operator>();

                for (int i = 0; i < intTotalRecords; i++)
                {
                    var dr = dtTable.Rows[i];

                    // fldOperatorCode must parse as an int; a NULL or non-numeric code makes the
                    // whole table fail.
                    Models.Operator oOperator = new Models.Operator
                    {
                        fldOperatorCode = Convert.ToInt32(dr["fldOperatorCode"].ToString()),
                        fldOperatorName = dr["fldOperatorName"].ToString(),
                        fldOperatorPassword = dr["fldOperatorPassword"].ToString()
                    };

                    lstOperators.Add(oOperator);
                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                await sacConnect.InsertAllAsync(lstOperators);

                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }

        private async System.Threading.Tasks.Task DownloadPalletLocation(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {            
            string strTableName = "PalletLocation";
            List<Models.PalletLocation> lstPalletLocations = new List<Models.PalletLocation>();
            try
            {
                // Only active pallet locations are kept. The ID must parse as a long.
                var dtTable = Helpers.SQLServer.GetDataTable(scConnection, typeof(Models.PalletLocation), "WHERE fldPalletLocationActive = 1");
                int intTotalRecords = dtTable.Rows.Count;
                await sacConnect.DeleteAllAsync<Models.PalletLocation>();

                for (int i = 0; i < intTotalRecords; i++)
                {
                    var dr = dtTable.Rows[i];

                    Models.PalletLocation plLocation = new Models.PalletLocation
                    {
                        fldPalletLocationID = Convert.ToInt64(dr["fldPalletLocationID"].ToString()),
                        fldPalletLocationDescription = dr["fldPalletLocationDescription"].ToString()
                    };

                    lstPalletLocations.Add(plLocation);
                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                await sacConnect.InsertAllAsync(lstPalletLocations);

                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }

        private async System.Threading.Tasks.Task DownloadSuppliers(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {
            string strTableName = "Supplier";
            List<Models.Supplier> lstSuppliers = new List<Models.Supplier>();
            try
            {
                // Only active suppliers are kept, with their code and name as strings.
                var dtTable = Helpers.SQLServer.GetDataTable(scConnection, typeof(Models.Supplier), "WHERE fldSupplierActive = 1");
                int intTotalRecords = dtTable.Rows.Count;
                await sacConnect.DeleteAllAsync<Models.Supplier>();

                for (int i = 0; i < intTotalRecords; i++)
                {
                    var dr = dtTable.Rows[i];

                    Models.Supplier sSupplier = new Models.Supplier
                    {
                        fldSupplierCode = dr["fldSupplierCode"].ToString(),
                        fldSupplierName = dr["fldSupplierName"].ToString()
                    };

                    lstSuppliers.Add(sSupplier);
                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                await sacConnect.InsertAllAsync(lstSuppliers);

                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }

        /// <summary>
        /// Builds its rows locally without reading from the server. The list is two fixed entries
        /// followed by "1" through "366", 368 rows in all.
        /// </summary>
        private async System.Threading.Tasks.Task DownloadDays(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {
            string strTableName = "Days";
            List<Models.Days> lstDays = new List<Models.Days>();
            try
            {
                int intTotalRecords = 366;
                await sacConnect.DeleteAllAsync<Models.Days>();
                
                // The two fixed entries are added before the numbered ones, so the list order is
                // "Testing Days", "Initial", "1", and so on.
                lstDays.Add(new Models.Days
                {
                    Day = "Testing Days"
                });

                lstDays.Add(new Models.Days
                {
                    Day = "Initial"
                }); 

                for (int i = 0; i < intTotalRecords; i++)
                {
                    Models.Days dDays = new Models.Days
                    {
                        Day = (i + 1).ToString()
                    };

                    lstDays.Add(dDays);
                    // Progress counts only the 366 numbered rows, so it reaches 100% on "366".
                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                await sacConnect.InsertAllAsync(lstDays);

                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }

        private async System.Threading.Tasks.Task DownloadForms(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {            
            string strTableName = "Forms";
            List<Form_Creator.DynamicFormGen.FormGenForm> lstForms = new List<Form_Creator.DynamicFormGen.FormGenForm>();
            try
            {
                // Only enabled forms are stored locally.
                var dtTable = Helpers.SQLServer.GetDataTable(scConnection, typeof(Form_Creator.DynamicFormGen.FormGenForm), "WHERE [Enabled] = 1");
                int intTotalRecords = dtTable.Rows.Count;
                await sacConnect.DeleteAllAsync<Form_Creator.DynamicFormGen.FormGenForm>();

                for (int i = 0; i < intTotalRecords; i++)
                {
                    var dr = dtTable.Rows[i];

                    // FormID must be a valid Guid string, and the numeric and boolean columns must
                    // parse. A NULL in any of them makes the whole Forms table fail.
                    Form_Creator.DynamicFormGen.FormGenForm fgForm = new Form_Creator.DynamicFormGen.FormGenForm
                    {
                        FormID = new Guid(dr["FormID"].ToString()),
                        FormName = dr["FormName"].ToString(),
                        Title = dr["Title"].ToString(),
                        TabTitle = dr["TabTitle"].ToString(),
                        TabIcon = dr["TabIcon"].ToString(),
                        TabIconUnicode = Convert.ToInt32(dr["TabIconUnicode"].ToString()),
                        FormOrder = Convert.ToInt16(dr["FormOrder"].ToString()),
                        Enabled = Convert.ToBoolean(dr["Enabled"].ToString())
                    };

                    // A NULL FormOperatorCodes leaves the property at its default value.
                    if (dr["FormOperatorCodes"] != DBNull.Value)
                        fgForm.FormOperatorCodes = dr["FormOperatorCodes"].ToString();

                    // A NULL FormAllowAllOperators is treated as true.
                    if (dr["FormAllowAllOperators"] != DBNull.Value)
                        fgForm.FormAllowAllOperators = Convert.ToBoolean(dr["FormAllowAllOperators"].ToString());
                    else
                        fgForm.FormAllowAllOperators = true;

                    lstForms.Add(fgForm);

                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                await sacConnect.InsertAllAsync(lstForms);

                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }

        private async System.Threading.Tasks.Task DownloadFields(SQLite.SQLiteAsyncConnection sacConnect, System.Data.SqlClient.SqlConnection scConnection)
        {            
            string strTableName = "Fields";
            List<Form_Creator.DynamicFormGen.FormGenField> lstFields = new List<Form_Creator.DynamicFormGen.FormGenField>();
            try
            {
                // No filter, so fields are stored even when their form is disabled and therefore
                // not in the local form table.
                var dtTable = Helpers.SQLServer.GetDataTable(scConnection, typeof(Form_Creator.DynamicFormGen.FormGenField), "");
                int intTotalRecords = dtTable.Rows.Count;
                await sacConnect.DeleteAllAsync<Form_Creator.DynamicFormGen.FormGenField>();

                for (int i = 0; i < intTotalRecords; i++)
                {
                    var dr = dtTable.Rows[i];

                    // Every column mapped here is required. A NULL string column becomes "", but a
                    // NULL in any Guid, numeric or boolean column throws, and the whole Fields
                    // table is logged as Failed.
                    Form_Creator.DynamicFormGen.FormGenField fgField = new Form_Creator.DynamicFormGen.FormGenField
                    {
                        FieldID = new Guid(dr["FieldID"].ToString()),
                        FormID = new Guid(dr["FormID"].ToString()),
                        FieldName = dr["FieldName"].ToString(),
                        FieldType = dr["FieldType"].ToString(),
                        Label = dr["Label"].ToString(),
                        RadioButtonLabels = dr["RadioButtonLabels"].ToString(),
                        ComponentType = Convert.ToInt16(dr["ComponentType"].ToString()),
                        VariableLength = Convert.ToInt16(dr["VariableLength"].ToString()),
                        Order = Convert.ToInt16(dr["Order"].ToString()),
                        Required = Convert.ToBoolean(dr["Required"].ToString()),
                        IsVariableLength = Convert.ToBoolean(dr["IsVariableLength"].ToString()),
                        DateFormat = dr["DateFormat"].ToString(),
                        DateTimeFormat = dr["DateTimeFormat"].ToString(),
                        TimeFormat = dr["TimeFormat"].ToString(),
                        Enabled = Convert.ToBoolean(dr["Enabled"].ToString()),
                        FontAttribute = Convert.ToInt16(dr["FontAttribute"].ToString()),
                        LabelFontSize = Convert.ToInt16(dr["LabelFontSize"].ToString()),
                        ComponentFontSize = Convert.ToInt16(dr["ComponentFontSize"].ToString()),
                        LabelMarginLeft = Convert.ToDouble(dr["LabelMarginLeft"].ToString()),
                        LabelMarginRight = Convert.ToDouble(dr["LabelMarginRight"].ToString()),
                        LabelMarginTop = Convert.ToDouble(dr["LabelMarginTop"].ToString()),
                        ComponentMarginLeft = Convert.ToDouble(dr["ComponentMarginLeft"].ToString()),
                        ComponentMarginRight = Convert.ToDouble(dr["ComponentMarginRight"].ToString()),
                        ComponentMarginTop = Convert.ToDouble(dr["ComponentMarginTop"].ToString()),
                        ComponentMarginBottom = Convert.ToDouble(dr["ComponentMarginBottom"].ToString()),
                        PlaceHolder = dr["PlaceHolder"].ToString(),
                        ListSelectMode = Convert.ToInt16(dr["ListSelectMode"].ToString()),
                        SignatureHeight = Convert.ToInt16(dr["SignatureHeight"].ToString()),
                        FilePickerHeight = Convert.ToInt16(dr["FilePickerHeight"].ToString()),
                        PDFViewerHeight = Convert.ToInt16(dr["PDFViewerHeight"].ToString()),
                        Header = dr["Header"].ToString(),
                        HeaderFont = Convert.ToInt16(dr["HeaderFont"].ToString()),
                        HeaderFontSize = Convert.ToInt16(dr["HeaderFontSize"].ToString()),
                        ItemFont = Convert.ToInt16(dr["ItemFont"].ToString()),
                        ItemFontSize = Convert.ToInt16(dr["ItemFontSize"].ToString()),
                        ListType = Convert.ToInt16(dr["ListType"].ToString()),
                        Visible = Convert.ToBoolean(dr["Visible"].ToString())
                    };

                    // The columns from here to StepValue are optional: a NULL leaves the model's
                    // default value instead of failing the row.
                    if (dr["AutoCompleteListTableName"] != DBNull.Value)
                        fgField.AutoCompleteListTableName = dr["AutoCompleteListTableName"].ToString();

                    if (dr["AutoCompleteListTableField"] != DBNull.Value)
                        fgField.AutoCompleteListTableField = dr["AutoCompleteListTableField"].ToString();

                    if (dr["AutoCompleteListTableDisplayField"] != DBNull.Value)
                        fgField.AutoCompleteListTableDisplayField = dr["AutoCompleteListTableDisplayField"].ToString();

                    if (dr["IsDataCombine"] != DBNull.Value)
                        fgField.IsDataCombine = Convert.ToBoolean(dr["IsDataCombine"].ToString());

                    if (dr["DataCombine"] != DBNull.Value)
                        fgField.DataCombine = dr["DataCombine"].ToString();

                    if (dr["DataCombineResult"] != DBNull.Value)
                        fgField.DataCombineResult = dr["DataCombineResult"].ToString();

                    if (dr["DataCombineType"] != DBNull.Value)
                        fgField.DataCombineType = Convert.ToInt16(dr["DataCombineType"].ToString());

                    if (dr["IsDefault"] != DBNull.Value)
                        fgField.IsDefault = Convert.ToBoolean(dr["IsDefault"].ToString());

                    if (dr["DataGrouping"] != DBNull.Value)
                        fgField.DataGrouping = Convert.ToBoolean(dr["DataGrouping"].ToString());

                    if (dr["DataGroupingFormat"] != DBNull.Value)
                        fgField.DataGroupingFormat = dr["DataGroupingFormat"].ToString();

                    if (dr["DataGroupingASC"] != DBNull.Value)
                        fgField.DataGroupingASC = Convert.ToBoolean(dr["DataGroupingASC"].ToString());

                    if (dr["StepValue"] != DBNull.Value)
                        fgField.StepValue = Convert.ToDouble(dr["StepValue"].ToString());

                    lstFields.Add(fgField);
                    UpdateProgressBar(i + 1, intTotalRecords, strTableName);
                }

                // All fields are written in one insert after every row has mapped; one bad row
                // leaves the local field table empty.
                await sacConnect.InsertAllAsync(lstFields);

                SyncResult = "\r\n->" + strTableName + "\r\nDone" + SyncResult;
            }
            catch (Exception ex)
            {
                SyncResult = "\r\n->" + strTableName + "\r\nFailed: " + ex.Message + SyncResult;
                blnHasErrorOcurred = true;
            }
        }
    }
}
