/*
 * Keeps the IP addresses bound to each staff member and answers whether a given one is bound. Both
 * selectstaffip overloads return their count in rowscount and log under the same place text, so a
 * logged failure does not show which overload failed.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 人员绑定的考勤IP kq_staffip
    /// </summary>
    public class kq_staffipDAO
    {
        //人员是否绑定了此IP：rowscount>0为是
        public transitinfo selectstaffip(string strStaffid, string strIP)
        {
            // The IP is compared as exact text, so it must be written exactly as it was when
            // bound.
            return ls_command.Execute("kq_staffipDAO.cs selectstaffip", "查询人员IP异常。", true,
                "select count(*) from kq_staffip where [staffid]=@staffid AND [ip]=@ip", "@staffid", strStaffid ?? "", "@ip", strIP ?? "");
        }

        //人员绑定的IP数：rowscount为0则未绑定
        public transitinfo selectstaffip(string strStaffid)
        {
            return ls_command.Execute("kq_staffipDAO.cs selectstaffip", "查询人员IP异常。", true,
                "select count(*) from kq_staffip where [staffid]=@staffid", "@staffid", strStaffid ?? "");
        }

        //人员IP列表
        public datasetinfo selectsatffiplist()
        {
            // Sorting by staffid and then id groups each person's IPs in the order they were
            // bound.
            return ls_command.Query("kq_staffipDAO.cs selectsatffiplist", "查询人员IP列表异常。",
                "select * from kq_staffip order by [staffid],[id]");
        }

        //绑定人员IP
        public transitinfo insIP(string strstaffid, string strStaffname, string strIP)
        {
            // Nothing prevents binding the same IP twice; the two-argument selectstaffip can check
            // for that first.
            return ls_command.Execute("kq_staffipDAO.cs insIP", "添加人员IP异常。", false,
                "INSERT INTO kq_staffip ([staffid],[staffname],[ip]) VALUES (@staffid,@staffname,@ip)", "@staffid", strstaffid ?? "", "@staffname", strStaffname ?? "", "@ip", strIP ?? "");
        }

        //删除人员绑定的IP
        public transitinfo delIP(string strStaffid)
        {
            // Every IP bound to that person is removed at once, and rowsnum tells how many.
            return ls_command.Execute("kq_staffipDAO.cs delIP", "删除人员IP异常。", false,
                "DELETE kq_staffip WHERE [staffid]=@staffid", "@staffid", strStaffid ?? "");
        }
    }
}
