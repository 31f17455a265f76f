/*
 * Reads and saves summaries keyed by a staff id and an evaluation date through kh_summaryDAO. ins
 * first runs selectList with the same two keys. It then updates when a row is found and inserts
 * otherwise.
 */
namespace KH.BLL
{
    /// <summary>
    /// 总结类
    /// </summary>
    public class KH_Summary
    {
        KH.DAL_SQL.kh_summaryDAO summaryDAO = new KH.DAL_SQL.kh_summaryDAO();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();

        public LS.Model.datasetinfo selectEvaluation(string strZhengjin, string strEvaluationdate)
        {
            dsinfo = summaryDAO.selectList(strZhengjin,strEvaluationdate);
            return dsinfo;
        }

        /// <summary>
        /// 添加总结，已存在则更新
        /// </summary>
        /// <param name="strEvaluationdate"></param>
        /// <param name="strContent"></param>
        /// <param name="strStaffid"></param>
        /// <param name="strStaffname"></param>
        /// <param name="strAttachment"></param>
        /// <returns></returns>
        public LS.Model.transitinfo ins(string strEvaluationdate, string strContent, string strStaffid, string strStaffname,string strAttachment)
        {
            dsinfo = summaryDAO.selectList(strStaffid,strEvaluationdate);
            if (dsinfo.strException != null)
            {
                // The error is written onto the existing trinfo field object, not a fresh one.
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // Any matching row selects the update; the staff name is passed only on insert, since
            // updateSummary takes no name.
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                trinfo = summaryDAO.updateSummary(strEvaluationdate, strContent, strStaffid, strAttachment);
            }
            else
            {
                trinfo = summaryDAO.ins(strEvaluationdate, strContent, strStaffid, strStaffname, strAttachment);
            }
            return trinfo;
        }


    }
}
