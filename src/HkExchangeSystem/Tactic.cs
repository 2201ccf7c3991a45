/*
 * Reads t_tactic, which pairs car numbers with system line numbers per date, in both directions:
 * the groups assigned to a line on a day, and the lines a group serves on a day. The date filter
 * datediff(day, c_date, @date) = 0 compares only the calendar day of dt, not its time.
 */
using System;
using System.Collections.Generic;

using Sybase.Data.AseClient;
namespace HkExchangeSystem
{
    public class Tactic
    {
        /// <summary>
        /// 取得某天分配到某线路的配送小组
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static List<ExchgGroup> GetExchgGroup(DateTime dt, Line line) 
        {
            List<ExchgGroup> list = new List<ExchgGroup>();
            // The date travels as the @date parameter while the line number is escaped into the
            // text. Every row then builds an ExchgGroup, which runs its own queries.
            string strSql = "select c_carno from t_tactic where c_syslineno = '" + SqlText.Escape(line.SysLineNo) + "' and datediff(day,c_date,@date) = 0";
            DataSetEx dse = DbObject.GetDataSetEx(strSql, new AseParameter("@date", dt));
            for (int i = 0; i < dse.RowCount; i++)
            {
                list.Add(new ExchgGroup(dse[i, "c_carno"].ToString()));
            }
            return list;
        }

        /// <summary>
        /// 配送小式某天所负责的线路
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        public static List<Line> GetLine(DateTime dt, ExchgGroup group)
        {
            List<Line> list = new List<Line>();
            // Same day test as above, keyed by the group's car number; each row yields a Line
            // built from c_syslineno.
            string strSql = "select c_syslineno from t_tactic where c_carno = '" + SqlText.Escape(group.CarNo) + "' and datediff(day,c_date,@date) = 0";
            DataSetEx dse = DbObject.GetDataSetEx(strSql, new AseParameter("@date", dt));
            for (int i = 0; i < dse.RowCount; i++)
            {
                list.Add(new Line(dse[i, "c_syslineno"].ToString()));
            }
            return list;
        }
    }
}
