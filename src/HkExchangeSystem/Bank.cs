/*
 * Loads one bank's name and state from t_bank when it is constructed, and answers branch questions
 * by querying t_branch on c_ofbank. Each query puts the bank number into the SQL text through
 * SqlText.Escape, so any single quote in it is doubled before it reaches the literal.
 */
using System;
using System.Collections.Generic;

using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class Bank
    {
        private string bankno;
        private string bankname;
        private UseState bankstate;

        public string BankNo { get { return bankno; } }
        public string BankName { get { return bankname; } }

        /// <summary>
        /// When no row matches, the name and state keep their default values. Enum.Parse throws if
        /// c_state holds text that is neither a UseState name nor a number.
        /// </summary>
        private void DbGetBankInfo()
        {
            string strSql = "select c_bankname,c_state from t_bank where c_bankno = '" + SqlText.Escape(bankno) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                bankname = dse[0, "c_bankname"].ToString();
                bankstate = (UseState)Enum.Parse(typeof(UseState), dse[0, "c_state"].ToString());
            }
        }
        /// <summary>
        /// 银行信息
        /// </summary>
        /// <param name="bankno">银行编号</param>
        public Bank(string bankno) 
        {
            this.bankno = bankno;
            DbGetBankInfo();
        }

        /// <summary>
        /// Each Branch is built from its number alone, so every row returned here costs a further
        /// t_branch query, plus a Bank query, inside the Branch constructor.
        /// </summary>
        public List<Branch> GetBranchList() 
        {
            string strSql = "select c_branchno,c_branchname from t_branch where c_ofbank = '" + SqlText.Escape(bankno) + "'";
            
            List<Branch> lstBranch = new List<Branch>();
            AseDataReader adr = DbObject.ExecReader(strSql);
            while (adr.Read())
                lstBranch.Add(new Branch(adr["c_branchno"].ToString()));
            adr.Close();
            return lstBranch;
        }

        public bool IsContainBranch(string BrachNo) 
        {
            string strSql = "select c_branchno from t_branch where c_ofbank = '" + SqlText.Escape(bankno) + "' and c_branchno = '" + SqlText.Escape(BrachNo) + "'";
            // The branch counts as belonging to this bank only when the scalar lookup on both keys
            // comes back non-null.
            return DbObject.ExecScalar(strSql) != null;
        }

        public bool IsContainBranch(Branch branch) { return IsContainBranch(branch.BranchNo); }
    }
}
