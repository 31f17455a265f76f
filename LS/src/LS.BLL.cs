/*
 * Helpers with no database access: the start offset of a page of rows, and a test of an IP against
 * the permitted ranges in their digit form.
 */
using System;
using System.Data;
using LS.Model;

namespace LS.BLL
{
    /// <summary>
    /// Paging of a list of rows.
    /// </summary>
    public class LS_Allowpaging
    {
        //分页：跳过的行数；页码超过末页时取末页
        public allowpaging Allowpage(int nRowscount, int Record_Per_Page, int nPage)
        {
            allowpaging ap = new allowpaging();
            // A negative total, or a page size or page number below 1, is refused with nException
            // set to 1 and no start offset.
            if (nRowscount < 0 || Record_Per_Page <= 0 || nPage <= 0)
            {
                ap.nException = 1;
                return ap;
            }
            // The page count rounds up and is at least 1: 25 rows at 10 per page give 3 pages, and
            // 0 rows give 1 page.
            int nPages = Math.Max(1, (nRowscount + Record_Per_Page - 1) / Record_Per_Page);
            // A page past the last is clamped to the last page, so asking for page 5 of those 3
            // pages starts at row 20.
            ap.nPageStart = (Math.Min(nPage, nPages) - 1) * Record_Per_Page;
            return ap;
        }
    }

    public class LS_Public
    {
        //IP 是否在许可范围内：范围按 kq_iplist 的数字形式（a·10^9+b·10^6+c·10^3+d）比较
        public string IPIsTF(string strIP, DataTable dtIPlist)
        {
            long nIP = IPNumber(strIP);
            if (nIP < 0)
            {
                return "F";
            }
            foreach (DataRow dr in dtIPlist.Rows)
            {
                // Columns 1 and 2 are ipstar and ipend, as selectkqiplist returns them. Rows that
                // do not parse are skipped, both bounds count as inside the range, and the first
                // match wins.
                if (long.TryParse(dr[1].ToString(), out long nStar) && long.TryParse(dr[2].ToString(), out long nEnd) && nIP >= nStar && nIP <= nEnd)
                {
                    return "T";
                }
            }
            return "F";
        }

        //点分 IP 的数字形式，不是 IP 时为 -1
        public static long IPNumber(string strIP)
        {
            string[] parts = (strIP ?? "").Trim().Split('.');
            long n = 0;
            if (parts.Length != 4)
            {
                return -1;
            }
            foreach (string part in parts)
            {
                if (!int.TryParse(part, out int b) || b < 0 || b > 255)
                {
                    return -1;
                }
                n = n * 1000 + b;
            }
            return n;
        }
    }
}
