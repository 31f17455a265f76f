/*
 * Each method builds one statement for ls_command. Most are scalar counts over the SQL Server
 * catalog tables sysobjects and syscolumns; the rest are ALTER TABLE column changes and
 * whole-column updates. Some methods move the count out of rowscount into rowsnum or columnscount,
 * so a caller must read the field each method names.
 */
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// Questions about tables and columns that every module asks, and the column changes that its
    /// dynamic tables need. Table names and column definitions come from the code, already
    /// bracketed where the callers bracket them; values go as parameters.
    /// </summary>
    public class ls_publicclass
    {
        //表是否存在：rowsnum > 0 为存在
        public transitinfo selectTable(string strTable)
        {
            // xtype 'U' limits the match to user tables, so a view with the same name is not
            // counted.
            transitinfo trinfo = ls_command.Execute("ls_publicclass.cs selectTable", "查询数据表异常。", true,
                "SELECT COUNT(*) FROM sysobjects WHERE name=@name AND xtype='U'", "@name", strTable);
            // The count is copied into rowsnum for callers and also stays in rowscount.
            trinfo.rowsnum = trinfo.rowscount;
            return trinfo;
        }

        //记录数：rowscount
        public transitinfo rowscount(string strWhere, string strTable)
        {
            // strWhere is required; pass 1=1 to count every row.
            return ls_command.Execute("ls_publicclass.cs rowscount", "查询记录数异常。", true,
                "SELECT COUNT(*) FROM " + strTable + " WHERE " + strWhere);
        }

        //最大编号：rowscount，空表为 0
        public transitinfo selectMaxId(string strColumn, string strTable)
        {
            return selectMaxId(strColumn, strTable, "1=1");
        }

        public transitinfo selectMaxId(string strColumn, string strTable, string strWhere)
        {
            // ISNULL turns the MAX of no rows into 0, so a caller that adds 10 gets 10 as the
            // first number.
            return ls_command.Execute("ls_publicclass.cs selectMaxId", "查询最大编号异常。", true,
                "SELECT ISNULL(MAX(" + strColumn + "),0) FROM " + strTable + " WHERE " + strWhere);
        }

        //可为空的字段：第 0 列为字段名
        public datasetinfo selectIsnullfield(string strTable)
        {
            // Only column names come back, one row per nullable column; an unknown table gives
            // OBJECT_ID NULL, which matches no rows.
            return ls_command.Query("ls_publicclass.cs selectIsnullfield", "查询字段异常。",
                "SELECT name FROM syscolumns WHERE id=OBJECT_ID(@table) AND isnullable=1", "@table", strTable);
        }

        //字段是否存在：columnscount 为 1 或 0
        public transitinfo selectproject(string strTable, string strColumn)
        {
            transitinfo trinfo = ls_command.Execute("ls_publicclass.cs selectproject", "查询字段异常。", true,
                "SELECT COUNT(*) FROM syscolumns WHERE id=OBJECT_ID(@table) AND name=@name", "@table", strTable, "@name", strColumn);
            // The answer moves into columnscount and rowscount is reset, so rowscount always reads
            // 0 after this call.
            trinfo.columnscount = trinfo.rowscount > 0 ? 1 : 0;
            trinfo.rowscount = 0;
            return trinfo;
        }

        //增加字段
        public transitinfo insField(string strTable, string strField)
        {
            // strField carries the whole column definition, such as a bracketed name followed by
            // nvarchar(50) null, and is placed after ADD exactly as given.
            return ls_command.Execute("ls_publicclass.cs insField", "增加字段异常。", false,
                "ALTER TABLE " + strTable + " ADD " + strField);
        }

        //删除字段
        public transitinfo delField(string strTable, string strField)
        {
            return ls_command.Execute("ls_publicclass.cs delField", "删除字段异常。", false,
                "ALTER TABLE " + strTable + " DROP COLUMN " + strField);
        }

        //把字段的每一行设为同一个值
        public transitinfo editAdddefault(string strTable, string strField, string strValue)
        {
            // Only the column name is bracketed here, with any ] doubled, so callers pass it bare;
            // the value is a parameter, and with no WHERE every row changes.
            return ls_command.Execute("ls_publicclass.cs editAdddefault", "设置字段默认值异常。", false,
                "UPDATE " + strTable + " SET [" + (strField ?? "").Replace("]", "]]") + "]=@value", "@value", strValue);
        }

        //最后一行
        public datasetinfo selectLastRow(string strTable)
        {
            // The table must have an id column; the row with the highest id comes back, and an
            // empty table gives a DataSet with no rows.
            return ls_command.Query("ls_publicclass.cs selectLastRow", "查询最后一行异常。",
                "SELECT TOP 1 * FROM " + strTable + " ORDER BY id DESC");
        }
    }
}
