/*
 * Reads and writes the per-project wage tables in SQL Server, where each wage item is a real
 * column whose stored name ("列名") is paired with a display name ("字段名称") by configuration rows
 * that gz_projectB_DAO returns. The query methods fetch those rows first, append each 列名 to a
 * fixed column list, fill a DataSet, and then rename the trailing columns to their display names,
 * so the configuration row order must match the select-list order. The upload methods go the other
 * way: they match sheet headers to display names and insert one row per sheet row, passing every
 * item value through configstringDAO.EncryDatasting. Every method opens its own connection from
 * the "lsstring" connection string, logs failures through exlog, and reports them through
 * strException on the returned transitinfo or datasetinfo. The dsinfo and trinfo fields are
 * replaced at the start of each call, so an instance only holds the latest result.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

using LS.Model;
using LS.DAL_SQL;

namespace GZ.DAL_SQL
{
    /// <summary>
    /// 工资条项目管理
    /// </summary>
    public class gz_wageDAO
    {
        /// <summary>
        /// Turns a project id (strProjectA) into the wage table name used by selectwageid,
        /// selectwageupid, selectwage and upload; its strException is checked before any SQL here
        /// runs.
        /// </summary>
        gz_projectDAO projectDAO = new gz_projectDAO();
        /// <summary>
        /// Supplies the wage item rows; each row's 列名, 字段名称 and 统计 values are read here, and the
        /// row order fixes the order of the item columns in every select list.
        /// </summary>
        gz_projectB_DAO projectB_DAO = new gz_projectB_DAO();
        /// <summary>
        /// dsinfo and trinfo are shared result holders; every public method assigns a fresh one
        /// before use, so nothing carries over from an earlier call.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Every catch block logs the exception message here under a method tag before setting a
        /// short user-facing strException.
        /// </summary>
        ls_exception exlog = new ls_exception();
        /// <summary>
        /// Provides three things: the connection string passed through Decryplssting, the key bytes
        /// from Decryppassting, and the EncryDatasting transform applied to every wage item value.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();

        /// <summary>
        /// The four fixed columns every wage table has. The first upload counts them when checking
        /// sheet width and inserts their values untransformed, while every other column is passed
        /// through EncryDatasting.
        /// </summary>
        string[] arrColumns = new string[] { "人员编号", "姓名", "所属机构", "日期" };

        /// <summary>
        /// Bracket-quotes a column name for SQL Server and doubles any closing bracket, so the name
        /// stays one identifier; "a]b" becomes "[a]]b]", and null becomes "[]".
        /// </summary>
        private static string QuoteColumn(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        #region 根据项目名查询存在及工资项目
        /// <summary>
        ///根据项目名查询存在及工资项目，根据columnscount判断statu=1 存在 0项目不存在，否则异常strException
        /// </summary>
        /// <param name="strTableName">工资项目集合表</param>
        /// <param name="strproject">项目名</param>
        public transitinfo selectconn(string strTableName, string strproject)
        {
            // A fresh result is made for each call; columnscount keeps its default unless the
            // column is found.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                // syscolumns lists columns by table id, so a returned name means strTableName
                // already has a column called strproject; OBJECT_ID gives NULL for an unknown
                // table, which simply finds no row.
                comm.CommandText = "SELECT name FROM syscolumns WHERE (id = OBJECT_ID(@table)) AND (name=@name)";
                comm.Parameters.AddWithValue("@table", strTableName ?? "");
                comm.Parameters.AddWithValue("@name", strproject ?? "");
                comm.CommandType = CommandType.Text;
                try
                {
                    // The connection was just created, so it is always closed here and this opens
                    // it once.
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // ExecuteScalar returns null when no row matches, which leaves columnscount
                    // untouched; a match sets it to 1.
                    if (comm.ExecuteScalar() != null)
                    {
                        trinfo.columnscount = 1;
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectconn", ex.Message);
                    trinfo.strException = "查询项目名称异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region 根据姓名工号机构时间判断工资
        /// <summary>
        /// 根据姓名工号机构时间判断工资，根据rowscount>0判断已经存在,0不存在，否则异常strException
        /// </summary>
        /// <param name="strStaff">员工工号或姓名</param>
        /// <param name="strDepartment">机构</param>
        /// <param name="nDateStar">起始日期</param>
        /// <param name="nDateEnd">终止日期</param>
        /// <param name="strTableName">工资表</param>
        public transitinfo selectconn(string strStaff, string strDepartment, int nDateStar, int nDateEnd, string strTableName)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                string strSQL = "";
                // The literal "所有" means all institutions and drops the [所属机构] filter; any other
                // value must equal [所属机构] exactly.
                if (strDepartment == "所有")
                {
                    // @staff matches either an exact [人员编号] or any [姓名] containing it, so an empty
                    // strStaff gives LIKE '%%' and matches every non-null name. The int dates are
                    // written into the text as quoted literals and bound [日期] inclusively at both
                    // ends.
                    strSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                }
                else
                {
                    strSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@dept AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                }
                // strTableName goes into the text as given, so callers pass the real table name
                // here rather than a project id.
                comm.CommandText = "select count(*) from " + strTableName + " where " + strSQL + "  ";
                // @dept is bound in both branches, even though the "所有" clause never references
                // it.
                comm.Parameters.AddWithValue("@staff", strStaff ?? "");
                comm.Parameters.AddWithValue("@dept", strDepartment ?? "");
                comm.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // count(*) always returns exactly one row, so rowscount is 0 when nothing
                    // matches and a positive value means matching records exist.
                    trinfo.rowscount = Convert.ToInt32(comm.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn", ex.Message);
                    trinfo.strException = "查询数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion 根据姓名工号机构时间判断工资

        #region 插入项目list增加一行
        /// <summary>
        /// 插入项目list增加一行，strException为null成功，否则异常
        /// </summary>
        /// <param name="strTableName">工资项目集合表</param>
        /// <param name="strproject">增加行名称</param>
        public transitinfo insproject(string strTableName, string strproject)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Adds a nullable varchar(50) column named strproject, so existing rows hold NULL
                // there until editAdddefault or an insert fills them. Adding a name that already
                // exists makes the ALTER fail, which sets strException.
                comm.CommandText = "alter table " + strTableName + " add " + QuoteColumn(strproject) + " varchar(50)";
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // On success strException stays null, which is the only success signal callers
                    // get from this method.
                    comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs insproject", ex.Message);
                    trinfo.strException = "插入项目异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion 插入项目list增加一行

        #region 根据序号查工资
        /// <summary>
        /// 根据序号查工资，strException为null成功，否则异常
        /// </summary>
        /// <param name="strProjectA">工资项目A表ID号</param>
        /// <param name="strStaff">人员编号</param>
        /// <param name="strId">工资ID</param>
        public datasetinfo selectwageid(string strProjectA, string strStaff, string strId)
        {
            dsinfo = new datasetinfo();
            // The raw id is kept here because strId is overwritten just below with WHERE-clause
            // text.
            string strIdValue = strId;
            // A blank id selects the staff member's newest record, ordered by [日期] then [序号]
            // descending; a given id selects that exact [序号]. Both queries below take TOP 1.
            if (string.IsNullOrWhiteSpace(strId))
            {
                strId = "[人员编号]=@staff order by [日期] desc ,[序号] desc";
            }
            else
            {
                strId = "[序号]=@id";
            }
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // strProjectA is a project id, resolved here into the wage table name used in both
                // selects.
                transitinfo tinfo = projectDAO.selectTableName(strProjectA);
                if (tinfo.strException != null)
                {
                    dsinfo.strException = tinfo.strException;
                    return dsinfo;
                }
                string strTable = tinfo.strTable;

                // The first query reads only the record's [所属机构], because the list of item columns
                // depends on the institution.
                SqlDataAdapter sda = new SqlDataAdapter("select TOP 1 [所属机构] from " + strTable + " where " + strId, conn);
                sda.SelectCommand.Parameters.AddWithValue("@staff", strStaff ?? "");
                // Both @staff and @id are bound on each adapter, since only one of them appears in
                // whichever WHERE clause was chosen.
                sda.SelectCommand.Parameters.AddWithValue("@id", strIdValue ?? "");
                DataSet ds = new DataSet();
                try
                {
                    // Fill opens and closes the connection by itself, which is why the adapter
                    // paths have no explicit Open.
                    sda.Fill(ds);
                    // If no record matches, dsinfo is returned with no DataSet and a null
                    // strException, so callers must check ds as well.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        string strField = ds.Tables[0].Rows[0][0].ToString();
                        // dsinfo is replaced by the item rows for that institution; its ds is
                        // swapped for the wage row further down.
                        dsinfo = projectB_DAO.selectField(strProjectA, strField);
                        if (dsinfo.strException != null)
                        {
                            return dsinfo;
                        }
                        ///动态获取实际工资项目
                        DataTable dt = dsinfo.ds.Tables[0];
                        StringBuilder sb = new StringBuilder();
                        for (int ik = 0; ik < dt.Rows.Count; ik++)
                        {
                            // Each 列名 is appended after a comma exactly as stored, so the select
                            // list gains one column per configured item, in configuration order.
                            sb.Append("," + dt.Rows[ik]["列名"].ToString());
                        }
                        // Five fixed columns come before the items, so item k lands at column
                        // index k + 5. With three items the table has columns 0 to 7, and the
                        // items sit at 5, 6 and 7.
                        SqlDataAdapter sda2 = new SqlDataAdapter("select TOP 1 [序号],[人员编号],[姓名],[所属机构],[日期] " + sb.ToString() + " from " + strTable + " where  " + strId, conn);
                        sda2.SelectCommand.Parameters.AddWithValue("@staff", strStaff ?? "");
                        sda2.SelectCommand.Parameters.AddWithValue("@id", strIdValue ?? "");
                        DataSet ds2 = new DataSet();
                        sda2.Fill(ds2);
                        for (int ik = 0; ik < dt.Rows.Count; ik++)
                        {
                            // Renames each item column from its stored 列名 to its 字段名称, so callers
                            // see display names.
                            ds2.Tables[0].Columns[ik + 5].ColumnName = dt.Rows[ik]["字段名称"].ToString();
                        }
                        // The final result carries the item rows' strException (null here)
                        // together with the single renamed wage row.
                        dsinfo.ds = ds2;
                    }
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectwage", ex.Message);
                    dsinfo.strException = "按序号工资记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion 根据序号查工资

        #region 工资表判断序号分页时上下一个id记录
        /// <summary>
        /// 工资表判断序号分页时上下一个id记录，strException为null成功，否则异常
        /// </summary>
        /// <param name="strProjectA">工资项目A表ID号</param>
        /// <param name="strStaff">人员编号</param>
        /// <param name="nId">当前序号</param>
        /// <param name="nDate">当前日期</param>
        public transitinfo selectwageupid(string strProjectA, string strStaff, int nId, int nDate)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // trinfo is replaced by the table-name lookup result; rowsnum and rowscount are
                // then written onto that same object.
                trinfo = projectDAO.selectTableName(strProjectA);
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return trinfo;
                }
                SqlCommand comm1 = conn.CreateCommand();
                // Previous record: the highest [序号] below nId on the same [日期] for this staff
                // member.
                comm1.CommandText = "select TOP 1 [序号]  from " + trinfo.strTable + " where [人员编号]=@staff AND [日期]=@nDate AND [序号]<@id  order by [日期] desc ,[序号] desc";
                comm1.Parameters.AddWithValue("@staff", strStaff ?? "");
                comm1.Parameters.AddWithValue("@id", nId);
                comm1.Parameters.AddWithValue("@nDate", nDate);
                SqlCommand comm1X = conn.CreateCommand();
                // Fallback previous record: the newest record on any earlier [日期], taking the
                // highest [序号] on that day.
                comm1X.CommandText = "select TOP 1 [序号]  from " + trinfo.strTable + " where [人员编号]=@staff AND [日期]<@nDate order by [日期] desc ,[序号] desc";
                comm1X.Parameters.AddWithValue("@staff", strStaff ?? "");
                comm1X.Parameters.AddWithValue("@id", nId);
                comm1X.Parameters.AddWithValue("@nDate", nDate);

                SqlCommand comm2 = conn.CreateCommand();
                // Next record: the lowest [序号] above nId on the same [日期].
                comm2.CommandText = "select TOP 1 [序号] from " + trinfo.strTable + " where [人员编号]=@staff AND [日期]=@nDate AND [序号]>@id order by [日期]  ,[序号] ";
                comm2.Parameters.AddWithValue("@staff", strStaff ?? "");
                comm2.Parameters.AddWithValue("@id", nId);
                comm2.Parameters.AddWithValue("@nDate", nDate);
                SqlCommand comm2X = conn.CreateCommand();
                // Fallback next record: the oldest record on any later [日期], taking the lowest
                // [序号] on that day.
                comm2X.CommandText = "select TOP 1 [序号] from " + trinfo.strTable + " where [人员编号]=@staff AND [日期]>@nDate order by [日期]  ,[序号] ";
                comm2X.Parameters.AddWithValue("@staff", strStaff ?? "");
                comm2X.Parameters.AddWithValue("@id", nId);
                comm2X.Parameters.AddWithValue("@nDate", nDate);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // Convert.ToString turns the null that ExecuteScalar gives for no row into an
                    // empty string, so the empty check detects a missing neighbour. rowsnum
                    // receives the previous id and rowscount the next id. Example: records on the
                    // same day with ids 4, 7 and 9, and nId 7, give rowsnum 4 and rowscount 9.
                    if ((Convert.ToString(comm1.ExecuteScalar()) != null) && (Convert.ToString(comm1.ExecuteScalar()) != ""))
                    { trinfo.rowsnum = Convert.ToInt32(comm1.ExecuteScalar().ToString()); }
                    else if ((Convert.ToString(comm1X.ExecuteScalar()) != null) && (Convert.ToString(comm1X.ExecuteScalar()) != ""))
                    { trinfo.rowsnum = Convert.ToInt32(comm1X.ExecuteScalar().ToString()); }

                    // If neither the same-day query nor the later-day query finds a row, rowscount
                    // keeps whatever value selectTableName returned; the same holds for rowsnum
                    // above.
                    if ((Convert.ToString(comm2.ExecuteScalar()) != null) && (Convert.ToString(comm2.ExecuteScalar()) != ""))
                    { trinfo.rowscount = Convert.ToInt32(comm2.ExecuteScalar().ToString()); }
                    else if ((Convert.ToString(comm2X.ExecuteScalar()) != null) && (Convert.ToString(comm2X.ExecuteScalar()) != ""))
                    { trinfo.rowscount = Convert.ToInt32(comm2X.ExecuteScalar().ToString()); }
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectwageupid", ex.Message);
                    trinfo.strException = "查询数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion 工资表判断序号分页时上下一个id记录

        #region 根据工号在所有机构查询工资表
        /// <summary>
        /// 查询工资，strException为null成功，否则异常
        /// </summary>
        /// <param name="strStaff">工号</param>
        /// <param name="nDateStar">起始日期</param>
        /// <param name="nDateEnd">终止日期</param>
        /// <param name="strProjectA">工资项目分表</param>
        public datasetinfo selectwage(string strStaff, int nDateStar, int nDateEnd, string strProjectA)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                transitinfo tinfo = projectDAO.selectTableName(strProjectA);
                if (tinfo.strException != null)
                {
                    dsinfo.strException = tinfo.strException;
                    return dsinfo;
                }
                string strTable = tinfo.strTable;

                // Only [人员编号] is matched here, with no name or institution filter, so records from
                // every institution in the date range come back.
                string strSQL = "([人员编号]=@staff AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                // The distinct institutions found in range decide which item configuration is
                // used.
                SqlDataAdapter sda = new SqlDataAdapter("select distinct  [所属机构] from " + strTable + " where " + strSQL, conn);
                sda.SelectCommand.Parameters.AddWithValue("@staff", strStaff ?? "");
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    // With no record in range, dsinfo is returned with no DataSet and no
                    // strException.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        datasetinfo dsinfox = new datasetinfo();
                        // A single institution uses that institution's item rows; with several,
                        // selectField_ds receives the whole DataSet of institutions instead.
                        if (ds.Tables[0].Rows.Count == 1)
                        {
                            dsinfox = projectB_DAO.selectField(strProjectA, ds.Tables[0].Rows[0][0].ToString());
                        }
                        else
                        {
                            dsinfox = projectB_DAO.selectField_ds(strProjectA, ds);
                        }
                        if (dsinfox.strException != null)
                        {
                            return dsinfox;
                        }

                        ///动态获取实际工资项目
                        DataTable dtc = new DataTable("dtc");
                        DataTable dt = dsinfox.ds.Tables[0];
                        StringBuilder sb = new StringBuilder();
                        for (int ik = 0; ik < dt.Rows.Count; ik++)
                        {
                            sb.Append("," + dt.Rows[ik]["列名"].ToString());
                            // dtc gets one column, named by 字段名称, for each item whose 统计 equals
                            // "允许", and it never gets rows; it travels as the second table of the
                            // result.
                            if (dsinfox.ds.Tables[0].Rows[ik]["统计"].ToString() == "允许")
                            {
                                dtc.Columns.Add(dsinfox.ds.Tables[0].Rows[ik]["字段名称"].ToString());
                            }
                        }
                        // Four fixed columns come before the items here (no [序号]), so item k is at
                        // index k + 4. Rows come newest [序号] first.
                        SqlDataAdapter sda2 = new SqlDataAdapter("select [人员编号],[姓名],[所属机构],[日期] " + sb.ToString() + " from " + strTable + " where " + strSQL + " order by [序号] desc", conn);
                        sda2.SelectCommand.Parameters.AddWithValue("@staff", strStaff ?? "");
                        DataSet ds2 = new DataSet();
                        sda2.Fill(ds2);
                        for (int ik = 0; ik < dt.Rows.Count; ik++)
                        {
                            ds2.Tables[0].Columns[ik + 4].ColumnName = dt.Rows[ik]["字段名称"].ToString();
                        }
                        // Tables[0] holds the wage rows under display names, and Tables[1] is the
                        // column-only dtc table.
                        ds2.Tables.Add(dtc);
                        dsinfo.ds = ds2;
                    }
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectwage", ex.Message);
                    dsinfo.strException = "查询工资表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion 根据工号在所有机构查询工资表

        #region 根据工号机构查询工资表，显示列名
        /// <summary>
        /// 查询工资，strException为null成功，否则异常
        /// </summary>
        /// <param name="strStaff">工号</param>
        /// <param name="strDepartment">机构</param>
        /// <param name="nDateStar">起始日期</param>
        /// <param name="nDateEnd">终止日期</param>
        /// <param name="strTableName">工资表</param>
        /// <param name="strProjectA">工资项目分表</param>
        public datasetinfo selectwage(string strStaff, string strDepartment, int nDateStar, int nDateEnd, string strTableName, string strProjectA)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                ///系统参数导出项目字段
                datasetinfo dsinfoP = new datasetinfo();
                // "所有" takes the item list from selectField_All and any other institution from its
                // own configuration; the same test chooses the WHERE clause below.
                if (strDepartment == "所有")
                {
                    dsinfoP = projectB_DAO.selectField_All(strProjectA);
                }
                else
                {
                    dsinfoP = projectB_DAO.selectField(strProjectA, strDepartment);
                }
                if (dsinfoP.strException != null)
                {
                    // A failed item lookup is returned as it is, carrying its own strException and
                    // no wage data.
                    return dsinfoP;
                }
                ///动态获取实际工资项目
                DataTable dtc = new DataTable("dtc");
                StringBuilder sb = new StringBuilder();
                // Builds the item select list and the dtc column set in one pass over the same
                // rows, so both follow configuration order.
                for (int i = 0; i < dsinfoP.ds.Tables[0].Rows.Count; i++)
                {
                    sb.Append("," + dsinfoP.ds.Tables[0].Rows[i]["列名"].ToString());
                    if (dsinfoP.ds.Tables[0].Rows[i]["统计"].ToString() == "允许")
                    {
                        dtc.Columns.Add(dsinfoP.ds.Tables[0].Rows[i]["字段名称"].ToString());
                    }
                }
                DataTable dt = dsinfoP.ds.Tables[0];

                string sSQL = "";
                if (strDepartment == "所有")
                {
                    sSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                }
                else
                {
                    sSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@dept AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                }
                // strTableName is used directly. Rows are ordered by [日期] then [序号], both
                // ascending.
                SqlDataAdapter sda = new SqlDataAdapter("select [人员编号],[姓名],[所属机构],[日期] " + sb.ToString() + " from " + strTableName + " where " + sSQL + " order by [日期],[序号] ", conn);
                sda.SelectCommand.Parameters.AddWithValue("@staff", strStaff ?? "");
                sda.SelectCommand.Parameters.AddWithValue("@dept", strDepartment ?? "");
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    // Item columns start after the four fixed ones, so with items A and B the
                    // renamed columns are indexes 4 and 5.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ds.Tables[0].Columns[i + 4].ColumnName = dt.Rows[i]["字段名称"].ToString();
                    }
                    // As in the other selects, Tables[1] is the empty dtc table listing the items
                    // marked "允许".
                    ds.Tables.Add(dtc);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectwage", ex.Message);
                    dsinfo.strException = "查询工资表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion 根据工号机构查询工资表，显示列名

        #region 根据工号机构查询员工
        /// <summary>
        /// 查询员工数据，strException为null成功，否则异常
        /// </summary>
        /// <param name="strStaff">工号</param>
        /// <param name="strDepartment">机构</param>
        /// <param name="nDateStar">起始日期</param>
        /// <param name="nDateEnd">终止日期</param>
        /// <param name="strTableName">工资表</param>
        /// <param name="strProjectA">工资项目分表</param>
        public datasetinfo selectwage_staff(string strStaff, string strDepartment, int nDateStar, int nDateEnd, string strTableName, string strProjectA)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strSQL = "";
                if (strDepartment == "所有")
                {
                    strSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                }
                else
                {
                    strSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@dept AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                }
                // Returns each matching pair of [人员编号] and [姓名] once, sorted by [人员编号]; a person
                // whose name differs between records appears once per distinct name.
                SqlDataAdapter sda = new SqlDataAdapter("select distinct [人员编号],[姓名] from " + strTableName + " where " + strSQL + " order by [人员编号] ", conn);
                sda.SelectCommand.Parameters.AddWithValue("@staff", strStaff ?? "");
                sda.SelectCommand.Parameters.AddWithValue("@dept", strDepartment ?? "");
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    // dsinfo.ds is set even when nothing matches, giving an empty table rather
                    // than no DataSet.
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectwage_staff", ex.Message);
                    dsinfo.strException = "查询员工数据异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion 根据工号机构查询员工

        #region 根据姓名工号机构时间查找记录的工资
        /// <summary>
        /// 查询工资，strException为null成功，否则异常
        /// </summary>
        /// <param name="nStar">记录起始编号</param>
        /// <param name="Record_Per_Page">记录数</param>
        /// <param name="strStaff">工号</param>
        /// <param name="strDepartment">机构</param>
        /// <param name="nDateStar">起始日期</param>
        /// <param name="nDateEnd">终止日期</param>
        /// <param name="strTableName">工资表</param>
        /// <param name="strProjectA">工资项目分表</param>
        public datasetinfo selectwage(int nStar, int Record_Per_Page, string strStaff, string strDepartment, int nDateStar, int nDateEnd, string strTableName, string strProjectA)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                try
                {
                    datasetinfo dsinfoP = new datasetinfo();
                    // The item list depends on the institution, or on all institutions for "所有",
                    // exactly as in the unpaged selectwage.
                    if (strDepartment == "所有")
                    {
                        dsinfoP = projectB_DAO.selectField_All(strProjectA);
                    }
                    else
                    {
                        dsinfoP = projectB_DAO.selectField(strProjectA, strDepartment);
                    }
                    if (dsinfoP.strException != null)
                    {
                        return dsinfoP;
                    }
                    ///动态获取实际工资项目
                    DataTable dtc = new DataTable("dtc");
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < dsinfoP.ds.Tables[0].Rows.Count; i++)
                    {
                        sb.Append("," + dsinfoP.ds.Tables[0].Rows[i]["列名"].ToString());
                        if (dsinfoP.ds.Tables[0].Rows[i]["统计"].ToString() == "允许")
                        {
                            dtc.Columns.Add(dsinfoP.ds.Tables[0].Rows[i]["字段名称"].ToString());
                        }
                    }
                    DataTable dt = dsinfoP.ds.Tables[0];

                    string strSQL = "";
                    if (strDepartment == "所有")
                    {
                        strSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                    }
                    else
                    {
                        strSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@dept AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                    }
                    // Skip-and-take paging: the inner TOP nStar picks the newest nStar ids
                    // matching the same filter, and the outer TOP Record_Per_Page takes the
                    // next-newest records not among them. Example: nStar 20 and Record_Per_Page 10
                    // return the 21st to 30th newest records, while nStar 0 makes the inner set
                    // empty and returns the first page.
                    SqlDataAdapter sda = new SqlDataAdapter("select TOP " + Record_Per_Page.ToString() + " [序号],[人员编号],[姓名],[所属机构],[日期] " + sb.ToString() + " from " + strTableName + " where " + strSQL + "  AND ( [序号] not in (select TOP " + nStar.ToString() + " [序号] from " + strTableName + " where " + strSQL + " Order by [序号] desc)) order by [序号] desc", conn);
                    sda.SelectCommand.Parameters.AddWithValue("@staff", strStaff ?? "");
                    sda.SelectCommand.Parameters.AddWithValue("@dept", strDepartment ?? "");
                    DataSet ds = new DataSet();
                    sda.Fill(ds);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // This select has five fixed columns, including [序号], so items start at
                        // index 5.
                        ds.Tables[0].Columns[i + 5].ColumnName = dt.Rows[i]["字段名称"].ToString();
                    }
                    ds.Tables.Add(dtc);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectwage", ex.Message);
                    dsinfo.strException = "查询工资异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion 根据姓名工号机构时间查找记录的工资

        #region 根据EXCEL文件及导出模块名称上传EXCEL工资入库
        /// <summary>
        /// 上传EXCEL工资入库，strException为null成功，否则异常
        /// </summary>
        /// <param name="ds">EXCEL工作表的DATASET;</param> 
        /// <param name="strDepartment">机构;</param> 
        /// <param name="strProjectA">工资项目表名称;</param>
        public datasetinfo upload(DataSet ds, string strDepartment, string strProjectA)
        {
            dsinfo = new datasetinfo();
            // Counts successfully inserted rows; it is returned as dsrowscount.
            int ncount = 0;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The wage table and its item configuration are both resolved before any sheet row
                // is read.
                transitinfo tinfo = projectDAO.selectTableName(strProjectA);
                if (tinfo.strException != null)
                {
                    dsinfo.strException = tinfo.strException;
                    return dsinfo;
                }
                string strTable = tinfo.strTable;
                ///系统参数导出项目字段
                datasetinfo dsinfoP = projectB_DAO.selectField(strProjectA, strDepartment);
                if (dsinfoP.strException != null)
                {
                    return dsinfoP;
                }
                ///列名不一致不上传
                if (ds.Tables[0].Columns.Count != dsinfoP.ds.Tables[0].Rows.Count + arrColumns.Length)
                {
                    dsinfo.strException = "EXCEL表或系统设置项目有误。";
                    return dsinfo;
                }
                StringBuilder sbColumn = new StringBuilder();
                ///上传之前进行项目是否一致判断
                for (int ik = 0; ik < ds.Tables[0].Columns.Count; ik++)
                {
                    switch (ds.Tables[0].Columns[ik].ColumnName)
                    {
                        case "人员编号":
                            sbColumn.Append(",[人员编号]");
                            break;
                        case "姓名":
                            sbColumn.Append(",[姓名]");
                            break;
                        case "所属机构":
                            sbColumn.Append(",[所属机构]");
                            break;
                        case "日期":
                            sbColumn.Append(",[日期]");
                            break;

                        default:
                            bool bColumn = false;
                            for (int nk = 0; nk < dsinfoP.ds.Tables[0].Rows.Count; nk++)
                            {
                                if (ds.Tables[0].Columns[ik].ColumnName == dsinfoP.ds.Tables[0].Rows[nk]["字段名称"].ToString())
                                {
                                    // A sheet header that matches a 字段名称 is written as its stored
                                    // 列名, bracket-quoted.
                                    sbColumn.Append("," + QuoteColumn(dsinfoP.ds.Tables[0].Rows[nk]["列名"].ToString()));
                                    bColumn = true;
                                    break;
                                }
                            }
                            // A header that is neither fixed nor configured stops the upload
                            // before any insert, with strException set to an empty string rather
                            // than left null.
                            if (!bColumn)
                            {
                                dsinfo.strException = "";
                                return dsinfo;
                            }
                            break;
                    }
                }

                // The key bytes are fetched once and reused for every value in every row.
                byte[] bkey = configstringDAO.Decryppassting();
                for (int ik = 0; ik < ds.Tables[0].Rows.Count; ik++)
                {
                    StringBuilder sbvalue = new StringBuilder();
                    SqlCommand comm = conn.CreateCommand();
                    // Parameter names come from the column index (@p0, @p1 and so on), matching
                    // the order of sbColumn.
                    for (int ikcol = 0; ikcol < ds.Tables[0].Columns.Count; ikcol++)
                    {
                        // The four fixed columns are stored as text exactly as in the sheet; every
                        // item value first goes through EncryDatasting with bkey.
                        if (arrColumns.Contains(ds.Tables[0].Columns[ikcol].ColumnName))
                        {
                            sbvalue.Append(",@p" + ikcol.ToString());
                            comm.Parameters.AddWithValue("@p" + ikcol.ToString(), ds.Tables[0].Rows[ik][ikcol].ToString());
                        }
                        else
                        {
                            sbvalue.Append(",@p" + ikcol.ToString());
                            comm.Parameters.AddWithValue("@p" + ikcol.ToString(), configstringDAO.EncryDatasting(ds.Tables[0].Rows[ik][ikcol].ToString(), bkey));
                        }
                    }
                    // TrimStart removes the leading comma that both builders add before their
                    // first entry.
                    comm.CommandText = "insert into " + strTable + " ( " + sbColumn.ToString().TrimStart(',') + ") values(" + sbvalue.ToString().TrimStart(',') + ")";
                    try
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        comm.ExecuteNonQuery();
                        ncount++;
                        // A successful row is deleted and accepted, which removes it from Rows, so
                        // ik-- keeps the loop on the row that slid into this index. Example: with
                        // three rows where only the second fails, the first is removed, the
                        // failing row stays at index 0 and is passed over, and the third is
                        // removed, leaving only the failed row.
                        ds.Tables[0].Rows[ik].Delete();
                        ds.Tables[0].Rows[ik].AcceptChanges();
                        ik--;
                    }
                    catch (Exception ex)
                    {
                        // A failed row is logged and left in the table, and the loop moves on, so
                        // one bad row does not stop the rest.
                        exlog.insexception("gz_wageDAO.cs upload", ex.Message);
                    }
                }
                // The returned DataSet holds only the rows that failed to insert, and dsrowscount
                // holds how many went in.
                dsinfo.ds = ds;
                dsinfo.dsrowscount = ncount;
            }
            return dsinfo;
        }
        #endregion 根据EXCEL文件及导出模块名称上传EXCEL工资入库

        #region 某一项目对工资表进行新增数据默认
        /// <summary>
        /// 某一项目对工资表进行新增数据默认，strException为null成功，否则异常
        /// </summary>
        /// <param name="strTableName">工资项目集合表名称</param>
        /// <param name="strproject">项目名字</param> 
        public transitinfo editAdddefault(string strTableName, string strproject)
        {
            trinfo = new transitinfo();
            // The value "0" is transformed once with the same key that upload uses, so the default
            // is stored in the same form as an uploaded item value.
            byte[] bkey = configstringDAO.Decryppassting();
            string strdefault = configstringDAO.EncryDatasting("0", bkey);
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // There is no WHERE clause, so every row of strTableName gets the default in
                // column strproject, overwriting whatever it held.
                comm.CommandText = "UPDATE " + strTableName + " SET " + QuoteColumn(strproject) + " =@default";
                comm.Parameters.AddWithValue("@default", strdefault);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs editAdddefault", ex.Message);
                    trinfo.strException = "填充数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion 某一项目对工资表进行新增数据默认

        #region 根据日期删除指定的记录
        /// <summary>
        /// 根据日期删除指定的记录,strException为null成功，否则异常
        /// </summary>
        /// <param name="strTable">工资表</param>
        /// <param name="nDate">日期</param>
        public transitinfo delData(string strTable, int nDate)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Removes every record dated on or before nDate, not just that day; rowsnum
                // returns how many rows were removed.
                comm.CommandText = "DELETE " + strTable + "  where [日期]<=@nDate ";
                comm.Parameters.AddWithValue("@nDate", nDate);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs delData", ex.Message);
                    trinfo.strException = "删除数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion 根据日期删除指定的记录

        #region 根据ID删除指定的记录
        /// <summary>
        /// 根据ID删除指定的记录,strException为null成功，否则异常
        /// </summary>
        /// <param name="strTable">工资表</param>
        /// <param name="strId">ID</param>
        public transitinfo delDataId(string strTable, string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Deletes by [序号]; rowsnum is 0 when no record has that value.
                comm.CommandText = "DELETE " + strTable + "  where [序号]=@id ";
                comm.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // ExecuteNonQuery returns the affected row count, which is passed back as
                    // rowsnum.
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs delDataId", ex.Message);
                    trinfo.strException = "删除数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion 根据ID删除指定的记录

        #region 删除项目list减少一行
        /// <summary>
        /// 删除项目list减少一行，strException为null成功，否则异常
        /// </summary>
        /// <param name="strTableName">工资项目集合表</param>
        /// <param name="strProject">删除减少行名称</param>
        public transitinfo delproject(string strTableName, string strProject)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Dropping the column removes that item's values from every row; the ALTER fails
                // and strException is set if the column does not exist.
                comm.CommandText = "alter table " + strTableName + " drop column " + QuoteColumn(strProject) + " ";
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs delproject", ex.Message);
                    trinfo.strException = "删除项目异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion 删除项目list减少一行

        #region 根据工号机构查询工资表，显示列名及指定实际工资项目
        /// <summary>
        /// 查询工资，strException为null成功，否则异常
        /// </summary>
        /// <param name="strStaff">工号</param>
        /// <param name="strDepartment">机构</param>
        /// <param name="nDateStar">起始日期</param>
        /// <param name="nDateEnd">终止日期</param>
        /// <param name="strTableName">工资表</param>
        /// <param name="strProjectA">工资项目分表</param>
        /// <param name="strXiangmu">指定的项目列名</param>
        public datasetinfo selectwage(string strStaff, string strDepartment, int nDateStar, int nDateEnd, string strTableName, string strProjectA, string strXiangmu)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                ///系统参数导出项目字段
                datasetinfo dsinfoP = projectB_DAO.selectField_Xiangme(strProjectA, strXiangmu);
                if (dsinfoP.strException != null)
                {
                    return dsinfoP;
                }
                // Rows[0] is read without a count check, so the lookup must return at least one
                // row.
                string strXiangmuColumnName = dsinfoP.ds.Tables[0].Rows[0]["列名"].ToString();
                string sSQL = "";
                if (strDepartment == "所有")
                {
                    sSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                }
                else
                {
                    sSQL = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@dept AND [日期]>='" + nDateStar.ToString() + "' AND [日期]<='" + nDateEnd.ToString() + "')";
                }
                // Two fixed columns come before the single item, so it is column 2, which is
                // renamed below to strXiangmu.
                SqlDataAdapter sda = new SqlDataAdapter("select [人员编号],[姓名]," + strXiangmuColumnName + " from " + strTableName + " where " + sSQL + " order by [日期],[序号] ", conn);
                sda.SelectCommand.Parameters.AddWithValue("@staff", strStaff ?? "");
                sda.SelectCommand.Parameters.AddWithValue("@dept", strDepartment ?? "");
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    ds.Tables[0].Columns[2].ColumnName = strXiangmu;
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs selectwage", ex.Message);
                    dsinfo.strException = "查询工资表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion 根据工号机构查询工资表，显示列名及指定实际工资项目

        #region 根据EXCEL文件及导出项目名称列表上传EXCEL工资入库
        /// <summary>
        /// 上传EXCEL工资入库，strException为null成功，否则异常
        /// </summary>
        /// <param name="ds">EXCEL工作表的DATASET;</param> 
        /// <param name="strDepartment">机构;</param> 
        /// <param name="strProjectA">工资项目表名称;</param>
        /// <param name="strSQL">已导出项目名称列表</param>
        public datasetinfo upload(DataSet ds, string strDepartment, string strProjectA, string strSQL)
        {
            dsinfo = new datasetinfo();
            int ncount = 0;
            // strSQL is a comma-separated list of sheet headers to import, not SQL text; it is
            // expected to hold "人员编号" plus one display name per configured item.
            string[] arrSQL = strSQL.Split(',');
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                trinfo = projectDAO.selectTableName(strProjectA);
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return dsinfo;
                }
                string strTable = trinfo.strTable;
                ///系统参数导出项目字段
                datasetinfo dsinfoP = projectB_DAO.selectField(strProjectA, strDepartment);
                if (dsinfoP.strException != null)
                {
                    return dsinfoP;
                }
                ///列名不一致不上传
                if (arrSQL.Length != dsinfoP.ds.Tables[0].Rows.Count + 1)
                {
                    dsinfo.strException = "导入数据项目有误。";
                    return dsinfo;
                }
                StringBuilder sbColumn = new StringBuilder();
                // The four fixed columns always come first, and item columns are appended in list
                // order.
                sbColumn.Append("[人员编号],[姓名],[所属机构],[日期]");
                ///上传之前进行项目是否一致判断
                for (int ik = 0; ik < arrSQL.Length; ik++)
                {
                    // 人员编号 is skipped because it is already in the fixed part; every other entry
                    // must match a 字段名称, or the upload stops before inserting anything.
                    if (arrSQL[ik] != "人员编号")
                    {
                        bool bColumn = false;
                        for (int nk = 0; nk < dsinfoP.ds.Tables[0].Rows.Count; nk++)
                        {
                            if (arrSQL[ik] == dsinfoP.ds.Tables[0].Rows[nk]["字段名称"].ToString())
                            {
                                sbColumn.Append("," + QuoteColumn(dsinfoP.ds.Tables[0].Rows[nk]["列名"].ToString()));
                                bColumn = true;
                                break;
                            }
                        }
                        if (!bColumn)
                        {
                            dsinfo.strException = "读取工资项目异常。";
                            return dsinfo;
                        }
                    }
                }
                byte[] bkey = configstringDAO.Decryppassting();
                // Each sheet row becomes its own INSERT on the shared connection, which is opened
                // at most once.
                for (int ik = 0; ik < ds.Tables[0].Rows.Count; ik++)
                {
                    StringBuilder sbvalue = new StringBuilder();
                    SqlCommand comm = conn.CreateCommand();
                    // The fixed values are read by header name, so the sheet needs columns named
                    // 人员编号, 姓名, 所属机构 and 日期, even though only 人员编号 appears in strSQL.
                    sbvalue.Append("@staff");
                    comm.Parameters.AddWithValue("@staff", ds.Tables[0].Rows[ik]["人员编号"].ToString());
                    sbvalue.Append(",@name");
                    comm.Parameters.AddWithValue("@name", ds.Tables[0].Rows[ik]["姓名"].ToString());
                    sbvalue.Append(",@dept");
                    comm.Parameters.AddWithValue("@dept", ds.Tables[0].Rows[ik]["所属机构"].ToString());
                    sbvalue.Append(",@date");
                    comm.Parameters.AddWithValue("@date", ds.Tables[0].Rows[ik]["日期"].ToString());
                    for (int ikcol = 0; ikcol < arrSQL.Length; ikcol++)
                    {
                        if (arrSQL[ikcol] != "人员编号")
                        {
                            // Parameter names use the list index, so the skipped 人员编号 entry leaves
                            // a gap in the numbering (for example @p1 and @p2 when it is at index
                            // 0); placeholder and parameter still match by name.
                            sbvalue.Append(",@p" + ikcol.ToString());
                            // Each item value is read by its header name from the list and then
                            // transformed with bkey before binding.
                            comm.Parameters.AddWithValue("@p" + ikcol.ToString(), configstringDAO.EncryDatasting(ds.Tables[0].Rows[ik][arrSQL[ikcol]].ToString(), bkey));
                        }
                    }
                    comm.CommandText = "insert into " + strTable + " ( " + sbColumn.ToString() + ") values(" + sbvalue.ToString() + ")";
                    try
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        comm.ExecuteNonQuery();
                        ncount++;
                        // As in the other upload, inserted rows leave the table and ik-- revisits
                        // the index, so only failed rows remain in the returned DataSet.
                        ds.Tables[0].Rows[ik].Delete();
                        ds.Tables[0].Rows[ik].AcceptChanges();
                        ik--;
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("gz_wageDAO.cs upload", ex.Message);
                    }
                }
                dsinfo.ds = ds;
                dsinfo.dsrowscount = ncount;
            }
            return dsinfo;
        }
        #endregion 根据EXCEL文件及导出项目名称列表上传EXCEL工资入库

        #region 根据日期删除指定的记录
        /// <summary>
        /// 根据日期删除指定日期的记录,strException为null成功，否则异常
        /// </summary>
        /// <param name="strTable">工资表</param>
        /// <param name="nDate">日期</param>
        public transitinfo delDataDate(string strTable, int nDate)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Matches one exact [日期] value, unlike delData, which removes everything up to and
                // including the date.
                comm.CommandText = "DELETE " + strTable + "  where [日期]=@nDate ";
                comm.Parameters.AddWithValue("@nDate", nDate);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs delDataDate", ex.Message);
                    trinfo.strException = "删除数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        #region 根据日期删除指定的记录范围
        /// <summary>
        /// 根据日期删除指定的记录范围,strException为null成功，否则异常
        /// </summary>
        /// <param name="strTable">工资表</param>
        /// <param name="nDate1">起始日期</param>
        /// <param name="nDate2">结束日期</param>
        public transitinfo delDataDate(string strTable, int nDate1,int nDate2)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Both bounds are inclusive; if nDate1 is greater than nDate2, nothing matches and
                // rowsnum is 0.
                comm.CommandText = "DELETE " + strTable + "  where [日期]>=@nDate1 AND [日期]<=@nDate2  ";
                comm.Parameters.AddWithValue("@nDate1", nDate1);
                comm.Parameters.AddWithValue("@nDate2", nDate2);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_wageDAO.cs delDataDate", ex.Message);
                    trinfo.strException = "删除数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion 根据日期删除指定的记录范围


        #endregion 根据日期删除指定的记录


    }
}
