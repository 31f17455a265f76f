/*
 * Stores, lists and removes time windows in dc_runtime, where each row carries a dcid, a datestar
 * and a dateend. Every method opens its own connection from the decrypted "lsstring" string and
 * runs one parameterized statement. The listing returns a datasetinfo; the insert and the two
 * deletes return a transitinfo holding the affected row count. Database failures are logged
 * through ls_exception and reported only through a fixed strException text, leaving ds or rowsnum
 * unset.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using LS.Model;
using LS.DAL_SQL;
using System.Configuration;
namespace DC.DAL_SQL
{
    /// <summary>
    /// 时间段操作类
    /// </summary>
    public class dc_runtimeDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Each method replaces the matching result field with a new instance and returns it, so a
        /// caller's result object is also held here until the next call.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// 根据问卷ID查询问卷时间
        /// </summary>
        public LS.Model.datasetinfo select_dcid(string strDcid)
        {
            dsinfo = new datasetinfo();
            // The config lookup and decryption run outside the try block, so their failures
            // propagate to the caller unlogged.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The windows of one dcid come back sorted by datestar; an unknown dcid gives an
                // empty table.
                cmd.CommandText = "select * from dc_runtime where [dcid]=@dcid order by datestar";
                cmd.Parameters.AddWithValue("@dcid", strDcid);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet tables = new DataSet();
                try
                {
                    // Fill opens and closes the connection itself, so no Open call is needed here.
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_runtimeDAO.cs select_dcid", ex.Message);
                    dsinfo.strException = "按查询内容列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }

        /// <summary>
        /// 插入时间段
        /// </summary>
        public LS.Model.transitinfo insRuntime(string strDcid, string strStar, string strEnd)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The start and end values arrive as strings and are sent as string parameters, so
                // any conversion to the column types happens on the server and the text must be in
                // a form the server accepts.
                cmd.CommandText = "INSERT INTO [dc_runtime]([dcid],[datestar],[dateend]) VALUES (@dcid, @datestar, @dateend)";
                cmd.Parameters.AddWithValue("@dcid", strDcid);
                cmd.Parameters.AddWithValue("@datestar", strStar);
                cmd.Parameters.AddWithValue("@dateend", strEnd);
                try
                {
                    // ExecuteNonQuery requires an open connection, and the new connection is
                    // always Closed at this point.
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery(); //返回插入记录的条数
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_runtimeDAO.cs insRuntime", ex.Message);
                    trinfo.strException = "插入时间段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 删除时间段
        /// </summary>
        public transitinfo del_id(string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Deletes the window rows whose id equals strId; rowsnum is 0 when none matched.
                cmd.CommandText = "DELETE  dc_runtime  WHERE [id]= @id";
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_runtimeDAO.cs del_id", ex.Message);
                    trinfo.strException = "删除一行异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 删除问卷对应开放时间
        /// </summary>
        public transitinfo del_dc(string strDcid)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Deletes every window of one dcid at once, so callers removing a questionnaire's
                // schedule need a single call; rowsnum gives the number removed.
                cmd.CommandText = "DELETE  dc_runtime  WHERE [dcid]= @dcid";
                cmd.Parameters.AddWithValue("@dcid", strDcid);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_runtimeDAO.cs del_dc", ex.Message);
                    trinfo.strException = "按问卷ID删除时间段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
