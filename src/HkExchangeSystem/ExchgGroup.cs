/*
 * A delivery group keyed by car number, loaded from t_exchggroup at construction together with its
 * branch and five staff members; each of these is a full Employee lookup. The static search turns
 * an employee and a role into one column name and returns every group whose c_state is 1 and where
 * that employee fills that role. The nested EmpRole enum selects the column.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class ExchgGroup
    {
        private string carno;
        private DateTime addtime;
        private string groupno;
        private string groupname;
        private Branch ofbranch;
        private Employee driver;
        private Employee exchanger1;
        private Employee exchanger2;
        private Employee guard1;
        private Employee guard2;
        private StringBuilder memoinfo;
        private UseState groupstate;

        public string CarNo { get { return carno; } }
        public DateTime AddTime { get { return addtime; } }
        public string GroupNo { get { return groupno; } }
        public string GroupName { get { return groupname; } }
        public Branch OfBranch { get { return ofbranch; } }
        public Employee Driver { get { return driver; } }
        public Employee Exchanger1 { get { return exchanger1; } }
        public Employee Exchanger2 { get { return exchanger2; } }
        public Employee Guard1 { get { return guard1; } }
        public Employee Guard2 { get { return guard2; } }
        public StringBuilder MemoInfo { get { return memoinfo; } }

        private void DbGetExchgGroup()
        {
            // One query reads the row, then one Branch and five Employee objects are constructed,
            // each running more queries, so loading a single group takes many round trips.
            string strSql = "select c_addtime,c_groupno,c_groupname,c_ofbranch,c_driver,c_exchanger1,c_exchanger2,"+
                "c_guard1,c_guard2,c_memoinfo,c_state from t_exchggroup where c_carno = '" + SqlText.Escape(carno) + "'"; 
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                // DateTime.Parse reads the column's string form using the current culture's date
                // format.
                addtime = DateTime.Parse(dse[0, "c_addtime"].ToString());
                groupno = dse[0, "c_groupno"].ToString();
                groupname = dse[0, "c_groupname"].ToString();
                ofbranch = new Branch(dse[0, "c_ofbranch"].ToString());
                driver = new Employee(dse[0, "c_driver"].ToString());
                exchanger1 = new Employee(dse[0, "c_exchanger1"].ToString());
                exchanger2 = new Employee(dse[0, "c_exchanger2"].ToString());
                guard1 = new Employee(dse[0, "c_guard1"].ToString());
                guard2 = new Employee(dse[0, "c_guard2"].ToString());
                memoinfo = new StringBuilder(dse[0, "c_memoinfo"].ToString());
                groupstate = (UseState)Enum.Parse(typeof(UseState), dse[0, "c_state"].ToString());
            }
        }

        /// <summary>
        /// 配送小组
        /// </summary>
        /// <param name="carno"></param>
        public ExchgGroup(string carno) 
        {
            this.carno = carno;
            DbGetExchgGroup();
        }

        /// <summary>
        /// 查询工作人员EmpInfo领导的配送小组
        /// </summary>
        /// <param name="EmpInfo"></param>
        /// <returns></returns>
        public static List<ExchgGroup> GetExchgGroupList(Employee EmpInfo) { return GetExchgGroupList(EmpInfo, EmpRole.Exchanger1); }
        /// <summary>
        /// 查询工作人员EmpInfo担任角色Role的配送小组
        /// </summary>
        /// <param name="EmpInfo"></param>
        /// <param name="Role"></param>
        /// <returns></returns>
        public static List<ExchgGroup> GetExchgGroupList(Employee EmpInfo, EmpRole Role) 
        {
            // The role chooses only the column name. The employee's system number is escaped into
            // the literal, and c_state = 1 is added as a fixed filter.
            List<ExchgGroup> list = new List<ExchgGroup>();
            string strSql = "select c_carno from t_exchggroup where ";

            // Example: Guard2 yields "where c_guard2 = '<sysempno>' and c_state = 1"; a cast value
            // such as (EmpRole)9 reaches default and uses c_exchanger1, the same column as the
            // one-argument overload.
            switch (Role)
            {
                case EmpRole.Driver:
                    strSql += "c_driver";
                    break;
                case EmpRole.Exchanger1:
                    strSql += "c_exchanger1";
                    break;
                case EmpRole.Exchanger2:
                    strSql += "c_exchanger2";
                    break;
                case EmpRole.Guard1:
                    strSql += "c_guard1";
                    break;
                case EmpRole.Guard2:
                    strSql += "c_guard2";
                    break;
                default:
                    strSql += "c_exchanger1";
                    break;
            }
            strSql = strSql + " = '" + SqlText.Escape(EmpInfo.SysEmpNo) + "' and c_state = 1";

            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            // Each matching car number is turned into a full ExchgGroup, so the cost grows with
            // the number of groups found.
            for (int i = 0; i < dse.RowCount; i++)
            {
                list.Add(new ExchgGroup(dse[i, "c_carno"].ToString()));
            }
            return list; 
        }

        /// <summary>
        /// Values 1 to 5 exist but are never written to the database; only the switch reads them,
        /// to pick the column. Outside the class the enum is named ExchgGroup.EmpRole.
        /// </summary>
        public enum EmpRole
        {
            Driver = 1,
            Exchanger1 = 2,
            Exchanger2 = 3,
            Guard1 = 4,
            Guard2 = 5
        }

    }
}
