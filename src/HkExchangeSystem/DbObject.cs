/*
 * Runs SQL against a Sybase ASE database through static helpers that share one connection, _Conn,
 * built from the SystemDatabaseConfiguration connection string when the class is first used. The
 * non-query, scalar and procedure helpers open _Conn, run one command and close it in a finally
 * block, while the DataTableEx and DataSetEx helpers hand _Conn to an AseDataAdapter, whose Fill
 * opens and closes it. The reader helpers instead open a fresh connection that closes when the
 * caller closes the reader. DataTableEx adds distinct-value extraction over a table that is
 * already filled.
 */
using System;
using System.Data;
using Sybase.Data.AseClient;

namespace HkExchangeSystem
{
    public static class DbObject
    {
        private static string _ConnectionString = ""; //数据连接串
        private static AseConnection _Conn;

        /// <summary>
        /// Runs before the first member access, so merely touching DbObject reads the database
        /// settings, and may store defaults through their SetConfig when no settings file exists.
        /// </summary>
        static DbObject()
        {
            _ConnectionString = new SystemDatabaseConfiguration().DbConnectionString;
            _Conn = new AseConnection(_ConnectionString);
        }

        public static string ConnectionString
        {
            set 
            { 
                // Each assignment replaces _Conn with a new connection object without closing the
                // old one; ExecReader picks up the new string on its next call.
                _ConnectionString = value;
                _Conn = new AseConnection(_ConnectionString);
            }

            get { return _ConnectionString; }
        }

        public static AseConnection AseConnection
        {
            get { return _Conn; }
        }

        public static int ExecSql(string sql)
        {
            AseCommand cmd = new AseCommand(sql, _Conn);
            // Open sits before the try, so if it throws, the finally block is skipped and the
            // exception reaches the caller unchanged.
            _Conn.Open();
            int ret;
            try
            {
                ret = cmd.ExecuteNonQuery();
            }
            finally
            {
                _Conn.Close();
            }

            return ret;
        }

        public static void ExecProc(string sql)
        {
            AseCommand cmd = new AseCommand(sql, _Conn);
            _Conn.Open();
            try
            {
                // The reader returned here is not kept, so no result rows reach the caller;
                // finally closes _Conn even when execution throws.
                cmd.ExecuteReader();
            }
            finally
            {
                _Conn.Close();
            }
        }

        public static Object ExecScalar(string sql)
        {
            AseCommand cmd = new AseCommand(sql, _Conn);
            _Conn.Open();
            Object ret;
            try
            {
                // ExecuteScalar yields the first column of the first row, or null when the query
                // returns no rows, which Line.IsContainNode relies on.
                ret = cmd.ExecuteScalar();
            }
            finally
            {
                _Conn.Close();
            }

            return ret;
        }

        public static Object ExecScalar(string sql, params AseParameter[] parameters)
        {
            AseCommand cmd = new AseCommand(sql, _Conn);
            foreach (AseParameter p in parameters)
                cmd.Parameters.Add(p);
            _Conn.Open();
            Object ret;
            try
            {
                ret = cmd.ExecuteScalar();
            }
            finally
            {
                _Conn.Close();
            }

            return ret;
        }

        public static AseDataReader ExecReader(string sql)
        {
            // A new connection per call rather than _Conn, so the reader can stay open while other
            // helpers open and close _Conn, as Node.GetLineList does while building Line objects.
            AseConnection myConnection = new AseConnection(_ConnectionString);
            AseCommand myCommand = new AseCommand(sql, myConnection);
            myConnection.Open();
            // CloseConnection ties the connection to the reader: the caller must Close the reader,
            // and that also closes myConnection.
            return myCommand.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public static AseDataReader ExecReader(string sql, params AseParameter[] parameters)
        {
            AseConnection myConnection = new AseConnection(_ConnectionString);
            AseCommand myCommand = new AseCommand(sql, myConnection);
            foreach (AseParameter p in parameters)
                myCommand.Parameters.Add(p);
            myConnection.Open();
            return myCommand.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public static DataTableEx GetDataSource(string sql)
        {
            // Fill opens _Conn itself when it is closed and closes it again afterwards, so no
            // explicit Open is needed here.
            AseDataAdapter da = new AseDataAdapter(sql, _Conn);
            DataTableEx dtEx = new DataTableEx();

            da.Fill(dtEx);
            return dtEx;
        }

        public static DataTableEx GetDataSourceSchema(string sql)
        {
            AseDataAdapter da = new AseDataAdapter(sql, _Conn);
            DataTableEx dtEx = new DataTableEx();

            da.FillSchema(dtEx, SchemaType.Source);
            return dtEx;
        }

        public static DataSetEx GetDataSetEx(string sql)
        {
            AseDataAdapter da = new AseDataAdapter(sql, _Conn);
            DataSetEx dsEx = new DataSetEx();

            da.Fill(dsEx);
            return dsEx;
        }

        public static DataSetEx GetDataSetEx(string sql, params AseParameter[] parameters)
        {
            AseDataAdapter da = new AseDataAdapter(sql, _Conn);
            foreach (AseParameter p in parameters)
                da.SelectCommand.Parameters.Add(p);
            DataSetEx dsEx = new DataSetEx();

            da.Fill(dsEx);
            return dsEx;
        }

        public static DateTime GetDateTime()
        { 
            // The time comes from GetDate() on the database server, so every client sees the
            // server clock rather than its own.
            return Convert.ToDateTime(ExecScalar("Select GetDate()"));
        }

        public static void CloseConnection()
        { 
            _Conn.Close();
        }

        //生成查询参数
        public static AseParameter MakeParam(string name, string value)
        {
            // A null value becomes the empty string, so every parameter carries a value and a null
            // key is searched as an empty string.
            return new AseParameter(name, value == null ? "" : value);
        }

        //执行数据库操作语句返回执行结果
        public static int ExecSqlCmd(string sqlstr)
        {
            // Returns the affected row count from ExecuteNonQuery; for example, an update touching
            // three rows gives 3.
            AseCommand cmd = new AseCommand(sqlstr, _Conn);
            int num;
            try
            {
                // Unlike ExecSql, Open is inside the try, so a failed open is also wrapped below
                // and Close still runs.
                _Conn.Open();
                num = cmd.ExecuteNonQuery();
            }
            catch (AseException dbex)
            {
                // Only AseException is wrapped: the server message follows a fixed prefix and
                // Source names this method; other exception types pass through unchanged.
                Exception ex = new Exception("数据库服务器错误" + dbex.Message);
                ex.Source = "DbObject.ExecSqlCmd";
                throw ex;
            }
            finally
            {
                _Conn.Close();
            }
            return num;
        }
    }

    public class DataTableEx : DataTable  
    {
        public DataTableEx()
            : base()
        {
        }

        public DataTableEx(string tableName)
            : base(tableName)
        {
        }

        /// <summary>
        /// DBNull matches only DBNull, and other values use Equals, so a boxed int 5 equals another
        /// boxed int 5 but not a boxed long 5.
        /// </summary>
        private bool ColumnEqual(object objectA, object objectB)
        {
            if (objectA == DBNull.Value && objectB == DBNull.Value) //  both are DBNull.Value   
                return true;
            if (objectA == DBNull.Value || objectB == DBNull.Value) //  only one is DBNull.Value   
                return false;
            return objectA.Equals(objectB);  // value type standard comparison   
        }

        /// <summary>
        /// &amp;= does not short-circuit, so every column is compared even after a mismatch; values
        /// are looked up by column name in both rows.
        /// </summary>
        private bool RowEqual(DataRow rowA, DataRow rowB, DataColumnCollection columns)
        {
            bool equal = true;
            for (int i = 0; i < columns.Count; i++)
            {
                equal &= ColumnEqual(rowA[columns[i].ColumnName], rowB[columns[i].ColumnName]);
            }
            return equal;
        }

        public DataTableEx SelectDistinct(string tableName, string fieldName)
        {
            DataTableEx dtEx = new DataTableEx(tableName);
            dtEx.Columns.Add(fieldName, this.Columns[fieldName].DataType);
            object lastValue = null;
            // An empty filter returns all rows sorted by fieldName, so equal values sit together
            // and comparing with the last kept value is enough: A, B, A sorts to A, A, B and
            // yields A, B.
            foreach (DataRow dr in this.Select("", fieldName))
            {
                // null only marks that nothing has been kept yet; a DBNull first value is not
                // null, so it is kept once and later DBNulls are skipped.
                if (lastValue == null || !(ColumnEqual(lastValue, dr[fieldName])))
                {
                    lastValue = dr[fieldName];
                    dtEx.Rows.Add(new object[] { lastValue });
                }
            }
            return dtEx;
        }

        public DataTableEx SelectDistinct(string tableName, string[] fieldNames)
        {
            DataTableEx dtEx = new DataTableEx(tableName);
            object[] lastValues = new object[fieldNames.Length];
            string sFieldNames = "";
            for (int i = 0; i < fieldNames.Length; i++)
            {
                dtEx.Columns.Add(fieldNames[i], this.Columns[fieldNames[i]].DataType);
                sFieldNames += fieldNames[i] + ",";
            }
            // Drops the trailing comma, so {"a","b"} becomes the sort expression "a,b"; an empty
            // array leaves an empty string and Remove(-1, 1) throws.
            sFieldNames = sFieldNames.Remove(sFieldNames.Length - 1, 1);
            DataRow lastRow = null;
            foreach (DataRow dr in this.Select("", sFieldNames))
            {
                // lastRow is a source row, while dtEx.Columns supplies the names, which are
                // exactly fieldNames, so only the selected fields decide equality.
                if (lastRow == null || !(RowEqual(lastRow, dr, dtEx.Columns)))
                {
                    lastRow = dr;
                    for (int i = 0; i < fieldNames.Length; i++)
                    {
                        lastValues[i] = dr[fieldNames[i]];
                    }
                    dtEx.Rows.Add(lastValues);
                }
            }
            return dtEx;
        }
    }
}
