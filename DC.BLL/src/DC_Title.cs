/*
 * Business layer for the questionnaires themselves. Every method except delTitle hands its
 * arguments to dc_titleDAO and returns the result, storing it first in the shared trinfo or dsinfo
 * field. delTitle removes a questionnaire together with its run times, questions and answer rows
 * by calling four DAOs in turn.
 */
using System;

namespace DC.BLL 
{
    public class DC_Title
    {
        DC.DAL_SQL.dc_titleDAO titleDAO = new DC.DAL_SQL.dc_titleDAO();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        DC.DAL_SQL.dc_listDAO listDAO = new DC.DAL_SQL.dc_listDAO();
        DC.DAL_SQL.dc_projectDAO projectDAO = new DC.DAL_SQL.dc_projectDAO();
        DC.DAL_SQL.dc_runtimeDAO runtimeDAO = new DC.DAL_SQL.dc_runtimeDAO();

        #region    问卷总表
        /// <summary>
        /// 添加问卷
        /// </summary>
        public LS.Model.transitinfo Addtitle(string strTitle, string strRemarks, DateTime dStart, DateTime dEnd, string strRange)
        {
            trinfo = titleDAO.Addtitle(strTitle, strRemarks, dStart, dEnd, strRange);
            return trinfo;
        }
        /// <summary>
        /// 删除问卷，同时删除运行时间、项目和列表
        /// </summary>
        /// <param name="strId"></param>
        /// <returns></returns>
        public LS.Model.transitinfo delTitle(string strId)
        {
            // The title row goes first, then run times, questions and answers. Each step runs only
            // if the previous one reported no exception.
            trinfo = titleDAO.delTitle(strId);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = runtimeDAO.del_dc(strId);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = projectDAO.delTitleid(strId);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // A failure at a later step returns at once. Nothing here undoes the deletions already
            // made, so related rows can remain after the title row is gone.
            trinfo = listDAO.delTitleid(strId);
            return trinfo;
        }
        /// <summary>
        /// 根据问卷ID修改问卷
        /// </summary>
        /// <param name="strId">问卷ID</param>
        /// <returns></returns>
        public LS.Model.transitinfo EditTitle(string strTitle, string strRemarks, DateTime dStart, DateTime dEnd, string strState, string strRange, string strId)
        {
            // This is the full edit by id, including state and range; the two-argument overload
            // below passes only a state and an id.
            trinfo = titleDAO.EditTitle(strTitle, strRemarks, dStart, dEnd, strState, strRange, strId);
            return trinfo;
        }
        /// <summary>
        /// 管理员变更状态
        /// </summary>
        public LS.Model.transitinfo EditTitle(string strState, string strId)
        {
            trinfo = titleDAO.EditTitle(strState, strId);
            return trinfo;
        }
        /// <summary>
        /// 查询问卷
        /// </summary>
        public LS.Model.datasetinfo selectTitle()
        {
            dsinfo = titleDAO.selectTitle();
            return dsinfo;
        }
        /// <summary>
        /// 查询问卷年份
        /// </summary>
        public LS.Model.datasetinfo selectTitleyear()
        {
            dsinfo = titleDAO.selectTitleyear();
            return dsinfo;
        }
        /// <summary>
        /// 查询问卷
        /// </summary>
        public LS.Model.datasetinfo selectTitle(string strTitle, DateTime dtDatestart, DateTime dtDateend)
        {
            // Filters by title and a date range; the DateTime values are passed on as given.
            dsinfo = titleDAO.selectTitle(strTitle, dtDatestart, dtDateend);
            return dsinfo;
        }
        /// <summary>
        /// 查询问卷
        /// </summary>
        public LS.Model.datasetinfo selectTitle(string strState, string strRange)
        {
            // This overload takes state and range strings, while selectTitle01 below takes state
            // and year.
            dsinfo = titleDAO.selectTitle(strState, strRange);
            return dsinfo;
        }
        /// <summary>
        /// 查询问卷
        /// </summary>
        public LS.Model.datasetinfo selectTitle_id(string strId)
        {
            // Returns the title row for one id; DC_List's export reads its range column through
            // the same DAO call.
            dsinfo = titleDAO.selectTitle_id(strId);
            return dsinfo;
        }
        /// <summary>
        /// 根据问卷年份查询问卷
        /// </summary>
        public LS.Model.datasetinfo selectTitle_year(string strYear)
        {
            dsinfo = titleDAO.selectTitle_year(strYear);
            return dsinfo;
        }
        /// <summary>
        /// 根据问卷状态和年份查询问卷
        /// </summary>
        public LS.Model.datasetinfo selectTitle01(string strState, string strYear)
        {
            dsinfo = titleDAO.selectTitle01(strState, strYear);
            return dsinfo;
        }

        #endregion

    }
}
