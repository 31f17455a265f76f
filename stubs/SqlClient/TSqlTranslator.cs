// Part of the stand-in for System.Data.SqlClient (SQL Server can't be had here): a small
// translation of the T-SQL forms that the code uses into SQLite's dialect. The statements keep
// their meaning; only the spelling changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.Data.SqlClient
{
    internal static class TSqlTranslator
    {
        private enum Kind { Space, Word, Name, Text, Number, Parameter, Symbol, Group }

        // A token; a Group holds the tokens between a pair of parentheses.
        private sealed class Node
        {
            public Kind Kind;
            public string Value;
            public List<Node> Items;

            public Node(Kind kind, string value) { Kind = kind; Value = value; }

            public bool Is(string word) => Kind == Kind.Word && string.Equals(Value, word, StringComparison.OrdinalIgnoreCase);

            public override string ToString() => Kind == Kind.Group ? "(" + Join(Items) + ")" : Value;
        }

        private static readonly string[] Definitions = { "CREATE", "ALTER", "DROP" };

        public static string Translate(string sql, Dictionary<string, object> values, out List<string> used, out bool onlyDefinitions)
        {
            int position = 0;
            List<Node> nodes = Parse(sql, ref position);
            List<string> names = new List<string>();
            StringBuilder result = new StringBuilder();
            onlyDefinitions = true;
            foreach (List<Node> statement in Split(nodes))
            {
                List<Node> words = statement.Where(n => n.Kind != Kind.Space).ToList();
                if (words.Count == 0)
                {
                    continue;
                }
                onlyDefinitions &= Definitions.Any(words[0].Is);
                result.Append(Statement(statement, values, names)).Append(";\n");
            }
            used = names;
            return result.ToString();
        }

        private static IEnumerable<List<Node>> Split(List<Node> nodes)
        {
            List<Node> current = new List<Node>();
            foreach (Node node in nodes)
            {
                if (node.Kind == Kind.Symbol && node.Value == ";")
                {
                    yield return current;
                    current = new List<Node>();
                }
                else
                {
                    current.Add(node);
                }
            }
            yield return current;
        }

        private static string Statement(List<Node> nodes, Dictionary<string, object> values, List<string> used)
        {
            List<Node> words = nodes.Where(n => n.Kind != Kind.Space).ToList();
            // sp_rename 'table.[old]', 'new', 'COLUMN'
            if ((words[0].Is("EXEC") || words[0].Is("EXECUTE")) && words.Count > 1 && words[1].Is("sp_rename") || words[0].Is("sp_rename"))
            {
                List<string> arguments = words.SkipWhile(n => !n.Is("sp_rename")).Skip(1).Where(n => n.Kind != Kind.Symbol)
                    .Select(n => n.Kind == Kind.Parameter ? Convert.ToString(values[n.Value], CultureInfo.InvariantCulture) : n.Kind == Kind.Text ? Unquote(n.Value) : n.Value).ToList();
                // Every call is taken as renaming a column written table.column, and the third
                // argument is never read. SQL Server's sp_rename uses that argument to rename
                // tables, indexes and other objects too.
                int dot = arguments[0].IndexOf('.');
                return "ALTER TABLE " + Quote(arguments[0].Substring(0, dot)) + " RENAME COLUMN " + Quote(arguments[0].Substring(dot + 1)) + " TO " + Quote(arguments[1]);
            }
            if (words[0].Is("CREATE") && words.Count > 2 && words[1].Is("TABLE"))
            {
                Node body = nodes.First(n => n.Kind == Kind.Group);
                body.Items = Table(body.Items);
            }
            if (words[0].Is("ALTER") && words.Count > 4 && words[1].Is("TABLE") && words[3].Is("ADD") && !words[4].Is("COLUMN") && !words[4].Is("CONSTRAINT"))
            {
                int add = nodes.IndexOf(words[3]);
                List<Node> column = Column(nodes.Skip(add + 1).ToList(), false);
                nodes = nodes.Take(add + 1).Concat(new[] { new Node(Kind.Space, " "), new Node(Kind.Word, "COLUMN"), new Node(Kind.Space, " ") }).Concat(column).ToList();
            }
            if (words[0].Is("CREATE"))
            {
                nodes.RemoveAll(n => n.Is("CLUSTERED") || n.Is("NONCLUSTERED"));
            }
            if (words[0].Is("DELETE") && words.Count > 1 && !words[1].Is("FROM"))
            {
                nodes.Insert(nodes.IndexOf(words[0]) + 1, new Node(Kind.Word, " FROM"));
            }
            // SQL Server converts each value written to its column's declared type: here the value
            // is handed to tsql_value (SqlCommand.Store) with that type.
            Node table = words.Count < 4 ? null : words[0].Is("INSERT") ? words[words[1].Is("INTO") ? 2 : 1] : words[0].Is("UPDATE") && words[2].Is("SET") ? words[1] : null;
            int list = words.IndexOf(table) + 1;
            if (table != null && words[0].Is("INSERT") && words[list].Kind == Kind.Group)
            {
                List<string> columns = SplitCommas(words[list].Items).Select(Join).ToList();
                foreach (Node row in words.Skip(list + 1).Where(n => n.Kind == Kind.Group))
                {
                    row.Items = Commas(SplitCommas(row.Items).Select((value, i) => Typed(table, columns[i], value)));
                }
            }
            else if (table != null && words[0].Is("UPDATE"))
            {
                int set = nodes.IndexOf(words[2]) + 1;
                int end = nodes.FindIndex(set, n => n.Is("WHERE") || n.Is("FROM"));
                end = end < 0 ? nodes.Count : end;
                List<Node> assignments = Commas(SplitCommas(nodes.GetRange(set, end - set)).Select(a =>
                {
                    int equals = a.FindIndex(n => n.Kind == Kind.Symbol && n.Value == "=");
                    return a.Take(equals + 1).Concat(Typed(table, Join(a.Take(equals)), a.Skip(equals + 1)));
                }));
                nodes = nodes.Take(set).Concat(assignments).Concat(nodes.Skip(end)).ToList();
            }
            return Join(Expressions(nodes, values, used));
        }

        // tsql_value(value, the declared type of the table's column).
        private static IEnumerable<Node> Typed(Node table, string column, IEnumerable<Node> value)
        {
            string type = "(SELECT type FROM pragma_table_info(" + Literal(table.Value) + ") WHERE name = " + Literal(column) + " COLLATE NOCASE)";
            yield return new Node(Kind.Word, " tsql_value");
            yield return new Node(Kind.Group, null) { Items = value.Concat(new[] { new Node(Kind.Symbol, ","), new Node(Kind.Word, type) }).ToList() };
        }

        private static List<Node> Commas(IEnumerable<IEnumerable<Node>> parts)
        {
            return parts.SelectMany((part, i) => i == 0 ? part : new[] { new Node(Kind.Symbol, ",") }.Concat(part)).ToList();
        }

        // A CREATE TABLE body: an IDENTITY column becomes SQLite's autoincrementing key, so any
        // other primary key of the table becomes a unique constraint; a trailing comma goes.
        private static List<Node> Table(List<Node> items)
        {
            List<List<Node>> parts = SplitCommas(items).Where(p => p.Any(n => n.Kind != Kind.Space)).ToList();
            bool identity = parts.Any(p => p.Any(n => n.Is("IDENTITY")));
            List<Node> result = new List<Node>();
            foreach (List<Node> part in parts)
            {
                List<Node> words = part.Where(n => n.Kind != Kind.Space).ToList();
                bool constraint = words[0].Is("CONSTRAINT") || words[0].Is("PRIMARY") || words[0].Is("UNIQUE") || words[0].Is("FOREIGN") || words[0].Is("CHECK");
                if (result.Count > 0)
                {
                    result.Add(new Node(Kind.Symbol, ","));
                }
                result.AddRange(constraint ? Key(part, identity) : Column(part, identity));
            }
            return result;
        }

        private static List<Node> Key(List<Node> part, bool identity)
        {
            List<Node> result = part.Where(n => !n.Is("CLUSTERED") && !n.Is("NONCLUSTERED")).ToList();
            int primary = result.FindIndex(n => n.Is("PRIMARY"));
            if (identity && primary >= 0)
            {
                int key = result.FindIndex(primary, n => n.Is("KEY"));
                result.RemoveRange(primary, key - primary + 1);
                result.Insert(primary, new Node(Kind.Word, "UNIQUE"));
            }
            return result;
        }

        private static List<Node> Column(List<Node> part, bool identity)
        {
            List<Node> words = part.Where(n => n.Kind != Kind.Space).ToList();
            List<Node> rest = words.Skip(2).ToList();
            string type = words.Count > 1 ? words[1].Value.Trim('[', ']') : "";
            if (rest.Count > 0 && rest[0].Kind == Kind.Group && !rest[0].Is("IDENTITY"))
            {
                type += rest[0].ToString();
                rest.RemoveAt(0);
            }
            List<string> after = new List<string>();
            bool key = false;
            for (int i = 0; i < rest.Count; i++)
            {
                if (rest[i].Is("IDENTITY"))
                {
                    identity = false;
                    key = true;
                    type = "INTEGER";
                    if (i + 1 < rest.Count && rest[i + 1].Kind == Kind.Group)
                    {
                        // The IDENTITY seed and increment are skipped, so AUTOINCREMENT numbers
                        // the rows of an empty table 1, 2, 3. With IDENTITY(100,10), SQL Server
                        // gives 100, 110, 120.
                        i++;
                    }
                }
                else if (rest[i].Is("PRIMARY") && i + 1 < rest.Count && rest[i + 1].Is("KEY"))
                {
                    i++;
                    if (identity)
                    {
                        after.Add("UNIQUE");
                    }
                    else
                    {
                        key = true;
                    }
                }
                else if (!rest[i].Is("CLUSTERED") && !rest[i].Is("NONCLUSTERED"))
                {
                    after.Add(rest[i].ToString());
                }
            }
            if (key && type == "INTEGER")
            {
                after.Add("PRIMARY KEY AUTOINCREMENT");
            }
            else if (key)
            {
                after.Add("PRIMARY KEY");
            }
            string lower = type.ToLowerInvariant();
            if ((lower.Contains("char") || lower.Contains("text")) && !after.Any(a => a.Equals("COLLATE", StringComparison.OrdinalIgnoreCase)))
            {
                // SQL Server's usual collation, registered by SqlConnection.
                after.Add("COLLATE TSQL");
            }
            return new List<Node> { new Node(Kind.Word, " " + words[0] + " " + type + " " + string.Join(" ", after) + " ") };
        }

        // The expression forms: TOP, parameters, functions and string concatenation with +.
        private static List<Node> Expressions(List<Node> nodes, Dictionary<string, object> values, List<string> used)
        {
            List<Node> result = new List<Node>();
            string limit = null;
            for (int i = 0; i < nodes.Count; i++)
            {
                Node node = nodes[i];
                Node next = Next(nodes, i);
                if (node.Kind == Kind.Group)
                {
                    node.Items = Expressions(node.Items, values, used);
                    result.Add(node);
                }
                else if (node.Is("TOP") && Previous(result, result.Count).Kind == Kind.Word && (Previous(result, result.Count).Is("SELECT") || Previous(result, result.Count).Is("DISTINCT")))
                {
                    // SELECT TOP n ... becomes SELECT ... LIMIT n at the end of its query.
                    int at = nodes.IndexOf(next, i);
                    limit = next.Kind == Kind.Group ? Join(next.Items) : next.Value;
                    i = at;
                }
                else if (node.Kind == Kind.Parameter && node.Value.StartsWith("@@"))
                {
                    result.Add(new Node(Kind.Word, node.Value.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase) ? "last_insert_rowid()" : node.Value));
                }
                else if (node.Kind == Kind.Parameter)
                {
                    string name = values.Keys.FirstOrDefault(k => string.Equals(k, node.Value, StringComparison.OrdinalIgnoreCase));
                    if (name == null)
                    {
                        throw new InvalidOperationException("Must declare the scalar variable \"" + node.Value + "\".");
                    }
                    if (!used.Contains(name))
                    {
                        used.Add(name);
                    }
                    result.Add(new Node(Kind.Parameter, name));
                }
                else if (node.Kind == Kind.Word && next?.Kind == Kind.Group && Function(node, next, values, used) is Node call)
                {
                    result.Add(call);
                    i = nodes.IndexOf(next, i);
                }
                else if (node.Kind == Kind.Text && DateTime.TryParseExact(Unquote(node.Value), CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns('G'), CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
                {
                    // A date in the culture's general form, as DateTime.ToString() writes it, is
                    // read by SQL Server as that date; here it is spelled as dates are stored.
                    result.Add(new Node(Kind.Text, "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'"));
                }
                else if (node.Kind == Kind.Symbol && node.Value == "+" && (IsText(Previous(result, result.Count), values) || IsText(next, values)))
                {
                    // Only a + beside a quoted text or a string parameter becomes ||. Two text
                    // columns joined by + are added as numbers by SQLite, so 'ab' + 'cd' from
                    // columns gives 0 here, where SQL Server gives 'abcd'.
                    result.Add(new Node(Kind.Symbol, "||"));
                }
                else
                {
                    result.Add(node);
                }
            }
            if (limit != null)
            {
                result.Add(new Node(Kind.Word, " LIMIT " + limit));
            }
            return result;
        }

        private static Node Function(Node name, Node group, Dictionary<string, object> values, List<string> used)
        {
            List<List<Node>> arguments = SplitCommas(group.Items);
            string Argument(int i) => Join(Expressions(arguments[i], values, used)).Trim();
            switch (name.Value.ToUpperInvariant())
            {
                case "SCOPE_IDENTITY":
                    // Both SCOPE_IDENTITY() and @@IDENTITY become SQLite's last inserted rowid, an
                    // integer. SQL Server returns SCOPE_IDENTITY() as numeric(38,0), so
                    // ExecuteScalar gives a long here and a decimal there.
                    return new Node(Kind.Word, "last_insert_rowid()");
                case "GETDATE":
                    // This gives local time as text to the whole second, where SQL Server's
                    // GETDATE() carries milliseconds.
                    return new Node(Kind.Word, "datetime('now','localtime')");
                case "ISNULL":
                    return new Node(Kind.Word, "IFNULL(" + Argument(0) + "," + Argument(1) + ")");
                case "LEN":
                    return new Node(Kind.Word, "length(rtrim(" + Argument(0) + "))");
                case "YEAR":
                case "MONTH":
                case "DAY":
                    return new Node(Kind.Word, Part(name.Value, Argument(0)));
                case "DATEPART":
                    return new Node(Kind.Word, Part(Argument(0), Argument(1)));
                case "OBJECT_ID":
                    // This yields the table's name instead of a number and finds only tables. SQL
                    // Server's OBJECT_ID also finds views, procedures and other objects.
                    return new Node(Kind.Word, "(SELECT name FROM sqlite_master WHERE type = 'table' AND name = replace(replace(replace(" + Argument(0) + ",'dbo.',''),'[',''),']','') COLLATE NOCASE)");
                case "CONVERT":
                    string style = arguments.Count > 2 ? Argument(2) : "";
                    // Only styles 20, 120, 21, 121 and 23 are honoured, and the target length is
                    // not applied. CONVERT(varchar(10), d, 120) gives the full date and time here,
                    // where SQL Server cuts it to the ten characters of the date. Other styles,
                    // such as 103, fall to a plain CAST.
                    string format = style == "21" || style == "121" ? "%Y-%m-%d %H:%M:%f" : style == "20" || style == "120" ? "%Y-%m-%d %H:%M:%S" : style == "23" ? "%Y-%m-%d" : null;
                    return new Node(Kind.Word, format != null ? "strftime('" + format + "'," + Argument(1) + ")" : "CAST(" + Argument(1) + " AS " + Affinity(Argument(0)) + ")");
                case "CAST":
                    List<Node> items = Expressions(group.Items, values, used);
                    int at = items.FindLastIndex(n => n.Is("AS"));
                    // The target type shrinks to one of three SQLite affinities, so lengths and
                    // scales are lost. CAST(1.005 AS decimal(10,2)) stays 1.005 here, where SQL
                    // Server rounds it to 1.01. CAST(x AS varchar(3)) is not cut to three
                    // characters.
                    return new Node(Kind.Word, "CAST(" + Join(items.Take(at)) + " AS " + Affinity(Join(items.Skip(at + 1))) + ")");
                default:
                    return null;
            }
        }

        private static string Part(string part, string value)
        {
            // Any datepart not listed is read as the second here, such as week, quarter, weekday
            // or millisecond. SQL Server returns that part instead.
            string format = part.Trim().ToUpperInvariant() switch
            {
                "YEAR" or "YY" or "YYYY" => "%Y",
                "MONTH" or "MM" or "M" => "%m",
                "DAY" or "DD" or "D" => "%d",
                "HOUR" or "HH" => "%H",
                "MINUTE" or "MI" or "N" => "%M",
                _ => "%S",
            };
            return "CAST(strftime('" + format + "'," + value + ") AS INTEGER)";
        }

        internal static string Affinity(string type)
        {
            string lower = type.Trim().Trim('[', ']').ToLowerInvariant();
            if (lower.Contains("int"))
            {
                return "INTEGER";
            }
            if (lower.StartsWith("dec") || lower.StartsWith("numeric") || lower.Contains("money") || lower.StartsWith("float") || lower.StartsWith("real"))
            {
                return "REAL";
            }
            // bit, uniqueidentifier and every other unmatched type fall to TEXT, so Store keeps
            // text written to a bit column as it is. 'true' stays 'true' here, where SQL Server
            // stores 1.
            return "TEXT";
        }

        private static bool IsText(Node node, Dictionary<string, object> values)
        {
            return node != null && (node.Kind == Kind.Text || node.Kind == Kind.Parameter && values.TryGetValue(node.Value, out object value) && value is string);
        }

        private static Node Next(List<Node> nodes, int i)
        {
            for (int j = i + 1; j < nodes.Count; j++)
            {
                if (nodes[j].Kind != Kind.Space)
                {
                    return nodes[j];
                }
            }
            return null;
        }

        private static Node Previous(List<Node> nodes, int i)
        {
            for (int j = i - 1; j >= 0; j--)
            {
                if (nodes[j].Kind != Kind.Space)
                {
                    return nodes[j];
                }
            }
            return new Node(Kind.Space, "");
        }

        private static List<List<Node>> SplitCommas(List<Node> items)
        {
            List<List<Node>> parts = new List<List<Node>> { new List<Node>() };
            foreach (Node node in items)
            {
                if (node.Kind == Kind.Symbol && node.Value == ",")
                {
                    parts.Add(new List<Node>());
                }
                else
                {
                    parts[parts.Count - 1].Add(node);
                }
            }
            return parts;
        }

        private static string Join(IEnumerable<Node> nodes) => string.Concat(nodes.Select(n => n.ToString()));

        private static string Unquote(string text) => text.Substring(1, text.Length - 2).Replace("''", "'");

        private static string Quote(string name) => "\"" + Bare(name).Replace("\"", "\"\"") + "\"";

        private static string Literal(string name) => "'" + Bare(name).Replace("'", "''") + "'";

        private static string Bare(string name)
        {
            name = name.Trim();
            if (name.StartsWith("[") && name.EndsWith("]"))
            {
                name = name.Substring(1, name.Length - 2).Replace("]]", "]");
            }
            return name;
        }

        private static List<Node> Parse(string sql, ref int i)
        {
            List<Node> nodes = new List<Node>();
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (c == ')')
                {
                    i++;
                    return nodes;
                }
                if (c == '(')
                {
                    i++;
                    nodes.Add(new Node(Kind.Group, null) { Items = Parse(sql, ref i) });
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    nodes.Add(new Node(Kind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    nodes.Add(new Node(Kind.Space, " "));
                }
                else if (c == '\'' || (c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\'')
                {
                    i = sql.IndexOf('\'', start) + 1;
                    while (i < sql.Length && !(sql[i] == '\'' && (i + 1 >= sql.Length || sql[i + 1] != '\''))) i += sql[i] == '\'' ? 2 : 1;
                    i++;
                    string text = sql.Substring(start, i - start);
                    nodes.Add(new Node(Kind.Text, text[0] == '\'' ? text : text.Substring(1)));
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    i++;
                    while (i < sql.Length && !(sql[i] == close && (i + 1 >= sql.Length || sql[i + 1] != close))) i += sql[i] == close ? 2 : 1;
                    i++;
                    nodes.Add(new Node(Kind.Name, sql.Substring(start, i - start)));
                }
                else if (c == '@')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@')) i++;
                    nodes.Add(new Node(Kind.Parameter, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    nodes.Add(new Node(Kind.Number, sql.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '.' || sql[i] == '#' || sql[i] == '$')) i++;
                    nodes.Add(new Node(Kind.Word, sql.Substring(start, i - start)));
                }
                else
                {
                    i++;
                    if (i < sql.Length && (c == '<' || c == '>' || c == '!') && (sql[i] == '=' || sql[i] == '>'))
                    {
                        i++;
                    }
                    nodes.Add(new Node(Kind.Symbol, sql.Substring(start, i - start)));
                }
            }
            return nodes;
        }
    }
}
