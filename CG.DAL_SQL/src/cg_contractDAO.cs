/*
 * Stores and looks up rows of the cg_contract table in SQL Server, working with cg_check for
 * reviews and cg_application for payments. Every method builds its own connection from the
 * "lsstring" connection string, which it first passes through configstringDAO.Decryplssting.
 * Writes return a transitinfo holding the affected-row count, and reads return a datasetinfo
 * holding a filled DataSet. On any exception a method logs the message through exlog, puts a fixed
 * Chinese text in strException and returns early. No connection or command is kept between calls,
 * so the methods can be called in any order.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace CG.DAL_SQL
{
    public class cg_contractDAO
    {
        /// <summary>
        /// Reset to a fresh instance at the start of each write method, so a caller gets a new
        /// object per call; the field then holds only the most recent write result.
        /// </summary>
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Reset the same way at the start of each read method; after a failed read its ds stays
        /// unset and strException is filled.
        /// </summary>
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();

        /// <summary>
        /// Failure logger: each catch block passes it "cg_contractDAO.cs" plus a method label and
        /// the exception message.
        /// </summary>
        LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// Decrypts the configured connection string; every method calls it again rather than
        /// caching the plain string.
        /// </summary>
        LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();

        //添加合同
        public LS.Model.transitinfo insContract(string strConid, string strConname, double dPrice, string strCompany, string strManagerid, string strManagername, string strState, string department)
        {
            // Starting from a new transitinfo means a failed insert returns rowscount at its
            // default and not a count left over from an earlier call.
            trinfo = new LS.Model.transitinfo();
            // The using block disposes the connection on both the normal and the early-return
            // path.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand com = conn.CreateCommand();
                com.CommandType = CommandType.Text;
                com.CommandText = @"INSERT INTO cg_contract (conid,conname,department,price,company,managerid,managername,managerdate,state,signdate)
                    VALUES (@conid,@conname,@department,@price,@company,@managerid,@managername,@managerdate,@state,@signdate)";
                com.Parameters.AddWithValue("@conid", strConid);
                com.Parameters.AddWithValue("@conname", strConname);
                com.Parameters.AddWithValue("@department", department);
                com.Parameters.AddWithValue("@price", dPrice);
                com.Parameters.AddWithValue("@company", strCompany);
                com.Parameters.AddWithValue("@managerid", strManagerid);
                com.Parameters.AddWithValue("@managername", strManagername);
                // managerdate is taken from the web server's clock at insert time, not from the
                // caller.
                com.Parameters.AddWithValue("@managerdate", System.DateTime.Now);
                com.Parameters.AddWithValue("@state", strState);
                // 1900-01-01 marks a contract that has not been signed yet; selectContractM
                // matches this exact value so unsigned contracts still appear in its results.
                com.Parameters.AddWithValue("@signdate", Convert.ToDateTime("1900-01-01"));//空日期
                try
                {
                    // A just-built connection is always Closed, so this check always opens it
                    // here.
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // ExecuteNonQuery returns 1 for a successful single-row insert; callers read
                    // that number from rowscount.
                    trinfo.rowscount = com.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_contractDAO.cs insContract", ex.Message);
                    // Only the friendly text reaches the caller; the technical message goes to the
                    // log alone.
                    trinfo.strException = "插入合同记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        //修改合同时合同经理给出的信息
        public LS.Model.transitinfo updateContract(string strConotherid, string strCorporate, string strConsigner, string strDepositbank,
            string strBankaccount, string strSignname, DateTime dtSigndate, DateTime dtEnddate,
            string strManager, string strManagername, string strState, string strConid)
        {
            // This overload records the signing details (other party id, bank, signer, sign and
            // end dates) and also rewrites the manager and state, matched on conid.
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand com = conn.CreateCommand();
                com.CommandType = CommandType.Text;
                // When no row has the given conid the update touches nothing and rowscount comes
                // back 0, with no exception and strException left empty.
                com.CommandText = @"UPDATE cg_contract SET conotherid=@conotherid,corporate=@corporate,consigner=@consigner,depositbank=@depositbank,
                  bankaccount=@bankaccount,signname=@signname,signdate=@signdate,enddate=@enddate,managerid=@managerid,managername=@managername,state=@state where conid=@conid";
                com.Parameters.AddWithValue("@conotherid", strConotherid);
                com.Parameters.AddWithValue("@corporate", strCorporate);
                com.Parameters.AddWithValue("@consigner", strConsigner);
                com.Parameters.AddWithValue("@depositbank", strDepositbank);
                com.Parameters.AddWithValue("@bankaccount", strBankaccount);
                com.Parameters.AddWithValue("@signname", strSignname);
                com.Parameters.AddWithValue("@signdate", dtSigndate);
                com.Parameters.AddWithValue("@enddate", dtEnddate);
                com.Parameters.AddWithValue("@managerid", strManager);
                com.Parameters.AddWithValue("@managername", strManagername);
                com.Parameters.AddWithValue("@state", strState);
                com.Parameters.AddWithValue("@conid", strConid);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowscount = com.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_contractDAO.cs updateContract", ex.Message);
                    trinfo.strException = "修改异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// This overload rewrites the supplier details, attachment, checkstate and price of the
        /// contract with the given conid, and also its manager and state. It logs under the same
        /// label as the other overload, so a log entry does not show which of the two failed.
        /// </summary>
        public LS.Model.transitinfo updateContract(string strConname, string strCompany, string strAddress, string strTel, string strEmail, string strBusinesslicense,
            string strAttachment, string checkstate, double dPrice, string strManager, string strManagername, string strState, string strConid)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand com = conn.CreateCommand();
                com.CommandType = CommandType.Text;
                com.CommandText = @"UPDATE cg_contract SET conname=@conname,company=@company,address=@address,tel=@tel,email=@email,businesslicense=@businesslicense,
                    attachment=@attachment,checkstate=@checkstate,price=@price,managerid=@managerid,managername=@managername,state=@state where conid=@conid";
                com.Parameters.AddWithValue("@conname", strConname);
                com.Parameters.AddWithValue("@company", strCompany);
                com.Parameters.AddWithValue("@address", strAddress);
                com.Parameters.AddWithValue("@tel", strTel);
                com.Parameters.AddWithValue("@email", strEmail);
                com.Parameters.AddWithValue("@businesslicense", strBusinesslicense);
                com.Parameters.AddWithValue("@attachment", strAttachment);
                com.Parameters.AddWithValue("@checkstate", checkstate);
                com.Parameters.AddWithValue("@price", dPrice);
                com.Parameters.AddWithValue("@managerid", strManager);
                com.Parameters.AddWithValue("@managername", strManagername);
                com.Parameters.AddWithValue("@state", strState);
                com.Parameters.AddWithValue("@conid", strConid);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowscount = com.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_contractDAO.cs updateContract", ex.Message);
                    trinfo.strException = "修改异常。";
                    return trinfo;
                }
            }
            return trinfo;
            
        }

        /// <summary>
        /// 查询合同 编辑、审核通过
        /// </summary>
        public LS.Model.datasetinfo selectContractlist(string staffid, string strState)
        {
            // strState is reused below to hold a SQL fragment, so its original value is kept here
            // for the @state parameter.
            string strStateValue = strState;
            bool bHasState = !string.IsNullOrWhiteSpace(strState);
            if (string.IsNullOrWhiteSpace(strState))
            {
                // With no state given, the list shows the manager's contracts that are either in
                // '编辑' or in '审核通过'.
                strState = "AND (state='编辑' OR state='审核通过') ";
            }
            else
            {
                // With a state given, it is passed as a parameter. For example, strState "审核通过"
                // gives "select * from cg_contract where managerid=@managerid AND state=@state"
                // with @state = "审核通过".
                strState = "AND state=@state";
            }
            dsinfo = new LS.Model.datasetinfo();
            // The connection is not opened here, because SqlDataAdapter.Fill opens a closed
            // connection itself and closes it again when done.
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand com = conn.CreateCommand();
            com.CommandText = "select * from cg_contract where managerid=@managerid " + strState;
            com.Parameters.AddWithValue("@managerid", staffid);
            // @state is added only when the fragment above refers to it, so the parameter list
            // always matches the SQL text.
            if (bHasState)
            {
                com.Parameters.AddWithValue("@state", strStateValue);
            }
            da.SelectCommand = com;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_contractDAO.cs selectContractlist", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// Lists a manager's contracts that have left the '编辑' state and have not yet been fully
        /// paid.
        /// </summary>
        public LS.Model.datasetinfo selectContractlist(string staffid)
        {
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand com = conn.CreateCommand();
            // The NOT IN subquery drops any contract that has a cg_application row whose appiouid
            // equals its conid and whose pay is '付清'. A contract with only partly paid
            // applications stays in the list.
            com.CommandText = @"select cg_contract.* from cg_contract where cg_contract.managerid=@managerid AND cg_contract.state <> '编辑' AND cg_contract.conid NOT IN (SELECT cg_application.appiouid from cg_application WHERE cg_application.pay='付清' AND cg_application.appiouid=cg_contract.conid)";
            com.Parameters.AddWithValue("@managerid", staffid);
            da.SelectCommand = com;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_contractDAO.cs selectContractlist", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        
        //按合同编号查询
        public LS.Model.datasetinfo selectContract(string strConid)//合同编号作为主键，可唯一确定一条记录
        {
            // conid is the key, so the DataSet holds at most one row; an unknown conid gives an
            // empty table, not an error.
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection Conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand Com = Conn.CreateCommand();
                Com.CommandText = "select * from [cg_contract] where conid=@conid";
                Com.Parameters.AddWithValue("conid", strConid);
                SqlDataAdapter sda = new SqlDataAdapter();
                System.Data.DataSet ds = new DataSet();
                sda.SelectCommand = Com;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_contractDAO.cs selectContract 2", ex.Message);
                    dsinfo.strException = "按合同编号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// Returns every contract in exactly the given state, for all managers.
        /// </summary>
        public LS.Model.datasetinfo select_state1(string strState)
        {
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand com = conn.CreateCommand();
            com.CommandText = "select * from cg_contract where state =@state";
            com.Parameters.AddWithValue("@state", strState);
            da.SelectCommand = com;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                // The log label here reads selectBid_state, so failures of this method appear in
                // the log under that name.
                exlog.insexception("cg_contractDAO.cs selectBid_state", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        //根据审核人和确认情况查询合同
        public LS.Model.datasetinfo selectcontract(string staffid, string checkdecided)
        {
            // Finds the contracts that a given staff member reviewed, filtered by the review
            // outcome stored in cg_check.checkdecided.
            dsinfo = new LS.Model.datasetinfo();
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand com = conn.CreateCommand();
            // A contract is returned once even if it has several matching cg_check rows, because
            // the match is an IN test on conid.
            com.CommandText = @"select cg_contract.* from cg_contract where cg_contract.conid IN (select cg_check .iouid from cg_check where cg_check .type=@type and cg_check.checker=@staffid AND cg_check.checkdecided=@checkdecided )";
            com.Parameters.AddWithValue("@staffid", staffid);
            // The fixed type value restricts the check rows to contract reviews, since cg_check
            // also carries other kinds of items.
            com.Parameters.AddWithValue("@type", "合同");
            com.Parameters.AddWithValue("@checkdecided", checkdecided);
            da.SelectCommand = com;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_contractDAO.cs selectcontract", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        //修改合同审核状态
        public LS.Model.transitinfo updatecontract(string strIouid, string strState)
        {
            // Sets only the state column of the contract whose conid equals strIouid.
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand com = conn.CreateCommand();
                com.CommandType = CommandType.Text;
                com.CommandText = "UPDATE cg_contract SET state=@state where conid=@conid";
                com.Parameters.AddWithValue("@conid", strIouid);
                com.Parameters.AddWithValue("@state", strState);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // Unlike the other write methods, this one stores the count in rowsnum, so
                    // callers must read that member to see whether a row changed.
                    trinfo.rowsnum = com.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_contractDAO.cs updatecontract", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Search for contracts that a given checker has a contract check row for. It filters on
        /// sign date and, optionally, on name and company substrings, newest signature first.
        /// </summary>
        public LS.Model.datasetinfo selectContract(string strContractName, string strCom, DateTime dtDateStar, DateTime dtDateEnd,string checker)
        {
            dsinfo = new LS.Model.datasetinfo();
            StringBuilder sph = new StringBuilder();
            //按标名称
            sph.Append(" cg_contract.signdate>=@datestar AND cg_contract.signdate<@dateend ");
            if (!string.IsNullOrWhiteSpace(strContractName))
            {
                // The pattern is built in SQL around the parameter, so "pump" matches any conname
                // containing "pump". Wildcard characters typed by the user, such as % or _, still
                // act as wildcards.
                sph.Append("AND cg_contract.conname LIKE '%' + @conname + '%' ");
            }
            if (!string.IsNullOrWhiteSpace(strCom))
            {
                sph.Append("AND cg_contract.company LIKE '%' + @company + '%' ");
            }
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand com = conn.CreateCommand();
            // Trim removes the leading space of the date clause. With only a name given, the WHERE
            // reads "signdate>=@datestar AND signdate<@dateend AND conname LIKE ... AND
            // cg_contract.conid IN (...)".
            com.CommandText = "select cg_contract.* from cg_contract where " + sph.ToString().Trim() + " AND  cg_contract.conid IN (select cg_check .iouid from cg_check where cg_check.type='合同'AND cg_check.checker=@checker)  ORDER by  cg_contract.signdate DESC ";
            com.Parameters.AddWithValue("@datestar", dtDateStar);
            com.Parameters.AddWithValue("@dateend", dtDateEnd);
            if (!string.IsNullOrWhiteSpace(strContractName))
            {
                com.Parameters.AddWithValue("@conname", strContractName);
            }
            if (!string.IsNullOrWhiteSpace(strCom))
            {
                com.Parameters.AddWithValue("@company", strCom);
            }
            // A null checker is sent as DBNull; under SQL's usual NULL comparison, checker=NULL
            // matches no check row and the result is empty.
            com.Parameters.AddWithValue("@checker", (object)checker ?? DBNull.Value);
            da.SelectCommand = com;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_contractDAO.cs selectContract", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        //最新查询确认查询
        public LS.Model.datasetinfo selectContract_check(string strContractName, string strCom, DateTime dtDateStar, DateTime dtDateEnd, string checker)
        {
            // Unlike selectContract, the date range here applies to cg_check.checktime, the time
            // of the review, not to the contract's sign date, and results are ordered by id
            // descending.
            dsinfo = new LS.Model.datasetinfo();
            StringBuilder sph = new StringBuilder();
            //按标名称
            
            if (!string.IsNullOrWhiteSpace(strContractName))
            {
                // Each optional clause begins with AND because it follows the closing bracket of
                // the IN subquery and not a WHERE of its own.
                sph.Append("AND cg_contract.conname LIKE '%' + @conname + '%' ");
            }
            if (!string.IsNullOrWhiteSpace(strCom))
            {
                sph.Append("AND cg_contract.company LIKE '%' + @company + '%' ");
            }
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand com = conn.CreateCommand();
            // With neither name nor company given, sph is empty and the query ends ") ORDER by
            // cg_contract.id DESC". With both given, two AND ... LIKE clauses sit between the
            // bracket and ORDER by.
            com.CommandText = "select cg_contract.* from cg_contract where cg_contract.conid IN (select cg_check .iouid from cg_check where  cg_check.type='合同' AND cg_check.checker=@checker AND  cg_check.checktime>=@datestar AND cg_check.checktime<@dateend ) "+ sph.ToString().Trim() + " ORDER by cg_contract.id DESC ";
            com.Parameters.AddWithValue("@checker", (object)checker ?? DBNull.Value);
            com.Parameters.AddWithValue("@datestar", dtDateStar);
            com.Parameters.AddWithValue("@dateend", dtDateEnd);
            if (!string.IsNullOrWhiteSpace(strContractName))
            {
                com.Parameters.AddWithValue("@conname", strContractName);
            }
            if (!string.IsNullOrWhiteSpace(strCom))
            {
                com.Parameters.AddWithValue("@company", strCom);
            }
            da.SelectCommand = com;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_contractDAO.cs selectContract_check", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// Manager-side search over all contracts. "所有" in managerid or department means no filter
        /// on that column, and unsigned contracts always pass the date test.
        /// </summary>
        public LS.Model.datasetinfo selectContractM(string strContractName, string strCom, DateTime dtDateStar, DateTime dtDateEnd, string managerid, string department)
        {
            dsinfo = new LS.Model.datasetinfo();
            StringBuilder sph = new StringBuilder();
            //按标名称
            sph.Append(" ((signdate>=@datestar AND signdate<@dateend) Or signdate = '" + Convert.ToDateTime("1900-01-01").ToString() + "') ");
            if (!string.IsNullOrWhiteSpace(strContractName))
            {
                sph.Append("AND conname LIKE '%' + @conname + '%' ");
            }
            if (!string.IsNullOrWhiteSpace(strCom))
            {
                sph.Append("AND company LIKE '%' + @company + '%' ");
            }
            // Only the exact string "所有" skips the filter; a null or empty managerid still adds
            // the clause.
            if (managerid != "所有")
            {
                sph.Append("AND managerid=@managerid ");
            }
            if (department != "所有")
            {
                sph.Append("AND department=@department ");
            }

            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand com = conn.CreateCommand();
            com.CommandText = "select * from cg_contract where " + sph.ToString().Trim() + " ORDER by signdate DESC ";
            com.Parameters.AddWithValue("@datestar", dtDateStar);
            com.Parameters.AddWithValue("@dateend", dtDateEnd);
            if (!string.IsNullOrWhiteSpace(strContractName))
            {
                com.Parameters.AddWithValue("@conname", strContractName);
            }
            if (!string.IsNullOrWhiteSpace(strCom))
            {
                com.Parameters.AddWithValue("@company", strCom);
            }
            if (managerid != "所有")
            {
                // A null managerid gets here because null is not "所有", and it is sent as DBNull.
                // Under the usual NULL comparison that matches no row, so the result is empty;
                // department below behaves the same way.
                com.Parameters.AddWithValue("@managerid", (object)managerid ?? DBNull.Value);
            }
            if (department != "所有")
            {
                com.Parameters.AddWithValue("@department", (object)department ?? DBNull.Value);
            }
            da.SelectCommand = com;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_contractDAO.cs selectContractM", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        //删除合同

        public LS.Model.transitinfo delContractIouid(string Iouid)
        {
            // Deletes the contract with the given conid; related rows in cg_check or
            // cg_application are not touched here.
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand com = conn.CreateCommand();
                com.CommandType = CommandType.Text;
                // "DELETE cg_contract" is T-SQL shorthand for DELETE FROM cg_contract.
                com.CommandText = "DELETE cg_contract where conid=@conid";
                com.Parameters.AddWithValue("@conid", Iouid);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // rowscount is 0 when no contract has that conid, and no exception is raised
                    // in that case.
                    trinfo.rowscount = com.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_contractDAO.cs delContractIouid", ex.Message);
                    trinfo.strException = "删除合同异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
