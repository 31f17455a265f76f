/*
 * Reads and rewrites the settings table kh_info through ls_command, with no parameters needed to
 * pick a row.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KH.DAL_SQL
{
    /// <summary>
    /// 考核模块设置表 kh_info（只有一行）的数据访问。失败时写日志并在 strException 中返回。
    /// </summary>
    public class kh_infoDAO
    {
        //查询考核设置
        public datasetinfo selectkhinfo()
        {
            return ls_command.Query("kh_infoDAO.cs selectkhinfo", "查询考核设置异常。", "select * from kh_info");
        }

        //更新考核系统设置（单行表，不带条件）；rowsnum 为修改的行数
        public transitinfo updatekhinfo(int nDaterangestaff, int nDaterangeadmin)
        {
            // There is no where clause, so every row is rewritten. The values stay single only
            // while the table holds just the row written by kh_install.into_info.
            return ls_command.Execute("kh_infoDAO.cs updatekhinfo", "修改考核系统设置异常。", false,
                "update kh_info set daterangestaff=@daterangestaff,daterangeadmin=@daterangeadmin", "@daterangestaff", nDaterangestaff, "@daterangeadmin", nDaterangeadmin);
        }
    }
}
