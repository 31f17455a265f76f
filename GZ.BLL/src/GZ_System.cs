/*
 * Reads and updates wage module settings, and checks uploaded staff rows against the staff
 * records. filecheck fills in or flags the 人员编号 of each named row in the DataSet's "all" table. It
 * looks staff up by name and, when one is given, by 所属机构, then returns the same DataSet with
 * counts of new and ambiguous people.
 */
using System;
using LS.Model;
using GZ.DAL_SQL;
using LS.DAL_SQL;
using System.Data;

namespace GZ.BLL
{
    /// <summary>
    /// GZmanager
    /// </summary>
    public class GZ_System
    {
        gz_infoDAO infoDAO = new gz_infoDAO();
        ls_staffDAO staffDAO = new ls_staffDAO();
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();

        /// <summary>
        /// 查询
        /// </summary>
        public datasetinfo selectgzinfo()
        {
            dsinfo = infoDAO.selectgzinfo();
            return dsinfo;
        }

        /// <summary>
        /// 数据上传检测:是否存在姓名或者职工号重复现象
        /// </summary>
        public datasetinfo filecheck(DataSet ds)
        {
            // ncount1 counts names with no staff match and ncount2 names with several matches;
            // rows with a blank 姓名 are skipped and counted in neither.
            int ncount1 = 0;
            int ncount2 = 0;
            // The input must contain a table named "all" with 姓名, 所属机构 and 人员编号 columns, and its
            // rows are changed in place.
            for (int i = 0; i < ds.Tables["all"].Rows.Count; i++)
            {
                if (ds.Tables["all"].Rows[i]["姓名"].ToString().Trim() != "")
                {
                    if (ds.Tables["all"].Rows[i]["所属机构"].ToString().Trim() != "")
                    {
                        dsinfo = staffDAO.select_staff_name(ds.Tables["all"].Rows[i]["姓名"].ToString().Trim(), ds.Tables["all"].Rows[i]["所属机构"].ToString().Trim());
                        // A lookup error returns at once with the DAO's datasetinfo, while earlier
                        // rows of ds stay rewritten.
                        if (dsinfo.strException != null)
                        {
                            return dsinfo;
                        }
                        else if (dsinfo.ds.Tables[0].Rows.Count == 1)
                        {
                            ds.Tables["all"].Rows[i]["人员编号"] = dsinfo.ds.Tables[0].Rows[0]["人员编号"].ToString().Trim();
                        }
                        else if (dsinfo.ds.Tables[0].Rows.Count == 0)
                        {
                            ds.Tables["all"].Rows[i]["人员编号"] = "新人员";
                            ncount1 = ncount1 + 1;
                        }
                        else
                        {
                            ds.Tables["all"].Rows[i]["人员编号"] = "同机构有重名人员";
                            ncount2 = ncount2 + 1;
                        }
                    }
                    else
                    {
                        dsinfo = staffDAO.select_staff_name(ds.Tables["all"].Rows[i]["姓名"].ToString().Trim());
                        if (dsinfo.strException != null)
                        {
                            return dsinfo;
                        }
                        else if (dsinfo.ds.Tables[0].Rows.Count == 1)
                        {
                            ds.Tables["all"].Rows[i]["人员编号"] = dsinfo.ds.Tables[0].Rows[0]["人员编号"].ToString().Trim();
                            ds.Tables["all"].Rows[i]["所属机构"] = dsinfo.ds.Tables[0].Rows[0]["所属机构"].ToString().Trim();
                        }
                        else if (dsinfo.ds.Tables[0].Rows.Count == 0)
                        {
                            ds.Tables["all"].Rows[i]["人员编号"] = "新人员";
                            ncount1 = ncount1 + 1;
                        }
                        else
                        {
                            // Several matches on the name alone write "有重名人员", which is a
                            // different marker from the institution-qualified case.
                            ds.Tables["all"].Rows[i]["人员编号"] = "有重名人员";
                            ncount2 = ncount2 + 1;
                        }
                    }

                }
            }
            // The checked input replaces the last lookup's DataSet. For example, 5 rows with 2
            // unmatched and 1 ambiguous give dsrowscount 2 and strstaffnum "1".
            dsinfo.ds.Clear();
            dsinfo.ds = ds;
            dsinfo.dsrowscount = ncount1;
            dsinfo.strstaffnum = ncount2.ToString();
            return dsinfo;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public transitinfo updategzinfo(int nViewNum, int nDaterangestaff, int nDaterangeadmin)
        {
            // Passes the three integer settings to gz_infoDAO unchanged, and they are applied in
            // that order.
            trinfo = infoDAO.updategzinfo(nViewNum, nDaterangestaff, nDaterangeadmin);
            return trinfo;
        }


   



    }

}
