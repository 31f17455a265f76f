/*
 * Manages questionnaire questions kept through projectDAO. Each question is tied to a dc_list
 * answer column named A followed by a number. insProject reads the questions already on the
 * questionnaire and picks the lowest free name before inserting. delField clears the question's
 * column in dc_list before deleting the question row. The other methods pass straight through to
 * projectDAO.
 */
using System;
using System.Linq;

namespace DC.BLL
{
    public	class DC_Project
    {
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        DC.DAL_SQL.dc_projectDAO projectDAO = new DC.DAL_SQL.dc_projectDAO();
        DC.DAL_SQL.dc_listDAO listDAO = new DC.DAL_SQL.dc_listDAO();

        /// <summary>
        /// 查询问卷项目
        /// </summary>
        public LS.Model.datasetinfo selectProject(string strDcid)
        {
            dsinfo = projectDAO.selectProject(strDcid);
            return dsinfo;
        }
        public LS.Model.datasetinfo selectProject(string strDcid, string strProjectname)
        {
            dsinfo = projectDAO.selectProject(strDcid, strProjectname);
            return dsinfo;
        }
        /// <summary>
        /// 添加问卷项目
        /// </summary>
        public LS.Model.transitinfo insProject(string strDcid, string strProject, string strNecessary, string strRepeat, string strColumntype, string strItems, string strRemarks, int nColumnorder)
        {
            string strColumnname = "";
            // Existing questions are read so their column names can be checked for a free name.
            dsinfo = projectDAO.selectProject(strDcid);
            if (dsinfo.strException != null)
            {
                // The lookup error is copied into trinfo because this method returns a
                // transitinfo.
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // The limit is a row count of over 100 before the insert. The column search below
            // tries dc_list's answer columns A0 to A103.
            if (dsinfo.ds.Tables[0].Rows.Count > 100)
            {
                trinfo.strException = "已达最大数量，不能再添加。";
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                string[] sqlcolumname = new string[dsinfo.ds.Tables[0].Rows.Count];
                for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
                {
                    sqlcolumname[i] = dsinfo.ds.Tables[0].Rows[i]["columnname"].ToString();
                }
                // Picks the lowest unused name: with A0, A1 and A3 taken, the loop stops at A2.
                // Contains here is the LINQ method over the array.
                for (int i = 0; i < 104; i++)
                {
                    // If every name from A0 to A103 is taken, strColumnname stays empty and is
                    // passed to insProject as is.
                    if (!sqlcolumname.Contains("A" + i.ToString()))
                    {
                        strColumnname = "A" + i.ToString();
                        break;
                    }
                }
            }
            else
            {
                // A questionnaire with no questions yet starts at A0.
                strColumnname = "A0";
            }
            trinfo = projectDAO.insProject(strDcid, strProject, strColumnname, nColumnorder, strNecessary, strRepeat, strColumntype, strItems, strRemarks);
            return trinfo;
        }
        /// <summary>
        /// 删除字段
        /// </summary>
        public LS.Model.transitinfo delField(string strId)
        {
            dsinfo = projectDAO.selectProject_id(strId);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // An id with no matching question, e.g. one already deleted, is reported, not read.
            if (dsinfo.ds.Tables[0].Rows.Count == 0)
            {
                trinfo.strException = "问卷项目不存在。";
                return trinfo;
            }
            // The answer column and the questionnaire id from the question row go to
            // listDAO.updateField. Only if that succeeds is the question row removed, so a failure
            // leaves the question in place.
            trinfo = listDAO.updateField(dsinfo.ds.Tables[0].Rows[0]["columnname"].ToString(), dsinfo.ds.Tables[0].Rows[0]["dcid"].ToString());
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = projectDAO.delField(strId);
            return trinfo;
        }
        /// <summary>
        /// 编辑项目
        /// </summary>
        public LS.Model.transitinfo updateField(string strId, string strProject, string strNecessary, string strRepeat, string strColumntype, string strItems, string strRemarks)
        {
            trinfo = projectDAO.updateField(strId, strProject, strNecessary, strRepeat, strColumntype, strItems, strRemarks);
            return trinfo;
        }
        /// <summary>
        /// This overload passes an order number and an id to projectDAO.updateField, separate from
        /// the edit overload above.
        /// </summary>
        public LS.Model.transitinfo updateField(int nOrderid, string strId)
        {
            trinfo = projectDAO.updateField(nOrderid, strId);
            return trinfo;
        }

    }
}
