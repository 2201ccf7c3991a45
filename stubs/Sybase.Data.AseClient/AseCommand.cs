/*
 * 替身：Sybase.Data.AseClient 的 AseCommand、AseParameter（及其集合、AseDbType）与 AseDataReader。
 * 语句经 AseDialect 改写后交给 SQLite（Mono.Data.Sqlite）执行；SQLite 的错误以 AseException 交给调用者。
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

namespace Sybase.Data.AseClient
{
    public class AseCommand
    {
        private readonly string commandText;
        private readonly AseConnection connection;
        private readonly AseParameterCollection parameters = new AseParameterCollection();

        public AseCommand(string commandText, AseConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
        }

        public AseParameterCollection Parameters { get { return parameters; } }

        internal SqliteCommand Build()
        {
            SqliteCommand cmd = new SqliteCommand(AseDialect.Translate(commandText), connection.Inner);
            foreach (AseParameter p in parameters.Items)
            {
                SqliteParameter sp = new SqliteParameter(p.ParameterName, p.Value);
                if (p.AseDbType == AseDbType.Image) sp.DbType = DbType.Binary;
                cmd.Parameters.Add(sp);
            }
            return cmd;
        }

        public int ExecuteNonQuery()
        {
            try { return Build().ExecuteNonQuery(); }
            catch (SqliteException ex) { throw new AseException(ex.Message); }
        }

        public object ExecuteScalar()
        {
            try { return Build().ExecuteScalar(); }
            catch (SqliteException ex) { throw new AseException(ex.Message); }
        }

        public AseDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public AseDataReader ExecuteReader(CommandBehavior behavior)
        {
            try { return new AseDataReader(Build().ExecuteReader(behavior)); }
            catch (SqliteException ex) { throw new AseException(ex.Message); }
        }
    }

    public enum AseDbType
    {
        Image = 1
    }

    public class AseParameter
    {
        private readonly string parameterName;
        internal AseDbType? AseDbType;

        public AseParameter(string parameterName, object value)
        {
            this.parameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get { return parameterName; } }
        public object Value { get; set; }
    }

    public class AseParameterCollection
    {
        internal readonly List<AseParameter> Items = new List<AseParameter>();

        public AseParameter this[string parameterName]
        {
            get { return Items.Find(p => p.ParameterName == parameterName); }
        }

        public AseParameter Add(AseParameter parameter)
        {
            Items.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// This stub ignores the size argument, while the Sybase client stores it as the
        /// parameter's size.
        /// </summary>
        public AseParameter Add(string parameterName, AseDbType dbType, int size)
        {
            AseParameter p = new AseParameter(parameterName, null);
            p.AseDbType = dbType;
            return Add(p);
        }
    }

    public class AseDataReader
    {
        private readonly SqliteDataReader inner;

        internal AseDataReader(SqliteDataReader inner) { this.inner = inner; }

        public object this[string name] { get { return inner[name]; } }

        public bool Read()
        {
            try { return inner.Read(); }
            catch (SqliteException ex) { throw new AseException(ex.Message); }
        }

        public void Close() { inner.Close(); }
    }
}
