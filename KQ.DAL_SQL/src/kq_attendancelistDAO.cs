/*
 * Reads, aggregates, edits and bulk-loads kq_attendancelist, whose statistic columns are not
 * fixed: they are whatever item names kq_projectB_DAO.selectFieldList returns. Every query
 * therefore goes through selectlist, which fetches that list and builds the select from a fixed
 * column prefix plus one expression per item, formatted from strSum, strAve or a bare {0}. Adding
 * or removing an item changes both the item list and this table, through insproject,
 * editAdddefault and delproject, and the two must agree or selectlist names a column that does not
 * exist. The Excel upload builds its insert the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤统计表kq_attendancelist：固定列之后，每个统计项目（kq_project_b的字段名称）是一列，
    /// 起始日期、终止日期为yyyyMMdd形式的整数
    /// </summary>
    public class kq_attendancelistDAO
    {
        kq_projectB_DAO projectB_DAO = new kq_projectB_DAO();
        datasetinfo dsinfo = new datasetinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();

        //列表的固定列：带id的7列，导出的6列，汇总的2列；统计项目都排在其后，按项目序号排列
        const string strColumns7 = "[id],[人员编号],[姓名],[所属机构],[起始日期],[终止日期],[摘要]";
        const string strColumns6 = "[人员编号],[姓名],[所属机构],[起始日期],[终止日期],[摘要]";
        const string strColumns2 = "[人员编号],[姓名]";
        //各项目的合计、平均（{0}为项目列名）
        const string strSum = "ISNULL(SUM({0}),0) AS {0}";
        const string strAve = "ISNULL(SUM(CAST({0} AS dec(18,2))),0)/@num AS {0}";
        //一个人在日期范围内的记录
        const string strWhereStaff = "[人员编号]=@staff AND [起始日期]>=@datestar AND [终止日期]<=@dateend";

        private static string QuoteColumn(string name)
        {
            // Doubles closing brackets so an item name stays one bracketed identifier; null
            // becomes [].
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        //人员编号或姓名、所属机构（所有为不限）、日期范围
        private static string strWhere(string strDepartment)
        {
            // Matches the exact id or any name containing @staff, and 所有 allows any organization.
            // A record counts only if its whole start-to-end span lies inside the inclusive range.
            return "(([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))" + (strDepartment == "所有" ? "" : " AND [所属机构]=@dept") + " AND [起始日期]>=@datestar AND [终止日期]<=@dateend";
        }

        //分页：跳过按id倒序的前nStar行
        private static string strPage(string strWhere, int nStar)
        {
            // The subquery repeats the whole filter, so the skipped ids are the first nStar of the
            // same filtered, id-descending list. nStar 0 gives TOP 0, which skips nothing.
            return strWhere + " AND ([id] not in (select TOP " + nStar.ToString() + " [id] from kq_attendancelist where " + strWhere + " Order by [id] desc))";
        }

        private SqlCommand command(SqlConnection conn, string strSql, string strStaff, string strDepartment, int nDateStar, int nDateEnd)
        {
            SqlCommand comm = conn.CreateCommand();
            comm.CommandText = strSql;
            comm.Parameters.AddWithValue("@staff", strStaff ?? "");
            comm.Parameters.AddWithValue("@dept", strDepartment ?? "");
            comm.Parameters.AddWithValue("@datestar", nDateStar);
            comm.Parameters.AddWithValue("@dateend", nDateEnd);
            return comm;
        }

        //人员、机构、日期范围的参数，value为@num及@check的值
        private static object[] values(string strStaff, string strDepartment, int nDateStar, int nDateEnd, object value)
        {
            // @num and @check both receive value, so one argument is the divisor for averages and
            // the summary text for audit filters. Queries that use neither pass 0 or an empty
            // string.
            return new object[] { "@staff", strStaff ?? "", "@dept", strDepartment ?? "", "@datestar", nDateStar, "@dateend", nDateEnd, "@num", value, "@check", value };
        }

        #region 按统计项目查询
        /// <summary>
        /// 查询固定列及每个统计项目（strItem为项目的表达式），value为@num或@check的值，strException为null成功，否则异常
        /// </summary>
        private datasetinfo selectlist(string strPlace, string strTop, string strColumns, string strItem, string strWhere, string strOrder, string strStaff, string strDepartment, int nDateStar, int nDateEnd, object value)
        {
            // The item list is read on every call, so a newly added item appears in results
            // without a restart.
            datasetinfo dsinfoP = projectB_DAO.selectFieldList();
            if (dsinfoP.strException != null)
            {
                return dsinfoP;
            }
            List<string> arrColumns = new List<string>();
            // Aggregate-only queries pass an empty prefix, which gives one row of item totals.
            if (strColumns != "")
            {
                arrColumns.Add(strColumns);
            }
            foreach (DataRow dr in dsinfoP.ds.Tables[0].Rows)
            {
                // strItem is a format with {0} as the quoted column. For example, strSum with item
                // X yields ISNULL(SUM([X]),0) AS [X].
                arrColumns.Add(string.Format(strItem, QuoteColumn(dr["字段名称"].ToString())));
            }
            // strTop goes straight after select, so it must end with a space, as the paging
            // callers' value does.
            return ls_command.Query("kq_attendancelistDAO.cs " + strPlace, "查询考勤统计异常。",
                "select " + strTop + string.Join(",", arrColumns) + " from kq_attendancelist where " + strWhere + strOrder, values(strStaff, strDepartment, nDateStar, nDateEnd, value));
        }

        //某人的考勤统计，新的在前
        public datasetinfo selectattendance(string strStaff)
        {
            // The dates are passed as 0 but are not referenced by this filter.
            return selectlist("selectattendance", "", strColumns7, "{0}", "[人员编号]=@staff", " order by [起始日期] desc,[id] desc", strStaff, "", 0, 0, 0);
        }

        //某人日期范围内的考勤统计
        public datasetinfo selectattendance(string strStaff, int nDateStar, int nDateEnd)
        {
            return selectlist("selectattendance", "", strColumns7, "{0}", strWhereStaff, " order by [起始日期],[id]", strStaff, "", nDateStar, nDateEnd, 0);
        }

        //某人日期范围内各项目的合计，一行
        public datasetinfo selectattendancesum(string strStaff, int nDateStar, int nDateEnd)
        {
            return selectlist("selectattendancesum", "", "", strSum, strWhereStaff, "", strStaff, "", nDateStar, nDateEnd, 0);
        }

        //按人员、机构、日期导出
        public datasetinfo selectattendance(string strStaff, string strDepartment, int nDateStar, int nDateEnd)
        {
            return selectlist("selectattendance", "", strColumns6, "{0}", strWhere(strDepartment), " order by [起始日期],[id]", strStaff, strDepartment, nDateStar, nDateEnd, 0);
        }

        //按人员、机构、日期各项目的合计，一行
        public datasetinfo selectattendancesum(string strStaff, string strDepartment, int nDateStar, int nDateEnd)
        {
            return selectlist("selectattendancesum", "", "", strSum, strWhere(strDepartment), "", strStaff, strDepartment, nDateStar, nDateEnd, 0);
        }

        //分页查询
        public datasetinfo selectattendance(int nStar, int Record_Per_Page, string strStaff, string strDepartment, int nDateStar, int nDateEnd)
        {
            // Record_Per_Page becomes TOP n. With strPage, the page holds the ids after the first
            // nStar, newest first.
            return selectlist("selectattendance", "TOP " + Record_Per_Page.ToString() + " ", strColumns7, "{0}", strPage(strWhere(strDepartment), nStar), " order by [id] desc", strStaff, strDepartment, nDateStar, nDateEnd, 0);
        }

        //按摘要分页查询
        public datasetinfo selectattendance(int nStar, int Record_Per_Page, string strStaff, string strDepartment, int nDateStar, int nDateEnd, string strCheck)
        {
            // strCheck fills @check; for example, 已审核 pages through audited records only. A null
            // becomes empty and matches only empty summaries.
            return selectlist("selectattendance", "TOP " + Record_Per_Page.ToString() + " ", strColumns7, "{0}", strPage(strWhere(strDepartment) + " AND [摘要]=@check", nStar), " order by [id] desc", strStaff, strDepartment, nDateStar, nDateEnd, strCheck ?? "");
        }

        //每人各项目的合计
        public datasetinfo selectattendance_sum(string strStaff, string strDepartment, int nDateStar, int nDateEnd)
        {
            // Grouping by id and name gives one row per person; the same id stored under two names
            // appears twice.
            return selectlist("selectattendance_sum", "", strColumns2, strSum, strWhere(strDepartment), " group by [人员编号],[姓名] order by [人员编号]", strStaff, strDepartment, nDateStar, nDateEnd, 0);
        }

        //所有人各项目的合计，一行
        public datasetinfo selectattendancesum_sum(string strStaff, string strDepartment, int nDateStar, int nDateEnd)
        {
            return selectlist("selectattendancesum_sum", "", "", strSum, strWhere(strDepartment), "", strStaff, strDepartment, nDateStar, nDateEnd, 0);
        }

        //每人各项目的月平均
        public datasetinfo selectattendance_ave(string strStaff, string strDepartment, int nDateStar, int nDateEnd, int nNum)
        {
            // Each person's item totals are divided by nNum. For example, nNum 3 turns a total of
            // 6 into 2.00.
            return selectlist("selectattendance_ave", "", strColumns2, strAve, strWhere(strDepartment), " group by [人员编号],[姓名] order by [人员编号]", strStaff, strDepartment, nDateStar, nDateEnd, nNum);
        }

        //所有人各项目的合计除以nNum，一行
        public datasetinfo selectattendancesum_sum(string strStaff, string strDepartment, int nDateStar, int nDateEnd, int nNum)
        {
            return selectlist("selectattendancesum_sum", "", "", strAve, strWhere(strDepartment), "", strStaff, strDepartment, nDateStar, nDateEnd, nNum);
        }
        #endregion 按统计项目查询

        #region 记录数
        //记录数：rowscount
        public transitinfo selectconn(string strStaff, string strDepartment, int nDateStar, int nDateEnd)
        {
            // The empty string fills @num and @check, which this SQL does not reference.
            return ls_command.Execute("kq_attendancelistDAO.cs selectconn", "查询数据异常。", true,
                "select count(*) from kq_attendancelist where " + strWhere(strDepartment), values(strStaff, strDepartment, nDateStar, nDateEnd, ""));
        }

        //此摘要的记录数：rowscount
        public transitinfo selectconn(string strStaff, string strDepartment, int nDateStar, int nDateEnd, string strCheck)
        {
            return ls_command.Execute("kq_attendancelistDAO.cs selectconn", "查询数据异常。", true,
                "select count(*) from kq_attendancelist where " + strWhere(strDepartment) + " AND [摘要]=@check", values(strStaff, strDepartment, nDateStar, nDateEnd, strCheck ?? ""));
        }

        //某人在此日期范围内的统计记录数：rowscount
        public transitinfo selectAttendanceList(string strStaffid, int nDateStar, int nDateEnd)
        {
            return ls_command.Execute("kq_attendancelistDAO.cs selectAttendanceList", "查询数据异常。", true,
                "select count(*) from kq_attendancelist where " + strWhereStaff, values(strStaffid, "", nDateStar, nDateEnd, ""));
        }
        #endregion 记录数

        #region 修改
        //增加统计项目列，strField为已带方括号的列定义
        public transitinfo insproject(string strField)
        {
            // The definition is used verbatim, so the caller supplies the bracketed name and its
            // type. editAdddefault follows so existing rows read 0 instead of null.
            return ls_command.Execute("kq_attendancelistDAO.cs insproject", "插入项目异常。", false,
                "alter table kq_attendancelist add " + strField);
        }

        //新增项目列在已有记录中为0
        public transitinfo editAdddefault(string strField)
        {
            // Sets the column to 0 in every row, including rows that already hold values, so it
            // belongs right after insproject.
            return ls_command.Execute("kq_attendancelistDAO.cs editAdddefault", "填充数据异常。", false,
                "update kq_attendancelist set " + QuoteColumn(strField) + "=0");
        }

        //删除统计项目列
        public transitinfo delproject(string strField)
        {
            return ls_command.Execute("kq_attendancelistDAO.cs delproject", "删除项目异常。", false,
                "alter table kq_attendancelist drop column " + QuoteColumn(strField));
        }

        //统计项目列改名
        public transitinfo updateproject(string strOldField, string strNewField)
        {
            // sp_rename takes table.column as its first argument. Only the old name is bracketed;
            // the new name is passed bare. The item name returned by selectFieldList must change
            // to match, or selectlist fails.
            return ls_command.Execute("kq_attendancelistDAO.cs updateproject", "修改项目异常。", false,
                "EXEC sp_rename @old, @new, 'COLUMN'", "@old", "kq_attendancelist." + QuoteColumn(strOldField), "@new", strNewField ?? "");
        }

        //修改迟到、早退次数及各类假、旷工天数
        public transitinfo updateAtendancelist(string strid, int nLate, int nLeaveearly, decimal fthingsleave, decimal fsickleave, decimal fworkleave, decimal fstatutoryleave, decimal fotherleave, decimal fabsenteeism)
        {
            // These eight column names are fixed, so those items must exist as columns. Counts are
            // ints and day values are decimals, which lets fractional days be stored.
            return ls_command.Execute("kq_attendancelistDAO.cs updateAtendancelist", "修改考勤统计异常。", false,
                "update kq_attendancelist set [迟到次数]=@late,[早退次数]=@early,[事假天数]=@thingsleave,[病假天数]=@sickleave,[公出天数]=@workleave,[带薪假天数]=@statutoryleave,[其他假天数]=@otherleave,[旷工天数]=@absenteeism where [id]=@id",
                "@id", strid ?? "", "@late", nLate, "@early", nLeaveearly, "@thingsleave", fthingsleave, "@sickleave", fsickleave, "@workleave", fworkleave, "@statutoryleave", fstatutoryleave, "@otherleave", fotherleave, "@absenteeism", fabsenteeism);
        }

        //审核：摘要记为已审核
        public transitinfo updateAtendancelist(string strid)
        {
            // The audited state is just the summary text 已审核, which the strCheck queries filter
            // on.
            return ls_command.Execute("kq_attendancelistDAO.cs updateAtendancelist", "审核考勤统计异常。", false,
                "update kq_attendancelist set [摘要]='已审核' where [id]=@id", "@id", strid ?? "");
        }

        //删除一条统计记录
        public transitinfo del_id(int nid)
        {
            return ls_command.Execute("kq_attendancelistDAO.cs del_id", "删除数据异常。", false,
                "DELETE kq_attendancelist where [id]=@id", "@id", nid);
        }

        //删除此日期及以前的记录
        public transitinfo delData(int nDate)
        {
            // Compares the end date only, so a record whose span ends after nDate is kept even if
            // it starts before.
            return ls_command.Execute("kq_attendancelistDAO.cs delData", "删除数据异常。", false,
                "DELETE kq_attendancelist where [终止日期]<=@date", "@date", nDate);
        }

        //删除将重新生成的日期范围（不含截止日）内的记录
        public transitinfo delData(int nDateStar, int nDateEnd)
        {
            // The end bound is exclusive here, so a record ending exactly on nDateEnd is kept,
            // although strWhere would count it.
            return ls_command.Execute("kq_attendancelistDAO.cs delData", "删除数据异常。", false,
                "DELETE kq_attendancelist where [起始日期]>=@datestar AND [终止日期]<@dateend", "@datestar", nDateStar, "@dateend", nDateEnd);
        }

        //自动生成的一条统计记录：应到、实到、未到天数及迟到、早退次数
        public transitinfo insAtendancelist(string strStaffid, string strName, string strDepartment, int nDateStar, int nDateEnd, string strRemark, float fworkday, float fpresent, float fabsent, int nLate, int nEarly)
        {
            // The three day figures arrive as float and are bound as decimal. Item columns not
            // listed here take their column default in the new row.
            return ls_command.Execute("kq_attendancelistDAO.cs insAtendancelist", "添加考勤统计异常。", false,
                "insert into kq_attendancelist ([人员编号],[姓名],[所属机构],[起始日期],[终止日期],[摘要],[应到天数],[实到天数],[未到天数],[迟到次数],[早退次数]) values (@staff,@name,@dept,@datestar,@dateend,@remark,@workday,@present,@absent,@late,@early)",
                "@staff", strStaffid ?? "", "@name", strName ?? "", "@dept", strDepartment ?? "", "@datestar", nDateStar, "@dateend", nDateEnd, "@remark", strRemark ?? "",
                "@workday", Convert.ToDecimal(fworkday), "@present", Convert.ToDecimal(fpresent), "@absent", Convert.ToDecimal(fabsent), "@late", nLate, "@early", nEarly);
        }
        #endregion 修改

        #region 上传EXCEL考勤统计入库
        /// <summary>
        /// 上传表all（人员编号、姓名、所属机构、起始日期、终止日期、摘要及每个统计项目）；入库的行从ds中删除，
        /// 返回未入库的行，dsrowscount为入库行数
        /// </summary>
        public datasetinfo upload(DataSet ds)
        {
            datasetinfo dsinfoP = projectB_DAO.selectFieldList();
            if (dsinfoP.strException != null)
            {
                return dsinfoP;
            }
            DataTable dt = dsinfoP.ds.Tables[0];
            // The insert lists the six fixed columns, then each item column, with parameters @p0,
            // @p1 and so on in the same order. For example, items X and Y add [X],[Y] and @p0,@p1.
            string strSql = "insert into kq_attendancelist (" + strColumns6;
            string strValues = ") values (@staff,@name,@dept,@datestar,@dateend,@remark";
            for (int ik = 0; ik < dt.Rows.Count; ik++)
            {
                strSql += "," + QuoteColumn(dt.Rows[ik]["字段名称"].ToString());
                strValues += ",@p" + ik.ToString();
            }
            int ncount = 0;
            DataTable dtall = ds.Tables["all"];
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                for (int i = 0; i < dtall.Rows.Count; i++)
                {
                    try
                    {
                        DataRow dr = dtall.Rows[i];
                        // Dates must be whole yyyyMMdd numbers; text that is not an int throws,
                        // and the row stays for the caller.
                        SqlCommand comm = command(conn, strSql + strValues + ")", dr["人员编号"].ToString(), dr["所属机构"].ToString(), Convert.ToInt32(dr["起始日期"].ToString()), Convert.ToInt32(dr["终止日期"].ToString()));
                        comm.Parameters.AddWithValue("@name", dr["姓名"].ToString());
                        comm.Parameters.AddWithValue("@remark", dr["摘要"].ToString());
                        for (int ik = 0; ik < dt.Rows.Count; ik++)
                        {
                            // Reads the sheet cell by the item's name, so the sheet needs a column
                            // for every item or the row fails. A blank cell is stored as null, and
                            // anything else must parse as a decimal.
                            string strValue = dr[dt.Rows[ik]["字段名称"].ToString()].ToString().Trim();
                            comm.Parameters.AddWithValue("@p" + ik.ToString(), strValue == "" ? (object)DBNull.Value : Convert.ToDecimal(strValue));
                        }
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        comm.ExecuteNonQuery();
                        ncount++;
                        // Removes the inserted row at once and steps i back, because the following
                        // row has moved into slot i.
                        dtall.Rows[i].Delete();
                        dtall.Rows[i].AcceptChanges();
                        i--;
                    }
                    catch (Exception ex)
                    {
                        // Per-row failures are logged and skipped, and the loop continues with the
                        // next row.
                        exlog.insexception("kq_attendancelistDAO.cs upload", ex.Message);
                    }
                }
            }
            dsinfo.ds = ds;
            dsinfo.dsrowscount = ncount;
            return dsinfo;
        }
        #endregion 上传EXCEL考勤统计入库
    }
}
