/*
 * Tests for the attendance module against a live database, in which each test first installs the
 * attendance tables and then drives the KQ_* business classes. They check the settings row,
 * allowed IP ranges, shifts, staff IP bindings and the statistic items that mirror the columns of
 * the kq_attendancelist sheet. Results are read back through the same classes or by direct SQL.
 */
using System;
using System.Data;
using System.Linq;
using KQ.BLL;
using LS.DAL_SQL;
using Xunit;

namespace Tests
{
    public class KQTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the install runs before each one and must
        /// report no exception even when the tables already exist.
        /// </summary>
        public KQTests()
        {
            Db.Ready();
            Assert.Null(new KQ_Install().createTable_KQ().strException);
        }

        /// <summary>
        /// The time is parsed into a DateTime so that the login column receives a date value; tests
        /// rely on later times being treated as the latest login.
        /// </summary>
        internal static void Login(string staffid, string name, string department, string time, string ip)
        {
            Db.Run("INSERT INTO ls_stafflog([人员编号],[姓名],[所属机构],[登录时间],[登录IP]) VALUES (@id,@name,@dept,@time,@ip)", "@id", staffid, "@name", name, "@dept", department, "@time", DateTime.Parse(time), "@ip", ip);
        }

        /// <summary>
        /// Values come back as strings in row order, so assertions on the result also check the
        /// order that the query returned.
        /// </summary>
        internal static string[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void Install_creates_each_table_and_the_settings_row()
        {
            ls_publicclass pub = new ls_publicclass();
            foreach (string table in new[] { "kq_attendancedetails", "kq_attendancelist", "kq_attregulation", "kq_info", "kq_iplist", "kq_staffip", "kq_t1", "kq_t2", "kq_project_b" })
            {
                // A count of 1 means the table exists, and a missing table would give 0.
                Assert.Equal(1, pub.selectTable(table).rowsnum);
            }
            Assert.Equal(1L, Db.Run("SELECT COUNT(*) FROM ls_managerrank WHERE [rank]='考勤管理员'"));
            DataTable info = new KQ_System().selectkqinfo().ds.Tables[0];
            // Single() also checks that the install leaves exactly one settings row. The expected
            // defaults are netatt F, rest Saturday,Sunday and ip F, with the update date stamped
            // as today's yyyy-MM-dd.
            Assert.Equal(new object[] { "F", "Saturday,Sunday", "F", DateTime.Now.ToString("yyyy-MM-dd") }, new[] { "netatt", "rest", "ip", "updatetime" }.Select(c => info.Rows.Cast<DataRow>().Single()[c]));
        }

        [Fact]
        public void Settings_switch_network_attendance_on_with_its_eleven_items_once()
        {
            KQ_System system = new KQ_System();
            Assert.Null(system.upNetatt("T").strException);
            Assert.Null(system.upIP("T").strException);
            Assert.Null(system.upRest("Saturday").strException);
            // Switching netatt on a second time must not add the eleven statistic items again,
            // which the two checks below confirm.
            Assert.Null(system.upNetatt("T").strException);
            DataRow info = system.selectkqinfo().ds.Tables[0].Rows[0];
            Assert.Equal(new object[] { "T", "Saturday", "T" }, new[] { info["netatt"], info["rest"], info["ip"] });
            string[] items = { "应到天数", "实到天数", "未到天数", "迟到次数", "早退次数", "事假天数", "病假天数", "公出天数", "带薪假天数", "其他假天数", "旷工天数" };
            Assert.Equal(items, Column(new KQ_ProjectB().selectFieldList().ds.Tables[0], "字段名称"));
            // Both sides are sorted because only the set of nullable sheet columns is asserted,
            // not their schema order.
            Assert.Equal(items.OrderBy(s => s), new ls_publicclass().selectIsnullfield("kq_attendancelist").ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()).OrderBy(s => s));
        }

        [Fact]
        public void Allowed_ip_ranges_are_stored_as_digits_and_shown_dotted()
        {
            KQ_System system = new KQ_System();
            Assert.Null(system.insIP("192.168.1.1", "192.168.1.100").strException);
            Assert.Null(system.insIP("10.0.0.1", "10.0.0.9").strException);
            Assert.Equal("192168001001", Db.Run("SELECT ipstar FROM kq_iplist ORDER BY id"));
            DataTable ranges = system.selectkqiplist().ds.Tables[0];
            Assert.Equal(new[] { "192.168.1.1-192.168.1.100", "10.0.0.1-10.0.0.9" }, ranges.Rows.Cast<DataRow>().Select(r => r[1] + "-" + r[2]));
            // Column 0 of the listing is the id that delIPid expects.
            Assert.Null(system.delIPid(ranges.Rows[0][0].ToString()).strException);
            Assert.Equal(new[] { "10.0.0.1" }, Column(system.selectkqiplist().ds.Tables[0], "ipstar"));
        }

        [Fact]
        public void Shifts_are_added_listed_and_deleted()
        {
            KQ_System system = new KQ_System();
            Assert.Null(system.insattregulation("上午", "08:00", "12:00", "07:00", "12:30", 10, 10, 0.5m).strException);
            Assert.Null(system.insattregulation("下午", "13:30", "17:30", "13:00", "19:00", 15, 5, 0.5m).strException);
            DataTable shifts = system.selectattregulation().ds.Tables[0];
            Assert.Equal(new[] { "上午", "下午" }, Column(shifts, "timename"));
            // The first listed shift is deleted by its id, leaving only the one added second.
            Assert.Null(system.delattregulationid(shifts.Rows[0]["id"].ToString()).strException);
            Assert.Equal(new[] { "下午" }, Column(system.selectattregulation().ds.Tables[0], "timename"));
        }

        [Fact]
        public void Staff_ips_are_bound_and_staff_without_one_are_listed_with_their_last_login_ip()
        {
            Db.Clear("ls_staff");
            Db.Clear("ls_stafflog");
            Db.Staff("001", "张三", "办公室");
            Db.Staff("002", "李四", "财务处");
            Db.Staff("003", "王五", "办公室");
            Login("003", "王五", "办公室", "2024-03-04 08:00", "192.168.1.7");
            Login("003", "王五", "办公室", "2024-03-05 08:00", "192.168.1.8");
            KQ_Staffip staffip = new KQ_Staffip();
            Assert.Null(staffip.insIP("002", "李四", "192.168.1.6").strException);
            Assert.Null(staffip.insIP("001", "张三", "192.168.1.5").strException);
            Assert.Equal(1, staffip.selectstaffip("001", "192.168.1.5").rowscount);
            // The lookup matches on the staff id and the IP together, so 001 with 002's address
            // finds nothing.
            Assert.Equal(0, staffip.selectstaffip("001", "192.168.1.6").rowscount);
            Assert.Equal(new[] { "001", "002" }, Column(staffip.selectsatffiplist().ds.Tables[0], "staffid"));
            Assert.Equal(new[] { "003:192.168.1.8" }, staffip.selectNoIP().ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["staffid"] + ":" + r["ip"]));
            Assert.Null(staffip.delIP("001").strException);
            // Once unbound, 001 joins the no-IP list with an empty IP because it has no login
            // rows.
            Assert.Equal(new[] { "001:", "003:192.168.1.8" }, staffip.selectNoIP().ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["staffid"] + ":" + r["ip"]));
        }

        [Fact]
        public void Statistic_items_follow_the_sheet_columns_and_a_duplicate_is_refused()
        {
            KQ_ProjectB projectB = new KQ_ProjectB();
            KQ_Attendancelist sheet = new KQ_Attendancelist();
            // A sheet row is needed so the check below can see the 0 that a newly added item
            // column receives.
            Db.Run("INSERT INTO kq_attendancelist([人员编号],[姓名],[所属机构],[起始日期],[终止日期],[摘要]) VALUES ('001','张三','办公室',20240301,20240331,'')");
            Assert.Equal(1, sheet.insproject("事假天数").columnsnum);
            Assert.Equal(1, sheet.insproject("迟到次数").columnsnum);
            Assert.Equal(0m, Convert.ToDecimal(Db.Run("SELECT [事假天数] FROM kq_attendancelist")));
            // Adding an existing column reports columnscount 1 instead of columnsnum, which is the
            // refusal.
            Assert.Equal(1, sheet.insproject("事假天数").columnscount);
            // The item list is rebuilt from the sheet's nullable columns in the order they were
            // added.
            Assert.Null(projectB.UpdateProjectB_Field().strException);
            Assert.Equal(new[] { "事假天数", "迟到次数" }, Column(projectB.selectFieldList().ds.Tables[0], "字段名称"));
            // A duplicate item name is refused with rowscount 1.
            Assert.Equal(1, projectB.insField("事假天数").rowscount);
            // Giving 事假天数 the order value 30 moves it after 迟到次数 in the listing.
            Assert.Null(projectB.updateFieldId("事假天数", 30).strException);
            Assert.Equal(new[] { "迟到次数", "事假天数" }, Column(projectB.selectFieldList().ds.Tables[0], "字段名称"));

            Assert.Equal(1, sheet.updateproject("事假天数", "病假天数").columnsnum);
            Assert.Null(projectB.updateField("事假天数", "病假天数").strException);
            Assert.Equal(1, sheet.delproject("迟到次数").columnsnum);
            // After a column is renamed and another is dropped, the resync leaves only the renamed
            // item.
            Assert.Null(projectB.UpdateProjectB_Field().strException);
            Assert.Equal(new[] { "病假天数" }, Column(projectB.selectFieldList().ds.Tables[0], "字段名称"));
            Assert.Null(projectB.delField("病假天数").strException);
            Assert.Empty(projectB.selectFieldList().ds.Tables[0].Rows);
        }
    }
}
