using System;

namespace HkExchangeSystem
{
    #region ArtType 类 物品类型
    //物品类型
    public class ArtType : DbType
    {
        private Branch ofbranch;
        /// <summary>
        /// A NULL column in t_arttype is stored here as 0, so 0 means no value was recorded rather
        /// than a real limit.
        /// </summary>
        private int maxartnum;
        private int artnolength;

        //属性：所属机构
        public Branch OfBranch
        {
            get { return ofbranch; }
        }

        //属性：每袋数量
        public int MaxArtNum
        {
            get { return maxartnum; }
        }

        //属性：编号长度
        public int ArtNoLength
        {
            get { return artnolength; }
        }

        //构造函数，属性赋值
        public ArtType(string typeno)
            : base(typeno)
        {
        }

        //方法：查询数据库取物品类型信息
        protected override void DbGetType()
        {
            string sqlstr = "select c_arttypename,c_ofbranch,c_maxnum,c_artnolength from t_arttype " +
                            "where c_arttypeno = @typeno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@typeno", typeno));

            if (ds.RowCount > 0)
            {
                typename = ds[0, "c_arttypename"].ToString();
                // OfBranch is always built from c_ofbranch, which costs one more construction per
                // article type.
                this.ofbranch = new Branch(ds[0, "c_ofbranch"].ToString());
                Object value = ds[0, "c_maxnum"];
                // A NULL c_maxnum becomes 0, and any other value is parsed as text; for example,
                // 100 gives 100. Non-numeric text makes int.Parse throw FormatException.
                if (value is System.DBNull) this.maxartnum = 0; else this.maxartnum = int.Parse(value.ToString());
                value = ds[0, "c_artnolength"];
                if (value is System.DBNull) this.artnolength = 0; else this.artnolength = int.Parse(value.ToString());
            }
        }
    }
    #endregion
}
