// Stand-in for System.Data.SqlClient.SqlDataAdapter and SqlCommandBuilder (SQL Server can't be
// had here). Fill types each column as SqlClient does: by the declared type of a table's column,
// and by the values of a computed one.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlDataAdapter : IDisposable
    {
        public SqlCommand SelectCommand { get; set; }

        public SqlDataAdapter() { }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            SelectCommand = new SqlCommand { CommandText = selectCommandText, Connection = selectConnection };
        }

        public int Fill(DataSet dataSet)
        {
            return Run(index =>
            {
                string name = index == 0 ? "Table" : "Table" + index;
                if (!dataSet.Tables.Contains(name))
                {
                    dataSet.Tables.Add(name);
                }
                return dataSet.Tables[name];
            });
        }

        public int Fill(DataTable dataTable) => Run(index => index == 0 ? dataTable : null);

        // Opens the connection when it is closed and closes it again, as SqlDataAdapter does.
        private int Run(Func<int, DataTable> tableFor)
        {
            SqlConnection connection = SelectCommand.Connection;
            bool opened = connection.State != ConnectionState.Open;
            if (opened)
            {
                connection.Open();
            }
            try
            {
                int rows = 0;
                using (SqliteCommand command = SelectCommand.Prepare(out _))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    int index = 0;
                    do
                    {
                        if (reader.FieldCount == 0)
                        {
                            continue;
                        }
                        DataTable table = tableFor(index++);
                        if (table == null)
                        {
                            break;
                        }
                        rows += Load(reader, table);
                    }
                    while (reader.NextResult());
                }
                return rows;
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }

        private static int Load(SqliteDataReader reader, DataTable table)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                rows.Add(values);
            }
            DataTable schema = reader.GetSchemaTable();
            int[] ordinals = new int[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                if (table.Columns.Contains(name) && table.Columns[name].Ordinal >= i)
                {
                    ordinals[i] = table.Columns[name].Ordinal;
                    continue;
                }
                // A repeated name gets a number, as SqlDataAdapter gives it.
                string unique = name;
                for (int n = 1; table.Columns.Contains(unique); n++)
                {
                    unique = name + n;
                }
                string declared = schema.Rows[i]["BaseColumnName"] is string column && column.Length > 0 ? reader.GetDataTypeName(i) : null;
                ordinals[i] = table.Columns.Add(unique, TypeOf(declared, rows, i)).Ordinal;
            }
            foreach (object[] values in rows)
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < values.Length; i++)
                {
                    row[ordinals[i]] = Convert(values[i], table.Columns[ordinals[i]].DataType);
                }
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            return rows.Count;
        }

        private static Type TypeOf(string declared, List<object[]> rows, int column)
        {
            if (declared != null)
            {
                string type = declared.Trim('[', ']', ' ').ToLowerInvariant();
                int paren = type.IndexOfAny(new[] { '(', ']', ' ' });
                type = paren < 0 ? type : type.Substring(0, paren);
                switch (type)
                {
                    // smallint and tinyint give Int32 columns here, where SqlClient gives Int16
                    // and Byte.
                    case "int": case "integer": case "smallint": case "tinyint": return typeof(int);
                    case "bigint": return typeof(long);
                    // real gives a Double column here, where SqlClient maps SQL Server's real to
                    // Single.
                    case "float": case "real": return typeof(double);
                    case "dec": case "decimal": case "numeric": case "money": return typeof(decimal);
                    case "datetime": case "date": case "smalldatetime": case "datetime2": return typeof(DateTime);
                    case "time": return typeof(TimeSpan);
                    case "bit": return typeof(bool);
                    // Any other declared type gives a string column here, such as
                    // uniqueidentifier, varbinary or datetimeoffset. SqlClient gives Guid, byte[]
                    // and DateTimeOffset for these.
                    default: return typeof(string);
                }
            }
            Type found = null;
            foreach (object[] values in rows)
            {
                object value = values[column];
                Type type = value is long l ? (l >= int.MinValue && l <= int.MaxValue ? typeof(int) : typeof(long)) : value is DBNull ? null : value.GetType();
                if (type == null || type == found)
                {
                    continue;
                }
                bool numbers = (found == typeof(int) || found == typeof(long) || found == typeof(double)) && (type == typeof(int) || type == typeof(long) || type == typeof(double));
                found = found == null ? type : numbers ? (found == typeof(double) || type == typeof(double) ? typeof(double) : typeof(long)) : typeof(string);
            }
            // A computed column is typed from its values here, not from SQL Server's type for the
            // expression. COUNT(*) gives Int32 unless a value passes int's range. A mix of numbers
            // and text gives string. A column with no rows or only NULLs also gives string, where
            // SqlClient still gives the expression's type.
            return found ?? typeof(string);
        }

        // SQL Server holds each value in its column's type; SQLite holds numbers and dates in its
        // own few types (text written is converted by tsql_value), so they take the column's
        // type here when read.
        private static object Convert(object value, Type type)
        {
            if (value is DBNull || value.GetType() == type)
            {
                return value;
            }
            if (type == typeof(string))
            {
                return value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is string text)
            {
                text = text.Trim();
                if (type == typeof(DateTime))
                {
                    return text.Length == 0 ? new DateTime(1900, 1, 1) : DateTime.Parse(text, CultureInfo.InvariantCulture);
                }
                if (type == typeof(TimeSpan))
                {
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }
                if (text.Length == 0)
                {
                    return System.Convert.ChangeType(0, type, CultureInfo.InvariantCulture);
                }
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public void Dispose() { }
    }

    public sealed class SqlCommandBuilder
    {
        public string QuoteIdentifier(string unquotedIdentifier) => "[" + unquotedIdentifier.Replace("]", "]]") + "]";
    }
}
