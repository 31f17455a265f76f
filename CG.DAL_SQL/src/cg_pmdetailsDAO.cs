/*
 * Stores and reads detail entries in cg_pmdetails, each tied to a project through conid and
 * carrying a title, contents, an attachment value and the manager who entered it. insPmdetails
 * writes one row stamped with the current time and reports the count in rowsnum. The two queries
 * return DataSets: one holds every entry for a conid with the highest id first, and the other
 * holds a single id. Each method opens its own connection from the decrypted "lsstring" setting,
 * and failures are logged and reported in strException rather than thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;

namespace CG.DAL_SQL
{
    public class cg_pmdetailsDAO
    {
        /// <summary>
        /// trinfo and dsinfo are replaced with new objects at the start of each call, so a result
        /// handed back earlier is not altered by a later call on the same instance.
        /// </summary>
        LS.Model.transitinfo      trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo      dsinfo = new LS.Model.datasetinfo();
        LS.DAL_SQL.ls_exception     exlog = new LS.DAL_SQL.ls_exception();
        LS.DAL_SQL.ls_configstring   configstringDAO = new LS.DAL_SQL.ls_configstring();
        /// <summary>
        /// 录入项目验收申请
        /// </summary>
        public transitinfo insPmdetails(string strConid, string strTitle, string strContents, string strAttachment, string strManagerid, string strManagername)
        {
            trinfo = new transitinfo();
            //Sql连接         
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = @"INSERT INTO cg_pmdetails (conid,title,contents,attachment,managerid,managername,managerdate)
                        VALUES (@conid,@title,@contents,@attachment,@managerid,@managername,@managerdate)";
                cmd.Parameters.AddWithValue("@conid", strConid);
                cmd.Parameters.AddWithValue("@title", strTitle);
                cmd.Parameters.AddWithValue("@contents", strContents);
                cmd.Parameters.AddWithValue("@attachment", strAttachment);
                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                // managerdate is taken from the application's clock when the row is written;
                // callers cannot supply it.
                cmd.Parameters.AddWithValue("@managerdate", System.DateTime.Now);                
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // The affected count goes to rowsnum, not rowscount; a successful single-row
                    // insert yields 1.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();     //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmdetailsDAO.cs insPmdetails", ex.Message);
                    trinfo.strException = "插入一行记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 按照项目编号ConID，查询
        /// </summary>
        /// <param name="strIouid">ReID</param>
        public datasetinfo selectPmdetails(string strIouid)
        {
            dsinfo = new datasetinfo();
            //查询，放入数据集ds           
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmf = conn.CreateCommand();
                // Rows are sorted by id descending, so the entry with the highest id comes first.
                cmf.CommandText = "select * from [cg_pmdetails] where conid=@conid ORDER BY id DESC";
                // The argument named strIouid is compared with the conid column. The name without
                // @ still binds to @conid.
                cmf.Parameters.AddWithValue("conid", strIouid);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmf;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;                   
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmdetailsDAO.cs selectPmdetails", ex.Message);
                    dsinfo.strException = "按查按申请号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 按照Id查询
        /// </summary>
        /// <param name="strId">Id</param>
        public datasetinfo selectPmdetails_id(string strId)
        {
            dsinfo = new datasetinfo();
            //查询，放入数据集ds           
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmf = conn.CreateCommand();
                // An id with no matching row gives a DataSet with an empty table and leaves
                // strException unset.
                cmf.CommandText = "select * from [cg_pmdetails] where id=@id";
                cmf.Parameters.AddWithValue("id", strId);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmf;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmdetailsDAO.cs selectPmdetails_id", ex.Message);
                    dsinfo.strException = "按Id号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
