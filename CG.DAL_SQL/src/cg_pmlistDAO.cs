/*
 * Manages the project list in cg_pmlist, where each row pairs a project conid and name with a
 * state and a responsible manager. insPmlist adds a project stamped with the current time.
 * updatecontract changes the state of every row for a conid, and the two queries list one
 * manager's projects in a given state, oldest first. selectPmlist also consults cg_pmcheck, hiding
 * projects that already have an acceptance row in state '合格' or '编辑'. Results come back in
 * transitinfo or datasetinfo, and failures are logged and reported in strException instead of
 * being thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;

namespace CG.DAL_SQL
{
    public class cg_pmlistDAO
    {
        /// <summary>
        /// Both result fields are reassigned to new objects at the start of each method, so nothing
        /// carries over from one call to the next.
        /// </summary>
        LS.Model.transitinfo      trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo      dsinfo = new LS.Model.datasetinfo();
        LS.DAL_SQL.ls_exception     exlog = new LS.DAL_SQL.ls_exception();
        LS.DAL_SQL.ls_configstring   configstringDAO = new LS.DAL_SQL.ls_configstring();
        /// <summary>
        /// 录入需要项目
        /// </summary>
        public transitinfo insPmlist(string strConid, string strConname, string strState, string strManagerid, string strManagername)
        {
            trinfo = new transitinfo();
            //Sql连接         
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = @"INSERT INTO cg_pmlist (conid,conname,state,managerid,managername,managerdate)
                        VALUES (@conid,@conname,@state,@managerid,@managername,@managerdate)";
                cmd.Parameters.AddWithValue("@conid", strConid);
                cmd.Parameters.AddWithValue("@conname", strConname);                
                cmd.Parameters.AddWithValue("@state", strState);
                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@managername", strManagername);
                // managerdate is set from the application's clock at insert time. Both queries
                // order by this column, so it decides the listing order.
                cmd.Parameters.AddWithValue("@managerdate", System.DateTime.Now);               
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // rowsnum holds the affected count, which is 1 for a successful insert.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();     //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_pmlistDAO.cs insPmlist", ex.Message);
                    trinfo.strException = "插入一行项目记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 按人员状态查询项目
        /// </summary>
        public datasetinfo selectPmlist(string strManatger, string strState)
        {
            dsinfo = new datasetinfo();
            //查询，放入数据集ds           
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmf = conn.CreateCommand();
                // A project is listed only when no cg_pmcheck row has its conid as appiouid with
                // state '合格' or '编辑'. Example: project C1 with a check row in state '编辑' is
                // hidden, and if that row's state changes to any other value, C1 is listed again.
                cmf.CommandText = "select cg_pmlist.* from [cg_pmlist] where cg_pmlist.managerid=@managerid AND cg_pmlist.state=@state AND cg_pmlist.conid NOT IN (SELECT cg_pmcheck.appiouid from cg_pmcheck where cg_pmcheck.state='合格' OR cg_pmcheck.state='编辑')ORDER BY cg_pmlist.managerdate";
                // Both names omit the @ prefix; SqlClient still binds them to @managerid and
                // @state.
                cmf.Parameters.AddWithValue("managerid", strManatger);
                cmf.Parameters.AddWithValue("state", strState);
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
                    exlog.insexception("cg_pmlistDAO.cs selectPmlist", ex.Message);
                    dsinfo.strException = "按条件查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 按人员状态查询采购信息
        /// </summary>
        public datasetinfo selectPmlist_state(string strManatger ,string strState)
        {
            dsinfo = new datasetinfo();
            //查询，放入数据集ds           
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmf = conn.CreateCommand();
                // Uses the same manager and state filter as selectPmlist but without the
                // cg_pmcheck exclusion, so projects that already have acceptance rows are
                // included.
                cmf.CommandText = "select * from [cg_pmlist] where managerid=@managerid AND state=@state ORDER BY managerdate";
                cmf.Parameters.AddWithValue("managerid", strManatger);
                cmf.Parameters.AddWithValue("state", strState);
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
                    exlog.insexception("cg_pmlistDAO.cs selectPmlist_state", ex.Message);
                    dsinfo.strException = "按条件查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 修改项目状态
        /// </summary>
        public transitinfo updatecontract(string strIouid, string strState)
        {
            trinfo = new transitinfo();
            //修改，放入事物信息
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Every cg_pmlist row with this conid gets the new state. rowsnum reports how many
                // rows changed and is 0 when the conid is unknown.
                cmd.CommandText = @"UPDATE cg_pmlist SET state=@state where conid=@conid";
                cmd.Parameters.AddWithValue("@conid", strIouid);
                cmd.Parameters.AddWithValue("@state", strState);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();  //返回行数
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
    }
}
