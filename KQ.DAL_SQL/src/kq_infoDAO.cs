/*
 * Reads the settings table kq_info and rewrites one of its columns at a time; rowsnum reports how
 * many rows each update touched.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤设置表kq_info，只有一行：netatt网络考勤（T启用），rest休息日（英文星期名，逗号分隔），
    /// ip考勤方式（T按人员IP，否则按IP段），updatetime上次生成考勤的日期（yyyy-MM-dd）。
    /// 修改设置行的一列时没有WHERE：表中只有一行
    /// </summary>
    public class kq_infoDAO
    {
        //查询考勤设置
        public datasetinfo selectkqinfo()
        {
            return ls_command.Query("kq_infoDAO.cs selectkqinfo", "查询考勤设置异常。",
                "select * from kq_info");
        }

        //启用网络考勤
        public transitinfo upNetatt(string strNetatt)
        {
            return ls_command.Execute("kq_infoDAO.cs upNetatt", "修改网络考勤设置异常。", false,
                "update kq_info set netatt=@value", "@value", strNetatt ?? "");
        }

        //考勤方式
        public transitinfo upIP(string strIP)
        {
            return ls_command.Execute("kq_infoDAO.cs upIP", "修改考勤方式异常。", false,
                "update kq_info set ip=@value", "@value", strIP ?? "");
        }

        //休息日
        public transitinfo upRest(string strRest)
        {
            // The rest days are written as one comma-separated string, such as Saturday,Sunday,
            // and the new string replaces the whole list.
            return ls_command.Execute("kq_infoDAO.cs upRest", "修改休息日异常。", false,
                "update kq_info set rest=@value", "@value", strRest ?? "");
        }

        //上次生成考勤的日期
        public transitinfo upDate(string strDate)
        {
            // updatetime is nvarchar(10), so a value longer than the yyyy-MM-dd form fails and
            // comes back as the message in strException.
            return ls_command.Execute("kq_infoDAO.cs upDate", "修改考勤更新日期异常。", false,
                "update kq_info set updatetime=@value", "@value", strDate ?? "");
        }
    }
}
