/*
 * Tests for the shared LS helpers. They cover paging arithmetic, matching an address against
 * stored IP ranges, the cell cipher round trip, schema helpers that add and drop columns and
 * tables, manager ranks, and staff and login queries. Every test first makes sure the database is
 * ready.
 */
using System.Data;
using System.Linq;
using LS.BLL;
using LS.DAL_SQL;
using Xunit;

namespace Tests
{
    public class LSTests
    {
        public LSTests()
        {
            Db.Ready();
        }

        [Fact]
        public void Paging_skips_whole_pages_and_keeps_to_the_last_page()
        {
            LS_Allowpaging paging = new LS_Allowpaging();
            // The start row is (page - 1) × size, so page 3 of size 10 starts at row 20.
            Assert.Equal(0, paging.Allowpage(25, 10, 1).nPageStart);
            Assert.Equal(20, paging.Allowpage(25, 10, 3).nPageStart);
            // Page 9 lies beyond the last page of 25 rows (three pages), so it is held to the last
            // page's start, 20.
            Assert.Equal(20, paging.Allowpage(25, 10, 9).nPageStart);
            // An empty table is not an error, but a zero page size or page 0 is.
            Assert.Equal(0, paging.Allowpage(0, 10, 1).nException);
            Assert.True(paging.Allowpage(25, 0, 1).nException > 0);
            Assert.True(paging.Allowpage(25, 10, 0).nException > 0);
        }

        [Fact]
        public void IP_check_finds_the_address_in_a_stored_range()
        {
            DataTable ranges = new DataTable();
            ranges.Columns.Add("id");
            ranges.Columns.Add("ipstar");
            ranges.Columns.Add("ipend");
            // The bounds are the three-digit padded octets read as a number, so the leading zero
            // of 010 is gone.
            ranges.Rows.Add("1", "10000000001", "10000000020");
            ranges.Rows.Add("2", "192168001001", "192168001254");
            LS_Public pub = new LS_Public();
            Assert.Equal("T", pub.IPIsTF("192.168.1.9", ranges));
            Assert.Equal("T", pub.IPIsTF("10.0.0.20", ranges));
            Assert.Equal("F", pub.IPIsTF("192.168.2.9", ranges));
            Assert.Equal("F", pub.IPIsTF("10.0.0.21", ranges));
            // Text that is not an address gives F rather than an error.
            Assert.Equal("F", pub.IPIsTF("not an ip", ranges));
        }

        [Fact]
        public void Wage_cells_round_trip_through_the_cipher()
        {
            ls_configstring config = new ls_configstring();
            byte[] key = config.Decryppassting();
            Assert.NotEmpty(key);
            foreach (string value in new[] { "0", "-12.5", "123456789.99", "一千" })
            {
                string cipher = config.EncryDatasting(value, key);
                Assert.NotEqual(value, cipher);
                // The assertion keeps every cipher text within 50 characters.
                Assert.True(cipher.Length <= 50);
                Assert.Equal(value, config.DecryDatasting(cipher, key));
            }
            Assert.Equal("", config.DecryDatasting("", key));
            // A digit string that is not cipher text comes back unchanged.
            Assert.Equal("13800000000", config.DecryDatasting("13800000000", key));
            // Decrypting with a different key must not give back the original value.
            Assert.NotEqual("5", config.DecryDatasting(config.EncryDatasting("5", key), new byte[] { 1, 2 }));
        }

        [Fact]
        public void Nullable_columns_alone_are_listed_and_columns_come_and_go()
        {
            ls_publicclass pub = new ls_publicclass();
            Db.Run("DROP TABLE IF EXISTS ls_t; CREATE TABLE ls_t([id] [int] IDENTITY(1,1) not null primary key, [名称] [nvarchar](50) not null, [备注] [nvarchar](50) null)");
            Assert.Equal(1, pub.selectTable("ls_t").rowsnum);
            Assert.Equal(0, pub.selectTable("ls_none").rowsnum);
            // Table and column names are accepted with brackets here and without them elsewhere.
            Assert.Null(pub.insField("[ls_t]", "[办公室]  int").strException);
            // Only nullable columns are listed, so id and 名称 are left out and the new column
            // follows 备注.
            Assert.Equal(new[] { "备注", "办公室" }, pub.selectIsnullfield("ls_t").ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            Assert.Equal(1, pub.selectproject("ls_t", "办公室").columnscount);
            Db.Run("INSERT INTO ls_t([名称]) VALUES ('a'); INSERT INTO ls_t([名称]) VALUES ('b')");
            // Adding the default of 0 also fills the two existing rows, which the count below
            // confirms.
            Assert.Null(pub.editAdddefault("ls_t", "办公室", "0").strException);
            Assert.Equal(2, pub.rowscount("[办公室]=0", "ls_t").rowscount);
            Assert.Equal(2, pub.selectMaxId("id", "ls_t").rowscount);
            Assert.Equal(1, pub.selectMaxId("[id]", "[ls_t]", "[名称]='a'").rowscount);
            Assert.Equal("b", pub.selectLastRow("ls_t").ds.Tables[0].Rows[0]["名称"]);
            Assert.Null(pub.delField("[ls_t]", "[办公室]").strException);
            Assert.Equal(0, pub.selectproject("ls_t", "办公室").columnscount);
            Assert.Null(new ls_install().delTable("ls_t").strException);
            Assert.Equal(0, pub.selectTable("ls_t").rowsnum);
            // With no matching row, the maximum id is reported as 0.
            Assert.Equal(0, pub.selectMaxId("id", "ls_managerrank", "[rank]='无'").rowscount);
            // Adding a column to the dropped table must report an exception.
            Assert.NotNull(pub.insField("[ls_t]", "[x] int").strException);
        }

        [Fact]
        public void A_manager_rank_is_added_once()
        {
            ls_managersDAO managers = new ls_managersDAO();
            Assert.Null(managers.ins_managerrank("测试管理员").strException);
            // Inserting the same rank again is not an error and still leaves a single row.
            Assert.Null(managers.ins_managerrank("测试管理员").strException);
            Assert.Equal(1, new ls_publicclass().rowscount("[rank]='测试管理员'", "ls_managerrank").rowscount);
        }

        [Fact]
        public void Staff_departments_and_logins_are_found()
        {
            Db.Clear("ls_staff");
            Db.Clear("ls_stafflog");
            Db.Staff("001", "张三", "办公室", "13800000001");
            Db.Staff("002", "李四", "财务处");
            Db.Staff("003", "张三", "财务处");
            Db.Run("INSERT INTO ls_stafflog([人员编号],[姓名],[所属机构],[登录时间],[登录IP]) VALUES ('001','张三','办公室','2024-03-04 08:00:00','10.0.0.1'),('001','张三','办公室','2024-03-05 08:00:00','10.0.0.2')");
            ls_staffDAO staff = new ls_staffDAO();
            Assert.Equal(2, staff.select_staff_name("张三").ds.Tables[0].Rows.Count);
            // Adding the department narrows the two rows named 张三 to 003.
            Assert.Equal("003", staff.select_staff_name("张三", "财务处").ds.Tables[0].Rows[0]["人员编号"]);
            Assert.Equal(3, staff.selectstaff().ds.Tables[0].Rows.Count);
            Assert.Equal(2, staff.selectstaff_Department("财务处").ds.Tables[0].Rows.Count);
            Assert.Equal("13800000001", staff.selectstaff_zhengjian("001").ds.Tables[0].Rows[0]["电话"]);
            ls_stafflogDAO log = new ls_stafflogDAO();
            // The latest login comes first.
            Assert.Equal("10.0.0.2", log.selectstafflog_Login("001").ds.Tables[0].Rows[0]["登录IP"]);
            // Only one of the two logins is expected, so the 08:00 login on the end date falls
            // outside the range.
            Assert.Single(log.selectstafflog_datetime("2024-03-04", "2024-03-05").ds.Tables[0].Rows);
        }
    }
}
