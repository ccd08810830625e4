// The stand-in for Microsoft SQL Server (TDS) used by the tests and the README: not the real server.
// dotnet run --project stubs/SqlServer -- --port 14330 --db /tmp/solmerex.db --schema src/Database/Schema.sql
using System;
using System.IO;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int intPort = 14330;
            string strDatabaseFile = "solmerex-server.db";
            string strSchemaFile = null;

            for (int intIndex = 0; intIndex + 1 < args.Length; intIndex += 2)
            {
                switch (args[intIndex])
                {
                    case "--port": intPort = int.Parse(args[intIndex + 1]); break;
                    case "--db": strDatabaseFile = args[intIndex + 1]; break;
                    case "--schema": strSchemaFile = args[intIndex + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: SqlServer [--port 14330] [--db FILE] [--schema Schema.sql]");
                        return 2;
                }
            }

            using (SqlServerStandIn ssiServer = new SqlServerStandIn(strDatabaseFile))
            {
                //create the tables from the script when given
                if (strSchemaFile != null) ssiServer.ExecuteScript(File.ReadAllText(strSchemaFile));

                ssiServer.Start(intPort);
                Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + ssiServer.Port + " (database file " + Path.GetFullPath(strDatabaseFile) + "). Ctrl+C stops it.");

                ManualResetEvent mreStop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; mreStop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => mreStop.Set();
                mreStop.WaitOne();
            }
            return 0;
        }
    }
}
