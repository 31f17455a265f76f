/*
 * Exercises the questionnaire module through its business classes: titles, their questions, the
 * answers, the daily open windows and the install that creates their tables. xUnit builds a new
 * instance for every test, so the constructor installs again before each one. As the install test
 * shows, that leaves no titles or answers behind. Survey and Answered build the fixtures the tests
 * share. Results are read from the returned DataSet or from its strException, rowsnum and
 * rowscount fields, where a null strException means the call succeeded.
 */
using System;
using System.Data;
using System.Linq;
using DC.BLL;
using LS.DAL_SQL;
using Xunit;

namespace Tests
{
    public class DCTests
    {
        /// <summary>
        /// Like the rest of the instance, these are fresh for each test. Questions go through
        /// DC_Project and answers through DC_List.
        /// </summary>
        private readonly DC_Title titles = new DC_Title();
        private readonly DC_Project questions = new DC_Project();
        private readonly DC_List answers = new DC_List();

        public DCTests()
        {
            Db.Ready();
            // Installing here rather than once per class gives every test empty tables, so the
            // counts and column letters asserted below start from nothing.
            Assert.Null(new DC_Install().createTable_DC().strException);
        }

        /// <summary>
        /// Returns the cell values as strings in the table's row order, so assertions on the result
        /// also check order. A DBNull cell reads as "".
        /// </summary>
        private static string[] Column(DataTable table, string column) => table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();

        // A questionnaire of that year, found again by its title and dates.
        private string Survey(string title, string range, int year = 2024)
        {
            // The end carries a time of 18:00 and selectTitle matches the dates exactly: in the
            // lookup test, searching with midnight on 31 March finds nothing.
            DateTime start = new DateTime(year, 3, 1), end = new DateTime(year, 3, 31, 18, 0, 0);
            Assert.Null(titles.Addtitle(title, "说明", start, end, range).strException);
            // Reads the first match, so titles must differ within one test; if no row matches, the
            // test fails here.
            return titles.selectTitle(title, start, end).ds.Tables[0].Rows[0]["id"].ToString();
        }

        // A questionnaire with the questions 部门 (A0) and 满意度 (A1), answered by 001 and 002.
        private string Answered(string range)
        {
            // Putting the range into the title keeps the two questionnaires a test may build under
            // different titles, so Survey's lookup returns the right id.
            string dcid = Survey("满意度调查" + range, range);
            // The arguments are the questionnaire id, question name, two flags, kind, items joined
            // by |, a note and the order. The first question gets column A0 and the next A1.
            Assert.Null(questions.insProject(dcid, "部门", "是", "否", "单选", "办公室|财务处", "", 1).strException);
            Assert.Null(questions.insProject(dcid, "满意度", "是", "否", "单选", "满意|不满意", "", 2).strException);
            // Column names and values pair by position, so A0 gets the department and A1 the
            // rating.
            Assert.Null(answers.insList(dcid, "001", "张三", new[] { "A0", "A1" }, new[] { "办公室", "满意" }).strException);
            Assert.Null(answers.insList(dcid, "002", "李四", new[] { "A0", "A1" }, new[] { "财务处", "满意" }).strException);
            return dcid;
        }

        [Fact]
        public void Install_makes_each_table_and_again_replaces_them()
        {
            ls_publicclass pub = new ls_publicclass();
            Answered("内部");
            Assert.Null(new DC_Install().createTable_DC().strException);
            // After a second install every table is present again (rowsnum 1), yet the
            // questionnaire made just before it is gone.
            foreach (string table in new[] { "dc_list", "dc_title", "dc_runtime", "dc_t1", "dc_t2", "dc_project" })
            {
                Assert.Equal(1, pub.selectTable(table).rowsnum);
            }
            Assert.Empty(titles.selectTitle().ds.Tables[0].Rows);
            Assert.Equal(0, pub.rowscount("1=1", "dc_list").rowscount);
            // The rank row is counted once, so installing again does not add it twice.
            Assert.Equal(1, pub.rowscount("[rank]='问卷管理员'", "ls_managerrank").rowscount);
        }

        [Fact]
        public void A_questionnaire_is_added_edited_and_deleted_with_all_it_holds()
        {
            string kept = Answered("内部");
            string dcid = Answered("公开");
            Assert.Equal("关闭", titles.selectTitle_id(dcid).ds.Tables[0].Rows[0]["state"]);
            // This form rewrites the title, remarks, dates, state and range of one id and reports
            // one changed row. The two-argument form below changes only the state.
            Assert.Equal(1, titles.EditTitle("年度调查", "新说明", new DateTime(2024, 4, 1), new DateTime(2024, 4, 30), "关闭", "内部", dcid).rowsnum);
            DataRow row = titles.selectTitle_id(dcid).ds.Tables[0].Rows[0];
            Assert.Equal(new object[] { "年度调查", "新说明", new DateTime(2024, 4, 1), "内部" }, new[] { row["title"], row["remarks"], row["datestart"], row["range"] });
            Assert.Equal(1, titles.EditTitle("开启", dcid).rowsnum);
            Assert.Equal("年度调查", titles.selectTitle("开启", "内部").ds.Tables[0].Rows[0]["title"]);
            // An open window is added so the delete can be shown to remove it too.
            Assert.Null(new DC_Runtime().insRuntime(dcid, "08:00:00", "12:00:00").strException);
            Assert.Null(titles.delTitle(dcid).strException);
            // Only the other questionnaire survives and keeps its two answers. The deleted one's
            // windows, questions and answers are all gone.
            Assert.Equal(new[] { kept }, Column(titles.selectTitle().ds.Tables[0], "id"));
            Assert.Empty(new DC_Runtime().select_dcid(dcid).ds.Tables[0].Rows);
            Assert.Empty(questions.selectProject(dcid).ds.Tables[0].Rows);
            Assert.Equal(0, answers.rowscount(dcid).rowscount);
            Assert.Equal(2, answers.rowscount(kept).rowscount);
        }

        [Fact]
        public void Questionnaires_are_found_by_title_state_range_year_and_id()
        {
            string a = Survey("甲", "内部", 2023), b = Survey("乙", "公开"), c = Survey("丙", "公开");
            // Both b and a are opened, but a is 内部 and of 2023, so only b is both open and 公开.
            titles.EditTitle("开启", b);
            titles.EditTitle("开启", a);
            Assert.Equal(3, titles.selectTitle().ds.Tables[0].Rows.Count);
            Assert.Equal(new[] { "2024", "2023" }, Column(titles.selectTitleyear().ds.Tables[0], "year"));
            Assert.Equal(new[] { b }, Column(titles.selectTitle("开启", "公开").ds.Tables[0], "id"));
            Assert.Equal("丙", titles.selectTitle_id(c).ds.Tables[0].Rows[0]["title"]);
            // Both are of 2024 and come back in reverse order of adding.
            Assert.Equal(new[] { c, b }, Column(titles.selectTitle_year("2024").ds.Tables[0], "id"));
            // selectTitle01 takes a state and a month. b runs through March 2024, so "2024-03"
            // finds it and "2024-04" finds nothing; a is open too but lies in 2023.
            Assert.Equal(new[] { b }, Column(titles.selectTitle01("开启", "2024-03").ds.Tables[0], "id"));
            Assert.Empty(titles.selectTitle01("开启", "2024-04").ds.Tables[0].Rows);
            Assert.Empty(titles.selectTitle("甲", new DateTime(2023, 3, 1), new DateTime(2023, 3, 31)).ds.Tables[0].Rows);
        }

        [Fact]
        public void Questions_take_free_answer_columns_and_are_edited_and_deleted()
        {
            string dcid = Answered("内部");
            Assert.Null(questions.insProject(dcid, "建议", "否", "否", "文本", "", "", 3).strException);
            Assert.Single(questions.selectProject(dcid, "满意度").ds.Tables[0].Rows);
            Assert.Empty(questions.selectProject(dcid, "其他").ds.Tables[0].Rows);
            // The list is sorted by order, so ids holds 部门, 满意度 and 建议 in that sequence.
            string[] ids = Column(questions.selectProject(dcid).ds.Tables[0], "id");
            // Renames 满意度 and changes its flags, kind, items and note; its column stays A1.
            Assert.Equal(1, questions.updateField(ids[1], "总体满意度", "否", "是", "多选", "很满意|满意", "备注").rowsnum);
            // Moves 建议 to order 0, ahead of the others. This gives the list below: 建议 in A2, 部门 in
            // A0, 总体满意度 in A1.
            Assert.Equal(1, questions.updateField(0, ids[2]).rowsnum);
            DataTable list = questions.selectProject(dcid).ds.Tables[0];
            Assert.Equal(new[] { "建议", "部门", "总体满意度" }, Column(list, "projectname"));
            Assert.Equal(new[] { "A2", "A0", "A1" }, Column(list, "columnname"));
            Assert.Equal("很满意|满意", list.Rows[2]["Items"]);
            Assert.Equal(1, questions.delField(ids[0]).rowsnum);
            // Deleting 部门 empties its column A0 in both answer rows.
            Assert.Equal(new[] { "", "" }, Column(answers.selectList(dcid).ds.Tables[0], "A0"));
            Assert.Null(questions.insProject(dcid, "工龄", "否", "否", "文本", "", "", 4).strException);
            // The freed A0 goes to the next question, so the lowest free column is reused.
            Assert.Equal("A0", questions.selectProject(dcid, "工龄").ds.Tables[0].Rows[0]["columnname"]);
        }

        [Fact]
        public void A_questionnaire_holds_up_to_101_questions_each_in_its_own_column()
        {
            string dcid = Survey("长问卷", "内部");
            for (int i = 0; i < 101; i++)
            {
                Assert.Null(questions.insProject(dcid, "问题" + i, "否", "否", "文本", "", "", i).strException);
            }
            Assert.Equal(101, Column(questions.selectProject(dcid).ds.Tables[0], "columnname").Distinct().Count(c => c.StartsWith("A")));
            // The 102nd question is refused with this message.
            Assert.Equal("已达最大数量，不能再添加。", questions.insProject(dcid, "问题101", "否", "否", "文本", "", "", 101).strException);
            Assert.Null(answers.insList(dcid, "001", "张三", new[] { "A50", "A100" }, new[] { "第51题", "第101题" }).strException);
            // Given a staff id, selectList names the columns after the questions, so A100's answer
            // shows under 问题100.
            Assert.Equal("第101题", answers.selectList(dcid, "001").ds.Tables[0].Rows[0]["问题100"]);
        }

        [Fact]
        public void Open_windows_are_added_listed_in_order_and_deleted()
        {
            string dcid = Survey("开放时间", "内部");
            DC_Runtime runtime = new DC_Runtime();
            Assert.Equal(1, runtime.insRuntime(dcid, "14:00", "17:30").rowsnum);
            Assert.Equal(1, runtime.insRuntime(dcid, "8:30", "11:00").rowsnum);
            // A time such as 25:70 is refused with this message instead of being stored.
            Assert.Equal("插入时间段异常。", runtime.insRuntime(dcid, "25:70", "26:00").strException);
            DataTable windows = runtime.select_dcid(dcid).ds.Tables[0];
            // Windows come back sorted by start time, not by order of adding, with start and end
            // as TimeSpan.
            Assert.Equal(new[] { new TimeSpan(8, 30, 0), new TimeSpan(14, 0, 0) }, windows.Rows.Cast<DataRow>().Select(r => (TimeSpan)r["datestar"]));
            Assert.Equal(1, runtime.del_id(windows.Rows[0]["id"].ToString()).rowsnum);
            Assert.Equal(new[] { new TimeSpan(17, 30, 0) }, runtime.select_dcid(dcid).ds.Tables[0].Rows.Cast<DataRow>().Select(r => (TimeSpan)r["dateend"]));
        }

        [Fact]
        public void A_second_answer_by_the_same_person_replaces_the_first()
        {
            string dcid = Answered("内部");
            // Only A1 is given. The rows stay at two and A0 keeps 办公室, so a repeat answer updates
            // the given columns of the existing row.
            Assert.Equal(1, answers.insList(dcid, "001", "张三", new[] { "A1" }, new[] { "不满意" }).rowsnum);
            DataTable list = answers.selectList(dcid).ds.Tables[0];
            Assert.Equal(new[] { "001", "002" }, Column(list, "staffid").OrderBy(s => s));
            DataRow row = answers.selectList_staff(dcid, "001").ds.Tables[0].Rows[0];
            Assert.Equal(new object[] { "办公室", "不满意" }, new[] { row["A0"], row["A1"] });
        }

        [Fact]
        public void One_sees_ones_own_answers_under_the_question_names()
        {
            string dcid = Answered("内部");
            DataRow raw = answers.selectList_staff(dcid, "002").ds.Tables[0].Rows[0];
            Assert.Equal(new object[] { "李四", "财务处", "满意" }, new[] { raw["staff"], raw["A0"], raw["A1"] });
            DataTable turned = answers.selectList_staff1(dcid, "002").ds.Tables[0];
            // selectList_staff1 turns the single answer row into one row per question: name,
            // answer, order.
            Assert.Equal(new[] { "部门|财务处|1", "满意度|满意|2" }, turned.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1] + "|" + r[2]));
            DataTable named = answers.selectList(dcid, "002").ds.Tables[0];
            // For the export form, A0 and A1 are swapped for the question names.
            Assert.Equal(new[] { "序号", "人员编号", "人员姓名", "部门", "满意度" }, named.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("财务处", named.Rows[0]["部门"]);
        }

        [Fact]
        public void Results_are_counted_exported_and_a_public_one_hides_who_answered()
        {
            string dcid = Answered("内部"), open = Answered("公开");
            // 003 answers only the public questionnaire, which gives it three answers.
            answers.insList(open, "003", "王五", new[] { "A0", "A1" }, new[] { "办公室", "不满意" });
            Assert.Equal(2, answers.selectList(dcid).ds.Tables[0].Rows.Count);
            Assert.Equal(3, answers.rowscount(open).rowscount);
            // 001 and 002 chose 满意 for A1 and 003 did not, so two rows match.
            Assert.Equal(2, answers.selectList_project(open, "A1", "满意").ds.Tables[0].Rows.Count);
            DateTime today = DateTime.Today;
            // Answers carry their submission time, so today to tomorrow holds them and tomorrow to
            // the day after holds none.
            DataTable inner = answers.selectList(dcid, today, today.AddDays(1)).ds.Tables[0];
            Assert.Equal(new[] { "人员编号", "人员姓名", "提交时间", "部门", "满意度" }, inner.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "001", "002" }, Column(inner, "人员编号"));
            DataTable outer = answers.selectList(open, today, today.AddDays(1)).ds.Tables[0];
            // For a 公开 questionnaire the export drops 人员编号 and 人员姓名 and keeps the submission time
            // and the answers.
            Assert.Equal(new[] { "提交时间", "部门", "满意度" }, outer.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "办公室", "财务处", "办公室" }, Column(outer, "部门"));
            Assert.Empty(answers.selectList(dcid, today.AddDays(1), today.AddDays(2)).ds.Tables[0].Rows);
            Assert.Equal("查询问卷项目异常", answers.selectList("999", today, today.AddDays(1)).strException);
        }
    }
}
