/*
 * Reads and updates the wage settings held in the gz_info table. Both methods build their
 * connection string by passing the configured "lsstring" entry through Decryplssting. Neither
 * method throws: on failure each passes its own name and the exception message to
 * exlog.insexception and sets strException on the object it returns.
 */
using System;


using System.Data.SqlClient;

using System.Data;
using System.Configuration;

using LS.Model;

using GZ.DAL_SQL;
using LS.DAL_SQL;

namespace GZ.DAL_SQL
{
    public class gz_infoDAO
    {
        private ls_configstring configstringDAO = new ls_configstring();
        private ls_exception exlog = new ls_exception();
       
        /// <summary>
        /// Reassigned at the start of each call, so the object returned holds only that call's
        /// result.
        /// </summary>
        private datasetinfo dsinfo = new datasetinfo();
        private transitinfo trinfo = new transitinfo();

        //查询工资设置
        public datasetinfo selectgzinfo()
        {
            // A fresh datasetinfo means a failed call comes back with strException set and no
            // DataSet assigned.
            dsinfo = new datasetinfo();
            DataSet ds = new DataSet();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                string strSql = "select * from gz_info";
                SqlDataAdapter adap = new SqlDataAdapter(strSql, connection);
                try
                {
                    
                    // Fill opens and closes the connection itself when it is closed, so no
                    // explicit Open is needed here.
                    adap.Fill(ds);
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("gz_infoDAO.cs selectgzinfo", ex.Message);
                    dsinfo.strException = "查询工资设置异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
                return dsinfo;
            }
        }

        //更新工资系统设置
        public transitinfo updategzinfo(int nViewNum,int nDaterangestaff,int nDaterangeadmin)
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                // There is no WHERE clause, so every row in gz_info takes the three values; the
                // install seeds a single row.
                command.CommandText = "update gz_info set gzcolnum = @nViewNum,daterangestaff=@daterangestaff,daterangeadmin=@daterangeadmin";
                command.Parameters.AddWithValue("@nViewNum",nViewNum);
                command.Parameters.AddWithValue("@daterangestaff", nDaterangestaff);
                command.Parameters.AddWithValue("@daterangeadmin", nDaterangeadmin);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // rowsnum gets the count of rows changed, for example 1 when gz_info holds its
                    // single seeded row.
                    trinfo.rowsnum = command.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("gz_infoDAO.cs updategzinfo", ex.Message);
                    trinfo.strException = "修改工资系统设置异常";
                    return trinfo;
                }
                return trinfo;
            }

        }
    }
}
