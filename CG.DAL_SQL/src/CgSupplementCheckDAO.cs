/*
 * Stores, lists and deletes review records in the cg_SupplementCheck table, and reads, edits and
 * deletes rows of the sy_suibi table, all through parameterized SQL against SQL Server. Every
 * method builds its own SqlConnection from the encrypted "lsstring" connection string inside a
 * using block. Writes report affected rows through a transitinfo and queries return a DataSet
 * wrapped in a datasetinfo. Failures inside the try are not rethrown: the message is logged
 * through exlog and a Chinese text is put in strException, which callers must check. The trinfo
 * and dsinfo fields are replaced at the start of each call, so calls on one instance overwrite
 * each other's holder.
 */
#region  using
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using LS.DAL_SQL;
using LS.Model;
#endregion
namespace CG.DAL_SQL
{
    public class CgSupplementCheckDAO
    {
        
         /// <summary>
         /// Result holder for the write methods; each of them assigns a new instance before doing
         /// any work, and the instance it returns stays referenced here until the next write call.
         /// </summary>
         private transitinfo trinfo = new transitinfo();
         /// <summary>
         /// Result holder for the query methods, reset the same way; a caller keeping the returned
         /// object keeps a reference this field may later drop.
         /// </summary>
         private datasetinfo dsinfo = new datasetinfo();
         /// <summary>
         /// Logger that receives a label naming the method and the exception message whenever a
         /// statement or fill fails.
         /// </summary>
         private LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
         /// <summary>
         /// Turns the stored, encrypted "lsstring" connection string into one SqlConnection can
         /// use; every method calls it before connecting.
         /// </summary>
         private LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();
        #region  insCheck
        /// <summary>
        /// 插入cg_SupplementCheck
        /// </summary>
        public transitinfo ins(string Iouid, string Checker, string Checkername, string Rank, string Checkdecided, string Checknote)
        {
            // A fresh holder keeps a strException or row count from an earlier call out of this
            // result.
            trinfo = new transitinfo();
            // The lookup and decryption happen before the try, so a missing config entry or a
            // decryption error is neither logged nor turned into strException but reaches the
            // caller as an exception.
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = @"INSERT INTO [cg_SupplementCheck] (
                    [iouid]
                   ,[checker]
                   ,[checkername]
                   ,[rank]
                   ,[checkdecided]
                   ,[checknote]
                   ,[checktime])VALUES (@iouid,@checker,@checkername,@rank,@checkdecided,@checknote,@checktime)";
                // Only Checkername and Checknote are turned from null into empty strings; Iouid,
                // Checker, Rank and Checkdecided are bound as given.
                comm.Parameters.AddWithValue("@iouid", Iouid);
                comm.Parameters.AddWithValue("@checker", Checker);                
                comm.Parameters.AddWithValue("@checkername", Checkername ?? "");
                comm.Parameters.AddWithValue("@rank", Rank);
                comm.Parameters.AddWithValue("@checkdecided", Checkdecided);
                comm.Parameters.AddWithValue("@checknote", Checknote ?? "");
                // checktime is stamped from this machine's local clock, not the database's; the
                // date-range overload of selectListChecker filters on this column.
                comm.Parameters.AddWithValue("@checktime", DateTime.Now);
                try
                {
                    // The connection was created just above, so it is closed here and gets opened.
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    // The count goes into rowscount, while delIouid, update_contents and delsuibi
                    // use rowsnum; callers must read the field that matches the method.
                    trinfo.rowscount = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgSupplementCheckDAO.cs ins", ex.Message);
                    trinfo.strException = "插入补录审核异常。";
                    // Returning from inside the using block still disposes the connection;
                    // rowscount keeps its default and strException marks the failure.
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion
        #region selectlist
        /// <summary>
        /// 根据Iouid，查询cg_SupplementCheck
        /// </summary>
        public datasetinfo selectList(string Iouid)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // SqlDataAdapter.Fill opens a closed connection itself and closes it again, so no
                // explicit Open is needed in the query methods.
                SqlDataAdapter sqladp = new SqlDataAdapter("select * from [cg_SupplementCheck] where iouid=@iouid", con);
                // A null Iouid is bound as "", so it returns only rows whose iouid is an empty
                // string, not rows where it is NULL.
                sqladp.SelectCommand.Parameters.AddWithValue("@iouid", Iouid ?? "");
                DataSet ds = new DataSet();
                try
                {
                    // Fill puts the rows in a single table of the DataSet; dsinfo.ds is assigned
                    // only after it succeeds.
                    sqladp.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgSupplementCheckDAO.cs selectList", ex.Message);
                    dsinfo.strException = "按申请号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 根据checker，查询cg_SupplementCheck
        /// </summary>
        public datasetinfo selectListChecker(string  Checker)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter sqladp = new SqlDataAdapter("select * from [cg_SupplementCheck] where checker=@checker", con);
                // Same pattern as selectList, filtered on the checker column; null is bound as "".
                sqladp.SelectCommand.Parameters.AddWithValue("@checker", Checker ?? "");
                DataSet ds = new DataSet();
                try
                {
                    sqladp.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgSupplementCheckDAO.cs selectListChecker", ex.Message);
                    dsinfo.strException = "按操作人查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 根据checker，rank,checktime查询cg_SupplementCheck
        /// </summary>
        /// <param name="Checker">复核人</param>
        /// <param name="Rank">级别</param>
        /// <param name="datestar">开始日期</param>
        /// <param name="dateend">结束日期</param>
        public datasetinfo selectListChecker(string Checker, string Rank, DateTime datestar,DateTime dateend)
        {
            // Unlike the other methods, dsinfo is reset inside the using block, after the
            // connection object is built.
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                dsinfo = new datasetinfo();
                SqlDataAdapter sqladp = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand comm = con.CreateCommand();
                // The left join adds title, department, staffid and staff from cg_application; a
                // check row without a matching application still appears with those columns NULL.
                // Both date bounds are strict: with datestar at midnight of a day and dateend at
                // midnight of the next, a row stamped exactly at either midnight is left out.
                comm.CommandText = "select cg_SupplementCheck.*,cg_application.title,cg_application.department,cg_application.staffid,cg_application.staff from [cg_SupplementCheck]left join cg_application ON cg_SupplementCheck.iouid=cg_application.appiouid where cg_SupplementCheck.checker=@Checker AND cg_SupplementCheck.rank=@rank AND  cg_SupplementCheck.checktime>@datestar AND cg_SupplementCheck.checktime<@dateend";
                comm.Parameters.AddWithValue("@checker", Checker);
                comm.Parameters.AddWithValue("@rank", Rank);
                comm.Parameters.AddWithValue("@datestar", datestar);
                comm.Parameters.AddWithValue("@dateend", dateend);
                // The prepared command becomes the adapter's select command, so Fill runs it and
                // opens the connection.
                sqladp.SelectCommand = comm;
                try
                {
                   
                    sqladp.Fill(ds);
                    dsinfo.ds = ds;

                }
                catch (Exception ex)
                {
                    exlog.insexception("CgSupplementCheckDAO.cs selectListChecker", ex.Message);
                    dsinfo.strException = "按操作人查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion

        /// <summary>
        /// 根据Iouid删除cg_SupplementCheck记录
        /// </summary>
        public transitinfo delIouid(string Iouid)
        {
            trinfo = new transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Removes every row with the given iouid, not just one; ins adds a row on each
                // call.
                comm.CommandText = @"DELETE cg_SupplementCheck where  iouid=@iouid";
                comm.Parameters.AddWithValue("@iouid", Iouid ?? "");
                try
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    // Zero means no row matched, which is not a failure: strException stays unset.
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgSupplementCheckDAO.cs delIouid", ex.Message);
                    trinfo.strException = "删除补录审核异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
      

         
        ///<summary>   
        ///根据源文档序号查询随笔信息
        ///</summary>
        public datasetinfo select_sourceid(string strSourceid,string strStaffid,string strCategories)
        {
            string strStaffFilter = "";
            // The check is only against the empty string. A null strStaffid therefore still adds
            // the teacherid filter, and below it is bound as "", so it matches only rows whose
            // teacherid is empty. Passing "" drops the staff filter altogether.
            if (strStaffid != "")
            {
                strStaffFilter = "AND teacherid=@teacherid";
            }
            dsinfo = new datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Only the fixed fragment is concatenated and values stay parameters. With
                // strStaffid "" the clause reads sourceid=@sourceid AND categories=@categories;
                // with "T01" it becomes sourceid=@sourceid AND teacherid=@teacherid AND
                // categories=@categories.
                SqlDataAdapter sqladp = new SqlDataAdapter("select * from [sy_suibi] where sourceid=@sourceid " + strStaffFilter + " AND categories=@categories", con);
                sqladp.SelectCommand.Parameters.AddWithValue("@sourceid", strSourceid ?? "");
                // @teacherid is added only when its placeholder is in the text, keeping parameters
                // and placeholders matched.
                if (strStaffFilter != "")
                {
                    sqladp.SelectCommand.Parameters.AddWithValue("@teacherid", strStaffid ?? "");
                }
                sqladp.SelectCommand.Parameters.AddWithValue("@categories", strCategories ?? "");
                DataSet ds = new DataSet();
                try
                {
                    sqladp.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    // Failures here are logged under the label sy_suibiDAO.cs, not this class's
                    // name.
                    exlog.insexception("sy_suibiDAO.cs select_sourceid", ex.Message);
                    dsinfo.strException = "按源文档序号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        ///<summary>   
        ///查询课程安排信息
        ///</summary>
        public datasetinfo selectPlan_list(string strSemester, string strCourse, string strGrade, string strClass)
        {

            dsinfo = new datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // All four filters are required together; a null argument is bound as "", so it
                // limits the result to rows where that column is empty rather than dropping the
                // filter.
                SqlDataAdapter sqladp = new SqlDataAdapter("select * from [sy_suibi] where semestername=@semestername AND coursecode=@coursecode AND grade=@grade AND classname=@classname", con);
                sqladp.SelectCommand.Parameters.AddWithValue("@semestername", strSemester ?? "");
                sqladp.SelectCommand.Parameters.AddWithValue("@coursecode", strCourse ?? "");
                sqladp.SelectCommand.Parameters.AddWithValue("@grade", strGrade ?? "");
                sqladp.SelectCommand.Parameters.AddWithValue("@classname", strClass ?? "");
                DataSet ds = new DataSet();
                try
                {
                    sqladp.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    // Logged under the sy_planDAO.cs label, although the query reads sy_suibi.
                    exlog.insexception("sy_planDAO.cs selectPlan_list", ex.Message);
                    dsinfo.strException = "查询计划列表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 修改sy_suibi自定义内容
        /// </summary>
        public transitinfo update_contents(string strid, string strSycontents)
        {
            trinfo = new transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Each content edit also overwrites plandate with the current local time.
                comm.CommandText = @"UPDATE sy_suibi SET sycontents=@sycontents,plandate=@plandate where id=@id";
                comm.Parameters.AddWithValue("@sycontents", strSycontents);
                comm.Parameters.AddWithValue("@plandate", DateTime.Now);
                // strid and strSycontents are bound as given, without the null-to-empty handling
                // used elsewhere.
                comm.Parameters.AddWithValue("@id", strid);
                try
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    // rowsnum is 0 when no sy_suibi row has that id.
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("sy_suibiDAO.cs update_contents", ex.Message);
                    trinfo.strException = "修改异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 根据主键id删除sy_suibi
        /// </summary>
        public transitinfo delsuibi(string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = @"DELETE sy_suibi where  id=@id";
                // Deletes by primary key, so at most the one matching row goes; a null id is bound
                // as "".
                comm.Parameters.AddWithValue("@id", strId ?? "");
                try
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // The failure is logged and the Chinese message set; rowsnum stays at its
                    // default.
                    exlog.insexception("sy_suibiDAO.cs delsuibi", ex.Message);
                    trinfo.strException = "删除随笔异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
