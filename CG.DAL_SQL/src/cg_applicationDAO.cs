/*
 * Reads and writes rows of the cg_application table on SQL Server, and each row is addressed by
 * its appiouid value. Every method builds its own connection from the "lsstring" connection string
 * after passing it through configstringDAO.Decryplssting, binds the values as parameters and runs
 * one statement. Queries return an LS.Model.datasetinfo whose ds holds the filled DataSet, and the
 * insert, update and delete methods return an LS.Model.transitinfo whose rowsnum holds the
 * affected row count. On a database error a method logs the message through exlog and returns its
 * result object with strException set instead of throwing, so callers must check strException
 * before using ds or rowsnum. Several queries append optional AND clauses, and in those a blank
 * string or the exact literal "所有" leaves a filter out.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Text;
namespace CG.DAL_SQL
{
    /// <summary>
    /// Each query method replaces dsinfo with a new object before use, and each write method does
    /// the same with trinfo. One call's result therefore never carries values from an earlier call,
    /// although both fields live on the shared instance.
    /// </summary>
    public class cg_applicationDAO
    {
        //初始化链接字符串，连接数据库
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Receives a method label and the exception message whenever a statement fails. The label
        /// text is what shows up in the log, and some methods share a label or use another method's
        /// name.
        /// </summary>
        LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// Every method uses this to turn the configured "lsstring" value into the connection
        /// string it actually opens. That call runs before each try block, so a failure there
        /// reaches the caller without being logged.
        /// </summary>
        LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();

        /// <summary>
        /// 查询指定业务的采购信息
        /// </summary>
        public LS.Model.datasetinfo selectapplication_appiouid(string strAppiouid)
        {
            dsinfo = new LS.Model.datasetinfo();
            // The connection is not opened here, because SqlDataAdapter.Fill opens a closed
            // connection itself and closes it again when it finishes.
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // Returns every column of the rows whose appiouid equals the argument. An unknown
            // appiouid gives a table with no rows, not an error.
            sc.CommandText = @"select * from cg_application where appiouid =@appiouid";
            sc.Parameters.AddWithValue("@appiouid", strAppiouid);
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                // ds is assigned only after Fill succeeds. On failure the returned object carries
                // strException and no DataSet from this call.
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication_appiouid", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询职位所述信息
        /// </summary>
        public LS.Model.datasetinfo selectapplication_role(string staffid, string strBidstate,string strContractstate,string state)
        {
            // Each optional filter starts as an empty fragment and becomes an AND clause only when
            // its argument has non-whitespace text. A null, empty or blank argument leaves that
            // column unfiltered.
            string strBidSql = "";
            string strContractSql = "";
            if(!string.IsNullOrWhiteSpace(strBidstate))
            {
                strBidSql= @" AND cg_application.bid=@bid";
            }
            if (!string.IsNullOrWhiteSpace(strContractstate))
            {
                strContractSql = @" AND cg_application.contract=@contract";
            }
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // The WHERE clause tests cg_permissioncategories columns, so applications whose
            // department has no permission row for this staff member in the fixed role drop out.
            // An application appears once per matching permission row. Example: bid "直采" with a
            // blank contract appends only " AND cg_application.bid=@bid".
            sc.CommandText = @"select cg_application.* from cg_application left join cg_permissioncategories on (cg_application.department=cg_permissioncategories.managedepartment )
                                where cg_application.state =@state AND cg_permissioncategories.staffid=@staffid AND cg_permissioncategories.role=@role "+strBidSql+@" "+strContractSql;
             sc.Parameters.AddWithValue("@state", state);
             sc.Parameters.AddWithValue("@staffid", staffid);
            // The role is bound to the fixed literal "采购", so this method only lists departments
            // the staff member manages in that role.
            sc.Parameters.AddWithValue("@role", @"采购");
            // @bid and @contract are bound even when their clause was not appended, and in that
            // case the query text does not reference them. The ?? "" keeps the bound values
            // non-null.
            sc.Parameters.AddWithValue("@bid", strBidstate ?? "");
            sc.Parameters.AddWithValue("@contract", strContractstate ?? "");
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication", ex.Message);
                // Every query method returns the same generic message here, so the logged text is
                // the only place the underlying cause is kept.
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询科研经费到合同登记功能
        /// </summary>
        public LS.Model.datasetinfo selectapplication__contractadd(string staffid)
        {
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // Every filter except staffid is a literal: state "采购中", bid "直采", contract "是" and
            // role "采购". The NOT IN subquery drops any application whose appiouid already appears
            // as a cg_contract.conid, so an application leaves this list once a contract row with
            // its id exists.
            sc.CommandText = @"select cg_application.* from cg_application left join cg_permissioncategories on (cg_application.department=cg_permissioncategories.managedepartment )
                                where cg_application.state ='采购中' AND cg_application.bid='直采' AND cg_application.contract='是' AND cg_permissioncategories.staffid=@staffid
                                AND cg_permissioncategories.role='采购' AND cg_application.appiouid NOT IN (SELECT cg_contract.conid from cg_contract WHERE cg_application.appiouid=cg_contract.conid)";
            // A null staffid is bound as an empty string, which matches only permission rows whose
            // staffid is empty.
            sc.Parameters.AddWithValue("@staffid", staffid ?? "");
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询"表"
        /// </summary>
        public LS.Model.datasetinfo selectapplication(string staffid,string State)
        {
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // Filters on the applicant's own staffid column, not on permission rows, so this lists
            // one person's applications in one state.
            sc.CommandText = "select * from cg_application where state =@state  AND staffid=@staffid";
            // Null arguments are bound as empty strings, so they match only rows holding an empty
            // value in that column and do not act as a wildcard.
            sc.Parameters.AddWithValue("@state", State ?? "");
            sc.Parameters.AddWithValue("@staffid", staffid ?? "");
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询归口部门申请的记录
        /// </summary>
        public LS.Model.datasetinfo SelectApplicationDepart(string Department,string State)
        {
            string strDepartSql;
            // The ordinal comparison with "所有" is exact. That value drops the department filter so
            // rows of every department in the given state come back, while any other value,
            // including null or blank, filters on department.
            if(String.Equals(Department,"所有",StringComparison.Ordinal))
            {
                strDepartSql = "";
            }
            else
            {
                strDepartSql = @" AND department=@department ";
            }
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            sc.CommandText = @"select * from cg_application where state =@state"+ strDepartSql;
            sc.Parameters.AddWithValue("@state", State ?? "");
            // @department is always bound. When the department is "所有" the query text has no
            // @department and the value is unused.
            sc.Parameters.AddWithValue("@department", Department ?? "");
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs SelectApplicationDepart", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询经费管理员的记录
        /// </summary>
        public LS.Model.datasetinfo selectapplication_maintenance(string manager, string maintenance)
        {
            string strMaintenanceSql = "";
            // A blank maintenance argument returns all of the manager's rows in the fixed state,
            // whatever their maintenance value.
            if (!string.IsNullOrWhiteSpace(maintenance))
            {
                strMaintenanceSql =@" AND cg_application.maintenance=@maintenance";
            }
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // The state is not a parameter of this method: @state is bound below to the literal
            // "验收合格".
            sc.CommandText = @"select cg_application.* from cg_application where cg_application.manager =@manager AND state=@state "+strMaintenanceSql;
            sc.Parameters.AddWithValue("@manager", manager);
            sc.Parameters.AddWithValue("@state", @"验收合格");
            sc.Parameters.AddWithValue("@maintenance", maintenance ?? "");
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication_maintenance", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询表
        /// </summary>
        public LS.Model.datasetinfo selectapplication(string strState, string contractstate, string bidstate)
        {
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // All three filters always apply with equality, unlike the optional clauses of the
            // role query. A null or blank argument therefore matches only rows whose column is the
            // empty string.
            sc.CommandText = "select * from cg_application where  state=@state AND contract=@contract AND bid=@bid";
            sc.Parameters.AddWithValue("@state", strState ?? "");
            sc.Parameters.AddWithValue("@contract", contractstate ?? "");
            sc.Parameters.AddWithValue("@bid", bidstate ?? "");
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询审核中的记录
        /// </summary>
        public LS.Model.datasetinfo selectapplication_apping(string staffid, string checkdecided)
        {
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // Joining cg_check on appiouid=iouid gives one row per matching check record, and the
            // conditions on cg_check keep only applications that have such a record. Only the
            // states "已申请" and "审核中" are listed.
            sc.CommandText = @"select cg_application.* from cg_application left join cg_check on cg_application.appiouid=cg_check.iouid
                                where cg_check.checker=@staffid AND cg_check.checkdecided=@checkdecided AND (cg_application.state='已申请' OR cg_application.state='审核中')";
            sc.Parameters.AddWithValue("@staffid", staffid);
            sc.Parameters.AddWithValue("@checkdecided", checkdecided);
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication_apping", ex.Message);
                // This failure message is specific to this method, unlike the generic message the
                // other queries return.
                dsinfo.strException = "查询已申请或审核中的记录异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询年份
        /// </summary>
        public LS.Model.datasetinfo selectapplication_year(string staffid, DateTime datestar, DateTime dateend)
        {
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // The range includes datestar and excludes dateend, as in the other date range
            // queries, so 2020-01-01 00:00 to 2021-01-01 00:00 covers exactly the year 2020.
            // Rows come newest first.
            sc.CommandText = "select * from cg_application where staffid =@staffid AND applicationdate>=@datestar AND applicationdate<@dateend order by applicationdate desc";
            sc.Parameters.AddWithValue("@staffid", staffid);
            sc.Parameters.AddWithValue("@datestar", datestar);
            sc.Parameters.AddWithValue("@dateend", dateend);
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication_year", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 插入业务基本表
        /// </summary>
        public LS.Model.transitinfo insapplication(string strStaffid, string strStaff, string strDepartment, string strTitle,string strAttachment,string strIouid)
        {
            trinfo = new LS.Model.transitinfo();
            // The write methods wrap the connection in using, so it is closed and disposed both on
            // the normal return and on the early return from the catch block.
            using (SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand sc = sqlcon.CreateCommand();
                sc.CommandType = CommandType.Text;
                sc.CommandText = @"INSERT INTO cg_application 
                   ([staffid]
                   ,[staff]
                   ,[department]
                   ,[title]
                   ,[budget]
                   ,[attachment]
                   ,[applicationdate]
                   ,[state]
                   ,[appiouid]) VALUES
                   (@staffid
                   ,@staff
                   ,@department
                   ,@title
                   ,@budget
                   ,@attachment
                   ,@applicationdate
                   ,@state
                   ,@appiouid)";
                sc.Parameters.AddWithValue("@staffid", strStaffid);
                sc.Parameters.AddWithValue("@staff", strStaff);
                sc.Parameters.AddWithValue("@department", strDepartment);
                sc.Parameters.AddWithValue("@title", strTitle);
                // A new application starts with budget 0 and state "编辑". The budget is set later
                // by the updateapplication overload that takes a double.
                sc.Parameters.AddWithValue("@budget", 0);
                sc.Parameters.AddWithValue("@attachment", strAttachment);
                // applicationdate takes the application server's local clock at insert time, and
                // the date range queries below compare against this value.
                sc.Parameters.AddWithValue("@applicationdate", DateTime.Now);
                sc.Parameters.AddWithValue("@state", @"编辑");
                sc.Parameters.AddWithValue("@appiouid", strIouid);
                try
                {
                    // ExecuteNonQuery, unlike Fill, needs an open connection. A freshly created
                    // connection is always Closed, so this check always opens it.
                    if (sqlcon.State == System.Data.ConnectionState.Closed) sqlcon.Open();
                    // rowsnum receives the affected row count, which is 1 when the row is
                    // inserted.
                    trinfo.rowsnum = sc.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applicationDAO.cs insapplication", ex.Message);
                    trinfo.strException = "添加采购申请异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 修改申请的标题和附件
        /// </summary>
        public LS.Model.transitinfo updateapplication(string strTitle, string strAttachment, string strIouid)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand sc = sqlcon.CreateCommand();
                sc.CommandType = CommandType.Text;
                // Only title and attachment change. A non-matching appiouid updates nothing:
                // rowsnum is 0 and strException stays unset.
                sc.CommandText = @"UPDATE cg_application SET title=@title,attachment=@attachment where appiouid=@appiouid";
                sc.Parameters.AddWithValue("@title", strTitle);
                sc.Parameters.AddWithValue("@attachment", strAttachment);
                sc.Parameters.AddWithValue("@appiouid", strIouid);

                try
                {
                    if (sqlcon.State == System.Data.ConnectionState.Closed) sqlcon.Open();
                    trinfo.rowsnum = sc.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applicationDAO.cs updateapplication", ex.Message);
                    trinfo.strException = "修改异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改maintenance字段
        /// </summary>
        public LS.Model.transitinfo updateapplication_maintenance(string strIouid, string maintenance)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand sc = sqlcon.CreateCommand();
                sc.CommandType = CommandType.Text;
                // Sets only maintenance, which selectapplication_maintenance and
                // selectapplicationM can later filter on.
                sc.CommandText = @"UPDATE cg_application SET maintenance=@maintenance where appiouid=@appiouid";
                sc.Parameters.AddWithValue("@appiouid", strIouid);
                sc.Parameters.AddWithValue("@maintenance", maintenance);
                try
                {
                    if (sqlcon.State == System.Data.ConnectionState.Closed) sqlcon.Open();
                    trinfo.rowsnum = sc.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // The log label names updateapplication_Iouid rather than this method, and the
                    // message matches the state updates, so this method's failures are logged
                    // under that shared label.
                    exlog.insexception("cg_applicationDAO.cs updateapplication_Iouid", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改支付、状态
        /// </summary>
        public LS.Model.transitinfo updateapplication_iouid(string strIouid, string strState, string strPaystate)
        {
            string strStateSql = "";
            // A blank strState leaves state untouched while pay is always written. Example:
            // strState "" gives "UPDATE cg_application SET pay=@pay where appiouid=@appiouid", and
            // strState "采购中" gives "SET pay=@pay, state=@state".
            if(!string.IsNullOrWhiteSpace(strState))
            {
                strStateSql = ", state=@state";
            }

            trinfo = new LS.Model.transitinfo();
            using (SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand sc = sqlcon.CreateCommand();
                sc.CommandType = CommandType.Text;
                sc.CommandText = @"UPDATE cg_application SET pay=@pay" + strStateSql + @" where appiouid=@appiouid";
                sc.Parameters.AddWithValue("@appiouid", strIouid);
                // @state is bound as an empty string when null, but it is referenced only when the
                // state clause was appended.
                sc.Parameters.AddWithValue("@state", strState ?? "");
                sc.Parameters.AddWithValue("@pay", strPaystate);
                try
                {
                    if (sqlcon.State == System.Data.ConnectionState.Closed) sqlcon.Open();
                    trinfo.rowsnum = sc.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applicationDAO.cs updateapplication_Iouid", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        public LS.Model.transitinfo updateapplication_iouid(string strIouid, string strState)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand sc = sqlcon.CreateCommand();
                sc.CommandType = CommandType.Text;
                // Overwrites only state, the column that every listing query here filters on, so
                // this call moves an application between those lists.
                sc.CommandText = @"UPDATE cg_application SET state=@state where appiouid=@appiouid";
                sc.Parameters.AddWithValue("@appiouid", strIouid);
                sc.Parameters.AddWithValue("@state", strState);
                try
                {
                    if (sqlcon.State == System.Data.ConnectionState.Closed) sqlcon.Open();
                    trinfo.rowsnum = sc.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applicationDAO.cs updateapplication_iouid", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改（本年度合同登记）
        /// </summary>
        public LS.Model.transitinfo updateapplication_iouid(string strIouid, string strState,string contract,string bid, string maintenance,string installment,string pay,string manager,string funds)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand sc = sqlcon.CreateCommand();
                sc.CommandType = CommandType.Text;
                // Overwrites every registration column at once, so each argument must carry the
                // value to keep even when that value is unchanged. managertime is stamped with the
                // application server's current time.
                sc.CommandText = @"UPDATE cg_application SET state=@state,contract=@contract,bid=@bid,maintenance=@maintenance
                                    ,installment=@installment,pay=@pay,manager=@manager,managertime=@managertime,funds=@funds
                                    where appiouid=@appiouid";
                sc.Parameters.AddWithValue("@appiouid", strIouid);
                sc.Parameters.AddWithValue("@state", strState);
                sc.Parameters.AddWithValue("@contract", contract);
                sc.Parameters.AddWithValue("@bid", bid);
                sc.Parameters.AddWithValue("@maintenance", maintenance);
                sc.Parameters.AddWithValue("@installment", installment);
                sc.Parameters.AddWithValue("@pay", pay);
                sc.Parameters.AddWithValue("@manager", manager);
                sc.Parameters.AddWithValue("@managertime", DateTime.Now);
                sc.Parameters.AddWithValue("@funds", funds);
                try
                {
                    if (sqlcon.State == System.Data.ConnectionState.Closed) sqlcon.Open();
                    trinfo.rowsnum = sc.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applicationDAO.cs updateapplication_iouid", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改同意采购的金额
        /// </summary>
        public LS.Model.transitinfo updateapplication(string appiouid,string strState, double dCount)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand sc = sqlcon.CreateCommand();
                sc.CommandType = CommandType.Text;
                // State and budget are written by one UPDATE, so the approved amount and the new
                // state change together for the matching rows.
                sc.CommandText = @"UPDATE cg_application SET state=@state,budget=@budget where appiouid=@appiouid";
                sc.Parameters.AddWithValue("@appiouid", appiouid);
                sc.Parameters.AddWithValue("@state", strState);
                sc.Parameters.AddWithValue("@budget", dCount);
                try
                {
                    if (sqlcon.State == System.Data.ConnectionState.Closed) sqlcon.Open();
                    trinfo.rowsnum = sc.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applicationDAO.cs updateapplication", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除业务基本表的记录
        /// </summary>
        public LS.Model.transitinfo delapplication(string strAppiouid)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand sc = sqlcon.CreateCommand();
                sc.CommandType = CommandType.Text;
                // The statement names only cg_application. rowsnum is 0 when no row has that
                // appiouid.
                sc.CommandText = @"DELETE cg_application where appiouid=@appiouid";
                sc.Parameters.AddWithValue("@appiouid", strAppiouid);
                try
                {
                    if (sqlcon.State == System.Data.ConnectionState.Closed) sqlcon.Open();
                    trinfo.rowsnum = sc.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_applicationDAO.cs delapplication", ex.Message);
                    trinfo.strException = "删除异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询按工号查询经办人的业务
        /// </summary>
        public LS.Model.datasetinfo selectapplication(string strStaffid, string strProjectName, DateTime dtDateStar, DateTime dtDateEnd, string checker)
        {
            // The date range is always present and comes first, so each optional clause can begin
            // with AND. The range includes the start and excludes the end, the same as
            // selectapplication_year.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" cg_application.applicationdate>=@datestar AND cg_application.applicationdate<@dateend ");
            if (!string.IsNullOrWhiteSpace(strProjectName))
            {
                // The wildcards are concatenated on the server, so the bound text is matched as a
                // substring: "lab" matches any title containing "lab".
                strSql.Append("AND cg_application.title LIKE '%' + @title + '%' ");
            }
            if (!string.IsNullOrWhiteSpace(strStaffid))
            {
                // strStaffid filters the applicant and binds to @applicant, while the checker
                // argument binds to @staffid and is compared with cg_check.checker.
                strSql.Append("AND cg_application.staffid=@applicant ");
            }
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // Trim drops the leading space of the builder text after "where". The checker
            // condition always applies, and the join gives one row per matching check record,
            // newest first. Example: title "lab" with a blank strStaffid yields the date range,
            // then "AND cg_application.title LIKE '%' + @title + '%'", then "AND
            // cg_check.checker=@staffid".
            sc.CommandText = @"select cg_application.* from cg_application left join cg_check on cg_application.appiouid=cg_check.iouid  where " + strSql.ToString().Trim() + @" AND cg_check.checker=@staffid ORDER by cg_application.applicationdate DESC ";
            sc.Parameters.AddWithValue("@staffid", checker);
            sc.Parameters.AddWithValue("@datestar", dtDateStar);
            sc.Parameters.AddWithValue("@dateend", dtDateEnd);
            sc.Parameters.AddWithValue("@title", strProjectName ?? "");
            sc.Parameters.AddWithValue("@applicant", strStaffid ?? "");
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplication", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询按工号查询经办人的业务
        /// </summary>
        public LS.Model.datasetinfo selectapplicationM(string strStaffid, string strProjectName, string contract,string bid, string maintenance,
            string installment, string pay, DateTime dtDateStar, DateTime dtDateEnd,string manager, string department)
        {
            StringBuilder strSql = new StringBuilder();
            // The date range always applies and comes first, with the same inclusive start and
            // exclusive end as the other date queries.
            strSql.Append(" applicationdate>=@datestar AND applicationdate<@dateend ");
            if (!string.IsNullOrWhiteSpace(strProjectName))
            {
                strSql.Append("AND title LIKE '%' + @title + '%' ");
            }
            if (!string.IsNullOrWhiteSpace(strStaffid))
            {
                strSql.Append("AND staffid=@staffid ");
            }
            // From here on, a filter is skipped only for the exact literal "所有". Any other value,
            // including null or empty, adds the clause and, through the ?? "" bindings, matches
            // empty column values. Blank strProjectName and strStaffid instead drop their clauses.
            // Example: pay "是" with every other filter "所有" adds only "AND pay=@pay".
            if (!String.Equals(manager, "所有", StringComparison.Ordinal))
            {
                strSql.Append("AND manager=@manager ");
            }
            if (!String.Equals(contract, "所有", StringComparison.Ordinal))
            {
                strSql.Append("AND contract=@contract ");
            }
            if (!String.Equals(bid, "所有", StringComparison.Ordinal))
            {
                strSql.Append("AND bid=@bid ");
            }
            if (!String.Equals(maintenance, "所有", StringComparison.Ordinal))
            {
                strSql.Append("AND maintenance=@maintenance ");
            }
            if (!String.Equals(installment, "所有", StringComparison.Ordinal))
            {
                strSql.Append("AND installment=@installment ");
            }
            if (!String.Equals(pay, "所有", StringComparison.Ordinal))
            {
                strSql.Append("AND pay=@pay ");
            }
            if (!String.Equals(department, "所有", StringComparison.Ordinal))
            {
                strSql.Append("AND department=@department ");
            }

            dsinfo = new LS.Model.datasetinfo();
            SqlConnection sqlcon = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand sc = sqlcon.CreateCommand();
            // With no optional filter active, the query is just the date range, ordered newest
            // first.
            sc.CommandText = @"select * from cg_application where " + strSql.ToString().Trim() + @" ORDER by applicationdate DESC ";
            // Every parameter is bound whether or not its clause was appended, and the ones the
            // text does not reference are unused.
            sc.Parameters.AddWithValue("@datestar", dtDateStar);
            sc.Parameters.AddWithValue("@dateend", dtDateEnd);
            sc.Parameters.AddWithValue("@title", strProjectName ?? "");
            sc.Parameters.AddWithValue("@staffid", strStaffid ?? "");
            sc.Parameters.AddWithValue("@manager", manager ?? "");
            sc.Parameters.AddWithValue("@contract", contract ?? "");
            sc.Parameters.AddWithValue("@bid", bid ?? "");
            sc.Parameters.AddWithValue("@maintenance", maintenance ?? "");
            sc.Parameters.AddWithValue("@installment", installment ?? "");
            sc.Parameters.AddWithValue("@pay", pay ?? "");
            sc.Parameters.AddWithValue("@department", department ?? "");
            sda.SelectCommand = sc;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_applicationDAO.cs selectapplicationM", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
    }
}
