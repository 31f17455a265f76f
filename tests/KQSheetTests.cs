/*
 * Exercises the attendance module end to end. Monthly sheet rows are uploaded from a table named
 * "all" and read back with totals, sums and averages. Clock records are imported, checked, paged
 * and deleted, and daily rows are generated from staff logins under shift rules and address
 * limits. The constructor recreates the attendance tables and empties the staff and login tables,
 * so each test adds the staff and logins it needs. Sheet and March build upload input, Last reads
 * the totals row that list queries append, and Login and Column come from KQTests through the
 * static import.
 */
using System;
using System.Data;
using System.Linq;
using KQ.BLL;
using KQ.DAL_SQL;
using LS.Model;
using Xunit;
using static Tests.KQTests;

namespace Tests
{
    public class KQSheetTests
    {
        /// <summary>
        /// sheet works on per-period sheet rows, details on individual clock records, and system on
        /// shift rules, address ranges and the last update date.
        /// </summary>
        private readonly KQ_Attendancelist sheet = new KQ_Attendancelist();
        private readonly KQ_Attendancedetails details = new KQ_Attendancedetails();
        private readonly KQ_System system = new KQ_System();

        public KQSheetTests()
        {
            Db.Ready();
            Assert.Null(new KQ_Install().createTable_KQ().strException);
            Assert.Null(system.upNetatt("T").strException);
            // Staff and logins are emptied, so generation sees only what each test adds; sheet
            // uploads below succeed with no staff rows at all.
            Db.Clear("ls_staff");
            Db.Clear("ls_stafflog");
        }

        // A sheet "all" with the fixed headers and the eleven items; each row gives its cells in
        // that order, the rest blank.
        private static DataSet Sheet(params string[] rows)
        {
            DataTable all = new DataTable("all");
            foreach (string column in new[] { "人员编号", "姓名", "所属机构", "起始日期", "终止日期", "摘要", "应到天数", "实到天数", "未到天数", "迟到次数", "早退次数", "事假天数", "病假天数", "公出天数", "带薪假天数", "其他假天数", "旷工天数" })
            {
                all.Columns.Add(column);
            }
            foreach (string row in rows)
            {
                string[] cells = row.Split(',');
                // Short rows are padded with empty strings to all seventeen columns, six fixed
                // headers plus eleven items.
                all.Rows.Add(cells.Concat(Enumerable.Repeat("", all.Columns.Count - cells.Length)).ToArray());
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(all);
            return ds;
        }

        private DataSet March()
        {
            // Rows fill 应到, 实到, 未到 and 迟到 only. 001 has an earlier-month and a later-month row,
            // 002 is the only 财务处 row, and 003 is a second 办公室 person. Overall 应到 totals 85 and 迟到
            // totals 6.
            return Sheet("001,张三,办公室,20240301,20240331,,22,21,1,2", "002,李四,财务处,20240301,20240331,,22,22,0,1", "001,张三,办公室,20240401,20240430,,21,21,0,0", "003,王五,办公室,20240301,20240331,,20,18,2,3");
        }

        private static DataRow Last(datasetinfo dsinfo)
        {
            Assert.Null(dsinfo.strException);
            // List queries put the totals row last, so this checks for an error and then reads it.
            return dsinfo.ds.Tables[0].Rows[dsinfo.ds.Tables[0].Rows.Count - 1];
        }

        [Fact]
        public void Monthly_sheet_lists_end_with_a_blank_row_and_the_totals_of_the_whole_filter()
        {
            Assert.Equal(4, sheet.upload(March()).dsrowscount);
            // Without a range, rows come newest first.
            Assert.Equal(new[] { "20240401", "20240301" }, Column(sheet.selectAttendance("001").ds.Tables[0], "起始日期"));

            DataTable own = sheet.selectAttendance("001", "2024-03-01", "2024-04-30").ds.Tables[0];
            // After the two matching rows come a blank separator row and the 合计 row: 应到 22 + 21 =
            // 43, 迟到 2 + 0 = 2.
            Assert.Equal(new[] { "001", "001", "", "合计" }, Column(own, "人员编号"));
            // Day totals come back as decimals and counts as ints.
            Assert.Equal(new object[] { 43m, 2 }, new[] { own.Rows[3]["应到天数"], own.Rows[3]["迟到次数"] });

            DataRow office = Last(sheet.selectAttendance("", "办公室", "2024-03-01", "2024-04-30"));
            // The department list carries the 合计 label in its second column; 办公室 holds 001's two
            // rows and 003's: 22 + 21 + 20 = 63 days and 2 + 0 + 3 = 5 lates.
            Assert.Equal(new object[] { "合计", 63m, 5 }, new[] { office[1], office["应到天数"], office["迟到次数"] });

            // Page 9 of size 3 lies past the end and yields the last page: the fourth row, then
            // the separator and totals.
            datasetinfo page = sheet.selectAttendance(3, 9, "", "所有", "2024-03-01", "2024-04-30");
            Assert.Equal(4, page.dsrowscount);
            Assert.Equal(new[] { "001", "", "合计" }, Column(page.ds.Tables[0], "人员编号"));
            // Totals cover the whole filter, 22 + 22 + 21 + 20 = 85, not just the page.
            Assert.Equal(85m, Last(page)["应到天数"]);
            // Page number 0 is rejected with a message.
            Assert.Equal("分页异常。", sheet.selectAttendance(3, 0, "", "所有", "2024-03-01", "2024-04-30").strException);

            // The one-argument update marks the row as checked, and the 已审核 filter then finds only
            // it.
            Assert.Null(sheet.updateAtendancelist(Db.Run("SELECT id FROM kq_attendancelist WHERE [人员编号]='002'").ToString()).strException);
            datasetinfo checkedRows = sheet.selectAttendance(10, 1, "", "所有", "2024-03-01", "2024-04-30", "已审核");
            Assert.Equal(1, checkedRows.dsrowscount);
            Assert.Equal(new[] { "002" }, Column(checkedRows.ds.Tables[0], "人员编号"));
        }

        [Fact]
        public void Sums_and_monthly_averages_per_person_with_a_totals_row()
        {
            sheet.upload(March());
            DataTable sum = sheet.selectAttendance_sum("", "所有", "2024-03-01", "2024-04-30").ds.Tables[0];
            // Per person: 001 has 43 days and 2 lates, 002 22/1, 003 20/3, then 85/6 overall. The
            // blank separator is skipped by its empty second column, and the totals row is keyed
            // by an empty string.
            Assert.Equal(new[] { "001:43:2", "002:22:1", "003:20:3", ":85:6" }, sum.Rows.Cast<DataRow>().Where(r => r[1].ToString() != "").Select(r => (r[1].ToString() == "合计" ? "" : r[0]) + ":" + Convert.ToDecimal(r["应到天数"]) + ":" + r["迟到次数"]));

            datasetinfo ave = sheet.selectAttendance_ave("", "所有", "2024-03-01", "2024-04-30");
            Assert.Equal(3, ave.dsrowscount);
            // Averages divide by the two months in the range, not by the months a person has rows:
            // 001 43 / 2 = 21.5, 002 22 / 2 = 11, 003 20 / 2 = 10.
            Assert.Equal(new[] { 21.5m, 11m, 10m }, ave.ds.Tables[0].Rows.Cast<DataRow>().Take(3).Select(r => Convert.ToDecimal(r["应到天数"])));
            // The totals row divides by three people times two months: 85 / 6 ≈ 14.1667, compared
            // to four decimals.
            Assert.Equal(85.0 / 6, Convert.ToDouble(Last(ave)["应到天数"]), 4);
        }

        [Fact]
        public void Sheet_rows_are_checked_uploaded_edited_and_deleted()
        {
            DataSet noSummary = March();
            noSummary.Tables["all"].Columns.Remove("摘要");
            // A missing fixed header yields a message beginning with 人员编号 rather than naming 摘要.
            Assert.StartsWith("请检查EXCEL表中是否有人员编号", sheet.dsformant(noSummary).strException);
            DataSet noItem = March();
            noItem.Tables["all"].Columns.Remove("旷工天数");
            // A missing item column is named on its own.
            Assert.Equal("请检查EXCEL表中是否有旷工天数", sheet.dsformant(noItem).strException);

            DataSet bad = Sheet("004,赵六,财务处,2024-03-01,20240331", "005,钱七,财务处,20240301,20240331,,21");
            // 004's dashed start date is rejected and returned in table "all"; 005, filled only up
            // to 应到, is saved, so dsrowscount counts saved rows.
            datasetinfo uploaded = sheet.upload(bad);
            Assert.Equal(1, uploaded.dsrowscount);
            Assert.Equal(new[] { "004" }, Column(uploaded.ds.Tables["all"], "人员编号"));
            sheet.upload(March());
            // Checking the same sheet after it was uploaded marks all four rows in 摘要 as
            // overlapping existing records.
            datasetinfo again = sheet.dsformant(March());
            Assert.Equal(4, again.dsrowscount);
            Assert.All(Column(again.ds.Tables["all"], "摘要"), s => Assert.Equal("系统中已存在此时间范围内的考勤统计记录", s));

            string id = Db.Run("SELECT id FROM kq_attendancelist WHERE [人员编号]='002'").ToString();
            // The eight numbers fill the eight columns from 迟到 to 旷工 in sheet order; the read-back
            // checks the first three and the last.
            Assert.Null(sheet.updateAtendancelist(id, 3, 1, 1.5m, 0, 0, 0, 0, 0.5m).strException);
            Assert.Equal("3|1|1.5|0.5", Db.Run("SELECT CAST([迟到次数] AS varchar(9))+'|'+CAST([早退次数] AS varchar(9))+'|'+CAST([事假天数] AS varchar(9))+'|'+CAST([旷工天数] AS varchar(9)) FROM kq_attendancelist WHERE id=@id", "@id", id));
            Assert.Equal(1, sheet.del_id(Convert.ToInt32(id)).rowsnum);
            // Removes the three earlier-month rows still left (001, 003 and 005, since 002's went
            // above), leaving 001's later-month row.
            Assert.Equal(3, sheet.delData("", "2024-03-31").rowsnum);
            Assert.Equal(new[] { "20240401" }, Column(sheet.selectAttendance("001").ds.Tables[0], "起始日期"));
        }

        [Fact]
        public void Clock_records_are_imported_checked_paged_exported_and_deleted()
        {
            DataTable all = new DataTable("all");
            foreach (string column in new[] { "人员编号", "姓名", "所属机构", "考勤记录", "备注" })
            {
                all.Columns.Add(column);
            }
            all.Rows.Add("001", "张三", "办公室", "2024-03-04 08:01", "");
            all.Rows.Add("001", "张三", "办公室", "2024-03-04 17:35", "");
            all.Rows.Add("002", "李四", "财务处", "2024-03-05 07:59", "");
            all.Rows.Add("002", "李四", "财务处", "昨天", "");
            DataSet ds = new DataSet();
            ds.Tables.Add(all);
            // The row whose 考勤记录 is not a date is handed back in "all"; the other three are saved.
            datasetinfo imported = details.insAttendancedetails(ds);
            Assert.Equal(3, imported.dsrowscount);
            Assert.Equal(new[] { "昨天" }, Column(imported.ds.Tables["all"], "考勤记录"));

            // Clearing and refilling the same table reuses ds as the next input.
            all.Rows.Clear();
            all.Rows.Add("001", "张三", "办公室", "2024-03-04 08:01:00", "");
            all.Rows.Add("002", "李四", "财务处", "2024-03-04 08:01:00", "");
            // A record at the exact time of a stored one is marked in 备注 and counted, with seconds
            // written out still matching; the other row is left unmarked.
            datasetinfo marked = new KQ_Attendancedetails().dsformant(ds);
            Assert.Equal(1, marked.dsrowscount);
            Assert.Equal(new[] { "系统中已存在相同的考勤记录", "" }, Column(marked.ds.Tables["all"], "备注"));

            datasetinfo page = details.selectAttendancedetails(2, 2, "", "所有", "2024-03-01", "2024-03-05");
            // The total across pages is 3, and the second page of size 2 holds the one remaining
            // record, 001's.
            Assert.Equal(3, page.dsrowscount);
            Assert.Equal(new[] { "001" }, Column(page.ds.Tables[0], "staffid"));
            // Page size 0 is rejected with a message.
            Assert.Equal("分页异常。", details.selectAttendancedetails(0, 1, "", "所有", "2024-03-01", "2024-03-05").strException);

            DataTable office = details.selectAttendancedetails("张", "办公室", "2024-03-04", "2024-03-04").ds.Tables[0];
            // The department query returns exactly these five columns; the per-staff query below
            // adds 序号 first, which delData takes as the record key.
            Assert.Equal(new[] { "人员编号", "姓名", "所属机构", "考勤记录", "备注" }, office.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, office.Rows.Count);
            DataTable own = details.selectAttendancedetails("001", "2024-03-04", "2024-03-04").ds.Tables[0];
            Assert.Equal(new[] { "序号", "人员编号", "姓名", "所属机构", "考勤记录", "备注" }, own.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Per-staff rows come in time order, and 考勤记录 is a DateTime, not text.
            Assert.Equal(new DateTime(2024, 3, 4, 17, 35, 0), own.Rows[1]["考勤记录"]);
            Assert.Equal(1, details.delData(Convert.ToInt32(own.Rows[0]["序号"])).rowsnum);
            // Deleting one of three records leaves two.
            Assert.Equal(2, details.selectAttendancedetails(10, 1, "", "所有", "2024-03-01", "2024-03-05").dsrowscount);
        }

        [Fact]
        public void Generation_turns_the_logins_since_the_last_update_into_clock_records_and_daily_rows()
        {
            DateTime today = DateTime.Today;
            Db.Staff("001", "张三", "办公室");
            Db.Staff("002", "李四", "财务处");
            system.insattregulation("全天", "08:00", "17:00", "06:00", "20:00", 30, 30, 1m);
            system.insIP("192.168.1.0", "192.168.1.255");
            // Yesterday's weekday becomes a rest day, so generation yields 休息日 rows for it.
            system.upRest(today.AddDays(-1).DayOfWeek.ToString());
            // The last update date is set two days back, so upData regenerates from that day
            // through today.
            new kq_infoDAO().upDate(today.AddDays(-2).ToString("yyyy-MM-dd"));
            string day = today.AddDays(-2).ToString("yyyy-MM-dd ");
            Login("001", "张三", "办公室", day + "07:50", "192.168.1.5");
            Login("001", "张三", "办公室", day + "17:10", "192.168.1.5");
            // 002's login comes from outside the allowed range.
            Login("002", "李四", "财务处", day + "07:55", "10.0.0.1");

            Assert.Null(details.upData().strException);
            // A successful run moves the update date to today.
            Assert.Equal(today.ToString("yyyy-MM-dd"), system.selectkqinfo().ds.Tables[0].Rows[0]["updatetime"]);
            Assert.Equal(2L, Db.Run("SELECT COUNT(*) FROM kq_attendancedetails WHERE staffid='001'"));
            // 002's out-of-range login produces no clock record.
            Assert.Equal(0L, Db.Run("SELECT COUNT(*) FROM kq_attendancedetails WHERE staffid='002'"));
            DataTable rows = sheet.selectAttendance("", "所有", today.AddDays(-2).ToString("yyyy-MM-dd"), today.ToString("yyyy-MM-dd")).ds.Tables[0];
            // Two days ago 001 was present (应到 1, 实到 1) and 002 absent (未到 1); yesterday both rows
            // are rest days with zeros.
            Assert.Equal(new[] { "001:自动计算:1:1:0", "002:自动计算:1:0:1", "001:休息日:0:0:0", "002:休息日:0:0:0" }, rows.Rows.Cast<DataRow>().Take(4).Select(r => r[0] + ":" + r["摘要"] + ":" + Convert.ToDecimal(r["应到天数"]) + ":" + Convert.ToDecimal(r["实到天数"]) + ":" + Convert.ToDecimal(r["未到天数"])));

            // A failed clock-record insert (a login logged twice against a unique index), or a
            // failed daily row (a staff row listed twice) followed by successful ones, is returned
            // and the update date stays, so the next run regenerates the range.
            new kq_infoDAO().upDate(today.AddDays(-2).ToString("yyyy-MM-dd"));
            // Logging 001's first login again would duplicate an existing clock record under this
            // index, so that insert fails.
            Db.Run("CREATE UNIQUE INDEX kq_details_once ON kq_attendancedetails(staffid, attendancedetails)");
            Login("001", "张三", "办公室", day + "07:50", "192.168.1.5");
            Assert.Equal("登录记录写入考勤明细异常。", details.upData().strException);
            Assert.Equal(today.AddDays(-2).ToString("yyyy-MM-dd"), system.selectkqinfo().ds.Tables[0].Rows[0]["updatetime"]);
            // The duplicate login is removed so the clock step succeeds and the next failure comes
            // from the daily rows.
            Db.Run("DELETE ls_stafflog WHERE id=(SELECT MAX(id) FROM ls_stafflog)");
            // This index makes a second daily row for the same person and start date fail.
            Db.Run("CREATE UNIQUE INDEX kq_list_once ON kq_attendancelist([人员编号],[起始日期])");
            // Re-adding 001 lists that staff twice, so one of its daily rows collides, while new
            // staff 003 gets its rows.
            Db.Staff("001", "张三", "办公室");
            Db.Staff("003", "王五", "办公室");
            Assert.Equal("添加考勤统计异常。", details.upData().strException);
            Assert.Equal(today.AddDays(-2).ToString("yyyy-MM-dd"), system.selectkqinfo().ds.Tables[0].Rows[0]["updatetime"]);
        }

        [Fact]
        public void Late_early_and_absent_are_counted_per_shift_and_rest_days_marked()
        {
            Db.Staff("001", "张三", "办公室");
            Db.Staff("002", "李四", "办公室");
            Db.Staff("003", "王五", "办公室");
            // Two half-day shifts, each with its own login window, which decides the shift a login
            // time belongs to.
            system.insattregulation("上午", "08:00", "12:00", "07:00", "12:30", 10, 10, 0.5m);
            system.insattregulation("下午", "13:30", "17:30", "12:31", "19:00", 10, 10, 0.5m);
            system.insIP("192.168.1.1", "192.168.1.9");
            foreach (string login in new[] { "001 08:05", "001 12:00", "001 13:30", "001 17:25", "002 08:20", "002 12:00", "002 13:29", "002 17:40" })
            {
                Login(login.Substring(0, 3), "某", "办公室", "2024-03-08 " + login.Substring(4), "192.168.1.2");
            }
            // Generation runs over an explicit range instead of from the stored update date.
            Assert.Null(details.upData_0("2024-03-08", "2024-03-10").strException);
            DataTable rows = sheet.selectAttendance("", "所有", "2024-03-08", "2024-03-10").ds.Tables[0];
            // 001's 08:05 and 17:25 are each 5 minutes off, counted once late and once early, yet
            // both halves count (实到 1). 002's 08:20 misses the morning half (0.5 each way) with no
            // late count, while 13:29 and 17:40 keep the afternoon. 003 has no logins, so 未到 1.
            // The next day is marked 休息日.
            Assert.Equal(new[] { "001:自动计算:1:0:1:1", "002:自动计算:0.5:0.5:0:0", "003:自动计算:0:1:0:0", "001:休息日:0:0:0:0" },
                rows.Rows.Cast<DataRow>().Take(4).Select(r => r[0] + ":" + r["摘要"] + ":" + Convert.ToDecimal(r["实到天数"]) + ":" + Convert.ToDecimal(r["未到天数"]) + ":" + r["迟到次数"] + ":" + r["早退次数"]));
        }

        [Fact]
        public void Logins_count_only_from_the_bound_staff_ip_or_an_allowed_range()
        {
            Db.Staff("001", "张三", "办公室");
            system.insattregulation("全天", "08:00", "17:00", "06:00", "20:00", 30, 30, 1m);
            system.insIP("10.0.0.1", "10.0.0.9");
            // 001 also gets an address bound to it alone.
            new KQ_Staffip().insIP("001", "张三", "192.168.1.5");
            foreach (string ip in new[] { "192.168.1.5", "192.168.1.6", "10.0.0.5", "10.0.0.20" })
            {
                // Four logins at the same minute: from the bound address, from an address neither
                // bound nor in range, from inside the allowed range, and from just past it.
                Login("001", "张三", "办公室", "2024-03-04 08:00", ip);
            }
            Assert.Null(details.upData_0("2024-03-04", "2024-03-05").strException);
            // Before the switch, only the login from inside the range becomes a clock record, and
            // 备注 holds its address.
            Assert.Equal(new[] { "10.0.0.5" }, Column(details.selectAttendancedetails("001", "2024-03-04", "2024-03-04").ds.Tables[0], "备注"));
            // After upIP("T"), only the bound address counts.
            system.upIP("T");
            Assert.Null(details.upData_0("2024-03-04", "2024-03-05").strException);
            // Regenerating the same range replaces the earlier record instead of adding to it.
            Assert.Equal(new[] { "192.168.1.5" }, Column(details.selectAttendancedetails("001", "2024-03-04", "2024-03-04").ds.Tables[0], "备注"));
            // One daily row for the day remains after the second run.
            Assert.Equal(1, sheet.selectAttendance(10, 1, "001", "所有", "2024-03-04", "2024-03-04").dsrowscount);
        }
    }
}
