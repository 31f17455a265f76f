/*
 * Reads and writes rows of the dc_project table. The rows are grouped by dcid and ordered by
 * columnorder. Every method builds its own SqlConnection from the decrypted "lsstring" string,
 * runs one parameterized statement and disposes the connection before returning. Queries return a
 * datasetinfo whose ds holds the filled DataSet. Writes return a transitinfo whose rowsnum is the
 * affected row count. On a database error the exception message goes to ls_exception, strException
 * receives a fixed text, and ds or rowsnum is left unset, so callers should check strException
 * first.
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
    /// 项目数据访问类
    /// </summary>
    public class dc_projectDAO
    {
        /// <summary>
        /// Every DAO here passes the "lsstring" connection string through this helper's
        /// Decryplssting for each call, so the config entry must hold the form that method expects.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Each query method replaces this with a new instance and then returns it, so the object a
        /// caller receives is the one this DAO keeps until its next query.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        /// <summary>
        /// Each write method replaces this with a new instance and returns it, in the same way
        /// dsinfo is handled for queries.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Every catch block below passes it a location tag and the exception message.
        /// </summary>
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// 查询同一问卷的列表
        /// </summary>
        public datasetinfo selectProject(string strDcid)
        {
            // A fresh instance per call keeps a strException or ds from an earlier call out of
            // this result.
            dsinfo = new datasetinfo();
            // The connection string is read and decrypted outside the try block, so a missing
            // config entry or a decryption failure reaches the caller as an exception instead of
            // being logged.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Rows come back in columnorder sequence, which is the value that updateField(int,
                // string) rewrites; an unknown dcid gives an empty table.
                cmd.CommandText = "select * from dc_project where [dcid]=@dcid ORDER BY [columnorder]";
                cmd.Parameters.AddWithValue("@dcid", strDcid);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet tables = new DataSet();
                try
                {
                    // Fill opens the closed connection itself and closes it again, which is why
                    // the query methods never call Open.
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_projectDAO.cs dc_project", ex.Message);
                    // On this path tables is never attached, so ds stays unset and only
                    // strException tells the caller that the query failed.
                    dsinfo.strException = "按标题查询内容列表异常。";
                    return dsinfo;
                }
                // The DataSet is attached only after Fill succeeds; its first table holds the
                // rows.
                dsinfo.ds = tables;
            }
            return dsinfo;
        }

        /// <summary>
        /// 根据问卷调查和名称判断是否重复
        /// </summary>
        public datasetinfo selectProject(string strDcid, string strProjectname)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Both conditions must match exactly, so an empty result table means no row with
                // this dcid and projectname pair exists yet.
                cmd.CommandText = "select * from dc_project where [dcid]=@dcid AND projectname=@projectname";
                cmd.Parameters.AddWithValue("@dcid", strDcid);
                cmd.Parameters.AddWithValue("@projectname", strProjectname);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_projectDAO.cs dc_project", ex.Message);
                    dsinfo.strException = "按标题查询内容列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }
        /// <summary>
        /// 按id找问题
        /// </summary>
        public datasetinfo selectProject_id(string strId)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The id arrives as a string and is compared with [id] on the server; an id that
                // matches nothing yields an empty table, not an error.
                cmd.CommandText = "select * from dc_project where [id]=@id ";
                cmd.Parameters.AddWithValue("@id", strId);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet tables = new DataSet();
                try
                {
                    da.Fill(tables);
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_projectDAO.cs selectProject_id", ex.Message);
                    dsinfo.strException = "按查询内容列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = tables;
            }
            return dsinfo;
        }

        /// <summary>
        /// 插入一个问题
        /// </summary>
        public transitinfo insProject(string strDcid, string strProject, string strColumnname, int nColumnorder,
                                    string strNecessary, string strRepeat, string strColumntype, string strItems, string strRemarks)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // columnname and the starting columnorder are written only by this statement; the
                // seven-argument updateField leaves both unchanged.
                cmd.CommandText = "INSERT INTO dc_project " +
                " ([dcid],[projectname],[columnname],[columnorder],[necessary],[repeat],[columntype],[items],[remarks]) " +
                " VALUES (@dcid,@projectname,@columnname,@columnorder,@necessary,@repeat,@columntype,@items,@remarks)";
                cmd.Parameters.AddWithValue("@dcid", strDcid);
                cmd.Parameters.AddWithValue("@projectname", strProject);
                cmd.Parameters.AddWithValue("@columnname", strColumnname);
                // nColumnorder is an int, so AddWithValue sends an int parameter; every other
                // value in this insert is sent as a string.
                cmd.Parameters.AddWithValue("@columnorder", nColumnorder);
                cmd.Parameters.AddWithValue("@necessary", strNecessary);
                cmd.Parameters.AddWithValue("@repeat", strRepeat);
                cmd.Parameters.AddWithValue("@columntype", strColumntype);
                cmd.Parameters.AddWithValue("@items", strItems);
                cmd.Parameters.AddWithValue("@remarks", strRemarks);
                try
                {
                    // ExecuteNonQuery, unlike Fill, needs an open connection; a newly created
                    // connection is always Closed, so this opens it.
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery(); //返回插入记录的条数
                }
                catch (Exception ex)
                {
                    // When execution fails, rowsnum is never assigned, so callers read
                    // strException rather than the count.
                    exlog.insexception("dc_projectDAO.cs insProject", ex.Message);
                    trinfo.strException = "插入一个问题异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改问题内容
        /// </summary>
        public transitinfo updateField(string strId, string strProject, string strNecessary,
            string strRepeat, string strColumntype, string strItems, string strRemarks)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // dcid, columnname and columnorder are not in the SET list, so this overload
                // cannot move a question to another dcid or another position.
                cmd.CommandText = "UPDATE dc_project " +
                                " SET [projectname]=@projectname," +
                                " [necessary]=@necessary,[repeat]=@repeat,[columntype]=@columntype,[items]=@items,[remarks]=@remarks " +
                                " WHERE [id]= @id ";
                cmd.Parameters.AddWithValue("@projectname", strProject);
                cmd.Parameters.AddWithValue("@necessary", strNecessary);
                cmd.Parameters.AddWithValue("@repeat", strRepeat);
                cmd.Parameters.AddWithValue("@columntype", strColumntype);
                cmd.Parameters.AddWithValue("@items", strItems);
                cmd.Parameters.AddWithValue("@remarks", strRemarks);
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    // A result of 0 means no row had that id.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_projectDAO.cs updateField", ex.Message);
                    trinfo.strException = "修改问卷内容异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改问题排序
        /// </summary>
        public transitinfo updateField(int nOrderid, string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Only columnorder changes. For example, swapping the questions at orders 2 and 3
                // takes two calls, one per id, each passing the other's former order value.
                cmd.CommandText = "UPDATE dc_project " +
                                " SET [columnorder]=@columnorder " +
                                " WHERE [id]= @id ";
                cmd.Parameters.AddWithValue("@columnorder", nOrderid);
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_projectDAO.cs updateField", ex.Message);
                    trinfo.strException = "修改问卷内容异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除一行内容
        /// </summary>
        public transitinfo delField(string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Removes rows whose id equals strId; rowsnum is 0 when nothing matched.
                cmd.CommandText = "DELETE  dc_project  WHERE [id]= @id";
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_projectDAO.cs delField", ex.Message);
                    trinfo.strException = "删除一行异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 删除问卷问题
        /// </summary>
        public transitinfo delTitleid(string strTitleid)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Removes every row whose dcid equals the argument, which is the same key
                // selectProject(strDcid) lists by. rowsnum reports how many rows were removed, 0
                // when there were none.
                cmd.CommandText = "DELETE  dc_project  WHERE [dcid]= @dcid";
                cmd.Parameters.AddWithValue("@dcid", strTitleid);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("dc_projectDAO.cs delTitleid", ex.Message);
                    trinfo.strException = "删除问卷项目异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

    }
}
