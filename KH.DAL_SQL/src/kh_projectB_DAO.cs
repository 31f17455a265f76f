/*
 * Manages kh_project_b, whose rows are assessment items and whose extra int columns, one per
 * organization, hold each item's weight there. Organization names therefore become column names:
 * wherever they enter SQL text they go through quoteName, while item names and ids go in as
 * parameters. Adding an item takes two steps. insField writes it with the placeholder column name
 * A, then updateField(序号) renames it to A plus its identity value; selectFieldid finds rows still
 * waiting for that second step.
 */
using System.Data;
using System.Text;
using LS.Model;
using LS.DAL_SQL;

namespace KH.DAL_SQL
{
    /// <summary>
    /// 考核项目表 kh_project_b：每行一个考核项目（[字段名称]，kh_evaluation 中的列名 [列名]，
    /// [级别]）；每个机构一列 int，以机构名命名，存该项目在本机构的权重，大于 0 为选中。
    /// 不可创建 kh_evaluationDAO：kh_evaluationDAO 自己创建本类。
    /// </summary>
    public class kh_projectB_DAO
    {
        ls_publicclass publicclassDAO = new ls_publicclass();

        /// <summary>
        /// 将名称转为带方括号的列名
        /// </summary>
        private static string quoteName(string strName)
        {
            // Doubles any closing bracket so the name stays one bracketed identifier, and null
            // becomes an empty name. Example: a]b gives [a]]b].
            return "[" + (strName ?? "").Replace("]", "]]") + "]";
        }

        //机构列：kh_project_b 中可为空的列，第 0 列为机构名
        public datasetinfo selectField()
        {
            return publicclassDAO.selectIsnullfield("kh_project_b");
        }

        //指定机构选中的项目及其权重（机构列）
        public datasetinfo selectField(string strDepartment)
        {
            // Rows where this column is null are left out, because null>0 is not true. The third
            // result column holds the weight.
            return ls_command.Query("kh_projectB_DAO.cs selectField", "按所属机构查询字段异常。",
                "select [字段名称],[列名]," + quoteName(strDepartment) + " from kh_project_b where " + quoteName(strDepartment) + ">0 ORDER BY [序号]");
        }

        /// <summary>
        /// 列表（第 0 列为机构）中任一机构选中的项目；列表为空或有机构没有机构列时取全部项目
        /// </summary>
        public datasetinfo selectField_ds(DataSet ds)
        {
            StringBuilder str = new StringBuilder();
            // Builds one OR term per organization. For example, rows X and Y give [X]>0 OR [Y]>0,
            // so an item chosen by any of them is returned.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // selectproject reports through columnscount whether the organization's column
                // exists. A failure is passed back at once, with no further query.
                transitinfo trinfo = publicclassDAO.selectproject("kh_project_b", dr[0].ToString());
                if (trinfo.strException != null)
                {
                    return new datasetinfo { strException = trinfo.strException };
                }
                // One organization without a column widens the result to all items instead of
                // being skipped.
                if (trinfo.columnscount == 0)
                {
                    return selectField_All();
                }
                str.Append((str.Length > 0 ? " OR " : "") + quoteName(dr[0].ToString()) + ">0");
            }
            // Reached when the list has no rows.
            if (str.Length == 0)
            {
                return selectField_All();
            }
            return ls_command.Query("kh_projectB_DAO.cs selectField_ds", "按所属机构列表查询字段异常。",
                "select [字段名称],[列名] from kh_project_b where " + str + " ORDER BY [序号]");
        }

        //全部项目
        public datasetinfo selectField_All()
        {
            return ls_command.Query("kh_projectB_DAO.cs selectField_All", "查询字段异常。",
                "select [字段名称],[列名] from kh_project_b ORDER BY [序号]");
        }

        //添加机构列
        public transitinfo insDepartment(string strDepartment)
        {
            // The column definition is the quoted name plus int. Existing items get null there,
            // which the >0 filters treat as not selected.
            return publicclassDAO.insField("[kh_project_b]", quoteName(strDepartment) + "  int");
        }

        //删除机构列
        public transitinfo delField(string strDepartment)
        {
            return publicclassDAO.delField("[kh_project_b]", quoteName(strDepartment));
        }

        //全部项目及各机构列
        public datasetinfo selectFieldList()
        {
            return ls_command.Query("kh_projectB_DAO.cs selectFieldList", "查询字段列表异常。",
                "select * from kh_project_b ORDER BY [序号]");
        }

        //项目是否已存在：rowscount > 0 为存在
        public transitinfo selectFieldrows(string strField)
        {
            // The count is an exact match on [字段名称]. insField itself does not look for duplicates.
            return ls_command.Execute("kh_projectB_DAO.cs selectFieldrows", "查询字段是否存在异常。", true,
                "select count(*) from kh_project_b where [字段名称]=@strField", "@strField", strField);
        }

        //添加项目，列名暂为 A，由 updateField(序号) 改为 A序号
        public transitinfo insField(string strField)
        {
            // [级别] starts as an empty string because the column is not null.
            return ls_command.Execute("kh_projectB_DAO.cs insField", "添加字段异常。", false,
                "INSERT INTO kh_project_b ([字段名称],[列名],[级别]) VALUES (@strField,'A','')", "@strField", strField);
        }

        //列名尚为 A 的项目
        public datasetinfo selectFieldid()
        {
            return ls_command.Query("kh_projectB_DAO.cs selectFieldid", "查询字段列表异常。",
                "select [序号],[字段名称] from kh_project_b where [列名]='A'");
        }

        //列名改为 A序号
        public transitinfo updateField(string strId)
        {
            // Example: 序号 7 gives [列名] A7.
            return ls_command.Execute("kh_projectB_DAO.cs updateField", "修改列名异常。", false,
                "UPDATE kh_project_b SET [列名]=@strTableFieldName WHERE [序号]=@nid", "@strTableFieldName", "A" + strId, "@nid", strId);
        }

        //修改项目名称及级别
        public transitinfo updateField(string strId, string strNewField, string strLevel)
        {
            return ls_command.Execute("kh_projectB_DAO.cs updateField", "修改指定的字段名称异常。", false,
                "UPDATE kh_project_b SET [字段名称]=@strNewField,[级别]=@strLevel WHERE [序号]=@nid", "@strNewField", strNewField, "@strLevel", strLevel, "@nid", strId);
        }

        //设置项目在指定机构的权重
        public transitinfo updateFieldId(int nFieldid, int nFieldid_Depart, string strDepartment)
        {
            // nFieldid_Depart is the weight. A value of 0 or less drops the item from this
            // organization in the >0 queries.
            return ls_command.Execute("kh_projectB_DAO.cs updateFieldId", "修改字段异常。", false,
                "UPDATE kh_project_b SET " + quoteName(strDepartment) + "=@nFieldid_Depart WHERE [序号]=@nFieldid", "@nFieldid_Depart", nFieldid_Depart, "@nFieldid", nFieldid);
        }

        //删除项目
        public transitinfo delFieldid(string strFielid)
        {
            return ls_command.Execute("kh_projectB_DAO.cs delFieldid", "删除字段异常。", false,
                "DELETE kh_project_b WHERE [序号]=@strFielid", "@strFielid", strFielid);
        }

        //设置指定项目在指定机构的权重
        public transitinfo updataFieldAndDepartment(string strField, string strDepartment, string strMarker)
        {
            // Matches by item name, so every row sharing that name is updated. strMarker is bound
            // as text and converted to the int column.
            return ls_command.Execute("kh_projectB_DAO.cs updataFieldAndDepartment", "更新字段异常。", false,
                "UPDATE kh_project_b SET " + quoteName(strDepartment) + "=@strMarker WHERE [字段名称]=@strField", "@strMarker", strMarker, "@strField", strField);
        }

        //设置全部项目在指定机构的权重
        public transitinfo updataFieldAndDepartment(string strDepartment, string strMarker)
        {
            // No where clause: every item gets the same weight in this organization. For example,
            // 0 clears all selections.
            return ls_command.Execute("kh_projectB_DAO.cs updataFieldAndDepartment", "更新所属机构字段异常。", false,
                "UPDATE kh_project_b SET " + quoteName(strDepartment) + "=@strMarker", "@strMarker", strMarker);
        }

        //指定机构选中的项目，第 2 列为权重
        public datasetinfo selectFieldList_view(string strDepartment)
        {
            return ls_command.Query("kh_projectB_DAO.cs selectFieldList_view", "查询字段列表异常。",
                "select [序号],[字段名称]," + quoteName(strDepartment) + " from kh_project_b where " + quoteName(strDepartment) + ">0 ORDER BY [序号]");
        }

        //全部项目
        public datasetinfo selectFieldList_view()
        {
            return ls_command.Query("kh_projectB_DAO.cs selectFieldList_view", "查询字段列表异常。",
                "select [序号],[字段名称],[列名],[级别] from kh_project_b ORDER BY [序号]");
        }
    }
}
