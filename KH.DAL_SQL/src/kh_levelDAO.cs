/*
 * Keeps the grade bands. selectlevel returns them highest threshold first, and inslevel and
 * delevel edit them one name at a time.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KH.DAL_SQL
{
    /// <summary>
    /// 考核等级表 kh_level：等级名称 levelname 和最低分 levelnum。
    /// </summary>
    public class kh_levelDAO
    {
        //全部等级，最低分从高到低：锁定时取第一个不高于得分的等级
        public datasetinfo selectlevel()
        {
            return ls_command.Query("kh_levelDAO.cs selectlevel", "查询考核等级异常。",
                "select * from kh_level order by [levelnum] desc");
        }

        //删除等级
        public transitinfo delevel(string strLevelname)
        {
            // Deletes every row with that name, so duplicate names added by inslevel go together.
            return ls_command.Execute("kh_levelDAO.cs delevel", "删除考核等级异常。", false,
                "delete kh_level where [levelname]=@levelname", "@levelname", strLevelname);
        }

        //增加等级
        public transitinfo inslevel(string strLevelname, string strLevelnum)
        {
            // The threshold arrives as text and is bound as a string. SQL Server converts it to
            // the int column, so text that is not a number makes the insert fail.
            return ls_command.Execute("kh_levelDAO.cs inslevel", "添加考核等级异常。", false,
                "insert into kh_level([levelname],[levelnum]) values(@levelname,@levelnum)", "@levelname", strLevelname, "@levelnum", strLevelnum);
        }
    }
}
