// The stand-in for Microsoft SQL Server (TDS) used by the tests and the README: not the real server.
// It listens on 127.0.0.1, speaks TDS to System.Data.SqlClient without encryption, and hands each
// statement, rewritten by TSql, to a SQLite database file. Result columns take their types from the
// types the tables declare (SQLite keeps them), so a DataTable gets the .NET types SQL Server gives.
// Guid values are stored as text ("d" format) and DateTime values as text "yyyy-MM-dd HH:mm:ss.fff".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public sealed class SqlServerStandIn : IDisposable
    {
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly SqliteConnection m_scDatabase;
        private readonly object m_objLock = new object();
        private readonly List<TcpClient> m_lstClients = new List<TcpClient>();
        private TcpListener m_tlListener;

        /// <summary>
        /// Opens (or creates) the SQLite database file that holds the server's tables.
        /// </summary>
        public SqlServerStandIn(string strDatabaseFile)
        {
            SqliteConnectionStringBuilder scsbBuilder = new SqliteConnectionStringBuilder { DataSource = strDatabaseFile, Pooling = false };
            m_scDatabase = new SqliteConnection(scsbBuilder.ToString());
            m_scDatabase.Open();
        }

        /// <summary>The loopback port it listens on once started.</summary>
        public int Port { get; private set; }

        /// <summary>The server name the app's settings take once started: "127.0.0.1,PORT".</summary>
        public string Server => "127.0.0.1," + Port;

        /// <summary>
        /// Starts listening on 127.0.0.1; intPort 0 takes a free port (see Port).
        /// </summary>
        public void Start(int intPort = 0)
        {
            m_tlListener = new TcpListener(IPAddress.Loopback, intPort);
            m_tlListener.Start();
            Port = ((IPEndPoint)m_tlListener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "SqlServerStandIn" }.Start();
        }

        /// <summary>
        /// Runs T-SQL (e.g. the schema script) on the database file through the same rewriting; throws on an error.
        /// </summary>
        public void ExecuteScript(string strSql)
        {
            lock (m_objLock)
            {
                foreach (string strStatement in TSql.Split(strSql))
                {
                    string strRewritten = TSql.Rewrite(strStatement);
                    if (strRewritten.Length == 0) continue;
                    using (SqliteCommand scCommand = new SqliteCommand(strRewritten, m_scDatabase))
                    {
                        scCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        public void Dispose()
        {
            m_tlListener?.Stop();
            lock (m_lstClients)
            {
                foreach (TcpClient tcClient in m_lstClients) tcClient.Dispose();
                m_lstClients.Clear();
            }
            lock (m_objLock)
            {
                m_scDatabase.Dispose();
            }
        }

        #region Connections

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient tcClient = m_tlListener.AcceptTcpClient();
                    lock (m_lstClients) m_lstClients.Add(tcClient);
                    new Thread(() => Serve(tcClient)) { IsBackground = true, Name = "SqlServerStandIn client" }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient tcClient)
        {
            int intPacketSize = 4096;
            try
            {
                NetworkStream nsStream = tcClient.GetStream();
                while (true)
                {
                    byte[] bytMessage = Tds.ReadMessage(nsStream, out byte bytType);
                    if (bytMessage == null) break;

                    byte[] bytReply;
                    switch (bytType)
                    {
                        case Tds.PreLogin: bytReply = Tds.PreLoginReply(); break;
                        case Tds.Login7: bytReply = Tds.LoginReply(bytMessage, out int intNewSize); intPacketSize = intNewSize; break;
                        case Tds.SqlBatch: bytReply = Execute(bytMessage, false); break;
                        case Tds.Rpc: bytReply = Execute(bytMessage, true); break;
                        // An attention message gets a lone DONE with the attention status; each
                        // connection reads and answers one message at a time, so no statement is
                        // still running to stop.
                        case Tds.Attention: bytReply = Done(Tds.DoneAttention); break;
                        // Any other packet type, such as a transaction manager request, gets an
                        // error here, where SQL Server would serve it.
                        default: bytReply = Error("Packet type " + bytType + " is not served by the stand-in.", false); break;
                    }
                    Tds.WriteMessage(nsStream, bytReply, intPacketSize);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            finally
            {
                lock (m_lstClients) m_lstClients.Remove(tcClient);
                tcClient.Dispose();
            }
        }

        private static byte[] Done(ushort intStatus)
        {
            BinaryWriter bwReply = new BinaryWriter(new MemoryStream());
            Tds.WriteDone(bwReply, 0xFD, intStatus, 0, 0);
            return ((MemoryStream)bwReply.BaseStream).ToArray();
        }

        private static byte[] Error(string strMessage, bool blnRpc)
        {
            BinaryWriter bwReply = new BinaryWriter(new MemoryStream());
            Tds.WriteError(bwReply, 50000, strMessage);
            Tds.WriteDone(bwReply, blnRpc ? (byte)0xFE : (byte)0xFD, Tds.DoneError, 0, 0);
            return ((MemoryStream)bwReply.BaseStream).ToArray();
        }

        #endregion

        #region Statements

        /// <summary>
        /// FUNCTION runs a SQL batch or an sp_executesql RPC and builds the reply: for each statement its rows
        /// and a DONE (with the row count), or an ERROR and a final DONE at the first statement that fails.
        /// </summary>
        private byte[] Execute(byte[] bytMessage, bool blnRpc)
        {
            BinaryWriter bwReply = new BinaryWriter(new MemoryStream());
            byte bytDoneToken = blnRpc ? (byte)0xFF : (byte)0xFD;
            try
            {
                Dictionary<string, object> dicParameters = new Dictionary<string, object>();
                string strBatch;
                if (blnRpc)
                {
                    strBatch = Tds.ReadExecuteSql(bytMessage, dicParameters);
                }
                else
                {
                    int intHeaders = BitConverter.ToInt32(bytMessage, 0);
                    strBatch = Encoding.Unicode.GetString(bytMessage, intHeaders, bytMessage.Length - intHeaders);
                }

                lock (m_objLock)
                {
                    foreach (string strStatement in TSql.Split(strBatch))
                    {
                        ExecuteStatement(bwReply, bytDoneToken, strStatement, dicParameters);
                    }
                }
            }
            catch (Exception exError)
            {
                // Errors carry 50000 plus the SQLite error code and SQLite's own message, unlike
                // SQL Server, which gives its own error numbers and texts, so a caller that tests
                // for a particular SQL Server error number will not see it.
                Tds.WriteError(bwReply, exError is SqliteException seError ? 50000 + seError.SqliteErrorCode : 50000, exError.Message);
                Tds.WriteDone(bwReply, blnRpc ? (byte)0xFE : (byte)0xFD, Tds.DoneError, 0, 0);
                return ((MemoryStream)bwReply.BaseStream).ToArray();
            }

            // The RPC always reports return status 0 and sends back no output parameter values,
            // unlike SQL Server.
            if (blnRpc)
            {
                bwReply.Write((byte)0x79);    //RETURNSTATUS 0
                bwReply.Write(0);
                Tds.WriteDone(bwReply, 0xFE, 0, 0, 0);
            }
            else
            {
                Tds.WriteDone(bwReply, 0xFD, 0, 0, 0);
            }
            return ((MemoryStream)bwReply.BaseStream).ToArray();
        }

        private void ExecuteStatement(BinaryWriter bwReply, byte bytDoneToken, string strStatement, Dictionary<string, object> dicParameters)
        {
            string strSql = TSql.Rewrite(strStatement);
            if (strSql.Length == 0) return;

            using (SqliteCommand scCommand = new SqliteCommand(strSql, m_scDatabase))
            {
                foreach (KeyValuePair<string, object> kvpParameter in dicParameters)
                {
                    scCommand.Parameters.AddWithValue(kvpParameter.Key, ToSqlite(kvpParameter.Value));
                }

                using (SqliteDataReader sdrReader = scCommand.ExecuteReader())
                {
                    if (sdrReader.FieldCount == 0)
                    {
                        //INSERT, UPDATE and DELETE report their row counts
                        string strVerb = strSql.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();
                        bool blnCount = strVerb == "INSERT" || strVerb == "UPDATE" || strVerb == "DELETE";
                        Tds.WriteDone(bwReply, bytDoneToken, (ushort)(Tds.DoneMore | (blnCount ? Tds.DoneCount : 0)), 0, blnCount ? sdrReader.RecordsAffected : 0);
                        return;
                    }

                    List<string> lstDeclared = new List<string>();
                    for (int intColumn = 0; intColumn < sdrReader.FieldCount; intColumn++) lstDeclared.Add(sdrReader.GetDataTypeName(intColumn));

                    List<object[]> lstRows = new List<object[]>();
                    while (sdrReader.Read())
                    {
                        object[] objRow = new object[sdrReader.FieldCount];
                        sdrReader.GetValues(objRow);
                        lstRows.Add(objRow);
                    }

                    List<TdsColumn> lstColumns = new List<TdsColumn>();
                    for (int intColumn = 0; intColumn < sdrReader.FieldCount; intColumn++)
                    {
                        lstColumns.Add(MakeColumn(sdrReader.GetName(intColumn), lstDeclared[intColumn], lstRows, intColumn));
                    }

                    Tds.WriteRows(bwReply, lstColumns, lstRows);
                    Tds.WriteDone(bwReply, bytDoneToken, Tds.DoneMore | Tds.DoneCount, 0xC1, lstRows.Count);
                }
            }
        }

        /// <summary>
        /// FUNCTION gives a parameter value the form the stand-in stores.
        /// </summary>
        private static object ToSqlite(object objValue)
        {
            switch (objValue)
            {
                case Guid gValue: return gValue.ToString("D");
                case DateTime dtValue: return dtValue.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case bool blnValue: return blnValue ? 1L : 0L;
                default: return objValue;
            }
        }

        /// <summary>
        /// FUNCTION types a result column from its declared SQL Server type (or, for an expression, from its values)
        /// and converts that column's values to the type's .NET type.
        /// </summary>
        private static TdsColumn MakeColumn(string strName, string strDeclared, List<object[]> lstRows, int intColumn)
        {
            TdsColumn tcColumn = new TdsColumn { Name = strName };
            switch (strDeclared.ToUpperInvariant())
            {
                case "INT": tcColumn.Type = TdsType.Int; break;
                case "BIGINT": tcColumn.Type = TdsType.BigInt; break;
                case "SMALLINT": tcColumn.Type = TdsType.SmallInt; break;
                case "TINYINT": tcColumn.Type = TdsType.TinyInt; break;
                case "BIT": tcColumn.Type = TdsType.Bit; break;
                case "FLOAT": case "REAL": tcColumn.Type = TdsType.Float; break;
                // money goes out as decimal, with the largest scale found among the column's
                // values, not as SQL Server's money type.
                case "DECIMAL": case "NUMERIC": case "MONEY": tcColumn.Type = TdsType.Decimal; break;
                // date, datetime2 and smalldatetime all go out as the one DateTime type, unlike
                // SQL Server, which sends each as its own type.
                case "DATETIME": case "DATETIME2": case "DATE": case "SMALLDATETIME": tcColumn.Type = TdsType.DateTime; break;
                case "UNIQUEIDENTIFIER": tcColumn.Type = TdsType.Guid; break;
                case "VARBINARY": case "BINARY": case "IMAGE": case "BLOB": tcColumn.Type = TdsType.VarBinary; break;
                // SQL Server types an expression from the expression itself; here a column
                // reported as INTEGER is int, widened to bigint when any value lies outside the
                // int range, e.g. 3000000000.
                case "INTEGER":
                    //an expression such as COUNT(*): int when every value fits
                    tcColumn.Type = TdsType.Int;
                    foreach (object[] objRow in lstRows)
                    {
                        if (objRow[intColumn] is long lngValue && (lngValue > int.MaxValue || lngValue < int.MinValue)) tcColumn.Type = TdsType.BigInt;
                    }
                    break;
                // Every other declared type, varchar and char included, goes out as nvarchar,
                // where SQL Server sends varchar and char as their own non-Unicode types.
                default: tcColumn.Type = TdsType.NVarChar; break;
            }

            foreach (object[] objRow in lstRows)
            {
                if (objRow[intColumn] == DBNull.Value) continue;
                objRow[intColumn] = Convert(objRow[intColumn], tcColumn.Type);
                if (objRow[intColumn] is decimal decValue) tcColumn.Scale = Math.Max(tcColumn.Scale, decValue.Scale);
            }
            return tcColumn;
        }

        private static object Convert(object objValue, TdsType ttType)
        {
            CultureInfo ciInvariant = CultureInfo.InvariantCulture;
            switch (ttType)
            {
                case TdsType.Int: return System.Convert.ToInt32(objValue, ciInvariant);
                case TdsType.BigInt: return System.Convert.ToInt64(objValue, ciInvariant);
                case TdsType.SmallInt: return System.Convert.ToInt16(objValue, ciInvariant);
                case TdsType.TinyInt: return System.Convert.ToByte(objValue, ciInvariant);
                case TdsType.Bit: return System.Convert.ToDouble(objValue, ciInvariant) != 0;
                case TdsType.Float: return System.Convert.ToDouble(objValue, ciInvariant);
                case TdsType.Decimal: return System.Convert.ToDecimal(objValue, ciInvariant);
                case TdsType.DateTime: return System.Convert.ToDateTime(objValue, ciInvariant);
                case TdsType.Guid: return objValue is byte[] bytGuid ? new Guid(bytGuid) : Guid.Parse((string)objValue);
                case TdsType.VarBinary: return objValue as byte[] ?? Encoding.UTF8.GetBytes(System.Convert.ToString(objValue, ciInvariant));
                default: return objValue is byte[] bytText ? Encoding.UTF8.GetString(bytText) : System.Convert.ToString(objValue, ciInvariant);
            }
        }

        #endregion
    }
}
