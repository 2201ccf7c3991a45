/*
 * The delivery group recorded for one task, read from t_taskexchggroup by task number. It holds
 * the same staff and branch fields as ExchgGroup, plus the task number and an operation time, and
 * has no state. Constructing one loads the branch and up to five Employee objects, each with its
 * own queries, and Task.TaskExchgGroup builds a new one on every access.
 */
using System;
using System.Text;

using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class TaskExchgGroup
    {
        private string taskno;
        private string carno;
        private DateTime opertime;
        private string groupno;
        private string groupname;
        private Branch ofbranch;
        private Employee driver;
        private Employee exchanger1;
        private Employee exchanger2;
        private Employee guard1;
        private Employee guard2;
        private StringBuilder memoinfo;

        public string TaskNo { get { return taskno; } }
        public string CarNo { get { return carno; } }
        public DateTime OperTime { get { return opertime; } }
        public string GroupNo { get { return groupno; } }
        public string GroupName { get { return groupname; } }
        public Branch OfBranch { get { return ofbranch; } }
        public Employee Driver { get { return driver; } }
        public Employee Exchanger1 { get { return exchanger1; } }
        public Employee Exchanger2 { get { return exchanger2; } }
        public Employee Guard1 { get { return guard1; } }
        public Employee Guard2 { get { return guard2; } }

        /// <summary>
        /// c_opertime goes through DateTime.Parse, so unlike Task's TryParse an unreadable value
        /// throws here. Only the two exchanger columns are checked for NULL; when NULL they stay
        /// null, so Exchanger1 and Exchanger2 need null checks, while the driver and guards are
        /// always constructed.
        /// </summary>
        private void DbGetExchgGroup()
        {
            string strSql = "select c_carno,c_opertime,c_groupno,c_groupname,c_ofbranch,c_driver,c_exchanger1,c_exchanger2," +
                "c_guard1,c_guard2,c_memoinfo from t_taskexchggroup where c_taskno = '" + SqlText.Escape(taskno) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                carno = dse[0, "c_carno"].ToString();
                opertime = DateTime.Parse(dse[0, "c_opertime"].ToString());
                groupno = dse[0, "c_groupno"].ToString();
                groupname = dse[0, "c_groupname"].ToString();
                ofbranch = new Branch(dse[0, "c_ofbranch"].ToString());
                driver = new Employee(dse[0, "c_driver"].ToString());
                if (!(dse[0, "c_exchanger1"] is DBNull)) exchanger1 = new Employee(dse[0, "c_exchanger1"].ToString());
                if (!(dse[0, "c_exchanger2"] is DBNull)) exchanger2 = new Employee(dse[0, "c_exchanger2"].ToString());
                guard1 = new Employee(dse[0, "c_guard1"].ToString());
                guard2 = new Employee(dse[0, "c_guard2"].ToString());
                memoinfo = new StringBuilder(dse[0, "c_memoinfo"].ToString());
            }
        }

        public TaskExchgGroup(string taskno)
        {
            this.taskno = taskno;
            DbGetExchgGroup();
        }

    }
}
