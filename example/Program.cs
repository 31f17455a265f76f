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

        // CG: its tables, then a purchase application with two items.
        CG.DAL_SQL.cg_install cg = new CG.DAL_SQL.cg_install();
        foreach (var create in typeof(CG.DAL_SQL.cg_install).GetMethods())
        {
            if (create.ReturnType == typeof(LS.Model.transitinfo))
            {
                create.Invoke(cg, null);
            }
        }
        new CG.DAL_SQL.cg_applicationDAO().insapplication("001", "张三", "办公室", "打印机采购", "", "cg-1");
        new CG.DAL_SQL.cg_applistDAO().insapplist("cg-1", "打印机", 2, 1500, "台", 3000, "办公室");
        new CG.DAL_SQL.cg_applistDAO().insapplist("cg-1", "硒鼓", 4, 200, "个", 800, "办公室");
        foreach (DataRow row in new CG.DAL_SQL.cg_applistDAO().selectApplist("cg-1").ds.Tables[0].Rows)
        {
            Console.WriteLine("CG item: " + row["project"] + " x" + row["number"] + " = " + row["total"]);
        }

        // KQ: its tables and settings row, network attendance switched on with one shift, the
        // office's IP range and yesterday as rest day, then the logins since the last update (two
        // days ago) turned into clock records and daily sheet rows.
        Console.WriteLine("KQ install: " + (new KQ.BLL.KQ_Install().createTable_KQ().strException ?? "ok"));
        KQ.BLL.KQ_System kq = new KQ.BLL.KQ_System();
        kq.upNetatt("T");
        kq.insattregulation("全天", "08:30", "17:30", "07:00", "20:00", 30, 30, 1m);
        kq.insIP("192.168.1.1", "192.168.1.254");
        kq.upRest(DateTime.Today.AddDays(-1).DayOfWeek.ToString());
        string from = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"), today = DateTime.Today.ToString("yyyy-MM-dd");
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
