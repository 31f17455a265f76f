/*
 * Tests the contract side of the purchasing data layer: bid agents, tenders, contracts, the
 * pickers that offer items still waiting for a contract, maintenance with its visits, and project
 * acceptance. Each test inserts its own rows through the DAO calls, reads them back through list
 * and filter queries, and checks column values with the Ok, Col and Row helpers imported from
 * CGTests. Several tests work across DAOs, where a check row, a payment state or an acceptance
 * application changes what another list returns. The constructor reinstalls every table first, so
 * a test sees only the rows it made.
 */
using System.Data;
using System.Linq;
using CG.DAL_SQL;
using Xunit;
using static Tests.CGTests;

namespace Tests
{
    // Tenders, contracts, maintenance and acceptance.
    public class CGContractTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each one and no
        /// list below can pick up rows from another test.
        /// </summary>
        public CGContractTests()
        {
            Db.Ready();
            Install();
        }

        [Fact]
        public void Bid_agents_are_kept_and_one_whose_company_or_code_exists_is_refused()
        {
            cg_bidagentDAO agents = new cg_bidagentDAO();
            Ok(agents.insBidagent("甲招标公司", "A01", "张甲", "李联系", "一路1号", "110", "a@x.cn"));
            Ok(agents.insBidagent("乙招标公司", "A02", "张乙", "王联系", "二路2号", "120", "b@x.cn"));
            // A duplicate is reported when either the name or the code is already taken: this call
            // repeats only the name, the next repeats only the code, and the third, with both new,
            // returns no error.
            Assert.Equal("代理公司名称或编码有重复。", agents.selectconn("甲招标公司", "A09").strException);
            Assert.Equal("代理公司名称或编码有重复。", agents.selectconn("丙招标公司", "A02").strException);
            Assert.Null(agents.selectconn("丙招标公司", "A03").strException);
            // The agent's id is read back through the name search so the checks and the update
            // below can leave out or target that exact row.
            string id = Col(agents.selectBidagent("甲招标公司"), "id")[0];
            // Given the row's own id, the check leaves that row out, so its own name and code
            // pass, while taking the other agent's code A02 still fails.
            Assert.Null(agents.selectconn("甲招标公司", "A01", id).strException);
            Assert.NotNull(agents.selectconn("甲招标公司", "A02", id).strException);
            Assert.Equal(1, agents.updateBidagent("甲招标有限公司", "A03", "张甲", "李联系", "一路1号", "110", "a@x.cn", id).rowscount);
            // An empty name lists every agent, and the rename shows up in place of the old company
            // name.
            Assert.Equal(new[] { "乙招标公司", "甲招标有限公司" }, Col(agents.selectBidagent(""), "company"));
            Assert.Equal(1, agents.delBidagent(id).rowscount);
            Assert.Equal(new[] { "乙招标公司" }, Col(agents.selectBidagent(""), "company"));
        }

        [Fact]
        public void Tenders_are_opened_won_and_listed()
        {
            cg_bidlistDAO tenders = new cg_bidlistDAO();
            Ok(tenders.insBidlist("b-1", "公告一", "m1", "甲", "办公室"));
            Ok(tenders.insBidlist("b-2", "公告二", "m1", "甲", "财务处"));
            // The insert takes no state argument, yet both tenders are listed under 编辑, so that is
            // the state a new tender starts in.
            Assert.Equal(new[] { "b-1", "b-2" }, Col(tenders.selectBidlist("m1", "编辑"), "bidid"));
            // Only b-1 gets the full update with agent, notice, winner 丙公司, price 9800, dates and
            // the 完成 state; b-2 changes state alone, and that difference separates the two in the
            // lists below.
            Assert.Equal(1, tenders.updateBidlist("b-1", "甲招标公司", "李联系", "110", "a@x.cn", "公告一", "ZB-1", "", "www", Yesterday, System.DateTime.Today,
                "ZB-1-W", "丙公司", 9800, "", Tomorrow, "m1", "甲", "完成").rowscount);
            // The two-argument overload changes only the state and reports its count in rowsnum,
            // not rowscount.
            Assert.Equal(1, tenders.updateBidlist("b-2", "审核中").rowsnum);
            Assert.Equal(new[] { "b-1" }, Col(tenders.selectBidlist("m1", "完成"), "bidid"));
            // An empty state turns off the state filter, so both tenders come back.
            Assert.Equal(2, Col(tenders.selectBidlist("m1", ""), "bidid").Length);
            DataRow won = Row(tenders.selectBidlist("b-1"));
            // winbidprice is read back as a double, so the expected value is written 9800.0.
            Assert.Equal(new object[] { "丙公司", 9800.0 }, new[] { won["winbider"], won["winbidprice"] });
            // Passing 所有 for manager and department drops both filters, yet b-2, which never got
            // the full update, is still absent.
            Assert.Equal(new[] { "b-1" }, Col(tenders.selectBidM(Yesterday, Tomorrow, "所有", "所有"), "bidid"));
            Assert.Equal(new[] { "b-1" }, Col(tenders.selectBidM(Yesterday, Tomorrow, "m1", "办公室"), "bidid"));
            // The department filter does apply: b-1 was opened for 办公室, so 财务处 finds nothing.
            Assert.Empty(Col(tenders.selectBidM(Yesterday, Tomorrow, "m1", "财务处"), "bidid"));
            Assert.Equal(1, tenders.delBidIouid("b-2").rowscount);
            Assert.Equal(new[] { "b-1" }, Col(tenders.selectBidlist("m1", ""), "bidid"));
        }

        [Fact]
        public void Contracts_are_made_signed_and_listed()
        {
            cg_contractDAO contracts = new cg_contractDAO();
            // c-1 starts in 编辑 and c-2 in 审核通过, the two states the list overloads below tell
            // apart.
            Ok(contracts.insContract("c-1", "打印机合同", 1000, "甲公司", "m1", "甲", "编辑", "办公室"));
            Ok(contracts.insContract("c-2", "复印纸合同", 2000, "乙公司", "m1", "甲", "审核通过", "财务处"));
            Assert.Equal(new[] { "c-1", "c-2" }, Col(contracts.selectContractlist("m1", ""), "conid"));
            Assert.Equal(new[] { "c-1" }, Col(contracts.selectContractlist("m1", "编辑"), "conid"));
            // The one-argument list returns only c-2, the contract inserted as 审核通过; with an
            // explicit empty state both come back.
            Assert.Equal(new[] { "c-2" }, Col(contracts.selectContractlist("m1"), "conid"));
            // This overload records c-2's signing details and moves it to 已签订; the next overload
            // rewrites c-1's company and price and keeps it in 编辑.
            Assert.Equal(1, contracts.updateContract("HT-2", "乙法人", "乙代表", "工行", "6222", "甲", System.DateTime.Now, Tomorrow.AddYears(1), "m1", "甲", "已签订", "c-2").rowscount);
            Assert.Equal(1, contracts.updateContract("打印机合同", "丙公司", "三路", "130", "c@x.cn", "L-3", "", "通过", 1200, "m1", "甲", "编辑", "c-1").rowscount);
            // The lower-case updatecontract changes only the state and reports through rowsnum.
            Assert.Equal(1, contracts.updatecontract("c-1", "审核中").rowsnum);
            DataRow c1 = Row(contracts.selectContract("c-1"));
            // The row shows both writes: company and price from the full update, with the price
            // read as the double 1200.0, and the state from the state-only call.
            Assert.Equal(new object[] { "丙公司", 1200.0, "审核中" }, new[] { c1["company"], c1["price"], c1["state"] });
            Assert.Equal(new[] { "c-1" }, Col(contracts.select_state1("审核中"), "conid"));
            // With empty text filters and 所有 for manager and department both contracts are listed,
            // c-2 before c-1.
            Assert.Equal(new[] { "c-2", "c-1" }, Col(contracts.selectContractM("", "", Yesterday, Tomorrow, "所有", "所有"), "conid"));
            // The two text filters match parts of the title and the company: 复印 is in c-2's title
            // and 乙 in its company name; the department filter 财务处 also fits c-2.
            Assert.Equal(new[] { "c-2" }, Col(contracts.selectContractM("复印", "乙", Yesterday, Tomorrow, "m1", "财务处"), "conid"));
            Assert.Empty(Col(contracts.selectContractM("", "", Yesterday, Tomorrow, "m2", "所有"), "conid"));
            // A 合同 check row for reviewer r1 links c-2 to that reviewer, and the reviewer-side
            // searches below select on that link.
            Ok(new cg_checkDAO().insCheck("合同", "c-2", "r1", "审核人", "1", "", ""));
            Assert.Equal(new[] { "c-2" }, Col(contracts.selectcontract("r1", ""), "conid"));
            // After r1 records 同意, c-2 is still found by title fragment and by company fragment
            // through the two reviewer searches, while the company fragment 丙 finds nothing.
            Assert.Equal(1, new cg_checkDAO().updateCheck("c-2", "r1", "同意", "").rowscount);
            Assert.Equal(new[] { "c-2" }, Col(contracts.selectContract("复印", "", Yesterday, Tomorrow, "r1"), "conid"));
            Assert.Equal(new[] { "c-2" }, Col(contracts.selectContract_check("", "乙", Yesterday, Tomorrow, "r1"), "conid"));
            Assert.Empty(Col(contracts.selectContract_check("", "丙", Yesterday, Tomorrow, "r1"), "conid"));
            // After the delete, a lookup by c-1's id returns no rows.
            Assert.Equal(1, contracts.delContractIouid("c-1").rowscount);
            Assert.Empty(Col(contracts.selectContract("c-1"), "conid"));
        }

        [Fact]
        public void Pickers_leave_out_what_already_has_a_contract_is_paid_or_is_in_acceptance()
        {
            cg_applicationDAO applications = new cg_applicationDAO();
            cg_contractDAO contracts = new cg_contractDAO();
            cg_pmlistDAO projects = new cg_pmlistDAO();
            // Manager m1 gets a 采购 grant over 办公室; m2 gets no grant, and its picker below comes
            // back empty.
            Ok(new cgPermissionDAO().insPermissioncategories("m1", "甲", "1", "采购", "办公室", 0));
            Apply("cg-1", "001", "办公室", "打印机采购");
            Apply("cg-2", "001", "办公室", "复印纸采购");
            // Both applications move to 采购中 under m1 with payment 未付, which makes them candidates
            // for a contract.
            Ok(applications.updateapplication_iouid("cg-1", "采购中", "是", "直采", "否", "否", "未付", "m1", "专项支付"));
            Ok(applications.updateapplication_iouid("cg-2", "采购中", "是", "直采", "否", "否", "未付", "m1", "专项支付"));
            // cg-1 now has a contract, so the application picker offers only cg-2.
            Ok(contracts.insContract("cg-1", "打印机采购", 3000, "甲公司", "m1", "甲", "审核通过", "办公室"));
            Assert.Equal(new[] { "cg-2" }, Col(applications.selectapplication__contractadd("m1")));
            Assert.Empty(Col(applications.selectapplication__contractadd("m2")));
            Ok(new cg_bidlistDAO().insBidlist("b-1", "公告一", "m1", "甲", "办公室"));
            Ok(new cg_bidlistDAO().insBidlist("b-2", "公告二", "m1", "甲", "办公室"));
            // Both tenders are completed, but b-2 gets a contract next, so the tender picker
            // offers only b-1.
            Ok(new cg_bidlistDAO().updateBidlist("b-1", "完成"));
            Ok(new cg_bidlistDAO().updateBidlist("b-2", "完成"));
            Ok(contracts.insContract("b-2", "公告二", 5000, "乙公司", "m1", "甲", "审核通过", "办公室"));
            Assert.Equal(new[] { "b-1" }, Col(new cg_bidlistDAO().selectBidlist_contractadd("m1"), "bidid"));
            // The contract list holds one contract from an application and one from a tender;
            // OrderBy makes the check ignore the query's own order.
            Assert.Equal(new[] { "b-2", "cg-1" }, Col(contracts.selectContractlist("m1"), "conid").OrderBy(s => s));
            // Setting cg-1's payment to 付清 removes its contract from the list and leaves b-2.
            Ok(applications.updateapplication_iouid("cg-1", "", "付清"));
            Assert.Equal(new[] { "b-2" }, Col(contracts.selectContractlist("m1"), "conid"));
            Ok(projects.insPmlist("cg-1", "打印机采购", "实施中", "m1", "甲"));
            Ok(projects.insPmlist("b-2", "公告二", "实施中", "m1", "甲"));
            // An acceptance application for cg-1 removes it from selectPmlist, while
            // selectPmlist_state still lists both projects that are 实施中.
            Ok(new cg_pmcheckDAO().insPmcheckapp("cg-1", "打印机采购", "m1", "甲", "编辑", 3000));
            Assert.Equal(new[] { "b-2" }, Col(projects.selectPmlist("m1", "实施中"), "conid"));
            Assert.Equal(new[] { "b-2", "cg-1" }, Col(projects.selectPmlist_state("m1", "实施中"), "conid").OrderBy(s => s));
        }

        [Fact]
        public void Maintenance_is_recorded_with_its_visits()
        {
            cg_maintenanceDAO maintenance = new cg_maintenanceDAO();
            cg_maintenancedetailsDAO visits = new cg_maintenancedetailsDAO();
            // The end dates are 31 and 366 days from today, because Tomorrow is already one day
            // ahead.
            Ok(maintenance.insMaintenance("cg-1", "打印机采购", "维保一", Tomorrow.AddDays(30), "李", "110", "维保中", "m1", "甲"));
            Ok(maintenance.insMaintenance("cg-2", "复印机采购", "维保二", Tomorrow.AddDays(365), "王", "120", "维保中", "m1", "甲"));
            Assert.Equal(new[] { "cg-1", "cg-2" }, Col(maintenance.selectMaintenance("m1", "维保中")));
            // The third argument is a cut-off: 61 days from today includes cg-1 (31 days) and
            // leaves out cg-2 (366 days).
            Assert.Equal(new[] { "cg-1" }, Col(maintenance.selectMaintenance("m1", "维保中", Tomorrow.AddDays(60))));
            // Setting the state to 结束 takes cg-1 out of the 维保中 list checked two lines down.
            Assert.Equal(1, maintenance.updatemaintenance("cg-1", "维保三", Tomorrow.AddDays(90), "赵", "130", "结束").rowsnum);
            DataRow first = Row(maintenance.selectMaintenance("cg-1"));
            Assert.Equal(new object[] { "维保三", Tomorrow.AddDays(90), "结束" }, new[] { first["maintenancecom"], first["maintenanceenddate"], first["state"] });
            Assert.Equal(new[] { "cg-2" }, Col(maintenance.selectMaintenance("m1", "维保中")));
            Ok(visits.insMaintenancedetails("cg-1", "第一次", "换硒鼓", "", "m1", "甲"));
            Ok(visits.insMaintenancedetails("cg-1", "第二次", "清洁", "", "m1", "甲"));
            // Visits come back newest first, so the second insert is listed before the first.
            Assert.Equal(new[] { "第二次", "第一次" }, Col(visits.selectMaintenancedetails("cg-1"), "title"));
            // Given that order, index 1 is the first visit, and its contents are read back by id.
            string id = Col(visits.selectMaintenancedetails("cg-1"), "id")[1];
            Assert.Equal("换硒鼓", Row(visits.selectMaintenancedetails_id(id))["contents"]);
        }

        [Fact]
        public void A_project_is_carried_out_applied_for_acceptance_and_checked()
        {
            cg_pmlistDAO projects = new cg_pmlistDAO();
            cg_pmdetailsDAO steps = new cg_pmdetailsDAO();
            cg_pmcheckDAO acceptance = new cg_pmcheckDAO();
            // The project insert reports its count through rowsnum.
            Assert.Equal(1, projects.insPmlist("c-1", "打印机合同", "实施中", "m1", "甲").rowsnum);
            Ok(projects.insPmlist("c-2", "复印纸合同", "实施中", "m1", "甲"));
            Assert.Equal(1, projects.updatecontract("c-2", "完成").rowsnum);
            Assert.Equal(new[] { "c-2" }, Col(projects.selectPmlist_state("m1", "完成"), "conid"));
            Ok(steps.insPmdetails("c-1", "到货", "已到货", "", "m1", "甲"));
            Ok(steps.insPmdetails("c-1", "安装", "已安装", "", "m1", "甲"));
            // Steps also come back newest first, so index 1 on the next line is the 到货 step.
            Assert.Equal(new[] { "安装", "到货" }, Col(steps.selectPmdetails("c-1"), "title"));
            Assert.Equal("已到货", Row(steps.selectPmdetails_id(Col(steps.selectPmdetails("c-1"), "id")[1]))["contents"]);
            // strTable of this insert carries the new acceptance application's id, and every later
            // step is keyed on it.
            string id = acceptance.insPmcheckapp("c-1", "打印机合同", "m1", "甲", "编辑", 2800).strTable;
            Assert.Equal(new[] { id }, Col(acceptance.selectPmcheckapp_conid("c-1"), "id"));
            Assert.Equal(1, acceptance.updatepmcheckapp("打印机合同", "验收内容", "a.pdf", "编辑", "m1", "甲", id).rowscount);
            Assert.Equal("验收内容", Row(acceptance.selectPmcheckapp(id))["contents"]);
            // Moving the application to 待验收 takes it out of the by-contract list, which showed it
            // while it was in 编辑.
            Assert.Equal(1, acceptance.updatepmcheckapp(id, "待验收").rowsnum);
            Assert.Empty(Col(acceptance.selectPmcheckapp_conid("c-1"), "id"));
            // The check is made by m2 against the application id; looking it up with
            // selectPmcheckapp returns a checkappid that points back to the application, and the
            // delete at the end removes both rows together.
            Assert.Equal(1, acceptance.insPmcheck(id, "c-1", "打印机合同", "m2", "乙").rowscount);
            string check = Col(acceptance.selectpmcheck("编辑", "m2"), "id")[0];
            Assert.Equal(id, Row(acceptance.selectPmcheckapp(check))["checkappid"]);
            // The check records its file, 合格, today's date and the final amount 2750.
            Assert.Equal(1, acceptance.updatepmcheck("b.pdf", "合格", System.DateTime.Today, check, 2750).rowscount);
            Assert.Equal(new[] { "待验收", "合格" }, Col(acceptance.selectpmcheck_iouid("c-1"), "state"));
            // The one-argument selectpmcheck filters by state, an empty state lists both rows, and
            // with m1 added nothing matches because the check belongs to m2.
            Assert.Equal(new[] { check }, Col(acceptance.selectpmcheck("合格"), "id"));
            Assert.Equal(2, Col(acceptance.selectpmcheck(""), "id").Length);
            Assert.Empty(Col(acceptance.selectpmcheck("合格", "m1"), "id"));
            Assert.Equal(2, acceptance.delPmcheckIouid("c-1").rowscount);
            Assert.Empty(Col(acceptance.selectpmcheck(""), "id"));
        }
    }
}
