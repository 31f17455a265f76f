/*
 * Keeps a running ledger of quota changes in the cg_quota table. InsQuota appends an entry whose
 * balance is the newest row's balance plus the signed amount. The select methods read entries back
 * by appid and state, by payid, by id, or by date range with optional type, state and department
 * filters. UpdateQuota rewrites the state and note of one entry. Each method opens its own
 * connection from the decrypted "lsstring" connection string, logs any exception through exlog,
 * and reports failure as a short message in strException instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;
//********************************
//  全局
//  CgQuotaDAO 
//********************************

namespace CG.DAL_SQL
{
    //**************额度[cg_quota]表******************
    public class CgQuotaDAO
    {
        /// <summary>
        /// Used to read the newest ledger row so its balance can be carried forward.
        /// </summary>
        ls_publicclass LsPublicClassDAO = new ls_publicclass();
        /// <summary>
        /// Result object that InsQuota and UpdateQuota return; both normally swap in a fresh
        /// instance before filling it.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Holds the latest query result; InsQuota also overwrites it with the last-row lookup, so
        /// it is shared state between methods of one instance.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Records the failing method's tag and the exception message, while callers only receive a
        /// generic text.
        /// </summary>
        ls_exception exlog = new ls_exception();
        /// <summary>
        /// Decrypts the configured connection string; every method calls it before creating its
        /// connection.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();
        static readonly object quotaLock = new object();


        //插入要更改的额度
        public transitinfo InsQuota(string department,
            double money, 
            string appid, 
            string appname,
            string payid, 
            string note, 
            string annex, 
            string state,
            string managerid, 
            string manager)
        {
            
            //插入要更改的额度
            double balance = 0; //余额

            // The read of the last balance and the insert that carries it forward run under one
            // lock shared by every CgQuotaDAO in the process, so two inserts at once do not both
            // start from the same last balance.
            lock (quotaLock)
            {
                // The balance is read from row 0 of the first table, so this relies on
                // selectLastRow putting the newest ledger entry in that row.
                dsinfo = LsPublicClassDAO.selectLastRow("cg_quota");  //查询最后一行余额
                // This early return reuses the previous shared trinfo, so fields left from an earlier
                // call can come back with the error.
                if (dsinfo.strException != null)
                {
                    trinfo.strException = dsinfo.strException;
                    return trinfo;
                }
                // An empty ledger starts from zero: the first entry of 500 gives balance 500, and a
                // later -200 gives 300.
                if (dsinfo.ds.Tables[0].Rows.Count>0)
                {
                    try
                    {
                        // Going through ToString means a DBNull balance becomes an empty string and
                        // fails conversion, which is reported as a balance error.
                        balance = Convert.ToDouble(dsinfo.ds.Tables[0].Rows[0]["balance"].ToString());
                    }
                    catch
                    {
                        // Returns before anything is inserted, so no ledger entry is written when
                        // the previous balance cannot be read.
                        trinfo.strException = "查询余额出错。";
                        return trinfo;
                    }
                }

                // The amount is signed and no lower bound is checked: a last balance of 300 with
                // money -450 stores a balance of -150.
                balance = balance + money;

                // A new object is created only after the error exits, so a successful insert
                // carries no fields from an earlier call.
                trinfo = new transitinfo();

                // The using block closes the connection when it ends, including when ExecuteScalar
                // throws.
                using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
                {
                    SqlCommand cmd1 = conn1.CreateCommand();

                    cmd1.CommandType = System.Data.CommandType.Text;
                    // Running the insert and SELECT SCOPE_IDENTITY in one batch makes
                    // ExecuteScalar return the new row's id as the first value.
                    cmd1.CommandText = @"INSERT INTO cg_quota (
                        [quotadate]
                       ,[department]
                       ,[money]
                       ,[appid]
                       ,[appname]
                       ,[payid]
                       ,[note]
                       ,[annex]
                       ,[balance]
                       ,[state]
                       ,[managerid]
                       ,[manager])VALUES (@quotadate,@department,@money,@appid,@appname,@payid,@note,@annex,@balance,@state,@managerid,@manager); SELECT SCOPE_IDENTITY()";
                    // The entry date is taken from the web server clock, not the database clock.
                    cmd1.Parameters.AddWithValue("@quotadate", DateTime.Now);
                    cmd1.Parameters.AddWithValue("@department", department);
                    cmd1.Parameters.AddWithValue("@money", money);
                    cmd1.Parameters.AddWithValue("@appid", appid);
                    cmd1.Parameters.AddWithValue("@appname", appname);
                    cmd1.Parameters.AddWithValue("@payid", payid);
                    cmd1.Parameters.AddWithValue("@note", note);
                    cmd1.Parameters.AddWithValue("@annex", annex);
                    cmd1.Parameters.AddWithValue("@balance", balance);
                    cmd1.Parameters.AddWithValue("@state", state);
                    cmd1.Parameters.AddWithValue("@managerid", managerid);
                    cmd1.Parameters.AddWithValue("@manager", manager);

                    try
                    {
                        // A freshly built connection is always closed here, so in practice this
                        // always opens it.
                        if (conn1.State == System.Data.ConnectionState.Closed)
                            conn1.Open();

                        // SCOPE_IDENTITY returns the id of this insert only, not rows inserted by
                        // triggers.
                        trinfo.strTable = cmd1.ExecuteScalar().ToString();
                    }
                    catch (Exception ex)
                    {
                        // On failure strTable is left unset, so callers must check strException
                        // before using the id.
                        exlog.insexception("CgQuotaDAO.cs InsQuota", ex.Message);
                        trinfo.strException = "插入记录异常。";
                    }
                }
            }
            // On success strTable holds the new id as text.
            return trinfo;
        }

        //按appid与状态查询额度
        public datasetinfo SelectQuota(string Appid, string State)
        {
            // A fresh result object, so fields from the previous query are not handed back with
            // this one.
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();
                // Both conditions are exact matches; when nothing matches, the DataSet still holds
                // an empty table.
                cmd1.CommandText = "select * from [cg_quota] where appid=@appid AND state=@state";
                cmd1.Parameters.AddWithValue("@appid", Appid);
                cmd1.Parameters.AddWithValue("@state", State);

                SqlDataAdapter adapter1 = new SqlDataAdapter();
                DataSet ds1 = new DataSet();
                adapter1.SelectCommand = cmd1;
                try
                {
                    // Fill opens and closes the connection itself because it starts closed.
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgQuotaDAO.cs SelectQuota", ex.Message);
                    dsinfo.strException = "查询异常。";
                }
            }
            return dsinfo;
        }//end SelectQuota

        //按payid查询额度
        public datasetinfo SelectQuotaPayId(string PayId,string state)
        {
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The original value is kept for the parameter because the state variable is
                // reused below to hold the SQL fragment.
                string stateValue = state;
                if (string.Equals(state, "未完成", StringComparison.Ordinal))
                {
                    // "未完成" is not stored as a state; it expands to the two states 计划 and 已分配, and
                    // @state is then unused.
                    state = " AND (state='计划' OR state='已分配') ";
                }
                else
                {
                    state = " AND state=@state";
                }

                SqlCommand cmd1 = conn1.CreateCommand();
                cmd1.CommandText = "select * from [cg_quota] where payid=@payid "+ state;
                cmd1.Parameters.AddWithValue("@payid", PayId);
                // The parameter is added in both branches. A null state is sent as an empty
                // string, so the filter then matches only rows whose state is empty.
                cmd1.Parameters.AddWithValue("@state", stateValue ?? string.Empty);

                SqlDataAdapter adapter1 = new SqlDataAdapter();
                DataSet ds1 = new DataSet();
                adapter1.SelectCommand = cmd1;
                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgQuotaDAO.cs SelectQuotaPayId", ex.Message);
                    dsinfo.strException = "查询异常。";
                }
            }
            return dsinfo;
        }//end SelectQuotaPayId

        //按id查询额度
        public datasetinfo SelectQuotaId(string QuotaId)
        {
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();
                // Because the id is passed as text, a value the database cannot convert makes the
                // query fail and is reported as a query error.
                cmd1.CommandText = "select * from [cg_quota] where id=@QuotaId ";
                cmd1.Parameters.AddWithValue("@QuotaId", QuotaId);

                SqlDataAdapter adapter1 = new SqlDataAdapter();
                DataSet ds1 = new DataSet();
                adapter1.SelectCommand = cmd1;
                try
                {
                    // As with the other selects, a failed Fill leaves ds unset on the returned
                    // object.
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgQuotaDAO.cs SelectQuotaId", ex.Message);
                    dsinfo.strException = "查询异常。";
                }
            }
            return dsinfo;
        }//end SelectQuotaId


        //按时间与类型查询额度
        public datasetinfo SelectQuota(string strType, string QuotaState,string strDepartment, DateTime date1,DateTime date2)
        {
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The type text is swapped for a SQL fragment. "额度增加" keeps rows with money>0,
                // "额度减少" keeps rows with money<0, and "所有" or any other value adds no filter. Rows
                // with money exactly 0 appear only when there is no filter.
                switch (strType)
                {
                    case "额度增加":
                        strType = " AND money>0";
                        break;
                    case "额度减少":
                        strType = " AND money<0";
                        break;
                    case "所有":
                        strType = " ";
                        break;
                    default:
                        strType = " ";
                        break;
                }
                // The raw state and department are saved before their variables are reused for SQL
                // fragments, because the parameters need the original values.
                string quotaStateValue = QuotaState;
                if (string.Equals(QuotaState, "所有", StringComparison.Ordinal))
                {
                    QuotaState = " ";
                }
                else
                {
                    QuotaState = " AND state=@state ";
                }
                string departmentValue = strDepartment;
                // "所有" here means every department; any other text must equal the stored
                // department exactly.
                if (string.Equals(strDepartment, "所有", StringComparison.Ordinal))
                {
                    strDepartment = " ";
                }
                else
                {
                    strDepartment = " AND department=@department ";
                }

                SqlCommand cmd1 = conn1.CreateCommand();
                // Both date bounds are inclusive; a date2 at midnight leaves out entries later
                // that day.
                cmd1.CommandText = "select * from [cg_quota] where quotadate>=@date1 AND quotadate<=@date2 " + strType+ QuotaState + strDepartment+" order by quotadate";
                // Results are sorted by quotadate, oldest first.
                cmd1.Parameters.AddWithValue("@date1", date1);
                cmd1.Parameters.AddWithValue("@date2", date2);
                // Both parameters are always added, even when their fragment was dropped; an
                // unused parameter does no harm, and null is sent as an empty string.
                cmd1.Parameters.AddWithValue("@state", quotaStateValue ?? string.Empty);
                cmd1.Parameters.AddWithValue("@department", departmentValue ?? string.Empty);

                SqlDataAdapter adapter1 = new SqlDataAdapter();
                DataSet ds1 = new DataSet();
                adapter1.SelectCommand = cmd1;
                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgQuotaDAO.cs SelectQuota", ex.Message);
                    // This message differs from the other selects, so the caller can tell which
                    // query failed.
                    dsinfo.strException = "查询额度分配记录异常。";
                }
            }
            return dsinfo;
        }//end SelectQuota

        //修改
        public transitinfo UpdateQuota(string StrId,string StrState, string note)
        {
            trinfo = new transitinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();

                cmd1.CommandType = System.Data.CommandType.Text;
                cmd1.CommandText = 
                    "UPDATE cg_quota SET state=@state,note=@note where id=@StrId";
                cmd1.Parameters.AddWithValue("@state", StrState);
                cmd1.Parameters.AddWithValue("@StrId", StrId);
                cmd1.Parameters.AddWithValue("@note", note);
                try
                {
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                    // A missing id gives a rowscount of 0 without setting strException, so callers
                    // must check the count to detect it.
                    trinfo.rowscount = cmd1.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("CgQuotaDAO.cs UpdateQuota", ex.Message);
                    // On failure rowscount keeps its default, and only strException tells the
                    // caller the update failed.
                    trinfo.strException = "修改异常。";
                }
            }
            return trinfo;
        }//end UpdateQuota

    }//end Quota
}//end
