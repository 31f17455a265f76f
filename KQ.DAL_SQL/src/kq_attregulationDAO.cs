/*
 * Reads, adds and deletes rows of kq_attregulation. Each method is a single statement sent through
 * ls_command, which logs a failure under the place text and returns the given message in
 * strException.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤规则（班次）kq_attregulation：上下班时间timestar、timeend，刷卡时段atttimestar、atttimeend（HH:mm），
    /// 迟到、早退的分钟限度late、leaveearly，超过限度时计旷工天数absenteeism_day
    /// </summary>
    public class kq_attregulationDAO
    {
        //查询规则
        public datasetinfo selectattregulation()
        {
            // The whole table is read with no filter, and rows come back in id order, which is the
            // order they were added because id is an identity column.
            return ls_command.Query("kq_attregulationDAO.cs selectattregulation", "查询考勤规则异常。",
                "select * from kq_attregulation order by [id]");
        }

        //添加规则
        public transitinfo insattregulation(string strtimename, string strtimestar, string strtimeend, string stratttimestar, string stratttimeend, int nlate, int nleaveearly, decimal fabsenteeism_day)
        {
            // Null text becomes an empty string, so timestar and timeend are stored as empty
            // strings rather than NULL even though the table allows NULL; the time formats are not
            // checked here.
            return ls_command.Execute("kq_attregulationDAO.cs insattregulation", "添加考勤规则异常。", false,
                "INSERT INTO kq_attregulation ([timename],[timestar],[timeend],[atttimestar],[atttimeend],[late],[leaveearly],[absenteeism_day]) " +
                "VALUES (@timename,@timestar,@timeend,@atttimestar,@atttimeend,@late,@leaveearly,@absenteeism_day)",
                "@timename", strtimename ?? "", "@timestar", strtimestar ?? "", "@timeend", strtimeend ?? "", "@atttimestar", stratttimestar ?? "",
                "@atttimeend", stratttimeend ?? "", "@late", nlate, "@leaveearly", nleaveearly, "@absenteeism_day", fabsenteeism_day);
        }

        //删除规则
        public transitinfo delattregulationid(string strId)
        {
            // The id arrives as text and SQL Server converts it to int for the comparison, so a
            // non-numeric id fails and comes back in strException; when no row matches, rowsnum is
            // 0.
            return ls_command.Execute("kq_attregulationDAO.cs delattregulationid", "删除考勤规则异常。", false,
                "DELETE kq_attregulation WHERE [id]=@id", "@id", strId ?? "");
        }
    }
}
