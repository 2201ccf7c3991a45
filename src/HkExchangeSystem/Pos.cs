/*
 * Represents a POS terminal. Its number is given to the constructor, and its version, owning node
 * and state come from the matching t_pos row. PosNo always holds the number that was passed in,
 * whether or not a row exists.
 */
using System;

namespace HkExchangeSystem
{
    #region Pos 类 终端机
    //终端机
    public class Pos
    {
        private string posno;
        private PosVersion version;
        private Node ofnode;
        private UseState posstate;

        //属性：终端机编号
        public string PosNo
        {
            get { return posno; }
        }
        //属性：程序版本
        public PosVersion PosVersion
        {
            get { return version; }
        }
        //属性：所属网点
        public Node OfNode
        {
            get { return ofnode; }
        }

        //构造函数，属性初始化
        public Pos(string posno)
        {
            this.posno = posno;

            // Construction chains queries: t_pos, then PosVersion with its Bank, then Node.
            DbGetPosInfo();
        }

        //查询数据库取终端机信息
        private void DbGetPosInfo()
        {
            string sqlstr = "select c_verno,c_ofnode,c_state from t_pos " +
                            "where c_posno = @posno";
            // The terminal number goes in as the @posno parameter rather than being written into
            // the SQL text.
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@posno", posno));

            // An unknown terminal number leaves PosVersion and OfNode null.
            if (ds.RowCount > 0)
            {
                // A c_verno with no t_posversion row still yields a PosVersion object, but its
                // VersionName and OfBank are null.
                this.version = new PosVersion(ds[0, "c_verno"].ToString());
                this.ofnode = new Node(ds[0, "c_ofnode"].ToString());
                // A stored '1' gives StateUseful and '0' gives StateForbidden. Any other text that
                // is not a UseState name throws ArgumentException, and that exception leaves the
                // constructor.
                this.posstate = (UseState)Enum.Parse(typeof(UseState), ds[0, "c_state"].ToString());
            }
        }
    }
    #endregion
}
