/*
 * 替身：Sybase.Data.AseClient 的 AseDataAdapter。交给 SQLite 的数据适配器填充，
 * 列按声明类型给出与 ASE 相同的类型（bit → bool、int → int、datetime → DateTime、image → byte[]）。
 */
using System.Data;
using Mono.Data.Sqlite;

namespace Sybase.Data.AseClient
{
    public class AseDataAdapter
    {
        private readonly AseCommand selectCommand;

        public AseDataAdapter(string selectCommandText, AseConnection connection)
            : this(new AseCommand(selectCommandText, connection)) { }

        private AseDataAdapter(AseCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// This is read-only here, whereas the library's SelectCommand property can also be set.
        /// </summary>
        public AseCommand SelectCommand { get { return selectCommand; } }

        public int Fill(DataSet dataSet)
        {
            try { return new SqliteDataAdapter(selectCommand.Build()).Fill(dataSet); }
            catch (SqliteException ex) { throw new AseException(ex.Message); }
        }

        public int Fill(DataTable dataTable)
        {
            try { return new SqliteDataAdapter(selectCommand.Build()).Fill(dataTable); }
            catch (SqliteException ex) { throw new AseException(ex.Message); }
        }

        public DataTable FillSchema(DataTable dataTable, SchemaType schemaType)
        {
            try { return new SqliteDataAdapter(selectCommand.Build()).FillSchema(dataTable, schemaType); }
            catch (SqliteException ex) { throw new AseException(ex.Message); }
        }
    }
}
