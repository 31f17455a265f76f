/*
 * Reads and writes the gz_project_b field table, whose rows are grouped by the [所属模块] module
 * column and keyed by [序号], and which also has one column per department, where a value above 0
 * marks a field as selected for that department and sets its sort position, while 0 marks it
 * unselected. Each public method builds its own connection from the decrypted "lsstring"
 * connection string, runs one command, and returns a datasetinfo or transitinfo. On any exception
 * it logs through exlog and sets strException rather than throwing, so callers must check
 * strException before reading ds, rowsnum or rowscount. Department names are spliced into the SQL
 * as identifiers through quoteName, and all other values are sent as parameters. The
 * department-aware selects fall back to selectField_All when publicclassDAO.selectproject reports
 * no usable department column, and every result is also kept in the shared dsinfo and trinfo
 * fields, which the next call overwrites.
 */
using System;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;
using LS.DAL_SQL;

namespace GZ.DAL_SQL
{
    /// <summary>
    /// Holds no per-request state beyond dsinfo and trinfo, so one instance can serve many calls,
    /// but each call replaces those two fields before it returns its result.
    /// </summary>
    public class gz_projectB_DAO
    {
        /// <summary>
        /// Decrypts the stored "lsstring" connection string each time a method opens a connection.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Shared helper that the department-related methods hand off to: column checks, column
        /// insert and drop, and the null-field query.
        /// </summary>
        ls_publicclass publicclassDAO = new ls_publicclass();
        /// <summary>
        /// Result holder for the dataset methods; each call reassigns it, so the object a caller
        /// got back stays valid even after a later call replaces the field.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Result holder for the count, update and delete methods; it carries columnscount,
        /// rowscount, rowsnum and strException, and is reassigned in the same way as dsinfo.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Every catch block logs through this logger with a label and the exception message before
        /// returning an error text.
        /// </summary>
        ls_exception exlog = new ls_exception();
        /// <summary>
        /// 将名称转为带方括号的列名
        /// </summary>
        private static string quoteName(string strName)
        {
            // Turns a department name into a bracketed T-SQL identifier by doubling every closing
            // bracket, so the name cannot end the identifier early; for example "A]B" becomes
            // "[A]]B]", and null becomes "[]".
            return "[" + (strName ?? "").Replace("]", "]]") + "]";
        }
        /// <summary>
        /// Passes the table name to publicclassDAO.selectIsnullfield and returns its result
        /// unchanged, keeping it in dsinfo as well.
        /// </summary>
        public datasetinfo selectField()
        {
            dsinfo = publicclassDAO.selectIsnullfield("gz_project_b");
            return dsinfo;
        }
        /// <summary>
        /// Sets columnscount to 1 when gz_project_b has a column whose name equals strDepartment.
        /// Otherwise columnscount keeps the default value of a new transitinfo. A null name is sent
        /// as DBNull, and name=NULL matches no row, so the result is the same as for a missing
        /// column.
        /// </summary>
        public transitinfo selectconn(string strDepartment)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                // syscolumns holds one row per column, and OBJECT_ID restricts the search to
                // gz_project_b's columns, so ExecuteScalar returns a name or null.
                cmd.CommandText = "SELECT name FROM syscolumns WHERE (id = OBJECT_ID('gz_project_b')) AND (name=@strDepartment)";
                cmd.Parameters.AddWithValue("@strDepartment", (object)strDepartment ?? DBNull.Value);
                cmd.CommandType = CommandType.Text;
                try
                {
                    //用此方法避免关闭已打开的连接
                    if (cona.State == ConnectionState.Closed)
                        cona.Open();
                    //如果有返回值则该部门以存在
                    if (cmd.ExecuteScalar() != null)
                        trinfo.columnscount = 1;
                    cona.Close();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectconn", ex.Message);
                    // On failure the method returns at once with strException set, so columnscount
                    // is not meaningful for that call.
                    trinfo.strException = "查询字段表中所属机构异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// Returns the module's fields that the given department has selected, in the department's
        /// own order. It first asks publicclassDAO.selectproject about the department, passes on
        /// any error text from that check, and when columnscount is 0 returns the full module list
        /// from selectField_All instead.
        /// </summary>
        public datasetinfo selectField(string strProjectA, string strDepartment)
        {
            //此方法执行时，指定的机构必须存在
            dsinfo = new datasetinfo();
            //指定部门列数大于0则查询指定的模块、指定的部门
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                //判断指定的机构是否存在，
                trinfo = publicclassDAO.selectproject("gz_project_b", strDepartment);
                // An error from the department check is copied into dsinfo and returned without
                // querying, so ds stays unset.
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return dsinfo;
                }
                if (trinfo.columnscount > 0)
                {
                    SqlCommand cmd = cona.CreateCommand();
                    // For the department "Sales" this produces "... AND [Sales]>0 ORDER BY
                    // [Sales]", so only selected fields appear, sorted by the number stored in
                    // that department's column.
                    cmd.CommandText = "select [字段名称],[列名],[统计] from gz_project_b where [所属模块]=@strProjectA AND " + quoteName(strDepartment) + ">0 ORDER BY " + quoteName(strDepartment);
                    cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                    // Fill opens the connection itself and closes it afterwards, which is why cona
                    // is never opened here.
                    SqlDataAdapter da = new SqlDataAdapter();
                    DataSet ds = new DataSet();
                    da.SelectCommand = cmd;
                    try
                    {
                        da.Fill(ds);
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("gz_projectB_DAO.cs selectField", ex.Message);
                        dsinfo.strException = "按模块、所属机构查询字段异常。";
                        return dsinfo;
                    }
                    dsinfo.ds = ds;
                }
                else //指定部门的字段数量为0则查询默认的字段列表
                {
                    // The fallback replaces dsinfo with the object from selectField_All, including
                    // any strException that method sets.
                    dsinfo = selectField_All(strProjectA);
                }
            }
            return dsinfo;

        }
        /// <summary>
        /// 根据列表查询对应的字段列表
        /// </summary>
        /// <param name="ds">列表数据集</param>
        /// <returns></returns>
        public datasetinfo selectField_ds(string strProjectA, DataSet ds)
        {
            // Takes a list of departments, one per row in column 0 of ds.Tables[0], and returns
            // the module's fields selected by any of them. ds must be non-null and hold at least
            // one table, or this throws before any try block.
            dsinfo = new datasetinfo();
            // Starts as false for an empty list, which sends an empty list straight to the
            // fallback and also keeps the code below from reading Rows[-1].
            bool boljud = ds.Tables[0].Rows.Count > 0;
            //判断列表中的部门在机构表中是否存在
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Every listed department is checked in order; the first error text is returned at
                // once, and the first department with columnscount 0 stops the loop.
                trinfo = publicclassDAO.selectproject("gz_project_b", ds.Tables[0].Rows[i][0].ToString());
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return dsinfo;
                }
                if (trinfo.columnscount == 0)
                {
                    // One department without a column is enough to drop the whole list and use the
                    // full module list instead.
                    boljud = false; break;
                }
            }
            if (boljud)
            {
                //构造查询条件
                StringBuilder str = new StringBuilder();
                // Joins all but the last department with " OR " and then adds the last one alone,
                // so the condition has no trailing OR; the rows "D1", "D2" give "[D1]>0 OR
                // [D2]>0".
                for (int i = 0; i < ds.Tables[0].Rows.Count - 1; i++)
                {
                    str.Append(quoteName(ds.Tables[0].Rows[i][0].ToString()) + ">0 OR ");
                }
                str.Append(quoteName(ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][0].ToString()) + ">0");
                using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
                {
                    SqlCommand cmd = cona.CreateCommand();
                    // The OR group is wrapped in parentheses so that AND binds to the whole group
                    // rather than to the first term. Rows are ordered by [序号], because the listed
                    // departments may hold different order numbers.
                    cmd.CommandText = "select [字段名称],[列名],[统计] from gz_project_b where [所属模块]=@strProjectA AND (" + str + ") ORDER BY [序号]";
                    cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                    SqlDataAdapter da = new SqlDataAdapter();
                    DataSet dsa = new DataSet();
                    da.SelectCommand = cmd;
                    try
                    {
                        da.Fill(dsa);
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("gz_projectB_DAO.cs selectField", ex.Message);
                        dsinfo.strException = "按模块及所属机构列表查询字段异常。";
                        return dsinfo;
                    }
                    dsinfo.ds = dsa;
                }
            }
            else //列表为空，或列表中部门有一个以上在机构表中不存在，则查询默认的字段
            {
                // Reached when the list is empty or any department failed the column check.
                dsinfo = selectField_All(strProjectA);
            }
            return dsinfo;
        }
        /// <summary>
        /// 指定的模块查询全部的字段列
        /// </summary>
        /// <param name="strProjectA">指定的模块</param>
        /// <returns></returns>
        public datasetinfo selectField_All(string strProjectA)
        {
            // Returns [字段名称], [列名] and [统计] for every row of the module ordered by [序号], whatever
            // the department columns hold. Three department-aware selects use it as their
            // fallback.
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select [字段名称],[列名],[统计] from gz_project_b where [所属模块]=@strProjectA " +
                    " ORDER BY [序号]";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs selectField_All", ex.Message);
                    dsinfo.strException = "按模块查询字段异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }
        /// <summary>
        /// Lists each distinct module name once; no ORDER BY is given, so the order is whatever SQL
        /// Server returns.
        /// </summary>
        public datasetinfo selectProjectA()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select distinct [所属模块] from gz_project_b ";
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs selectProjectA", ex.Message);
                    dsinfo.strException = "按模块查询字段名异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }
        /// <summary>
        /// 添加部门对应的字段列
        /// </summary>
        /// <param name="strDepartment"></param>
        /// <returns></returns>
        public transitinfo insDepartment(string strDepartment)
        {
            // Builds a column definition such as "[Sales]  int" and passes it with the bracketed
            // table name to publicclassDAO.insField. The int type is what lets the
            // department-aware queries compare the column with 0 and order by it.
            string strField = quoteName(strDepartment) + "  int";
            trinfo = publicclassDAO.insField("[gz_project_b]", strField);
            return trinfo;
        }
        /// <summary>
        /// 查询指定模块的字段列表
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectFieldList(string strProjectA)
        {
            // Returns every column of the module's rows, department columns included, ordered by
            // [序号].
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select * from gz_project_b where [所属模块]=@strProjectA " +
                    "ORDER BY [序号]";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs selectFieldList", ex.Message);
                    dsinfo.strException = "查询指定模块字段列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }
        /// <summary>
        /// 指定模块及机构查询选中的字段集
        /// </summary>
        /// <param name="strProjectA"></param>
        /// <param name="strDepartment"></param>
        /// <returns></returns>
        public datasetinfo selectFieldAndDepartment(string strProjectA, string strDepartment)
        {
            //此方法执行时，指定的机构必须存在
            dsinfo = new datasetinfo();
            //指定部门列数大于0则查询指定的模块、指定的部门
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                //判断指定的机构是否存在，
                trinfo = publicclassDAO.selectproject("gz_project_b", strDepartment);
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return dsinfo;
                }
                if (trinfo.columnscount > 0)
                {
                    SqlCommand cmd = cona.CreateCommand();
                    // Selected fields only, sorted by the order number stored in the department
                    // column, as in selectField.
                    cmd.CommandText = "select [字段名称],[列名] from gz_project_b where [所属模块]=@strProjectA AND " + quoteName(strDepartment) + ">0 ORDER BY " + quoteName(strDepartment);
                    cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                    SqlDataAdapter da = new SqlDataAdapter();
                    DataSet ds = new DataSet();
                    da.SelectCommand = cmd;
                    try
                    {
                        da.Fill(ds);
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("gz_projectB_DAO.cs selectField", ex.Message);
                        dsinfo.strException = "查询指定模块指定机构的选中的字段列表异常。";
                        return dsinfo;
                    }
                    dsinfo.ds = ds;
                }
                else
                {
                    // Falls back to the full module list when the department check reports
                    // columnscount 0.
                    dsinfo = selectField_All(strProjectA);
                }
            }
            return dsinfo;

        }
        /// <summary>
        /// 指定模块及机构查询没有选中的字段集
        /// </summary>
        /// <param name="strProjectA"></param>
        /// <param name="strDepartment"></param>
        /// <returns></returns>
        public datasetinfo NotselectFieldAndDepartment(string strProjectA, string strDepartment)
        {
            // Returns the [列名] values of the module's fields that the department has not selected.
            // Unlike the selected-field queries it does not check the department first, so a
            // missing column makes Fill fail, and the method reports that through strException.
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                // Only rows holding exactly 0 match; rows where the department column is NULL
                // match neither =0 nor >0, so they appear in neither the selected nor the
                // unselected list.
                cmd.CommandText = "select [列名] from gz_project_b where [所属模块]=@strProjectA AND " + quoteName(strDepartment) + "=0 ORDER BY [序号]";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    // ds is assigned inside the try, so after a failure dsinfo carries only the
                    // error text.
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs NotselectFieldAndDepartment", ex.Message);
                    dsinfo.strException = "查询指定模块指定机构字段列表异常";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        ///  指定模块下的字段是否存在
        /// </summary>
        /// <returns>1：字段已存在。</returns>
        public transitinfo selectFieldrows(string strProjectA, string strField)
        {
            // Sets rowscount to the number of rows in the module whose [字段名称] equals strField; 0
            // means the name is free, and any larger value means it is already used.
            trinfo = new transitinfo();

            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select count(*) from gz_project_b where [所属模块]=@strProjectA AND [字段名称]=@strField";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                cmd.Parameters.AddWithValue("@strField", strField);
                try
                {
                    //用此方法避免关闭已打开的连接
                    if (cona.State == ConnectionState.Closed)
                        cona.Open();
                    //如果有返回值则该模块以存在
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs selectFieldrows", ex.Message);
                    trinfo.strException = "查询指定模块下的字段是否存在异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 修改字段的原列名
        /// </summary>
        /// <param name="strId"></param>
        /// <returns></returns>
        public transitinfo updateField(string strId)
        {
            // Sets [列名] to "A" followed by the id on the row whose [序号] equals strId; for the id
            // "12" the value becomes "A12". insField stores the placeholder "A", selectFieldid
            // finds rows still holding it, and this method replaces it with a value built from the
            // row's own id.
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "UPDATE gz_project_b SET [列名]=@strTableFieldName WHERE [序号]= @nid ";
                cmd.Parameters.AddWithValue("@nid", strId);
                cmd.Parameters.AddWithValue("@strTableFieldName", "A" + strId);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    // rowsnum is 0 when no row has that [序号].
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs updateField", ex.Message);
                    trinfo.strException = "修改列名异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 删除Gz_Project_B表中的部门
        /// </summary>
        /// <param name="strDepartment"></param>
        /// <returns></returns>
        public transitinfo delField(string strDepartment)
        {
            // Passes the bracketed table name and the bracketed department name to
            // publicclassDAO.delField and returns its result unchanged.
            string strField = quoteName(strDepartment);
            trinfo = publicclassDAO.delField("[gz_project_b]", strField);
            return trinfo;
        }
        /// <summary>
        /// 删除指定的模块及对应的字段
        /// </summary>
        /// <param name="strProjectA"></param>
        /// <param name="strField"></param>
        /// <returns></returns>
        public transitinfo delField(string strProjectA, string strField)
        {
            // Deletes the rows of one module whose [字段名称] equals strField; rowsnum is the number
            // of rows removed, 0 if none matched.
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "DELETE  gz_project_b  WHERE [所属模块]= @strProjectA AND [字段名称] = @strField ";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                cmd.Parameters.AddWithValue("@strField", strField);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs delField", ex.Message);
                    trinfo.strException = "删除字段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 删除排旬模块下的所有数据
        /// </summary>
        /// <param name="strProjectA"></param>
        /// <returns></returns>
        public transitinfo delProjectA(string strProjectA)
        {
            // Deletes every row of the module in one statement; rowsnum reports how many were
            // removed.
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "DELETE  gz_project_b  WHERE [所属模块]= @strProjectA ";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs delProjectA", ex.Message);
                    trinfo. strException="删除数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 更新选中或没有选中的字段
        /// </summary>
        /// <param name="strProjectA"></param>
        /// <param name="strField"></param>
        /// <returns></returns>
        public transitinfo updataFieldAndDepartment(string strProjectA, string strField, string strDepartment, string strMarker)
        {
            // Writes strMarker into the department column for the module's rows whose [字段名称]
            // equals strField. SQL Server converts the string to the column's type, and a marker
            // that cannot be converted raises an error that ends up in strException.
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "UPDATE gz_project_b SET " + quoteName(strDepartment) + " =@strMarker WHERE [所属模块]= @strProjectA AND [字段名称] = @strField ";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                cmd.Parameters.AddWithValue("@strField", strField);
                cmd.Parameters.AddWithValue("@strMarker", strMarker);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    // The affected-row count is not recorded, so the returned trinfo cannot show
                    // whether any row matched.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs updataFieldAndDepartment", ex.Message);
                    trinfo. strException="更新字段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询指定模块的字段列表
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectFieldList_view(string strProjectA, string strDepartment)
        {
            // Returns [序号], [所属模块], [字段名称] and the department column for the module's selected
            // fields, ordered by the department's value. The department is not checked first, so a
            // missing column surfaces only as strException.
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select [序号],[所属模块],[字段名称]," + quoteName(strDepartment) + " from gz_project_b where [所属模块]=@strProjectA AND " + quoteName(strDepartment) + ">0 ORDER BY " + quoteName(strDepartment);
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs updataFieldAndDepartment", ex.Message);
                    dsinfo.strException = "查询指定模块的字段列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }
        
        /// <summary>
        /// 更新指定字段名称及统计状态
        /// </summary>
        /// <param name="strId"></param>
        /// <param name="strNewField"></param>
        /// <param name="strTongji"></param>
        /// <returns></returns>
        public transitinfo updateField(string strId, string strNewField, string strTongji)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                // Renames a field and sets its [统计] value for the row whose [序号] equals strId;
                // rowsnum is 0 when no row has that id.
                cmd.CommandText = "UPDATE gz_project_b SET [字段名称]=@strNewField,[统计]=@strTongji WHERE [序号]= @nid ";
                cmd.Parameters.AddWithValue("@nid", strId);
                cmd.Parameters.AddWithValue("@strNewField", strNewField);
                cmd.Parameters.AddWithValue("@strTongji", strTongji);
                if (cona.State == ConnectionState.Closed) cona.Open();
                try
                {
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs updateField", ex.Message);
                    trinfo.strException = "修改指定的字段名称异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询字段表
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectFieldid()
        {
            // Finds, across all modules, the rows whose [列名] is still the placeholder "A" that
            // insField writes, returning their [序号] and module so each can be renamed with
            // updateField(strId).
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select [序号],[所属模块] from gz_project_b where [列名]='A'";
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs selectFieldid", ex.Message);
                    dsinfo.strException ="查询字段列表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Returns [序号], [所属模块], [字段名称] and [统计] for every row of the module ordered by [序号],
        /// without regard to any department.
        /// </summary>
        public datasetinfo selectFieldList_view(string strProjectA)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select [序号],[所属模块],[字段名称],[统计] from gz_project_b where [所属模块]=@strProjectA ORDER BY [序号]";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs selectFieldList_view", ex.Message);
                    dsinfo.strException = "查询字段列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }
        /// <summary>
        /// 删除字段表指定的列
        /// </summary>
        /// <param name="strFielid"></param>
        /// <returns></returns>
        public transitinfo delFieldid(string strFielid)
        {
            // Deletes the single row whose [序号] equals strFielid; rowsnum is 0 when no row has
            // that id.
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "DELETE  gz_project_b  WHERE [序号]= @strFielid";
                cmd.Parameters.AddWithValue("@strFielid", strFielid);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs delField", ex.Message);
                    trinfo.strException = "删除字段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 根据字段的更新情况，修改选中的字段
        /// </summary>
        /// <param name="nFieldid">被修改字段的编号，根据此编号修改选中字段的状态</param>
        /// <param name="nFieldid_Depart">选中字段的编号做为条件查询</param>
        /// <param name="strDepartment">选中的部门</param>
        /// <returns></returns>
        public transitinfo updateFieldId(int nFieldid, int nFieldid_Depart, string strDepartment)
        {
            // Stores nFieldid_Depart in the department column of the row whose [序号] is nFieldid.
            // Because the selected-field queries keep values above 0 and sort by them, a value of
            // 3 places the row after rows holding 1 and 2, and a value of 0 unselects it.
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "UPDATE gz_project_b SET " + quoteName(strDepartment) + "=@nFieldid_Depart WHERE [序号]= @nFieldid ";
                cmd.Parameters.AddWithValue("@nFieldid", nFieldid);
                cmd.Parameters.AddWithValue("@nFieldid_Depart", nFieldid_Depart);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs updateFieldId", ex.Message);
                    trinfo.strException = "修改字段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 更新指定模块下，所有字段的选中状态
        /// </summary>
        /// <param name="strProjectA"></param>
        /// <param name="strDepartment"></param>
        /// <param name="strMarker"></param>
        /// <returns></returns>
        public transitinfo updataFieldAndDepartment(string strProjectA, string strDepartment, string strMarker)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                // Applies one marker to every row of the module for the department; a marker of
                // "0", for example, leaves every field of the module unselected for that
                // department. As in the four-argument overload, no row count is kept.
                cmd.CommandText = "UPDATE gz_project_b SET " + quoteName(strDepartment) + " =@strMarker WHERE [所属模块]= @strProjectA ";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                cmd.Parameters.AddWithValue("@strMarker", strMarker);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs updataFieldAndDepartment", ex.Message);
                    trinfo. strException= "更新所属机构字段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 添加字段
        /// </summary>
        /// <param name="strProjectA"></param>
        /// <param name="strField"></param>
        /// <returns></returns>
        public transitinfo insField(string strProjectA, string strField)
        {
            // Adds a field row for the module with [列名] set to the placeholder "A" and [统计] set to
            // "允许". The department columns are not set here, so a new field is not shown as
            // selected for any department.
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "INSERT INTO gz_project_b ([所属模块],[字段名称],[列名],[统计]) VALUES (@strProjectA,@strField,@strTableField,@strTongji)";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                cmd.Parameters.AddWithValue("@strField", strField);
                cmd.Parameters.AddWithValue("@strTableField", "A");
                cmd.Parameters.AddWithValue("@strTongji", "允许");
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectB_DAO.cs insField", ex.Message);
                    trinfo. strException="添加字段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 执行查询项目是否已查整
        /// </summary>
        internal datasetinfo selectField_Xiangme(string strProjectA, string strXiangmu)
        {
            // Returns every column of the module's rows whose [字段名称] equals strXiangmu; an empty
            // table means no such field exists. Being internal, it is callable only from this
            // assembly.
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select * from gz_project_b where [所属模块]=@strProjectA AND  [字段名称]=@strXiangmu ";
                cmd.Parameters.AddWithValue("@strProjectA", strProjectA);
                cmd.Parameters.AddWithValue("@strXiangmu", strXiangmu);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs selectField_Xiangme", ex.Message);
                    dsinfo.strException = "查询字段列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }

        public transitinfo updateProjectA(string strOldProjectA, string strNewProjectA)
        {
            // Moves every row from the old module name to the new one in one statement; rowsnum is
            // the number of rows moved. If the new name is already in use, the moved rows join
            // that module's rows.
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "UPDATE gz_project_b SET [所属模块]=@NewProjectA WHERE [所属模块]= @OldProjectA ";
                cmd.Parameters.AddWithValue("@OldProjectA", strOldProjectA);
                cmd.Parameters.AddWithValue("@NewProjectA", strNewProjectA);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {

                    exlog.insexception("gz_projectB_DAO.cs updateProjectA", ex.Message);
                    trinfo.strException = "修改模块名称异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
