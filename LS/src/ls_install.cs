using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// Drops a module's table before its install creates it again.
    /// </summary>
    public class ls_install
    {
        //删除表
        public transitinfo delTable(string strTable)
        {
            return ls_command.Execute("ls_install.cs delTable", "删除数据表异常。", false,
                "DROP TABLE [" + (strTable ?? "").Replace("]", "]]") + "]");
        }
    }

    /// <summary>
    /// The managers' ranks: each module's install adds its own once.
    /// </summary>
    public class ls_managersDAO
    {
        //增加管理员等级，已有则不再增加
        public transitinfo ins_managerrank(string strRank)
        {
            transitinfo trinfo = ls_command.Execute("ls_managersDAO.cs ins_managerrank", "查询管理员等级异常。", true,
                "SELECT COUNT(*) FROM ls_managerrank WHERE [rank]=@rank", "@rank", strRank);
            if (trinfo.strException != null || trinfo.rowscount > 0)
            {
                return trinfo;
            }
            return ls_command.Execute("ls_managersDAO.cs ins_managerrank", "增加管理员等级异常。", false,
                "INSERT INTO ls_managerrank([rank]) VALUES (@rank)", "@rank", strRank);
        }
    }
}
