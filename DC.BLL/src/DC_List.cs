/*
 * Business layer for questionnaire answers kept in dc_list, one row per staff member per
 * questionnaire with one column per question. Most readers first load the question rows through
 * projectDAO.selectProject. They turn each row's columnname into a comma-separated column list and
 * each projectname into a display header, query dc_list, then rename the result columns by
 * position. insList saves a staff member's answers by updating an existing row or inserting a new
 * one. Results and errors travel in the shared dsinfo and trinfo fields, with a non-null
 * strException marking failure.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace DC.BLL
{
    public class DC_List
    {
        LS.DAL_SQL.ls_publicclass pubDAO = new LS.DAL_SQL.ls_publicclass();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        DC.DAL_SQL.dc_listDAO listDAO = new DC.DAL_SQL.dc_listDAO();
        DC.DAL_SQL.dc_projectDAO projectDAO = new DC.DAL_SQL.dc_projectDAO();
        DC.DAL_SQL.dc_titleDAO dctitleDAO = new DC.DAL_SQL.dc_titleDAO();

        /// <summary>
        /// arrColumnname and arrA are passed through unchanged as column names and values. If a row
        /// for this dcid and staffid already exists, the answers go to updateList, which is not
        /// given strStaff; otherwise insList creates the row.
        /// </summary>
        public LS.Model.transitinfo insList(string strDcid, string strStaffid, string strStaff, string[] arrColumnname, string[] arrA)
        {
            dsinfo = listDAO.selectList_staff(strDcid, strStaffid);
            if (dsinfo.strException != null)
            {
                // The lookup error is copied into trinfo so the caller gets a transitinfo, as on
                // the other paths.
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                trinfo = listDAO.updateList(strDcid, strStaffid, arrColumnname, arrA);
            }
            else
            {
                trinfo = listDAO.insList(strDcid, strStaffid, strStaff, arrColumnname, arrA);
            }
            return trinfo;
        }

        /// <summary>
        /// 通过人员ID查询问卷结果
        /// </summary>
        public LS.Model.datasetinfo selectList_staff(string strDcid, string strStaffid)
        {
            dsinfo = listDAO.selectList_staff(strDcid, strStaffid);
            return dsinfo;
        }
        /// <summary>
        /// 通过问卷ID查询问卷结果
        /// </summary>
        public LS.Model.datasetinfo selectList(string strDcid)
        {
            dsinfo = listDAO.selectList(strDcid);
            return dsinfo;
        }

        /// <summary>
        /// 通过问卷ID查询人员总数
        /// </summary>
        public LS.Model.transitinfo rowscount(string strDcid)
        {
            // Builds the filter by hand: null becomes empty and single quotes are doubled, so an
            // id of a'b yields [dcid]='a''b'.
            trinfo = pubDAO.rowscount("[dcid]='" + (strDcid ?? "").Replace("'", "''") + "'", "dc_list");
            return trinfo;
        }

        /// <summary>
        /// 导出结果
        /// </summary>
        public LS.Model.datasetinfo selectList(string strDcid, DateTime dtStar, DateTime dtEnd)
        {
            // This default is replaced by the title's trimmed range value, or the method returns
            // early when no title row is found.
            string strRang = "内部";
            dsinfo = dctitleDAO.selectTitle_id(strDcid);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                strRang = dsinfo.ds.Tables[0].Rows[0]["range"].ToString().Trim();
            }
            else
            {
                // A missing title is reported as an error on the title lookup's dataset.
                dsinfo.strException = "查询问卷项目异常";
                return dsinfo;
            }
            dsinfo = projectDAO.selectProject(strDcid);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            string[] arrColName;
            StringBuilder strSQLcolumname = new StringBuilder();
            // With two questions, this branch selects operationtime and the two columnnames,
            // headed 提交时间 and the two project names. Any other range adds staffid and staff in
            // front, giving five columns.
            if (strRang == "公开")
            {
                arrColName = new string[1 + dsinfo.ds.Tables[0].Rows.Count];
                arrColName[0] = "提交时间";
                strSQLcolumname.Append("operationtime");
                for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
                {
                    arrColName[i + 1] = dsinfo.ds.Tables[0].Rows[i]["projectname"].ToString();
                    strSQLcolumname.Append("," + dsinfo.ds.Tables[0].Rows[i]["columnname"].ToString());
                }
            }
            else
            {
                arrColName = new string[3 + dsinfo.ds.Tables[0].Rows.Count];
                arrColName[0] = "人员编号";
                arrColName[1] = "人员姓名";
                arrColName[2] = "提交时间";
                strSQLcolumname.Append("staffid,staff,operationtime");
                for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
                {
                    arrColName[i + 3] = dsinfo.ds.Tables[0].Rows[i]["projectname"].ToString();
                    strSQLcolumname.Append("," + dsinfo.ds.Tables[0].Rows[i]["columnname"].ToString());
                }
            }
            // The column list has no leading comma because a fixed column is always appended
            // before the question columns.
            dsinfo = listDAO.selectList(strDcid, strSQLcolumname.ToString(), dtStar, dtEnd);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                // Headers are applied by position, so the query must return exactly the listed
                // columns in order. When no rows come back, the DAO's column names are kept.
                for (int i = 0; i < dsinfo.ds.Tables[0].Columns.Count; i++)
                {
                    dsinfo.ds.Tables[0].Columns[i].ColumnName = arrColName[i];
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 个人结果
        /// </summary>
        public LS.Model.datasetinfo selectList_staff1(string strDcid, string strStaffid)
        {
            // tt holds one row per question: a is the project name, b the staff member's answer, c
            // the columnorder value.
            DataTable tt = new DataTable();
            tt.Columns.Add("a");
            tt.Columns.Add("b");
            tt.Columns.Add("c");
            dsinfo = projectDAO.selectProject(strDcid);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            string[] strProjectnamearr = new string[dsinfo.ds.Tables[0].Rows.Count];
            string[] strProjectNumarr = new string[dsinfo.ds.Tables[0].Rows.Count];
            StringBuilder strSQLcolumname = new StringBuilder();

            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                strProjectnamearr[i] = dsinfo.ds.Tables[0].Rows[i]["projectname"].ToString();
                strProjectNumarr[i] = dsinfo.ds.Tables[0].Rows[i]["columnorder"].ToString();
                strSQLcolumname.Append("," + dsinfo.ds.Tables[0].Rows[i]["columnname"].ToString());
            }
            // TrimStart drops the comma before the first column name, e.g. ,A0,A2 becomes A0,A2,
            // since no fixed column precedes them here.
            dsinfo = listDAO.selectList_staff(strDcid, strSQLcolumname.ToString().TrimStart(','), strStaffid);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            // Only the first result row is read. Result column i is paired with question i, which
            // relies on the query returning columns in the order they were listed.
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsinfo.ds.Tables[0].Columns.Count; i++)
                {
                    DataRow drNew = tt.NewRow();
                    drNew[0] = strProjectnamearr[i];
                    drNew[1] = dsinfo.ds.Tables[0].Rows[0][i].ToString();
                    drNew[2] = strProjectNumarr[i];
                    tt.Rows.Add(drNew);
                }
            }
            // The query's table is replaced by tt, so callers get one row per question. With no
            // answer row, tt comes back with its three columns and no rows.
            dsinfo.ds.Tables.Clear();
            dsinfo.ds.Tables.Add(tt);
            return dsinfo;
        }
        /// <summary>
        /// 通过人员ID查询问卷结果
        /// </summary>
        public LS.Model.datasetinfo selectList(string strDcid, string strStaffid)
        {
            dsinfo = projectDAO.selectProject(strDcid);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            // The first three headers line up with the fixed id, staffid and staff columns placed
            // before the question columns in the query below.
            string[] arrColName = new string[3 + dsinfo.ds.Tables[0].Rows.Count];
            arrColName[0] = "序号";
            arrColName[1] = "人员编号";
            arrColName[2] = "人员姓名";
            StringBuilder strSQlcolumname = new StringBuilder();
            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                arrColName[i + 3] = dsinfo.ds.Tables[0].Rows[i]["projectname"].ToString();
                strSQlcolumname.Append("," + dsinfo.ds.Tables[0].Rows[i]["columnname"].ToString());
            }
            // Here the question list keeps its leading comma, which joins it onto the fixed
            // columns; with questions A0 and A1 the list is id,staffid,staff,A0,A1.
            dsinfo = listDAO.selectList(strDcid, "id,staffid,staff" + strSQlcolumname.ToString(), strStaffid);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsinfo.ds.Tables[0].Columns.Count; i++)
                {
                    dsinfo.ds.Tables[0].Columns[i].ColumnName = arrColName[i];
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 通过项目名投票结果
        /// </summary>
        public LS.Model.datasetinfo selectList_project(string strDcid, string columnname, string strNeirong)
        {
            dsinfo = listDAO.selectList_project(strDcid, columnname, strNeirong);
            return dsinfo;
        }

    }
}
