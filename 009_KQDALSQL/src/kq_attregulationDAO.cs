using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤规则（班次）kq_attregulation：上下班时间timestar、timeend，刷卡时段atttimestar、atttimeend（HH:mm），
    /// 迟到、早退的分钟限度late、leaveearly，超过限度时计旷工天数absenteeism_day
    /// </summary>
    public class kq_attregulationDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// 查询规则
        /// </summary>
        public datasetinfo selectattregulation()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter da = new SqlDataAdapter("select * from kq_attregulation order by [id]", cona);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_attregulationDAO.cs selectattregulation", ex.Message);
                    dsinfo.strException = "查询考勤规则异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }

        /// <summary>
        /// 添加规则
        /// </summary>
        public transitinfo insattregulation(string strtimename, string strtimestar, string strtimeend, string stratttimestar, string stratttimeend, int nlate, int nleaveearly, decimal fabsenteeism_day)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "INSERT INTO kq_attregulation ([timename],[timestar],[timeend],[atttimestar],[atttimeend],[late],[leaveearly],[absenteeism_day]) " +
                    "VALUES (@timename,@timestar,@timeend,@atttimestar,@atttimeend,@late,@leaveearly,@absenteeism_day)";
                cmd.Parameters.AddWithValue("@timename", strtimename ?? "");
                cmd.Parameters.AddWithValue("@timestar", strtimestar ?? "");
                cmd.Parameters.AddWithValue("@timeend", strtimeend ?? "");
                cmd.Parameters.AddWithValue("@atttimestar", stratttimestar ?? "");
                cmd.Parameters.AddWithValue("@atttimeend", stratttimeend ?? "");
                cmd.Parameters.AddWithValue("@late", nlate);
                cmd.Parameters.AddWithValue("@leaveearly", nleaveearly);
                cmd.Parameters.AddWithValue("@absenteeism_day", fabsenteeism_day);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_attregulationDAO.cs insattregulation", ex.Message);
                    trinfo.strException = "添加考勤规则异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除规则
        /// </summary>
        public transitinfo delattregulationid(string strId)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "DELETE kq_attregulation WHERE [id]=@id";
                cmd.Parameters.AddWithValue("@id", strId ?? "");
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_attregulationDAO.cs delattregulationid", ex.Message);
                    trinfo.strException = "删除考勤规则异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
