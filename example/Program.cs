// The host's part, in short: a new database with the core's tables and the host's rows, then
// each module installed through its own calls and one of its jobs run.
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

class Program
{
    static void Run(string sql)
    {
        using (SqlConnection connection = new SqlConnection("Data Source=backend-example.db"))
        {
            SqlCommand command = connection.CreateCommand();
            command.CommandText = sql;
            connection.Open();
            command.ExecuteNonQuery();
        }
    }

    static void Main()
    {
        File.Delete("backend-example.db");
        Run(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ls_tables.sql")));
        Run("INSERT INTO ls_department(department) VALUES ('办公室'),('财务处')");
        Run("INSERT INTO ls_staff([人员编号],[姓名],[所属机构],[电话]) VALUES ('001','张三','办公室','13800000001'),('002','李四','财务处','13800000002')");

        // CG: its tables and the two it uses but does not install (cg_tables.sql), then a purchase
        // application with two items.
        CG.DAL_SQL.cg_install cg = new CG.DAL_SQL.cg_install();
        foreach (var create in typeof(CG.DAL_SQL.cg_install).GetMethods())
        {
            if (create.ReturnType == typeof(LS.Model.transitinfo))
            {
                create.Invoke(cg, null);
            }
        }
        Run(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cg_tables.sql")));
        new CG.DAL_SQL.cg_applicationDAO().insapplication("001", "张三", "办公室", "打印机采购", "", "cg-1");
        new CG.DAL_SQL.cg_applistDAO().insapplist("cg-1", "打印机", 2, 1500, "台", 3000, "办公室");
        new CG.DAL_SQL.cg_applistDAO().insapplist("cg-1", "硒鼓", 4, 200, "个", 800, "办公室");
        foreach (DataRow row in new CG.DAL_SQL.cg_applistDAO().selectApplist("cg-1").ds.Tables[0].Rows)
        {
            Console.WriteLine("CG item: " + row["project"] + " x" + row["number"] + " = " + row["total"]);
        }

        // DC: its tables, then a questionnaire with one question, answered by 张三.
        new DC.BLL.DC_Install().createTable_DC();
        DateTime start = new DateTime(2024, 3, 1), end = new DateTime(2024, 3, 31);
        new DC.BLL.DC_Title().Addtitle("满意度调查", "", start, end, "内部");
        string dcid = new DC.BLL.DC_Title().selectTitle("满意度调查", start, end).ds.Tables[0].Rows[0]["id"].ToString();
        new DC.BLL.DC_Project().insProject(dcid, "对食堂是否满意", "是", "否", "单选", "满意|不满意", "", 1);
        new DC.BLL.DC_List().insList(dcid, "001", "张三", new[] { "A0" }, new[] { "满意" });
        foreach (DataRow row in new DC.BLL.DC_List().selectList_staff1(dcid, "001").ds.Tables[0].Rows)
        {
            Console.WriteLine("DC answer: " + row[0] + " = " + row[1]);
        }

        // GZ: its tables, then the sample projects, the office's items and two wage rows for today.
        GZ.BLL.GZ_Install gz = new GZ.BLL.GZ_Install();
        Console.WriteLine("GZ install: " + (gz.createTable_GZ().strException ?? "done") + ", example: " + (gz.insexample().strException ?? "done"));
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        foreach (DataRow row in new GZ.BLL.GZ_Wage().selectWage("工资", "", "办公室", today, today).ds.Tables[0].Rows)
        {
            if (row["姓名"].ToString() != "")
            {
                Console.WriteLine("GZ wage: " + row["姓名"] + " 应发工资 " + row["应发工资"] + ", 实发工资 " + row["实发工资"]);
            }
        }

        // KH: its tables and sample (items weighted for 办公室, levels, last month's period).
        KH.BLL.KH_Install kh = new KH.BLL.KH_Install();
        Console.WriteLine("KH install: " + (kh.createTable_KH().strException ?? "ok") + ", sample: " + (kh.insexample().strException ?? "ok"));
        // Last month scored: 办公室's department score for 张三 and one colleague's, then locked.
        int period = int.Parse(DateTime.Now.AddMonths(-1).ToString("yyyyMM"));
        string[] items = { "A1", "A2", "A3", "A4" };
        KH.BLL.KH_Evaluation evaluation = new KH.BLL.KH_Evaluation();
        evaluation.Addlevaluation(items, new double[] { 80, 90, 70, 85 }, "001", period.ToString(), "1", "84", "良好");
        evaluation.Addlevaluation(items, new double[] { 4, 5, 4, 3 }, "001", period.ToString(), "002", "0", "");
        evaluation.lockevaluationdate(period, "锁");
        DataRow final = evaluation.selectEvaluation_staff("001", period, period, "0").ds.Tables[0].Rows[0];
        Console.WriteLine("KH " + period + " locked: " + final["姓名"] + " " + final["考核得分"] + " " + final["考核等第"]);

        // KQ: its tables and settings row, network attendance switched on with one shift, the
        // office's IP range and yesterday as rest day, then the logins since the last update (two
        // days ago) turned into clock records and daily sheet rows.
        Console.WriteLine("KQ install: " + (new KQ.BLL.KQ_Install().createTable_KQ().strException ?? "ok"));
        KQ.BLL.KQ_System kq = new KQ.BLL.KQ_System();
        kq.upNetatt("T");
        kq.insattregulation("全天", "08:30", "17:30", "07:00", "20:00", 30, 30, 1m);
        kq.insIP("192.168.1.1", "192.168.1.254");
        kq.upRest(DateTime.Today.AddDays(-1).DayOfWeek.ToString());
        string from = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd");
        Run("INSERT INTO ls_stafflog([人员编号],[姓名],[所属机构],[登录时间],[登录IP]) VALUES ('001','张三','办公室','" + from + " 08:40:00','192.168.1.20'),('001','张三','办公室','" + from + " 17:35:00','192.168.1.20')");
        new KQ.DAL_SQL.kq_infoDAO().upDate(from);
        Console.WriteLine("KQ generation: " + (new KQ.BLL.KQ_Attendancedetails().upData().strException ?? "ok"));
        foreach (DataRow row in new KQ.BLL.KQ_Attendancelist().selectAttendance("", "所有", from, today).ds.Tables[0].Rows)
        {
            if (row["摘要"].ToString() != "")
            {
                Console.WriteLine("KQ " + row["起始日期"] + " " + row["姓名"] + ": " + row["摘要"] + ", present " + row["实到天数"] + ", absent " + row["未到天数"] + ", late " + row["迟到次数"]);
            }
        }
    }
}
