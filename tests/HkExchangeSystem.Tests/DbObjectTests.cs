/*
 * Covers DbObject's static data access over the ASE connection. It tests statement execution with
 * affected-row counts, scalar and reader queries with parameters, and typed DataSetEx and
 * DataTableEx results. It also covers schema-only fills, server time, how errors surface and how
 * the shared connection recovers after them, and DataTableEx.SelectDistinct on one or several
 * columns.
 */
using System;
using System.Data;
using Xunit;
using HkExchangeSystem;
using Sybase.Data.AseClient;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 数据访问：DbObject 的各个方法与 DataTableEx.SelectDistinct
    /// </summary>
    public class DbObjectTests
    {
        public DbObjectTests() { TestDb.Reset(); }

        [Fact]
        public void ExecutesStatementsAndCountsRows()
        {
            // The self-assignment update changes no data but still counts the two menu rows whose
            // id starts with M, and ExecSql and ExecSqlCmd both return that count.
            Assert.Equal(2, DbObject.ExecSql("update t_menu set c_menuname = c_menuname where c_menuid like 'M%'"));
            Assert.Equal(2, DbObject.ExecSqlCmd("update t_menu set c_menuname = c_menuname where c_menuid like 'M%'"));
            // ExecProc is given a plain update whose effect ExecScalar sees; the name is then
            // written back to 任务管理.
            DbObject.ExecProc("update t_menu set c_menuname = '任务' where c_menuid = 'M01'");
            Assert.Equal("任务", DbObject.ExecScalar("select c_menuname from t_menu where c_menuid = 'M01'"));
            DbObject.ExecSql("update t_menu set c_menuname = '任务管理' where c_menuid = 'M01'");
        }

        [Fact]
        public void ExecSqlCmdWrapsServerError()
        {
            // ExecSqlCmd turns a server error into a plain Exception whose message starts with
            // 数据库服务器错误 and whose Source names the method, and the next call still works.
            Exception ex = Assert.Throws<Exception>(() => DbObject.ExecSqlCmd("update t_nothing set c_x = 1"));
            Assert.StartsWith("数据库服务器错误", ex.Message);
            Assert.Equal("DbObject.ExecSqlCmd", ex.Source);
            Assert.Equal(1, DbObject.ExecSqlCmd("update t_menu set c_menuname = c_menuname where c_menuid = 'M01'"));
        }

        [Fact]
        public void SharedConnectionClosesAfterServerError()
        {
            // ExecSql and ExecScalar let AseException through unwrapped, unlike ExecSqlCmd, and a
            // query after two failures still succeeds.
            Assert.Throws<AseException>(() => DbObject.ExecSql("update t_nothing set c_x = 1"));
            Assert.Throws<AseException>(() => DbObject.ExecScalar("select c_x from t_nothing"));
            Assert.Equal("02", DbObject.ExecScalar("select min(c_bankno) from t_bank"));
        }

        [Fact]
        public void ScalarAndReaderTakeParameters()
        {
            Assert.Equal("建设银行", DbObject.ExecScalar("select c_bankname from t_bank where c_bankno = @no", new AseParameter("@no", "04")));
            // A query with no row makes ExecScalar return null.
            Assert.Null(DbObject.ExecScalar("select c_bankname from t_bank where c_bankno = '99'"));
            AseDataReader dr = DbObject.ExecReader("select c_branchno from t_branch where c_ofbank = @bank order by c_branchno", DbObject.MakeParam("@bank", "02"));
            // Rows arrive in the order the SQL asks for, and the test closes the reader once Read
            // returns false.
            Assert.True(dr.Read());
            Assert.Equal("0202", dr["c_branchno"]);
            Assert.True(dr.Read());
            Assert.Equal("0203", dr["c_branchno"]);
            Assert.False(dr.Read());
            dr.Close();
            // MakeParam turns a null value into an empty string.
            Assert.Equal("", DbObject.MakeParam("@x", null).Value);
        }

        [Fact]
        public void DataSetsComeBackTyped()
        {
            DataSetEx ds = DbObject.GetDataSetEx("select c_sex, c_photo, c_state from t_employee where c_sysempno = @no", new AseParameter("@no", "E001"));
            // The DataSetEx indexer takes a row and either a column name or an index, and an empty
            // result gives RowCount 0.
            Assert.Equal(1, ds.RowCount);
            Assert.Equal(true, ds[0, "c_sex"]);
            Assert.Equal(0x89, ((byte[])ds[0, 1])[0]);
            Assert.Equal(1, ds[0, "c_state"]);
            Assert.Equal(new DateTime(2026, 11, 1, 8, 0, 0), DbObject.GetDataSetEx("select c_addtime from t_exchggroup where c_carno = 'CAR01'")[0, 0]);
            Assert.Equal(0, DbObject.GetDataSetEx("select c_bankno from t_bank where 1 = 0").RowCount);

            DataTableEx dt = DbObject.GetDataSource("select c_bankno, c_bankname from t_bank order by c_bankno");
            Assert.Equal(2, dt.Rows.Count);
            // GetDataSourceSchema fills only the column layout, so there are no rows but the
            // columns are in select order.
            DataTableEx schema = DbObject.GetDataSourceSchema("select c_bankno, c_bankname from t_bank");
            Assert.Equal(0, schema.Rows.Count);
            Assert.Equal("c_bankname", schema.Columns[1].ColumnName);
        }

        [Fact]
        public void ServerDateAndConnection()
        {
            // The result is compared with the local date because the server here is the local
            // machine.
            Assert.Equal(DateTime.Today, DbObject.GetDateTime().Date);
            Assert.Equal(TestDb.Connection, DbObject.ConnectionString);
            DbObject.CloseConnection();
            // After CloseConnection, the next query still succeeds.
            Assert.Equal("02", DbObject.ExecScalar("select min(c_bankno) from t_bank"));
        }

        [Fact]
        public void SelectDistinctOnOneAndSeveralFields()
        {
            DataTableEx dt = DbObject.GetDataSource("select c_ofbank, c_state from t_branch");
            // Distinct values keep first-seen order, so two banks remain.
            DataTableEx one = dt.SelectDistinct("banks", "c_ofbank");
            Assert.Equal(new object[] { "02", "04" }, new[] { one.Rows[0][0], one.Rows[1][0] });

            // Setting branch 0203's state to 0 makes pair (02, 0) differ from (02, 1), so three
            // pairs come back with (02, 0) first. The state is set back to 1 before asserting. The
            // earlier table dt, read before the change, still yields two pairs.
            DbObject.ExecSql("update t_branch set c_state = 0 where c_branchno = '0203'");
            DataTableEx two = DbObject.GetDataSource("select c_ofbank, c_state from t_branch").SelectDistinct("banks", new[] { "c_ofbank", "c_state" });
            DbObject.ExecSql("update t_branch set c_state = 1 where c_branchno = '0203'");
            Assert.Equal(3, two.Rows.Count);
            Assert.Equal(new object[] { "02", 0 }, two.Rows[0].ItemArray);
            Assert.Equal(2, dt.SelectDistinct("banks", new[] { "c_ofbank", "c_state" }).Rows.Count);
        }
    }
}
