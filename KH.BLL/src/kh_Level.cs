/*
 * Thin pass-through to kh_levelDAO for reading, adding and deleting evaluation levels, each a name
 * and a numeric threshold. Each call stores the DAO result in a shared field and returns it.
 * KH_Evaluation reads the same levelname and levelnum rows directly when grading.
 */
namespace KH.BLL
{
    public class KH_Level
    {
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        KH.DAL_SQL.kh_levelDAO levelDAO = new KH.DAL_SQL.kh_levelDAO();
        public LS.Model.datasetinfo selectlevel()
        {
            dsinfo = levelDAO.selectlevel();
            return dsinfo;
        }
        public LS.Model.transitinfo delevel(string strLevelname)
        {
            trinfo = levelDAO.delevel(strLevelname);
            return trinfo;
        }
        public LS.Model.transitinfo inslevel(string strLevelname, string strLevelnum)
        {
            trinfo = levelDAO.inslevel(strLevelname, strLevelnum);
            return trinfo;
        }
    }
}
