using System;

namespace HkExchangeSystem
{
    #region PosVersion 类 终端机程序版本
    //终端机程序版本
    public class PosVersion
    {
        private string verno;
        private string vername;
        private Bank ofbank;
        private UseState verstate;

        //属性：程序版本号
        public string VersionNO
        {
            get { return verno; }
        }

        //属性：程序版本名称
        public string VersionName
        {
            get { return vername; }
        }

        //属性：所属机构
        public Bank OfBank
        {
            get { return ofbank; }
        }

        //构造函数，属性初始化
        public PosVersion(string verno)
        {
            this.verno = verno;

            // Loads the t_posversion row during construction; the bank key in it also produces a
            // Bank object.
            DbGetPosVersion();
        }

        //查询数据库取程序版本信息
        private void DbGetPosVersion()
        {
            string sqlstr = "select c_verno,c_vername,c_ofbank,c_state from t_posversion " +
                            "where c_verno = @verno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@verno", verno));

            // With no matching row, VersionName and OfBank stay null.
            if (ds.RowCount > 0)
            {
                this.vername = ds[0, "c_vername"].ToString();
                this.ofbank = new Bank(ds[0, "c_ofbank"].ToString());
                this.verstate = (UseState)Enum.Parse(typeof(UseState), ds[0, "c_state"].ToString());
            }
        }
    }
    #endregion
}
