/*
 * Tests the wage data of project 工资 on top of the example. Each test runs Host and insexample
 * first, so gz_wage1 already holds the example's rows dated today. Sheet builds tables shaped like
 * an import. Upload stores three rows for January and February 2024, which the tests then query,
 * sum, page or delete. Cells are stored encrypted and come back decrypted from the business
 * methods.
 */
using System.Data;
using System.Linq;
using GZ.BLL;
using LS.DAL_SQL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GZ's wages, on the example's set-up: import, one's own wage, the managers' queries and
    /// deleting rows.
    /// </summary>
    public class GZWageTests
    {
        /// <summary>
        /// The item names in column order, so 实发工资 comes last and lands in A10.
        /// </summary>
        private static readonly string[] Items = { "级别工资", "薪级工资", "绩效工资", "补贴", "津贴", "应发工资", "扣养老保险", "扣医疗保险", "扣住房公积金", "实发工资" };
        private readonly GZ_Wage wage = new GZ_Wage();

        public GZWageTests()
        {
            GZTests.Host();
            Assert.Null(new GZ_Install().insexample().strException);
        }

        // A sheet as the import reads it; each row is "人员编号,姓名,日期,实发工资", 补贴 is 0.
        private static DataSet Sheet(params string[] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "人员编号", "姓名", "所属机构", "日期" }.Concat(Items))
            {
                table.Columns.Add(column);
            }
            foreach (string[] row in rows.Select(r => r.Split(',')))
            {
                // Every row is under 办公室, with the items 1 to 9 except 补贴, which is 0, and 日期 as
                // yyyyMMdd. For example, "123,张飞,20240105,100" gives 实发工资 100.
                table.Rows.Add(row[0], row[1], "办公室", row[2], "1", "2", "3", "0", "5", "6", "7", "8", "9", row[3]);
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        private void Upload()
        {
            // dsrowscount reports the rows stored: two for 123 and one for 999.
            Assert.Equal(3, wage.upload(Sheet("123,张飞,20240105,100", "999,刘备,20240105,200", "123,张飞,20240205,300"), "办公室", "工资").dsrowscount);
        }

        [Fact]
        public void Names_are_checked_against_the_staff_and_a_stranger_is_refused()
        {
            Db.Staff("124", "张飞", "财务处");
            DataTable all = new DataTable("all");
            all.Columns.Add("姓名");
            all.Columns.Add("所属机构");
            all.Columns.Add("人员编号");
            all.Rows.Add("张飞", "办公室", "");
            all.Rows.Add("刘备", "", "");
            all.Rows.Add("关羽", "", "");
            all.Rows.Add("张飞", "", "");
            DataSet ds = new DataSet();
            ds.Tables.Add(all);
            var checkedSheet = new GZ_System().filecheck(ds);
            // With 张飞 under two numbers, filecheck resolves him only where 所属机构 gives 办公室; without
            // it he is marked 有重名人员. 刘备 gets 999, and the unknown 关羽 is marked 新人员.
            Assert.Equal(new[] { "123", "999", "新人员", "有重名人员" }, GZTests.Column(checkedSheet.ds.Tables["all"], "人员编号"));
            // filecheck also writes the department it finds into the caller's own table.
            Assert.Equal("办公室", all.Rows[1]["所属机构"]);
            Assert.Equal(1, checkedSheet.dsrowscount);
            Assert.Equal("1", checkedSheet.strstaffnum);
        }

        [Fact]
        public void Imports_store_the_items_encrypted_and_refuse_a_sheet_that_does_not_match()
        {
            Upload();
            // A column list with the items reversed is still accepted and stores the row.
            Assert.Equal(1, wage.upload(Sheet("999,刘备,20240305,400"), "办公室", "工资", "人员编号," + string.Join(",", Items.Reverse())).dsrowscount);
            string cell = Db.Run("SELECT [A10] FROM gz_wage1 WHERE [日期]=20240305").ToString();
            // Read straight from the table, the cell is not 400; decrypting it with the configured
            // key gives 400 back.
            Assert.NotEqual("400", cell);
            ls_configstring config = new ls_configstring();
            Assert.Equal("400", config.DecryDatasting(cell, config.Decryppassting()));

            DataSet stranger = Sheet("123,张飞,20240405,1");
            // Both a renamed and a missing item column make upload fail, and neither attempt
            // stores a row for 20240405.
            stranger.Tables[0].Columns["补贴"].ColumnName = "奖励";
            Assert.NotNull(wage.upload(stranger, "办公室", "工资").strException);
            stranger.Tables[0].Columns.Remove("奖励");
            Assert.NotNull(wage.upload(stranger, "办公室", "工资").strException);
            Assert.Equal(0, new ls_publicclass().rowscount("[日期]=20240405", "gz_wage1").rowscount);
        }

        [Fact]
        public void Ones_own_wage_comes_decrypted_newest_first_with_its_neighbours()
        {
            Upload();
            // 工资 shows no column that holds nothing but 0 (view0 否); 补贴 is 0 in these rows.
            DataTable own = wage.selectwage("123", "2024-01-01", "2024-12-31", "工资").ds.Tables[0];
            // Rows come newest first, followed by an empty row and a total row whose 实发工资 is 300 +
            // 100 = 400.
            Assert.Equal(new[] { "20240205", "20240105", "", "" }, GZTests.Column(own, "日期"));
            Assert.Equal(new[] { "300", "100", "", "400" }, GZTests.Column(own, "实发工资"));
            Assert.DoesNotContain("补贴", own.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // With an empty id, the row returned is the example's, dated today.
            Assert.Equal("12397", wage.selectwageid("工资", "123", "").ds.Tables[0].Rows[0]["实发工资"]);
            // The range runs to 2099 so the example's row counts too. The empty and total rows are
            // dropped, the ids are sorted, and ids[2] is taken as the 20240205 row.
            int[] ids = GZTests.Column(wage.selectWage("工资", 10, 1, "123", "办公室", "2024-01-01", "2099-12-31").ds.Tables[0], "序号").Where(s => s != "").Select(int.Parse).OrderBy(i => i).ToArray();
            DataRow row = wage.selectwageid("工资", "123", ids[2].ToString()).ds.Tables[0].Rows[0];
            Assert.Equal(new object[] { 20240205, "300" }, new[] { row["日期"], row["实发工资"] });
            // rowsnum and rowscount carry the ids of the neighbouring rows, not counts.
            var around = wage.selectwageupid("工资", "123", ids[2], 20240205);
            Assert.Equal(new[] { ids[1], ids[0] }, new[] { around.rowsnum, around.rowscount });
        }

        [Fact]
        public void Managers_query_filter_page_sum_and_average_the_wages()
        {
            Upload();
            // 所有 covers every department, and the rows end with an empty row and 合计.
            Assert.Equal(new[] { "张飞", "刘备", "张飞", "", "合计" }, GZTests.Column(wage.selectWage("工资", "", "所有", "2024-01-01", "2024-12-31").ds.Tables[0], "姓名"));
            Assert.Equal(new[] { "张飞", "张飞" }, GZTests.Column(wage.selectWage("工资", "张", "办公室", "2024-01-01", "2024-12-31").ds.Tables[0], "姓名").Take(2));
            // 财务处 has no rows, so no empty or total row is added either.
            Assert.Empty(wage.selectWage("工资", "", "财务处", "2024-01-01", "2024-12-31").ds.Tables[0].Rows);
            var page = wage.selectWage("工资", 2, 2, "", "办公室", "2024-01-01", "2024-12-31");
            // dsrowscount counts all three matching rows. The second page of two holds one row
            // plus its own empty and total rows, both 100.
            Assert.Equal(3, page.dsrowscount);
            Assert.Equal(new[] { "100", "", "100" }, GZTests.Column(page.ds.Tables[0], "实发工资"));
            Assert.Equal("分页异常。", wage.selectWage("工资", 0, 1, "", "办公室", "2024-01-01", "2024-12-31").strException);
            DataTable sum = wage.selectWage_sum("工资", "", "办公室", "2024-01-01", "2024-12-31").ds.Tables[0];
            Assert.Equal(new[] { "123", "999", "", "" }, GZTests.Column(sum, "人员编号"));
            // Per-person sums are 100 + 300 = 400 for 123 and 200 for 999, then an empty row and a
            // total of 600.
            Assert.Equal(new[] { "400", "200", "", "600" }, GZTests.Column(sum, "实发工资"));
            DataTable ave = wage.selectWage_ave("工资", "", "办公室", "2024-01-01", "2024-02-29").ds.Tables[0];
            // The expected averages divide each sum by 2: 400 / 2 = 200 and 200 / 2 = 100. 总平均 is
            // their mean, 150.
            Assert.Equal(new[] { "200", "100", "", "150" }, GZTests.Column(ave, "实发工资"));
            Assert.Equal("总平均", ave.Rows[3]["姓名"]);
            DataTable item = wage.selectWage("工资", "", "办公室", "2024-01-01", "2024-12-31", "实发工资").ds.Tables[0];
            // A query by a single item also returns each person's 电话.
            Assert.Equal(new[] { "100", "200", "300" }, GZTests.Column(item, "实发工资"));
            Assert.Equal("13900000001", item.Rows[0]["电话"]);
            DataTable sms = wage.selectWageSms("工资", "", "办公室", "2024-01-01", "2024-12-31").ds.Tables[0];
            Assert.Equal(new[] { "100", "200", "300" }, GZTests.Column(sms, "实发工资"));
            Assert.Equal("13900000002", sms.Rows[1]["电话"]);
        }

        [Fact]
        public void Rows_are_deleted_by_day_up_to_a_day_by_range_and_by_id()
        {
            Upload();
            Assert.Equal(3, wage.upload(Sheet("999,刘备,20240305,1", "999,刘备,20240405,1", "999,刘备,20240505,1"), "办公室", "工资").dsrowscount);
            ls_publicclass pub = new ls_publicclass();
            // 2024-01-05 holds the January rows of both 张飞 and 刘备.
            Assert.Equal(2, wage.delDataDate("工资", "2024-01-05").rowsnum);
            // The range is given end first. 20240305 and 20240405 fall between 2024-03-01 and
            // 2024-04-05, so two rows go.
            Assert.Equal(2, wage.delDataDate("工资", "2024-04-05", "2024-03-01").rowsnum);
            // Up to 2024-04-30, only the 20240205 row is left to delete.
            Assert.Equal(1, wage.delData("工资", "2024-04-30").rowsnum);
            int id = (int)(long)Db.Run("SELECT [序号] FROM gz_wage1 WHERE [日期]=20240505");
            Assert.Equal(1, wage.delDataId("工资", id.ToString()).rowsnum);
            // The two rows left are the example's, dated today.
            Assert.Equal(2, pub.rowscount("1=1", "gz_wage1").rowscount);
        }
    }
}
