/*
 * Manages dc_title rows, each holding a title, remarks, a start and end datetime, a state text and
 * a range. Lookups are offered by state and range, by exact title and dates, by id and by year.
 * Every method opens its own connection from the decrypted "lsstring" string and runs one
 * parameterized statement. Queries return a datasetinfo whose ds holds the result, and writes
 * return a transitinfo with the affected row count. A database failure is logged through
 * ls_exception and becomes a fixed strException text, with ds or rowsnum left unset. Inserted rows
 * get a fixed state that the EditTitle overloads can later overwrite.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Configuration;
using LS.DAL_SQL;
using LS.Model;

namespace DC.DAL_SQL
{
    /// <summary>
    /// 问答标题类
    /// </summary>
    public class dc_titleDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Each write method replaces this with a new instance and returns it, so the caller's
        /// object is the one kept here until the next write.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Each query method replaces this with a new instance and returns it in the same way.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// 添加一个标题
        /// </summary>
        public LS.Model.transitinfo Addtitle(string strTitle, string strRemarks, DateTime dStart, DateTime dEnd, string strRange)
        {
            trinfo = new transitinfo();
            // The connection string is resolved outside the try block, so a config or decryption
            // failure propagates to the caller instead of being logged.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO dc_title (title,remarks,datestart,dateend,state,range)" +
                    "VALUES (@title,@remarks,@datestart,@dateend,@state,@range)";
                cmd.Parameters.AddWithValue("@title", strTitle);
                cmd.Parameters.AddWithValue("@remarks", strRemarks);
                // DateTime arguments are sent as datetime parameters, so the time part is stored
                // along with the date.
                cmd.Parameters.AddWithValue("@datestart", dStart);
                cmd.Parameters.AddWithValue("@dateend", dEnd);
                // The state is not taken from the caller: every inserted title gets this fixed
                // text, and selectTitle(strState, strRange) finds the new row only when called
                // with the same text.
                cmd.Parameters.AddWithValue("@state", "关闭");
                cmd.Parameters.AddWithValue("@range", strRange);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    // ExecuteNonQuery needs the connection opened just above, unlike the
                    // Fill-based queries.
                    trinfo.rowsnum = cmd.ExecuteNonQuery(); //返回插入记录的条数
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs Addtitle", ex.Message);
                    trinfo.strException = "添加一个调查项目异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询调查项目列表
        /// </summary>
        public LS.Model.datasetinfo selectTitle()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The adapter is built straight from the SQL text and the connection, so no
                // command object is needed; every column of every row is returned, in no stated
                // order.
                SqlDataAdapter da = new SqlDataAdapter("select * from dc_Title", conn);
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs selectTitle", ex.Message);
                    dsinfo.strException = "查询项目列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询问卷年限
        /// </summary>
        public LS.Model.datasetinfo selectTitleyear()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Returns a single column named year, listing each distinct start year once, with
                // the highest year first.
                SqlDataAdapter da = new SqlDataAdapter("select distinct DATEPART(YEAR ,datestart) as year from dc_title order by year desc", conn);
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    // Logged under the selectTitle tag, which the other list queries also use.
                    exlog.insexception("dc_titleDAO.cs selectTitle", ex.Message);
                    dsinfo.strException = "查询项目列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询调查项目列表
        /// </summary>
        public LS.Model.datasetinfo selectTitle(string strState, string strRange)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Both filters are exact matches. A null argument would leave its parameter
                // without a value, which makes Fill throw and sends the method down the
                // strException path.
                cmd.CommandText = "select * from dc_Title where state =@state AND range=@range";
                cmd.Parameters.AddWithValue("@state", strState);
                cmd.Parameters.AddWithValue("@range", strRange);

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs selectTitle", ex.Message);
                    dsinfo.strException = "查询模块列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询调查项目列表
        /// </summary>
        public LS.Model.datasetinfo selectTitle(string strTitle, DateTime dtDatestart, DateTime dtDateend)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // datestart and dateend must equal the stored values exactly, time part included.
                // To find a row added by Addtitle, a caller must pass the same DateTime values it
                // inserted.
                cmd.CommandText = "select * from dc_Title where title =@title AND datestart=@datestart AND dateend=@dateend";
                cmd.Parameters.AddWithValue("@title", strTitle);
                cmd.Parameters.AddWithValue("@datestart", dtDatestart);
                cmd.Parameters.AddWithValue("@dateend", dtDateend);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs selectTitle", ex.Message);
                    dsinfo.strException = "查询模块列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }

        /// <summary>
        /// 按年份查询当前问卷
        /// </summary>
        public LS.Model.datasetinfo selectTitle01(string strState, string strYear)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // CONVERT style 21 renders datestart as yyyy-mm-dd hh:mi:ss.mmm, and the pattern
                // is @year followed by %, so this is a prefix match. A four-digit year selects
                // that year's rows, and appending -mm narrows the match to one month. The newest
                // ids come first.
                SqlDataAdapter da = new SqlDataAdapter("select * from dc_title where state=@state AND ( CONVERT (varchar,datestart,21) like @year + '%' )order by id desc", conn);
                // A null state becomes DBNull so the parameter is always supplied. Under default
                // ANSI null handling, state = NULL is never true, so such a call returns no rows.
                da.SelectCommand.Parameters.AddWithValue("@state", (object)strState ?? DBNull.Value);
                // A null year becomes the empty string, which turns the pattern into just %; that
                // matches every row whose datestart is not null.
                da.SelectCommand.Parameters.AddWithValue("@year", strYear ?? string.Empty);
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    // This method and the two lookups after it log under the same tag, so the tag
                    // alone does not tell them apart.
                    exlog.insexception("dc_titleDAO.cs selectTitle_beforend", ex.Message);
                    dsinfo.strException = "查询项目列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }
        /// <summary>
        /// 根据调查ID查询列表
        /// </summary>
        public LS.Model.datasetinfo selectTitle_id(string strId)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter da = new SqlDataAdapter("select * from dc_Title where id=@id", conn);
                // A null id becomes the empty string, so the parameter always has a value and the
                // query runs rather than failing on a missing parameter.
                da.SelectCommand.Parameters.AddWithValue("@id", strId ?? string.Empty);
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs selectTitle_beforend", ex.Message);
                    dsinfo.strException = "查询项目列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }

        /// <summary>
        /// 根据年份查询列表
        /// </summary>
        public LS.Model.datasetinfo selectTitle_year(string strYear)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Uses the same prefix match on the style-21 text as selectTitle01, but without
                // the state filter, so rows of every state are returned, newest id first.
                SqlDataAdapter da = new SqlDataAdapter("select * from dc_title where CONVERT (varchar,datestart,21) like @year + '%' order by id desc", conn);
                da.SelectCommand.Parameters.AddWithValue("@year", strYear ?? string.Empty);
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs selectTitle_beforend", ex.Message);
                    dsinfo.strException = "查询项目列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }
        /// <summary>
        /// 删除标题
        /// </summary>
        public LS.Model.transitinfo delTitle(string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // This statement touches only dc_title; rows in dc_project or dc_runtime are not
                // affected by it.
                cmd.CommandText = "DELETE dc_title where id=@id";
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    // rowsnum is 0 when no row had that id, and the call still reports success.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs delTitle", ex.Message);
                    trinfo.strException = "删除调查项目异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改标题
        /// </summary>
        public transitinfo EditTitle(string strTitle, string strRemarks, DateTime dStart, DateTime dEnd, string strState, string strRange, string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Overwrites every editable column, state included, so a caller that only wants to
                // change the text must pass the current state to keep it. id is used solely to
                // select the row.
                cmd.CommandText = "UPDATE dc_title SET title=@title,remarks=@remarks,datestart=@datestart,dateend=@dateend,state=@state,range=@range WhERE id=@id";
                cmd.Parameters.AddWithValue("@title", strTitle);
                cmd.Parameters.AddWithValue("@remarks", strRemarks);
                cmd.Parameters.AddWithValue("@datestart", dStart);
                cmd.Parameters.AddWithValue("@dateend", dEnd);
                cmd.Parameters.AddWithValue("@state", strState);
                cmd.Parameters.AddWithValue("@range", strRange);
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    // A result of 0 means no row with that id exists, and no error is raised.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs EditTitle", ex.Message);
                    trinfo.strException = "修改调查项目异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 修改标题2
        /// </summary>
        public transitinfo EditTitle(string strState, string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Changes the state alone, leaving the title, remarks, dates and range as they
                // are; this is how a row leaves the fixed state that Addtitle gives it.
                cmd.CommandText = "UPDATE dc_title SET state=@state WhERE id=@id";
                cmd.Parameters.AddWithValue("@state", strState);
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    // rowsnum is 0 when no row has that id, so callers can tell a missed update
                    // from a successful one.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_titleDAO.cs EditTitle", ex.Message);
                    trinfo.strException = "修改调查项目异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
