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

        // KQ: its tables and settings row, then network attendance switched on.
        Console.WriteLine("KQ install: " + (new KQ.BLL.KQ_Install().createTable_KQ().strException ?? "ok"));
        KQ.BLL.KQ_System kq = new KQ.BLL.KQ_System();
        kq.upNetatt("T");
        Console.WriteLine("KQ items: " + new KQ.BLL.KQ_ProjectB().selectFieldList().ds.Tables[0].Rows.Count);
    }
}
