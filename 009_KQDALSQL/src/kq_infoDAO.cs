using System;


using System.Data.SqlClient;

using System.Data;
using System.Configuration;

using LS.Model;

using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤设置表kq_info，只有一行：netatt网络考勤（T启用），rest休息日（英文星期名，逗号分隔），
    /// ip考勤方式（T按人员IP，否则按IP段），updatetime上次生成考勤的日期（yyyy-MM-dd）
    /// </summary>
    public class kq_infoDAO
    {
        private ls_configstring configstringDAO = new ls_configstring();
        private ls_exception exlog = new ls_exception();

        private datasetinfo dsinfo = new datasetinfo();
        private transitinfo trinfo = new transitinfo();

        //查询考勤设置
        public datasetinfo selectkqinfo()
        {
            dsinfo = new datasetinfo();
            DataSet ds = new DataSet();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlDataAdapter adap = new SqlDataAdapter("select * from kq_info", connection);
                try
                {
                    adap.Fill(ds);
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("kq_infoDAO.cs selectkqinfo", ex.Message);
                    dsinfo.strException = "查询考勤设置异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
                return dsinfo;
            }
        }

        //启用网络考勤
        public transitinfo upNetatt(string strNetatt)
        {
            return update("netatt", strNetatt, "upNetatt", "修改网络考勤设置异常。");
        }

        //考勤方式
        public transitinfo upIP(string strIP)
        {
            return update("ip", strIP, "upIP", "修改考勤方式异常。");
        }

        //休息日
        public transitinfo upRest(string strRest)
        {
            return update("rest", strRest, "upRest", "修改休息日异常。");
        }

        //上次生成考勤的日期
        public transitinfo upDate(string strDate)
        {
            return update("updatetime", strDate, "upDate", "修改考勤更新日期异常。");
        }

        //修改设置行的一列，没有WHERE：表中只有一行
        private transitinfo update(string strColumn, string strValue, string strPlace, string strFail)
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "update kq_info set " + strColumn + "=@value";
                command.Parameters.AddWithValue("@value", strValue ?? "");
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.rowsnum = command.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("kq_infoDAO.cs " + strPlace, ex.Message);
                    trinfo.strException = strFail;
                    return trinfo;
                }
                return trinfo;
            }
        }
    }
}
