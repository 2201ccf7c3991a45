/*
 * One stop of a task: the t_taskdetail row keyed by task number, system node number and exchange
 * mode, which supplies the node-side exchangers, exchange time and state. GetTaskArtInfo lists the
 * articles exchanged at that stop from t_taskartinfo using the same three keys, and hands this
 * detail's Task and Node objects to each TaskArtInfo. Task.GetTaskDetail creates these objects and
 * BuildTaskDataTable walks them.
 */
using System;
using System.Collections.Generic;

using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class TaskDetail
    {
        private Task task;
        private Node node;
        private ExchgMode exchgmode;
        private string nodexchger1;
        private string nodexchger2;
        private DateTime exchgtime;
        private TaskDetailState state;

        /// <summary>
        /// 所属任务
        /// </summary>
        public Task Task { get { return task; } }
        /// <summary>
        /// 服务点
        /// </summary>
        public Node NodeInfo { get { return node; } }
        /// <summary>
        /// 交接方式
        /// </summary>
        public ExchgMode ExchgMode { get { return exchgmode; } }
        /// <summary>
        /// 服务点交接人1
        /// </summary>
        public string NodeExchger1 { get { return nodexchger1; } }
        /// <summary>
        /// 服务点交接人2
        /// </summary>
        public string NodeExchger2 { get { return nodexchger2; } }
        /// <summary>
        /// 交接时间
        /// </summary>
        public DateTime ExchgTime { get { return exchgtime; } }
        /// <summary>
        /// 状态
        /// </summary>
        public TaskDetailState State { get { return state; } }

        /// <summary>
        /// With no matching row, the exchangers stay null, the time stays DateTime.MinValue and the
        /// state keeps its default. TryParse also leaves exchgtime at MinValue when the column is
        /// NULL or unreadable.
        /// </summary>
        private void DbGetTaskDetailInfo()
        {
            string strSql = "select c_nodexchger1,c_nodexchger2,c_exchgtime,c_state from t_taskdetail where c_taskno = '" + SqlText.Escape(task.TaskNo) +
                "' and c_sysnodeno = '" + SqlText.Escape(node.SysNodeNo) + "' and c_exchgmode = " + ((int)exchgmode).ToString();
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                nodexchger1 = dse[0, "c_nodexchger1"].ToString();
                nodexchger2 = dse[0, "c_nodexchger2"].ToString();
                DateTime.TryParse(dse[0, "c_exchgtime"].ToString(), out exchgtime);
                state = (TaskDetailState)Enum.Parse(typeof(TaskDetailState), dse[0, "c_state"].ToString());
            }
        }

        public TaskDetail(Task task, Node node, ExchgMode exchgmode) 
        {
            this.task = task;
            this.node = node;
            this.exchgmode = exchgmode;
            DbGetTaskDetailInfo();
        }

        /// <summary>
        /// 返回配送的物品信息
        /// </summary>
        /// <returns></returns>
        public List<TaskArtInfo> GetTaskArtInfo()
        {
            List<TaskArtInfo> list = new List<TaskArtInfo>();
            // Each row creates an Article by number and a TaskArtInfo that queries its own bag
            // number, so n articles cost at least n more queries plus whatever Article's
            // constructor runs.
            string strSql = "select c_sysartno from t_taskartinfo where c_taskno = '" + SqlText.Escape(task.TaskNo) +
                "' and c_sysnodeno = '" + SqlText.Escape(node.SysNodeNo) + "' and c_exchgmode = " + ((int)exchgmode).ToString();
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            for (int i = 0; i < dse.RowCount; i++)
            {
                list.Add(new TaskArtInfo(task, node, exchgmode, new Article(dse[i, "c_sysartno"].ToString())));
            }
            return list;
        }
    }
}
