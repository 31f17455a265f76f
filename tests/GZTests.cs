/*
 * Tests the wage module's set-up through its business and data classes. xUnit builds a new
 * instance per test, so Host runs before every test and ends by installing GZ afresh. GZWageTests
 * shares Host. The department names 办公室 and 财务处, and 张飞 as 123 and 刘备 as 999 with their phone
 * numbers, are the values the later assertions expect. Column reads cells as strings in row order.
 */
using System;
using System.Data;
using System.Linq;
using GZ.BLL;
using GZ.DAL_SQL;
using LS.DAL_SQL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GZ's set-up: install, sample data, settings, wage projects, items and each department's
    /// choice of items.
    /// </summary>
    public class GZTests
    {
        public GZTests()
        {
            Host();
        }

        // The host's rows, then GZ installed anew.
        internal static void Host()
        {
            Db.Ready();
            Db.Clear("ls_department");
            Db.Department("办公室");
            Db.Department("财务处");
            Db.Clear("ls_staff");
            Db.Staff("123", "张飞", "办公室", "13900000001");
            Db.Staff("999", "刘备", "办公室", "13900000002");
            Assert.Null(new GZ_Install().createTable_GZ().strException);
        }

        /// <summary>
        /// Shared with the wage tests; a DBNull cell reads as "".
        /// </summary>
        internal static string[] Column(DataTable table, string column) => table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();

        [Fact]
        public void Install_creates_the_tables_the_settings_row_and_the_rank_once()
        {
            // This is a second install inside the test. The counts below show it keeps one
            // settings row and one rank row rather than adding more.
            Assert.Null(new GZ_Install().createTable_GZ().strException);
            ls_publicclass pub = new ls_publicclass();
            foreach (string table in new[] { "gz_info", "gz_project_a", "gz_t1", "gz_t2", "gz_project_b" })
            {
                Assert.Equal(1, pub.selectTable(table).rowsnum);
            }
            Assert.Equal(1, pub.rowscount("[rank]='工资管理员'", "ls_managerrank").rowscount);
            Assert.Equal(1, pub.rowscount("1=1", "gz_info").rowscount);
        }

        [Fact]
        public void Settings_are_read_and_updated()
        {
            GZ_System system = new GZ_System();
            DataRow info = system.selectgzinfo().ds.Tables[0].Rows[0];
            // The defaults after install are gzcolnum 10, daterangestaff 3 and daterangeadmin 1.
            // updategzinfo takes them in the same order.
            Assert.Equal(new object[] { 10, 3, 1 }, new[] { info["gzcolnum"], info["daterangestaff"], info["daterangeadmin"] });
            Assert.Equal(1, system.updategzinfo(12, 6, 2).rowsnum);
            info = system.selectgzinfo().ds.Tables[0].Rows[0];
            Assert.Equal(new object[] { 12, 6, 2 }, new[] { info["gzcolnum"], info["daterangestaff"], info["daterangeadmin"] });
        }

        [Fact]
        public void The_example_seeds_two_projects_the_office_items_and_two_rows()
        {
            Assert.Null(new GZ_Install().insexample().strException);
            GZ_ProjectB items = new GZ_ProjectB();
            Assert.Equal(new[] { "工资", "奖金" }, Column(new GZ_Project().selecttree().ds.Tables[0], "project"));
            // 工资 has ten items in columns A1 to A10.
            Assert.Equal(Enumerable.Range(1, 10).Select(i => "A" + i), Column(items.selectFieldList("工资").ds.Tables[0], "列名"));
            Assert.Equal(new[] { "级别工资", "薪级工资" }, Column(items.selectFieldAndDepartment("工资", "办公室").ds.Tables[0], "字段名称").Take(2));
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // The example's rows are dated today, so a one-day range finds them. The result ends
            // with an empty row and a 合计 row whose total comes back as text.
            DataTable wages = new GZ_Wage().selectWage("工资", "", "办公室", today, today).ds.Tables[0];
            Assert.Equal(new[] { "张飞", "刘备", "", "合计" }, Column(wages, "姓名"));
            Assert.Equal("28192", wages.Rows[3]["实发工资"]);
        }

        [Fact]
        public void Projects_are_added_renamed_listed_and_deleted_with_their_wage_tables()
        {
            GZ_Project projects = new GZ_Project();
            ls_publicclass pub = new ls_publicclass();
            // A new project reports rowsnum 1. A name already in use reports rowscount 1 instead
            // and adds nothing.
            Assert.Equal(1, projects.AddProject("甲", "是", "m1").rowsnum);
            Assert.Equal(1, projects.AddProject("乙", "否", "").rowsnum);
            Assert.Equal(1, projects.AddProject("甲", "否", "").rowscount);
            // Each project gets its own wage table, numbered in order of adding.
            Assert.Equal(new[] { "gz_wage1", "gz_wage2" }, Column(projects.selecttree().ds.Tables[0], "tablename"));
            Assert.Null(new GZ_ProjectB().insField("甲", "基本").strException);
            // Renaming keeps the project's table, and its item 基本 follows it to 丙.
            Assert.Equal(1, projects.EditProject("甲", "丙", "否", "m2").rowscount);
            DataRow row = projects.selectProjectAll("丙").ds.Tables[0].Rows[0];
            Assert.Equal(new[] { "gz_wage1", "否", "m2" }, new[] { row["tablename"], row["view0"], row["managers"] });
            Assert.Single(new GZ_ProjectB().selectFieldList("丙").ds.Tables[0].Rows);
            Assert.Equal(1, projects.DelProject("乙").rowsnum);
            // Deleting 乙 drops gz_wage2 as well.
            Assert.Equal(0, pub.selectTable("gz_wage2").rowsnum);
            Assert.Equal(new[] { "丙" }, Column(projects.selecttree().ds.Tables[0], "project"));
        }

        [Fact]
        public void Items_are_added_renamed_and_deleted_with_their_wage_columns()
        {
            GZ_ProjectB items = new GZ_ProjectB();
            GZ_Wage wage = new GZ_Wage();
            ls_publicclass pub = new ls_publicclass();
            new GZ_Project().AddProject("工资", "否", "");
            foreach (string item in new[] { "基本", "岗位", "补贴" })
            {
                Assert.Equal(1, items.insField("工资", item).rowsnum);
            }
            // A repeated item name reports rowscount 1 rather than rowsnum.
            Assert.Equal(1, items.insField("工资", "岗位").rowscount);
            Assert.Null(items.upField().strException);
            // After upField the items list as columns A1 to A3, and gz_wage1 holds a column A3.
            Assert.Equal(new[] { "A1", "A2", "A3" }, Column(items.selectFieldList("工资").ds.Tables[0], "列名"));
            Assert.Equal(1, pub.selectproject("gz_wage1", "A3").columnscount);
            // Item id 2, 岗位, is renamed 职务 and its 统计 is set to 不允许.
            Assert.Equal(1, items.updateField("2", "职务", "不允许").rowsnum);
            DataTable view = items.selectFieldList_view("工资").ds.Tables[0];
            Assert.Equal(new[] { "基本", "职务", "补贴" }, Column(view, "字段名称"));
            Assert.Equal("不允许", view.Rows[1]["统计"]);
            Assert.Equal(1, items.delField("3").rowsnum);
            // With item 3 deleted, UpdateProjectB_Field drops its column A3 from the wage table.
            Assert.Null(items.UpdateProjectB_Field("工资").strException);
            Assert.Equal(0, pub.selectproject("gz_wage1", "A3").columnscount);
            // delproject drops a column directly, even though item A1 still exists.
            // UpdateProjectB_FieldAdd then adds back a column for each remaining item, and
            // insproject adds one by name.
            Assert.Equal(1, wage.delproject("工资", "A1").columnsnum);
            Assert.Equal(0, pub.selectproject("gz_wage1", "A1").columnscount);
            Assert.Null(items.UpdateProjectB_FieldAdd("工资").strException);
            Assert.Equal(1, pub.selectproject("gz_wage1", "A1").columnscount);
            Assert.Equal(1, wage.insproject("工资", "A9").columnsnum);
            Assert.Equal(1, pub.selectproject("gz_wage1", "A9").columnscount);
        }

        [Fact]
        public void Each_department_chooses_and_orders_items_and_its_column_follows_the_departments()
        {
            GZ_ProjectB items = new GZ_ProjectB();
            ls_publicclass pub = new ls_publicclass();
            new GZ_Project().AddProject("工资", "否", "");
            // UpdateProjectB_Department gives gz_project_b one column per department, and
            // selectField lists them.
            Assert.Null(items.UpdateProjectB_Department().strException);
            Assert.Equal(new[] { "办公室", "财务处" }, Column(items.selectField().ds.Tables[0], "name"));
            foreach (string item in new[] { "基本", "岗位", "补贴" })
            {
                items.insField("工资", item);
            }
            items.upField();
            // "0" clears every choice of 办公室, leaving it no items.
            Assert.Null(items.updataFieldAndDepartment("工资", "办公室", "0").strException);
            Assert.Empty(items.selectFieldAndDepartment("工资", "办公室").ds.Tables[0].Rows);
            // Each call sets one item's place for 办公室. The listing follows the place, not the
            // order of setting: 岗位 1, 补贴 2, 基本 3.
            Assert.Null(items.updataFieldAndDepartment("工资", "基本", "办公室", "3").strException);
            items.updataFieldAndDepartment("工资", "岗位", "办公室", "1");
            items.updataFieldAndDepartment("工资", "补贴", "办公室", "2");
            Assert.Equal(new[] { "岗位", "补贴", "基本" }, Column(items.selectFieldAndDepartment("工资", "办公室").ds.Tables[0], "字段名称"));
            Assert.Equal(new[] { "1", "2", "3" }, Column(items.selectFieldList_view("工资", "办公室").ds.Tables[0], "字段顺序"));
            // Setting item id 1 (基本, column A1) to 0 removes it from 办公室's choice, leaving A2 and
            // A3.
            Assert.Equal(1, items.updateFieldId(1, 0, "办公室").rowsnum);
            Assert.Equal(new[] { "A2", "A3" }, Column(items.selectFieldAndDepartment("工资", "办公室").ds.Tables[0], "列名"));
            // A department without a column of its own sees every item.
            Assert.Equal(3, items.selectFieldAndDepartment("工资", "后勤").ds.Tables[0].Rows.Count);
            // So does an empty list of departments.
            Assert.Equal(3, new gz_projectB_DAO().selectField_ds("工资", new DataSet { Tables = { new DataTable() } }).ds.Tables[0].Rows.Count);
            Db.Run("DELETE ls_department WHERE department='财务处'");
            // Once 财务处 is gone, the update drops its column.
            Assert.Null(items.UpdateProjectB_Department().strException);
            Assert.Equal(0, pub.selectproject("gz_project_b", "财务处").columnscount);
            Db.Run("DELETE gz_project_a");
            // With no projects left, UpdateProjectB_ProjectA removes their items as well.
            Assert.Null(items.UpdateProjectB_ProjectA().strException);
            Assert.Empty(items.selectFieldList("工资").ds.Tables[0].Rows);
        }
    }
}
