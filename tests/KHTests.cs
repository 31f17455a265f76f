/*
 * Covers the setup and configuration side of the evaluation module against a shared database. It
 * installs tables, loads the sample and reads settings, then manages periods, items with
 * per-department weights, score columns, grade levels and staff summaries. Install resets
 * departments and staff and recreates the tables; it runs before every test here and is reused by
 * KHScoreTests, so both classes start from the same four staff. Column flattens a result column
 * into strings, so assertions compare plain arrays in row order.
 */
using System.Data;
using System.Linq;
using KH.BLL;
using LS.DAL_SQL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// KH evaluations, part 1: install, sample, settings, periods, items and weights, levels,
    /// summaries. Each test starts from departments 办公室 and 财务处, staff 001, 002, 004 in
    /// 办公室 and 003 in 财务处, and a fresh install.
    /// </summary>
    public class KHTests
    {
        public KHTests()
        {
            // xUnit creates a new instance for each test, so every test starts from a fresh
            // install.
            Install();
        }

        internal static void Install()
        {
            Db.Ready();
            // Departments and staff are cleared before being re-added, so repeated installs do not
            // pile up duplicate rows.
            Db.Clear("ls_department");
            Db.Clear("ls_staff");
            Db.Department("办公室");
            Db.Department("财务处");
            Db.Staff("001", "张三", "办公室");
            Db.Staff("002", "李四", "办公室");
            Db.Staff("003", "王五", "财务处");
            Db.Staff("004", "赵六", "办公室");
            // Table creation runs after staff and departments exist; an install error fails every
            // test that uses this helper.
            Assert.Null(new KH_Install().createTable_KH().strException);
        }

        internal static string[] Column(DataTable table, string column)
        {
            // ToString turns DBNull into an empty string and numbers into their text, which is why
            // ids and weights are compared as strings.
            return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void Install_creates_the_tables_the_settings_row_and_the_manager_rank()
        {
            ls_publicclass pub = new ls_publicclass();
            foreach (string table in new[] { "kh_evaluation", "kh_evaluationset", "kh_project_b", "kh_info", "kh_level", "kh_staffsummary", "kh_t1", "kh_t2" })
            {
                // A rowsnum of 1 from selectTable is taken as the table existing after install.
                Assert.Equal(1, pub.selectTable(table).rowsnum);
            }
            Assert.Equal(1, pub.rowscount("[rank]='考核管理员'", "ls_managerrank").rowscount);
            // Install writes exactly one settings row.
            Assert.Single(new KH_System().selectkhinfo().ds.Tables[0].Rows);
        }

        [Fact]
        public void Sample_gives_four_weighted_items_their_columns_four_levels_and_last_month()
        {
            Assert.Null(new KH_Install().insexample().strException);
            DataTable view = new KH_ProjectB().selectFieldList_view("办公室").ds.Tables[0];
            Assert.Equal(new[] { "工作态度", "任务完成", "出勤", "工作实绩" }, Column(view, "字段名称"));
            Assert.Equal(new[] { "1", "5", "1", "3" }, Column(view, "权重"));
            // A department absent from the department table gives an error message rather than an
            // empty list.
            Assert.Equal("查询字段列表异常。", new KH_ProjectB().selectFieldList_view("人事处").strException);
            // Each sample item got its own physical column in kh_evaluation.
            Assert.All(new[] { "A1", "A2", "A3", "A4" }, c => Assert.Equal(1, new ls_publicclass().selectproject("kh_evaluation", c).columnscount));
            Assert.Equal(new[] { "优秀", "良好", "合格", "不合格" }, Column(new KH_Level().selectlevel().ds.Tables[0], "levelname"));
            // The sample period is last month in yyyyMM form, computed from the clock when the
            // test runs.
            Assert.Equal(System.DateTime.Now.AddMonths(-1).ToString("yyyyMM"), new KH_Evaluation().selectevaluationdate().ds.Tables[0].Rows[0]["evaluationdate"].ToString());
        }

        [Fact]
        public void Settings_are_read_and_changed()
        {
            KH_System system = new KH_System();
            Assert.Equal(1, system.updatekhinfo(7, 2).rowsnum);
            DataRow row = system.selectkhinfo().ds.Tables[0].Rows[0];
            // Both settings come back as ints.
            Assert.Equal(new object[] { 7, 2 }, new[] { row["daterangestaff"], row["daterangeadmin"] });
        }

        [Fact]
        public void Periods_are_added_once_listed_and_deleted_with_their_scores()
        {
            KH_Evaluation evaluation = new KH_Evaluation();
            Assert.Equal(1, evaluation.addevaluationdate("202402", "所有", 40).rowsnum);
            Assert.Equal(1, evaluation.addevaluationdate("202401", "所有", 50).rowsnum);
            // The second add of an existing period, even for one department, is not inserted:
            // rowscount 1 reports the existing period, and the list below still holds two entries.
            Assert.Equal(1, evaluation.addevaluationdate("202401", "办公室", 30).rowscount);
            // Listed in ascending order although the later period was added first.
            Assert.Equal(new[] { "202401", "202402" }, Column(evaluation.selectevaluationdate().ds.Tables[0], "evaluationdate"));
            Assert.Equal("50", evaluation.selectevaluationdate("202401").ds.Tables[0].Rows[0]["departmentratio"].ToString());
            Assert.Equal(2, evaluation.selectevaluationdate_y().ds.Tables[0].Rows.Count);
            Assert.Equal("40", evaluation.selectevaluationdate_year("202402").ds.Tables[0].Rows[0]["departmentratio"].ToString());
            // New periods start unlocked.
            Assert.Equal(2, evaluation.selectevaluationdate_lock("未锁").ds.Tables[0].Rows.Count);
            Assert.Empty(evaluation.selectevaluationdate_lock("锁").ds.Tables[0].Rows);
            KH_System system = new KH_System();
            Assert.Equal(new[] { "202401", "202402" }, Column(system.selectevaluationdate_y("未锁").ds.Tables[0], "evaluationdate"));
            Assert.Single(system.selectevaluationdate_year("202401", "未锁").ds.Tables[0].Rows);
            Assert.Empty(system.selectevaluationdate_year("202401", "锁").ds.Tables[0].Rows);

            foreach (string staff in new[] { "001", "002" })
            {
                // Scores given directly with no items; they exist so the delete below can be shown
                // to take them along.
                evaluation.Addlevaluation(new string[0], new double[0], staff, "202401", "1", "80", "良好");
            }
            evaluation.Addlevaluation(new string[0], new double[0], "001", "202402", "1", "90", "优秀");
            // rowsnum counts the one period row deleted; its two scores go too, leaving only the
            // other period's single score in kh_evaluation.
            Assert.Equal(1, evaluation.delevaluationdate("202401").rowsnum);
            Assert.Equal(new[] { "202402" }, Column(evaluation.selectevaluationdate().ds.Tables[0], "evaluationdate"));
            Assert.Equal(1, new ls_publicclass().rowscount("1=1", "kh_evaluation").rowscount);
        }

        [Fact]
        public void Items_are_added_once_named_weighted_per_department_and_deleted()
        {
            KH_ProjectB items = new KH_ProjectB();
            Assert.Null(items.UpdateProjectB_Department().strException);
            // Department names come back in no fixed order, hence the sort.
            Assert.Equal(new[] { "办公室", "财务处" }, Column(items.selectField().ds.Tables[0], "name").OrderBy(s => s));
            foreach (string item in new[] { "甲", "乙", "丙" })
            {
                Assert.Equal(1, items.insField(item).rowsnum);
            }
            // Adding an existing item name inserts nothing and reports the one existing row.
            Assert.Equal(1, items.insField("乙").rowscount);
            Assert.Null(items.upField().strException);
            // upField assigns physical columns A1, A2, A3 in item order.
            Assert.Equal(new[] { "A1", "A2", "A3" }, Column(items.selectFieldList_view().ds.Tables[0], "列名"));

            // Item id 1 gets weight 2 for 办公室.
            Assert.Equal(1, items.updateFieldId(1, 2, "办公室").rowsnum);
            Assert.Null(items.updataFieldAndDepartment("丙", "办公室", "4").strException);
            // This overload sets weight 1 for every item in 财务处, as the three 1s below show.
            Assert.Null(items.updataFieldAndDepartment("财务处", "1").strException);
            // Renames item id 3 to 丁; it keeps the 办公室 weight of 4 set just above.
            Assert.Equal(1, items.updateField("3", "丁", "2").rowsnum);
            DataTable office = items.selectFieldAndDepartment("办公室").ds.Tables[0];
            // 乙 never got an 办公室 weight and is not listed for that department.
            Assert.Equal(new[] { "甲", "丁" }, Column(office, "字段名称"));
            Assert.Equal(new[] { "2", "4" }, Column(office, "办公室"));
            Assert.Equal(new[] { "1", "1", "1" }, Column(items.selectFieldList_view("财务处").ds.Tables[0], "权重"));

            Assert.Equal(1, items.delField("2").rowsnum);
            // Deleting 乙 leaves the other items in their order.
            Assert.Equal(new[] { "甲", "丁" }, Column(items.selectFieldList_view().ds.Tables[0], "字段名称"));
            Db.Clear("ls_department");
            Db.Department("办公室");
            // Re-running after 财务处 is removed from the department table leaves only 办公室.
            Assert.Null(items.UpdateProjectB_Department().strException);
            Assert.Equal(new[] { "办公室" }, Column(items.selectField().ds.Tables[0], "name"));
        }

        [Fact]
        public void Score_columns_follow_the_items()
        {
            KH_ProjectB items = new KH_ProjectB();
            KH_Evaluation evaluation = new KH_Evaluation();
            ls_publicclass pub = new ls_publicclass();
            items.insField("甲");
            items.insField("乙");
            items.upField();
            // insproject adds the column and reports 1; repeating it reports 0 because the column
            // exists.
            Assert.Equal(1, evaluation.insproject("A9").columnsnum);
            Assert.Equal(0, evaluation.insproject("A9").columnsnum);
            // Removing A1 leaves the two items short of their first column while the extra A9
            // remains.
            Assert.Equal(1, evaluation.delproject("A1").columnsnum);
            // FieldAdd runs before Field; together they bring the columns back to one per item,
            // restoring A1 and dropping A9.
            Assert.Null(items.UpdateProjectB_FieldAdd().strException);
            Assert.Null(items.UpdateProjectB_Field().strException);
            Assert.Equal(new[] { "A1", "A2" }, Column(pub.selectIsnullfield("kh_evaluation").ds.Tables[0], "name").OrderBy(s => s));
        }

        [Fact]
        public void Levels_come_highest_first_and_are_deleted_by_name()
        {
            KH_Level levels = new KH_Level();
            foreach (string[] level in new[] { new[] { "合格", "60" }, new[] { "优秀", "85" }, new[] { "不合格", "0" }, new[] { "良好", "70" } })
            {
                Assert.Equal(1, levels.inslevel(level[0], level[1]).rowsnum);
            }
            // Inserted in mixed order, listed by threshold from highest to lowest.
            Assert.Equal(new[] { "优秀", "良好", "合格", "不合格" }, Column(levels.selectlevel().ds.Tables[0], "levelname"));
            Assert.Equal(1, levels.delevel("良好").rowsnum);
            // Deleting by name removes one level and keeps the rest in threshold order.
            Assert.Equal(new[] { "85", "60", "0" }, Column(levels.selectlevel().ds.Tables[0], "levelnum"));
        }

        [Fact]
        public void A_second_summary_for_the_same_person_and_period_updates_the_first()
        {
            KH_Summary summary = new KH_Summary();
            Assert.Equal(1, summary.ins("202401", "一月总结", "001", "张三", "a.doc").rowsnum);
            Assert.Equal(1, summary.ins("202401", "李四的总结", "002", "李四", "").rowsnum);
            Assert.Equal(1, summary.ins("202402", "二月总结", "001", "张三", "").rowsnum);
            // Same staff and period as the first call, so the row is updated rather than added.
            Assert.Equal(1, summary.ins("202401", "改过的总结", "001", "张三三", "b.doc").rowsnum);
            DataTable rows = summary.selectEvaluation("001", "202401").ds.Tables[0];
            Assert.Single(rows.Rows);
            // Content and attachment take the new values, but the staff name stored by the first
            // call stays; the changed name passed in the update is not written.
            Assert.Equal(new object[] { "改过的总结", "b.doc", "张三" }, new[] { rows.Rows[0]["content"], rows.Rows[0]["attachment"], rows.Rows[0]["staffname"] });
            // Another staff member's summary for the same period is untouched.
            Assert.Equal("李四的总结", summary.selectEvaluation("002", "202401").ds.Tables[0].Rows[0]["content"]);
        }
    }
}
