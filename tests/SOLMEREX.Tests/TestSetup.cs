using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLMEREX.Tests
{
    internal static class TestSetup
    {
        // The app keeps its settings and SQLite file under LocalApplicationData: each run gets its own.
        [ModuleInitializer]
        internal static void Init()
        {
            string strDataHome = Path.Combine(Path.GetTempPath(), "solmerex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDataHome);
            // On Unix, .NET resolves LocalApplicationData from XDG_DATA_HOME. This must be set
            // before the app first reads that path.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", strDataHome);
        }
    }
}
