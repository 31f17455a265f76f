/*
 * Stores, removes, counts and lists department names in the cg_financed table. Each method opens
 * its own SqlConnection from the "lsstring" connection string, after passing that string through
 * configstringDAO.Decryplssting. Each runs one parameterized statement and returns the outcome in
 * a new transitinfo or datasetinfo. Database errors are caught rather than thrown: the exception
 * message is logged through exlog.insexception, and a user-facing message is placed in
 * strException. No call depends on another having run first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;
//********************************
//  全局
//  CgFinancedDAO 
//********************************

namespace CG.DAL_SQL
{
    //**************CgFinancedDAO[cg_financed]表******************
    public class CgFinancedDAO
    {
        /// <summary>
        /// Replaced by a new instance at the start of each non-query method, so it only ever holds
        /// the most recent call's result.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        datasetinfo dsinfo = new datasetinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();

        public transitinfo InsDepartment(string Department)
        {
            // A fresh result object keeps a previous call's rowsnum or strException from leaking
            // into this one.
            trinfo = new transitinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();

                cmd1.CommandType = System.Data.CommandType.Text;
                cmd1.CommandText = @"INSERT INTO cg_financed (department) VALUES (@department)";
                cmd1.Parameters.AddWithValue("@department", Department);

                try
                {
                    // A newly built connection is always Closed, so this opens it on every call.
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                    // ExecuteNonQuery returns the number of rows inserted, which is 1 when the
                    // statement succeeds. If the statement fails, rowsnum keeps whatever value a
                    // new transitinfo starts with.
                    trinfo.rowsnum = cmd1.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgFinancedDAO.cs InsDepartment", ex.Message);
                    trinfo.strException = "添加单位异常。";
                }
            }
            return trinfo;
        }//end InsDepartment

        public transitinfo DelDepartment(string Department)
        {
            trinfo = new transitinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();

                cmd1.CommandType = System.Data.CommandType.Text;
                // All rows with an equal department value are deleted, so duplicate names are
                // removed together. rowsnum then reports how many went, and 0 means none matched.
                cmd1.CommandText = "DELETE cg_financed where department=@department";
                cmd1.Parameters.AddWithValue("@department", Department);

                try
                {
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                    trinfo.rowsnum = cmd1.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgFinancedDAO.cs DelDepartment", ex.Message);
                    trinfo.strException = "删除计量单位异常。";
                }
            }
            return trinfo;
        }//end

        public transitinfo selectconn(string Department)
        {
            trinfo = new transitinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();
                // Callers can use this count to see whether a name already exists before calling
                // InsDepartment. Any value above 0 means a match.
                cmd1.CommandText = @"select count(*) from cg_financed where department=@department";
                cmd1.Parameters.AddWithValue("@department", Department);
                cmd1.CommandType = System.Data.CommandType.Text;

                try
                {
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                    trinfo.rowscount = Convert.ToInt32(cmd1.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgFinancedDAO.cs selectconn", ex.Message);
                    trinfo.strException = "查询单位异常。";
                }
            }
            return trinfo;
        }//end

        public datasetinfo selectDepartment()
        {
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // SqlDataAdapter.Fill opens and closes the still-closed connection itself, so no
                // explicit Open is needed here. Rows come back in id order.
                SqlDataAdapter adapter1 = new SqlDataAdapter("select department from [cg_financed] Order by id", conn1);
                DataSet ds1 = new DataSet();

                try
                {
                    adapter1.Fill(ds1);
                    // ds is assigned only after a successful Fill. On failure it stays as a new
                    // datasetinfo left it, and only strException is set.
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgFinancedDAO.cs selectDepartment", ex.Message);
                    dsinfo.strException = "查询单位异常。";
                }
            }
            return dsinfo;
        }//end selectDepartment

    }//end
}
