/*
 * Reads and writes payment-plan rows in the SQL Server table cg_pay: inserting planned or fully
 * paid entries, changing state and accounting fields, deleting by row id or by conid, and querying
 * by contract, manager, state, department, funds and planned date. Every method builds its own
 * SqlConnection from the "lsstring" connection string passed through
 * configstringDAO.Decryplssting, runs one parameterized command and reports back through a
 * transitinfo (writes) or datasetinfo (reads). Errors never propagate: they are logged through
 * exlog and turned into a Chinese message in strException. The only state kept between calls is
 * the result object held in trinfo or dsinfo, which each call replaces.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using LS.Model;
namespace CG.DAL_SQL
{
    /// <summary>
    /// Data access for cg_pay. Methods need no particular call order, since each one opens and
    /// releases its own connection.
    /// </summary>
    public class cg_payDAO
    {
        /// <summary>
        /// Result holder for write methods. Each write assigns a new instance here before filling
        /// it, so an object returned by an earlier call is not changed by a later one.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Result holder for query methods, replaced with a new instance at the start of each query
        /// in the same way as trinfo.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Receives a method label and the exception message whenever a command fails; callers only
        /// ever see strException.
        /// </summary>
        LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// Supplies Decryplssting, which every method applies to the configured connection string
        /// before opening a connection.
        /// </summary>
        LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();


        #region 插入记录
        /// <summary>
        /// Inserts a row holding only the plan: the money, cumulativescale, payeddate and paynote
        /// columns are not in the insert, so they get whatever the table gives them. On success
        /// rowscount holds the number of rows inserted.
        /// </summary>
        public transitinfo insPay(string strConid, string strConname, string strDepartment,string funds, int payorder, DateTime dtPlanpaydate, double dplanMoney, double dplanCumulativescale, string strState, string strManagerid, string strManagername)
        {
            trinfo = new transitinfo();
            // The using block closes the connection on every path out of the method, including the
            // early return in the catch.
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandType = CommandType.Text;
                mycom.CommandText = "INSERT INTO cg_pay (conid,conname,payorder,planpaydate,planmoney,plancumulativescale,managerid,managername,managerdate,state,department,funds)"
                + "VALUES (@conid,@conname,@payorder,@planpaydate,@planmoney,@plancumulativescale,@managerid,@managername,@managerdate,@state,@department,@funds)";
                mycom.Parameters.AddWithValue("@conid", strConid);
                mycom.Parameters.AddWithValue("@conname", strConname);
                mycom.Parameters.AddWithValue("@payorder", payorder);
                mycom.Parameters.AddWithValue("@planpaydate", dtPlanpaydate);
                mycom.Parameters.AddWithValue("@planmoney", dplanMoney);
                mycom.Parameters.AddWithValue("@plancumulativescale", dplanCumulativescale);
                mycom.Parameters.AddWithValue("@managerid", strManagerid);
                mycom.Parameters.AddWithValue("@managername", strManagername);
                // managerdate is stamped from the clock of the machine running this code at the
                // moment of the call, not passed in by the caller.
                mycom.Parameters.AddWithValue("@managerdate", System.DateTime.Now);
                mycom.Parameters.AddWithValue("@state", strState);
                mycom.Parameters.AddWithValue("@department", strDepartment);
                mycom.Parameters.AddWithValue("@funds", funds);
                try
                {
                    // A newly created connection always starts closed, so this check always opens
                    // it here.
                    if (myconnect.State == ConnectionState.Closed)
                    {
                        myconnect.Open();
                    }
                    trinfo.rowscount = mycom.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // On failure rowscount is not assigned; callers should test strException
                    // before trusting rowscount.
                    exlog.insexception("cg_payDAO.cs insPay", ex.Message);
                    trinfo.strException = "插入记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //插入全部支付记录
       public transitinfo insPay(string strConid,string strConname,string strDepartment, string funds, int payorder, DateTime dtPlanpaydate, double dplanMoney, double dplanCumulativescale, DateTime Paydate, double dMoney, double dCumulativescale, string strPayNote,  string strState, string strManagerid, string strManagername)
        {
            // Same as the plan-only insPay, but also records the actual payment: money,
            // cumulativescale, payeddate and paynote are written in the same row.
            trinfo = new transitinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandType = CommandType.Text;
                // The column list and the VALUES list must stay in the same order; parameters are
                // matched by name, so the order of the AddWithValue calls below does not matter.
                mycom.CommandText = "INSERT INTO cg_pay (conid,conname,payorder,planmoney,plancumulativescale,planpaydate,money,cumulativescale,payeddate,managerid,managername,managerdate,state,paynote,department,funds)"
                + "VALUES (@conid,@conname,@payorder,@planmoney,@plancumulativescale,@planpaydate,@money,@cumulativescale,@payeddate,@managerid,@managername,@managerdate,@state,@paynote,@department,@funds)";
                mycom.Parameters.AddWithValue("@conid", strConid);
                mycom.Parameters.AddWithValue("@conname", strConname);
                mycom.Parameters.AddWithValue("@payorder",payorder);

                mycom.Parameters.AddWithValue("@planmoney", dplanMoney);
                mycom.Parameters.AddWithValue("@plancumulativescale", dplanCumulativescale);
                mycom.Parameters.AddWithValue("@planpaydate",dtPlanpaydate);

                mycom.Parameters.AddWithValue("@money", dMoney);
                mycom.Parameters.AddWithValue("@cumulativescale",dCumulativescale);
                mycom.Parameters.AddWithValue("@payeddate",Paydate);

                mycom.Parameters.AddWithValue("@managerid", strManagerid);
                mycom.Parameters.AddWithValue("@managername", strManagername);
                mycom.Parameters.AddWithValue("@managerdate",System.DateTime.Now);

                mycom.Parameters.AddWithValue("@state", strState);
                mycom.Parameters.AddWithValue("@paynote", strPayNote);
                mycom.Parameters.AddWithValue("@department", strDepartment);
                mycom.Parameters.AddWithValue("@funds", funds);
                try
                {
                    if (myconnect.State == ConnectionState.Closed)
                    {
                        myconnect.Open();
                    }
                    trinfo.rowscount = mycom.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs insPay", ex.Message);
                    trinfo.strException = "插入记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion
        #region 更新支付状态
        /// <summary>
        /// Sets state and payeddate on the row whose id equals strPayid. rowscount becomes 0 when
        /// no row has that id.
        /// </summary>
        public transitinfo updatepay(string strPayid,string strState,string strPaydate)
        {
            trinfo = new transitinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandType = CommandType.Text;
                mycom.CommandText = "UPDATE cg_pay SET state=@state,payeddate=@payeddate where id=@payid";
                mycom.Parameters.AddWithValue("@payid", strPayid);
                mycom.Parameters.AddWithValue("@state", strState);
                // The date is bound as text, so turning it into the column's type is left to SQL
                // Server and depends on the string's format.
                mycom.Parameters.AddWithValue("@payeddate", strPaydate);
                try
                {
                    if (myconnect.State == ConnectionState.Closed)
                    {
                        myconnect.Open();
                    }
                    trinfo.rowscount = mycom.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs updatePay", ex.Message);
                    trinfo.strException = "修改异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Records the payment and accountant details for one row. accountantDateLast is always
        /// written, while accountantDate is written only when its year is not 1900.
        /// </summary>
        public transitinfo updatepay(string strPayid, string strState,DateTime strPaydate,double dMoney,double dCumulativescale, string StrPayNote,  string accountantId, string accountantName,DateTime accountantDate,DateTime accountantDateLast)
        {
            string strInStr = "";
            // The year is compared as a string. For example, an accountantDate of 1 January 1900
            // leaves strInStr empty, so the SET clause omits accountantDate and the column keeps
            // its current value; any other year adds "accountantDate=@accountantDate," to the
            // clause.
            if (!String.Equals(accountantDate.Year.ToString(), "1900", StringComparison.Ordinal))
            {
                strInStr = "accountantDate=@accountantDate,";
            }
            trinfo = new transitinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandType = CommandType.Text;
                // strInStr is placed just before accountantDateLast, and its trailing comma keeps
                // the SET list valid whether or not it is present.
                mycom.CommandText = @"UPDATE cg_pay SET state=@state,payeddate=@payeddate,money=@money,cumulativescale=@cumulativescale,
                    paynote=@paynote,accountantId=@accountantId,accountantName=@accountantName, " + strInStr + " accountantDateLast =@accountantDateLast  where id=@id";
                mycom.Parameters.AddWithValue("@id", strPayid);
                mycom.Parameters.AddWithValue("@state", strState);
                mycom.Parameters.AddWithValue("@payeddate", strPaydate);
                mycom.Parameters.AddWithValue("@money", dMoney);
                mycom.Parameters.AddWithValue("@cumulativescale",dCumulativescale);
                mycom.Parameters.AddWithValue("@paynote", StrPayNote);
                mycom.Parameters.AddWithValue("@accountantId", accountantId);
                mycom.Parameters.AddWithValue("@accountantName", accountantName);
                // Bound in both cases; when strInStr is empty the query text does not reference
                // @accountantDate.
                mycom.Parameters.AddWithValue("@accountantDate", accountantDate);
                mycom.Parameters.AddWithValue("@accountantDateLast", accountantDateLast);
                try
                {
                    if (myconnect.State == ConnectionState.Closed)
                    {
                        myconnect.Open();
                    }
                    trinfo.rowscount = mycom.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs updatePay", ex.Message);
                    trinfo.strException = "修改异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion
        #region 删除支付记录
        /// <summary>
        /// Removes the single row whose id equals strPayid; rowscount is 0 when no row matched.
        /// </summary>
        public transitinfo delPay(string strPayid)
        {
            trinfo = new transitinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandType = CommandType.Text;
                mycom.CommandText = "DELETE cg_pay where id=@id";
                mycom.Parameters.AddWithValue("@id", strPayid);
                try
                {
                    if (myconnect.State == ConnectionState.Closed)
                    {
                        myconnect.Open();
                    }
                    trinfo.rowscount = mycom.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs delPay", ex.Message);
                    trinfo.strException = "删除付款异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// Deletes every cg_pay row whose conid equals the given value, so one call can remove a
        /// whole contract's payment plan; rowscount gives how many rows went.
        /// </summary>
        public transitinfo delPayIouid(string Iouid)
        {
            trinfo = new transitinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandType = CommandType.Text;
                mycom.CommandText = "DELETE cg_pay where conid=@conid";
                mycom.Parameters.AddWithValue("@conid", Iouid);
                try
                {
                    if (myconnect.State == ConnectionState.Closed)
                    {
                        myconnect.Open();
                    }
                    trinfo.rowscount = mycom.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs delPayIouid", ex.Message);
                    trinfo.strException = "删除付款异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion
        #region 查询支付信息 根据合同编号
        /// <summary>
        /// Returns all cg_pay rows for one conid in the first table of dsinfo.ds; an unknown conid
        /// gives an empty table, not an error.
        /// </summary>
        public datasetinfo selectPay(string strConid)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandText = "select * from [cg_pay] where conid=@conid";
                mycom.Parameters.AddWithValue("@conid", strConid);
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                adapter.SelectCommand = mycom;
                try
                {
                    // SqlDataAdapter.Fill opens the closed connection itself and closes it again,
                    // which is why query methods never call Open.
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs selectPay 2", ex.Message);
                    dsinfo.strException = "按编号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion
        #region 查询支付信息 根据经办人及支付状态,付款日期
        /// <summary>
        /// Lists one manager's rows in one state whose planned date falls on or before planpaydate,
        /// optionally narrowed by department and funds, ordered by planned date.
        /// </summary>
        public datasetinfo selectPay(string managerid,string state,DateTime planpaydate,string strDepartment,string funds)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The original filter values are kept here because the same variables are reused
                // below to hold SQL fragments.
                string strFundsValue = funds;
                string strDepartmentValue = strDepartment;
                // The literal "所有支付方式" for funds and "所有" for department turn that filter off by
                // leaving its fragment empty; any other value becomes an equality test.
                if (String.Equals(funds, "所有支付方式", StringComparison.Ordinal))
                {
                    funds = "";
                }
                else
                {
                    funds = "AND funds=@funds";
                }
                if (String.Equals(strDepartment, "所有",  StringComparison.Ordinal))
                {
                    strDepartment = "";
                }
                else
                {
                    strDepartment = "AND department=@department ";

                }
                SqlCommand mycom = myconnect.CreateCommand();
         
                    // The fragments are joined with spaces, so an empty fragment only leaves extra
                    // whitespace in the SQL.
                    mycom.CommandText = "select * from [cg_pay] where managerid=@managerid AND state=@state AND planpaydate<@planpaydate " + strDepartment + " " + funds + " order by planpaydate";


                mycom.Parameters.AddWithValue("@managerid", managerid);
                mycom.Parameters.AddWithValue("@state", state);
                // The bound is moved one day later and compared with "<". For a planpaydate of day
                // D at midnight, the bound becomes midnight of D+1, so rows at any time on D are
                // included.
                mycom.Parameters.AddWithValue("@planpaydate", planpaydate.AddDays(1));
                // Both filter parameters are always bound, even when their fragment was dropped;
                // ?? "" keeps the parameter from carrying a null value.
                mycom.Parameters.AddWithValue("@department", strDepartmentValue ?? "");
                mycom.Parameters.AddWithValue("@funds", strFundsValue ?? "");
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                adapter.SelectCommand = mycom;
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs selectPay 2", ex.Message);
                    dsinfo.strException = "查询支付记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Lists rows planned on or before planpaydate across all managers, each paired with its
        /// cg_quota row. The literal "所有" switches off the state or department filter, and "所有支付类别"
        /// switches off the funds filter.
        /// </summary>
        public datasetinfo selectPay(string state, DateTime planpaydate, string strDepartment, string funds)
        {
            
            dsinfo = new datasetinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strFundsValue = funds;
                string strDepartmentValue = strDepartment;
                string strStateValue = state;
                // This overload tests funds against "所有支付类别", while the other overloads test
                // against "所有支付方式"; callers must pass the literal matching the overload they call.
                if (String.Equals(funds, "所有支付类别", StringComparison.Ordinal))
                {
                    funds = "";
                }
                else
                {
                    funds = "AND cg_pay.funds=@funds";
                }
                if (String.Equals(strDepartment, "所有", StringComparison.Ordinal))
                {
                    strDepartment = "";
                }
                else
                {
                    strDepartment = "AND cg_pay.department=@department ";
                }
                if (String.Equals(state, "所有", StringComparison.Ordinal))
                {
                    state = "";
                }
                else
                {
                    state = "AND cg_pay.state=@state ";
                }
                SqlCommand mycom = myconnect.CreateCommand();

                // quotamoney is the negated cg_quota.money; for example a quota money of -500
                // gives 500. Because of the left join, payments with no quota row still appear,
                // with quotamoney null, and a payment with several quota rows appears once for
                // each.
                mycom.CommandText = "select cg_pay.*,0- cg_quota.money as quotamoney from [cg_pay] left join cg_quota ON cg_pay.id=cg_quota.payid  where cg_pay.planpaydate<@planpaydate  " + state + " " + strDepartment + " " + funds + " order by cg_pay.planpaydate";
                mycom.Parameters.AddWithValue("@planpaydate", planpaydate.AddDays(1));
                mycom.Parameters.AddWithValue("@state", strStateValue ?? "");
                mycom.Parameters.AddWithValue("@department", strDepartmentValue ?? "");
                mycom.Parameters.AddWithValue("@funds", strFundsValue ?? "");
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                adapter.SelectCommand = mycom;
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs selectPay 2", ex.Message);
                    dsinfo.strException = "查询支付记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Same filters as the overload above, but over a planned-date range that includes both
        /// ends, and keeping only rows joined to a quota whose money is below zero.
        /// </summary>
        public datasetinfo selectPay(string state,DateTime planpaydate, DateTime planpaydate1, string strDepartment, string funds)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strFundsValue = funds;
                string strDepartmentValue = strDepartment;
                string strStateValue = state;
                if (String.Equals(funds, "所有支付方式", StringComparison.Ordinal))
                {
                    funds = "";
                }
                else
                {
                    funds = "AND cg_pay.funds=@funds";
                }
                if (String.Equals(strDepartment, "所有", StringComparison.Ordinal))
                {
                    strDepartment = "";
                }
                else
                {
                    strDepartment = "AND cg_pay.department=@department ";
                }
                if (String.Equals(state, "所有", StringComparison.Ordinal))
                {
                    state = "";
                }
                else
                {
                    state = "AND cg_pay.state=@state ";
                }
                SqlCommand mycom = myconnect.CreateCommand();

                // The condition cg_quota.money<0 is not true for rows where the left join found no
                // quota, so only payments that have a negative quota are returned.
                mycom.CommandText = "select cg_pay.*,0- cg_quota.money as quotamoney from [cg_pay] left join cg_quota ON cg_pay.id=cg_quota.payid  where cg_pay.planpaydate>=@planpaydate AND  cg_pay.planpaydate<@planpaydate1  " + state + " " + strDepartment + " " + funds + " AND cg_quota.money<0 order by cg_pay.planpaydate";
                mycom.Parameters.AddWithValue("@planpaydate", planpaydate);
                // Only the upper bound is moved a day forward. With planpaydate day A and
                // planpaydate1 day B, both at midnight, the range covers all of A up to the end of
                // B.
                mycom.Parameters.AddWithValue("@planpaydate1", planpaydate1.AddDays(1));
                mycom.Parameters.AddWithValue("@state", strStateValue ?? "");
                mycom.Parameters.AddWithValue("@department", strDepartmentValue ?? "");
                mycom.Parameters.AddWithValue("@funds", strFundsValue ?? "");
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                adapter.SelectCommand = mycom;
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs selectPay 2", ex.Message);
                    dsinfo.strException = "查询支付记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Lists rows with funds "专项支付" in the given state, planned on or before planpaydate,
        /// optionally narrowed by department. The literal "所有" turns off the department filter.
        /// </summary>
        public datasetinfo selectPay(string state, DateTime planpaydate, string strDepartment)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strDepartmentValue = strDepartment;
                if (String.Equals( strDepartment, "所有", StringComparison.Ordinal))
                {
                    strDepartment = "";
                }
                else
                {
                    strDepartment = "AND cg_pay.department=@department ";
                }
                SqlCommand mycom = myconnect.CreateCommand();

                // A row is excluded when its conid appears as appid in any cg_quota row whose
                // state is not '完成'.
                mycom.CommandText = "select cg_pay.* from [cg_pay] " +
                  "where cg_pay.state=@state AND cg_pay.planpaydate<@planpaydate AND cg_pay.funds=@funds " + strDepartment + " AND cg_pay.conid NOT IN (select cg_quota.appid from cg_quota where  cg_quota.state !='完成') order by cg_pay.planpaydate";
                mycom.Parameters.AddWithValue("@state",state);
                // This overload has no funds argument; the funds value is fixed here.
                mycom.Parameters.AddWithValue("@funds","专项支付");
                mycom.Parameters.AddWithValue("@planpaydate", planpaydate.AddDays(1));
                mycom.Parameters.AddWithValue("@department", strDepartmentValue ?? "");
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                adapter.SelectCommand = mycom;
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs selectPay 2", ex.Message);
                    dsinfo.strException = "查询支付记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion
        #region 查询支付信息 根据记录编号
        /// <summary>
        /// Looks up one row by its id; dsinfo.ds holds an empty table when nothing matches.
        /// </summary>
        public datasetinfo select_Payid(string strId)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandText = "select * from [cg_pay] where id=@id";
                mycom.Parameters.AddWithValue("@id", strId);
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                adapter.SelectCommand = mycom;
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs select_Payid", ex.Message);
                    dsinfo.strException = "按编号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion

        #region 查询最近编号记录
        /// <summary>
        /// Returns the row with the highest id, for callers that need the most recently numbered
        /// record.
        /// </summary>
        public datasetinfo selectpaytop1()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand mycom = myconnect.CreateCommand();
                // On an empty table this yields a table with no rows, and strException is not set.
                mycom.CommandText = "select TOP 1 * from cg_pay Order by id  desc";
                adapter.SelectCommand = mycom;
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs selectpaytop1", ex.Message);
                    dsinfo.strException = "查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion
        #region 根据申购类别、任务状态查询
        /// <summary>
        /// Filters cg_pay by a state code and by funds. The literal "all" drops the funds filter,
        /// and any other value is compared with funds.
        /// </summary>
        public datasetinfo select_state(string strCategories, string strState)
        {
            string strCategoriesValue = strCategories;
            string strStateValue = strState;
            if (strCategories == "all")
            {
                strCategories = "";

            }
            else
            {
                strCategories = " AND funds=@categories";
            }
            // The codes "0", "1" and "2" pick fixed state conditions; "0" matches two states. For
            // example strState "1" gives where (state='待审核').
            switch (strState)
            {
                case "0":
                    strState = "(state='计划' OR state='审核未通过')";
                    break;
                case "1":
                    strState = "(state='待审核')";
                    break;
                case "2":
                    strState = "(state='审核通过')";
                    break;
                default:
                    // Any other value, including null, is compared directly with the state column
                    // through @state; a null ends up as an empty string.
                    strState = "(state=@state)";
                    break;
            }
            dsinfo = new datasetinfo();
            // Unlike the other queries this connection is not in a using block; Fill opens it and
            // closes it again around the query.
            SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter adapter = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand mycom = myconnect.CreateCommand();
            // strState is always non-empty, so the WHERE clause is always valid, and strCategories
            // is either empty or starts with " AND".
            mycom.CommandText = "select * from cg_pay where " + strState + " " + strCategories;
            mycom.Parameters.AddWithValue("@categories", strCategoriesValue ?? "");
            mycom.Parameters.AddWithValue("@state", strStateValue ?? "");
            adapter.SelectCommand = mycom;
            try
            {
                adapter.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_payDAO.cs select_state", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        #endregion
        #region 流程审批 更新主项目审批状态
        /// <summary>
        /// Changes only the state of the row with the given id, as used by the approval flow.
        /// </summary>
        public transitinfo updatepay(string PayId, string strState)
        {
            trinfo = new transitinfo();
            using (SqlConnection myconnect = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand mycom = myconnect.CreateCommand();
                mycom.CommandType = CommandType.Text;
                mycom.CommandText = "UPDATE cg_pay SET state=@state where id=@id";
                mycom.Parameters.AddWithValue("@id", PayId);
                mycom.Parameters.AddWithValue("@state", strState);

                try
                {
                    if (myconnect.State == ConnectionState.Closed)
                    {
                        myconnect.Open();
                    }
                    // This overload puts the affected-row count in rowsnum, not rowscount, so
                    // callers must read that field.
                    trinfo.rowsnum = mycom.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_payDAO.cs updatepay", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion
    }
}
