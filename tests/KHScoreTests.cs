/*
 * Drives the evaluation workflow end to end against a freshly installed database. Department
 * sheets go in through updateevaluation and peer scores through Addlevaluation. lockevaluationdate
 * then turns them into final weighted and graded rows, which selectEvaluation_staff and
 * selectEvaluation_tongji read back. The constructor reinstalls and loads the sample and period
 * before every test, and Score builds the shared scoring state most tests start from. Locking must
 * come after all scores are in, and unlocking removes the final rows again.
 */
using System.Data;
using System.Linq;
using KH.BLL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// KH evaluations, part 2: scores, lists, grade counts, the submission check and locking. Each
    /// test starts from the sample (items A1..A4 weighted 1, 5, 1, 3 for 办公室, levels 85/70/60/0)
    /// and period 202401 with department ratio 50, over KHTests' staff and install.
    /// </summary>
    public class KHScoreTests
    {
        /// <summary>
        /// Item names in the same order as the score columns in Columns, so position i in either
        /// array is the same item; Import uses them as sheet headers and the lock tests read
        /// results back under them.
        /// </summary>
        private static readonly string[] Items = { "工作态度", "任务完成", "出勤", "工作实绩" };
        /// <summary>
        /// Score columns handed to Addlevaluation together with a score array matched by position:
        /// the first score goes to A1 (weight 1), the second to A2 (weight 5), and so on.
        /// </summary>
        private static readonly string[] Columns = { "A1", "A2", "A3", "A4" };
        private readonly KH_Evaluation evaluation = new KH_Evaluation();

        /// <summary>
        /// xUnit builds a new instance for every test, so this reset, sample load and period setup
        /// run before each test and no test sees another's scores.
        /// </summary>
        public KHScoreTests()
        {
            KHTests.Install();
            Assert.Null(new KH_Install().insexample().strException);
            Assert.Null(evaluation.addevaluationdate("202401", "所有", 50).strException);
        }

        // A department's import as the host reads it from a sheet: table "all", rows accepted.
        private static DataSet Import(params string[][] rows)
        {
            DataSet ds = new DataSet();
            DataTable all = ds.Tables.Add("all");
            foreach (string column in new[] { "人员编号", "姓名", "所属机构", "考核得分", "考核等第" }.Concat(Items))
            {
                all.Columns.Add(column);
            }
            foreach (string[] row in rows)
            {
                all.Rows.Add(row);
            }
            ds.AcceptChanges();
            return ds;
        }

        // 001: department 80/90/70.4/85, peers 101 and 102; 002: department only; 004: peers only;
        // 003 (财务处, no items chosen): nothing.
        private void Score()
        {
            DataSet ds = Import(new[] { "001", "张三", "办公室", "84", "良好", "80", "90", "70.4", "85" },
                new[] { "002", "李四", "办公室", "62", "合格", "60", "65", "70", "55.5" });
            // dsrowscount counts the rows saved; both staff are known in 办公室, so nothing is handed
            // back.
            Assert.Equal(2, evaluation.updateevaluation(ds, "202401", "办公室").dsrowscount);
            // After staff and period come the evaluator, then a score and a grade used for rows
            // without items. Peer rows pass "0" and an empty grade and get their result from the
            // lock. 001 gets two evaluators, so its peer result is an average; 004 gets one.
            evaluation.Addlevaluation(Columns, new double[] { 4, 5, 4, 3 }, "001", "202401", "101", "0", "");
            evaluation.Addlevaluation(Columns, new double[] { 5, 5, 3, 4 }, "001", "202401", "102", "0", "");
            evaluation.Addlevaluation(Columns, new double[] { 5, 5, 5, 5 }, "004", "202401", "101", "0", "");
        }

        private DataRow Final(string staff, string leveler = "0")
        {
            // Single fails the test unless exactly one row matches, so every call also checks that
            // locking wrote one row per staff; "0" reads the final blended row and "2" the
            // peer-only row.
            return evaluation.selectEvaluation_staff(staff, 202401, 202401, leveler).ds.Tables[0].Rows.Cast<DataRow>().Single();
        }

        [Fact]
        public void A_department_import_saves_known_staff_and_hands_back_the_rest()
        {
            DataSet ds = Import(new[] { "001", "张三", "办公室", "84", "良好", "80", "90", "70", "85" },
                new[] { "009", "无名", "办公室", "70", "良好", "70", "70", "70", "70" },
                new[] { "002", "李四", "办公室", "62", "合格", "60", "65", "70", "55.5" });
            LS.Model.datasetinfo result = evaluation.updateevaluation(ds, "202401", "办公室");
            Assert.Null(result.strException);
            // Only 001 and 002 are saved; 009 is not in the staff table, so it comes back in the
            // result table instead of being written.
            Assert.Equal(2, result.dsrowscount);
            Assert.Equal(new[] { "009" }, KHTests.Column(result.ds.Tables[0], "人员编号"));
            DataTable saved = evaluation.selectEvaluation("202401", "办公室", "1").ds.Tables[0];
            Assert.Equal(new[] { "001", "002" }, KHTests.Column(saved, "人员编号"));
            // Fractional values such as 55.5 are stored without rounding.
            Assert.Equal(new[] { "85", "55.5" }, KHTests.Column(saved, "工作实绩"));

            DataSet wrong = Import();
            // Dropping one item column makes the sheet's items differ from the configured ones,
            // and the import reports this message.
            wrong.Tables[0].Columns.Remove("出勤");
            Assert.Equal("导入项目与系统设定不一致。", evaluation.updateevaluation(wrong, "202401", "办公室").strException);
        }

        [Fact]
        public void An_evaluators_second_scores_update_the_first()
        {
            evaluation.Addlevaluation(Columns, new double[] { 3, 3, 3, 3 }, "001", "202401", "101", "0", "");
            evaluation.Addlevaluation(Columns, new double[] { 4, 4, 4, 4 }, "002", "202401", "101", "0", "");
            // rowsnum 1 is the update of the existing row for 001, this period and evaluator 101;
            // the query below shows no third row was added.
            Assert.Equal(1, evaluation.Addlevaluation(Columns, new double[] { 4, 5, 4, 3 }, "001", "202401", "101", "0", "").rowsnum);
            DataTable rows = evaluation.selectEvaluation("", "办公室", 202401, 202401, "101").ds.Tables[0];
            Assert.Equal(new[] { "001", "002" }, KHTests.Column(rows, "人员编号"));
            // Scores come back as doubles, and the staff name is joined in from the staff table
            // although Addlevaluation never received it.
            Assert.Equal(new object[] { 4.0, 5.0, 4.0, 3.0 }, Items.Select(i => rows.Rows[0][i]));
            Assert.Equal("张三", rows.Rows[0]["姓名"]);
        }

        [Fact]
        public void Lists_filter_by_staff_department_and_evaluator_and_page_newest_first()
        {
            Score();
            // Paged: 办公室, any evaluator: 001/1, 002/1, 001/101, 001/102, 004/101 (ids 1..5).
            LS.Model.datasetinfo page = evaluation.selectEvaluation(2, 1, "", "办公室", 202401, 202401, "");
            // dsrowscount is the total over all pages, not the rows on this page.
            Assert.Equal(5, page.dsrowscount);
            Assert.Equal(new[] { "5", "4" }, KHTests.Column(page.ds.Tables[0], "id"));
            Assert.Equal(new[] { "3", "2" }, KHTests.Column(evaluation.selectEvaluation(2, 2, "", "办公室", 202401, 202401, "").ds.Tables[0], "id"));
            // Page 9 lies past the end, and the query answers with the last page (id 1) instead of
            // an empty table.
            Assert.Equal(new[] { "1" }, KHTests.Column(evaluation.selectEvaluation(2, 9, "", "办公室", 202401, 202401, "").ds.Tables[0], "id"));
            Assert.Contains("任务完成", page.ds.Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("分页异常。", evaluation.selectEvaluation(0, 1, "", "办公室", 202401, 202401, "").strException);

            // The name fragment matches 001, whose three rows (department plus two peers) are
            // counted across all departments.
            Assert.Equal(3, evaluation.selectEvaluation(10, 1, "张", "所有", 202401, 202401, "").dsrowscount);
            // Evaluator "-1" leaves out the department rows from evaluator "1" and keeps only peer
            // rows: 001 twice and 004 once.
            Assert.Equal(new[] { "001", "001", "004" }, KHTests.Column(evaluation.selectEvaluation("", "所有", 202401, 202401, "-1").ds.Tables[0], "人员编号"));
            Assert.Equal(new[] { "002" }, KHTests.Column(evaluation.selectEvaluation("002", "办公室", 202401, 202401, "1").ds.Tables[0], "人员编号"));
            // A range holding no period returns an empty table, not an error.
            Assert.Empty(evaluation.selectEvaluation("", "所有", 202402, 202412, "").ds.Tables[0].Rows);
        }

        [Fact]
        public void Departments_without_scores_are_named_until_they_submit()
        {
            Score();
            // Only 财务处 is reported, because 办公室 already has rows. The report comes back in
            // strFail, not strException.
            Assert.Equal("202401周期，未提交数据的机构有：财务处。", evaluation.distinctdepartlist("202401").strFail);
            // A row from evaluator "1" with no items and a direct score of 75 counts as the
            // department's submission.
            evaluation.Addlevaluation(new string[0], new double[0], "003", "202401", "1", "75", "良好");
            Assert.Equal("202401周期，所有机构都已经提交数据。", evaluation.distinctdepartlist("202401").strFail);
        }

        [Fact]
        public void Locking_weighs_department_and_peer_scores_grades_them_and_unlocking_reopens()
        {
            Score();
            Assert.Null(evaluation.lockevaluationdate(202401, "锁").strException);
            // 001 peers: averages 4.5 5 3.5 3.5, x20 = 90 100 70 70, weighted (1,5,1,3) = 87.
            DataRow peers = Final("001", "2");
            // 87 is at or above the 85 level, hence 优秀.
            Assert.Equal(new object[] { 87.0, "优秀" }, new[] { peers["考核得分"], peers["考核等第"] });
            // Blended 50/50 with the department's 80 90 70.4 85: 85 95 70.2 77.5, weighted 86.27.
            DataRow final = Final("001");
            // 86.27 also reaches 85; 出勤 holds the blended 70.2, so final rows store each blended
            // item, not just the total.
            Assert.Equal(new object[] { 86.27, "优秀", 70.2 }, new[] { final["考核得分"], final["考核等第"], final["出勤"] });
            // Department only: its scores as they are; peers only: 5s are 100; nothing: -1, 无等级.
            Assert.Equal(new object[] { 62.0, "合格", 55.5 }, new[] { Final("002")["考核得分"], Final("002")["考核等第"], Final("002")["工作实绩"] });
            Assert.Equal(new object[] { 100.0, "优秀" }, new[] { Final("004")["考核得分"], Final("004")["考核等第"] });
            Assert.Equal(new object[] { -1.0, "无等级" }, new[] { Final("003")["考核得分"], Final("003")["考核等第"] });
            // Locked periods are listed under "锁".
            Assert.Equal(new[] { "202401" }, KHTests.Column(evaluation.selectevaluationdate_lock("锁").ds.Tables[0], "evaluationdate"));

            // Grade counts over all departments at level "0": 001 and 004 are 优秀, 002 合格, 003 无等级.
            DataTable counts = evaluation.selectEvaluation_tongji("", "所有", 202401, 202401, "0").ds.Tables["tongji"];
            Assert.Equal(new[] { "2", "1", "1" }, new[] { "优秀", "合格", "无等级" }.Select(g => counts.Rows[0][g].ToString()));
            // The per-staff overload counts only 001's single final row.
            DataTable own = evaluation.selectEvaluation_tongji("001", 202401, 202401, "0").ds.Tables["tongji"];
            Assert.Equal("1", own.Rows[0]["优秀"].ToString());

            Assert.Null(evaluation.lockevaluationdate(202401, "未锁").strException);
            // Unlocking deletes the final rows, so Final would fail here; the sample's period and
            // this one are now both listed as unlocked.
            Assert.Empty(evaluation.selectEvaluation_staff("001", 202401, 202401, "0").ds.Tables[0].Rows);
            Assert.Equal(2, evaluation.selectevaluationdate_lock("未锁").ds.Tables[0].Rows.Count);
        }

        [Fact]
        public void Fractional_peer_scores_lock_in_both_peer_branches()
        {
            // 001 gets department scores plus one peer, while 004 below has peers only, so both
            // peer branches of the lock run.
            Assert.Equal(1, evaluation.updateevaluation(Import(new[] { "001", "张三", "办公室", "84", "良好", "80", "90", "70.4", "85" }), "202401", "办公室").dsrowscount);
            evaluation.Addlevaluation(Columns, new double[] { 4.5, 5, 4, 3 }, "001", "202401", "101", "0", "");
            // 004 weighs to 78, between 70 and 85, so 良好; its 工作态度 of 90 is 4.5 × 20, so
            // fractional peer scores are scaled without rounding.
            evaluation.Addlevaluation(Columns, new double[] { 4.5, 4, 4, 3.5 }, "004", "202401", "101", "0", "");
            Assert.Null(evaluation.lockevaluationdate(202401, "锁").strException);
            // 001: peers x20 = 90 100 80 60, blended with 80 90 70.4 85 = 85 95 75.2 72.5, weighted 85.27.
            Assert.Equal(new object[] { 85.27, "优秀" }, new[] { Final("001")["考核得分"], Final("001")["考核等第"] });
            // 004, peers only: 90 80 80 70, weighted 78.
            Assert.Equal(new object[] { 78.0, "良好", 90.0 }, new[] { Final("004")["考核得分"], Final("004")["考核等第"], Final("004")["工作态度"] });
        }

        [Fact]
        public void A_score_below_every_level_gets_no_grade_rather_than_an_earlier_one()
        {
            // Removing the 0 level leaves 85, 70 and 60, so scores under 60 match no level.
            Assert.Equal(1, new KH_Level().delevel("不合格").rowsnum);
            // 001's department row carries all 10s and an empty grade.
            Assert.Equal(1, evaluation.updateevaluation(Import(new[] { "001", "张三", "办公室", "10", "", "10", "10", "10", "10" }), "202401", "办公室").dsrowscount);
            foreach (string staff in new[] { "001", "002" })
            {
                evaluation.Addlevaluation(Columns, new double[] { 5, 5, 5, 5 }, staff, "202401", "101", "0", "");
            }
            // 004 gets 2s, which scale to 40.
            evaluation.Addlevaluation(Columns, new double[] { 2, 2, 2, 2 }, "004", "202401", "101", "0", "");
            Assert.Null(evaluation.lockevaluationdate(202401, "锁").strException);
            // 001: peers 100 (优秀), blended with the department's 10s = 55; 002: 100; 004: 40.
            Assert.Equal("优秀", Final("001", "2")["考核等第"]);
            // 001's peer row was graded 优秀, yet its final 55 gets an empty grade, so no grade
            // carries over from the peer computation.
            Assert.Equal(new object[] { 55.0, "" }, new[] { Final("001")["考核得分"], Final("001")["考核等第"] });
            Assert.Equal("优秀", Final("002")["考核等第"]);
            // 40 also matches no level and gets an empty grade, unlike the 无等级 given to staff with
            // no scores at all.
            Assert.Equal(new object[] { 40.0, "" }, new[] { Final("004")["考核得分"], Final("004")["考核等第"] });
        }
    }
}
