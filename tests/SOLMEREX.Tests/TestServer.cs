/*
 * Starts Server on a fresh temporary database file, loads Database/Schema.sql from the test output
 * folder, and points AppSettings at it. The app under test and the test's own Query and Execute
 * therefore reach one database. AppSettings is static, so the latest TestServer built wins.
 * Dispose stops the server before deleting its file.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using SOLMEREX.Helpers;
using SqlServer;

namespace SOLMEREX.Tests
{
    // The SQL Server stand-in started in-process on a free loopback port with the app's schema,
    // and the app's settings pointing at it.
    internal sealed class TestServer : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps runs and instances from sharing a database file.
        /// </summary>
        private readonly string m_strDatabaseFile = Path.Combine(Path.GetTempPath(), "solmerex-server-" + Guid.NewGuid().ToString("N") + ".db");

        public SqlServerStandIn Server { get; private set; }

        public TestServer()
        {
            Server = new SqlServerStandIn(m_strDatabaseFile);
            Server.Start();
            Server.ExecuteScript(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "Schema.sql")));
            AppSettings.SQLDBServerName = Server.Server;
            AppSettings.SQLDBName = "QA";
            AppSettings.SQLDBLogin = "qa";
            AppSettings.SQLDBPassword = "secret";
            AppSettings.SQLConnectionString = ConnectionString;
        }

        public string ConnectionString
        {
            get { return "Data Source=" + Server.Server + ";Initial Catalog=QA; User ID=qa; Password=secret"; }
        }

        public void Execute(string strSql)
        {
            Server.ExecuteScript(strSql);
        }

        public DataTable Query(string strSql)
        {
            DataTable dtResult = new DataTable();
            // Query goes through SqlClient with the app's connection string, while Execute hands
            // the script straight to Server.
            using (SqlDataAdapter sdaAdapter = new SqlDataAdapter(strSql, ConnectionString))
                sdaAdapter.Fill(dtResult);
            return dtResult;
        }

        public void Dispose()
        {
            Server.Dispose();
            File.Delete(m_strDatabaseFile);
        }
    }
}
