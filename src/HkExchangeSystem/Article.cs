using System;
using System.Collections.Generic;
using Sybase.Data.AseClient;

namespace HkExchangeSystem
{
    #region Article 类 物品
    //物品
    public class Article
    {
        /// <summary>
        /// SysArtNo is the t_article key the constructor searches by, while ArtNo is read from the
        /// c_artno column.
        /// </summary>
        private string sysartno;
        private string artno;
        private ArtType arttype;
        private Node ofnode;
        private ArtPlace artplace;

        //属性：系统物品编号
        public string SysArtNo
        {
            get { return sysartno; }
        }

        //属性：物品编号
        public string ArtNo
        {
            get { return artno; }
        }

        //属性：物品类型
        public ArtType ArtType
        {
            get { return arttype; }
        }

        //属性：所属机构
        public Node OfNode
        {
            get { return ofnode; }
        }
        //属性：钞品地点
        public ArtPlace ArtPlace
        {
            get { return artplace; }
        }

        //构造函数，属性初始化
        public Article(string sysartno)
        {
            this.sysartno = sysartno;

            DbGetArticleInfo();
        }

        //查询数据库取物品信息
        private void DbGetArticleInfo()
        {
            string sqlstr = "select c_artno,c_arttypeno,c_ofnode,c_placeno from t_article " +
                            "where c_sysartno = @sysartno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@sysartno", sysartno));

            if (ds.RowCount > 0)
            {
                this.artno = ds[0, "c_artno"].ToString();
                // Every Article also builds an ArtType, and through it a Branch, and a Node, so
                // one article runs several queries.
                this.arttype = new ArtType(ds[0, "c_arttypeno"].ToString());
                this.ofnode = new Node(ds[0, "c_ofnode"].ToString());
                // c_placeno must hold an ArtPlace value or name; for example, '2' gives At在途.
                this.artplace = (ArtPlace)Enum.Parse(typeof(ArtPlace), ds[0, "c_placeno"].ToString());
            }
        }

        //函数: 取指定物品类型、指定机构的可用物品编号
        public static string GetSysArtNo(string sysNodeNo, string sysArtTypeNo, string artNo)
        {
            // Matches all three of node, article type and article number. It returns the key of
            // the first row found, or null when nothing matches.
            string sqlstr = "select c_sysartno from t_article where c_ofnode = @ofnode " +
                            "and c_arttypeno = @arttypeno and c_artno = @artno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr,
                                                 DbObject.MakeParam("@ofnode", sysNodeNo),
                                                 DbObject.MakeParam("@arttypeno", sysArtTypeNo),
                                                 DbObject.MakeParam("@artno", artNo));

            if (ds.RowCount > 0)
                return ds[0, "c_sysartno"].ToString();
            else
                return null;
        }

        //函数: 取指定物品类型、指定机构的可用物品列表
        public static List<String> GetSysArtNo(string sysNodeNo, string sysArtTypeNo, Int32 artNum, ExchgMode exchgmode)
        {
            List<String> sysArtNoList = new List<String>();
            // artNum is written into the SQL with format D; for example, 5 gives 'select top 5'.
            // Only the node and type are passed as parameters.
            string sqlstr = string.Format("select top {0:D} c_sysartno from t_article where c_ofnode = @ofnode " +
                                          "and c_arttypeno = @arttypeno order by c_sysartno", artNum);
            // Deliver appends DESC, so it takes the highest keys, and every other mode takes the
            // lowest. With keys A1 to A9 and artNum 3, Deliver returns A9, A8, A7 and other modes
            // return A1, A2, A3.
            if (exchgmode == ExchgMode.Deliver) sqlstr += " DESC";

            AseDataReader dr = DbObject.ExecReader(sqlstr,
                                                   DbObject.MakeParam("@ofnode", sysNodeNo),
                                                   DbObject.MakeParam("@arttypeno", sysArtTypeNo));
            while (dr.Read())
                sysArtNoList.Add(dr["c_sysartno"].ToString());
            // The close is needed here because ExecReader hands the reader back open.
            dr.Close();

            // The list can hold fewer than artNum keys, or none, when fewer articles match the
            // node and type.
            return sysArtNoList;
        }
    }
    #endregion
}
