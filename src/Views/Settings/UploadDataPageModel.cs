/*
 * Pushes form results stored in the local SQLite database to SQL Server and shows progress on a
 * bound page. UploadAllCommand runs UploadData, which tests the server connection, opens one
 * SqlConnection and awaits three table uploads in turn: headers, results, then files. Each upload
 * reads every local row, sorts it into delete IDs, insert rows and (for headers and results)
 * update rows shaped like the server table, sends them with bulk calls, and then sets Uploaded = 1
 * locally. UpdateProgressBar drives UploadProcess and UploadStatus row by row. A table that throws
 * adds its message to UploadResult and sets blnHasErrorOcurred, but later tables still run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static SOLMEREX.Form_Creator.DynamicFormGen;
using SOLMEREX.Helpers;
using SQLite;
using Xamarin.Forms;

namespace SOLMEREX.Views.Settings
{
    public class UploadDataPageModel : BasePageModel
    {
        #region Fields
        /// <summary>
        /// Set by the catch block of any table upload. UploadData resets it at the start of each
        /// run and reads it at the end to choose the final status text.
        /// </summary>
        private bool blnHasErrorOcurred =false;
        #endregion
        #region Properties
        public Command CloseCommand { get; }
        public Command UploadAllCommand { get; }        
        /// <summary>
        /// Each setter below raises RaisePropertyChanged with the property's own name so bound
        /// controls refresh. The string passed must match the property name exactly.
        /// </summary>
        private string m_strUploadStatus;
        public string UploadStatus
        {
            get { return m_strUploadStatus; }
            set { m_strUploadStatus = value; RaisePropertyChanged("UploadStatus"); }
        }
        /// <summary>
        /// Collects per-table failure messages with the newest first, because each catch puts its
        /// message in front of the existing text.
        /// </summary>
        private string m_strUploadResult;
        public string UploadResult
        {
            get { return m_strUploadResult; }
            set { m_strUploadResult = value; RaisePropertyChanged("UploadResult"); }
        }

        /// <summary>
        /// False while a run is in progress. The finally block in UploadData sets it to true
        /// whatever the outcome.
        /// </summary>
        private bool m_blnUploadFinished;
        public bool UploadFinished
        {
            get { return m_blnUploadFinished; }
            set { m_blnUploadFinished = value; RaisePropertyChanged("UploadFinished"); }
        }

        /// <summary>
        /// Fraction from 0 to 1 of the table currently being processed. It restarts for each table.
        /// </summary>
        private double m_dblUploadProcess;

        public double UploadProcess
        {
            get { return m_dblUploadProcess; }
            set { m_dblUploadProcess = value; RaisePropertyChanged("UploadProcess"); }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Example: step 3 of 8 for "Records" gives dblStep 0.375 and intPercentage 37, because the
        /// cast truncates. UploadProcess becomes 0.375 and the status reads "Syncing
        /// Records...(37%)". Callers only call this inside a loop over at least one row, so
        /// intTotalSteps is never zero.
        /// </summary>
        private async Task UpdateProgressBar(int intCurrStep, int intTotalSteps, string strTableName)
        {
            // The 1 ms await yields between rows so the UI can render each progress change.
            await Task.Delay(1);
            // Multiplying by 1.0 makes the division floating-point. Integer division would give 0
            // for every step except the last.
            double dblStep = (intCurrStep * 1.0) / intTotalSteps;
            int intPercentage = (int)(dblStep * 100);
            string strProcessPercentage = $"({intPercentage.ToString()}%)";
            UploadProcess = dblStep;
            UploadStatus = $"Syncing {strTableName}...{strProcessPercentage}";
        }

        /// <summary>
        /// async void because it is the action of UploadAllCommand. Each table upload catches its
        /// own exceptions, so only failures outside them reach the catch below.
        /// </summary>
        private async void UploadData()
        {
            
            try
            {
                UploadFinished = false;
                UploadResult = "";
                blnHasErrorOcurred = false;

                // When the test returns false, no upload is attempted and the reason is shown
                // through UploadStatus and UploadResult.
                bool blnIsServerConnected = SQLServer.TestConnection(AppSettings.SQLConnectionString, false);

                if (!blnIsServerConnected)
                {
                    UploadStatus = "Sync Data Error!";
                    UploadFinished = true;
                    UploadResult = $"Unable to connect to SQL Server. Please check the wifi connection or application settings.";
                }
                else
                {
                    // One open connection is shared by all three uploads. Each upload is awaited
                    // before the next starts, so the progress bar runs through each table
                    // separately.
                    using (SqlConnection scConnection = new SqlConnection(AppSettings.SQLConnectionString))
                    {
                        await scConnection.OpenAsync();
                        // In sqlite-net, the true argument stores DateTime values as ticks.
                        SQLiteAsyncConnection sacConnect = new SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase, true);
                        await UploadResultHeaders(scConnection, sacConnect, "Rows");
                        await UploadResults(scConnection, sacConnect, "Records");
                        await UploadResultFiles(scConnection, sacConnect, "Files");
                        scConnection.Close();
                    }

                    // Keeps the last per-table progress text visible for half a second before the
                    // final status replaces it.
                    await Task.Delay(500);

                    if (!blnHasErrorOcurred)
                        UploadStatus = "Sync Data Completed!";
                    else
                        UploadStatus = "Sync Data Completed! (Errors have occured, scroll down for information!)";
                }                
            }
            catch(Exception ex)
            {
                // Reached for failures such as opening the connection. The message is shown in an
                // alert before the status is set.
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
                UploadStatus = "Error. Please try again!";
            }
            finally
            {
                UploadFinished = true;
            }
        }

        /// <summary>
        /// Every local header goes to exactly one group. Deleted rows become delete IDs, rows not
        /// yet uploaded become inserts, and uploaded rows become updates, since the last condition
        /// is the complement of the second.
        /// </summary>
        private async Task UploadResultHeaders(SqlConnection scConnection, SQLiteAsyncConnection sacConnect, string strTableName)
        {
            try
            {
                DataRow drRow = null;
                // The inserts and updates are built on clones of the server table's schema, so
                // their columns match what the bulk calls expect.
                DataTable dtResultHeaders = SQLServer.GetTableSchema(scConnection, "FormGenResultHeader");
                DataTable dtUpdateResultHeaders = dtResultHeaders.Clone();
                DataTable dtInsertResultHeaders = dtResultHeaders.Clone();
                List<Guid> lstDeleteIDs = new List<Guid>();

                List<FormGenResultHeader> lstResultHeaders = await sacConnect.Table<FormGenResultHeader>().ToListAsync();

                for (int intTotalRecords = lstResultHeaders.Count, intIndex = 0; intIndex < intTotalRecords; intIndex++)
                {
                    if (lstResultHeaders[intIndex].Deleted)
                    {
                        lstDeleteIDs.Add(lstResultHeaders[intIndex].ResultHeaderID);
                    }
                    else if (!lstResultHeaders[intIndex].Uploaded)
                    {
                        drRow = dtInsertResultHeaders.NewRow();
                        drRow["FormID"] = lstResultHeaders[intIndex].FormID;
                        drRow["OperatorCode"] = lstResultHeaders[intIndex].OperatorCode;
                        drRow["CreatedDate"] = lstResultHeaders[intIndex].CreatedDate;
                        drRow["ResultHeaderID"] = lstResultHeaders[intIndex].ResultHeaderID;
                        dtInsertResultHeaders.Rows.Add(drRow);
                    }
                    else if(lstResultHeaders[intIndex].Uploaded)
                    {
                        drRow = dtUpdateResultHeaders.NewRow();
                        drRow["FormID"] = lstResultHeaders[intIndex].FormID;
                        drRow["OperatorCode"] = lstResultHeaders[intIndex].OperatorCode;
                        drRow["CreatedDate"] = lstResultHeaders[intIndex].CreatedDate;
                        drRow["ResultHeaderID"] = lstResultHeaders[intIndex].ResultHeaderID;
                        dtUpdateResultHeaders.Rows.Add(drRow);
                    }

                    await UpdateProgressBar(intIndex + 1, intTotalRecords, strTableName);
                }

                // Each bulk call is skipped when its set is empty.
                if(dtInsertResultHeaders.Rows.Count > 0)
                    SQLServer.BulkInsert(scConnection, "FormGenResultHeader", "ResultHeaderID", dtInsertResultHeaders, isIdentity: true);
                if(dtUpdateResultHeaders.Rows.Count > 0)
                    SQLServer.BulkUpdate(scConnection, "FormGenResultHeader", "ResultHeaderID", dtUpdateResultHeaders, isIdentity: false);
                if(lstDeleteIDs.Count > 0)
                    SQLServer.BulkDelete(scConnection, "FormGenResultHeader", "ResultHeaderID", lstDeleteIDs);
                // Runs only if none of the bulk calls threw. It flags every local header, deleted
                // ones included, as uploaded in one transaction, so the next run sends them as
                // updates. If a bulk call throws, the flags stay unchanged and the rows are sent
                // again on the next run.
                await sacConnect.RunInTransactionAsync(sctConnect => lstResultHeaders.ForEach(fgrhHeader => sctConnect.Execute("UPDATE FormGenResultHeader SET Uploaded = 1 WHERE ResultHeaderID = ?", fgrhHeader.ResultHeaderID)));
            }
            catch(Exception ex)
            {
                // Builds text such as "\r\n->Rows\r\nFailed: <message>" in front of whatever
                // earlier tables reported.
                UploadResult = $"\r\n->{strTableName}\r\nFailed: {ex.Message}{UploadResult}";
                blnHasErrorOcurred = true;
            }
        }
        /// <summary>
        /// Follows the same delete, insert and update split as UploadResultHeaders, for
        /// FormGenResult keyed by ResultID. Each row carries its ResultsHeaderID and FieldID.
        /// </summary>
        private async Task UploadResults(SqlConnection scConnection, SQLiteAsyncConnection sacConnect, string strTableName)
        {
            try
            {
                DataRow drRow = null;
                DataTable dtResults = SQLServer.GetTableSchema(scConnection, "FormGenResult");
                DataTable dtInsertResults = dtResults.Clone();
                DataTable dtUpdateResults = dtResults.Clone();
                List<Guid> lstDeleteIDs = new List<Guid>();

                List<FormGenResult> lstResults = await sacConnect.Table<FormGenResult>().ToListAsync();

                for (int intTotalRecords = lstResults.Count, intIndex = 0; intIndex < intTotalRecords; intIndex++)
                {
                    if (lstResults[intIndex].Deleted)
                    {
                        lstDeleteIDs.Add(lstResults[intIndex].ResultID);
                    }
                    else if (!lstResults[intIndex].Uploaded)
                    {
                        drRow = dtInsertResults.NewRow();
                        drRow["FieldID"] = lstResults[intIndex].FieldID;
                        drRow["FormID"] = lstResults[intIndex].FormID;
                        drRow["Result"] = lstResults[intIndex].Result;
                        drRow["ResultID"] = lstResults[intIndex].ResultID;
                        drRow["ResultsHeaderID"] = lstResults[intIndex].ResultsHeaderID;
                        dtInsertResults.Rows.Add(drRow);
                    }
                    else if (lstResults[intIndex].Uploaded)
                    {
                        drRow = dtUpdateResults.NewRow();
                        drRow["FieldID"] = lstResults[intIndex].FieldID;
                        drRow["FormID"] = lstResults[intIndex].FormID;
                        drRow["Result"] = lstResults[intIndex].Result;
                        drRow["ResultID"] = lstResults[intIndex].ResultID;
                        drRow["ResultsHeaderID"] = lstResults[intIndex].ResultsHeaderID;
                        dtUpdateResults.Rows.Add(drRow);
                    }

                    await UpdateProgressBar(intIndex + 1, intTotalRecords, strTableName);
                }

                if (dtInsertResults.Rows.Count > 0)
                    SQLServer.BulkInsert(scConnection, "FormGenResult", "ResultID", dtInsertResults, isIdentity: true);
                if (dtUpdateResults.Rows.Count > 0)
                    SQLServer.BulkUpdate(scConnection, "FormGenResult", "ResultID", dtUpdateResults, isIdentity: false);
                if (lstDeleteIDs.Count > 0)
                    SQLServer.BulkDelete(scConnection, "FormGenResult", "ResultID", lstDeleteIDs);
                await sacConnect.RunInTransactionAsync(sctConnect => lstResults.ForEach(fgrResult => sctConnect.Execute("UPDATE FormGenResult SET Uploaded = 1 WHERE ResultID = ?", fgrResult.ResultID)));
            }
            catch (Exception ex)
            {
                UploadResult = $"\r\n->{strTableName}\r\nFailed: {ex.Message}{UploadResult}";
                blnHasErrorOcurred = true;
            }
        }

        /// <summary>
        /// Files are only inserted or deleted, never updated. A row that is already uploaded and
        /// not deleted produces no server change. File contents are read from ResultFilePath on the
        /// device.
        /// </summary>
        private async Task UploadResultFiles(SqlConnection scConnection, SQLiteAsyncConnection sacConnect, string strTableName)
        {
            try
            {
                DataRow drRow = null;
                DataTable dtResultFiles = SQLServer.GetTableSchema(scConnection, "FormGenResultFiles");
                DataTable dtInsertResultFiles = dtResultFiles.Clone();
                DataTable dtUpdateResultFiles = dtResultFiles.Clone();
                List<Guid> lstDeleteIDs = new List<Guid>();

                List<FormGenResultFiles> lstResultFiles = await sacConnect.Table<FormGenResultFiles>().ToListAsync();

                for (int intTotalRecords = lstResultFiles.Count, intIndex = 0; intIndex < intTotalRecords; intIndex++)
                {
                    // The read happens before the branch, so a deleted row's file is read as well.
                    // A failed read is logged and leaves bytFileData null.
                    byte[] bytFileData = null;
                    try { bytFileData = File.ReadAllBytes(lstResultFiles[intIndex].ResultFilePath); } catch(Exception ex) { DebugLog.ManageExceptions(ex); }

                    if (lstResultFiles[intIndex].Deleted)
                    {
                        lstDeleteIDs.Add(lstResultFiles[intIndex].ResultFileID);
                    }
                    else if (!lstResultFiles[intIndex].Uploaded && bytFileData != null)
                    {
                        drRow = dtInsertResultFiles.NewRow();
                        drRow["FormID"] = lstResultFiles[intIndex].FormID;
                        drRow["ResultFileData"] = bytFileData;
                        drRow["ResultFileID"] = lstResultFiles[intIndex].ResultFileID;
                        drRow["ResultFileName"] = lstResultFiles[intIndex].ResultFileName;
                        drRow["ResultID"] = lstResultFiles[intIndex].ResultID;
                        drRow["ResultsHeaderID"] = lstResultFiles[intIndex].ResultsHeaderID;
                        dtInsertResultFiles.Rows.Add(drRow);
                    }

                    await UpdateProgressBar(intIndex + 1, intTotalRecords, strTableName);
                }

                if (dtInsertResultFiles.Rows.Count > 0)
                    SQLServer.BulkInsert(scConnection, "FormGenResultFiles", "ResultFileID", dtInsertResultFiles, isIdentity: true);
                if (lstDeleteIDs.Count > 0)
                    SQLServer.BulkDelete(scConnection, "FormGenResultFiles", "ResultFileID", lstDeleteIDs);
                //files that could not be read stay to be uploaded
                List<Guid> lstUploadedIDs = lstDeleteIDs.Concat(dtInsertResultFiles.Rows.Cast<DataRow>().Select(drFile => (Guid)drFile["ResultFileID"])).ToList();
                // Only IDs that were deleted or inserted in this run are flagged. Skipped and
                // already-uploaded rows keep their current flag.
                await sacConnect.RunInTransactionAsync(sctConnect => lstUploadedIDs.ForEach(gID => sctConnect.Execute("UPDATE FormGenResultFiles SET Uploaded = 1 WHERE ResultFileID = ?", gID)));
            }
            catch (Exception ex)
            {
                UploadResult = $"\r\n->{strTableName}\r\nFailed: {ex.Message}{UploadResult}";
                blnHasErrorOcurred = true;
            }
        }

        /// <summary>
        /// Pops this page model and passes the string "TEMP_DATA" to the previous one.
        /// </summary>
        private async void Close()
        {
            await CoreMethods.PopPageModel("TEMP_DATA");
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Neither command checks UploadFinished, so whether a second run can start while one is in
        /// progress depends on the bound view. The status starts as "Please wait..." until a run
        /// replaces it.
        /// </summary>
        public UploadDataPageModel()
        {
            UploadAllCommand = new Command(UploadData);
            CloseCommand = new Command(Close);
            UploadStatus = "Please wait...";
            UploadFinished = false;
        }
        #endregion
    }
}
