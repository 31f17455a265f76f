/*
 * Business layer for attendance settings: general settings, allowed IP ranges and attendance
 * rules. Most methods forward their arguments to a data-access object and return its result
 * unchanged. The two exceptions are upNetatt, which also seeds statistic items through two other
 * business objects, and selectkqiplist, which reformats stored IP values before returning them.
 * Each call overwrites the shared dsinfo or trinfo field and returns that same object, so callers
 * should not keep one result across later calls on the same instance.
 */
using System;

namespace KQ.BLL
{
    public class KQ_System
    {

        /// <summary>
        /// These initial instances are only placeholders; every method replaces them with the
        /// object its DAO or helper returns.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();

        KQ.DAL_SQL.kq_infoDAO kqinfoDAO = new KQ.DAL_SQL.kq_infoDAO();//基本设置目录
        KQ.DAL_SQL.kq_iplistDAO iplistDAO = new KQ.DAL_SQL.kq_iplistDAO();//IP段设置目录
        KQ.DAL_SQL.kq_attregulationDAO regulationDAO = new KQ.DAL_SQL.kq_attregulationDAO();//考勤规则设置目录

        /// <summary>
        /// Used only by upNetatt to register statistic items when network attendance is switched
        /// on.
        /// </summary>
        KQ_ProjectB ProjectBBLL = new KQ_ProjectB();
        KQ_Attendancelist attendancelistBLL = new KQ_Attendancelist();

        #region 基本设置

        ///// <summary>
        ///// 查询
        ///// </summary>
        ///// <returns></returns>
        public LS.Model.datasetinfo selectkqinfo()
        {
            dsinfo = kqinfoDAO.selectkqinfo();
            return dsinfo;
        }

        /// <summary>
        /// 启用网络考勤
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo upNetatt(string strNetatt)
        {
            // These eleven labels are each inserted twice, once as a statistic-item dictionary
            // entry and once as an attendance-table field index.
            string[] str = new string[11] { "应到天数", "实到天数", "未到天数", "迟到次数", "早退次数", "事假天数", "病假天数", "公出天数", "带薪假天数", "其他假天数", "旷工天数" };
            trinfo = kqinfoDAO.upNetatt(strNetatt);
            // If saving the flag fails, no items are seeded and the DAO's error result goes
            // straight back to the caller.
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // Seeding happens only for the exact value "T"; any other value only updates the flag.
            if (strNetatt == "T")
            {
                for (int i = 0; i < str.Length; i++)
                {
                    // Each label stops at the first non-null strException, so the labels after a
                    // failure are skipped and the failing call's result is returned.
                    trinfo = ProjectBBLL.insField(str[i]);//添加考勤统计项目词典
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                    trinfo = attendancelistBLL.insproject(str[i]);//添加考勤表字段索引
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }

            return trinfo;
        }

        /// <summary>
        /// 匹配IP段
        /// </summary>
        /// <param name="strIP"></param>
        /// <returns></returns>
        public LS.Model.transitinfo upIP(string strIP)
        {
            trinfo = kqinfoDAO.upIP(strIP);
            return trinfo;
        }

        ///// <summary>
        ///// 设置休息日
        ///// </summary>
        ///// <returns></returns>
        public LS.Model.transitinfo upRest(string strRest)
        {
            trinfo = kqinfoDAO.upRest(strRest);
            return trinfo;
        }
        #endregion

        /// <summary>
        /// 添加IP段
        /// </summary>
        /// <param name="strIPStar"></param>
        /// <param name="strIPEnd"></param>
        /// <returns></returns>
        public LS.Model.transitinfo insIP(string strIPStar, string strIPEnd)
        {
            trinfo = iplistDAO.insIP(strIPStar, strIPEnd);
            return trinfo;
        }

        /// <summary>
        /// 查询IP设置表
        /// </summary>
        public LS.Model.datasetinfo selectkqiplist()
        {
            dsinfo = iplistDAO.selectkqiplist();
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }

            // Columns 1 and 2 hold the range start and end as digit strings, with the last three
            // octets zero-padded to three digits each. They are rewritten in place to dotted form.
            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                // Each value needs at least ten characters, because le - 9 must leave a non-empty
                // first octet or Convert.ToInt32 will throw.
                int le1 = dsinfo.ds.Tables[0].Rows[i][1].ToString().Length;
                int le2 = dsinfo.ds.Tables[0].Rows[i][2].ToString().Length;
                dsinfo.ds.Tables[0].Rows[i][1] = (Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i][1].ToString().Substring(0, le1 - 9))).ToString() + "." + (Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i][1].ToString().Substring(le1 - 9, 3))).ToString() + "." + (Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i][1].ToString().Substring(le1 - 6, 3))).ToString() +"."+ (Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i][1].ToString().Substring(le1 - 3, 3))).ToString();
                // Same split for the end address, using that column's own length le2.
                dsinfo.ds.Tables[0].Rows[i][2] = (Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i][2].ToString().Substring(0, le2 - 9))).ToString() + "." + (Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i][2].ToString().Substring(le2 - 9, 3))).ToString() + "." + (Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i][2].ToString().Substring(le2 - 6, 3))).ToString() + "." + (Convert.ToInt32(dsinfo.ds.Tables[0].Rows[i][2].ToString().Substring(le2 - 3, 3))).ToString();
            }
            return dsinfo;
        }

        /// <summary>
        /// 删除IP
        /// </summary>
        /// <param name="strId"></param>
        /// <returns></returns>
        public LS.Model.transitinfo delIPid(string strId)
        {
            trinfo = iplistDAO.delIPid(strId);
            return trinfo;
        }

        /// <summary>
        /// 查询规则
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectattregulation()
        {
            dsinfo = regulationDAO.selectattregulation();
            return dsinfo;
        }

        /// <summary>
        /// 添加规则
        /// </summary>
        /// <param name="strtimename"></param>
        /// <param name="strtimestar"></param>
        /// <param name="strtimeend"></param>
        /// <param name="stratttimestar"></param>
        /// <param name="stratttimeend"></param>
        /// <param name="nlate"></param>
        /// <param name="nleaveearly"></param>
        /// <param name="fabsenteeism_day"></param>
        /// <returns></returns>
        public LS.Model.transitinfo insattregulation(string strtimename, string strtimestar, string strtimeend, string stratttimestar, string stratttimeend, int nlate, int nleaveearly, decimal fabsenteeism_day)
        {
            // Arguments pass through unchanged, so any checks on the time strings or counts are
            // left to the DAO.
            trinfo = regulationDAO.insattregulation(strtimename, strtimestar, strtimeend, stratttimestar, stratttimeend, nlate, nleaveearly, fabsenteeism_day);
            return trinfo;
        }

        /// <summary>
        /// 删除规则
        /// </summary>
        /// <param name="strId"></param>
        /// <returns></returns>
        public LS.Model.transitinfo delattregulationid(string strId)
        {
            // Deletes by the id string as given; the outcome, including any error, is whatever the
            // DAO reports in trinfo.
            trinfo = regulationDAO.delattregulationid(strId);
            return trinfo;
        }
    }
}
