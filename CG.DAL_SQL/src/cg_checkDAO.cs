/*
 * Records and reads per-application review entries in the cg_check table through plain ADO.NET:
 * one insert, one update by application and reviewer, three deletes and five queries. Each method
 * builds its own connection from the "lsstring" connection string after passing it through
 * Decryplssting, runs one parameterized statement, and closes the connection when its using block
 * ends. Failures inside the try are logged through exlog and reported rather than thrown: the
 * write and query methods set strException on the returned transitinfo or datasetinfo, and the
 * count returns -1. An empty checkdecided value marks a row as not yet reviewed, and several
 * deletes and queries depend on that convention.
 */
using System;
using System.Linq;
using System.Configuration;

namespace CG.DAL_SQL
{
    public class cg_checkDAO
    {
        /// <summary>
        /// Result holder for the write methods. Each of them assigns a fresh instance before use,
        /// so the object returned carries only that call's count or error, while this field keeps
        /// pointing at the last result.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Follows the same pattern for the query methods: it is replaced at the start of each call
        /// and returned with either ds or strException set.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        /// <summary>
        /// Receives a method label and the exception message from every catch block in this class.
        /// </summary>
        LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// Supplies Decryplssting, which every method applies to the "lsstring" connection string
        /// before creating its SqlConnection.
        /// </summary>
        LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();


        /// <summary>
        /// 插入审核信息
        /// </summary>
        public LS.Model.transitinfo insCheck(string strType, string strIouid,string strChecker, string strCheckername, string strRolerank,string strCheckdecided,string strChecknote)
        {
            trinfo = new LS.Model.transitinfo();
            // The configuration lookup and Decryplssting run outside the try. A missing "lsstring"
            // entry, or a failure there, therefore reaches the caller as an exception instead of
            // becoming strException.
            using(System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // rank receives strRolerank and checkdecided receives strCheckdecided as given.
                // checktime is not set here; only updateCheck fills it. Passing "" as the decision
                // leaves the row in the pending state that delCheck_notcheck and the "未审核" filter
                // look for.
                cmd.CommandText = "INSERT INTO cg_check (type,iouid,checker,checkername,rank,checkdecided,checknote) VALUES (@type,@iouid,@checker,@checkername,@rank,@checkdecided,@checknote)";
                cmd.Parameters.AddWithValue("@type", strType);
                cmd.Parameters.AddWithValue("@iouid", strIouid);
                cmd.Parameters.AddWithValue("@checker", strChecker);
                cmd.Parameters.AddWithValue("@checkername", strCheckername);
                cmd.Parameters.AddWithValue("@rank", strRolerank);
                cmd.Parameters.AddWithValue("@checkdecided", strCheckdecided);
                cmd.Parameters.AddWithValue("@checknote", strChecknote);
               
                try
                {
                    if(cn.State == System.Data.ConnectionState.Closed)
                        cn.Open();
                    // On success rowscount holds the number of inserted rows. On failure it keeps
                    // the starting value of the new transitinfo, so callers must check
                    // strException first.
                    trinfo.rowscount = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    // Returning from inside the using block still disposes the connection.
                    exlog.insexception("cg_checkDAO.cs insCheck", e.Message);
                    trinfo.strException = "插入审核异常。";
                    return trinfo;
                }
            }
           
            return trinfo;
        }
        /// <summary>
        /// 按申请号修改审核信息
        /// </summary>
        public LS.Model.transitinfo updateCheck(string strIouid, string strChecker, string strCheckdecided, string strChecknote)
        {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // The match is on iouid and checker only, not type, so every row for that reviewer
                // on that application is rewritten. If no row matches, rowscount ends at 0 without
                // any error.
                cmd.CommandText = "UPDATE cg_check SET checkdecided=@checkdecided,checknote=@checknote,checktime=@checktime where iouid=@iouid AND checker=@checker";
                cmd.Parameters.AddWithValue("@iouid", strIouid);
                cmd.Parameters.AddWithValue("@checker", strChecker);
                cmd.Parameters.AddWithValue("@checkdecided", strCheckdecided);
                cmd.Parameters.AddWithValue("@checknote", strChecknote);
                // The timestamp comes from the application server's local clock at the moment the
                // command is built, not from the database.
                cmd.Parameters.AddWithValue("@checktime", System.DateTime.Now);


                try
                {
                    if (cn.State == System.Data.ConnectionState.Closed)
                        cn.Open();
                    trinfo.rowscount = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs updateCheck", e.Message);
                    trinfo.strException = "修改权限异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }
        public LS.Model.transitinfo delCheck(string strIouid)
        {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // Removes every review row of the application, whatever its type, rank or
                // decision.
                cmd.CommandText = "DELETE cg_check where iouid=@iouid";

                cmd.Parameters.AddWithValue("@iouid", strIouid);
               
                try
                {
                    if (cn.State == System.Data.ConnectionState.Closed)
                        cn.Open();
                    // Unlike insCheck and updateCheck, this method stores the affected-row count
                    // in rowsnum, not rowscount.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs delCheck", e.Message);
                    trinfo.strException = "删除异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }
        /// <summary>
        /// 删除未审核过的记录，从申请发起审核是需要
        /// </summary>
        public LS.Model.transitinfo delCheck_notcheck(string strIouid)
        {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // Only rows whose checkdecided is exactly the empty string are removed. Rows with
                // any decision stay, and so do rows whose checkdecided is NULL, since NULL never
                // equals ''.
                cmd.CommandText = "DELETE cg_check where iouid=@iouid AND checkdecided=''";

                cmd.Parameters.AddWithValue("@iouid", strIouid);

                try
                {
                    if (cn.State == System.Data.ConnectionState.Closed)
                        cn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs delCheck_notcheck", e.Message);
                    trinfo.strException = "删除异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }
        /// <summary>
        /// 删除未审核过的记录，从申请发起审核是需要，某一级以下审核，原理同上
        /// </summary>
        public LS.Model.transitinfo delCheck_notcheck(string strIouid,int nRank)
        {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // Limits the pending-row delete to ranks above nRank. Example: an application has
                // rows ranked 1, 2, 3 and 4, all with checkdecided '', and nRank is 2. Ranks 3 and
                // 4 are deleted, while ranks 1 and 2 remain, as does any decided row at any rank.
                cmd.CommandText = "DELETE cg_check where iouid=@iouid AND checkdecided='' AND rank>@rank";

                cmd.Parameters.AddWithValue("@iouid", strIouid);
                cmd.Parameters.AddWithValue("@rank", nRank);

                try
                {
                    if (cn.State == System.Data.ConnectionState.Closed)
                        cn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs delCheck_notcheck", e.Message);
                    trinfo.strException = "删除异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }
        public LS.Model.datasetinfo selectCheck_iouid(string strIouid, string strRole)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                // Sorts by ascending rank, the opposite of the three-argument overload, which
                // sorts by rank descending.
                cmd.CommandText = "select * from [cg_check] where iouid=@iouid AND type=@type ORDER BY rank";

                // These names omit the @ prefix; SqlClient still binds them to @iouid and @type in
                // the command text.
                cmd.Parameters.AddWithValue("iouid", strIouid);
                cmd.Parameters.AddWithValue("type", strRole);

                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                System.Data.DataSet ds = new System.Data.DataSet();
                da.SelectCommand = cmd;
                try
                {
                    // Fill opens the closed connection itself and closes it afterwards, which is
                    // why the query methods never call Open.
                    da.Fill(ds);
                    dsinfo.ds = ds;

                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs selectCheck_iouid", e.Message);
                    dsinfo.strException = "按查按申请号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        public LS.Model.datasetinfo selectCheck_iouid(string strIouid, string strRole, string strCheckState)
        {
            // Keeps the caller's original value as the decision to match, with null turned into
            // "". This is needed because strCheckState is reused below to hold a SQL fragment.
            string strCheckdecided = strCheckState ?? "";
            // The literal "未审核" selects pending rows (checkdecided ''), "所有" drops the decision
            // filter, and any other value must match checkdecided exactly. A null argument falls
            // to the last branch and, through the "" kept above, returns the same rows as "未审核".
            if (string.Equals(strCheckState, "未审核"))
            {
                strCheckState = " AND checkdecided=''";
            }
            else if (string.Equals(strCheckState, "所有"))
            {
                strCheckState = "";
            }
            else
            {
                strCheckState = " AND checkdecided=@checkdecided";
            }
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                // Only the fixed fragments chosen above are concatenated into the SQL; the
                // caller's value travels separately as a parameter.
                cmd.CommandText = "select * from [cg_check] where iouid=@iouid AND type=@type "+strCheckState+" ORDER BY rank desc";

                cmd.Parameters.AddWithValue("iouid", strIouid);
                cmd.Parameters.AddWithValue("type", strRole);
                // Supplied on every branch, though the command text only references it in the last
                // one.
                cmd.Parameters.AddWithValue("checkdecided", strCheckdecided);

                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                System.Data.DataSet ds = new System.Data.DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;

                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs selectCheck_iouid", e.Message);
                    dsinfo.strException = "按查按申请号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        public LS.Model.datasetinfo selectCheck(string strIouid, string strRole)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                // Ordered by the table's id column instead of by rank as in selectCheck_iouid.
                cmd.CommandText = "select * from [cg_check] where iouid=@iouid AND type=@type ORDER BY id";

                cmd.Parameters.AddWithValue("iouid", strIouid);
                cmd.Parameters.AddWithValue("type", strRole);

                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                System.Data.DataSet ds = new System.Data.DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;

                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs selectCheck", e.Message);
                    dsinfo.strException = "查询审核列表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        public LS.Model.datasetinfo selectCheck(string strIouid, string strRole,string strChecdid)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                // There is no ORDER BY, so if a reviewer has several rows for the application,
                // their order is whatever the server returns.
                cmd.CommandText = "select * from [cg_check] where iouid=@iouid AND type=@type AND checker=@checker";

                cmd.Parameters.AddWithValue("iouid", strIouid);
                cmd.Parameters.AddWithValue("type", strRole);
                cmd.Parameters.AddWithValue("checker", strChecdid);

                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                System.Data.DataSet ds = new System.Data.DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;

                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs selectCheck", e.Message);
                    dsinfo.strException = "查询审核列表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 选择已经审核的人数
        /// </summary>
        public int selectCheck_checked_count(string strAppiouid, int nRank,string strRole)
        {
            // -1 is kept as the failure value so callers can tell an error apart from a real count
            // of 0.
            int nRtn = -1;
            using (System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                // Counts decided rows of the given type ranked below nRank. Example: rows ranked
                // 1, 2 and 3, with decisions stored at ranks 1 and 3 and '' at rank 2. With nRank
                // 3, ranks 1 and 2 match the rank test, but only rank 1 is decided, so the result
                // is 1.
                cmd.CommandText = "select count(*) from [cg_check] where iouid=@iouid AND rank<@rank AND checkdecided<>'' AND type=@type ";

                cmd.Parameters.AddWithValue("iouid", strAppiouid);
                cmd.Parameters.AddWithValue("rank", nRank);
                cmd.Parameters.AddWithValue("type", strRole);

                try
                {
                    if (cn.State == System.Data.ConnectionState.Closed)
                        cn.Open();
                    // count(*) always yields exactly one row, so ExecuteScalar returns a number
                    // and the conversion succeeds whenever the query runs.
                    nRtn = System.Convert.ToInt32(cmd.ExecuteScalar());

                }
                catch (Exception e)
                {
                    exlog.insexception("cg_checkDAO.cs selectCheck_checked_count", e.Message);
                    // The log entry is written before returning, and nRtn is still -1 here because
                    // the assignment above never completed.
                    return nRtn;
                }
            }
            return nRtn;
        }
    }
}
