/*
 * A delivery task from t_task. Task numbers start with the task date as yyyyMMdd followed by a
 * four-digit sequence for that day, and the date searches match tasks to a day by comparing that
 * prefix. Details come from t_taskdetail and each detail's articles from t_taskartinfo.
 * BuildTaskDataTable flattens tasks, details and articles into one row per task, node, exchange
 * mode and article type. The TaskExchgGroup property runs a fresh query on every read.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;

using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class Task
    {
        private string taskno;
        private Line line;
        private DateTime stime;
        private DateTime etime;
        private DateTime opertime;
        private DateTime completime;
        private StringBuilder memoinfo;
        private TaskState state;

        /// <summary>
        /// 任务编号
        /// </summary>
        public string TaskNo { get { return taskno; } }
        /// <summary>
        /// 所属线路
        /// </summary>
        public Line Line { get { return line; } }
        /// <summary>
        /// 配送小组
        /// </summary>
        public TaskExchgGroup TaskExchgGroup { get { return new TaskExchgGroup(taskno); } }
        /// <summary>
        /// 任务开始时间
        /// </summary>
        public DateTime StartTime { get { return stime; } }
        /// <summary>
        /// 任务结束时间
        /// </summary>
        public DateTime EndTime { get { return etime; } }
        /// <summary>
        /// 任务完成时间
        /// </summary>
        public DateTime CompleteTime { get { return completime; } }
        /// <summary>
        /// 任务状态
        /// </summary>
        public TaskState State { get { return state; } }

        /// <summary>
        /// TryParse leaves a time at DateTime.MinValue when the column is NULL or unreadable, so an
        /// unset time shows up as MinValue. c_state must parse as a TaskState or Enum.Parse throws.
        /// </summary>
        private void DbGetTaskInfo()
        {
            string strSql = "select c_lineno,c_stime,c_etime,c_opertime,c_completime,c_memoinfo,c_state from t_task where c_taskno = '" + SqlText.Escape(taskno) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                line = new Line(dse[0, "c_lineno"].ToString());
                DateTime.TryParse(dse[0, "c_stime"].ToString(), out stime);
                DateTime.TryParse(dse[0, "c_etime"].ToString(), out etime);
                DateTime.TryParse(dse[0, "c_opertime"].ToString(), out opertime);
                DateTime.TryParse(dse[0, "c_completime"].ToString(), out completime);
                memoinfo = new StringBuilder(dse[0, "c_memoinfo"].ToString());
                state = (TaskState)Enum.Parse(typeof(TaskState), dse[0, "c_state"].ToString());
            }
        }
        /// <summary>
        /// 配送任务
        /// </summary>
        /// <param name="taskno"></param>
        public Task(string taskno) 
        {
            this.taskno = taskno;
            DbGetTaskInfo();
        }

        /// <summary>
        /// 返回该任务明细信息
        /// </summary>
        /// <returns></returns>
        public List<TaskDetail> GetTaskDetail()
        {
            // For each detail row a new Task is built from the same number, so every TaskDetail
            // holds its own freshly loaded copy instead of this instance. The TaskDetail
            // constructor then queries its own t_taskdetail row.
            List<TaskDetail> list = new List<TaskDetail>();
            string strSql = "select c_sysnodeno,c_exchgmode from t_taskdetail where c_taskno = '" + SqlText.Escape(taskno) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            for (int i = 0; i < dse.RowCount; i++)
            {
                Node node = new Node(dse[i, "c_sysnodeno"].ToString());
                ExchgMode exchgmode = (ExchgMode)Enum.Parse(typeof(ExchgMode), dse[i, "c_exchgmode"].ToString());
                list.Add(new TaskDetail(new Task(taskno), node, exchgmode));
            }
            return list;
        }

        /// <summary>
        /// 创建一个新的任务编号
        /// </summary>
        /// <param name="taskDate"></param>
        /// <returns></returns>
        public static string NewTaskNo(DateTime taskDate)
        {
            // Style 112 turns the date parameter into yyyymmdd, which is compared with the first
            // eight characters of c_taskno. The max of the last four characters is the highest
            // sequence already used that day.
            string strSql = "select max(right(c_taskno,4)) from t_task where convert(char(8),cast(@taskdate as datetime), 112) = left(c_taskno,8)";
            string strLogNewNo;
            string strMarNo = DbObject.ExecScalar(strSql, new AseParameter("@taskdate", taskDate)).ToString();
            // Example: if the day's highest is "0041", int.Parse gives 41, adding one gives 42,
            // and "0000" formatting gives "0042". When the scalar's text is empty, the day starts
            // at 0001.
            if (string.IsNullOrEmpty(strMarNo))
                strLogNewNo = "0001";
            else
                strLogNewNo = (int.Parse(strMarNo) + 1).ToString("0000");
            // The result is the task date as yyyyMMdd followed by the sequence, e.g. that date's
            // eight digits then 0042.
            return taskDate.ToString("yyyyMMdd") + strLogNewNo;
        }

        /// <summary>
        /// 按线路查询任务
        /// </summary>
        /// <param name="taskDate"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static List<Task> GetTaskByLine(DateTime taskDate, Line line) { return GetTaskByLine(taskDate, line, null); }
        /// <summary>
        /// 按线路查询任务，并按任务状态进行过滤
        /// </summary>
        /// <param name="taskDate"></param>
        /// <param name="line"></param>
        /// <param name="taskState"></param>
        /// <returns></returns>
        public static List<Task> GetTaskByLine(DateTime taskDate, Line line, TaskState? taskState)
        {
            // A null line or a missing state turns that filter into LIKE '%', which matches any
            // value. Otherwise the escaped line number or the state's integer value is used as the
            // pattern, e.g. a state numbered 2 gives c_state like '2'.
            List<Task> list = new List<Task>();
            string syslineno = (line == null) ? "%" : SqlText.Escape(line.SysLineNo);
            string state = (taskState.HasValue) ? ((int)taskState.Value).ToString() : "%";

            // Tasks are tied to the day through the number prefix, in the same way as NewTaskNo,
            // not through any date column.
            string strSql = "select c_taskno from t_task where convert(char(8), cast(@taskdate as datetime), 112) = left(c_taskno,8)" +
            " and c_lineno like '" + syslineno + "' and c_state like '" + state + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql, new AseParameter("@taskdate", taskDate));
            for (int i = 0; i < dse.RowCount; i++)
            {
                list.Add(new Task(dse[i, "c_taskno"].ToString()));
            }
            return list;
        }
        /// <summary>
        /// 按员工查询任务，并按任务状态进行过滤
        /// </summary>
        /// <param name="taskDate"></param>
        /// <param name="empInfo"></param>
        /// <returns></returns>
        public static List<Task> GetTaskByEmployee(DateTime taskDate, Employee empInfo, TaskState taskState)
        {
            List<Task> list = new List<Task>();
            // Returns only tasks for that day, in exactly that state, whose t_taskexchggroup row
            // names the employee as c_exchanger1.
            string strSql = "select t_task.c_taskno from t_task left join t_taskexchggroup ON t_task.c_taskno = t_taskexchggroup.c_taskno " +
                "where convert(char(8), cast(@taskdate as datetime), 112) = left(t_task.c_taskno,8) " +
                "and t_taskexchggroup.c_exchanger1 = '" + SqlText.Escape(empInfo.SysEmpNo) + "' and t_task.c_state = " + (int)taskState;
            DataSetEx dse = DbObject.GetDataSetEx(strSql, new AseParameter("@taskdate", taskDate));
            for (int i = 0; i < dse.RowCount; i++)
            {
                list.Add(new Task(dse[i, "c_taskno"].ToString()));
            }
            return list;
        }

        //生成装载信息的表
        private static DataTable BuildTaskDataTable(List<Task> taskList, int maxArtNoColumnShowed)
        {
            // Builds a flat loading table. The loop below writes the task, line, car, node,
            // exchange mode, article type, count and article columns; the remaining columns stay
            // DBNull.
            DataTable tblTaskArt = new DataTable("TaskArtInfo");

            tblTaskArt.Columns.Add("c_taskno", typeof(string));
            tblTaskArt.Columns.Add("c_lineno", typeof(string));
            tblTaskArt.Columns.Add("c_linename", typeof(string));

            tblTaskArt.Columns.Add("c_carno", typeof(string));

            tblTaskArt.Columns.Add("c_stime", typeof(DateTime));
            tblTaskArt.Columns.Add("c_etime", typeof(DateTime));
            tblTaskArt.Columns.Add("c_opertime", typeof(DateTime));
            tblTaskArt.Columns.Add("c_comletime", typeof(DateTime));
            tblTaskArt.Columns.Add("c_taskstate", typeof(int));

            tblTaskArt.Columns.Add("c_sysnodeno", typeof(string));
            tblTaskArt.Columns.Add("c_nodeno", typeof(string));
            tblTaskArt.Columns.Add("c_nodefullname", typeof(string));
            tblTaskArt.Columns.Add("c_exchgmode", typeof(string));
            tblTaskArt.Columns.Add("c_nodexchger1", typeof(string));
            tblTaskArt.Columns.Add("c_nodexchger2", typeof(string));
            tblTaskArt.Columns.Add("c_exchgtime", typeof(DateTime));
            tblTaskArt.Columns.Add("c_taskdetailstate", typeof(int));

            tblTaskArt.Columns.Add("c_sysartypeno", typeof(string));
            tblTaskArt.Columns.Add("c_artypename", typeof(string));
            tblTaskArt.Columns.Add("c_number", typeof(int));
            // For maxArtNoColumnShowed = 3, the columns c_sysartno1..3, c_artno1..3 and
            // c_bagno1..3 are added. A new row always writes the first slot, so the value must be
            // at least 1.
            for (int i = 1; i <= maxArtNoColumnShowed; i++)
            {
                tblTaskArt.Columns.Add("c_sysartno" + i.ToString(), typeof(string));
                tblTaskArt.Columns.Add("c_artno" + i.ToString(), typeof(string));
                tblTaskArt.Columns.Add("c_bagno" + i.ToString(), typeof(string));
            }

            // Keying on task, node, exchange mode and article type lets Rows.Find fold every
            // article of one type at one stop into a single row.
            tblTaskArt.PrimaryKey = new DataColumn[] { tblTaskArt.Columns["c_taskno"], tblTaskArt.Columns["c_sysnodeno"], tblTaskArt.Columns["c_exchgmode"], tblTaskArt.Columns["c_sysartypeno"] };
            foreach (Task task in taskList)
            {
                // Walks task, then detail, then article, and each level's constructors run their
                // own queries.
                List<TaskDetail> lstTaskDetail = task.GetTaskDetail();
                foreach (TaskDetail taskDetail in lstTaskDetail)
                {
                    List<TaskArtInfo> lstTaskArtInfo = taskDetail.GetTaskArtInfo();
                    foreach (TaskArtInfo taskArtInfo in lstTaskArtInfo)
                    {
                        DataRow dr = tblTaskArt.Rows.Find(new object[] { task.TaskNo, taskArtInfo.NodeInfo.SysNodeNo, (int)taskArtInfo.ExchgMode, taskArtInfo.Article.ArtType.TypeNo });
                        if (dr == null)
                        {
                            DataRow drNew = tblTaskArt.NewRow();
                            drNew["c_taskno"] = task.TaskNo;
                            drNew["c_lineno"] = task.Line.LineNo;
                            drNew["c_linename"] = task.Line.LineName;
                            // Reading TaskExchgGroup here queries t_taskexchggroup and loads its
                            // branch and staff once for each new row.
                            drNew["c_carno"] = task.TaskExchgGroup.CarNo;
                            drNew["c_sysnodeno"] = taskArtInfo.NodeInfo.SysNodeNo;
                            drNew["c_nodeno"] = taskArtInfo.NodeInfo.NodeNo;
                            drNew["c_nodefullname"] = taskArtInfo.NodeInfo.NodeFullName;
                            drNew["c_exchgmode"] = (int)taskArtInfo.ExchgMode;
                            drNew["c_sysartypeno"] = taskArtInfo.Article.ArtType.TypeNo;
                            drNew["c_artypename"] = taskArtInfo.Article.ArtType.TypeName;
                            // The first article of a group sets the count to 1 and fills slot 1.
                            drNew["c_number"] = 1;
                            drNew["c_sysartno1"] = taskArtInfo.Article.SysArtNo;
                            drNew["c_artno1"] = taskArtInfo.Article.ArtNo;
                            drNew["c_bagno1"] = taskArtInfo.BagNo;

                            tblTaskArt.Rows.Add(drNew);
                        }
                        else
                        {
                            // Example with maxArtNoColumnShowed = 3: the fourth article of a group
                            // raises c_number to 4, and continue skips the slot writes, so the
                            // count keeps growing while only the first three articles are listed.
                            int number = (int)dr["c_number"] + 1;
                            dr["c_number"] = number;
                            if (number > maxArtNoColumnShowed) continue;//超出显示的列数只计数
                            dr["c_sysartno" + number.ToString()] = taskArtInfo.Article.SysArtNo;
                            dr["c_artno" + number.ToString()] = taskArtInfo.Article.ArtNo;
                            dr["c_bagno" + number.ToString()] = taskArtInfo.BagNo;
                        }
                    }
                }
            }
            return tblTaskArt;
        }

        /// <summary>
        /// Gives the SQL keyword null for a null or empty string, otherwise the string in single
        /// quotes without escaping.
        /// </summary>
        private static string IfNullOrEmpty(string str) { return (string.IsNullOrEmpty(str)) ? "null" : "'" + str + "'"; }
        /// <summary>
        /// DateTime.MinValue, the value TryParse leaves for unset times, becomes null; any other
        /// time becomes its ToString() text in quotes.
        /// </summary>
        private static string IfNullOrEmpty(DateTime dt) { return (DateTime.Equals(dt, DateTime.MinValue)) ? "null" : "'" + dt.ToString() + "'"; }
    }
}
