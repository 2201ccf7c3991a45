/*
 * Prepares the test process so that the library runs as it would in a real program, builds the
 * SQLite test database once per run, and points DbObject at that database. Test class constructors
 * call Reset before every test, and Reset calls Start, which runs the empty Main only while there
 * is no entry assembly. Later calls therefore only set the current directory and the connection
 * string again. Because the database file is built only on the first Reset, any change a test
 * writes stays visible to later tests in the same run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using HkExchangeSystem;
using Mono.Data.Sqlite;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 测试程序：测试程序集就是加载本库的程序（Main 为空）。xunit 的测试域没有入口程序集，程序目录也不以分隔符结尾；
    /// Start 在域中执行一次 Main，并补上分隔符，使库如在真实程序中一样看到入口程序集、其 .config 与程序目录，
    /// 并以程序目录为当前目录。
    /// 测试库：程序目录下的 hktest.db，由随主代码发布的 schema.sql 与测试数据 data/testdata.sql 建立。
    /// </summary>
    public static class TestDb
    {
        public const string Name = "hktest";
        private static bool created;

        public static void Main() { }

        public static string Dir { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static void Start()
        {
            if (Assembly.GetEntryAssembly() == null)
            {
                AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy",
                    BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain, null);
                if (!setup.ApplicationBase.EndsWith("/")) setup.ApplicationBase += "/";
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(TestDb).Assembly.Location);
            }
            Directory.SetCurrentDirectory(Dir);
        }

        public static void Reset()
        {
            Start();
            if (!created)
            {
                string file = Path.Combine(Dir, Name + ".db");
                // An older file is deleted so that, in each run, the scripts build the database
                // from an empty file.
                if (File.Exists(file)) File.Delete(file);
                using (SqliteConnection conn = new SqliteConnection("Data Source=" + file))
                {
                    conn.Open();
                    // The schema script runs first because the data script inserts into the tables
                    // it creates.
                    foreach (string sql in new[] { "schema.sql", "data/testdata.sql" })
                        using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(Path.Combine(Dir, sql)), conn))
                            cmd.ExecuteNonQuery();
                }
                created = true;
            }
            // This is set on every call, after the file exists, so each test starts with
            // DbObject's connection string set to the test database.
            DbObject.ConnectionString = Connection;
        }

        /// <summary>
        /// 在日在月前的区域性（en-GB）下执行，之后恢复原区域性
        /// </summary>
        public static void UnderDayFirstCulture(Action action)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            // The finally block restores the culture even when an assertion inside throws, so
            // later tests on this thread keep the original culture.
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        public static string Connection
        {
            get { return "Data Source='localhost';Port='5001';UID='sa';PWD='';Database='" + Name + "';"; }
        }
    }
}
