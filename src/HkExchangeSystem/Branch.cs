/*
 * Loads one branch's name, state and owning bank from t_branch on construction, and maps a system
 * node number to its Node through t_node. Reading a branch also constructs its Bank, which runs
 * that class's own query.
 */
using System;

using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class Branch
    {
        private string branchno;
        private string branchname;
        private Bank ofbank;
        private UseState branchstate;

        public string BranchNo { get { return branchno; } }
        public string BranchName { get { return branchname; } }
        public Bank OfBank { get { return ofbank; } }

        public Branch(string branchno) 
        {
            this.branchno = branchno;
            DbGetBranchInfo();
        }

        /// <summary>
        /// If the branch number has no row, the name, bank and state stay at their defaults, so
        /// OfBank is null for an unknown branch.
        /// </summary>
        private void DbGetBranchInfo()
        {
            string strSql = "select c_branchname,c_ofbank,c_state from t_branch where c_branchno = '" + SqlText.Escape(branchno) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                branchname = dse[0, "c_branchname"].ToString();
                ofbank = new Bank(dse[0, "c_ofbank"].ToString());
                branchstate = (UseState)Enum.Parse(typeof(UseState), dse[0, "c_state"].ToString());
            }
        }

        /// <summary>
        /// Throws ApplicationException when t_node has no row for the number; otherwise wraps
        /// c_ofcorp in a new Node.
        /// </summary>
        public Node GetSysNodeInfo(string sysnodeno)
        {
            //获取该号段所属物理网点
            object obj = DbObject.ExecScalar("select c_ofcorp from t_node where c_sysnodeno='" + SqlText.Escape(sysnodeno) + "'");
            if (obj == null)
                throw new ApplicationException("无所属服务点！");
            return new Node(obj.ToString());
        }
    }
}
