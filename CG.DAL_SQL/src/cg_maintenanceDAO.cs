/*
 * Stores and reads maintenance records in the cg_maintenance SQL Server table. Each method opens
 * its own connection from the "lsstring" connection string after passing it through Decryplssting,
 * runs one parameterized command, and releases the connection when its using block ends. Writes
 * report the affected-row count in a transitinfo, and reads return a filled DataSet in a
 * datasetinfo. An exception thrown while running the command is logged through ls_exception and
 * becomes a fixed message in strException instead of being rethrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace CG.DAL_SQL
{
    public class cg_maintenanceDAO
    {
        /// <summary>
        /// Result of the latest write. Each write replaces it with a fresh object first, so an
        /// earlier call's values never appear in the next result, and the object returned is this
        /// same instance.
        /// </summary>
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        /// <summary>
        /// Logs caught exceptions, tagged with a file-and-method string passed with each message.
        /// </summary>
        private LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// Supplies Decryplssting, which turns the stored "lsstring" value into a connection string
        /// SqlConnection can use.
        /// </summary>
        private LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();

        /// <summary>
        /// 插入一行维保记录
        /// </summary>
        public LS.Model.transitinfo insMaintenance(string appiouid, string title, string maintenancecom, DateTime maintenanceenddate, string maintenancecontacts, string maintenancetel, string state, string strManagerid, string strManagername)
        {
            trinfo = new LS.Model.transitinfo();
            // Reading "lsstring" from configuration and decrypting it happen here, outside the
            // try, so a missing entry or a decryption failure reaches the caller rather than being
            // logged.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO cg_maintenance " +
                    "(appiouid,title,maintenancecom,maintenanceenddate,maintenancecontacts,maintenancetel,state,managerid,managername,managerdate) " +
                    "VALUES " +
                    "(@appiouid,@title,@maintenancecom,@maintenanceenddate,@maintenancecontacts,@maintenancetel,@state,@managerid,@managername,@managerdate)";
                cmd.Parameters.AddWithValue("@appiouid", appiouid);
                cmd.Parameters.AddWithValue("@title", title);
                cmd.Parameters.AddWithValue("@maintenancecom", maintenancecom);
                cmd.Parameters.AddWithValue("@maintenanceenddate", maintenanceenddate);
                cmd.Parameters.AddWithValue("@maintenancecontacts", maintenancecontacts);
                cmd.Parameters.AddWithValue("@maintenancetel", maintenancetel);
                cmd.Parameters.AddWithValue("@state", state);
                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                // managerdate is stamped from the application server's local clock when the
                // command is built, not supplied by the caller.
                cmd.Parameters.AddWithValue("@managerdate", DateTime.Now);
                try
                {
                    // A connection created just above is always closed at this point, so this
                    // always opens it.
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // The affected-row count goes into rowscount, while updatemaintenance uses
                    // rowsnum; a successful single-row insert gives 1.
                    trinfo.rowscount = cmd.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_maintenanceDAO.cs insMaintenance", ex.Message);
                    trinfo.strException = "插入维保信息记录异常。";
                    // Returning inside the using block still disposes the connection; rowscount
                    // keeps whatever a new transitinfo starts with.
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 按管理人和状态查询记录
        /// </summary>
        public LS.Model.datasetinfo selectMaintenance(string strManatger, string state)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Both manager id and state must match exactly, and rows come back in ascending id
                // order.
                cmd.CommandText = "select * from [cg_maintenance] where managerid=@managerid AND state=@state ORDER BY id";

                cmd.Parameters.AddWithValue("managerid", strManatger);
                cmd.Parameters.AddWithValue("state", state);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();

                da.SelectCommand = cmd;
                try
                {
                    // Fill opens and closes the connection itself, which is why no Open call
                    // appears; with no matching rows the DataSet holds an empty table.
                    da.Fill(ds);
                    dsinfo.ds = ds;

                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_maintenanceDAO.cs selectMaintenance", ex.Message);
                    // On failure only strException is set and ds is never assigned.
                    dsinfo.strException = "按条件查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 按管理人、状态查询维保截止日期早于指定日期的记录
        /// </summary>
        public LS.Model.datasetinfo selectMaintenance(string strManatger, string state, DateTime strDate)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The date test is strictly less than: a record whose end date equals strDate is
                // left out, while one a second earlier is kept.
                cmd.CommandText = "select * from [cg_maintenance] where managerid=@managerid AND state=@state AND maintenanceenddate<@strDate ORDER BY id";

                cmd.Parameters.AddWithValue("managerid", strManatger);
                cmd.Parameters.AddWithValue("state", state);
                // strDate is a DateTime despite its name, so any time-of-day part the caller
                // passes takes part in the comparison.
                cmd.Parameters.AddWithValue("strDate",strDate);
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
                    exlog.insexception("cg_maintenanceDAO.cs selectMaintenance", ex.Message);
                    dsinfo.strException = "按条件查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// Returns every cg_maintenance row for one appiouid; with no ORDER BY, rows sharing the
        /// value come back in whatever order SQL Server chooses.
        /// </summary>
        public LS.Model.datasetinfo selectMaintenance(string appiouid)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select * from [cg_maintenance] where appiouid=@appiouid";

                cmd.Parameters.AddWithValue("appiouid", appiouid);
                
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
                    exlog.insexception("cg_maintenanceDAO.cs selectMaintenance", ex.Message);
                    dsinfo.strException = "按条件查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 更新维保申请记录
        /// </summary>
        public LS.Model.transitinfo updatemaintenance(string appiouid, string maintenancecom, DateTime maintenanceenddate, string maintenancecontacts, string maintenancetel, string state)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Only company, end date, contacts, phone and state change; title and the manager
                // columns set at insert stay as they were. Every row with the given appiouid is
                // updated.
                cmd.CommandText = "UPDATE cg_maintenance " +
                    "SET maintenancecom=@maintenancecom,maintenanceenddate=@maintenanceenddate,maintenancecontacts=@maintenancecontacts,maintenancetel=@maintenancetel,state=@state where appiouid=@appiouid";
               
                cmd.Parameters.AddWithValue("@maintenancecom", maintenancecom);
                cmd.Parameters.AddWithValue("@maintenanceenddate", maintenanceenddate);
                cmd.Parameters.AddWithValue("@maintenancecontacts", maintenancecontacts);
                cmd.Parameters.AddWithValue("@maintenancetel", maintenancetel);
                cmd.Parameters.AddWithValue("@state", state);
                cmd.Parameters.AddWithValue("@appiouid", appiouid);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // rowsnum is 0 when no row has this appiouid, and that case is not treated as
                    // an error, so the count is the only sign of a miss.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_maintenanceDAO.cs updatemaintenance", ex.Message);
                    trinfo.strException = "更新维保数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
