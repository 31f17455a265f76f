/*
 * Stores and lists the permitted IP ranges. insIP turns each bound into the digit form that
 * LS_Public.IPIsTF parses back to long, so the stored ranges can be compared as numbers.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 许可IP段kq_iplist：第1、2列为起止IP的数字形式（a·10^9+b·10^6+c·10^3+d）的文本
    /// </summary>
    public class kq_iplistDAO
    {
        //点分IP转为数字形式，已是数字形式的原样保存
        private static string ipNumber(string strIP)
        {
            long nIP = LS.BLL.LS_Public.IPNumber(strIP);
            // IPNumber gives -1 for anything that is not four dotted parts from 0 to 255, so a
            // value already in digit form, such as 10000000005, is kept as trimmed text; null
            // becomes an empty string.
            return nIP < 0 ? (strIP ?? "").Trim() : nIP.ToString();
        }

        //添加IP段
        public transitinfo insIP(string strIPStar, string strIPEnd)
        {
            // Neither bound is validated or put in order, and a range whose start is above its end
            // matches no IP in IPIsTF.
            return ls_command.Execute("kq_iplistDAO.cs insIP", "添加IP段异常。", false,
                "INSERT INTO kq_iplist ([ipstar],[ipend]) VALUES (@ipstar,@ipend)", "@ipstar", ipNumber(strIPStar), "@ipend", ipNumber(strIPEnd));
        }

        //查询IP段：id、起始IP、终止IP
        public datasetinfo selectkqiplist()
        {
            return ls_command.Query("kq_iplistDAO.cs selectkqiplist", "查询IP段异常。",
                "select [id],[ipstar],[ipend] from kq_iplist order by [id]");
        }

        //删除IP段
        public transitinfo delIPid(string strId)
        {
            return ls_command.Execute("kq_iplistDAO.cs delIPid", "删除IP段异常。", false,
                "DELETE kq_iplist WHERE [id]=@id", "@id", strId ?? "");
        }
    }
}
