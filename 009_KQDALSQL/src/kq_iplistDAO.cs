using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 许可IP段kq_iplist：第1、2列为起止IP的数字形式（a·10^9+b·10^6+c·10^3+d）的文本
    /// </summary>
    public class kq_iplistDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        ls_exception exlog = new ls_exception();

        //点分IP转为数字形式，已是数字形式的原样保存
        private static string ipNumber(string strIP)
        {
            long nIP = LS.BLL.LS_Public.IPNumber(strIP);
            return nIP < 0 ? (strIP ?? "").Trim() : nIP.ToString();
        }

        /// <summary>
        /// 添加IP段
        /// </summary>
        public transitinfo insIP(string strIPStar, string strIPEnd)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "INSERT INTO kq_iplist ([ipstar],[ipend]) VALUES (@ipstar,@ipend)";
                cmd.Parameters.AddWithValue("@ipstar", ipNumber(strIPStar));
                cmd.Parameters.AddWithValue("@ipend", ipNumber(strIPEnd));
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_iplistDAO.cs insIP", ex.Message);
                    trinfo.strException = "添加IP段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询IP段：id、起始IP、终止IP
        /// </summary>
        public datasetinfo selectkqiplist()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter da = new SqlDataAdapter("select [id],[ipstar],[ipend] from kq_iplist order by [id]", cona);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_iplistDAO.cs selectkqiplist", ex.Message);
                    dsinfo.strException = "查询IP段异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }

        /// <summary>
        /// 删除IP段
        /// </summary>
        public transitinfo delIPid(string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "DELETE kq_iplist WHERE [id]=@id";
                cmd.Parameters.AddWithValue("@id", strId ?? "");
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_iplistDAO.cs delIPid", ex.Message);
                    trinfo.strException = "删除IP段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
