/*
 * Passes settings and evaluation-date queries straight through to kh_infoDAO and
 * kh_evaluationsetDAO. Each result is stored in the shared trinfo or dsinfo field before it is
 * returned, with no extra checks or changes to the data.
 */
namespace KH.BLL
{
    public class KH_System
    {
        KH.DAL_SQL.kh_infoDAO infoDAO = new KH.DAL_SQL.kh_infoDAO();
        KH.DAL_SQL.kh_evaluationsetDAO eveluationsetDAO = new KH.DAL_SQL.kh_evaluationsetDAO();

        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();

        public LS.Model.datasetinfo selectkhinfo()
        {
            dsinfo = infoDAO.selectkhinfo();
            return dsinfo;
        }

        /// <summary>
        /// Both values are forwarded as given; no range is checked here.
        /// </summary>
        public LS.Model.transitinfo updatekhinfo(int nDaterangestaff, int nDaterangeadmin)
        {
            trinfo = infoDAO.updatekhinfo(nDaterangestaff, nDaterangeadmin);
            return trinfo;
        }

        public LS.Model.datasetinfo selectevaluationdate_y(string strLock)
        {
            dsinfo = eveluationsetDAO.selectevaluationdate_y(strLock);
            return dsinfo;
        }

        public LS.Model.datasetinfo selectevaluationdate_year(string strEvaluationdate, string strLock)
        {
            dsinfo = eveluationsetDAO.selectevaluationdate_year(strEvaluationdate,strLock);
            return dsinfo;
        }

    }
}
