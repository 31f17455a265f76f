/*
 * Keeps the procurement number in the cg_system table. getCgid reads the current value, ins adds
 * the first row, updat overwrites the stored value, and selectconn counts rows. A count of 0 from
 * selectconn means ins has to run before getCgid can return anything but its placeholder. Unlike
 * the other access classes, getCgid, ins and updat log a failure and then rethrow it. selectconn
 * only logs, and returns -1.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;
using LS.DAL_SQL;

namespace CG.DAL_SQL
{
    public class cg_systemDAO
    {
        LS.Model.transitinfo      trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo      dsinfo = new LS.Model.datasetinfo();
        LS.DAL_SQL.ls_exception     exlog = new LS.DAL_SQL.ls_exception();
        LS.DAL_SQL.ls_configstring   configstringDAO = new LS.DAL_SQL.ls_configstring();
        /// <summary>
        /// 采购编号,采购申请时自动加1
        /// </summary>
        public string getCgid()
        {
            // Returned when the table is empty; a failed query throws instead, so the placeholder
            // never stands in for a number that could not be read.
            string strCgid = @"cg-0000-00-00-0000"; ;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The query has no ORDER BY, and only the first row it yields is used.
                SqlDataAdapter sda = new SqlDataAdapter(@"select cgid from [cg_system] ", conn);
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    // If the table has no rows, the placeholder set above is returned unchanged.
                    if (ds.Tables[0].Rows.Count > 0) { strCgid = ds.Tables[0].Rows[0]["cgid"].ToString(); }
                }
                catch (Exception ex)
                {
                    // The error is logged and passed on, so the caller does not issue the
                    // placeholder as a number.
                    exlog.insexception("cg_systemtDAO.cs getCgid", ex.Message);
                    throw;
                }
            }
            return strCgid;
        }
        /// <summary>
        /// 插入cgid
        /// </summary>
        public void ins(string cgid)
        {
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Adds a row and does not check for an existing one; each call adds another row.
                cmd.CommandText = @"INSERT INTO cg_system (cgid) VALUES (@cgid)";
                cmd.Parameters.AddWithValue("@cgid", cgid);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    cmd.ExecuteNonQuery();     //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_systemtDAO.cs ins", ex.Message);
                    throw;
                }
            }
        }
        /// <summary>
        /// 修改cgid
        /// </summary>
        public void updat(string cgid)
        {
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // There is no WHERE clause, so every row in cg_system receives the new cgid.
                cmd.CommandText = @"UPDATE cg_system SET cgid=@cgid";
                cmd.Parameters.AddWithValue("@cgid", cgid);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    cmd.ExecuteNonQuery();     //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_systemtDAO.cs updat", ex.Message);
                    throw;
                }
            }
        }
        /// <summary>
        /// 查看cg系统表是否存在数据，供程序启动使用执行，
        /// </summary>
        /// <returns>>=1存在，=0不存在，&lt;0sql异常</returns>
        public int selectconn()
        {
            // -1 stays as the result when the count cannot be read, which separates a failure from
            // an empty table (0).
            int m = -1;
            //查询，放入数据集ds
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = @"select count(*) from cg_system ";
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // count(*) always yields a single value, so ExecuteScalar is not null here; a
                    // connection or SQL error instead skips this assignment and leaves -1.
                    m = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_systemtDAO.cs selectconn", ex.Message);
                }
            }
            return m;
        }
    }
}
