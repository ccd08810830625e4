using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SOLMEREX.Helpers
{
    /// <summary>
    /// The app's SQL Server helper: plain ADO.NET on System.Data.SqlClient, synchronous.
    /// Every function takes the connection open or closed and opens it when closed.
    /// </summary>
    public static class SQLServer
    {
        /// <summary>
        /// FUNCTION called to test that a connection can be opened with the connection string.
        /// </summary>
        /// <param name="strConnection">the connection string</param>
        /// <param name="blnThrow">true: a failure is thrown to the caller; false: a failure returns false</param>
        /// <returns>true when the connection opened</returns>
        public static bool TestConnection(string strConnection, bool blnThrow)
        {
            try
            {
                using (SqlConnection scConnection = new SqlConnection(strConnection))
                {
                    scConnection.Open();
                    scConnection.Close();
                }
                return true;
            }
            catch (Exception)
            {
                // "throw;" rethrows with the original stack trace.
                if (blnThrow) throw;
                return false;
            }
        }

        /// <summary>
        /// FUNCTION called to add a column to a table when the table lacks it.
        /// </summary>
        /// <param name="scConnection">SQL Server connection</param>
        /// <param name="strTable">the table</param>
        /// <param name="strColumn">the column</param>
        /// <param name="strSqlType">its SQL type, e.g. VARCHAR(MAX)</param>
        /// <param name="strNullSpec">NULL or NOT NULL</param>
        public static void AddColumn(SqlConnection scConnection, string strTable, string strColumn, string strSqlType, string strNullSpec)
        {
            OpenConnection(scConnection);

            // The match is on table and column name only, so a same-named table in any schema
            // counts as having the column.
            using (SqlCommand scCommand = new SqlCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @strTable AND COLUMN_NAME = @strColumn", scConnection))
            {
                scCommand.Parameters.AddWithValue("@strTable", strTable);
                scCommand.Parameters.AddWithValue("@strColumn", strColumn);
                if (Convert.ToInt32(scCommand.ExecuteScalar()) > 0) return;
            }

            // Names are bracket-quoted, but strSqlType and strNullSpec are inserted as given and
            // must already be valid SQL text.
            using (SqlCommand scCommand = new SqlCommand("ALTER TABLE " + QuoteName(strTable) + " ADD " + QuoteName(strColumn) + " " + strSqlType + " " + strNullSpec, scConnection))
            {
                scCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// FUNCTION called to get all the columns of the table named after a model class.
        /// </summary>
        /// <param name="scConnection">SQL Server connection</param>
        /// <param name="tType">the model class; its name is the table's</param>
        /// <param name="strWhere">the WHERE text (or "")</param>
        public static DataTable GetDataTable(SqlConnection scConnection, Type tType, string strWhere)
        {
            // strWhere follows after one space and must be empty or start with WHERE; renaming the
            // model class changes the table read.
            return GetDataTable(scConnection, "SELECT * FROM " + QuoteName(tType.Name) + " " + strWhere);
        }

        /// <summary>
        /// FUNCTION called to get the rows of a SELECT statement.
        /// </summary>
        /// <param name="scConnection">SQL Server connection</param>
        /// <param name="strSql">the SELECT statement</param>
        public static DataTable GetDataTable(SqlConnection scConnection, string strSql)
        {
            OpenConnection(scConnection);

            DataTable dtTable = new DataTable();
            using (SqlDataAdapter sdaAdapter = new SqlDataAdapter(strSql, scConnection))
            {
                sdaAdapter.Fill(dtTable);
            }
            return dtTable;
        }

        /// <summary>
        /// FUNCTION called to get an empty table with the server table's typed columns.
        /// </summary>
        /// <param name="scConnection">SQL Server connection</param>
        /// <param name="tableName">the table</param>
        public static DataTable GetTableSchema(SqlConnection scConnection, string tableName)
        {
            // TOP 0 returns no rows but gives the DataTable the server's column names and types.
            DataTable dtTable = GetDataTable(scConnection, "SELECT TOP 0 * FROM " + QuoteName(tableName));
            dtTable.TableName = tableName;
            return dtTable;
        }

        /// <summary>
        /// FUNCTION called to insert the rows of a table, row by row.
        /// </summary>
        /// <param name="scConnection">SQL Server connection</param>
        /// <param name="strTable">the server table</param>
        /// <param name="strKeyColumn">its key column</param>
        /// <param name="dtTable">the rows; their columns are the server table's</param>
        /// <param name="isIdentity">true: the rows carry their own keys (the app's Guids) and those are inserted;
        /// false: the key column is left to the server</param>
        /// <returns>the number of rows inserted</returns>
        public static int BulkInsert(SqlConnection scConnection, string strTable, string strKeyColumn, DataTable dtTable, bool isIdentity)
        {
            OpenConnection(scConnection);

            List<DataColumn> lstColumns = new List<DataColumn>();
            List<string> lstNames = new List<string>();
            List<string> lstValues = new List<string>();
            foreach (DataColumn dcColumn in dtTable.Columns)
            {
                // Without isIdentity the key column is left out, so the server supplies it.
                if (!isIdentity && string.Equals(dcColumn.ColumnName, strKeyColumn, StringComparison.OrdinalIgnoreCase)) continue;

                // Parameter numbers follow the kept columns, not the table's column positions.
                // Example: columns ID, Name, Data with key ID and isIdentity false give INSERT
                // INTO [T] ([Name], [Data]) VALUES (@p0, @p1).
                lstValues.Add("@p" + lstColumns.Count);
                lstNames.Add(QuoteName(dcColumn.ColumnName));
                lstColumns.Add(dcColumn);
            }
            string strSql = "INSERT INTO " + QuoteName(strTable) + " (" + string.Join(", ", lstNames) + ") VALUES (" + string.Join(", ", lstValues) + ")";

            return ExecuteForEachRow(scConnection, strSql, dtTable, lstColumns, null);
        }

        /// <summary>
        /// FUNCTION called to update the rows of a table, row by row, found by their key.
        /// </summary>
        /// <param name="scConnection">SQL Server connection</param>
        /// <param name="strTable">the server table</param>
        /// <param name="strKeyColumn">its key column</param>
        /// <param name="dtTable">the rows; their columns are the server table's</param>
        /// <param name="isIdentity">as for BulkInsert; the key column only finds the row and is never updated</param>
        /// <returns>the number of rows updated</returns>
        public static int BulkUpdate(SqlConnection scConnection, string strTable, string strKeyColumn, DataTable dtTable, bool isIdentity)
        {
            OpenConnection(scConnection);

            List<DataColumn> lstColumns = new List<DataColumn>();
            List<string> lstSets = new List<string>();
            foreach (DataColumn dcColumn in dtTable.Columns)
            {
                // The key is never in SET; it only appears in the WHERE.
                if (string.Equals(dcColumn.ColumnName, strKeyColumn, StringComparison.OrdinalIgnoreCase)) continue;

                lstSets.Add(QuoteName(dcColumn.ColumnName) + " = @p" + lstColumns.Count);
                lstColumns.Add(dcColumn);
            }
            // Example: columns ID, Name with key ID give UPDATE [T] SET [Name] = @p0 WHERE [ID] =
            // @pKey.
            string strSql = "UPDATE " + QuoteName(strTable) + " SET " + string.Join(", ", lstSets) + " WHERE " + QuoteName(strKeyColumn) + " = @pKey";

            // The key column must be in dtTable, or @pKey never gets a value and the statement
            // fails.
            return ExecuteForEachRow(scConnection, strSql, dtTable, lstColumns, dtTable.Columns[strKeyColumn]);
        }

        /// <summary>
        /// FUNCTION called to delete rows by their keys, row by row.
        /// </summary>
        /// <param name="scConnection">SQL Server connection</param>
        /// <param name="strTable">the server table</param>
        /// <param name="strKeyColumn">its key column</param>
        /// <param name="lstIDs">the keys</param>
        /// <returns>the number of rows deleted</returns>
        public static int BulkDelete(SqlConnection scConnection, string strTable, string strKeyColumn, List<Guid> lstIDs)
        {
            OpenConnection(scConnection);

            int intTotal = 0;
            using (SqlCommand scCommand = new SqlCommand("DELETE FROM " + QuoteName(strTable) + " WHERE " + QuoteName(strKeyColumn) + " = @pKey", scConnection))
            {
                // One typed parameter is reused for every key; an empty list runs nothing and
                // returns 0.
                SqlParameter spKey = scCommand.Parameters.Add("@pKey", SqlDbType.UniqueIdentifier);
                foreach (Guid gID in lstIDs)
                {
                    spKey.Value = gID;
                    // A key with no matching row adds 0, so the total can be lower than the list
                    // count.
                    intTotal += scCommand.ExecuteNonQuery();
                }
            }
            return intTotal;
        }

        #region Private

        private static void OpenConnection(SqlConnection scConnection)
        {
            // Only a Closed connection is opened; an already open connection is used as it stands.
            if (scConnection.State == ConnectionState.Closed) scConnection.Open();
        }

        private static string QuoteName(string strName)
        {
            // A closing bracket inside a name is doubled, e.g. a]b becomes [a]]b].
            return "[" + strName.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// FUNCTION runs a statement once per row with the row's values as @p0, @p1, ... (and its key as @pKey).
        /// </summary>
        private static int ExecuteForEachRow(SqlConnection scConnection, string strSql, DataTable dtTable, List<DataColumn> lstColumns, DataColumn dcKey)
        {
            int intTotal = 0;
            using (SqlCommand scCommand = new SqlCommand(strSql, scConnection))
            {
                foreach (DataRow drRow in dtTable.Rows)
                {
                    // The parameters are rebuilt for each row because AddWithValue infers the type
                    // from that row's value.
                    scCommand.Parameters.Clear();
                    for (int intIndex = 0; intIndex < lstColumns.Count; intIndex++)
                    {
                        SqlParameter spParameter = scCommand.Parameters.AddWithValue("@p" + intIndex, drRow[lstColumns[intIndex]]);
                        //a NULL of a binary column is sent as binary, which SQL Server does not convert from text
                        if (lstColumns[intIndex].DataType == typeof(byte[]))
                        {
                            spParameter.SqlDbType = SqlDbType.VarBinary;
                            // Size -1 makes the parameter varbinary(max).
                            spParameter.Size = -1;
                        }
                    }
                    if (dcKey != null) scCommand.Parameters.AddWithValue("@pKey", drRow[dcKey]);

                    // Each row runs on its own with no transaction, so rows before a failing row
                    // stay written.
                    intTotal += scCommand.ExecuteNonQuery();
                }
            }
            return intTotal;
        }

        #endregion
    }
}
