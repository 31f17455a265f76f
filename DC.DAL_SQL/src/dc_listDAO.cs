/*
 * Reads and writes rows of the dc_list table; each row ties a dcid and a staffid to values in the
 * A columns and is stamped with operationtime. Writes take parallel arrays of column names and
 * values, quote each name through quoteColumn, and bind each value to a numbered parameter @a0,
 * @a1 and so on. Reads take the wanted columns as one comma-separated string, quote it through
 * quoteColumnList, and return a DataSet wrapped in datasetinfo. Every method builds its own
 * connection from the "lsstring" entry through configstringDAO.Decryplssting. On failure it logs
 * the message through exlog and sets strException on a freshly created result instead of throwing.
 */
namespace DC.DAL_SQL {
    public class dc_listDAO {
        private LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();
        private LS.DAL_SQL.ls_publicclass publicclassDAO = new LS.DAL_SQL.ls_publicclass();
        /// <summary>
        /// dsinfo and trinfo are replaced with new objects at the start of each call and returned,
        /// so a result from an earlier call keeps its own state.
        /// </summary>
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Receives a tag naming the file and method, plus the exception message, on every failed
        /// statement.
        /// </summary>
        private LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();


        /// <summary>
        /// 插入一行记录
        /// </summary>
        /// <param name="strDcid">调查问卷ID</param>
        /// <param name="strStaffid">工号</param>
        /// <param name="strStaff">姓名</param>
        /// <param name="arrColumnname">字段名数组</param>
        /// <param name="arrA">字段内容数组</param>
        public LS.Model.transitinfo insList(string strDcid, string strStaffid, string strStaff, string[] arrColumnname, string[] arrA) {
            // Each name gets a leading comma because it follows the four fixed columns in the
            // INSERT list; a null arrColumnname throws here, before the try block, so that
            // exception reaches the caller without being logged.
            System.Text.StringBuilder columnname = new System.Text.StringBuilder();
            for (int i = 0; i < arrColumnname.Length; i++) {
                columnname.Append("," + quoteColumn(arrColumnname[i]));
            }

            System.Text.StringBuilder A = new System.Text.StringBuilder();
            for (int i = 0; i < arrA.Length; i++) {
                // Placeholders are numbered by position, so arrA[i] fills the column named at
                // arrColumnname[i]. If the two arrays differ in length, the server rejects the
                // mismatched counts and the catch block reports it.
                A.Append(",@a" + i);
            }

            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // For example, with arrColumnname {"A3","A7"} and two values, the text becomes
                // INSERT INTO dc_list ([dcid],[staffid],[staff],[operationtime] ,[A3],[A7]) VALUES
                // (@dcid,@staffid,@staff,@operationtime ,@a0,@a1).
                myc.CommandText = "INSERT INTO dc_list ([dcid],[staffid],[staff],[operationtime] " + columnname.ToString() + ") VALUES (@dcid,@staffid,@staff,@operationtime " + A.ToString() + ")";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                myc.Parameters.AddWithValue("@staffid", strStaffid);
                myc.Parameters.AddWithValue("@staff", strStaff);
                // The timestamp is the application's local clock at the moment of the call, not a
                // value supplied by the caller.
                myc.Parameters.AddWithValue("@operationtime", System.DateTime.Now);
                for (int i = 0; i < arrA.Length; i++) {
                    // A null value is stored as an empty string, so this method puts '' rather
                    // than NULL into the nullable A columns.
                    myc.Parameters.AddWithValue("@a" + i, arrA[i] ?? "");
                }
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    // rowsnum is 1 after a successful insert, since the statement inserts exactly
                    // one row.
                    trinfo.rowsnum = myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs insList", ex.Message);
                    trinfo.strException = "插入一行记录异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }



        /// <summary>
        /// 修改一行记录
        /// </summary>
        /// <param name="strDcid">调查问卷ID</param>
        /// <param name="strStaffid">工号</param>
        /// <param name="arrColumnname">字段名数组</param>
        /// <param name="arrA">字段内容数组</param>
        public LS.Model.transitinfo updateList(string strDcid, string strStaffid, string[] arrColumnname, string[] arrA) {
            System.Text.StringBuilder columnname = new System.Text.StringBuilder();

            // Each column is paired with the parameter of the same index; for example {"A1","A2"}
            // yields ,[A1]=@a0,[A2]=@a1, and the leading comma is removed by TrimStart below.
            for (int i = 0; i < arrColumnname.Length; i++) {
                columnname.Append("," + quoteColumn(arrColumnname[i]) + "=@a" + i);
            }
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // The update touches every row with this dcid and staffid, not a single row by id,
                // and rowsnum reports how many matched. An empty column array leaves a dangling
                // comma before WHERE, and the server's syntax error is then handled in the catch
                // block.
                myc.CommandText = "UPDATE dc_list SET [operationtime]=@operationtime, " + columnname.ToString().TrimStart(',') + " WHERE [dcid]= @dcid AND  staffid=@staffid";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                myc.Parameters.AddWithValue("@staffid", strStaffid);
                myc.Parameters.AddWithValue("@operationtime", System.DateTime.Now);
                // The loop runs over arrColumnname, so extra entries in arrA are ignored. A
                // shorter arrA throws IndexOutOfRangeException here, outside the try block.
                for (int i = 0; i < arrColumnname.Length; i++) {
                    myc.Parameters.AddWithValue("@a" + i, arrA[i] ?? "");
                }
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    trinfo.rowsnum = myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs updateList", ex.Message);
                    trinfo.strException = "修改一行记录异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        /// <summary>
        /// 查询用户填写的答案
        /// </summary>
        /// <param name="strDcid">调查问卷ID</param>
        /// <param name="strStaffid">工号</param>
        public LS.Model.datasetinfo selectList_staff(string strDcid, string strStaffid) {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // Returns every column, A0 through A103 included, for the dcid and staffid pair.
                myc.CommandText = "select * from dc_list where [dcid]=@dcid and [staffid]=@staffid ORDER BY [staffid]";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                myc.Parameters.AddWithValue("@staffid", strStaffid);
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                da.SelectCommand = myc;
                System.Data.DataSet ds = new System.Data.DataSet();
                try {
                    // Fill opens the closed connection itself and closes it again afterwards,
                    // which is why the read methods have no explicit Open.
                    da.Fill(ds);
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs selectList_staff", ex.Message);
                    dsinfo.strException = "按标题查询内容列表异常。";
                    return dsinfo;
                }
                // ds is assigned only on success; on failure this method leaves ds untouched and
                // sets only strException.
                dsinfo.ds = ds;
            }
            return dsinfo;
        }


        /// <summary>
        /// 查询用户填写的答案
        /// </summary>
        /// <param name="strDcid">调查问卷ID</param>
        /// <param name="strColumn">查询的字段</param>
        /// <param name="strStaffid">工号</param>
        public LS.Model.datasetinfo selectList(string strDcid, string strColumn, string strStaffid) {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // strColumn becomes the select list after quoting; for example "A1, A2" becomes
                // [A1],[A2], and a lone * is kept so that all columns can be requested.
                myc.CommandText = "select " + quoteColumnList(strColumn) + " from dc_list where [dcid]=@dcid and [staffid]=@staffid ORDER BY [staffid]";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                myc.Parameters.AddWithValue("@staffid", strStaffid);
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                da.SelectCommand = myc;
                System.Data.DataSet ds = new System.Data.DataSet();
                try {
                    da.Fill(ds);
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs selectList", ex.Message);
                    dsinfo.strException = "按标题查询内容列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }


        /// <summary>
        /// 查询内容列表
        /// </summary>
        /// <param name="strDcid">调查问卷ID</param>
        public LS.Model.datasetinfo selectList(string strDcid) {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // There is no ORDER BY, so rows come back in whatever order the server chooses.
                myc.CommandText = "select * from dc_list where [dcid]=@dcid";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                da.SelectCommand = myc;
                System.Data.DataSet ds = new System.Data.DataSet();
                try {
                    da.Fill(ds);
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs selectList", ex.Message);
                    dsinfo.strException = "按标题查询内容列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }


        /// <summary>
        /// 查询内容列表
        /// </summary>
        /// <param name="strDcid">调查问卷ID</param>
        /// <param name="strColumn">查询的字段</param>
        /// <param name="dtStar">开始时间</param>
        /// <param name="dtEnd">结束时间</param>
        public LS.Model.datasetinfo selectList(string strDcid, string strColumn, System.DateTime dtStar, System.DateTime dtEnd) {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // The range is half-open: a row at exactly dtStar is included and a row at exactly
                // dtEnd is not, so consecutive ranges sharing a boundary never count a row twice.
                // Rows come back oldest first.
                myc.CommandText = "select " + quoteColumnList(strColumn) + " from dc_list where [dcid]=@dcid AND operationtime>=@dtStar AND operationtime<@dtEnd ORDER BY [operationtime]";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                myc.Parameters.AddWithValue("@dtStar", dtStar);
                myc.Parameters.AddWithValue("@dtEnd", dtEnd);
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                da.SelectCommand = myc;
                System.Data.DataSet ds = new System.Data.DataSet();
                try {
                    da.Fill(ds);
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs selectList", ex.Message);
                    dsinfo.strException = "按标题查询内容列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }


        /// <summary>
        /// 查询内容列表
        /// </summary>
        /// <param name="strDcid">调查问卷ID</param>
        /// <param name="strColumn">查询的字段</param>
        /// <param name="strStaffid">员工ID</param>
        public LS.Model.datasetinfo selectList_staff(string strDcid, string strColumn, string strStaffid) {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // Because id is an identity column, ordering by id descending puts the most
                // recently inserted row for this staffid first.
                myc.CommandText = "select " + quoteColumnList(strColumn) + " from dc_list where [dcid]=@dcid AND [staffid]=@staffid ORDER BY [id] desc";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                myc.Parameters.AddWithValue("@staffid", strStaffid);
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                da.SelectCommand = myc;
                System.Data.DataSet ds = new System.Data.DataSet();
                try {
                    da.Fill(ds);
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs selectList_staff", ex.Message);
                    dsinfo.strException = "按标题查询内容列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }


        /// <summary>
        /// 删除一个调查问卷的所有回答记录
        /// </summary>
        /// <param name="strTitleid">调查问卷题目ID</param>
        public LS.Model.transitinfo delTitleid(string strTitleid) {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // Removes every row for the dcid in one statement; rowsnum gives the number
                // deleted, which is zero when none matched.
                myc.CommandText = "DELETE  dc_list  WHERE [dcid]= @dcid";
                myc.Parameters.AddWithValue("@dcid", strTitleid);
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    trinfo.rowsnum = myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_projectDAO.cs delTitleid", ex.Message);
                    trinfo.strException = "删除问卷项目异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }



        /// <summary>
        /// 修改一个指定的列的所有列内容
        /// </summary>
        /// <param name="strColumnname">字段名</param>
        /// <param name="strDcid">调查问卷题目ID</param>
        public LS.Model.transitinfo updateField(string strColumnname, string strDcid) {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // Sets the named column to an empty string in every row of the dcid, leaving the
                // other columns and operationtime unchanged.
                myc.CommandText = "UPDATE dc_list SET " + quoteColumn(strColumnname) + "='' WHERE [dcid]= @dcid ";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    trinfo.rowsnum = myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs updateField", ex.Message);
                    trinfo.strException = "修改指定的列内容异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }


        /// <summary>
        /// 按条件查询
        /// </summary>
        /// <param name="strDcid">调查问卷ID</param>
        /// <param name="columnname">字段名</param>
        /// <param name="strNeirong">字段内容包括在其中</param>
        public LS.Model.datasetinfo selectList_project(string strDcid, string columnname, string strNeirong) {
            dsinfo = new LS.Model.datasetinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // Matching uses equality, so a row is returned only when the whole column value
                // equals strNeirong; only the id column comes back.
                myc.CommandText = "select id from dc_list where [dcid]=@dcid and " + quoteColumn(columnname) + "=@neirong ";
                myc.Parameters.AddWithValue("@dcid", strDcid);
                myc.Parameters.AddWithValue("@neirong", strNeirong);
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
                da.SelectCommand = myc;
                System.Data.DataSet ds = new System.Data.DataSet();
                try {
                    da.Fill(ds);
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_listDAO.cs selectList_project", ex.Message);
                    dsinfo.strException = "按条件查询异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }


        private static string quoteColumn(string name) {
            // A null name becomes an empty string, and surrounding spaces are trimmed before
            // quoting.
            string n = (name ?? "").Trim();
            // A name that is already bracketed is unwrapped, and its escaped ]] is turned back
            // into ], so it is not quoted twice. For example, [A5] becomes A5 and then [A5] again,
            // while a]b becomes [a]]b].
            if (n.Length > 1 && n.StartsWith("[") && n.EndsWith("]")) {
                n = n.Substring(1, n.Length - 2).Replace("]]", "]");
            }
            // QuoteIdentifier wraps the name in brackets and doubles any ] inside it, so the name
            // cannot close the identifier early.
            return new System.Data.SqlClient.SqlCommandBuilder().QuoteIdentifier(n);
        }

        private static string quoteColumnList(string columns) {
            // Splits on every comma, so a comma inside a bracketed name is treated as a separator
            // between two names.
            string[] parts = (columns ?? "").Split(',');
            for (int i = 0; i < parts.Length; i++) {
                string p = parts[i].Trim();
                // Only a part that is exactly * after trimming passes through unquoted; for
                // example "A1, *" becomes [A1],*.
                parts[i] = p == "*" ? p : quoteColumn(p);
            }
            return string.Join(",", parts);
        }

        /// <summary>
        /// All fields are set inline, so construction needs no setup and no connection opens until
        /// a method runs.
        /// </summary>
        public dc_listDAO() {
        }
    }
}
