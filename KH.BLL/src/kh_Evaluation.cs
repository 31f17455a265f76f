/*
 * Runs the evaluation module's business logic on top of the evaluation, department, staff, project
 * and level DAOs: paged queries, per-grade counts, a list of departments that have not submitted,
 * spreadsheet import, and the lock step that merges scores into final records. Results travel in
 * LS.Model datasetinfo and transitinfo objects. Failures come back in strException rather than as
 * exceptions, so each step checks it and returns early. updateevaluation and lockevaluationdate
 * both save through Addlevaluation. It updates the record for the same staff, period and leveler
 * if one exists, and inserts one otherwise.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace KH.BLL
{
    public class KH_Evaluation
    {
        KH.DAL_SQL.kh_evaluationDAO evaluationDAO = new KH.DAL_SQL.kh_evaluationDAO();
        LS.DAL_SQL.ls_publicclass publicclassDAO = new LS.DAL_SQL.ls_publicclass();
        LS.DAL_SQL.ls_departmentDAO departmentDAO = new LS.DAL_SQL.ls_departmentDAO();
        LS.DAL_SQL.ls_staffDAO staffDAO = new LS.DAL_SQL.ls_staffDAO();
        KH.DAL_SQL.kh_projectB_DAO projectB_DAO = new KH.DAL_SQL.kh_projectB_DAO();
        KH.DAL_SQL.kh_evaluationsetDAO eveluationsetDAO = new KH.DAL_SQL.kh_evaluationsetDAO();
        /// <summary>
        /// Shared result holders. Each method assigns DAO results to these and returns them. Some
        /// error paths write strException into whatever object the field holds at that moment, so a
        /// result this instance returned earlier can be changed by a later call.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();

        KH.DAL_SQL.kh_levelDAO levelDAO = new KH.DAL_SQL.kh_levelDAO();

        /// <summary>
        /// Returns one page of matching evaluations. The total is counted first with selectconn so
        /// LS_Allowpaging can turn nPage into a start row (nPageStart). The page query then runs
        /// with the same filters.
        /// </summary>
        public LS.Model.datasetinfo selectEvaluation(int Record_Per_Page, int nPage, string strStaff, string strDepartment, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            trinfo = evaluationDAO.selectconn(strStaff, strDepartment, strEvaluationdate1, strEvaluationdate2, strLeveler);
            if (trinfo.strException != null)
            {
                dsinfo.strException = trinfo.strException;
                return dsinfo;
            }

            //分页
            LS.Model.allowpaging allowpaging = new LS.BLL.LS_Allowpaging().Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            // Any positive nException aborts with a fixed message, and the pager's own detail is
            // not passed back.
            if (allowpaging.nException > 0)
            {
                dsinfo.strException = "分页异常。";
                return dsinfo;
            }
            //end

            dsinfo = evaluationDAO.selectevaluation(allowpaging.nPageStart, Record_Per_Page, strStaff, strDepartment, strEvaluationdate1, strEvaluationdate2, strLeveler);
            // dsrowscount carries the full match count from selectconn, not the size of this page,
            // so a caller can work out the number of pages.
            dsinfo.dsrowscount = trinfo.rowscount;
            return dsinfo;
        }
        public LS.Model.datasetinfo selectEvaluation(string strStaff, string strDepartment, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            dsinfo = new LS.Model.datasetinfo();
            dsinfo = evaluationDAO.selectevaluation(strStaff, strDepartment, strEvaluationdate1, strEvaluationdate2, strLeveler);
            return dsinfo;
        }
        /// <summary>
        /// Builds a one-row summary with one column per grade. Detail rows come from
        /// selectevaluation, and the grade list comes from selectevaluation_rank, whose first
        /// column gives the column names. Example: grades 优秀, 良好, 合格 with detail rows graded 优秀,
        /// 优秀, 合格 give the row 2, 0, 1. The detail table itself is dropped before returning.
        /// </summary>
        public LS.Model.datasetinfo selectEvaluation_tongji(string strStaff, string strDepartment, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            dsinfo = evaluationDAO.selectevaluation(strStaff, strDepartment, strEvaluationdate1, strEvaluationdate2, strLeveler);
            DataSet ds1 = dsinfo.ds;

            dsinfo = evaluationDAO.selectevaluation_rank(strStaff,strDepartment, strEvaluationdate1, strEvaluationdate2, strLeveler);
            // The summary table is added to the detail DataSet so that it can be returned in it
            // once the detail table is removed.
            DataTable dt1 = ds1.Tables.Add("tongji");

            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                // Columns are added in the rank table's row order, so column i lines up with
                // dr1[i] below. A repeated grade value would make Columns.Add throw
                // DuplicateNameException.
                dt1.Columns.Add(dsinfo.ds.Tables[0].Rows[i][0].ToString(), typeof(string));

            }
            DataRow dr1 = dt1.NewRow();
            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                // DataTable.Compute counts detail rows whose 考核等第 equals this grade. Doubling
                // single quotes keeps a grade containing ' from breaking the filter expression.
                // The count is stored as text because the column is typed string.
                dr1[i] = ds1.Tables[0].Compute("count([考核等第])", "[考核等第]='" + dsinfo.ds.Tables[0].Rows[i][0].ToString().Replace("'", "''") + "'");

            }
            dt1.Rows.Add(dr1);
            // Removes the detail table at index 0, so the summary table moves up one index (to 0
            // when the detail query returned a single table).
            ds1.Tables.RemoveAt(0);

            // The returned object is the rank query's datasetinfo with its DataSet replaced, so
            // its other fields, such as strException, are those of the rank call.
            dsinfo.ds = ds1;
            return dsinfo;
        }
        /// <summary>
        /// Same summary as the overload above. Here the detail rows come from selectEvaluation by
        /// staff and period, and the grade list comes from selectevaluation_rank without department
        /// or leveler.
        /// </summary>
        public LS.Model.datasetinfo selectEvaluation_tongji(string strStaff, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            dsinfo = evaluationDAO.selectEvaluation(strStaff, strEvaluationdate1, strEvaluationdate2, strLeveler);
            DataSet ds1 = dsinfo.ds;

            dsinfo = evaluationDAO.selectevaluation_rank(strStaff, strEvaluationdate1, strEvaluationdate2);
            DataTable dt1 = ds1.Tables.Add("tongji");

            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                dt1.Columns.Add(dsinfo.ds.Tables[0].Rows[i][0].ToString(), typeof(string));

            }
            DataRow dr1 = dt1.NewRow();
            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                dr1[i] = ds1.Tables[0].Compute("count([考核等第])", "[考核等第]='" + dsinfo.ds.Tables[0].Rows[i][0].ToString().Replace("'", "''") + "'");

            }
            dt1.Rows.Add(dr1);
            ds1.Tables.RemoveAt(0);

            dsinfo.ds = ds1;
            return dsinfo;
        }
        /// <summary>
        /// Detail rows for one staff filter, period range and leveler, without the grade summary.
        /// </summary>
        public LS.Model.datasetinfo selectEvaluation_staff(string strStaff, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            dsinfo = evaluationDAO.selectEvaluation(strStaff,  strEvaluationdate1,  strEvaluationdate2,  strLeveler);
            return dsinfo;
        }

        /// <summary>
        /// Reports in strFail which departments in the department table have no evaluation row for
        /// the given period. Both lists are compared by their first column after trimming. Example:
        /// departments A, B, C with evaluations only from A give a message listing B、C.
        /// </summary>
        public LS.Model.transitinfo distinctdepartlist(string strEvaluationdate)
        {

            trinfo = new LS.Model.transitinfo();
            dsinfo = evaluationDAO.selectEvaluation(strEvaluationdate);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dt1 = dsinfo.ds.Tables[0];//考核表中机构

            dsinfo = departmentDAO.selectdepartment();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dt2 = dsinfo.ds.Tables[0];//机构表中机构
            // Clearing the collection detaches the table from the DataSet, but dt2 still refers to
            // it, so the loop below can read it.
            dsinfo.ds.Tables.Clear();

            StringBuilder strdepartlist = new StringBuilder();
            int n = 0;
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                // n is a found flag reset for each department, and the inner loop stops at the
                // first match.
                n = 0;
                for (int j = 0; j < dt1.Rows.Count; j++)
                {
                    if (dt1.Rows[j][0].ToString().Trim() == dt2.Rows[i][0].ToString().Trim())
                    {
                        n = 1;
                        break;
                    }
                }

                if (n == 0)
                {
                    strdepartlist.Append(dt2.Rows[i][0].ToString().Trim() + "、");
                }
            }

            if (strdepartlist.Length == 0)
            {
                trinfo.strFail = strEvaluationdate + "周期，所有机构都已经提交数据。";
            }
            else
            {
                // The trailing 、 left by the last Append is trimmed before the closing 。. strFail
                // carries the message in both branches, and strException stays null.
                trinfo.strFail = strEvaluationdate + "周期，未提交数据的机构有：" + strdepartlist.ToString().TrimEnd('、') + "。";
            }
            return trinfo;
        }
        /// <summary>
        /// 考核信息添加
        /// </summary>
        /// <param name="strDate">考核周期</param>
        /// <param name="strDepartment">机构</param>
        public LS.Model.datasetinfo updateevaluation(DataSet ds, string strDate, string strDepartment)
        {
            // Imports a table of staff scores. The imported table must hold five fixed columns
            // plus one per project for the department, so with four projects it needs nine
            // columns; both arrays are sized from that difference. Each row is saved through
            // Addlevaluation, and the first strException stops the import.
            int num = 0;
            string[] arrProject = new string[ds.Tables[0].Columns.Count - 5];//项目
            double[] arrDetail = new double[ds.Tables[0].Columns.Count - 5];//详情
            string strStaff;
            string strDetail;
            string strLevel = "";
            // Every imported row is saved under leveler "1". lockevaluationdate later reads these
            // records back with that value.
            string strLeveler = "1";

            // The project layout comes from the department passed in. The loop below then reuses
            // strDepartment for each row's own 所属机构, after this lookup has already run.
            dsinfo = projectB_DAO.selectField(strDepartment);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            DataTable dt1 = dsinfo.ds.Tables[0];
            if (ds.Tables[0].Columns.Count != dt1.Rows.Count + 5)
            {

                dsinfo.strException = "导入项目与系统设定不一致。";
                return dsinfo;
            }
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                // arrProject[i] and arrDetail[i] are paired by index: the name comes from 列名, and
                // the score (below) is read from the imported column whose header is this row's
                // 字段名称.
                arrProject[i] = dt1.Rows[i]["列名"].ToString();
            }

            for (int i = 0; i < ds.Tables["all"].Rows.Count; i++)
            {
                strStaff = ds.Tables["all"].Rows[i]["人员编号"].ToString();
                ds.Tables["all"].Rows[i]["姓名"].ToString();
                strDepartment = ds.Tables["all"].Rows[i]["所属机构"].ToString();
                strDetail = ds.Tables["all"].Rows[i]["考核得分"].ToString();
                strLevel = ds.Tables["all"].Rows[i]["考核等第"].ToString();
                for (int j = 0; j < dt1.Rows.Count; j++)
                {
                    arrDetail[j] = Convert.ToDouble(ds.Tables["all"].Rows[i][dt1.Rows[j]["字段名称"].ToString()].ToString());

                }

                // strDetail is the row's total (考核得分) and is stored as the sum. strLevel is stored
                // as given, with no lookup against the level table.
                trinfo = Addlevaluation(arrProject, arrDetail, strStaff, strDate, strLeveler, strDetail, strLevel);
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return dsinfo;
                }
                // Saved rows are removed from the collection, so i is stepped back. What is left
                // in ds is the rows that were not saved, and dsrowscount is the number saved.
                if (trinfo.rowsnum > 0)
                {
                    num++;
                    ds.Tables[0].Rows.RemoveAt(i);
                    i--;
                }
            }
            dsinfo.ds = ds;
            dsinfo.dsrowscount = num;
            return dsinfo;
        }
        /// <summary>
        /// 考核日期选择
        /// </summary>
        public LS.Model.datasetinfo selectevaluationdate()
        {
            dsinfo = evaluationDAO.selectevaluationdate();
            return dsinfo;
        }
        /// <summary>
        /// 考核时间=当前时间
        /// </summary>
        public LS.Model.datasetinfo selectevaluationdate_y()
        {
            dsinfo = evaluationDAO.selectevaluationdate_y();
            return dsinfo;
        }
        public LS.Model.datasetinfo selectevaluationdate(string strEvaluationdate)
        {
            dsinfo = evaluationDAO.selectevaluationdate(strEvaluationdate);
            return dsinfo;
        }
        public LS.Model.transitinfo addevaluationdate(string strEvaluationdate, string strScope, int nRatio)
        {
            // Adds an evaluation period only when selectevaluationdateconn finds none. If one
            // exists, the check result is returned as is, with rowscount above zero and no insert.
            trinfo = evaluationDAO.selectevaluationdateconn(strEvaluationdate);
            if (trinfo.strException != null || trinfo.rowscount > 0)
            {
                return trinfo;
            }
            trinfo = evaluationDAO.addevaluationdate(strEvaluationdate, strScope, nRatio);
            return trinfo;
        }
        /// <summary>
        /// Closes a period. When strLock is "锁", each staff member returned for each department
        /// gets final records built from two sources: the leveler "1" record (dt2) and any leveler
        /// "-1" records (dt3). Project scores are averaged, weighted per department, graded against
        /// the level table and saved as leveler "2" and "0". Any other strLock value skips this and
        /// goes straight to the DAO lock call.
        /// </summary>
        public LS.Model.transitinfo lockevaluationdate(int nEvaluationdate, string strLock)
        {
            if (strLock == "锁")
            {
                // dt0 is the period's settings row. Its departmentratio is the percentage share
                // given to the leveler "1" scores when both sources exist. Only Rows[0] is read.
                dsinfo = eveluationsetDAO.selectevaluationdate(nEvaluationdate.ToString());
                if (dsinfo.strException != null)
                {
                    trinfo.strException = dsinfo.strException;
                    return trinfo;
                }
                DataTable dt0 = dsinfo.ds.Tables[0];

                dsinfo = departmentDAO.selectdepartment();
                if (dsinfo.strException != null)
                {
                    trinfo.strException = dsinfo.strException;
                    return trinfo;
                }

                DataTable dt = dsinfo.ds.Tables[0];
                string[] arr;
                double[] db;
                string strSum;
                string strLevel = "";

                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    // fielddt lists this department's projects in order. 列名 names the score
                    // column, and a column named after the department holds each project's integer
                    // weight.
                    dsinfo = projectB_DAO.selectField(dt.Rows[i]["department"].ToString());
                    if (dsinfo.strException != null)
                    {
                        trinfo.strException = dsinfo.strException;
                        return trinfo;
                    }
                    DataTable fielddt = dsinfo.ds.Tables[0];

                    arr = new string[fielddt.Rows.Count];
                    db = new double[fielddt.Rows.Count];
                    for (int m = 0; m < fielddt.Rows.Count; m++)
                    {
                        arr[m] = fielddt.Rows[m]["列名"].ToString();
                    }

                    dsinfo = staffDAO.selectstaff_Department(dt.Rows[i]["department"].ToString());
                    if (dsinfo.strException != null)
                    {
                        trinfo.strException = dsinfo.strException;
                        return trinfo;
                    }
                    if (dsinfo.ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable dt1 = dsinfo.ds.Tables[0];
                        DataTable dt2;
                        DataTable dt3;

                        for (int j = 0; j < dt1.Rows.Count; j++)
                        {
                            // db accumulates sums, so it is zeroed for each staff member;
                            // otherwise totals from the previous person would carry over.
                            for (int n = 0; n < db.Count(); n++)
                            {
                                db[n] = 0;
                            }
                            // dt2 holds the leveler "1" record for this person and period. Only
                            // its first row is used below.
                            dsinfo = evaluationDAO.selectEvaluation_tongji(dt1.Rows[j]["人员编号"].ToString(), nEvaluationdate, "1");
                            if (dsinfo.strException != null)
                            {
                                trinfo.strException = dsinfo.strException;
                                return trinfo;
                            }
                            dt2 = dsinfo.ds.Tables[0];

                            // dt3 holds the leveler "-1" records, and all of them are averaged.
                            dsinfo = evaluationDAO.selectEvaluation_tongji(dt1.Rows[j]["人员编号"].ToString(), nEvaluationdate, "-1");
                            if (dsinfo.strException != null)
                            {
                                trinfo.strException = dsinfo.strException;
                                return trinfo;
                            }
                            dt3 = dsinfo.ds.Tables[0];

                            // Four cases follow, depending on which sources have rows: both, only
                            // leveler "1", only leveler "-1", or neither.
                            if (dt3.Rows.Count > 0 && dt2.Rows.Count > 0)
                            {
                                for (int k = 0; k < dt3.Rows.Count; k++)
                                {
                                    for (int m = 0; m < db.Count(); m++)
                                    {
                                        db[m] = db[m] + Convert.ToDouble(dt3.Rows[k][arr[m]].ToString());
                                    }
                                }
                                for (int p = 0; p < db.Count(); p++)
                                {
                                    // Each project becomes the average over the dt3 rows, rounded
                                    // to two places and multiplied by 20. Example: scores 4 and 5
                                    // give 9 / 2 = 4.5, then 90.
                                    db[p] = Math.Round(db[p] / dt3.Rows.Count, 2) * 20;
                                }

                                // d5 sums the department's weights and d6 sums the weighted
                                // scores, so d7 is the weighted average. Example: scores 90 and 80
                                // with weights 1 and 3 give d5 = 4, d6 = 330, d7 = 82.5. If every
                                // weight is 0, d7 is 0/0 = NaN, strSum becomes "NaN" and no level
                                // matches.
                                double d5 = 0;
                                double d6 = 0;
                                for (int m = 0; m < db.Count(); m++)
                                {
                                    d5 = d5 + Convert.ToInt32(fielddt.Rows[m][dt.Rows[i]["department"].ToString()].ToString().Trim());
                                    d6 = d6 + (db[m] * Convert.ToInt32(fielddt.Rows[m][dt.Rows[i]["department"].ToString()].ToString().Trim()));

                                }

                                double d7 = d6 / d5;
                                // Invariant culture keeps the decimal separator as '.' whatever
                                // the server locale.
                                strSum = Math.Round(d7, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
                                strLevel = "";
                                dsinfo = levelDAO.selectlevel();
                                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                                {
                                    // The first level whose levelnum is at or below the score is
                                    // taken, so the outcome depends on the order selectlevel
                                    // returns. If no row matches, strLevel stays empty.
                                    for (int p = 0; p < dsinfo.ds.Tables[0].Rows.Count; p++)
                                    {
                                        if (d7 >= Convert.ToInt32(dsinfo.ds.Tables[0].Rows[p]["levelnum"].ToString().Trim()))
                                        {
                                            strLevel = dsinfo.ds.Tables[0].Rows[p]["levelname"].ToString().Trim();
                                            break;
                                        }
                                    }
                                }

                                // The averaged result is saved first as leveler "2". db is then
                                // changed in place for the blended leveler "0" record.
                                trinfo = Addlevaluation(arr, db, dt1.Rows[j]["人员编号"].ToString(), nEvaluationdate.ToString(), "2", strSum, strLevel);

                                for (int m = 0; m < db.Count(); m++)
                                {
                                    // Blends each project: the dt3 average keeps (100 − ratio)%
                                    // and the leveler "1" score gets ratio%. Example: ratio 50,
                                    // average 90 and leveler "1" score 70 give 45 + 35 = 80.
                                    db[m] = db[m] * (1 - Convert.ToInt32(dt0.Rows[0]["departmentratio"].ToString()) / 100.0) + Convert.ToDouble(dt2.Rows[0][arr[m]].ToString()) * Convert.ToInt32(dt0.Rows[0]["departmentratio"].ToString()) / 100;
                                }

                                d5 = 0;
                                d6 = 0;
                                for (int m = 0; m < db.Count(); m++)
                                {
                                    d5 = d5 + Convert.ToInt32(fielddt.Rows[m][dt.Rows[i]["department"].ToString()].ToString().Trim());
                                    d6 = d6 + (db[m] * Convert.ToInt32(fielddt.Rows[m][dt.Rows[i]["department"].ToString()].ToString().Trim()));
                                }
                                d7 = d6 / d5;
                                strSum = Math.Round(d7, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
                                strLevel = "";
                                // Same first-match grade lookup as above, now applied to the
                                // blended score.
                                dsinfo = levelDAO.selectlevel();
                                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                                {
                                    for (int p = 0; p < dsinfo.ds.Tables[0].Rows.Count; p++)
                                    {
                                        if (d7 >= Convert.ToInt32(dsinfo.ds.Tables[0].Rows[p]["levelnum"].ToString().Trim()))
                                        {
                                            strLevel = dsinfo.ds.Tables[0].Rows[p]["levelname"].ToString().Trim();
                                            break;
                                        }
                                    }
                                }
                                // Leveler "0" is the final record, and every branch writes one.
                                trinfo = Addlevaluation(arr, db, dt1.Rows[j]["人员编号"].ToString(), nEvaluationdate.ToString(), "0", strSum, strLevel);
                            }
                            else if (dt3.Rows.Count == 0 && dt2.Rows.Count > 0)
                            {
                                // With no leveler "-1" records, the leveler "1" scores, total and
                                // grade are copied unchanged, with no weighting or level lookup.
                                for (int m = 0; m < db.Count(); m++)
                                {
                                    db[m] = Convert.ToDouble(dt2.Rows[0][arr[m]].ToString());
                                }
                                strSum = dt2.Rows[0]["考核得分"].ToString();
                                strLevel = dt2.Rows[0]["考核等第"].ToString();
                                trinfo = Addlevaluation(arr, db, dt1.Rows[j]["人员编号"].ToString(), nEvaluationdate.ToString(), "0", strSum, strLevel);
                            }
                            else if (dt3.Rows.Count > 0 && dt2.Rows.Count == 0)
                            {
                                // With no leveler "1" record there is nothing to blend, so the
                                // averaged and weighted result is written as both leveler "2" and
                                // leveler "0".
                                for (int k = 0; k < dt3.Rows.Count; k++)
                                {
                                    for (int m = 0; m < db.Count(); m++)
                                    {
                                        db[m] = db[m] + Convert.ToDouble(dt3.Rows[k][arr[m]].ToString());
                                    }
                                }
                                for (int p = 0; p < db.Count(); p++)
                                {
                                    db[p] = Math.Round(db[p] / dt3.Rows.Count, 2) * 20;
                                }

                                double d5 = 0;
                                double d6 = 0;
                                for (int m = 0; m < db.Count(); m++)
                                {
                                    d5 = d5 + Convert.ToInt32(fielddt.Rows[m][dt.Rows[i]["department"].ToString()].ToString().Trim());
                                    d6 = d6 + (db[m] * Convert.ToInt32(fielddt.Rows[m][dt.Rows[i]["department"].ToString()].ToString().Trim()));

                                }

                                double d7 = d6 / d5;
                                strSum = Math.Round(d7, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
                                strLevel = "";
                                dsinfo = levelDAO.selectlevel();
                                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                                {
                                    for (int p = 0; p < dsinfo.ds.Tables[0].Rows.Count; p++)
                                    {
                                        if (d7 >= Convert.ToInt32(dsinfo.ds.Tables[0].Rows[p]["levelnum"].ToString().Trim()))
                                        {
                                            strLevel = dsinfo.ds.Tables[0].Rows[p]["levelname"].ToString().Trim();
                                            break;
                                        }
                                    }
                                }

                                trinfo = Addlevaluation(arr, db, dt1.Rows[j]["人员编号"].ToString(), nEvaluationdate.ToString(), "2", strSum, strLevel);
                                trinfo = Addlevaluation(arr, db, dt1.Rows[j]["人员编号"].ToString(), nEvaluationdate.ToString(), "0", strSum, strLevel);
                            }
                            else
                            {
                                // With neither source, every project and the total are set to -1
                                // and the grade to 无等级, so the staff member still gets a leveler
                                // "0" record.
                                for (int m = 0; m < db.Count(); m++)
                                {
                                    db[m] = -1;
                                }
                                strSum = "-1";
                                strLevel = "无等级";
                                trinfo = Addlevaluation(arr, db, dt1.Rows[j]["人员编号"].ToString(), nEvaluationdate.ToString(), "0", strSum, strLevel);
                            }
                        }
                    }
                }
            }
            // The DAO lock call runs for either strLock value, after all records are written. A
            // strException inside the loop returns before it.
            trinfo = evaluationDAO.lockevaluationdate(nEvaluationdate, strLock);
            return trinfo;
        }
        public LS.Model.transitinfo delevaluationdate(string strEvaluationdate)
        {
            trinfo = evaluationDAO.delevaluationdate(strEvaluationdate);
            return trinfo;
        }
        public LS.Model.datasetinfo selectevaluationdate_lock(string strLock)
        {
            dsinfo = evaluationDAO.selectevaluationdate_lock(strLock);
            return dsinfo;
        }



        /// <summary>
        /// Adds a project column to kh_evaluation. If selectproject already reports it
        /// (columnscount &gt; 0), the check result is returned without inserting. After the insert
        /// it checks again; when the column is found, columnscount is cleared and columnsnum is set
        /// to 1 to mark a confirmed insert.
        /// </summary>
        public LS.Model.transitinfo insproject(string strproject)
        {
            trinfo = publicclassDAO.selectproject("kh_evaluation", strproject);
            if (trinfo.strException != null || trinfo.columnscount > 0)
            {
                return trinfo;
            }

            trinfo = evaluationDAO.insproject(strproject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            trinfo = publicclassDAO.selectproject("kh_evaluation", strproject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.columnscount > 0)
            {
                trinfo.columnscount = 0;
                trinfo.columnsnum = 1;
            }
            return trinfo;
        }

        /// <summary>
        /// Deletes a project column, then checks for it. columnsnum is 1 when the column is gone
        /// and 0 when it is still found, and columnscount is always reset to 0.
        /// </summary>
        public LS.Model.transitinfo delproject(string strProject)
        {
            trinfo = evaluationDAO.delproject(strProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            trinfo = publicclassDAO.selectproject("kh_evaluation", strProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.columnscount > 0)
            {
                trinfo.columnsnum = 0;
            }
            else
            {
                trinfo.columnsnum = 1;
            }
            trinfo.columnscount = 0;
            return trinfo;
        }

        /// <summary>
        /// 抓取考核日期
        /// </summary>
        public LS.Model.datasetinfo selectevaluationdate_year(string strEvaluationdate)
        {
            dsinfo = evaluationDAO.selectevaluationdate_year(strEvaluationdate);
            return dsinfo;
        }

        public LS.Model.datasetinfo selectEvaluation(string strEvaluationdate, string strDepartment, string strLeveler)
        {
            dsinfo = evaluationDAO.selectEvaluation(strEvaluationdate, strDepartment, strLeveler);
            return dsinfo;
        }

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="arrProject">考核项目</param>
        /// <param name="arrDetail">考核得分</param>
        /// <param name="strZhengjian">员工编号</param>
        /// <param name="strDate">考核周期</param>
        /// <param name="strLeveler">考核层级</param>
        public LS.Model.transitinfo Addlevaluation(string[] arrProject, double[] arrDetail, string strZhengjian, string strDate, string strLeveler, string strSum, string strLevel)
        {
            trinfo = new LS.Model.transitinfo();
            // Upsert for one staff member, period and leveler. An existing record is updated by
            // its id with the new scores, total and grade. Otherwise the name and department are
            // looked up from the staff table and a new record is inserted.
            dsinfo = evaluationDAO.selectEvaluation_leveler(strZhengjian, strDate, strLeveler);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // Only the first matching row is updated; any other rows for the same key are left as
            // they are.
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                trinfo = evaluationDAO.Updateevaluation(arrProject, arrDetail, dsinfo.ds.Tables[0].Rows[0]["id"].ToString().Trim(), strSum, strLevel);
            }
            else
            {
                dsinfo = staffDAO.selectstaff_zhengjian(strZhengjian);
                if (dsinfo.strException != null)
                {
                    trinfo.strException = dsinfo.strException;
                    return trinfo;
                }
                // When the staff id is not found, nothing is written and the fresh trinfo is
                // returned with no exception set.
                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                {
                    trinfo = evaluationDAO.Addevaluation(arrProject, arrDetail, strZhengjian, dsinfo.ds.Tables[0].Rows[0]["姓名"].ToString().Trim(), dsinfo.ds.Tables[0].Rows[0]["所属机构"].ToString().Trim(), strDate, strLeveler, strSum, strLevel);
                }
            }
            return trinfo;
        }
    }
}
