// Stand-in for System.Data.SqlClient.SqlConnection (SQL Server can't be had here): only the
// members the code calls, handing on to a SQLite connection from Microsoft.Data.Sqlite.
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        // SQL Server's catalog, as far as the code reads it: a table's existence (sysobjects) and
        // its columns with their nullability (syscolumns); id is the table's name here.
        private const string Catalog =
            "CREATE TEMP VIEW IF NOT EXISTS sysobjects AS SELECT name COLLATE NOCASE AS name, name AS id, 'U' AS xtype FROM sqlite_master WHERE type = 'table';" +
            "CREATE TEMP VIEW IF NOT EXISTS syscolumns AS SELECT m.name AS id, p.name COLLATE NOCASE AS name, " +
            "CASE WHEN p.\"notnull\" = 0 AND p.pk = 0 THEN 1 ELSE 0 END AS isnullable " +
            "FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table';";

        internal readonly SqliteConnection Inner;

        public SqlConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public ConnectionState State => Inner.State;

        public void Open()
        {
            Inner.Open();
            // Text columns compare as SQL Server's usual collation does: case and trailing blanks aside.
            Inner.CreateCollation("TSQL", (a, b) => string.CompareOrdinal(a.TrimEnd(' ').ToLowerInvariant(), b.TrimEnd(' ').ToLowerInvariant()));
            Inner.CreateFunction("tsql_value", (object value, string type) => SqlCommand.Store(value, type), true);
            using (SqliteCommand command = Inner.CreateCommand())
            {
                command.CommandText = Catalog;
                command.ExecuteNonQuery();
            }
        }

        public void Close() => Inner.Close();

        public SqlCommand CreateCommand() => new SqlCommand { Connection = this };

        public void Dispose() => Inner.Dispose();
    }
}
