// Stand-in for System.Data.SqlClient.SqlCommand and its parameters (SQL Server can't be had
// here): the T-SQL text is translated for SQLite, and the values are bound as SQL Server would
// convert them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class SqlParameterCollection
    {
        internal readonly List<SqlParameter> Items = new List<SqlParameter>();

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            SqlParameter parameter = new SqlParameter { ParameterName = parameterName, Value = value };
            Items.Add(parameter);
            return parameter;
        }
    }

    public sealed class SqlCommand : IDisposable
    {
        public string CommandText { get; set; }
        /// <summary>
        /// CommandType is kept but never read by Prepare, so the text always runs as SQL. In
        /// SqlClient, StoredProcedure makes CommandText the name of a procedure to call.
        /// </summary>
        public CommandType CommandType { get; set; } = CommandType.Text;
        public SqlConnection Connection { get; set; }
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Prepare(out bool onlyDefinitions))
            {
                int rows = command.ExecuteNonQuery();
                // SQL Server counts no rows for a table's definition.
                return onlyDefinitions ? -1 : rows;
            }
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = Prepare(out _))
            {
                // The value comes back as SQLite holds it. An int column gives a long and a
                // datetime column gives its text, where SqlClient gives an Int32 and a DateTime.
                return command.ExecuteScalar();
            }
        }

        internal SqliteCommand Prepare(out bool onlyDefinitions)
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("ExecuteNonQuery requires an open and available Connection.");
            }
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (SqlParameter parameter in Parameters.Items)
            {
                string name = parameter.ParameterName.StartsWith("@") ? parameter.ParameterName : "@" + parameter.ParameterName;
                if (parameter.Value == null)
                {
                    throw new InvalidOperationException("The parameterized query expects the parameter '" + name + "', which was not supplied.");
                }
                values[name] = Bind(parameter.Value);
            }
            SqliteCommand command = Connection.Inner.CreateCommand();
            command.CommandText = TSqlTranslator.Translate(CommandText, values, out List<string> used, out onlyDefinitions);
            foreach (string name in used)
            {
                command.Parameters.AddWithValue(name, values[name]);
            }
            return command;
        }

        // A text value written into a column of the declared type, read as SQL Server reads it
        // and kept as Bind keeps that type; text it can't read is refused with its error.
        internal static object Store(object value, string declared)
        {
            string type = (declared ?? "").ToLowerInvariant();
            if (!(value is string text))
            {
                return value;
            }
            text = text.Trim();
            if (type.Contains("date") || type.StartsWith("time"))
            {
                DateTime date = new DateTime(1900, 1, 1);
                if (text.Length > 0 && !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && !DateTime.TryParse(text, out date))
                {
                    throw new InvalidOperationException("Conversion failed when converting date and/or time from character string.");
                }
                return type.StartsWith("time") ? Bind(date.TimeOfDay) : Bind(type == "date" ? date.Date : date);
            }
            string affinity = TSqlTranslator.Affinity(type);
            if (affinity == "TEXT")
            {
                return value;
            }
            // SQL Server reads blank text as 0, but not as a decimal.
            if (text.Length == 0 && !type.StartsWith("dec") && !type.StartsWith("numeric"))
            {
                return 0;
            }
            if (affinity == "INTEGER" && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long whole))
            {
                return whole;
            }
            if (affinity == "REAL" && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                return number;
            }
            throw new InvalidOperationException(affinity == "INTEGER" ? "Conversion failed when converting the nvarchar value '" + value + "' to data type int."
                : "Error converting data type nvarchar to " + (type.StartsWith("float") || type.StartsWith("real") ? "float." : "numeric."));
        }

        // Values as SQL Server stores them: dates as sortable text, decimals as numbers.
        private static object Bind(object value)
        {
            switch (value)
            {
                case DBNull _: return DBNull.Value;
                case DateTime d when d.Year < 1753:
                    throw new System.Data.SqlTypes.SqlTypeException("SqlDateTime overflow. Must be between 1/1/1753 12:00:00 AM and 12/31/9999 11:59:59 PM.");
                case DateTime d: return d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case TimeSpan t: return t.ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture);
                case decimal m: return (double)m;
                case float f: return (double)f;
                case bool b: return b ? 1 : 0;
                default: return value;
            }
        }

        public void Dispose() { }
    }
}
