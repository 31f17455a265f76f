/*
 * Keeps tender records in cg_bidlist, keyed by bidid. It creates a draft record, fills in agency,
 * notice and award details or changes only the state, and reads records by manager, by tender
 * number or by date range. It also lists finished tenders not yet referenced in cg_contract, and
 * deletes by tender number. Each method builds a SqlConnection from the lsstring configuration
 * entry and runs one parameterized command. It returns a transitinfo or datasetinfo whose
 * strException holds a fixed message when something failed. insBidlist starts every record in
 * state "编辑", and the contract-selection query only returns rows whose state is "完成", which the
 * updateBidlist overloads can set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;





namespace CG.DAL_SQL
{
    public class cg_bidlistDAO
    {
        transitinfo trinfo = new transitinfo();
        datasetinfo dsinfo = new datasetinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();

        /// <summary>
        /// 插入招标信息
        /// </summary>
        /// <param name="strBidid">招标编号</param>
        /// <param name="strBidnoticetitle">招标融资信息</param>
        /// <param name="strManager">管理者</param>
        /// <param name="strManagername">管理者姓名</param>
        /// <returns></returns>
        public transitinfo insBidlist(string strBidid, string strBidnoticetitle, string strManager, string strManagername,string department)
        {
            // Creates the record with only the tender number, department, title, manager fields
            // and timestamp. The agency, date and award columns are not part of the insert and are
            // written later by the long updateBidlist overload.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "INSERT INTO cg_bidlist (bidid,department,bidnoticetitle,manager,managername,managertime,state) VALUES (@bidid,@department,@bidnoticetitle,@manager,@managername,@managertime,@state)";


                cmd.Parameters.AddWithValue("@bidid", strBidid);
                cmd.Parameters.AddWithValue("@department", department);
                cmd.Parameters.AddWithValue("@bidnoticetitle", strBidnoticetitle);
                cmd.Parameters.AddWithValue("@manager", strManager);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                // managertime comes from the clock of the machine running this code, and state
                // always starts as the fixed value "编辑".
                cmd.Parameters.AddWithValue("@managertime", DateTime.Now);
                cmd.Parameters.AddWithValue("@state", "编辑");


                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // rowscount holds the affected row count on success; on failure it is not
                    // assigned and strException carries the message.
                    trinfo.rowscount = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_bidlistDAO.cs insBidlist", ex.Message);
                    trinfo.strException = "插入代理公司异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 修改招标信息
        /// </summary>
        /// <param name="strBidid"></param>
        /// <param name="strBidagent"></param>
        /// <param name="strContacts"></param>
        /// <param name="strBidagenttel"></param>
        /// <param name="strBidagentemail"></param>
        /// <param name="strBidnoticetitle"></param>
        /// <param name="strBidnoticeid"></param>
        /// <param name="strAttachment"></param>
        /// <param name="strBidweb"></param>
        /// <param name="dtBiddatestar"></param>
        /// <param name="dtBidopendate"></param>
        /// <param name="strWinbidnoticeid"></param>
        /// <param name="strwinbider"></param>
        /// <param name="dWinbidprice"></param>
        /// <param name="strWinattachment"></param>
        /// <param name="dtWinbiddateend"></param>
        /// <param name="strManager"></param>
        /// <param name="strManagername"></param>
        /// <returns></returns>
        public transitinfo updateBidlist(string strBidid, string strBidagent, string strContacts, string strBidagenttel, string strBidagentemail,
            string strBidnoticetitle, string strBidnoticeid, string strAttachment, string strBidweb,DateTime dtBiddatestar, DateTime dtBidopendate,
            string strWinbidnoticeid, string strwinbider, double dWinbidprice, string strWinattachment, DateTime dtWinbiddateend, string strManager, string strManagername,
            string strState)
        {
            // Rewrites every editable column of the record whose bidid matches, including state.
            // Anything the caller does not mean to change must be passed with its current value,
            // because no column in the SET list is skipped. department and managertime, written at
            // insert, are not in the list and keep their values. rowscount gets the affected
            // count, which is 0 for an unknown bidid.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "UPDATE cg_bidlist SET bidagent=@bidagent,contacts =@contacts,bidagenttel=@bidagenttel,bidagentemail=@bidagentemail," +
"bidnoticetitle=@bidnoticetitle,bidnoticeid=@bidnoticeid, attachment=@attachment,bidweb=@bidweb,biddatestar=@biddatestar," +
"bidopendate=@bidopendate,winbidnoticeid=@winbidnoticeid,winbider=@winbider,winbidprice=@winbidprice, winattachment=@winattachment," +
"winbiddateend=@winbiddateend,manager=@manager,managername=@managername,state=@state where bidid=@bidid";


                cmd.Parameters.AddWithValue("@bidagent", strBidagent);
                cmd.Parameters.AddWithValue("@contacts", strContacts);
                cmd.Parameters.AddWithValue("@bidagenttel", strBidagenttel);
                cmd.Parameters.AddWithValue("@bidagentemail", strBidagentemail);
                cmd.Parameters.AddWithValue("@bidnoticetitle", strBidnoticetitle);
                cmd.Parameters.AddWithValue("@bidnoticeid", strBidnoticeid);
                cmd.Parameters.AddWithValue("@attachment", strAttachment);
                cmd.Parameters.AddWithValue("@bidweb", strBidweb);
                // The date arguments are non-nullable DateTime values, so this method cannot write
                // NULL into biddatestar, bidopendate or winbiddateend.
                cmd.Parameters.AddWithValue("@biddatestar", dtBiddatestar);
                cmd.Parameters.AddWithValue("@bidopendate", dtBidopendate);
                cmd.Parameters.AddWithValue("@winbidnoticeid", strWinbidnoticeid);
                cmd.Parameters.AddWithValue("@winbider", strwinbider);
                cmd.Parameters.AddWithValue("@winbidprice", dWinbidprice);
                cmd.Parameters.AddWithValue("@winattachment", strWinattachment);
                cmd.Parameters.AddWithValue("@winbiddateend", dtWinbiddateend);
                cmd.Parameters.AddWithValue("@manager", strManager);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                cmd.Parameters.AddWithValue("@state", strState);
                cmd.Parameters.AddWithValue("@bidid", strBidid);
                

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
                    exlog.insexception("cg_bidlistDAO.cs updateBidlist", ex.Message);
                    trinfo.strException = "更新招标信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 更新招标信息
        /// </summary>
        /// <param name="strBidid"></param>
        /// <param name="strState"></param>
        /// <returns></returns>
        public transitinfo updateBidlist(string strBidid,string strState)
        {
            // Changes only the state of the record with this bidid and leaves every other column
            // as it is. Unlike the long overload, it stores the affected count in rowsnum.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = @"UPDATE cg_bidlist SET state=@state where bidid=@bidid";
                cmd.Parameters.AddWithValue("@bidid", strBidid);
                cmd.Parameters.AddWithValue("@state", strState);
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
                    exlog.insexception("cg_bidlistDAO.cs updateBidlist", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询招标信息
        /// </summary>
        /// <param name="staffid"></param>
        /// <param name="strState"></param>
        /// <returns></returns>
        public datasetinfo selectBidlist(string staffid,string strState)
        {
            // Lists one manager's records. A null, empty or whitespace state returns all of that
            // manager's records. Otherwise the state filter is appended, and its parameter is
            // supplied under the same test.
            string strStateWhere = "";
            if (!string.IsNullOrWhiteSpace(strState))
            {
                strStateWhere = "AND state=@state";
            }
            dsinfo = new datasetinfo();
            // Fill opens this connection for the query and closes it afterwards, because it finds
            // the connection closed.
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = "select * from cg_bidlist where manager=@manager " + strStateWhere;
            cmd.Parameters.AddWithValue("@manager", staffid);
            if (!string.IsNullOrWhiteSpace(strState))
            {
                cmd.Parameters.AddWithValue("@state", strState);
            }
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            sda.SelectCommand = cmd;

            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_bidlistDAO.cs selectBidlist", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询，合同页面合同添加界面，用于选择招标编号
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public datasetinfo selectBidlist_contractadd(string manager)
        {
            // Returns this manager's records whose state is "完成" and whose bidid does not appear
            // as a conid in cg_contract. Once a contract row with conid equal to a bidid exists,
            // that tender drops out of this list.
            dsinfo = new datasetinfo();
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlCommand cmd = conn.CreateCommand();
            // The state value is written into the SQL text rather than passed as a parameter, so
            // it must match the stored value exactly.
            cmd.CommandText = "select cg_bidlist.* from cg_bidlist where cg_bidlist.manager=@manager AND cg_bidlist.state='完成'AND cg_bidlist.bidid NOT IN(SELECT cg_contract.conid from cg_contract WHERE cg_bidlist.bidid=cg_contract.conid)";
            cmd.Parameters.AddWithValue("@manager", manager);
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            sda.SelectCommand = cmd;

            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_bidlistDAO.cs selectBidlist", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 根据招标编号，查询招标信息
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectBidlist(string strBidid)
        {
            // C# selects this overload over the two-argument one by argument count. It returns
            // every column of the records with this tender number, or a table with zero rows when
            // the number is unknown.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select * from [cg_bidlist] where bidid=@bidid";
                cmd.Parameters.AddWithValue("bidid", strBidid);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmd;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    // The distinct log tag separates failures of this overload from those of the
                    // other selectBidlist methods.
                    exlog.insexception("cg_bidlistDAO.cs selectBidlist 2", ex.Message);
                    dsinfo.strException = "按招标编号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 根据时间条件，以及管理者和部门进行查询
        /// </summary>
        /// <param name="dtDateStar"></param>
        /// <param name="dtDateEnd"></param>
        /// <param name="managerid"></param>
        /// <param name="department"></param>
        /// <returns></returns>
        public datasetinfo selectBidM(DateTime dtDateStar, DateTime dtDateEnd, string managerid, string department)
        {
            // The value "所有" for department or managerid drops that filter entirely. Any other
            // value, including null, filters on equality. For example, managerid "所有" with
            // department "D1" yields: biddatestar>=@dtDateStar AND biddatestar<@dtDateEnd, then
            // department=@department, then ORDER by biddatestar DESC.
            string strDepartmentWhere;
            if (string.Equals(department, "所有"))
            {
                strDepartmentWhere = "";
            }
            else
            {
                strDepartmentWhere = "AND department=@department ";
            }

            string strManagerWhere;
            if (string.Equals(managerid, "所有"))
            {
                strManagerWhere = "";
            }
            else
            {
                strManagerWhere = "AND manager=@manager ";
            }

            dsinfo = new datasetinfo();
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlCommand cmd = conn.CreateCommand();
            // The range is half-open: a record starting exactly at dtDateStar is included and one
            // at dtDateEnd is not. A start at midnight of one day and an end at midnight of the
            // next therefore cover exactly that day. The latest start dates come first.
            cmd.CommandText = "select * from cg_bidlist where  biddatestar>=@dtDateStar AND biddatestar<@dtDateEnd " + strManagerWhere + " " + strDepartmentWhere + " ORDER by biddatestar DESC ";
            cmd.Parameters.AddWithValue("@dtDateStar", dtDateStar);
            cmd.Parameters.AddWithValue("@dtDateEnd", dtDateEnd);
            // Both parameters are always added, even when their clause was dropped; SQL Server
            // accepts declared parameters that the text does not use. The ?? "" turns a null into
            // an empty string, so a null manager or department filters on an empty value instead
            // of sending a parameter with no value.
            cmd.Parameters.AddWithValue("@manager", managerid ?? "");
            cmd.Parameters.AddWithValue("@department", department ?? "");
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            sda.SelectCommand = cmd;

            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_bidlistDAO.cs selectBidM", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 根据招标编号，删除招标信息
        /// </summary>
        /// <param name="Iouid"></param>
        /// <returns></returns>
        public transitinfo delBidIouid(string Iouid)
        {
            // Deletes the record with this tender number from cg_bidlist only. cg_applist and
            // cg_contract are separate tables and are not touched here. An unknown number gives
            // rowscount 0.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "DELETE cg_bidlist where bidid=@bidid";

                cmd.Parameters.AddWithValue("@bidid", Iouid);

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
                    exlog.insexception("cg_bidlistDAO.cs delBidIouid", ex.Message);
                    trinfo.strException = "删除招标信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
