/*
 * Tests payments, quotas and financed departments against freshly installed tables. Instalments go
 * in through two insPay overloads: the shorter one for a planned instalment, the longer one for a
 * payment already made with its paid date and amount. The lists are then filtered by state, date,
 * department and funds, and a 所有-style argument drops a filter. Quota rows are tied to payments by
 * payment id, and some payment lists return a paid instalment only once a quota row exists for it
 * or is completed.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using CG.DAL_SQL;
using LS.DAL_SQL;
using Xunit;
using static Tests.CGTests;

namespace Tests
{
    // Payments, quotas and the departments whose quotas are confirmed.
    public class CGPayTests
    {
        public CGPayTests()
        {
            Db.Ready();
            Install();
        }

        /// <summary>
        /// Fixed March 2024 dates keep the cut-off and range filters the same whatever day the
        /// tests run.
        /// </summary>
        private static DateTime March(int day) => new DateTime(2024, 3, day);

        [Fact]
        public void Instalments_are_planned_paid_and_deleted()
        {
            cg_payDAO pays = new cg_payDAO();
            // c-1 gets planned instalments 1 and 2; the longer overload used for c-2 also carries
            // a paid date and amount and starts as 已付.
            Ok(pays.insPay("c-1", "合同一", "办公室", "专项支付", 1, March(1), 500, 0.5, "计划", "m1", "甲"));
            Ok(pays.insPay("c-1", "合同一", "办公室", "专项支付", 2, March(20), 500, 1, "计划", "m1", "甲"));
            Ok(pays.insPay("c-2", "合同二", "财务处", "零星支付", 1, March(1), 800, 1, March(2), 800, 1, "一次付清", "已付", "m1", "甲"));
            string[] ids = Col(pays.selectPay("c-1"), "id");
            // Instalments of one contract come back in payorder.
            Assert.Equal(new[] { "1", "2" }, Col(pays.selectPay("c-1"), "payorder"));
            // selectpaytop1 returns c-2, the row inserted most recently here.
            Assert.Equal("c-2", Row(pays.selectpaytop1())["conid"]);
            Assert.Equal(1, pays.updatepay(ids[0], "待审核").rowsnum);
            // The overload taking the paid date as text reports through rowscount, and the date
            // reads back as the DateTime for March 5.
            Assert.Equal(1, pays.updatepay(ids[0], "已付", "2024-03-05").rowscount);
            DataRow first = Row(pays.select_Payid(ids[0]));
            Assert.Equal(new object[] { "已付", March(5) }, new[] { first["state"], first["payeddate"] });
            // An accountant date of 1900-01-01 is read back as DBNull; the repeat on the next
            // line, with a real date, stores it.
            Assert.Equal(1, pays.updatepay(ids[1], "已付", March(21), 500, 1, "尾款", "k1", "会计", new DateTime(1900, 1, 1), March(22)).rowscount);
            Assert.Equal(DBNull.Value, Row(pays.select_Payid(ids[1]))["accountantDate"]);
            Ok(pays.updatepay(ids[1], "已付", March(21), 500, 1, "尾款", "k1", "会计", March(21), March(22)));
            DataRow second = Row(pays.select_Payid(ids[1]));
            // money is read as a double, so 500 is expected as 500.0.
            Assert.Equal(new object[] { 500.0, "尾款", March(21), March(22) }, new[] { second["money"], second["paynote"], second["accountantDate"], second["accountantDateLast"] });
            Assert.Equal(1, pays.delPay(ids[0]).rowscount);
            // Only the second instalment is left after the single delete, so deleting by contract
            // id counts 1.
            Assert.Equal(1, pays.delPayIouid("c-1").rowscount);
            Assert.Empty(Col(pays.selectPay("c-1"), "id"));
        }

        [Fact]
        public void Payment_lists_filter_by_state_date_department_and_funds_and_drop_a_filter_given_as_all()
        {
            cg_payDAO pays = new cg_payDAO();
            CgQuotaDAO quotas = new CgQuotaDAO();
            Ok(pays.insPay("c-1", "合同一", "办公室", "专项支付", 1, March(1), 500, 0.5, "计划", "m1", "甲"));
            Ok(pays.insPay("c-1", "合同一", "办公室", "专项支付", 2, new DateTime(2024, 4, 1), 500, 1, "计划", "m1", "甲"));
            Ok(pays.insPay("c-2", "合同二", "财务处", "零星支付", 1, March(10), 800, 1, March(10), 800, 1, "", "已付", "m1", "甲"));
            Ok(pays.insPay("c-3", "合同三", "财务处", "专项支付", 1, March(20), 900, 1, March(20), 900, 1, "", "已付", "m1", "甲"));
            // ids holds the 已付 rows (c-2, then c-3) followed by the rows select_state returns for
            // 0, which are c-1's two instalments; so ids[1] is c-3's payment and ids[3] is c-1's
            // April instalment.
            string[] ids = Col(pays.select_state("all", "已付"), "id").Concat(Col(pays.select_state("all", "0"), "id")).ToArray();
            // March 31 is a cut-off, so c-1's April instalment is left out; 所有 and 所有支付方式 drop the
            // department and funds filters.
            Assert.Equal(new[] { "c-1" }, Col(pays.selectPay("m1", "计划", March(31), "所有", "所有支付方式"), "conid"));
            Assert.Equal(new[] { "c-2" }, Col(pays.selectPay("m1", "已付", March(31), "财务处", "零星支付"), "conid"));
            Assert.Equal(new[] { "c-3" }, Col(pays.selectPay("m1", "已付", March(31), "所有", "专项支付"), "conid"));
            Assert.Empty(Col(pays.selectPay("m2", "已付", March(31), "所有", "所有支付方式"), "conid"));
            // This four-argument overload with 所有 and 所有支付类别 returns one row for each contract up
            // to March 31.
            Assert.Equal(new[] { "c-1", "c-2", "c-3" }, Col(pays.selectPay("所有", March(31), "所有", "所有支付类别"), "conid"));
            Assert.Equal(new[] { "c-3" }, Col(pays.selectPay("已付", March(31), "财务处", "专项支付"), "conid"));
            // Quota rows debit 财务处 by 900 for c-3's payment and 办公室 by 500 for c-1's April
            // instalment, both still 计划.
            Ok(quotas.InsQuota("财务处", -900, "c-3", "合同三", ids[1], "付款", "", "计划", "f1", "财务"));
            Ok(quotas.InsQuota("办公室", -500, "c-1", "合同一", ids[3], "付款", "", "计划", "f1", "财务"));
            // The paid list shows the linked quota amount as 900, although the quota was stored as
            // -900.
            Assert.Equal(900.0, Row(pays.selectPay("已付", March(31), "财务处", "专项支付"))["quotamoney"]);
            // In this date range only c-3 comes back; the next call, with a range reaching April
            // 1, finds c-1's planned April instalment.
            Assert.Equal(new[] { "c-3" }, Col(pays.selectPay("所有", March(1), March(31), "所有", "所有支付方式"), "conid"));
            Assert.Equal(new[] { "c-1" }, Col(pays.selectPay("计划", March(1), new DateTime(2024, 4, 1), "办公室", "专项支付"), "conid"));
            // This three-argument list stays empty while c-3's quota is 计划, shows c-3 once that
            // quota is 完成, and the 办公室 department filter then leaves it out.
            Assert.Empty(Col(pays.selectPay("已付", March(31), "所有"), "conid"));
            Ok(quotas.UpdateQuota(Row(quotas.SelectQuota("c-3", "计划"))["id"].ToString(), "完成", ""));
            Assert.Equal(new[] { "c-3" }, Col(pays.selectPay("已付", March(31), "所有"), "conid"));
            Assert.Empty(Col(pays.selectPay("已付", March(31), "办公室"), "conid"));
            Assert.Equal(new[] { "c-1", "c-1" }, Col(pays.select_state("all", "0"), "conid"));
            // select_state filters on funds and state; 零星支付 with 2 finds nothing.
            Assert.Equal(new[] { "c-3" }, Col(pays.select_state("专项支付", "已付"), "conid"));
            Assert.Empty(Col(pays.select_state("零星支付", "2"), "conid"));
        }

        [Fact]
        public void Quotas_carry_a_running_balance_and_are_found_by_payment_state_and_kind()
        {
            CgQuotaDAO quotas = new CgQuotaDAO();
            string first = quotas.InsQuota("办公室", 10000, "", "", "", "年初额度", "", "已分配", "f1", "财务").strTable;
            string second = quotas.InsQuota("办公室", -3000, "c-1", "合同一", "5", "付款", "", "计划", "f1", "财务").strTable;
            string third = quotas.InsQuota("财务处", 2000, "", "", "", "追加", "", "已分配", "f1", "财务").strTable;
            // balance is a running total across every quota row, not per department: 10000, then
            // 10000 − 3000 = 7000, then 7000 + 2000 = 9000 for the 财务处 row. strTable of each
            // insert returns the new id.
            Assert.Equal(new object[] { 10000.0, 7000.0, 9000.0 }, new[] { first, second, third }.Select(id => Row(quotas.SelectQuotaId(id))["balance"]));
            Assert.Equal(new[] { second }, Col(quotas.SelectQuota("c-1", "计划"), "id"));
            // The payment id 5 links the quota to a payment; it is found under 未完成 until
            // UpdateQuota marks it 完成 with the note 已付.
            Assert.Equal(new[] { second }, Col(quotas.SelectQuotaPayId("5", "未完成"), "id"));
            Assert.Empty(Col(quotas.SelectQuotaPayId("5", "完成"), "id"));
            Assert.Equal(1, quotas.UpdateQuota(second, "完成", "已付").rowscount);
            Assert.Equal("已付", Row(quotas.SelectQuotaPayId("5", "完成"))["note"]);
            // 额度增加 returns the positive rows and 额度减少 the negative one, and 已分配 with 办公室 narrows
            // the list to the first row.
            Assert.Equal(new[] { first, third }, Col(quotas.SelectQuota("额度增加", "所有", "所有", Yesterday, Tomorrow), "id"));
            Assert.Equal(new[] { second }, Col(quotas.SelectQuota("额度减少", "所有", "所有", Yesterday, Tomorrow), "id"));
            Assert.Equal(new[] { first }, Col(quotas.SelectQuota("所有", "已分配", "办公室", Yesterday, Tomorrow), "id"));
            // A range that starts tomorrow leaves out every row made today.
            Assert.Empty(Col(quotas.SelectQuota("所有", "所有", "所有", Tomorrow, Tomorrow.AddDays(1)), "id"));
        }

        [Fact]
        public void Quotas_inserted_at_once_by_separate_requests_each_carry_the_balance_forward()
        {
            // Forty inserts of 100 from up to eight threads, each with its own DAO, must leave the
            // last row's balance at 40 × 100 = 4000; any insert that carried forward a balance
            // another had already replaced would show a lower figure.
            Parallel.For(0, 40, new ParallelOptions { MaxDegreeOfParallelism = 8 },
                i => Ok(new CgQuotaDAO().InsQuota("办公室", 100, "", "", "", "追加", "", "已分配", "f1", "财务")));
            Assert.Equal(4000.0, Row(new ls_publicclass().selectLastRow("cg_quota"))["balance"]);
        }

        [Fact]
        public void Financed_departments_are_added_found_and_removed()
        {
            CgFinancedDAO financed = new CgFinancedDAO();
            Ok(financed.InsDepartment("办公室"));
            Ok(financed.InsDepartment("财务处"));
            // selectconn reports in rowscount whether the department is already listed: 1 for 办公室,
            // 0 for one never added.
            Assert.Equal(1, financed.selectconn("办公室").rowscount);
            Assert.Equal(0, financed.selectconn("后勤处").rowscount);
            Assert.Equal(new[] { "办公室", "财务处" }, Col(financed.selectDepartment(), "department"));
            // The delete is by department name and reports through rowsnum.
            Assert.Equal(1, financed.DelDepartment("办公室").rowsnum);
            Assert.Equal(new[] { "财务处" }, Col(financed.selectDepartment(), "department"));
        }
    }
}
