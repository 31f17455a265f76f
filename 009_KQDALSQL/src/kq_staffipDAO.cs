using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 人员绑定的考勤IP kq_staffip
    /// </summary>
    public class kq_staffipDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// 人员是否绑定了此IP：rowscount>0为是
        /// </summary>
        public transitinfo selectstaffip(string strStaffid, string strIP)
        {
            return selectconn("[staffid]=@staffid AND [ip]=@ip", strStaffid, strIP);
        }

        /// <summary>
        /// 人员绑定的IP数：rowscount为0则未绑定
        /// </summary>
        public transitinfo selectstaffip(string strStaffid)
        {
            return selectconn("[staffid]=@staffid", strStaffid, "");
        }

        private transitinfo selectconn(string strWhere, string strStaffid, string strIP)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select count(*) from kq_staffip where " + strWhere;
                cmd.Parameters.AddWithValue("@staffid", strStaffid ?? "");
                cmd.Parameters.AddWithValue("@ip", strIP ?? "");
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_staffipDAO.cs selectstaffip", ex.Message);
                    trinfo.strException = "查询人员IP异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 人员IP列表
        /// </summary>
        public datasetinfo selectsatffiplist()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter da = new SqlDataAdapter("select * from kq_staffip order by [staffid],[id]", cona);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_staffipDAO.cs selectsatffiplist", ex.Message);
                    dsinfo.strException = "查询人员IP列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }

        /// <summary>
        /// 绑定人员IP
        /// </summary>
        public transitinfo insIP(string strstaffid, string strStaffname, string strIP)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "INSERT INTO kq_staffip ([staffid],[staffname],[ip]) VALUES (@staffid,@staffname,@ip)";
                cmd.Parameters.AddWithValue("@staffid", strstaffid ?? "");
                cmd.Parameters.AddWithValue("@staffname", strStaffname ?? "");
                cmd.Parameters.AddWithValue("@ip", strIP ?? "");
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_staffipDAO.cs insIP", ex.Message);
                    trinfo.strException = "添加人员IP异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除人员绑定的IP
        /// </summary>
        public transitinfo delIP(string strStaffid)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "DELETE kq_staffip WHERE [staffid]=@staffid";
                cmd.Parameters.AddWithValue("@staffid", strStaffid ?? "");
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_staffipDAO.cs delIP", ex.Message);
                    trinfo.strException = "删除人员IP异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
