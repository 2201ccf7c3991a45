/*
 * Ties one article to a task, node and exchange mode, and reads its bag number from the
 * t_taskartinfo row keyed by all four. The task, node and article must be non-null because their
 * numbers feed the query. TaskDetail.GetTaskArtInfo builds one of these per article row.
 */
using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class TaskArtInfo
    {

        private Task task;
        private Node node;
        private ExchgMode exchgmode;
        private Article article;
        private string bagno;

        /// <summary>
        /// 所属任务
        /// </summary>
        public Task Task { get { return task; } }
        /// <summary>
        /// 所属站点
        /// </summary>
        public Node NodeInfo { get { return node; } }
        /// <summary>
        /// 交接方式
        /// </summary>
        public ExchgMode ExchgMode { get { return exchgmode; } }
        /// <summary>
        /// 物品信息
        /// </summary>
        public Article Article { get { return article; } }
        /// <summary>
        /// 袋子编号
        /// </summary>
        public string BagNo { get { return bagno; } }

        /// <summary>
        /// The exchange mode goes into the query as an unquoted integer. When no row matches, bagno
        /// stays null.
        /// </summary>
        private void DbGetTaskArtInfo()
        {
            string strSql = "select c_bagno from t_taskartinfo where c_taskno = '" + SqlText.Escape(task.TaskNo) + "' and c_sysnodeno = '" + SqlText.Escape(node.SysNodeNo) +
                "' and c_exchgmode = " + ((int)exchgmode).ToString() + " and c_sysartno = '" + SqlText.Escape(article.SysArtNo) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                bagno = dse[0, "c_bagno"].ToString();
            }
        }
        public TaskArtInfo(Task task, Node node, ExchgMode exchgmode, Article article) 
        {
            this.task = task;
            this.node = node;
            this.exchgmode = exchgmode;
            this.article = article;
            DbGetTaskArtInfo();
        }
    }
}
