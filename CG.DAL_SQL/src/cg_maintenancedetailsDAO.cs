/*
 * Records and reads detail entries tied to an appiouid in the cg_maintenancedetails table. Each
 * call builds a new connection from the decrypted "lsstring" string and runs one parameterized
 * command. Errors are logged through ls_exception and reported as a fixed message in strException.
 * The insert stamps the entry with the current time and returns the affected-row count. The two
 * reads return either all entries for an appiouid, highest id first, or the entries with a given
 * id.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace CG.DAL_SQL
{
    public class cg_maintenancedetailsDAO
    {
        /// <summary>
        /// Reassigned at the start of each insert, so every call returns a fresh object.
        /// </summary>
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        private LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        private LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();

        /// <summary>
        /// 插入一行维保明细记录
        /// </summary>
        public LS.Model.transitinfo insMaintenancedetails(string appiouid, string strTitle, string strContents, string strAttachment, string strManagerid, string strManagername)
        {
            trinfo = new LS.Model.transitinfo();
            // Configuration lookup and decryption run outside the try, so their failures are not
            // logged here and reach the caller.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO cg_maintenancedetails " +
                    "(appiouid,title,contents,attachment,managerid,managername,managerdate) " +
                    "VALUES " +
                    "(@appiouid,@title,@contents,@attachment,@managerid,@managername,@managerdate)";
                cmd.Parameters.AddWithValue("@appiouid", appiouid);
                cmd.Parameters.AddWithValue("@title", strTitle);
                cmd.Parameters.AddWithValue("@contents", strContents);
                // attachment is stored as whatever string the caller passes; nothing here reads or
                // checks a file.
                cmd.Parameters.AddWithValue("@attachment", strAttachment);

                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                // managerdate comes from the server's local clock, so each detail row records when
                // it was inserted rather than a caller-supplied time.
                cmd.Parameters.AddWithValue("@managerdate", DateTime.Now);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // The count goes into rowsnum, unlike insMaintenance, which fills rowscount.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_maintenancedetailsDAO.cs insMaintenancedetails", ex.Message);
                    trinfo.strException = "插入一行记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 按申请号获取该申请号所有内容
        /// </summary>
        public LS.Model.datasetinfo selectMaintenancedetails(string strIouid)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Descending id puts the entry with the largest id for this appiouid in the first
                // row.
                cmd.CommandText = "select * from [cg_maintenancedetails] where appiouid=@appiouid ORDER BY id DESC";
                cmd.Parameters.AddWithValue("appiouid", strIouid);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cmd;
                try
                {
                    // Fill opens and closes the connection itself; an appiouid with no entries
                    // gives an empty table rather than an error.
                    da.Fill(ds);
                    dsinfo.ds = ds;

                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_maintenancedetailsDAO.cs selectMaintenancedetails", ex.Message);
                    dsinfo.strException = "按查按申请号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 按id号获取详细信息
        /// </summary>
        public LS.Model.datasetinfo selectMaintenancedetails_id(string strId)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select * from [cg_maintenancedetails] where id=@id";
                // When no entry has this id the DataSet still comes back with an empty table, and
                // strException stays unset.
                cmd.Parameters.AddWithValue("id", strId);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;

                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_maintenancedetailsDAO.cs selectMaintenancedetails_id", ex.Message);
                    dsinfo.strException = "按Id号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
