using System.Data;
using System.Linq;
using CG.DAL_SQL;
using LS.DAL_SQL;
using LS.Model;
using Xunit;

namespace Tests
{
    public class CGTests
    {
        public CGTests()
        {
            Db.Ready();
            Install();
        }

        private static readonly string[] Tables = { "cg_application", "cg_procurement", "cg_unit", "cg_years", "cg_applist", "cg_bidagent", "cg_bidlist", "cg_system", "cg_check", "cg_contract", "cg_maintenance", "cg_maintenancedetails", "cg_pay", "cg_quota", "cg_financed", "cg_SupplementCheck", "cg_permissioncategories", "cg_pmcheck", "cg_pmdetails", "cg_pmlist", "cg_t1", "cg_t2" };

        // CG has no business layer to drop its tables, so the host does, then cg_install's
        // create calls make each again.
        private static void Install()
        {
            foreach (string table in Tables)
            {
                Db.Run("DROP TABLE IF EXISTS " + table);
            }
            cg_install install = new cg_install();
            foreach (var create in typeof(cg_install).GetMethods().Where(m => m.ReturnType == typeof(transitinfo)))
            {
                Assert.Null(((transitinfo)create.Invoke(install, null)).strException);
            }
        }

        [Fact]
        public void Install_creates_each_table()
        {
            ls_publicclass pub = new ls_publicclass();
            Assert.Equal(22, typeof(cg_install).GetMethods().Count(m => m.ReturnType == typeof(transitinfo)));
            foreach (string table in Tables)
            {
                Assert.Equal(1, pub.selectTable(table).rowsnum);
            }
        }

        [Fact]
        public void An_application_and_its_items_are_stored_and_read_back()
        {
            cg_applicationDAO applications = new cg_applicationDAO();
            cg_applistDAO items = new cg_applistDAO();
            Assert.Null(applications.insapplication("001", "张三", "办公室", "打印机采购", "", "cg-1").strException);
            Assert.Null(items.insapplist("cg-1", "打印机", 2, 1500, "台", 3000, "办公室").strException);
            Assert.Null(items.insapplist("cg-1", "硒鼓", 4, 200, "个", 800, "办公室").strException);
            DataTable app = applications.selectapplication_appiouid("cg-1").ds.Tables[0];
            Assert.Equal("打印机采购", app.Rows[0]["title"]);
            DataTable list = items.selectApplist("cg-1").ds.Tables[0];
            Assert.Equal(new[] { "打印机", "硒鼓" }, list.Rows.Cast<DataRow>().Select(r => r["project"].ToString()).OrderBy(s => s));
        }
    }
}
