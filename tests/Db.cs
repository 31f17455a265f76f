using System.Data.SqlClient;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The tests' one SQLite file: made anew with the core's tables once a run; the host's rows
    /// are written by each test as it needs them.
    /// </summary>
    public static class Db
    {
        private static bool ready;

        public static void Ready()
        {
            if (ready)
            {
                return;
            }
            SqliteConnection.ClearAllPools();
            File.Delete("backend-tests.db");
            Run(File.ReadAllText("ls_tables.sql"));
            ready = true;
        }

        // Runs T-SQL through the stand-in; values pair up as name, value.
        public static object Run(string sql, params object[] values)
        {
            using (SqlConnection connection = new SqlConnection("Data Source=backend-tests.db"))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i + 1 < values.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)values[i], values[i + 1]);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public static void Staff(string staffid, string name, string department, string phone = "")
        {
            Run("INSERT INTO ls_staff([人员编号],[姓名],[所属机构],[电话]) VALUES (@id,@name,@dept,@phone)", "@id", staffid, "@name", name, "@dept", department, "@phone", phone);
        }

        public static void Department(string department)
        {
            Run("INSERT INTO ls_department(department) VALUES (@d)", "@d", department);
        }

        public static void Clear(string table)
        {
            Run("DELETE " + table);
        }
    }
}
