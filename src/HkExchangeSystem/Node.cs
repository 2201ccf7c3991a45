/*
 * Loads nodes and lines from the database by their system numbers: each constructor runs its query
 * at once and fills read-only fields, building Branch and NodeType objects from the codes it
 * reads. Lines and nodes are linked through t_nodeofline, which GetLineList and GetNodeList read
 * with a DbObject reader while constructing one object per row, each running its own query. A
 * missing row leaves the fields at null or default instead of throwing, and c_state text becomes a
 * UseState through Enum.Parse.
 */
using System;
using System.Collections.Generic;
using Sybase.Data.AseClient;

namespace HkExchangeSystem
{
    #region NodeType
    public class NodeType : DbType
    {
        private UseState typestate;

        public NodeType(string typeno) : base(typeno)
        {
        }

        /// <summary>
        /// Overrides the DbType loader; typeno and typename are inherited fields, read and written
        /// here.
        /// </summary>
        protected override void DbGetType()
        {
            string sql = "select c_typename,c_state from t_nodetype where c_typeno = @typeno";
            DataSetEx dsEx = DbObject.GetDataSetEx(sql, new AseParameter("@typeno", typeno));
            if (dsEx.RowCount > 0)
            {
                typename = dsEx[0, "c_typename"].ToString();
                // Enum.Parse accepts a member name or number text such as "1"; a NULL column turns
                // into an empty string, which Enum.Parse rejects with an exception.
                typestate = (UseState)Enum.Parse(typeof(UseState), dsEx[0, "c_state"].ToString());
            }
        }
    }
    #endregion

    #region Node
    public class Node
    {
        private string sysnodeno;        //录入顺序号
        private string nodeno;          //网点编号
        private string nodename;        //网点名称
        private string nodefullname;    //地址
        private Branch ofbranch;        //所属机构
        private NodeType nodetype;        //网点类型
        private UseState nodestate;

        #region Properties
        public string SysNodeNo { get { return sysnodeno ; } }
        public string NodeNo { get { return nodeno ; } }
        public string NodeName { get { return nodename ; } }
        public Branch OfBranch { get { return ofbranch ; } }
        public NodeType Type { get { return nodetype ; } }
        /// <summary>
        /// Queries on every read instead of caching, returning a Pos for the first row with c_state
        /// 1 at this node, or null when there is none.
        /// </summary>
        public Pos AssignPos
        {
            get
            {
                string sql = "select c_posno from t_pos where c_ofnode = @sysnodeno and c_state = 1";
                DataSetEx dsEx = DbObject.GetDataSetEx(sql, new AseParameter("@sysnodeno", sysnodeno));
                if (dsEx.RowCount > 0)
                    return new Pos(dsEx[0, "c_posno"].ToString());
                else
                    return null;
            }
        }
        public string NodeFullName { get { return nodefullname; } }
        #endregion
        /// <summary>
        /// A Node exists even when sysnodeno matches nothing; its strings, OfBranch and Type are
        /// then null.
        /// </summary>
        public Node(string sysnodeno)
        {
            this.sysnodeno = sysnodeno;
            DbGetNodeInfo();
        }

        private void DbGetNodeInfo()
        {
            string sql = "select c_nodeno,c_nodename,c_nodeaddress,c_ofbranch,c_type,c_state from t_node where c_sysnodeno = @sysnodeno";
            DataSetEx dsEx = DbObject.GetDataSetEx(sql, new AseParameter("@sysnodeno", sysnodeno));
            if (dsEx.RowCount > 0)
            {
                nodeno = dsEx[0, "c_nodeno"].ToString();
                nodename = dsEx[0, "c_nodename"].ToString();
                nodefullname = dsEx[0, "c_nodeaddress"].ToString();
                // Referenced codes become full objects immediately, so building one Node also
                // builds a Branch and a NodeType.
                ofbranch = new Branch(dsEx[0, "c_ofbranch"].ToString());
                nodetype = new NodeType(dsEx[0, "c_type"].ToString());
                nodestate = (UseState)Enum.Parse(typeof(UseState), dsEx[0, "c_state"].ToString());
            }
        }

        /// <summary>
        /// 获得当前网点停靠线路对象列表
        /// </summary>
        /// <returns></returns>
        public List<Line> GetLineList()
        {
            string sql = "select c_syslineno from t_nodeofline where c_sysnodeno = @sysnodeno";
            List<Line> lt = new List<Line>();
            // The reader holds its own connection, so each Line constructor can query through the
            // shared connection while rows are still being read; Close then releases it.
            AseDataReader dr = DbObject.ExecReader(sql, new AseParameter("@sysnodeno", sysnodeno));
            while (dr.Read())
                lt.Add(new Line(dr["c_syslineno"].ToString()));
            dr.Close();
            return lt;
        }
    }
    #endregion

    #region Line
    public class Line 
    {
        private string syslineno;        //录入顺序号
        private string lineno;          //线路编号
        private string linename;        //线路名称
        private Branch ofbranch;        //所属机构
        private UseState linestate;

        #region Properties
        public string SysLineNo { get { return syslineno; } }
        public string LineNo { get { return lineno; } }
        public string LineName { get { return linename; } }
        public Branch OfBranch { get { return ofbranch; } }
        #endregion
        /// <summary>
        /// As with Node, a missing row leaves every field null and linestate at its default.
        /// </summary>
        public Line(string syslineno)
        {
            this.syslineno = syslineno;
            DbGetLineInfo();
        }

        private void DbGetLineInfo()
        {
            string sql = "select c_lineno,c_linename,c_ofbranch,c_state from t_line where c_syslineno = @syslineno";
            DataSetEx dsEx = DbObject.GetDataSetEx(sql, new AseParameter("@syslineno", syslineno));
            if (dsEx.RowCount > 0)
            {
                lineno = dsEx[0, "c_lineno"].ToString();
                linename = dsEx[0, "c_linename"].ToString();
                ofbranch = new Branch(dsEx[0, "c_ofbranch"].ToString());
                linestate = (UseState)Enum.Parse(typeof(UseState), dsEx[0, "c_state"].ToString());
            }
        }

        /// <summary>
        /// 获得当前线路网点对象列表
        /// </summary>
        /// <returns></returns>
        public List<Node> GetNodeList()
        {
            string sql = "select c_sysnodeno from t_nodeofline where c_syslineno = @syslineno";
            List<Node> lt = new List<Node>();
            // Reads t_nodeofline from the line side, constructing a Node, with its own queries,
            // for each row.
            AseDataReader dr = DbObject.ExecReader(sql, new AseParameter("@syslineno", syslineno));
            while (dr.Read())
                lt.Add(new Node(dr["c_sysnodeno"].ToString()));
            dr.Close();
            return lt;
        }
        public List<Node> GetNodeRightList()
        {
            // Keeps only nodes whose t_node.c_type is not '6'; because the subquery reads t_node,
            // a node listed on the line but absent from t_node is dropped as well.
            string sql = "select c_sysnodeno from t_nodeofline where c_syslineno = @syslineno and c_sysnodeno in(select c_sysnodeno from t_node where c_type <> '6')";
            List<Node> lt = new List<Node>();
            AseDataReader dr = DbObject.ExecReader(sql, new AseParameter("@syslineno", syslineno));
            while (dr.Read())
                lt.Add(new Node(dr["c_sysnodeno"].ToString()));
            dr.Close();
            return lt;
        }

        /// <summary>
        /// 判断是否线路上包含网点
        /// </summary>
        /// <returns></returns>
        public bool IsContainNode(string SysNodeNo)
        {
            string sql = "select c_sysnodeno from t_nodeofline where c_syslineno = @syslineno and c_sysnodeno = @sysnodeno";
            // ExecScalar returns null when no t_nodeofline row pairs this line with SysNodeNo, so
            // any non-null value means the pair exists.
            return DbObject.ExecScalar(sql, new AseParameter("@syslineno", syslineno), new AseParameter("@sysnodeno", SysNodeNo)) != null;
        }
        public bool IsContainNode(Node node)
        {
            // Compares by the node's SysNodeNo; passing a null node throws NullReferenceException
            // here.
            return IsContainNode(node.SysNodeNo);
        }
    }
    #endregion
}
