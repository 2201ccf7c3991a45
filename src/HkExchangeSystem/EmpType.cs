/*
 * Extends DbType with the branch, grade and state of a staff type. The overridden loader fills
 * them, together with the inherited type name, from one t_emptype row keyed by the inherited type
 * number.
 */
using System;
using System.Data;

using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class EmpType : DbType
    {
        private Branch ofbranch;
        private EmpGrade ofgrade;
        private UseState typestate;

        public Branch OfBranch { get { return ofbranch; } }
        public EmpGrade OfGrade { get { return ofgrade; } }

        /// <summary>
        /// c_ofbranch and c_ofgrade may be NULL, and the matching reference then stays null, so
        /// callers must null-check OfBranch and OfGrade. When they are set, each one runs its own
        /// lookup.
        /// </summary>
        protected override void DbGetType()
        {
            string strSql = "select c_typename,c_ofbranch,c_ofgrade,c_state from t_emptype where c_typeno = '" + SqlText.Escape(typeno) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                typename = dse[0, "c_typename"].ToString();
                if (!(dse[0, "c_ofbranch"] is DBNull)) ofbranch = new Branch(dse[0, "c_ofbranch"].ToString());
                if (!(dse[0, "c_ofgrade"] is DBNull)) ofgrade = new EmpGrade(dse[0, "c_ofgrade"].ToString());
                typestate = (UseState)Enum.Parse(typeof(UseState), dse[0, "c_state"].ToString());
            }
        }

        /// <summary>
        /// 员工类型
        /// </summary>
        /// <param name="typeno"></param>
        public EmpType(string typeno) : base(typeno) { }
    }
}
