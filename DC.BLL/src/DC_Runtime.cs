/*
 * Passes questionnaire run-time operations straight to dc_runtimeDAO: lookup by questionnaire id,
 * insert with start and end given as strings, and delete by id. Each result is stored in a shared
 * field before it is returned.
 */
namespace DC.BLL
{
    public class DC_Runtime
    {
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        DC.DAL_SQL.dc_runtimeDAO runtimeDAO = new DC.DAL_SQL.dc_runtimeDAO();

        /// <summary>
        /// 查询问题运行时间
        /// </summary>
        public LS.Model.datasetinfo select_dcid(string strDcid)
        {
            dsinfo = runtimeDAO.select_dcid(strDcid);
            return dsinfo;
        }
        /// <summary>
        /// 添加运行时间
        /// </summary>
        public LS.Model.transitinfo insRuntime(string strDcid, string strStar, string strEnd)
        {
            trinfo = runtimeDAO.insRuntime(strDcid, strStar, strEnd);
            return trinfo;
        }
        /// <summary>
        /// 删除运行时间
        /// </summary>
        public LS.Model.transitinfo del_id(string strId)
        {
            trinfo = runtimeDAO.del_id(strId);
            return trinfo;
        }

    }
}
