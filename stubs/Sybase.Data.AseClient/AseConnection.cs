/*
 * 替身：SAP ASE 的 ADO.NET 驱动（Sybase.Data.AseClient）与 ASE 数据库服务器。
 * 只有本项目调用到的成员；实际工作交给 SQLite（Mono.Data.Sqlite）。
 * 连接串中的 Database='X' 即程序目录下的 SQLite 文件 X.db，主机、端口、用户与密码不使用（替身服务器就是本机）。
 */
using System;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Sybase.Data.AseClient
{
    public class AseConnection
    {
        internal readonly SqliteConnection Inner;

        static AseConnection()
        {
            SqliteFunction.RegisterFunction(typeof(AseDialect.GetDate));
            SqliteFunction.RegisterFunction(typeof(AseDialect.DateDiff));
        }

        public AseConnection(string connectionString)
        {
            Match m = Regex.Match(connectionString ?? "", @"Database\s*=\s*'?([^';]*)'?", RegexOptions.IgnoreCase);
            string file = AppDomain.CurrentDomain.BaseDirectory + m.Groups[1].Value + ".db";
            Inner = new SqliteConnection("Data Source=" + file);
        }

        public void Open()
        {
            try
            {
                Inner.Open();
            }
            catch (SqliteException ex)
            {
                // Only the SQLite message text is kept here, whereas the library's AseException
                // also carries an Errors collection with server message numbers.
                throw new AseException(ex.Message);
            }
        }

        public void Close()
        {
            Inner.Close();
        }
    }

    public class AseException : Exception
    {
        public AseException(string message) : base(message) { }
    }
}
