/*
 * Holds a staff grade number and loads its name from t_empgrade with one scalar query during
 * construction.
 */
using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class EmpGrade
    {
        private string gradeno;
        private string gradename;

        public string GradeNo { get { return gradeno; } }
        public string GradeName { get { return gradename; } }

        /// <summary>
        /// Only c_gradename is read. The grade number is kept as it was passed in.
        /// </summary>
        private void DbGetEmpGrade()
        {
            string strSql = "select c_gradename from t_empgrade where c_gradeno = '" + SqlText.Escape(gradeno) + "'";
            gradename = DbObject.ExecScalar(strSql).ToString();
        }
        /// <summary>
        /// 工作人员级别
        /// </summary>
        /// <param name="gradeno"></param>
        public EmpGrade(string gradeno) 
        {
            this.gradeno = gradeno;
            DbGetEmpGrade();
        }
    }
}
