/*
 * Reads and writes rows of the cg_pmcheck table, which holds project acceptance applications and
 * their review records. Each method builds its own SqlConnection from the decrypted "lsstring"
 * setting and runs one parameterized statement. Writes report through a transitinfo: insPmcheckapp
 * puts the new row's id in strTable, and the other writes put an affected-row count in rowscount
 * or rowsnum. Reads return a datasetinfo whose ds holds the result. Failures are logged through
 * ls_exception and reported in strException rather than thrown, so callers must check that field.
 * Application rows come from insPmcheckapp, and review rows come from insPmcheck, which links them
 * back through checkappid.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;

namespace CG.DAL_SQL
{
    public class cg_pmcheckDAO
    {
        /// <summary>
        /// Each public method replaces trinfo or dsinfo with a new object before filling it. An
        /// object already returned to a caller is therefore not changed by a later call on the same
        /// instance.
        /// </summary>
        LS.Model.transitinfo      trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo      dsinfo = new LS.Model.datasetinfo();
        /// <summary>
        /// exlog records the method tag and exception message of every caught failure. The methods
        /// then return normally instead of rethrowing.
        /// </summary>
        LS.DAL_SQL.ls_exception     exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// Every method passes the configured "lsstring" value through Decryplssting before opening
        /// a connection, so the configuration entry is stored in a form this class does not use
        /// directly.
        /// </summary>
        LS.DAL_SQL.ls_configstring   configstringDAO = new LS.DAL_SQL.ls_configstring();
        /// <summary>
        /// 录入项目验收申请表
        /// </summary>
        public transitinfo insPmcheckapp(string appiouid,string strConname, string strManagerid, string strManagername, string strState,double finalprice)
        {
            trinfo = new transitinfo();
            //Sql连接         
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The batch runs the INSERT and then SELECT SCOPE_IDENTITY() in the same scope, so
                // ExecuteScalar yields the identity of the row just inserted rather than a row
                // count. checkappid, contents and attachment are left unset by this insert.
                cmd.CommandText = @"INSERT INTO cg_pmcheck (appiouid,conname,managerid,managername,managerdate,state,finalprice)
                        VALUES (@appiouid,@conname,@managerid,@managername,@managerdate,@state,@finalprice); SELECT SCOPE_IDENTITY()";  //返回ID可多条记录SELECT SCOPE_IDENTITY()
                // A null argument becomes a parameter without a value. SQL Server then reports the
                // parameter as not supplied, and that error is caught below like any other.
                cmd.Parameters.AddWithValue("@appiouid", appiouid);
                cmd.Parameters.AddWithValue("@conname", strConname);
                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                // managerdate is stamped with the application's local clock at the moment of the
                // call, not with the database server's time.
                cmd.Parameters.AddWithValue("@managerdate", System.DateTime.Now);                
                cmd.Parameters.AddWithValue("@state", strState);
                cmd.Parameters.AddWithValue("@finalprice", finalprice);
                try
                {
                    // The connection was just created and is closed, so this check only guards the
                    // Open call. Leaving the using block closes and disposes it on both the
                    // success path and the early return in the catch.
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // Example: if the new row gets identity 57, strTable holds "57". Callers read
                    // the new id from strTable, not from a count field.
                    trinfo.strTable = cmd.ExecuteScalar().ToString();     //返回ID，  cmd.ExecuteNonQuery()返回行数
                }
                catch (Exception ex)
                {
                    // Any failure, whether in connecting, running the SQL or converting the
                    // result, is logged under this tag and reported through strException. Nothing
                    // reaches the caller as an exception.
                    exlog.insexception("cg_pmcheckDAO.cs insPmcheckapp", ex.Message);
                    trinfo.strException = "插入记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }     
        /// <summary>
        /// 按项目编号查询验收申请
        /// </summary>
        public datasetinfo selectPmcheckapp_conid(string appiouid)
        {
            dsinfo = new datasetinfo();
            //查询，放入数据集ds           
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmf = conn.CreateCommand();
                // Only rows in state '合格' or '编辑' are returned; rows with the same appiouid in any
                // other state are left out. The parentheses keep the OR inside the appiouid match.
                cmf.CommandText = "select * from [cg_pmcheck] where appiouid=@appiouid AND  (state='合格' OR state='编辑')";
                // The parameter name is given without the @ prefix; SqlClient still binds it to
                // @appiouid in the query text.
                cmf.Parameters.AddWithValue("appiouid", appiouid);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmf;                
                try
                {                    
                    // Fill opens the closed connection itself and closes it afterwards, which is
                    // why the query methods make no Open call. A query that matches nothing still
                    // leaves a table in ds, only with no rows.
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmcheckDAO.cs selectPmcheckapp_conid", ex.Message);
                    dsinfo.strException = "按项目编号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 修改验收申请
        /// </summary>
        public transitinfo updatepmcheckapp(string strConname,string strContents, string strAttachment, string strState, string strManager, string strManagername, string strCheckappid)
        {
            trinfo = new transitinfo();
            //修改，放入事物信息
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Every editable column is overwritten, so callers must pass the current values of
                // fields they do not mean to change. managerdate and finalprice are not touched by
                // this update.
                cmd.CommandText = @"UPDATE cg_pmcheck SET conname=@conname,contents =@contents,attachment=@attachment,managerid=@managerid,managername=@managername,state=@state where id=@id";
                cmd.Parameters.AddWithValue("@conname", strConname);
                cmd.Parameters.AddWithValue("@contents", strContents);
                cmd.Parameters.AddWithValue("@attachment", strAttachment);
                cmd.Parameters.AddWithValue("@managerid", strManager);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                cmd.Parameters.AddWithValue("@state", strState);
                cmd.Parameters.AddWithValue("@id", strCheckappid);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // If no row has the given id, rowscount is 0 and strException is not set, so a
                    // zero count is the only sign that nothing was updated.
                    trinfo.rowscount = cmd.ExecuteNonQuery();  //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmcheckDAO.cs updatePmcheckapp", ex.Message);
                    trinfo.strException = "修改异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }  
        /// <summary>
        /// 按编号查询验收申请
        /// </summary>
        public datasetinfo selectPmcheckapp(string strCheckid)
        {
            dsinfo = new datasetinfo();
            //查询，放入数据集ds           
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmf = conn.CreateCommand();
                // Matches by id alone with no state filter, unlike selectPmcheckapp_conid, so rows
                // in any state are returned.
                cmf.CommandText = "select * from [cg_pmcheck] where id=@id";
                cmf.Parameters.AddWithValue("id", strCheckid);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmf;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmcheckDAO.cs selectPmcheckapp 2", ex.Message);
                    dsinfo.strException = "按编号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 修改项目验收状态
        /// </summary>
        public transitinfo updatepmcheckapp(string strIouid, string strState)
        {
            trinfo = new transitinfo();
            //修改，放入事物信息
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Only the state column changes. Despite the strIouid parameter name, the value is
                // matched against the id column, not appiouid.
                cmd.CommandText = @"UPDATE cg_pmcheck SET state=@state where id=@id";
                cmd.Parameters.AddWithValue("@id", strIouid);
                cmd.Parameters.AddWithValue("@state", strState);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // This overload writes the affected count to rowsnum, while the seven-argument
                    // overload writes rowscount. Callers must read the field that the overload
                    // they call sets.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();  //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmcheckDAO.cs updatepmcheckapp", ex.Message);
                    trinfo.strException = "修改审核状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 审核表
        /// </summary>
        public transitinfo insPmcheck(string strCheckappid, string strConid, string strConname, string strManagerid, string strManagername)
        {
            trinfo = new transitinfo();
            //Sql连接         
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // A review row points to its application through checkappid. The caller's contract
                // id goes into appiouid, so selectpmcheck_iouid and delPmcheckIouid find review
                // rows as well as application rows.
                cmd.CommandText = @"INSERT INTO cg_pmcheck (checkappid,appiouid,conname,managerid,managername,managerdate,state)
                        VALUES (@checkappid,@conid,@conname,@managerid,@managername,@managerdate,@state)";
                cmd.Parameters.AddWithValue("@checkappid", strCheckappid);
                cmd.Parameters.AddWithValue("@conid", strConid);
                cmd.Parameters.AddWithValue("@conname", strConname);
                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                cmd.Parameters.AddWithValue("@managerdate", System.DateTime.Now);
                // New review rows start in state '编辑' whatever the caller holds. updatepmcheck or
                // the two-argument updatepmcheckapp can change that state later.
                cmd.Parameters.AddWithValue("@state", "编辑");
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // No identity is returned here, unlike insPmcheckapp. A caller that needs the
                    // new review row's id has to query for it, for example with
                    // selectpmcheck_iouid.
                    trinfo.rowscount = cmd.ExecuteNonQuery();     //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmcheckDAO.cs insPmcheck", ex.Message);
                    trinfo.strException = "插入记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }       
        /// <summary>
        /// 修改项目验收状态
        /// </summary>
        public transitinfo updatepmcheck(string strAttachment, string strState, System.DateTime dtCheckdate, string strId, double finalprice)
        {
            trinfo = new transitinfo();
            //修改，放入事物信息
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // checkdate comes from the caller rather than DateTime.Now, so the stored review
                // date can differ from the moment of the update. conname, contents and the manager
                // columns stay as they were.
                cmd.CommandText = @"UPDATE cg_pmcheck SET attachment=@attachment,state=@state,checkdate=@checkdate,finalprice=@finalprice where id=@id";
                cmd.Parameters.AddWithValue("@attachment", strAttachment);
                cmd.Parameters.AddWithValue("@state", strState);
                // Parameters bind by name, so adding @id before @checkdate and @finalprice does
                // not affect which value goes where.
                cmd.Parameters.AddWithValue("@id", strId);
                cmd.Parameters.AddWithValue("@checkdate", dtCheckdate);
                cmd.Parameters.AddWithValue("@finalprice", finalprice);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowscount = cmd.ExecuteNonQuery();  //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmcheckDAO.cs updatePmcheck", ex.Message);
                    trinfo.strException = "修改异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 按合同编号查询验收总表
        /// </summary>
        public datasetinfo selectpmcheck_iouid(string iouid)
        {
            dsinfo = new datasetinfo();
            //查询，放入数据集ds           
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmf = conn.CreateCommand();
                // Unlike selectPmcheckapp_conid, this returns every row for the contract in any
                // state, including both application rows and review rows.
                cmf.CommandText = "select * from [cg_pmcheck] where appiouid=@appiouid";
                cmf.Parameters.AddWithValue("@appiouid", iouid);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmf;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmcheckDAO.cs selectpmcheck_iouid", ex.Message);
                    dsinfo.strException = "按编号查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 按条件查
        /// </summary>
        public datasetinfo selectpmcheck(string strState)
        {
            string strWhere = "";
            // A null, empty or whitespace-only state drops the filter. Example: "" gives "select *
            // from cg_pmcheck " and returns the whole table, while "编辑" appends "where state
            // =@state".
            if (!string.IsNullOrWhiteSpace(strState))
            { strWhere = "where state =@state"; }
            dsinfo = new datasetinfo();
            //查询，放入数据集ds新建连接
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = @"select * from cg_pmcheck " + strWhere;
            // @state is added only when the clause that refers to it was appended, so the
            // unfiltered query carries no parameter.
            if (strWhere != "") { cmd.Parameters.AddWithValue("@state", strState); }
            sda.SelectCommand = cmd;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds; //把dataset放人datasetinfo
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_pmcheckDAO.cs selectBid_state", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 按条件查
        /// </summary>
        public datasetinfo selectpmcheck(string strState, string strManagerid)
        {
            string strWhere = "";
            // The manager filter is always in the query, so the optional state clause starts with
            // AND. Example: ("合格", "m1") selects managerid 'm1' AND state '合格', while ("", "m1")
            // selects all of m1's rows.
            if (!string.IsNullOrWhiteSpace(strState))
            { strWhere = "AND state =@state"; }
            dsinfo = new datasetinfo();
            //查询，放入数据集ds新建连接
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = @"select * from cg_pmcheck where managerid=@managerid " + strWhere;
            // A null manager id is sent as an empty string instead of a parameter without a value.
            // The query then returns rows whose managerid is '' rather than failing.
            cmd.Parameters.AddWithValue("@managerid", strManagerid ?? "");
            if (strWhere != "") { cmd.Parameters.AddWithValue("@state", strState); }
            sda.SelectCommand = cmd;
            try
            {
                sda.Fill(ds);
                dsinfo.ds = ds; //把dataset放人datasetinfo
            }
            catch (Exception ex)
            {
                exlog.insexception("cg_pmcheckDAO.cs selectpmcheck", ex.Message);
                dsinfo.strException = "查询异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 删除项目验收数据
        /// </summary>
        /// <param name="Iouid">项目编号</param>
        public transitinfo delPmcheckIouid(string Iouid)
        {
            trinfo = new transitinfo();
            //删除，放入事物信息
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Removes every cg_pmcheck row with this appiouid, application rows and review
                // rows alike. rowscount reports how many were removed and is 0 when none matched.
                cmd.CommandText = @"DELETE cg_pmcheck where appiouid=@appiouid";
                cmd.Parameters.AddWithValue("@appiouid", Iouid);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowscount = cmd.ExecuteNonQuery();  //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmcheckDAO.cs delPayIouid", ex.Message);
                    trinfo.strException = "删除验收异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
