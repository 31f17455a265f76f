/*
 * Stores and maintains the line items of a purchase application in the cg_applist table. It can
 * add a planned item, list the items of one application, delete one item or all items of an
 * application, and record the actual purchase figures against an item. Every method opens its own
 * SqlConnection from the configured lsstring entry, runs one parameterized statement, and reports
 * through a transitinfo or datasetinfo object instead of throwing. Items are addressed two ways:
 * id for a single row, and appid for all rows of one application.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;



namespace CG.DAL_SQL
{
    public class cg_applistDAO
    {
        /// <summary>
        /// Result holders used by the methods below. Each method replaces the relevant one with a
        /// new instance on entry, so an object already returned to a caller is not changed by a
        /// later call on this DAO.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Receives a location tag and the raw exception message from each catch block.
        /// </summary>
        ls_exception exlog = new ls_exception();
        /// <summary>
        /// Each method passes the lsstring entry from the application configuration through
        /// Decryplssting to build its connection. If that entry is absent, reading ConnectionString
        /// throws before any try block is reached, and the exception goes to the caller without
        /// being logged.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();

        /// <summary>
        /// 保存采购清单
        /// </summary>
        /// <param name="appid">申请单ID</param>
        /// <param name="project">项目名称</param>
        /// <param name="number">数量</param>
        /// <param name="price">单价</param>
        /// <param name="unit">计量单位</param>
        /// <param name="total">合计</param>
        /// <param name="user">申请用户</param>
        /// <returns></returns>
        public transitinfo insapplist(string appid, string project,double number, double price, string unit, double total,string user)
        {
            // Inserts one planned item. total is stored exactly as passed and is not checked
            // against number times price, so 3 at 2.5 with total 10 is saved as 10. On success
            // rowsnum holds the affected row count.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The column names are bracketed; for [user] this is required, because USER is a
                // reserved word in T-SQL.
                cmd.CommandText = @"INSERT INTO cg_applist
                    ([appid]
                   ,[project]
                   ,[number]
                   ,[price]
                   ,[unit]
                   ,[total]
                   ,[user]) VALUES
                   (@appid
                   ,@project
                   ,@number
                   ,@price
                   ,@unit
                   ,@total
                   ,@user)";


                cmd.Parameters.AddWithValue("@appid", appid);
                cmd.Parameters.AddWithValue("@project", project);
                cmd.Parameters.AddWithValue("@number", number);
                cmd.Parameters.AddWithValue("@price", price);
                cmd.Parameters.AddWithValue("@unit", unit);
                cmd.Parameters.AddWithValue("@total", total);

                cmd.Parameters.AddWithValue("@user", user);

                try
                {
                    // A newly created SqlConnection is Closed, so this opens it on every call. The
                    // using block closes it again, including when the catch block returns early.
                    if(conn.State== ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Any exception, whether from opening the connection or from the statement, is
                    // logged with its message. The caller only gets a fixed message in
                    // strException, and rowsnum is not assigned.
                    exlog.insexception("cg_applistDAO.cs insapplist", ex.Message);
                    trinfo.strException = "添加采购申请明细异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查看采购申请明细
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public datasetinfo selectApplist(string appid)
        {
            // Returns every column of every item whose appid matches. An application with no items
            // yields a DataSet whose table has no rows, with strException left unassigned.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select * from [cg_applist] where appid=@appid";
                cmd.Parameters.AddWithValue("appid", appid);

                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmd;
                try
                {
                    // Fill opens the closed connection itself and closes it afterwards, which is
                    // why no Open call is needed here.
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applistDAO.cs selectApplist", ex.Message);
                    dsinfo.strException = "查询采购申请明细异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 根据ID，删除采购申请明细
        /// </summary>
        /// <param name="strId"></param>
        /// <returns></returns>
        public transitinfo delapplist(string strId)
        {
            // Deletes a single item by its id column. An unknown id is not an error:
            // ExecuteNonQuery returns 0, and that 0 is stored in rowsnum.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE cg_applist where id=@id";
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applistDAO.cs delapplist", ex.Message);
                    trinfo.strException = "删除异常。";
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 根据申请编号，删除采购清单
        /// </summary>
        /// <param name="Iouid"></param>
        /// <returns></returns>
        public transitinfo delApplistIouid(string Iouid)
        {
            // Deletes every item of one application in a single statement, keyed by appid rather
            // than id. rowsnum is the number of rows removed, for example 4 for an application
            // with four lines, or 0 if it had none.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE cg_applist where appid=@appid";
                cmd.Parameters.AddWithValue("@appid", Iouid);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applistDAO.cs delApplistIouid", ex.Message);
                    trinfo.strException = "删除采购清单异常。";
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 更新实际采购清单
        /// </summary>
        /// <param name="factproject"></param>
        /// <param name="factnumber"></param>
        /// <param name="factprice"></param>
        /// <param name="factunit"></param>
        /// <param name="facttotal"></param>
        /// <param name="state"></param>
        /// <param name="strId"></param>
        /// <returns></returns>
        public transitinfo updatefact(string strId,string factproject, double factnumber,double factprice, string factunit, double facttotal,string state)
        {
            // Records the actual purchase against one item identified by id. It overwrites the
            // fact columns and state together and stamps factdatetime, leaving the planned columns
            // written by insapplist as they were. The affected row count goes into rowscount, not
            // into rowsnum as in the insert and delete methods.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = @"UPDATE cg_applist SET 
                 [factproject] = @factproject
                  ,[factnumber] = @factnumber
                  ,[factprice] = @factprice
                  ,[factunit] = @factunit
                  ,[facttotal] = @facttotal
                  ,[state] = @state
                  ,[factdatetime] = @factdatetime   
                    where [id]=@id";

                cmd.Parameters.AddWithValue("@factproject", factproject);
                cmd.Parameters.AddWithValue("@factnumber", factnumber);
                cmd.Parameters.AddWithValue("@factprice", factprice);
                cmd.Parameters.AddWithValue("@factunit", factunit);
                cmd.Parameters.AddWithValue("@facttotal", facttotal);
                cmd.Parameters.AddWithValue("@state", state);

                // The timestamp comes from the clock of the machine running this code at call
                // time, not from the database server.
                cmd.Parameters.AddWithValue("@factdatetime", DateTime.Now);
                cmd.Parameters.AddWithValue("@id", strId);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowscount = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applistDAO.cs updatefact", ex.Message);
                    trinfo.strException = "更新实际采购清单异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
