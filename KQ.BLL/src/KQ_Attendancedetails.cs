/*
 * Handles attendance punch records: it queries them, imports them and rebuilds daily attendance
 * summaries from login logs. The read methods turn date strings into whole-day ranges and pass
 * them to the DAO objects held in fields. The export-style reads then rename the columns to
 * Chinese headers. upData compares the stored update date with today and, when they differ, calls
 * upData_0, which deletes and regenerates the detail and summary rows for that range before the
 * stored date is moved forward. Every method shares the dsinfo and trinfo fields, so results and
 * error text from one call stay on the instance until a later call overwrites them.
 */
using System;
using System.Data;
using LS.Model;
using LS.DAL_SQL;
using LS.BLL;
using KQ.DAL_SQL;
using System.Linq;

namespace KQ.BLL
{
    /// <summary>
    /// 考勤明细业务逻辑
    /// </summary>
    public class KQ_Attendancedetails
    {
        //变量范围【开始】

        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        /// <summary>
        /// Reused result holder. A method that reaches no DAO call, such as upData when the stored
        /// date already equals today, returns whatever this field last held.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        KQ.DAL_SQL.kq_attendancedetailsDAO attendancedetailsDAO = new KQ.DAL_SQL.kq_attendancedetailsDAO();
        KQ.DAL_SQL.kq_attendancelistDAO attendancelistDAO = new KQ.DAL_SQL.kq_attendancelistDAO();
        LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// Turns a total row count, page size and page number into a start offset.
        /// selectAttendancedetails uses its nException flag to reject bad paging.
        /// </summary>
        LS.BLL.LS_Allowpaging Allowpages = new LS.BLL.LS_Allowpaging();
        LS.DAL_SQL.ls_staffDAO staffDAO = new LS.DAL_SQL.ls_staffDAO();
        KQ.DAL_SQL.kq_infoDAO kqinfoDAO = new KQ.DAL_SQL.kq_infoDAO();
        /// <summary>
        /// Per-staff allowed-IP lookups, used by upData_0 when the settings "ip" value is "T".
        /// </summary>
        KQ.DAL_SQL.kq_staffipDAO kqstaffipDAO = new KQ.DAL_SQL.kq_staffipDAO();
        KQ.DAL_SQL.kq_attregulationDAO attregulationDAO = new KQ.DAL_SQL.kq_attregulationDAO();
        /// <summary>
        /// Shared permitted-IP list, used by upData_0 for any other "ip" value.
        /// </summary>
        KQ.DAL_SQL.kq_iplistDAO iplistDAO = new KQ.DAL_SQL.kq_iplistDAO();
        LS.DAL_SQL.ls_stafflogDAO lsstafflogDAO = new LS.DAL_SQL.ls_stafflogDAO();
        LS.BLL.LS_Public publicBLL = new LS.BLL.LS_Public();
        //变量范围【结束】


        public LS.Model.transitinfo delData(int nid)
        {
            // Deletion by id goes straight to the DAO. Its transitinfo, including any
            // strException, is stored on the instance and returned.
            trinfo = attendancedetailsDAO.delData(nid);
            return trinfo;
        }

        /// <summary>
        /// The paged query needs two DAO trips: a count to size the pages, then the page itself.
        /// The count is copied into dsrowscount so callers can build page links.
        /// </summary>
        public LS.Model.datasetinfo selectAttendancedetails(int Record_Per_Page, int nPage, string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            try
            {
                DateTime DateStar = Convert.ToDateTime(strDateStar);
                // The end date parses to midnight and is moved forward 86399 seconds, to 23:59:59
                // of the same day, so records on the last day fall inside the range.
                DateTime DateEnd = Convert.ToDateTime(strDateEnd).AddSeconds(86399);
                //查出总页数
                trinfo = attendancedetailsDAO.selectconn(strStaff, strDepartment, DateStar, DateEnd);
                // A failed count stops here, before paging, and only the error text is returned in
                // dsinfo.
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return dsinfo;
                }

                //再查找当前页
                LS.Model.allowpaging apmodel = Allowpages.Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
                // Any positive nException from the pager is reported as a generic paging error,
                // and no rows are queried.
                if (apmodel.nException > 0)
                {
                    dsinfo.strException = "分页异常。";
                    return dsinfo;
                }
                // dsinfo is replaced by the DAO result here, so the total count has to be set
                // after this assignment.
                dsinfo = attendancedetailsDAO.selectAttendancedetails(apmodel.nPageStart, Record_Per_Page, strStaff, strDepartment, DateStar, DateEnd);
                dsinfo.dsrowscount = trinfo.rowscount;
            }
            catch (Exception ex)
            {
                // Any exception in the block, not only a failed date parse, is logged with its
                // message and reported with the date-format text.
                exlog.insexception("KQ_Attendancedetails.cs selectAttendancedetails", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }

            return dsinfo;
        }

        /// <summary>
        /// Unpaged variant. After the query, the first table's columns are renamed to Chinese
        /// headers and A1, A2 and A3 are dropped. If the DAO result has no table or lacks one of
        /// these columns, the exception goes to the catch and is reported with the date-format
        /// message.
        /// </summary>
        public LS.Model.datasetinfo selectAttendancedetails(string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            try
            {
                DateTime DateStar = Convert.ToDateTime(strDateStar);
                DateTime DateEnd = Convert.ToDateTime(strDateEnd).AddSeconds(86399);
                dsinfo = attendancedetailsDAO.selectAttendancedetails(strStaff, strDepartment, DateStar, DateEnd);
                dsinfo.ds.Tables[0].Columns["staffid"].ColumnName = "人员编号";
                dsinfo.ds.Tables[0].Columns["staffname"].ColumnName = "姓名";
                dsinfo.ds.Tables[0].Columns["department"].ColumnName = "所属机构";
                dsinfo.ds.Tables[0].Columns["attendancedetails"].ColumnName = "考勤记录";
                dsinfo.ds.Tables[0].Columns["remarks"].ColumnName = "备注";

                // Columns.Remove throws when a name is absent, so the DAO result must carry all
                // three columns.
                dsinfo.ds.Tables[0].Columns.Remove("A1");
                dsinfo.ds.Tables[0].Columns.Remove("A2");
                dsinfo.ds.Tables[0].Columns.Remove("A3");
            }
            catch (Exception ex)
            {
                exlog.insexception("KQ_Attendancedetails.cs selectAttendancedetails", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            return dsinfo;
        }


        /// <summary>
        /// Bulk insert hands the DataSet to the DAO unchanged. dsformant can mark rows that already
        /// exist before this is called.
        /// </summary>
        public LS.Model.datasetinfo insAttendancedetails(DataSet ds)
        {
            dsinfo = attendancedetailsDAO.insAttendancedetails(ds);           
            return dsinfo;
        }

        /// <summary>
        /// Lookup keyed by strZhengjian instead of staff and department. It applies the same
        /// renaming as the unpaged query and also renames "id". Its error text says time format
        /// rather than date format.
        /// </summary>
        public LS.Model.datasetinfo selectAttendancedetails(string strZhengjian, string strDateStar, string strDateEnd)
        {
            try
            {
                DateTime DateStar = Convert.ToDateTime(strDateStar);
                DateTime DateEnd = Convert.ToDateTime(strDateEnd).AddSeconds(86399);
                dsinfo = attendancedetailsDAO.selectAttendancedetails(strZhengjian, DateStar, DateEnd);
                dsinfo.ds.Tables[0].Columns["id"].ColumnName = "序号";
                dsinfo.ds.Tables[0].Columns["staffid"].ColumnName = "人员编号";
                dsinfo.ds.Tables[0].Columns["staffname"].ColumnName = "姓名";
                dsinfo.ds.Tables[0].Columns["department"].ColumnName = "所属机构";
                dsinfo.ds.Tables[0].Columns["attendancedetails"].ColumnName = "考勤记录";
                dsinfo.ds.Tables[0].Columns["remarks"].ColumnName = "备注";

                dsinfo.ds.Tables[0].Columns.Remove("A1");
                dsinfo.ds.Tables[0].Columns.Remove("A2");
                dsinfo.ds.Tables[0].Columns.Remove("A3");
            }
            catch (Exception ex)
            {
                exlog.insexception("KQ_Attendancedetails.cs selectAttendancedetails", ex.Message);
                dsinfo.strException = "时间格式有误。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// Checks an import table named "all" against stored records; the table needs "人员编号",
        /// "考勤记录" and "备注" columns. Each row that already exists gets its "备注" overwritten with a
        /// duplicate notice. dsrowscount returns how many rows were marked, so 3 matches among 10
        /// rows gives 3. The first DAO error stops the scan, and marks already written stay on the
        /// caller's DataSet.
        /// </summary>
        public LS.Model.datasetinfo dsformant(DataSet ds)
        {
            int nrow = 0;
            for (int i = 0; i < ds.Tables["all"].Rows.Count; i++)
            {
                // A positive rowscount from this lookup by staff number and punch value makes the
                // row a duplicate.
                trinfo = attendancedetailsDAO.selectAttendancedetails(ds.Tables["all"].Rows[i]["人员编号"].ToString(), ds.Tables["all"].Rows[i]["考勤记录"].ToString());
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return dsinfo;                    
                }
                if (trinfo.rowscount > 0)
                {
                    ds.Tables["all"].Rows[i]["备注"] = "系统中已存在相同的考勤记录";
                    nrow++;
                }
            }
            dsinfo.ds = ds;
            dsinfo.dsrowscount = nrow;
            return dsinfo;
        }


        /// <summary>
        /// 生成考勤信息
        /// </summary>
        /// <param name="strUpdatetime">开始日期</param>
        /// <param name="strLastDate">截至日期</param>
        /// <returns></returns>
        public LS.Model.transitinfo upData_0(string strUpdatetime, string strLastDate)
        {
            // Returns without doing anything unless a settings row exists and netatt is "T". If
            // reading settings fails, its error is returned.
            dsinfo = kqinfoDAO.selectkqinfo();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                if (dsinfo.ds.Tables[0].Rows[0]["netatt"].ToString() == "T")
                {
                    //防止未放假 ，有人假日上班
                    string[] strRest = dsinfo.ds.Tables[0].Rows[0]["rest"].ToString().Split(',');
                    // This "ip" setting picks the filter: "T" checks each staff member's own IPs,
                    // and any other value checks the shared permitted list.
                    string strkqiplist = dsinfo.ds.Tables[0].Rows[0]["ip"].ToString();
                    //删除同期的考勤别表
                    trinfo = attendancedetailsDAO.delData(Convert.ToDateTime(strUpdatetime), Convert.ToDateTime(strLastDate));
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }

                    int nDatestar, nDateEnd;
                    // The summary table keys days as yyyyMMdd integers. Each date is formatted and
                    // then parsed, so its eight digits of year, month and day become one int used
                    // for range deletes and inserts.
                    nDatestar = Convert.ToInt32(DateTime.Parse(strUpdatetime).ToString("yyyyMMdd"));
                    nDateEnd = Convert.ToInt32(DateTime.Parse(strLastDate).ToString("yyyyMMdd"));
                    //删除统计信息
                    trinfo = attendancelistDAO.delData(nDatestar, nDateEnd);
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }

                    //将ls_stafflog信息插入ls_attendancedetails 
                    dsinfo = lsstafflogDAO.selectstafflog_datetime(strUpdatetime, strLastDate);
                    if (dsinfo.strException != null)
                    {
                        trinfo.strException = dsinfo.strException;
                        return trinfo;
                    }
                    if (dsinfo.ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable dt_stafflog = dsinfo.ds.Tables[0];
                        // Clone copies only the schema, so dtnew starts empty with the same
                        // columns and is filled with the rows that pass.
                        DataTable dtnew = dsinfo.ds.Tables[0].Clone();

                        //表示在网考勤
                        if (strkqiplist == "T")
                        {
                            for (int i = 0; i < dt_stafflog.Rows.Count; i++)
                            {
                                // This lookup runs per log row, so each login entry in the range
                                // costs one database round trip.
                                trinfo = kqstaffipDAO.selectstaffip(dt_stafflog.Rows[i]["人员编号"].ToString(), dt_stafflog.Rows[i]["登录IP"].ToString());
                                if (trinfo.strException != null)
                                {
                                    return trinfo;
                                }
                                if (trinfo.rowscount > 0)
                                {
                                    DataRow dr = dtnew.NewRow();
                                    for (int j = 0; j < dt_stafflog.Columns.Count; j++)
                                    {
                                        // Values are copied by column index as strings, which
                                        // relies on dtnew having the same column order as the log
                                        // table.
                                        dr[j] = dt_stafflog.Rows[i][j].ToString();
                                    }
                                    dtnew.Rows.Add(dr);
                                }                                
                            }
                            // The filtered table is inserted even when no row passed, in which
                            // case dtnew is empty.
                            trinfo = attendancedetailsDAO.insAttendancedetails_stafflog(dtnew);
                            if (trinfo.strException != null)
                            {
                                return trinfo;
                            }
                        }
                        else
                        {
                            //看看在不在许可IP内
                            dsinfo = iplistDAO.selectkqiplist();
                            if (dsinfo.strException != null)
                            {
                                trinfo.strException = dsinfo.strException;
                                return trinfo;
                            }
                            // If the permitted list is empty, this branch inserts nothing, so no
                            // login becomes a punch record.
                            if (dsinfo.ds.Tables[0].Rows.Count > 0)
                            {
                                DataTable dt_iplist = dsinfo.ds.Tables[0];
                                for (int i = 0; i < dt_stafflog.Rows.Count; i++)
                                {
                                    // The row is kept only when IPIsTF returns "T".
                                    if (publicBLL.IPIsTF(dt_stafflog.Rows[i]["登录IP"].ToString(), dt_iplist) == "T")
                                    {
                                        DataRow dr = dtnew.NewRow();
                                        for (int j = 0; j < dt_stafflog.Columns.Count; j++)
                                        {
                                            dr[j] = dt_stafflog.Rows[i][j].ToString();
                                        }
                                        dtnew.Rows.Add(dr);
                                    }
                                }
                                trinfo = attendancedetailsDAO.insAttendancedetails_stafflog(dtnew);
                                if (trinfo.strException != null)
                                {
                                    return trinfo;
                                }
                            }

                        }
                    }

                    // Per-day counters. nworkday and strattresult are set in each branch below,
                    // and the other three are reset for every day inside the loop.
                    int nlate, nearly;
                    float nabsenteeism, nworkday;
                    string strattresult;
                    nlate = 0;
                    nearly = 0;
                    nabsenteeism = 0.0f;
                    nworkday = 0.0f;
                    strattresult = "";

                    //计算考勤信息
                    dsinfo = attregulationDAO.selectattregulation();
                    // Summaries are computed only when both shift rules and staff exist. The first
                    // failed insAtendancelist is returned at once.
                    if (dsinfo.ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable dt_attregulation = dsinfo.ds.Tables[0];
                        dsinfo = staffDAO.selectstaff();
                        if (dsinfo.ds.Tables[0].Rows.Count > 0)
                        {
                            DataTable dt_staff = dsinfo.ds.Tables[0];
                            //计算开始与截止日期的天数
                            for (int i = 0; i < dt_staff.Rows.Count; i++)
                            {
                                //人员循环
                                TimeSpan ts = (DateTime.Parse(strLastDate) - DateTime.Parse(strUpdatetime));//当前时间减去上次更新时间 
                                for (int d = 0; d < ts.Days; d++)
                                {
                                    
                                    DateTime dt = DateTime.Parse(strUpdatetime);
                                    dt = dt.AddDays(d);
                                    int idt = Convert.ToInt32(dt.ToString("yyyyMMdd"));

                                    nlate = 0;
                                    nearly = 0;
                                    nabsenteeism = 0.0f;

                                    // A day whose English weekday name is in the rest list becomes
                                    // a rest-day row with zero work days and no shift checks.
                                    if (!strRest.Contains(DateTime.Parse(strUpdatetime).AddDays(d).DayOfWeek.ToString()))
                                    {
                                        //新记录
                                        strattresult = "自动计算";
                                        nworkday = 1.0f;
                                        //工作日
                                        //把每班的情况算出来
                                        for (int j = 0; j < dt_attregulation.Rows.Count; j++)
                                        {

                                            // Punches are fetched between the shift's atttimestar
                                            // and atttimeend. Those clock times are joined to the
                                            // start date string and then moved d days forward to
                                            // fall on the current day.
                                            dsinfo = attendancedetailsDAO.selectAttendancedetails(dt_staff.Rows[i]["人员编号"].ToString(),
                                                DateTime.Parse(strUpdatetime + " " + dt_attregulation.Rows[j]["atttimestar"].ToString()).AddDays(d),
                                                DateTime.Parse(strUpdatetime + " " + dt_attregulation.Rows[j]["atttimeend"].ToString()).AddDays(d));

                                            // The first row is used below as arrival and the last
                                            // as departure, so the DAO's row order matters.
                                            DataTable dt_att = dsinfo.ds.Tables[0];

                                            if (dt_att.Rows.Count > 0)
                                            {
                                                //有刷卡记录
                                                //上班时间不为空
                                                if (dt_attregulation.Rows[j]["timestar"].ToString() != "")
                                                {
                                                    // Minutes late equals the first punch minus the
                                                    // shift's timestar. For example, a start of 08:30
                                                    // and a first punch at 08:40 gives 10.
                                                    TimeSpan ts_0 = DateTime.Parse(dt_att.Rows[0]["attendancedetails"].ToString())
                                                        - DateTime.Parse(strUpdatetime + " " +
                                                        dt_attregulation.Rows[j]["timestar"].ToString()).AddDays(d);

                                                    // Past the "late" tolerance, the shift counts as
                                                    // absenteeism_day of absence and departure is not
                                                    // checked. With a late value of 15, the 10-minute
                                                    // example only adds one late count below.
                                                    if (ts_0.TotalMinutes > Convert.ToInt32(dt_attregulation.Rows[j]["late"].ToString()))
                                                    {
                                                        nabsenteeism = nabsenteeism + Convert.ToSingle(dt_attregulation.Rows[j]["absenteeism_day"].ToString());
                                                    }
                                                    else
                                                    {
                                                        if (ts_0.TotalMinutes > 0)
                                                        {
                                                            nlate++;
                                                        }


                                                        if (dt_attregulation.Rows[j]["timeend"].ToString() != "")
                                                        {
                                                            // Minutes early equals timeend minus the last punch.
                                                            // An end of 17:30 and a last punch at 17:20 gives
                                                            // 10; a punch after 17:30 gives a negative value and
                                                            // no penalty.
                                                            ts_0 = DateTime.Parse(strUpdatetime + " " + dt_attregulation.Rows[j]["timeend"].ToString()).AddDays(d) -
                                                                DateTime.Parse(dt_att.Rows[dt_att.Rows.Count - 1]["attendancedetails"].ToString());
                                                            if (ts_0.TotalMinutes > Convert.ToInt32(dt_attregulation.Rows[j]["leaveearly"].ToString()))
                                                            {
                                                                nabsenteeism = nabsenteeism + Convert.ToSingle(dt_attregulation.Rows[j]["absenteeism_day"].ToString());
                                                                // Past the early-leave tolerance, the shift becomes
                                                                // an absence and nlate is zeroed. This also clears
                                                                // late counts from earlier shifts of the same day.
                                                                nlate = 0;//以旷工计算
                                                            }
                                                            else if (ts_0.TotalMinutes > 0)
                                                            {
                                                                nearly++;
                                                            }
                                                        }
                                                    }

                                                }
                                                else if (dt_attregulation.Rows[j]["timeend"].ToString() != "")
                                                {
                                                    //只有下班时间
                                                    TimeSpan ts_0 = DateTime.Parse(strUpdatetime + " " + dt_attregulation.Rows[j]["timeend"].ToString()).AddDays(d) -
                                                        DateTime.Parse(dt_att.Rows[dt_att.Rows.Count - 1]["attendancedetails"].ToString());
                                                    // A shift with only an end time is judged on the
                                                    // last punch alone, using the same tolerance rule.
                                                    if (ts_0.TotalMinutes > Convert.ToInt32(dt_attregulation.Rows[j]["leaveearly"].ToString()))
                                                    {
                                                        nabsenteeism = nabsenteeism + Convert.ToSingle(dt_attregulation.Rows[j]["absenteeism_day"].ToString());
                                                        nlate = 0;
                                                    }
                                                    else if (ts_0.TotalMinutes > 0)
                                                    {
                                                        nearly++;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                //记录旷工
                                                nabsenteeism = nabsenteeism + Convert.ToSingle(dt_attregulation.Rows[j]["absenteeism_day"].ToString());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strattresult = "休息日";
                                        nworkday = 0.0f;
                                    }

                                    // Absence is capped at one day. Two shifts worth 0.6 each give
                                    // 1.2, which is stored as 1, so attended days (nworkday -
                                    // nabsenteeism) come out as 0 rather than -0.2.
                                    if (nabsenteeism > 1)
                                    {
                                        nabsenteeism = 1;
                                    }
                                    //整理数据本身是根据事物种类分类好的，所以，只能把各自的数据一与行列出来。
                                    trinfo = attendancelistDAO.insAtendancelist(dt_staff.Rows[i]["人员编号"].ToString(), dt_staff.Rows[i]["姓名"].ToString(),
                                        dt_staff.Rows[i]["所属机构"].ToString(), idt, idt,
                                        strattresult, nworkday,
                                        nworkday - nabsenteeism, nabsenteeism, nlate, nearly);
                                    if (trinfo.strException != null)
                                    {
                                        return trinfo;
                                    }
                                    //人员整理
                                }
                            }
                        }


                    }
                }

                
                
            }
            // If there is no settings row or netatt is not "T", the returned trinfo is whatever
            // the instance held before.
            return trinfo;
        }

        /// <summary>
        /// 自动考勤
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo upData()
        {
            //进行自动考勤

            dsinfo = kqinfoDAO.selectkqinfo();
            // An error loading settings is returned as it stands. Nothing else runs unless a
            // settings row exists with netatt "T".
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                if (dsinfo.ds.Tables[0].Rows[0]["netatt"].ToString() == "T")
                {
                    // Today's date in yyyy-MM-dd form is compared as text with the stored
                    // "updatetime". The stored value must use the same format to count as up to
                    // date; any other text triggers a rebuild.
                    string strupdatetime_0 = DateTime.Now.ToString("yyyy-MM-dd");
                    string strUpdatetime = dsinfo.ds.Tables[0].Rows[0]["updatetime"].ToString();
                    if (strupdatetime_0 != strUpdatetime)
                    {
                        // Rebuilds from the stored date up to today. upData_0 stops at the day
                        // before its end date, so today is summarised on the first run after the
                        // date changes, when the range starts at today.
                        trinfo = upData_0(strUpdatetime, strupdatetime_0);
                        if (trinfo.strException != null)
                        {
                            return trinfo;
                        }
                        // The stored date moves forward only after a successful rebuild, so a
                        // failure keeps the old date and the same range is retried on the next
                        // call.
                        trinfo = kqinfoDAO.upDate(strupdatetime_0);
                    }
                }
            }
            return trinfo;
        }
    }//class
}//namespace
