/*
 * Maintains the dictionary of statistics items. Every call is one parameterised statement keyed by
 * the item name, so all rows sharing a name are counted, renumbered, renamed or deleted together.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤统计项目词典kq_project_b：[字段名称]是kq_attendancelist中统计项目的列名，[序号]定其次序
    /// </summary>
    public class kq_projectB_DAO
    {
        //统计项目列表，按序号排列
        public datasetinfo selectFieldList()
        {
            return ls_command.Query("kq_projectB_DAO.cs selectFieldList", "查询考勤项目列表异常。",
                "select * from kq_project_b order by [序号]");
        }

        //项目已有的行数：rowscount
        public transitinfo selectFieldrows(string strField)
        {
            // Execute runs this as a scalar, so the count arrives in rowscount; 0 means the name
            // is not listed yet.
            return ls_command.Execute("kq_projectB_DAO.cs selectFieldrows", "查询考勤项目异常。", true,
                "select count(*) from kq_project_b where [字段名称]=@field", "@field", strField ?? "");
        }

        //添加项目
        public transitinfo insField(int nid, string strField)
        {
            // Parameters bind by name, so listing @field before @value does not matter; 序号 is
            // whatever number the caller passes.
            return ls_command.Execute("kq_projectB_DAO.cs insField", "添加考勤项目异常。", false,
                "INSERT INTO kq_project_b ([序号],[字段名称]) VALUES (@value,@field)", "@field", strField ?? "", "@value", nid);
        }

        //修改项目的序号
        public transitinfo updateFieldId(string strField, int nFieldId)
        {
            return ls_command.Execute("kq_projectB_DAO.cs updateFieldId", "修改考勤项目序号异常。", false,
                "UPDATE kq_project_b SET [序号]=@value WHERE [字段名称]=@field", "@field", strField ?? "", "@value", nFieldId);
        }

        //修改项目名称（考勤表的列名由KQ_Attendancelist.updateproject修改）
        public transitinfo updateField(string strOldField, string strNewField)
        {
            // Nothing here checks whether the new name is already listed, so after a rename two
            // rows can share one name.
            return ls_command.Execute("kq_projectB_DAO.cs updateField", "修改考勤项目名称异常。", false,
                "UPDATE kq_project_b SET [字段名称]=@value WHERE [字段名称]=@field", "@field", strOldField ?? "", "@value", strNewField ?? "");
        }

        //删除项目
        public transitinfo delField(string strField)
        {
            // Only the dictionary rows are removed; this call does not touch kq_attendancelist.
            return ls_command.Execute("kq_projectB_DAO.cs delField", "删除考勤项目异常。", false,
                "DELETE kq_project_b WHERE [字段名称]=@field", "@field", strField ?? "");
        }
    }
}
