/*
 * Serves as the business layer for attendance (KQ): it turns date strings into yyyyMMdd integers,
 * calls DAO objects for the SQL work, and passes each result back in a transitinfo or datasetinfo
 * whose strException carries any error. KQ_Attendancelist adds, drops and renames columns of
 * kq_attendancelist, then checks each change by asking again whether the column exists. Its report
 * queries append a blank row and a 合计 row built from a separate sum query. KQ_Install drops and
 * recreates the module's tables in a fixed order, KQ_ProjectB keeps kq_project_b in step with the
 * attendance columns, and KQ_Staffip manages staff IP bindings.
 */
using System;
using System.Data;

namespace KQ.BLL
{
    /// <summary>
    /// Each public method stores its DAO result in the shared trinfo or dsinfo field and returns
    /// that object, so the field always holds the most recent result, and an early error return
    /// hands back whatever object the field held at that moment.
    /// </summary>
    public class KQ_Attendancelist
    {
        /// <summary>
        /// Adds an attendance item as a new column of kq_attendancelist; a positive columnscount
        /// from selectproject is treated as the column already existing, so the caller reads that
        /// case as a duplicate name.
        /// </summary>
        public LS.Model.transitinfo insproject(string strproject)
        {
            trinfo = publicclassDAO.selectproject("kq_attendancelist", strproject);
            if (trinfo.strException != null || trinfo.columnscount > 0)
            {
                return trinfo;
            }

            // The two count items 迟到次数 and 早退次数 get an int column; every other item gets
            // dec(18,2), which holds values such as 1.50.
            if (strproject == "迟到次数" || strproject == "早退次数")
            {
                // The name goes inside square brackets with every ] doubled, so a name like a]b
                // becomes [a]]b] and stays one SQL Server identifier.
                trinfo = attendancelistDAO.insproject("[" + (strproject ?? "").Replace("]", "]]") + "] int");
            }
            else
            {
                trinfo = attendancelistDAO.insproject("[" + (strproject ?? "").Replace("]", "]]") + "] dec(18,2)");
            }
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // Runs only after the column has been created, because editAdddefault works on that
            // new column.
            trinfo = attendancelistDAO.editAdddefault(strproject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // Checks again after the change, so success is judged from the table itself rather
            // than from the DAO calls alone.
            trinfo = publicclassDAO.selectproject("kq_attendancelist", strproject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // When the column is now present, columnscount is cleared and columnsnum set to 1;
            // callers tell this success apart from the duplicate case at the top, which returns
            // with columnscount still positive.
            if (trinfo.columnscount > 0)
            {
                trinfo.columnscount = 0;
                trinfo.columnsnum = 1;
            }

            return trinfo;
        }

        /// <summary>
        /// Drops the column and then checks whether it is still there; the caller reads the outcome
        /// from columnsnum only.
        /// </summary>
        public LS.Model.transitinfo delproject(string strProject)
        {
            trinfo = attendancelistDAO.delproject(strProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            trinfo = publicclassDAO.selectproject("kq_attendancelist", strProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // Still present means the drop did not take effect (columnsnum 0); gone means success
            // (columnsnum 1).
            if (trinfo.columnscount > 0)
            {
                trinfo.columnsnum = 0;
            }
            else
            {
                trinfo.columnsnum = 1;
            }

            // Cleared in both cases so that a leftover positive count cannot be mistaken for the
            // duplicate signal used by insproject and updateproject.
            trinfo.columnscount = 0;

            return trinfo;
        }

        /// <summary>
        /// Renames a column, following the same pattern as insproject: refuse when the new name
        /// already exists, rename, then confirm that the new name is present.
        /// </summary>
        public LS.Model.transitinfo updateproject(string oldstrproject, string newstrproject)
        {
            trinfo = publicclassDAO.selectproject("kq_attendancelist", newstrproject);
            if (trinfo.strException != null || trinfo.columnscount > 0)
            {
                return trinfo;
            }

            trinfo = attendancelistDAO.updateproject(oldstrproject, newstrproject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            trinfo = publicclassDAO.selectproject("kq_attendancelist", newstrproject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // If the new name is not found after the rename, the selectproject result is returned
            // unchanged and columnsnum is not set to 1.
            if (trinfo.columnscount > 0)
            {
                trinfo.columnscount = 0;
                trinfo.columnsnum = 1;
            }
            return trinfo;
        }

        public LS.Model.datasetinfo selectAttendance(string strStaff)
        {
            dsinfo = attendancelistDAO.selectattendance(strStaff);
            return dsinfo;
        }

        /// <summary>
        /// Reports one staff member's records for a date range, followed by a blank spacer row and
        /// a total row.
        /// </summary>
        public LS.Model.datasetinfo selectAttendance(string strStaff, string strDateStar, string strDateEnd)
        {
            int nstarTime;
            int nendTime;
            try
            {
                // Dashes are removed before parsing, so 2024-03-05 becomes 20240305; a null or
                // non-numeric string throws, and the catch logs it and returns the shared dsinfo
                // with a date-format message.
                nstarTime = Convert.ToInt32(strDateStar.Replace("-",""));
                nendTime = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch(Exception ex)
            {
                exlog.insexception("KQ_Attendancelist.cs selectattendance", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            dsinfo = attendancelistDAO.selectattendance(strStaff, nstarTime, nendTime);
            DataSet ds = dsinfo.ds;
            // Extra rows are added only when the query returned data, so an empty result comes
            // back with no spacer or total row.
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].NewRow();
                ds.Tables[0].Rows.Add(dr);
                // In this result the summable item columns start at index 7; if there are no
                // columns past index 6, there is nothing to total.
                if (ds.Tables[0].Columns.Count > 7)
                {
                    LS.Model.datasetinfo dsinfo_sum = attendancelistDAO.selectattendancesum(strStaff, nstarTime, nendTime);
                    DataSet ds_sum = dsinfo_sum.ds;
                    DataRow dr_sum = ds.Tables[0].NewRow();
                    dr_sum[1] = "合计";
                    // Maps result column i to column i-7 of the single sum row. For example, with
                    // 10 columns, columns 7, 8 and 9 take sum columns 0, 1 and 2, and column 1
                    // holds the 合计 label.
                    for (int i = 7; i < ds.Tables[0].Columns.Count; i++)
                    {
                        dr_sum[i] = ds_sum.Tables[0].Rows[0][i - 7].ToString();
                    }
                    ds.Tables[0].Rows.Add(dr_sum);
                }
                else
                {
                    // Without item columns, a second blank row takes the place of the total row.
                    DataRow dr_sum = ds.Tables[0].NewRow();
                    ds.Tables[0].Rows.Add(dr_sum);
                }
            }
            // A fresh datasetinfo is returned that carries only the modified DataSet.
            dsinfo = new LS.Model.datasetinfo();
            dsinfo.ds = ds;
            return dsinfo;
        }

        /// <summary>
        /// Same report filtered by staff and department; here the item columns start at index 6,
        /// and dsrowscount returns the data row count.
        /// </summary>
        public LS.Model.datasetinfo selectAttendance(string strStaff,string strDepartment, string strDateStar, string strDateEnd) 
        {
            int nstarTime;
            int nendTime;
            try
            {
                nstarTime = Convert.ToInt32(strDateStar.Replace("-", ""));
                nendTime = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("KQ_Attendancelist.cs selectAttendance", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            dsinfo = attendancelistDAO.selectattendance(strStaff, strDepartment, nstarTime,nendTime);
            // A null DataSet is reported as 未查到数据 instead of being handled as an empty table.
            if (dsinfo.ds == null)
            {
                dsinfo.strException = "未查到数据。";
                return dsinfo;
            }
            DataSet ds = dsinfo.ds;
            // Counted before the spacer and total rows are appended, so dsrowscount reflects only
            // the real data rows.
            int ncount = ds.Tables[0].Rows.Count;
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].NewRow();
                ds.Tables[0].Rows.Add(dr);

                if (ds.Tables[0].Columns.Count > 6 )
                {
                    DataSet ds_sum = attendancelistDAO.selectattendancesum(strStaff, strDepartment, nstarTime, nendTime).ds;
                    DataRow dr_sum = ds.Tables[0].NewRow();
                    dr_sum[1] = "合计";
                    // Column i takes sum column i-6; with 9 columns, columns 6 to 8 take sum
                    // columns 0 to 2.
                    for (int i = 6; i < ds.Tables[0].Columns.Count; i++)
                    {
                        dr_sum[i] = ds_sum.Tables[0].Rows[0][i - 6].ToString();
                    }
                    ds.Tables[0].Rows.Add(dr_sum);
                }
                else
                {
                    DataRow dr_sum = ds.Tables[0].NewRow();
                    ds.Tables[0].Rows.Add(dr_sum);
                }
            }
            
            dsinfo = new LS.Model.datasetinfo();
            dsinfo.dsrowscount = ncount;
            dsinfo.ds = ds;
            return dsinfo;
        }

        /// <summary>
        /// Paged version of the report: it first counts the matching rows, then fetches one page
        /// and appends the spacer and total rows to that page.
        /// </summary>
        public LS.Model.datasetinfo selectAttendance(int Record_Per_Page,int nPage,string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            int nstarTime;
            int nendTime;
            try
            {
                nstarTime = Convert.ToInt32(strDateStar.Replace("-", ""));
                nendTime = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("KQ_Attendancelist.cs selectAttendance", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            // selectconn supplies the total matching row count in rowscount, which both the paging
            // calculation and the final dsrowscount rely on.
            trinfo = attendancelistDAO.selectconn(strStaff, strDepartment, nstarTime, nendTime);
            if (trinfo.strException != null)
            {
                dsinfo.strException = trinfo.strException;
                return dsinfo;
            }

            // Allowpage converts the total, the page size and the page number into a start
            // position in nPageStart; a positive nException marks a request it could not page.
            LS.Model.allowpaging allowpage = new LS.BLL.LS_Allowpaging().Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (allowpage.nException > 0)
            {
                dsinfo.strException="分页异常。";
                return dsinfo;
            }
            // Fetches Record_Per_Page rows starting at nPageStart, using the same filters as the
            // count query so that the total and the page agree.
            dsinfo = attendancelistDAO.selectattendance(allowpage.nPageStart,Record_Per_Page, strStaff, strDepartment, nstarTime, nendTime);
            if (dsinfo.ds == null)
            {
                dsinfo.strException = "未查到数据。";
                return dsinfo;
            }
            DataSet ds = dsinfo.ds;
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].NewRow();
                ds.Tables[0].Rows.Add(dr);

                if (ds.Tables[0].Columns.Count > 7)
                {
                    // The sum query takes no page arguments, so the 合计 row totals the whole
                    // filtered date range, not just the rows on this page.
                    LS.Model.datasetinfo ds_sumDetail = attendancelistDAO.selectattendancesum(strStaff, strDepartment, nstarTime, nendTime);
                    DataSet ds_sum = ds_sumDetail.ds;
                    DataRow dr_sum = ds.Tables[0].NewRow();
                    dr_sum[1] = "合计";
                    for (int i = 7; i < ds.Tables[0].Columns.Count; i++)
                    {
                        dr_sum[i] = ds_sum.Tables[0].Rows[0][i - 7].ToString();
                    }
                    ds.Tables[0].Rows.Add(dr_sum);
                }
                else
                {
                    DataRow dr_sum = ds.Tables[0].NewRow();
                    ds.Tables[0].Rows.Add(dr_sum);
                }
            }

            dsinfo = new LS.Model.datasetinfo();
            // Set to the total from selectconn, not the page size, so the caller can work out the
            // number of pages.
            dsinfo.dsrowscount = trinfo.rowscount;
            dsinfo.ds = ds;
            return dsinfo;
        }

        /// <summary>
        /// Paged query with the extra strCheck filter, which is passed to both the count and the
        /// page query; unlike the other overloads, it appends no spacer or total rows.
        /// </summary>
        public LS.Model.datasetinfo selectAttendance(int Record_Per_Page,int nPage, string strStaff, string strDepartment, string strDateStar, string strDateEnd, string strCheck)
        {
            int nstarTime;
            int nendTime;
            try
            {
                nstarTime = Convert.ToInt32(strDateStar.Replace("-", ""));
                nendTime = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("KQ_Attendancelist.cs selectAttendance", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }

            trinfo = attendancelistDAO.selectconn(strStaff, strDepartment, nstarTime, nendTime,strCheck);
            if (trinfo.strException != null)
            {
                dsinfo.strException = trinfo.strException;
                return dsinfo;
            }

            LS.Model.allowpaging allowpage = new LS.BLL.LS_Allowpaging().Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (allowpage.nException > 0)
            {
                dsinfo.strException = "分页有误。";
                return dsinfo;
            }
            dsinfo = attendancelistDAO.selectattendance(allowpage.nPageStart, Record_Per_Page, strStaff, strDepartment, nstarTime, nendTime,strCheck);
            if (dsinfo.ds == null)
            {
                dsinfo.strException = "未查到数据。";
                return dsinfo;
            }
            // Here the DAO's own result object is returned, with the total row count added to it.
            dsinfo.dsrowscount = trinfo.rowscount;
            return dsinfo;
        }

        /// <summary>
        /// Returns per-group sums for the date range; the item columns start at index 2, and the 合计
        /// row comes from selectattendancesum_sum.
        /// </summary>
        public LS.Model.datasetinfo selectAttendance_sum(string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            int nstarTime;
            int nendTime;
            try
            {
                nstarTime = Convert.ToInt32(strDateStar.Replace("-", ""));
                nendTime = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("KQ_Attendancelist.cs selectAttendance_sum", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            dsinfo = attendancelistDAO.selectattendance_sum(strStaff, strDepartment, nstarTime, nendTime);

            if (dsinfo.ds == null)
            {
                dsinfo.strException = "未查到数据。";
                return dsinfo;
            }

            DataSet ds = dsinfo.ds;
            int ncount = ds.Tables[0].Rows.Count;
            if (ncount > 0)
            {
                DataRow dr = ds.Tables[0].NewRow();
                ds.Tables[0].Rows.Add(dr);

                // Columns 0 and 1 hold the group's identifying fields, so totals exist only when
                // there is at least one column past index 1.
                if (ds.Tables[0].Columns.Count > 2)
                {
                    DataSet ds1 = attendancelistDAO.selectattendancesum_sum(strStaff, strDepartment, nstarTime, nendTime).ds;
                    DataRow dr1 = ds.Tables[0].NewRow();
                    dr1[1] = "合计";
                    for (int i = 2; i < ds.Tables[0].Columns.Count; i++)
                    {
                        dr1[i] = ds1.Tables[0].Rows[0][i - 2].ToString();
                    }
                    ds.Tables[0].Rows.Add(dr1);
                }
                else
                {
                    DataRow dr1 = ds.Tables[0].NewRow();
                    ds.Tables[0].Rows.Add(dr1);
                }
            }
            dsinfo = new LS.Model.datasetinfo();

            dsinfo.ds = ds;
            // The count is taken before the appended rows, matching the department overload of
            // selectAttendance.
            dsinfo.dsrowscount = ncount;

            return dsinfo;
        }

        /// <summary>
        /// 考勤统计
        /// </summary>
        /// <param name="strStaff">人员</param>
        /// <param name="strDepartment">部门</param>
        /// <param name="strDateStar">开始时间</param>
        /// <param name="strDateEnd">结束时间</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectAttendance_ave(string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            int nstarTime;
            int nendTime;
            int nnum;
            try
            {
                nstarTime = Convert.ToInt32(strDateStar.Replace("-", ""));
                nendTime = Convert.ToInt32(strDateEnd.Replace("-", ""));
                // Both dates are also parsed as DateTime, so a string that passes the integer
                // parse but is not a real date, such as 2024-13-01 (which gives 20241301), still
                // ends in the date-format error.
                DateTime dendTime = Convert.ToDateTime(strDateEnd);
                DateTime dstarTime = Convert.ToDateTime(strDateStar);
                int nendYear = dendTime.Year;
                int nstarYear = dstarTime.Year;
                int nendMonth = dendTime.Month;
                int nstarMonth = dstarTime.Month;

                // Months spanned, inclusive of both ends, computed from the year and month of each
                // date. Example: start 2023-11-05 and end 2024-02-10 give (2024 - 2023) * 12 + (2
                // - 11) + 1 = 4. The day of month is ignored, so any two dates in the same month
                // give 1.
                nnum = (nendYear - nstarYear) * 12 + (nendMonth - nstarMonth) + 1;
            }
            catch (Exception ex)
            {
                exlog.insexception("KQ_Attendancelist.cs selectAttendance_ave", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            // The month count nnum is passed along so the DAO can spread each value over the
            // months in the range.
            dsinfo = attendancelistDAO.selectattendance_ave(strStaff, strDepartment, nstarTime, nendTime,nnum);
            if (dsinfo.ds == null)
            {
                dsinfo.strException = "未查到数据。";
                return dsinfo;
            }
            DataSet ds = dsinfo.ds;
            int ncount = ds.Tables[0].Rows.Count;
            if (ncount > 0)
            {
                DataRow dr = ds.Tables[0].NewRow();
                ds.Tables[0].Rows.Add(dr);

                if (ds.Tables[0].Columns.Count > 2)
                {
                    // The total row's divisor is months times result rows. For example, 4 months
                    // and 5 rows give 20, which is passed to the sum query.
                    int num = nnum * ncount;
                    DataSet ds1 = attendancelistDAO.selectattendancesum_sum(strStaff, strDepartment, nstarTime, nendTime,num).ds;
                    DataRow dr1 = ds.Tables[0].NewRow();
                    dr1[1] = "合计";
                    for (int i = 2; i < ds.Tables[0].Columns.Count; i++)
                    {
                        dr1[i] = ds1.Tables[0].Rows[0][i - 2].ToString();
                    }
                    ds.Tables[0].Rows.Add(dr1);
                }
                else
                {
                    DataRow dr1 = ds.Tables[0].NewRow();
                    ds.Tables[0].Rows.Add(dr1);
                }
            }
            dsinfo = new LS.Model.datasetinfo();

            dsinfo.ds = ds;
            dsinfo.dsrowscount = ncount;
            return dsinfo;
        }

        public LS.Model.datasetinfo upload(DataSet ds)
        {
            dsinfo = attendancelistDAO.upload(ds);
            return dsinfo;
        }

        public LS.Model.transitinfo del_id(int nid)
        {
            trinfo = attendancelistDAO.del_id(nid);
            return trinfo;
        }

        /// <summary>
        /// Turns the date into a yyyyMMdd integer the same way as the queries above; only that
        /// integer reaches delData in the DAO.
        /// </summary>
        public LS.Model.transitinfo delData(string strProjectA, string strDate) 
        {
            int ndate;
            try
            {
                ndate = Convert.ToInt32(strDate.Replace("-",""));
            }
            catch (Exception ex)
            {
                exlog.insexception("KQ_Attendancelist.cs delData", ex.Message);
                trinfo.strException = "日期格式有误。";
                return trinfo;
            }
            trinfo = attendancelistDAO.delData(ndate);
            return trinfo;
        }

        /// <summary>
        /// Checks an uploaded sheet in the DataSet table named all before import and marks each row
        /// that overlaps existing records; dsrowscount returns the number of rows marked.
        /// </summary>
        public LS.Model.datasetinfo dsformant(DataSet ds)
        {
            int n = 0;
            dsinfo = projectB_DAO.selectFieldList();
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            // The item list comes from kq_project_b, so an empty list means no attendance items
            // have been set up yet, and the check stops here.
            if (dsinfo.ds.Tables[0].Rows.Count == 0)
            {
                dsinfo.strException = "请先添加考勤项目";
                return dsinfo;
            }
            // The six fixed columns must all be present; a missing one stops the check before any
            // row is examined.
            if(!ds.Tables["all"].Columns.Contains("人员编号")
                || !ds.Tables["all"].Columns.Contains("姓名")
                || !ds.Tables["all"].Columns.Contains("所属机构")
                || !ds.Tables["all"].Columns.Contains("起始日期")
                || !ds.Tables["all"].Columns.Contains("终止日期")
                || !ds.Tables["all"].Columns.Contains("摘要"))
            {
                dsinfo.strException = "请检查EXCEL表中是否有人员编号、姓名、所属机构、起始日期、终止日期、摘要项目。";
                return dsinfo;
            }
            // Each configured item's 字段名称 must also exist as a sheet column, so the sheet has to
            // match the current item list exactly.
            for (int j = 0; j < dsinfo.ds.Tables[0].Rows.Count; j++)
            {
                if (!ds.Tables["all"].Columns.Contains(dsinfo.ds.Tables[0].Rows[j]["字段名称"].ToString()))
                {
                    dsinfo.strException = "请检查EXCEL表中是否有" + dsinfo.ds.Tables[0].Rows[j]["字段名称"].ToString();
                    return dsinfo;
                }
            }
            for (int i = 0; i < ds.Tables["all"].Rows.Count; i++)
            {
                try
                {
                    // The date cells are parsed as integers without removing dashes, so they must
                    // already be digits such as 20240301; any parse failure returns 查询异常.
                    trinfo = attendancelistDAO.selectAttendanceList(ds.Tables["all"].Rows[i]["人员编号"].ToString(), Convert.ToInt32(ds.Tables["all"].Rows[i]["起始日期"].ToString()), Convert.ToInt32(ds.Tables["all"].Rows[i]["终止日期"].ToString()));
                }
                catch
                {
                    dsinfo.strException = "查询异常。";
                    return dsinfo;
                }
                if (trinfo.strException != null)
                {
                    dsinfo.strException = "查询异常。";
                    return dsinfo;
                }
                // A row that overlaps an existing record for the same staff number has its 摘要 cell
                // overwritten with a notice, which makes the flagged rows visible in the returned
                // sheet.
                if (trinfo.rowscount > 0)
                {
                    ds.Tables["all"].Rows[i]["摘要"] = "系统中已存在此时间范围内的考勤统计记录";
                    n++;
                }
            }
            dsinfo.ds = null;
            dsinfo.ds = ds;
            // The returned ds is the caller's own DataSet, changed in place.
            dsinfo.dsrowscount = n;
            return dsinfo;

        }

        public LS.Model.transitinfo updateAtendancelist(string strid, int nLate,int nLeaveearly,decimal fthingsleave, decimal fsickleave, decimal fworkleave, decimal fstatutoryleave, decimal fotherleave, decimal fabsenteeism)
        {
            trinfo = attendancelistDAO.updateAtendancelist(strid, nLate, nLeaveearly, fthingsleave, fsickleave, fworkleave, fstatutoryleave, fotherleave, fabsenteeism);
            return trinfo;
        }

        public LS.Model.transitinfo updateAtendancelist(string strid)
        {
            trinfo = attendancelistDAO.updateAtendancelist(strid);
            return trinfo;
        }

        /// <summary>
        /// Shared DAO instances and result holders; every public method above reads and reassigns
        /// trinfo and dsinfo.
        /// </summary>
        private KQ.DAL_SQL.kq_attendancelistDAO attendancelistDAO = new DAL_SQL.kq_attendancelistDAO();
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        private LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        private LS.DAL_SQL.ls_publicclass publicclassDAO = new LS.DAL_SQL.ls_publicclass();
        private KQ.DAL_SQL.kq_projectB_DAO projectB_DAO = new KQ.DAL_SQL.kq_projectB_DAO();
    }

    /// <summary>
    /// Creates the attendance tables: each createTable method checks whether its table exists,
    /// drops it if so, and then creates it, so any rows it held are lost.
    /// </summary>
    public class KQ_Install
    {
        public LS.Model.transitinfo createTable_AttendanceDetails()
        {
            string strTable = "kq_attendancedetails";

            // A positive rowsnum from selectTable is treated as the table existing; an error from
            // the lookup stops the method before anything is dropped.
            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_AttendanceDetails();
            return trinfo;
        }

        public LS.Model.transitinfo createTable_Attendancelist()
        {
            string strTable = "kq_attendancelist";

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_Attendancelist();
            return trinfo;
        }

        public LS.Model.transitinfo createTable_Attregulation()
        {
            string strTable = "kq_attregulation";

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_Attregulation();
            return trinfo;
        }

        public LS.Model.transitinfo createTable_Kqinfo()
        {
            string strTable = "kq_info";

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_Kqinfo();
            return trinfo;
        }

        public LS.Model.transitinfo createTable_Kqiplist()
        {
            string strTable = "kq_iplist";

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_Kqiplist();
            return trinfo;
        }

        public LS.Model.transitinfo createTable_Kqstaffip()
        {
            string strTable = "kq_staffip";

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_Kqstaffip();
            return trinfo;
        }

        public LS.Model.transitinfo createTable_project_b()
        {
            string strTable = "kq_project_b";

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_project_b();
            return trinfo;
        }

        public LS.Model.transitinfo createTable_kqT1()
        {
            string strTable = "kq_t1";

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_kqT1();
            return trinfo;
        }

        public LS.Model.transitinfo createTable_kqT2()
        {
            string strTable = "kq_t2";

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null) { return trinfo; }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null) { return trinfo; }
            }
            trinfo = kq_installDAO.createTable_kqT2();
            return trinfo;
        }

        /// <summary>
        /// 安装
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo createTable_KQ()
        {
            // Registers the manager role first; if that fails, no table is touched.
            LS.DAL_SQL.ls_managersDAO managersDAO = new LS.DAL_SQL.ls_managersDAO();
            trinfo=managersDAO.ins_managerrank("考勤管理员");
            if (trinfo.strException !=null)
            {
                return trinfo;
            }
            // The tables are built in sequence, and the first error stops the run; tables already
            // recreated stay as they are.
            trinfo = createTable_AttendanceDetails();
            if (trinfo.strException != null) { return trinfo; }

            trinfo = createTable_Attendancelist();
            if (trinfo.strException != null) { return trinfo; }

            trinfo = createTable_Attregulation();
            if (trinfo.strException != null) { return trinfo; }

            trinfo = createTable_Kqinfo();
            if (trinfo.strException != null) { return trinfo; }

            trinfo = createTable_Kqiplist();
            if (trinfo.strException != null) { return trinfo; }

            trinfo = createTable_Kqstaffip();
            if (trinfo.strException != null) { return trinfo; }

            trinfo = createTable_kqT1();
            if (trinfo.strException != null) { return trinfo; }

            trinfo = createTable_kqT2();
            if (trinfo.strException != null) { return trinfo; }

            // kq_project_b is built last, and its result becomes the result of the whole
            // installation.
            trinfo = createTable_project_b();
            return trinfo;
        }

        private KQ.DAL_SQL.kq_install kq_installDAO=new DAL_SQL.kq_install();
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        private LS.DAL_SQL.ls_install LS_installDAO = new LS.DAL_SQL.ls_install();
        private LS.DAL_SQL.ls_publicclass publicDAO = new LS.DAL_SQL.ls_publicclass();
    }

    /// <summary>
    /// Keeps kq_project_b, the ordered list of attendance item names, in step with the columns of
    /// kq_attendancelist.
    /// </summary>
    public class KQ_ProjectB
    {
        //更新考勤项目及字段名称
        public LS.Model.transitinfo UpdateProjectB_Field()
        {
            // First removes list entries whose column no longer exists, then adds entries for
            // columns that have none. Column names are read from column 0 of each row that
            // selectIsnullfield returns.
            LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
            LS.Model.datasetinfo dsinfo_Field = new LS.Model.datasetinfo();
            //取出kq_attendancelist字段列表
            dsinfo = publicclassDAO.selectIsnullfield("kq_attendancelist");
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            //取出project_b字段列表
            dsinfo_Field = projectB_DAO.selectFieldList();
            if (dsinfo_Field.strException != null)
            {
                trinfo.strException = dsinfo_Field.strException;
                return trinfo;
            }
            // Matching is done with nested loops over plain string equality, so names that differ
            // only in case or spacing count as different.
            for (int i = 0; i < dsinfo_Field.ds.Tables[0].Rows.Count; i++)
            {
                bool falg = false;
                for (int j = 0; j < dsinfo.ds.Tables[0].Rows.Count; j++)
                {
                    if (dsinfo_Field.ds.Tables[0].Rows[i]["字段名称"].ToString() == dsinfo.ds.Tables[0].Rows[j][0].ToString())
                    {
                        falg = true;
                    }
                }
                //如果在项目项目表（project_b）里的字段名没有在kq_attendancelist中找到，则从project_b表中删除
                if (falg == false)
                {
                    LS.Model.transitinfo trinfo_del = projectB_DAO.delField(dsinfo_Field.ds.Tables[0].Rows[i]["字段名称"].ToString());
                    if (trinfo_del.strException != null)
                    {
                        return trinfo_del;
                    }
                }
            }

            //如果在kq_attendancelist中的字段名没有在project_b中找到，则insert到project_b表中
            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                bool falg = false;
                for (int j = 0; j < dsinfo_Field.ds.Tables[0].Rows.Count; j++)
                {
                    if (dsinfo_Field.ds.Tables[0].Rows[j]["字段名称"].ToString() == dsinfo.ds.Tables[0].Rows[i][0].ToString())
                    {
                        falg = true;
                    }
                }
                // Each insert goes through insField, which numbers the entry and skips names that
                // are already present.
                if (falg == false)
                {
                    // insField overwrites this.trinfo, so after any insert the object this method
                    // returns is the last insField result.
                    LS.Model.transitinfo trinfo_Ins = insField(dsinfo.ds.Tables[0].Rows[i][0].ToString());
                    if (trinfo_Ins.strException != null)
                    {
                        trinfo.strException = trinfo_Ins.strException;
                        return trinfo;
                    }
                }
            }
            return trinfo;
        }

        public LS.Model.datasetinfo selectFieldList()
        {
            dsinfo = projectB_DAO.selectFieldList();
            return dsinfo;
        }

        /// <summary>
        /// Adds one item name at sequence number max(序号) + 10; for example, a maximum of 30 gives
        /// 40, which leaves gaps so that updateFieldId can place entries between existing ones.
        /// </summary>
        public LS.Model.transitinfo insField(string strField)
        {
            //取出最大序号
            LS.Model.transitinfo trinfo = publicclassDAO.selectMaxId("[序号]", "[kq_project_b]", "'a'='a'");
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            //增加10
            int nid = trinfo.rowscount + 10;

            // The selectMaxId condition 'a'='a' always holds, so the maximum is taken over the
            // whole table; the local trinfo hides the field, and the field is written only through
            // this.
            trinfo = projectB_DAO.selectFieldrows(strField);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // An existing name is not inserted again; its count is copied into rowscount of the
            // returned object so the caller can tell it was a duplicate.
            if (trinfo.rowscount > 0)
            {
                this.trinfo.rowscount = trinfo.rowscount;
                return this.trinfo;
            }

            this.trinfo = projectB_DAO.insField(nid, strField);
            return this.trinfo;
        }

        public LS.Model.transitinfo updateFieldId(string strField, int nFieldId)
        {
            trinfo = projectB_DAO.updateFieldId(strField, nFieldId);
            return trinfo;
        }

        public LS.Model.transitinfo updateField(string strOldField, string strNewField)
        {
            trinfo = projectB_DAO.updateField(strOldField, strNewField);
            return trinfo;
        }

        public LS.Model.transitinfo delField(string strField)
        {
            trinfo = projectB_DAO.delField(strField);
            return trinfo;
        }

        private KQ.DAL_SQL.kq_projectB_DAO projectB_DAO = new DAL_SQL.kq_projectB_DAO();
        private LS.DAL_SQL.ls_publicclass publicclassDAO = new LS.DAL_SQL.ls_publicclass();
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
    }

    /// <summary>
    /// Manages the binding between staff and IP addresses in kq_staffip.
    /// </summary>
    public class KQ_Staffip
    {
        public LS.Model.transitinfo selectstaffip(string strStaffid, string strIP)
        {
            trinfo = staffipDAO.selectstaffip(strStaffid, strIP);
            return trinfo;
        }
        public LS.Model.datasetinfo selectsatffiplist()
        {
            dsinfo = staffipDAO.selectsatffiplist();
            return dsinfo;
        }

        /// <summary>
        /// Lists the staff who have no IP binding, with columns staffid, staffname and ip, where ip
        /// is taken from their login log.
        /// </summary>
        public LS.Model.datasetinfo selectNoIP()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("staffid");
            dt.Columns.Add("staffname");
            dt.Columns.Add("ip");

            dsinfo = staffDAO.selectstaff();
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            // With no staff at all, the loop is skipped and the returned DataSet holds only the
            // empty three-column table.
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                DataTable dt_staff=dsinfo.ds.Tables[0];
                for (int i = 0; i < dt_staff.Rows.Count; i++)
                {
                    // Staff numbers are trimmed before the lookup, and the same trimmed value is
                    // written into the output row.
                    trinfo = staffipDAO.selectstaffip(dt_staff.Rows[i]["人员编号"].ToString().Trim());
                    if (trinfo.strException != null)
                    {
                        dsinfo.strException = trinfo.strException;
                        return dsinfo;
                    }
                    // Only staff with zero bindings are listed; anyone with at least one binding
                    // is left out.
                    if (trinfo.rowscount == 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["staffid"] = dt_staff.Rows[i]["人员编号"].ToString().Trim();
                        dr["staffname"] = dt_staff.Rows[i]["姓名"].ToString().Trim();
                        // This reassigns dsinfo, so from here on the shared field refers to the
                        // login-log result, not the staff list; the staff rows are still read
                        // through dt_staff.
                        dsinfo=stafflogDAO.selectstafflog_Login(dt_staff.Rows[i]["人员编号"].ToString().Trim());
                        if (dsinfo.strException != null)
                        {
                            return dsinfo;
                        }
                        // The IP comes from the first row the log query returns; staff with no log
                        // rows are listed with an empty ip.
                        if (dsinfo.ds.Tables[0].Rows.Count > 0)
                        {
                            dr["ip"] = dsinfo.ds.Tables[0].Rows[0]["登录IP"].ToString();
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            // The tables of whichever DataSet dsinfo last received are replaced by dt, so the
            // caller always gets exactly one table.
            dsinfo.ds.Tables.Clear();
            dsinfo.ds.Tables.Add(dt);
            return dsinfo;
        }

        public LS.Model.transitinfo insIP(string strstaffid,string strStaffname,string strIP)
        {
            trinfo = staffipDAO.insIP(strstaffid, strStaffname, strIP);
            return trinfo;
        }

        public LS.Model.transitinfo delIP(string strStaffid)
        {
            trinfo = staffipDAO.delIP(strStaffid);
            return trinfo;
        }

        /// <summary>
        /// Shared result holders and DAO instances, reassigned by every public method of this
        /// class.
        /// </summary>
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        private KQ.DAL_SQL.kq_staffipDAO staffipDAO = new DAL_SQL.kq_staffipDAO();
        private LS.DAL_SQL.ls_staffDAO staffDAO = new LS.DAL_SQL.ls_staffDAO();
        private LS.DAL_SQL.ls_stafflogDAO stafflogDAO = new LS.DAL_SQL.ls_stafflogDAO();
    }
}
