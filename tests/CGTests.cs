/*
 * Holds the shared setup and assertion helpers used by all the purchasing test classes, and tests
 * installation, purchase numbers, applications and their items, checks, supplementary reviews,
 * permissions, categories and teaching notes. Install drops every table the tests touch, runs each
 * cg_install create method found by reflection, then runs cg_tables.sql. The other classes import
 * Install, Ok, Col, Row, Apply, Yesterday and Tomorrow through using static, so every class starts
 * from the same empty schema and asserts the same way. A result's strException must be null before
 * its rows are read.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using CG.DAL_SQL;
using LS.DAL_SQL;
using LS.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Besides holding the helpers, this is itself a test class, and its constructor does the same
    /// reset as the other two classes.
    /// </summary>
    public class CGTests
    {
        public CGTests()
        {
            Db.Ready();
            Install();
        }

        /// <summary>
        /// Install_creates_each_table expects one create method for each entry here, 22 in all, so
        /// the installer and this list have to change together.
        /// </summary>
        private static readonly string[] Tables = { "cg_application", "cg_procurement", "cg_unit", "cg_years", "cg_applist", "cg_bidagent", "cg_bidlist", "cg_system", "cg_check", "cg_contract", "cg_maintenance", "cg_maintenancedetails", "cg_pay", "cg_quota", "cg_financed", "cg_SupplementCheck", "cg_permissioncategories", "cg_pmcheck", "cg_pmdetails", "cg_pmlist", "cg_t1", "cg_t2" };

        // CG has no business layer to drop its tables, so the host does, then cg_install's
        // create calls make each again; the host also makes the two tables CG uses but does not
        // install (cg_tables.sql).
        internal static void Install()
        {
            // The two extra tables are dropped as well, so cg_tables.sql starts from nothing on
            // every run.
            foreach (string table in Tables.Concat(new[] { "cg_categories", "sy_suibi" }))
            {
                Db.Run("DROP TABLE IF EXISTS " + table);
            }
            cg_install install = new cg_install();
            // Every public cg_install method returning transitinfo is treated as a create call and
            // invoked with no arguments, so such a method with parameters would make Invoke throw.
            foreach (var create in typeof(cg_install).GetMethods().Where(m => m.ReturnType == typeof(transitinfo)))
            {
                // A non-null strException from any create stops the whole setup here.
                Assert.Null(((transitinfo)create.Invoke(install, null)).strException);
            }
            Db.Run(File.ReadAllText("cg_tables.sql"));
        }

        internal static void Ok(transitinfo result)
        {
            Assert.Null(result.strException);
        }

        // The values of one column of a query's rows, in the order the query gives them.
        internal static string[] Col(datasetinfo result, string column = "appiouid")
        {
            // appiouid is the default column because application queries are read most often;
            // other callers name theirs. Every value becomes text through ToString, so numbers
            // compare as strings such as rank "2", and a NULL becomes an empty string.
            Assert.Null(result.strException);
            return result.ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        internal static DataRow Row(datasetinfo result)
        {
            Assert.Null(result.strException);
            // An empty result makes the Rows[0] indexer throw instead of returning null, so a
            // missing row fails the test.
            return result.ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// Yesterday to Tomorrow brackets today, the day on which every row made during a test is
        /// found.
        /// </summary>
        internal static readonly DateTime Yesterday = DateTime.Today.AddDays(-1), Tomorrow = DateTime.Today.AddDays(1);

        internal static void Apply(string iouid, string staffid, string department, string title)
        {
            // Every application made through here has the same staff name and an empty attachment;
            // only id, staff id, department and title vary.
            Ok(new cg_applicationDAO().insapplication(staffid, "张三", department, title, "", iouid));
        }

        [Fact]
        public void Install_creates_each_table()
        {
            ls_publicclass pub = new ls_publicclass();
            Assert.Equal(22, typeof(cg_install).GetMethods().Count(m => m.ReturnType == typeof(transitinfo)));
            foreach (string table in Tables)
            {
                // Each installed table answers selectTable with rowsnum 1.
                Assert.Equal(1, pub.selectTable(table).rowsnum);
            }
        }

        [Fact]
        public void The_running_purchase_number_is_stored_once_and_moved_on()
        {
            cg_systemDAO system = new cg_systemDAO();
            // Before any insert there is no row: the count is 0 and getCgid returns the
            // zero-filled default; ins stores the first number and updat replaces it, so there is
            // still only one row.
            Assert.Equal(0, system.selectconn());
            Assert.Equal("cg-0000-00-00-0000", system.getCgid());
            system.ins("cg-2024-03-05-0001");
            Assert.Equal(1, system.selectconn());
            Assert.Equal("cg-2024-03-05-0001", system.getCgid());
            system.updat("cg-2024-03-05-0002");
            Assert.Equal("cg-2024-03-05-0002", system.getCgid());
        }

        [Fact]
        public void An_application_and_its_items_are_stored_and_read_back()
        {
            cg_applicationDAO applications = new cg_applicationDAO();
            cg_applistDAO items = new cg_applistDAO();
            Assert.Null(applications.insapplication("001", "张三", "办公室", "打印机采购", "", "cg-1").strException);
            Assert.Null(items.insapplist("cg-1", "打印机", 2, 1500, "台", 3000, "办公室").strException);
            Assert.Null(items.insapplist("cg-1", "硒鼓", 4, 200, "个", 800, "办公室").strException);
            // This three-string overload changes the title and attachment; the state stays 编辑 and
            // the budget 0, read back as 0.0.
            Assert.Equal(1, applications.updateapplication("打印机与硒鼓采购", "a.pdf", "cg-1").rowsnum);
            DataRow app = Row(applications.selectapplication_appiouid("cg-1"));
            Assert.Equal(new object[] { "打印机与硒鼓采购", "a.pdf", "编辑", 0.0 }, new[] { app["title"], app["attachment"], app["state"], app["budget"] });
            datasetinfo list = items.selectApplist("cg-1");
            // OrderBy is applied because the item query's order is not part of what is checked.
            Assert.Equal(new[] { "打印机", "硒鼓" }, Col(list, "project").OrderBy(s => s));
            // The item ids are picked out with DataTable.Select on the project name and used as
            // keys for the update and the delete.
            string printer = list.ds.Tables[0].Select("project='打印机'")[0]["id"].ToString();
            string toner = list.ds.Tables[0].Select("project='硒鼓'")[0]["id"].ToString();
            // updatefact writes the fact columns and the state beside the planned ones without
            // touching them.
            Assert.Equal(1, items.updatefact(printer, "激光打印机", 2, 1400, "台", 2800, "已采购").rowscount);
            DataRow fact = items.selectApplist("cg-1").ds.Tables[0].Select("id=" + printer)[0];
            Assert.Equal(new object[] { "激光打印机", 2800.0, "已采购" }, new[] { fact["factproject"], fact["facttotal"], fact["state"] });
            Assert.Equal(1, items.delapplist(toner).rowsnum);
            // The toner item is already gone, so deleting the rest by application id counts 1.
            Assert.Equal(1, items.delApplistIouid("cg-1").rowsnum);
            Assert.Empty(Col(items.selectApplist("cg-1")));
            Assert.Equal(1, applications.delapplication("cg-1").rowsnum);
            Assert.Empty(Col(applications.selectapplication_appiouid("cg-1")));
        }

        [Fact]
        public void Application_lists_filter_by_state_and_drop_a_filter_given_as_all()
        {
            cg_applicationDAO applications = new cg_applicationDAO();
            Apply("cg-1", "001", "办公室", "打印机采购");
            Apply("cg-2", "001", "财务处", "复印纸采购");
            Apply("cg-3", "002", "财务处", "打印纸采购");
            // Only cg-2 moves to 采购中; cg-1 and cg-3 stay in 编辑.
            Ok(applications.updateapplication_iouid("cg-2", "采购中", "是", "直采", "否", "否", "未付", "m1", "专项支付"));
            Assert.Equal(new[] { "cg-1" }, Col(applications.selectapplication("001", "编辑")));
            // The date range finds both of staff 001's applications whatever their state; a range
            // that ends yesterday finds none.
            Assert.Equal(new[] { "cg-1", "cg-2" }, Col(applications.selectapplication_year("001", Yesterday, Tomorrow)).OrderBy(s => s));
            Assert.Empty(Col(applications.selectapplication_year("001", Yesterday.AddYears(-1), Yesterday)));
            // 所有 drops the department filter, leaving the state filter, which matches cg-1 and
            // cg-3.
            Assert.Equal(new[] { "cg-1", "cg-3" }, Col(applications.SelectApplicationDepart("所有", "编辑")).OrderBy(s => s));
            Assert.Equal(new[] { "cg-3" }, Col(applications.SelectApplicationDepart("财务处", "编辑")));
            // The three flags match state, the second flag and method; changing 是 to 否 finds
            // nothing.
            Assert.Equal(new[] { "cg-2" }, Col(applications.selectapplication("采购中", "是", "直采")));
            Assert.Empty(Col(applications.selectapplication("采购中", "否", "直采")));
            // Empty text and 所有 everywhere return all three; the text filters take a staff id and
            // a title fragment; the flag filters pick cg-2; a range starting tomorrow returns
            // nothing.
            Assert.Equal(3, Col(applications.selectapplicationM("", "", "所有", "所有", "所有", "所有", "所有", Yesterday, Tomorrow, "所有", "所有")).Length);
            Assert.Equal(new[] { "cg-1" }, Col(applications.selectapplicationM("001", "打印", "所有", "所有", "所有", "所有", "所有", Yesterday, Tomorrow, "所有", "所有")));
            Assert.Equal(new[] { "cg-2" }, Col(applications.selectapplicationM("", "", "是", "直采", "否", "否", "未付", Yesterday, Tomorrow, "m1", "财务处")));
            Assert.Empty(Col(applications.selectapplicationM("", "", "所有", "所有", "所有", "所有", "所有", Tomorrow, Tomorrow.AddDays(1), "所有", "所有")));
        }

        [Fact]
        public void An_application_moves_through_budget_state_pay_and_maintenance()
        {
            cg_applicationDAO applications = new cg_applicationDAO();
            Apply("cg-1", "001", "办公室", "打印机采购");
            Apply("cg-2", "001", "办公室", "复印纸采购");
            // In this overload the application id comes first, followed by state and budget.
            Assert.Equal(1, applications.updateapplication("cg-1", "已申请", 5000).rowsnum);
            Assert.Equal(5000.0, Row(applications.selectapplication_appiouid("cg-1"))["budget"]);
            Ok(applications.updateapplication_iouid("cg-1", "采购中", "是", "直采", "否", "否", "未付", "m1", "专项支付"));
            Ok(applications.updateapplication_iouid("cg-2", "采购中", "否", "招标", "否", "否", "未付", "m1", "专项支付"));
            // The grant over 办公室 is what lets m1 see both applications in the role list; m2 has
            // none and gets nothing.
            Ok(new cgPermissionDAO().insPermissioncategories("m1", "甲", "1", "采购", "办公室", 0));
            Assert.Equal(new[] { "cg-1", "cg-2" }, Col(applications.selectapplication_role("m1", "", "", "采购中")).OrderBy(s => s));
            // Filtering on method 招标 with 否 narrows the list to cg-2.
            Assert.Equal(new[] { "cg-2" }, Col(applications.selectapplication_role("m1", "招标", "否", "采购中")));
            Assert.Empty(Col(applications.selectapplication_role("m2", "", "", "采购中")));
            // An empty state leaves the state unchanged: cg-1 stays 采购中 while its pay becomes
            // 部分付款.
            Assert.Equal(1, applications.updateapplication_iouid("cg-1", "", "部分付款").rowsnum);
            Assert.Equal(new[] { "采购中", "部分付款" }, new[] { Row(applications.selectapplication_appiouid("cg-1"))["state"], Row(applications.selectapplication_appiouid("cg-1"))["pay"] });
            Assert.Equal(1, applications.updateapplication_iouid("cg-1", "验收合格", "付清").rowsnum);
            Assert.Equal(1, applications.updateapplication_iouid("cg-2", "验收合格").rowsnum);
            // An empty flag lists both accepted applications; after cg-1 is set to 是, only cg-1
            // matches 是.
            Assert.Equal(new[] { "cg-1", "cg-2" }, Col(applications.selectapplication_maintenance("m1", "")).OrderBy(s => s));
            Assert.Equal(1, applications.updateapplication_maintenance("cg-1", "是").rowsnum);
            Assert.Equal(new[] { "cg-1" }, Col(applications.selectapplication_maintenance("m1", "是")));
            Assert.Equal(1, new cg_procurementDAO().insProcurement("cg-1", "是", "直采", "完成", "是", "付清").rowsnum);
            Assert.Equal("直采", Db.Run("SELECT bid FROM cg_procurement WHERE iouid='cg-1'"));
        }

        [Fact]
        public void Checks_are_made_decided_counted_and_cleared_by_rank()
        {
            cg_checkDAO checks = new cg_checkDAO();
            cg_applicationDAO applications = new cg_applicationDAO();
            Apply("cg-1", "001", "办公室", "打印机采购");
            Ok(applications.updateapplication_iouid("cg-1", "已申请"));
            Ok(checks.insCheck("申请", "cg-1", "c1", "王五", "1", "", ""));
            Ok(checks.insCheck("申请", "cg-1", "c2", "赵六", "2", "", ""));
            Ok(checks.insCheck("申请", "cg-1", "c3", "钱七", "3", "", ""));
            // A rank that is not a number makes the insert fail with this message.
            Assert.Equal("插入审核异常。", checks.insCheck("申请", "cg-1", "c4", "孙八", "二级", "", "").strException);
            Assert.Equal(1, checks.updateCheck("cg-1", "c1", "同意", "可以").rowscount);
            Assert.Equal(new[] { "c1", "c2", "c3" }, Col(checks.selectCheck_iouid("cg-1", "申请"), "checker"));
            // Unchecked rows come back c3 then c2, highest rank first, unlike the plain list,
            // which runs c1, c2, c3.
            Assert.Equal(new[] { "c3", "c2" }, Col(checks.selectCheck_iouid("cg-1", "申请", "未审核"), "checker"));
            Assert.Equal(new[] { "c1" }, Col(checks.selectCheck_iouid("cg-1", "申请", "同意"), "checker"));
            Assert.Equal(3, Col(checks.selectCheck_iouid("cg-1", "申请", "所有"), "checker").Length);
            Assert.Equal(new[] { "c1", "c2", "c3" }, Col(checks.selectCheck("cg-1", "申请"), "checker"));
            Assert.Equal(new[] { "c2" }, Col(checks.selectCheck("cg-1", "申请", "c2"), "checker"));
            Assert.Empty(Col(checks.selectCheck("cg-1", "合同")));
            // With rank 3 the count is 1, c1's decision; with rank 1 it is 0.
            Assert.Equal(1, checks.selectCheck_checked_count("cg-1", 3, "申请"));
            Assert.Equal(0, checks.selectCheck_checked_count("cg-1", 1, "申请"));
            // c2, still undecided, sees cg-1 as pending; c1, who already decided, does not.
            Assert.Equal(new[] { "cg-1" }, Col(applications.selectapplication_apping("c2", "")));
            Assert.Empty(Col(applications.selectapplication_apping("c1", "")));
            // This five-argument search finds cg-1 for reviewer c1 by the title fragment 打印, but
            // not by 复印.
            Assert.Equal(new[] { "cg-1" }, Col(applications.selectapplication("", "打印", Yesterday, Tomorrow, "c1")));
            Assert.Empty(Col(applications.selectapplication("", "复印", Yesterday, Tomorrow, "c1")));
            // Each delete of undecided checks counts 1, first with rank 2 and then with the
            // default; c1's decided row survives until delCheck clears it.
            Assert.Equal(1, checks.delCheck_notcheck("cg-1", 2).rowsnum);
            Assert.Equal(1, checks.delCheck_notcheck("cg-1").rowsnum);
            Assert.Equal(new[] { "c1" }, Col(checks.selectCheck("cg-1", "申请"), "checker"));
            Assert.Equal(1, checks.delCheck("cg-1").rowsnum);
        }

        [Fact]
        public void Supplementary_reviews_are_listed_by_application_and_by_reviewer()
        {
            CgSupplementCheckDAO reviews = new CgSupplementCheckDAO();
            Apply("cg-1", "001", "办公室", "打印机采购");
            Ok(reviews.ins("cg-1", "c1", "王五", "1", "同意", ""));
            Ok(reviews.ins("cg-1", "c2", "赵六", "2", "同意", ""));
            // The review for cg-2 has no application behind it.
            Ok(reviews.ins("cg-2", "c1", "王五", "1", "不同意", "缺附件"));
            Assert.Equal(new[] { "c1", "c2" }, Col(reviews.selectList("cg-1"), "checker").OrderBy(s => s));
            Assert.Equal(new[] { "cg-1", "cg-2" }, Col(reviews.selectListChecker("c1"), "iouid").OrderBy(s => s));
            // cg-2 has no application, so its title comes back as an empty string; rank 1 matches
            // both of c1's reviews and rank 2 matches none.
            Assert.Equal(new[] { "打印机采购", "" }, Col(reviews.selectListChecker("c1", "1", Yesterday, Tomorrow), "title").OrderByDescending(s => s));
            Assert.Empty(Col(reviews.selectListChecker("c1", "2", Yesterday, Tomorrow), "title"));
            Assert.Equal(2, reviews.delIouid("cg-1").rowsnum);
            Assert.Empty(Col(reviews.selectList("cg-1"), "iouid"));
        }

        [Fact]
        public void Permissions_are_granted_checked_for_repeats_and_looked_up()
        {
            cgPermissionDAO permissions = new cgPermissionDAO();
            Ok(permissions.insPermissioncategories("m1", "甲", "1", "采购", "办公室", 0));
            Ok(permissions.insPermissioncategories("m2", "乙", "2", "财务", "办公室", 10000));
            Ok(permissions.insPermissioncategories("m2", "乙", "3", "财务", "财务处", 50000));
            Ok(permissions.insPermissioncategories("m3", "丙", "10", "采购", "所有", 0));
            // A count of 1 marks an existing grant that overlaps: m1 already holds 采购 over 办公室,
            // and rank 2 of 财务 over 办公室 is counted even when asked for m9.
            Assert.Equal(1, permissions.selectconn("m1", "采购", "5", "办公室").rowscount);
            Assert.Equal(1, permissions.selectconn("m9", "财务", "2", "办公室").rowscount);
            Assert.Equal(0, permissions.selectconn("m9", "采购", "5", "办公室").rowscount);
            // The three-argument check returns this message for a repeat of m1's grant, and no
            // error for the two cases that follow.
            Assert.Equal("权限有重复。", permissions.selectconn("m1", "采购", "5").strException);
            Assert.Null(permissions.selectconn("m3", "采购", "10").strException);
            Assert.Null(permissions.selectconn("m9", "财务", "7").strException);
            // Grants of one kind come back in ascending rank, in reverse with 所有, and only rank 2
            // when the department is 办公室.
            Assert.Equal(new[] { "2", "3" }, Col(permissions.selectPermission("财务"), "rank"));
            Assert.Equal(new[] { "3", "2" }, Col(permissions.selectPermission("财务", "所有"), "rank"));
            Assert.Equal(new[] { "2" }, Col(permissions.selectPermission("财务", "办公室"), "rank"));
            // With an amount, the rank 2 grant (limit 10000) is returned for 20000 but not for
            // 5000.
            Assert.Equal(new[] { "2" }, Col(permissions.selectPermission("财务", "办公室", 20000), "rank"));
            Assert.Empty(Col(permissions.selectPermission("财务", "办公室", 5000), "rank"));
            Assert.Equal(new[] { "办公室", "财务处" }, Col(permissions.selectPermission_staff("m2"), "managedepartment").OrderBy(s => s));
            Assert.Equal(2, Col(permissions.selectPermission_staff("m2", ""), "rank").Length);
            Assert.Empty(Col(permissions.selectPermission_staff("m2", "采购"), "rank"));
            Assert.Equal(new[] { "3" }, Col(permissions.selectPermission_staff("m2", "财务", "财务处"), "rank"));
            // m3's 所有 grant covers 办公室, m2 gets its 办公室 grant, and m1, whose only grant is rank 1
            // of 采购, gets nothing.
            Assert.Equal(new[] { "10" }, Col(permissions.selectPermissionAllStaff("m3", "办公室"), "rank"));
            Assert.Equal(new[] { "2" }, Col(permissions.selectPermissionAllStaff("m2", "办公室"), "rank"));
            Assert.Empty(Col(permissions.selectPermissionAllStaff("m1", "办公室"), "rank"));
            // The first 采购 row is m1's, so after the delete only m3's rank 10 is left.
            Assert.Equal(1, permissions.delPermissioncategories(Col(permissions.selectPermission("采购"), "id")[0]).rowsnum);
            Assert.Equal(new[] { "10" }, Col(permissions.selectPermission("采购"), "rank"));
        }

        [Fact]
        public void Categories_come_in_their_order()
        {
            // Rows go in out of order and come back sorted by categoriesid.
            Db.Run("INSERT INTO cg_categories(categoriesid) VALUES ('03'),('01'),('02')");
            Assert.Equal(new[] { "01", "02", "03" }, Col(new cg_categoriesDAO().selectCategories(), "categoriesid"));
        }

        [Fact]
        public void Teaching_notes_are_found_rewritten_and_deleted()
        {
            CgSupplementCheckDAO notes = new CgSupplementCheckDAO();
            Db.Run("INSERT INTO sy_suibi(sourceid,teacherid,categories,semestername,coursecode,grade,classname,sycontents) VALUES " +
                "('s1','t1','随笔','2024春','C01','2023','一班','甲'),('s1','t2','随笔','2024春','C01','2023','二班','乙'),('s1','t1','计划','2024春','C01','2023','一班','丙')");
            // select_sourceid filters on teacher and category, and an empty teacher drops the
            // teacher filter; selectPlan_list matches semester, course, grade and class across
            // categories.
            Assert.Equal(new[] { "甲" }, Col(notes.select_sourceid("s1", "t1", "随笔"), "sycontents"));
            Assert.Equal(new[] { "甲", "乙" }, Col(notes.select_sourceid("s1", "", "随笔"), "sycontents"));
            Assert.Equal(new[] { "甲", "丙" }, Col(notes.selectPlan_list("2024春", "C01", "2023", "一班"), "sycontents"));
            string id = Col(notes.select_sourceid("s1", "t2", "随笔"), "id")[0];
            // update_contents rewrites the text and, as checked below, sets plandate to today.
            Assert.Equal(1, notes.update_contents(id, "乙改").rowsnum);
            DataRow note = Row(notes.selectPlan_list("2024春", "C01", "2023", "二班"));
            Assert.Equal("乙改", note["sycontents"]);
            Assert.Equal(DateTime.Today, ((DateTime)note["plandate"]).Date);
            // The delete is by the note's id, after which the class query returns nothing.
            Assert.Equal(1, notes.delsuibi(id).rowsnum);
            Assert.Empty(Col(notes.selectPlan_list("2024春", "C01", "2023", "二班"), "id"));
        }
    }
}
