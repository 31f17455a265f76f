/*
 * Manages the agency companies kept in cg_bidagent: insert, update by id, delete by id, duplicate
 * checks on name and code, and a listing optionally filtered by exact name. Each method opens its
 * own SqlConnection from the lsstring configuration entry and runs one parameterized command. It
 * returns a transitinfo or datasetinfo rather than throwing, with failures logged through
 * ls_exception and reported as a fixed message in strException. The two selectconn overloads
 * provide the duplicate test for a new row and for an edited row. Neither insBidagent nor
 * updateBidagent performs that test itself.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;


namespace CG.DAL_SQL
{
    public class cg_bidagentDAO
    {
        /// <summary>
        /// Each method replaces the relevant result holder with a fresh instance on entry, so
        /// earlier results held by callers are not modified.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        datasetinfo dsinfo = new datasetinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();

        /// <summary>
        /// 插入代理公司
        /// </summary>
        /// <param name="strCompany">公司名称</param>
        /// <param name="strCompanyid">公司注册号</param>
        /// <param name="strCorporate">公司法人</param>
        /// <param name="strContacts">公司联系人</param>
        /// <param name="strAddress">公司地址</param>
        /// <param name="strTel">公司联系电话</param>
        /// <param name="strEmail">邮箱</param>
        /// <returns></returns>
        public transitinfo insBidagent(string strCompany, string strCompanyid,string strCorporate,string strContacts,string strAddress,string strTel,string strEmail)
        {
            // Inserts one company row. The id column is not in the column list, so its value comes
            // from the table definition. rowscount receives the affected row count.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "INSERT INTO cg_bidagent (company,companyid,corporate,contacts,address,tel,email) VALUES (@company,@companyid,@corporate,@contacts,@address,@tel,@email)";
                             

                cmd.Parameters.AddWithValue("@company", strCompany);
                cmd.Parameters.AddWithValue("@companyid", strCompanyid);
                cmd.Parameters.AddWithValue("@corporate", strCorporate);
                cmd.Parameters.AddWithValue("@contacts", strContacts);
                cmd.Parameters.AddWithValue("@address", strAddress);
                cmd.Parameters.AddWithValue("@tel", strTel);
                cmd.Parameters.AddWithValue("@email", strEmail);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        // A freshly created connection is Closed, so this branch runs on every
                        // call. The using block closes the connection afterwards, including after
                        // an early return from the catch.
                        conn.Open();
                    }
                    trinfo.rowscount = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // The log entry keeps the real exception message, while the caller sees only
                    // the fixed text in strException.
                    exlog.insexception("cg_bidagentDAO.cs insBidagent", ex.Message);
                    trinfo.strException = "插入代理公司异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 修改代理公司
        /// </summary>
        /// <param name="strCompany">公司名称</param>
        /// <param name="strCompanyid">公司编码</param>
        /// <param name="strCorporate">公司法人</param>
        /// <param name="strContacts">公司联系人</param>
        /// <param name="strAddress">公司地址</param>
        /// <param name="strTel">公司联系电话</param>
        /// <param name="strEmail">邮箱地址</param>
        /// <param name="strId">ID号</param>
        /// <returns></returns>
        public transitinfo updateBidagent(string strCompany, string strCompanyid, string strCorporate, string strContacts, string strAddress, string strTel, string strEmail, string strId)
        {
            // Rewrites all seven descriptive columns of the row whose id equals strId. A caller
            // that changes only one field must still pass the current values of the others,
            // because every listed column is overwritten. An unknown id gives rowscount 0 without
            // an error.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "UPDATE cg_bidagent SET company=@company,companyid=@companyid,corporate=@corporate,contacts=@contacts,address=@address,tel=@tel,email=@email where id=@id";
                               
                cmd.Parameters.AddWithValue("@company", strCompany);
                cmd.Parameters.AddWithValue("@companyid", strCompanyid);
                cmd.Parameters.AddWithValue("@corporate", strCorporate);
                cmd.Parameters.AddWithValue("@contacts", strContacts);
                cmd.Parameters.AddWithValue("@address", strAddress);
                cmd.Parameters.AddWithValue("@tel", strTel);
                cmd.Parameters.AddWithValue("@email", strEmail);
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
                    exlog.insexception("cg_bidagentDAO.cs updateBidagent", ex.Message);
                    trinfo.strException = "修改代理公司异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 根据ID号，删除代理公司
        /// </summary>
        /// <param name="strId">ID编号</param>
        /// <returns></returns>
        public transitinfo delBidagent(string strId)
        {
            // Deletes the row with this id. rowscount is 1 for a removed row and 0 when the id
            // matched nothing.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "DELETE cg_bidagent where id=@id";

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
                    exlog.insexception("cg_bidagentDAO.cs delBidagent", ex.Message);
                    trinfo.strException = "删除代理公司异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询看代理公司名称或编号是否重复
        /// </summary>
        /// <param name="strCompany"></param>
        /// <returns></returns>
        public transitinfo selectconn(string strCompany, string strCompanyid)
        {
            // Checks whether a proposed new company clashes with an existing row. A count above
            // zero is reported through strException, the same field used for query failures, so a
            // caller can tell a duplicate from a failure only by the message text. With no match,
            // strException stays unassigned.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // With OR, a match on either field is enough: a new company with a fresh name but
                // an existing code still counts as a duplicate.
                cmd.CommandText = "select count(*) from cg_bidagent where company=@company OR companyid=@companyid";
                cmd.Parameters.AddWithValue("@company", strCompany);
                cmd.Parameters.AddWithValue("@companyid", strCompanyid);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // count(*) always produces one row, so ExecuteScalar returns a number here,
                    // which Convert.ToInt32 turns into an int.
                    int iCount = Convert.ToInt32(cmd.ExecuteScalar());
                    if (iCount > 0)
                    {
                        trinfo.strException = "代理公司名称或编码有重复。";
                    }
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_bidagentDAO.cs selectconn", ex.Message);
                    trinfo.strException = "代理公司查询异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }
        /// <summary>
        /// 查询看代理公司名称或编号是否重复
        /// </summary>
        /// <param name="strCompany"></param>
        /// <returns></returns>
        public transitinfo selectconn(string strCompany, string strCompanyid,string strId)
        {
            // The same test for an edited row. The id!=@id term leaves the row being edited out of
            // the count. Saving row 7 with its own unchanged name therefore gives 0, while giving
            // it the name already held by row 9 gives 1.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select count(*) from cg_bidagent where (company=@company OR companyid=@companyid) AND id!=@id";
                cmd.Parameters.AddWithValue("@company", strCompany);
                cmd.Parameters.AddWithValue("@companyid", strCompanyid);
                cmd.Parameters.AddWithValue("@id", strId);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    int iCount = Convert.ToInt32(cmd.ExecuteScalar());
                    if (iCount > 0)
                    {
                        trinfo.strException = "代理公司名称或编码有重复。";
                    }
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_bidagentDAO.cs selectconn", ex.Message);
                    trinfo.strException = "代理公司查询异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }
        /// <summary>
        /// 查询代理公司名称
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectBidagent(string stragentname)
        {
            // A null, empty or whitespace name lists every company. Any other value returns only
            // rows whose company equals it exactly. Both cases sort by companyid.
            string strWhere = "";
            if (!string.IsNullOrWhiteSpace(stragentname))
            {
                strWhere = " where company=@company";
            }
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The string concatenation only inserts the fixed WHERE text; the name itself is
                // always sent as a parameter.
                SqlDataAdapter sda = new SqlDataAdapter("select * from [cg_bidagent] "+ strWhere+ " Order by companyid", conn);
                // The parameter is added under the same test that added the WHERE clause, so the
                // SQL text and the parameter list always agree.
                if (!string.IsNullOrWhiteSpace(stragentname))
                {
                    sda.SelectCommand.Parameters.AddWithValue("@company", stragentname);
                }
                DataSet ds = new DataSet();
                try
                {
                    // Fill opens the connection for the query and closes it again, so no explicit
                    // Open is needed.
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_bidagentDAO.cs selectBidagent", ex.Message);
                    dsinfo.strException = "查询代理公司名称异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
