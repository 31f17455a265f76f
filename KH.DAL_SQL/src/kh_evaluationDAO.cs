/*
 * Reads and writes staff evaluation records in the kh_evaluation table and per-period settings in
 * kh_evaluationset on SQL Server, each data method building its own SqlConnection from the
 * decrypted "lsstring" connection string. Query methods put a filled DataSet into a datasetinfo,
 * while write and count methods put an affected-row count or a scalar count into a transitinfo.
 * When a failure is caught, it is logged through exlog and a user-facing message is placed in
 * strException, so callers must test strException before reading ds or the counts. Several queries
 * first ask projectB_DAO for a department's score-item columns, append them after a fixed column
 * list, and then rename those result columns by position to the items' display names. Score-item
 * columns are added to and dropped from kh_evaluation at runtime by ALTER TABLE, and locking or
 * deleting a period touches both the settings row and the records of that period.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Text;

namespace KH.DAL_SQL
{
    /// <summary>
    /// Data access for evaluation records and periods. Every public data method reassigns trinfo or
    /// dsinfo at its start, so these fields only hold the working result of the latest call on this
    /// instance.
    /// </summary>
    public class kh_evaluationDAO
    {
        //定义变量
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
	    /// <summary>
	    /// Result holder for query methods, replaced at the start of each query. The dynamic-column
	    /// queries later overwrite it with the object returned by projectB_DAO and then set that
	    /// object's ds to their own result.
	    /// </summary>
	    LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();

	    /// <summary>
	    /// Each catch block passes it a tag naming the file and method, plus the exception message,
	    /// before the generic user-facing message is set.
	    /// </summary>
	    LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception(); //定义异常类型记录对象
         
        /// <summary>
        /// Supplies the score-item field lists, as rows with 列名 and 字段名称, that the dynamic-column
        /// queries append to their SELECT and then rename.
        /// </summary>
        kh_projectB_DAO projectB_DAO = new kh_projectB_DAO();

        /// <summary>
        /// Decrypts the configured "lsstring" connection string, and every data method goes through
        /// it rather than using the raw configuration value.
        /// </summary>
        LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();

        /// <summary>
        /// 添加字符串参数，空值按空字符串处理
        /// </summary>
        private static void AddParameter(SqlCommand comm, string strName, string strValue)
        {
            // Most string parameters in this class go through this helper. A null value is sent as
            // an empty string, because AddWithValue with a null value leaves the parameter
            // unsupplied at execution. For example, a null evaluator is compared as '' in SQL.
            comm.Parameters.AddWithValue(strName, strValue ?? string.Empty);
        }

        /// <summary>
        /// 将列名加上方括号并转义
        /// </summary>
        private static string QuoteName(string strName)
        {
            // Wraps an identifier in square brackets and doubles any closing bracket, so the whole
            // name stays one identifier: "a]b" becomes "[a]]b]". A null name yields "[]". It is
            // used for the item columns in inserts, updates and ALTER TABLE statements.
            return "[" + (strName ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// 按照人员和考核周期查询考核情况
        /// </summary>
        /// <param name="strZhengjin">人员编号</param>
        /// <param name="strEvaluationdate">考核周期</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectEvaluation(string strZhengjin, string strEvaluationdate)
	    {
            // A fresh result object, so that ds or strException from a previous call cannot leak
            // into this one.
            dsinfo = new LS.Model.datasetinfo(); 
		    string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            // The connection is never opened here. SqlDataAdapter.Fill opens a closed connection
            // itself and closes it again when it is done.
            SqlConnection con = new SqlConnection(strcon);
            // Returns every column of the matching rows, including the dynamic score-item columns,
            // under their physical column names rather than display names.
            SqlDataAdapter myCommand = new SqlDataAdapter(@"select *  from [kh_evaluation] where [人员编号]=@zhengjin AND [考核周期]= @evaluationdate", con);
            AddParameter(myCommand.SelectCommand, "@zhengjin", strZhengjin);
            AddParameter(myCommand.SelectCommand, "@evaluationdate", strEvaluationdate);
		    DataSet ds = new DataSet();
		    try
		    {
			    // On success strException stays null, and that is the condition callers test.
			    myCommand.Fill(ds);
			    dsinfo.ds = ds;
		    }
		    catch (Exception exstatus)
		    {
		        // The tag records the origin in the log, while the message returned to users stays
		        // generic.
		        exlog.insexception("kh_evaluationDAO.cs selectEvaluation", exstatus.Message);

                dsinfo.strException = "查询记录异常。";
			    return dsinfo;
		    }
            return dsinfo;
	    }

        /// <summary>
        /// 按照人员、考核周期和评价人查询考核情况
        /// </summary>
        /// <param name="strZhengjin">人员编号</param>
        /// <param name="strEvaluationdate">考核周期</param>
        /// <param name="strLeveler">评价人</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectEvaluation_leveler(string strZhengjin, string strEvaluationdate, string strLeveler)
        {
            dsinfo = new LS.Model.datasetinfo();
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            SqlConnection con = new SqlConnection(strcon);
            // Same lookup as the two-argument query, with an exact evaluator match added. An empty
            // or null evaluator matches only rows whose 评价人 is ''.
            SqlDataAdapter myCommand = new SqlDataAdapter(@"select *  from [kh_evaluation] where [人员编号]=@zhengjin AND [考核周期]= @evaluationdate AND [评价人]= @leveler ", con);
            AddParameter(myCommand.SelectCommand, "@zhengjin", strZhengjin);
            AddParameter(myCommand.SelectCommand, "@evaluationdate", strEvaluationdate);
            AddParameter(myCommand.SelectCommand, "@leveler", strLeveler);
            DataSet ds = new DataSet();
            try
            {
                myCommand.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exstatus)
            {
                exlog.insexception("kh_evaluationDAO.cs selectEvaluation_leveler", exstatus.Message);

                dsinfo.strException = "查询记录异常。";
                return dsinfo;
            }
            return dsinfo;
        }


        /// <summary>
        /// 按照考核周期、所属机构和评价人查询考核情况
        /// </summary>
        /// <param name="strEvaluationdate">考核周期</param>
        /// <param name="strDepartment">所属机构</param>
        /// <param name="strLeveler">评价人</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectEvaluation(string strEvaluationdate, string strDepartment, string strLeveler)
	    {
            dsinfo = new LS.Model.datasetinfo(); 
		    string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
		    // Here the connection is disposed by using, and Fill still opens and closes it on its
		    // own.
		    using(SqlConnection con= new SqlConnection(strcon))
            {
                #region 显示记录
                // Filters on department, period and evaluator, and all three values are sent as
                // parameters.
                string strSelected = "[所属机构]=@department AND [考核周期]= @evaluationdate AND [评价人]= @leveler  ";

                // Replaces dsinfo with projectB_DAO's result, whose first table lists the
                // department's score items. If that lookup reported an error, its object with
                // strException set is returned as it is.
                dsinfo = projectB_DAO.selectField(strDepartment);
                if (dsinfo.strException != null)
                {
                    return dsinfo;
                }

                // Each row gives a physical column name in 列名 and a display name in 字段名称.
                DataTable dt = dsinfo.ds.Tables[0];

                StringBuilder strSql_field = new StringBuilder();

                for (int index = 0; index < dt.Rows.Count; index++)
                {
                    // 列名 values are appended verbatim after a leading comma, so each one must
                    // already be a valid column reference. With rows A and B this yields ",A,B".
                    strSql_field.Append("," + dt.Rows[index]["列名"].ToString());
                }

                // Six fixed columns come first, so the score items begin at result column index 6.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select [人员编号],[姓名],[所属机构],[考核周期],[考核得分],[考核等第] " + strSql_field.ToString() + " from kh_evaluation where " + strSelected, con);
                AddParameter(myCommand.SelectCommand, "@department", strDepartment);
                AddParameter(myCommand.SelectCommand, "@evaluationdate", strEvaluationdate);
                AddParameter(myCommand.SelectCommand, "@leveler", strLeveler);

                DataSet ds = new DataSet();
                // This Fill is not inside a try. A database error here therefore reaches the
                // caller as an exception instead of setting strException.
                myCommand.Fill(ds);

                // Renames by position: with two field rows, result columns 6 and 7 take the first
                // and second 字段名称 values. This depends on the SELECT listing the fields in the
                // same order as dt's rows.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ds.Tables[0].Columns[i + 6].ColumnName = dt.Rows[i]["字段名称"].ToString();
                }

                // Swaps the field list for the query result inside the object projectB_DAO
                // returned, so the caller receives only the renamed data.
                dsinfo.ds = ds;
                #endregion
            }
            return dsinfo;
	    }


        /// <summary>
        /// 按照考核周期查询所属机构
        /// </summary>
        /// <param name="strEvaluationdate">考核周期</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectEvaluation(string strEvaluationdate)
	    {
            dsinfo = new LS.Model.datasetinfo(); 
		    string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            SqlConnection con = new SqlConnection(strcon);
            // Distinct departments that have at least one record in the given period. A period
            // with no records yields an empty table, not an error.
            SqlDataAdapter myCommand = new SqlDataAdapter(@"select distinct [所属机构]  from [kh_evaluation] where [考核周期]= @evaluationdate", con);
            AddParameter(myCommand.SelectCommand, "@evaluationdate", strEvaluationdate);
		    DataSet ds = new DataSet();
		    try
		    {
			    myCommand.Fill(ds);
			    dsinfo.ds = ds;
		    }
		    catch (Exception exstatus)
		    {
		        exlog.insexception("kh_evaluationDAO.cs selectEvaluation", exstatus.Message);

                dsinfo.strException = "查询所属机构异常。";
			    return dsinfo;
		    }
            return dsinfo;
	    }

        /// <summary>
        /// 按照指标查询绩效考核情况
        /// </summary>
        /// <param name="strStaff">人员编号</param>
        /// <param name="strEvaluationdate1">起始考核周期</param>
        /// <param name="strEvaluationdate2">结束考核周期</param>
        /// <param name="strLeveler">评价人</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectEvaluation(string strStaff, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            // Keeps the raw evaluator value for the @leveler parameter, because strLeveler is
            // about to be replaced by a SQL fragment.
            string strLevelerValue = strLeveler;
            // There are three cases. "-1" excludes rows whose 评价人 is '0', '1' or '2'. "" adds no
            // evaluator filter. Anything else, including null (which a switch on a string sends to
            // default), must match 评价人 exactly through @leveler.
            switch (strLeveler)
            {
                case "-1":
                    strLeveler = " AND [评价人]!='0' AND [评价人]!='1' AND [评价人]!='2'";
                    break;
                case "":
                    strLeveler = "";
                    break;
                default:
                    strLeveler = " AND [评价人]=@leveler ";
                    break;
            }

            dsinfo = new LS.Model.datasetinfo();
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection con = new SqlConnection(strcon))
            {
                // The int bounds are written into the SQL as digits and are inclusive at both
                // ends. Only records whose 数据锁定 is '锁' qualify, and the evaluator fragment is
                // appended last.
                string strSelected = "[人员编号]=@staff  AND [考核周期]>=" + strEvaluationdate1.ToString() + " AND  [考核周期]<=" + strEvaluationdate2.ToString() + "  AND [数据锁定]='锁' " + strLeveler + " ";

                // First pass: finds the distinct departments in which this person has matching
                // locked records, so that the field list can cover all of them.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select distinct  [所属机构] from [kh_evaluation] where " + strSelected, con);
                AddParameter(myCommand.SelectCommand, "@staff", strStaff);
                // @leveler is always added, even when the fragment does not reference it, because
                // SQL Server ignores a declared parameter that the statement never uses.
                AddParameter(myCommand.SelectCommand, "@leveler", strLevelerValue);
                DataSet ds = new DataSet();
                try
                {
                    myCommand.Fill(ds);

                    // selectField_ds derives the score-item list from the department table just
                    // filled. If it reports an error, its own result object is returned, not
                    // dsinfo.
                    LS.Model.datasetinfo dsinfo_field = projectB_DAO.selectField_ds(ds);
                    if (dsinfo_field.strException != null)
                    {
                        return dsinfo_field;
                    }

                    DataTable dt = dsinfo_field.ds.Tables[0];

                    StringBuilder strSql_field = new StringBuilder();

                    for (int index = 0; index < dt.Rows.Count; index++)
                    {
                        strSql_field.Append("," + dt.Rows[index]["列名"].ToString());
                    }

                    // The second pass reuses the same filter text, so it returns exactly the rows
                    // whose departments produced the field list, ordered by period.
                    SqlDataAdapter myCommand_lock = new SqlDataAdapter(@"select [人员编号],[姓名],[所属机构],[考核周期],[考核得分],[考核等第] " + strSql_field.ToString() + " from kh_evaluation where " + strSelected + " order by [考核周期]", con);
                    AddParameter(myCommand_lock.SelectCommand, "@staff", strStaff);
                    AddParameter(myCommand_lock.SelectCommand, "@leveler", strLevelerValue);

                     DataSet ds_rel = new DataSet();
                    myCommand_lock.Fill(ds_rel);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Same positional rename as in the department query, starting after the
                        // six fixed columns.
                        ds_rel.Tables[0].Columns[i + 6].ColumnName = dt.Rows[i]["字段名称"].ToString();
                    }

                    dsinfo.ds = ds_rel;

                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs selectEvaluation", exstatus.Message);

                    dsinfo.strException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }


        /// <summary>
        /// 按照指标查询资金考核统计情况
        /// </summary>
        /// <param name="strLeveler"></param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectEvaluation_tongji(string strStaff, int nEvaluationdate, string strLeveler)
        {
            string strLevelerValue = strLeveler;
            // Same evaluator mapping as in the range query above, with the original value kept in
            // strLevelerValue for the parameter.
            switch (strLeveler)
            {
                case "-1":
                    strLeveler = " AND [评价人]!='0' AND [评价人]!='1' AND [评价人]!='2'";
                    break;
                case "":
                    strLeveler = "";
                    break;
                default:
                    strLeveler = " AND [评价人]=@leveler ";
                    break;
            }

            dsinfo = new LS.Model.datasetinfo(); 
		    string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection con = new SqlConnection(strcon))
            {
                // All columns for one person in one period, with the three-way evaluator filter.
                // The period int is placed in the SQL as digits, and the staff value is sent as a
                // parameter.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select * from [kh_evaluation] where [人员编号]=@staff  AND [考核周期]=" + nEvaluationdate.ToString() + " " + strLeveler, con);
                AddParameter(myCommand.SelectCommand, "@staff", strStaff);
                AddParameter(myCommand.SelectCommand, "@leveler", strLevelerValue);
                DataSet ds = new DataSet();
                try
                {
                    myCommand.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs selectEvaluation_tongji", exstatus.Message);

                    dsinfo.strException = "按条件查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 增加考核记录
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo Addevaluation(string[] arrProject, double[] arrDetail, string strZhengjian, string strStaffName, string strDepartment, string strDate, string strLeveler, string strSum, string strLevel)
        {
            trinfo = new LS.Model.transitinfo(); 
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) 
            {
                StringBuilder strSql_field = new StringBuilder();
                // The fixed columns come first. 数据锁定 is set to the literal '未锁', so new records
                // start unlocked, which matches the state addevaluationdate gives a new period.
                strSql_field.Append("[数据锁定],[人员编号],[姓名],[所属机构],[考核周期],[评价人],[考核得分],[考核等第]");
                // Each item name is bracket-quoted and appended in order. arrProject and arrDetail
                // are paired by position, so their lengths must match, or the INSERT fails with a
                // column/value count mismatch that is caught and logged.
                for (int index = 0; index < arrProject.Count(); index++)
                {
                    strSql_field.Append("," + QuoteName(arrProject[index]));
                }
                StringBuilder strSql_value = new StringBuilder();
                // These values line up one-to-one with the eight fixed columns listed above.
                strSql_value.Append("'未锁',@zhengjian,@staffname,@department,@date,@leveler,@sum,@level");
                // Invariant formatting writes 3.5 as "3.5" even where the thread culture would
                // produce "3,5", which SQL would read as two separate values.
                for (int index = 0; index < arrDetail.Count(); index++)
                {
                    // Scores are written as literals using double.ToString under the invariant
                    // culture, not as parameters.
                    strSql_value.Append("," + arrDetail[index].ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                SqlCommand comm = con.CreateCommand();
                // For example, arrProject {"X"} with arrDetail {2.5} gives insert into
                // [kh_evaluation] (...,[考核等第],[X]) values('未锁',@zhengjian,...,@level,2.5).
                comm.CommandText = "insert into [kh_evaluation]  (" + strSql_field.ToString() + ") values(" + strSql_value.ToString() + ")";
                AddParameter(comm, "@zhengjian", strZhengjian);
                AddParameter(comm, "@staffname", strStaffName);
                AddParameter(comm, "@department", strDepartment);
                AddParameter(comm, "@date", strDate);
                AddParameter(comm, "@leveler", strLeveler);
                AddParameter(comm, "@sum", strSum);
                AddParameter(comm, "@level", strLevel);
                try
                {
                    // A connection created just above is always Closed at this point, so Open
                    // always runs here.
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    // ExecuteNonQuery returns the number of rows inserted, which is 1 for this
                    // single-row insert.
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs Addevaluation", exstatus.Message);
                    trinfo.strException = "添加考核记录异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }


        /// <summary>
        /// 修改考核记录
        /// </summary>
        /// <param name="arrProject">考核项目</param>
        /// <param name="arrDetail">项目得分</param>
        /// <param name="strId">记录编号</param>
        /// <param name="strSum">考核得分</param>
        /// <param name="strLevel">考核等第</param>
        /// <returns></returns>
        public LS.Model.transitinfo Updateevaluation(string[] arrProject, double[] arrDetail, string strId, string strSum, string strLevel)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                StringBuilder strSql_code = new StringBuilder();
                // Total score and grade are sent as parameters, and the item scores follow as
                // literals.
                strSql_code.Append("[考核得分]=@sum ,[考核等第]=@level");
                // arrDetail is indexed by arrProject's positions. Extra scores are ignored, and
                // too few scores throw IndexOutOfRangeException here, before the try, so that
                // error reaches the caller.
                for (int index = 0; index < arrProject.Count(); index++)
                {
                    // Each pair becomes ,[name]='value'. For [X] and 2.5 that is ,[X]='2.5', a
                    // quoted literal that SQL Server converts to the column's type.
                    strSql_code.Append("," + QuoteName(arrProject[index]) + "='" + arrDetail[index].ToString(System.Globalization.CultureInfo.InvariantCulture) + "'");
                }

                SqlCommand comm = con.CreateCommand();
                // Only the row with this id changes, so rowsnum 0 means that no row had the given
                // id.
                comm.CommandText = "UPDATE kh_evaluation SET   " + strSql_code.ToString() + " WHERE [id]= @id";
                AddParameter(comm, "@sum", strSum);
                AddParameter(comm, "@level", strLevel);
                AddParameter(comm, "@id", strId);
                try
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs Updateevaluation", exstatus.Message);
                    trinfo.strException = "修改考核记录异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
	
        /// <summary>
        /// 增加考核周期
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo addevaluationdate(string strEvaluationdate, string strScope, int nRatio)
        {
            trinfo = new LS.Model.transitinfo(); 
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                comm.CommandType = System.Data.CommandType.Text;
                // A new period row starts with lock '未锁', and scope and departmentratio are stored
                // as given.
                comm.CommandText = "INSERT INTO kh_evaluationset (evaluationdate,lock,scope,departmentratio) VALUES (@evaluationdate,@lock,@scope,@departmentratio)";

                // This value goes straight to AddWithValue without the null-to-empty helper, so a
                // null period leaves the parameter unsupplied and the insert ends in the catch.
                comm.Parameters.AddWithValue("@evaluationdate", strEvaluationdate);
                comm.Parameters.AddWithValue("@lock", "未锁");
                comm.Parameters.AddWithValue("@scope", strScope);
                // nRatio is an int, so AddWithValue sends it as an integer parameter.
                comm.Parameters.AddWithValue("@departmentratio", nRatio);

                try
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs addevaluationdate", exstatus.Message);
                    trinfo.strException = "添加考核周期异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        //查询
        public LS.Model.transitinfo selectevaluationdateconn(string strEvaluationdate)
        {
            trinfo = new LS.Model.transitinfo(); 
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                // Counts the settings rows for the period. A result above zero means the period is
                // already defined.
                comm.CommandText = "select count(*) from kh_evaluationset where evaluationdate=@evaluationdate";
                comm.Parameters.AddWithValue("@evaluationdate", strEvaluationdate);
                comm.CommandType = System.Data.CommandType.Text;
                try
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    // count(*) comes back boxed as an int, and Convert.ToInt32 turns it into
                    // rowscount.
                    trinfo.rowscount = Convert.ToInt32(comm.ExecuteScalar());
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs selectevaluationdateconn", exstatus.Message);

                    trinfo.strException = "查询考核周期异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 查询考核设置的记录信息
        /// </summary>
        /// <returns></returns>
	    public LS.Model.datasetinfo selectevaluationdate()
	    {
            dsinfo = new LS.Model.datasetinfo(); 
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // All settings rows, ascending by evaluationdate.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select * from [kh_evaluationset] order by evaluationdate", con);
                DataSet ds = new DataSet();
                try
                {
                    myCommand.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs selectevaluationdate", exstatus.Message);
                    dsinfo.strException = "查询考核管理设置异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
	    }

        /// <summary>
        /// 查询考核设置的年份信息
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectevaluationdate_y()
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Only the distinct evaluationdate values, ascending, with no other settings
                // columns.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select distinct evaluationdate from [kh_evaluationset] order by evaluationdate", con);
                DataSet ds = new DataSet();
                try
                {
                    myCommand.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs selectevaluationdate_y", exstatus.Message);
                    dsinfo.strException = "查询绩效考核年度列表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 按指定的考核周期查询状态信息
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectevaluationdate(string strEvaluationdate)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Settings rows for one period, including its lock state, scope and ratio.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select * from [kh_evaluationset] where evaluationdate= @evaluationdate", con);
                AddParameter(myCommand.SelectCommand, "@evaluationdate", strEvaluationdate);
                DataSet ds = new DataSet();
                try
                {
                    myCommand.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs selectevaluationdate", exstatus.Message);

                    dsinfo.strException = "查询绩效考核状态异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 按照锁定状态查询考核周期
        /// </summary>
        /// <param name="strLock">锁定状态</param>
        /// <returns></returns>
        public LS.Model.datasetinfo selectevaluationdate_lock(string strLock)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Settings rows whose lock equals strLock, such as the '未锁' value written by
                // addevaluationdate, ascending by period.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select * from [kh_evaluationset] where lock = @lock  order by evaluationdate", con);
                AddParameter(myCommand.SelectCommand, "@lock", strLock);
                DataSet ds = new DataSet();
                try
                {
                    myCommand.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs selectevaluationdate_lock", exstatus.Message);

                    dsinfo.strException = "查询考核管理设置异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }


        /// <summary>
        /// 删除考核日期的记录
        /// </summary>
        /// <param name="strEvaluationdate"></param>
        /// <returns></returns>
        public LS.Model.transitinfo delevaluationdate(string strEvaluationdate)
        {
            trinfo = new LS.Model.transitinfo(); 
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                comm.CommandType = System.Data.CommandType.Text;
                // Removes the period's settings row.
                comm.CommandText = "DELETE kh_evaluationset where evaluationdate=@evaluationdate ";
                comm.Parameters.AddWithValue("@evaluationdate", strEvaluationdate);

                SqlCommand comm_data = con.CreateCommand();
                comm_data.CommandType = System.Data.CommandType.Text;
                // Removes every evaluation record for the same period.
                comm_data.CommandText = "DELETE kh_evaluation where [考核周期]=@evaluationdate";
                comm_data.Parameters.AddWithValue("@evaluationdate", strEvaluationdate);

                try
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    // rowsnum reports only the settings rows deleted. The record count from the
                    // second statement is discarded.
                    trinfo.rowsnum = comm.ExecuteNonQuery();

                    // This runs after the settings delete on the same connection with no
                    // transaction. If it fails, the settings row is already gone while
                    // strException is set.
                    comm_data.ExecuteNonQuery();
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs delevaluationdate", exstatus.Message);
                    trinfo.strException = "删除考核数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 设置考核周期的锁定状态
        /// </summary>
        /// <param name="nEvaluationdate">考核周期</param>
        /// <param name="strLock">锁定状态</param>
        /// <returns></returns>
        public LS.Model.transitinfo lockevaluationdate(int nEvaluationdate,string strLock)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                comm.CommandType = System.Data.CommandType.Text;
                // The period int goes into the SQL as digits, while the lock value is sent as a
                // parameter.
                comm.CommandText = "UPDATE kh_evaluationset SET lock=@lock where evaluationdate=" + nEvaluationdate.ToString() + " ";
                AddParameter(comm, "@lock", strLock);

                SqlCommand comm_data = con.CreateCommand();
                comm_data.CommandType = System.Data.CommandType.Text;
                // Copies the same lock value onto every record of the period, which is the column
                // the range query's [数据锁定]='锁' condition reads.
                comm_data.CommandText = "UPDATE kh_evaluation SET [数据锁定]=@lock where [考核周期]=" + nEvaluationdate.ToString();
                AddParameter(comm_data, "@lock", strLock);
                try
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    // rowsnum reflects only the settings update. It is 0 when no settings row
                    // exists for the period, even if records were still updated.
                    trinfo.rowsnum = comm.ExecuteNonQuery();

                    comm_data.ExecuteNonQuery();
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs lockevaluationdate", exstatus.Message);
                    trinfo.strException = "锁定考核周期异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
		
		/// <summary>
        /// 增加考核项目列
        /// </summary>
        /// <returns></returns>
	    public LS.Model.transitinfo insproject(string strproject)
	    {
            trinfo = new LS.Model.transitinfo(); 
		    string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
		    using(SqlConnection con= new SqlConnection(strcon))
		    {
			    SqlCommand comm = con.CreateCommand();
			    comm.CommandType = System.Data.CommandType.Text;
                // Adds a nullable float column named by strproject, so existing records get NULL
                // for the new item. "X" gives alter table [kh_evaluation] add [X] [float] null,
                // and a name that already exists makes the statement fail into the catch.
                comm.CommandText = "alter table [kh_evaluation] add " + QuoteName(strproject) + " [float] null";

			    try
			    {
				    if(con.State == ConnectionState.Closed)
				    {
					    con.Open();
				    }
				    
				    // A successful statement leaves trinfo with no rowsnum set, so callers rely
				    // only on strException being null.
				    comm.ExecuteNonQuery();
			    }
			    catch(Exception exstatus)
			    {
				    exlog.insexception("evaluationDAO.cs insproject",exstatus.Message);
				    trinfo.strException = "插入项目异常。";
				    return trinfo;
			    }
		    }
            return trinfo;
	    }	
	
		/// <summary>
        /// 删除考核项目列
        /// </summary>
        /// <returns></returns>
	    public LS.Model.transitinfo delproject(string strProject)
	    {
            trinfo = new LS.Model.transitinfo(); 
		    string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
		    using(SqlConnection con= new SqlConnection(strcon))
		    {
			    SqlCommand comm = con.CreateCommand();
			    comm.CommandType = System.Data.CommandType.Text;
                // Drops the column and its data for every record. A name that is not a column
                // makes the statement fail into the catch.
                comm.CommandText = "alter table [kh_evaluation] drop column " + QuoteName(strProject) + " ";

			    try
			    {
				    if(con.State == ConnectionState.Closed)
				    {
					    con.Open();
				    }
				    
				    comm.ExecuteNonQuery();
			    }
			    catch(Exception exstatus)
			    {
				    exlog.insexception("evaluationDAO.cs delproject",exstatus.Message);
				    trinfo.strException = "删除项目异常。";
				    return trinfo;
			    }
		    }
            return trinfo;
	    }

        //考核周期查询
        public LS.Model.datasetinfo selectevaluationdate_year(string strEvaluationdate)
	    {
		    dsinfo = new LS.Model.datasetinfo();
		    string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
		    using(SqlConnection con= new SqlConnection(strcon))
		    {
                // Same lookup as selectevaluationdate(string), but a failure is reported with its
                // own message.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select * from [kh_evaluationset] where evaluationdate=@evaluationdate ", con);
                AddParameter(myCommand.SelectCommand, "@evaluationdate", strEvaluationdate);
			
			    DataSet ds = new DataSet();

			    try
			    {
				    myCommand.Fill(ds);
				    dsinfo.ds = ds;
			    }
			    catch(Exception exstatus)
			    {
				    exlog.insexception("kh_evaluationDAO.cs selectevaluationdate",exstatus.Message);

                    dsinfo.strException = "查询考核周期异常。";
				    return dsinfo;
			    }
		    }
		    return dsinfo;
	    }	

        /// <summary>
        /// 按照条件统计考核记录数
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo selectconn(string strStaff, string strDepartment, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            string strLevelerValue = strLeveler;
            switch (strLeveler)
            {
                case "-1":
                    strLeveler = " AND [评价人]!='0' AND [评价人]!='1' AND [评价人]!='2'";
                    break;
                case "":
                    strLeveler = "";
                    break;
                default:
                    strLeveler = " AND [评价人]=@leveler ";
                    break;
            }

            // Counts rows under the same filter text as the paged selectevaluation. The two must
            // stay in step, or paging totals will not match the pages returned.
            trinfo = new LS.Model.transitinfo(); 
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = con.CreateCommand();
                string strSelected = "";
                // The department value "所有" turns the department condition off. Any other value
                // must equal 所属机构 exactly.
                if (strDepartment == "所有")
                {
                    // A person matches by exact 人员编号 or by 姓名 containing the search text. An empty
                    // search gives LIKE '%%', which matches every non-null name. The int bounds
                    // are written as quoted literals and are inclusive.
                    strSelected = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "' " + strLeveler + ")";
                }
                else
                {
                    strSelected = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@department AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "' " + strLeveler + ")";
                }

                comm.CommandText = "select count(*) from kh_evaluation where " + strSelected + "  ";
                AddParameter(comm, "@staff", strStaff);
                // @department is added in both branches. When the "所有" branch leaves it out of the
                // SQL, SQL Server ignores the unused parameter.
                AddParameter(comm, "@department", strDepartment);
                AddParameter(comm, "@leveler", strLevelerValue);

                comm.CommandType = System.Data.CommandType.Text;
                try
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    trinfo.rowscount = Convert.ToInt32(comm.ExecuteScalar());
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs.cs selectconn", exstatus.Message);

                    trinfo.strException = "查询数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 按照条件分页查询考核情况
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectevaluation(int nStar, int Record_Per_Page, string strStaff, string strDepartment, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            string strLevelerValue = strLeveler;
            switch (strLeveler)
            {
                case "-1":
                    strLeveler = " AND [评价人]!='0' AND [评价人]!='1' AND [评价人]!='2'";
                    break;
                case "":
                    strLeveler = "";
                    break;
                default:
                    strLeveler = " AND [评价人]=@leveler ";
                    break;
            }

            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                try
                {
                    // The field list follows the department choice: selectField_All for "所有",
                    // otherwise selectField for that department.
                    if (strDepartment == "所有")
                    {
                        dsinfo = projectB_DAO.selectField_All();
                    }
                    else
                    {
                        dsinfo = projectB_DAO.selectField(strDepartment);
                    }
                    if (dsinfo.strException != null)
                    {
                        return dsinfo;
                    }

                    StringBuilder strSql_field = new StringBuilder();

                    for (int index = 0; index < dsinfo.ds.Tables[0].Rows.Count; index++)
                    {
                        strSql_field.Append("," + dsinfo.ds.Tables[0].Rows[index]["列名"].ToString());
                    }

                    DataTable dt = dsinfo.ds.Tables[0];

                    string strSelected = "";

                    if (strDepartment == "所有")
                    {
                        strSelected = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "' " + strLeveler + ")";
                    }
                    else
                    {
                        strSelected = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@department AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "' " + strLeveler + ")";
                    }

                    // Pages by exclusion. The inner TOP nStar picks the newest nStar matching ids,
                    // and the outer TOP Record_Per_Page returns the next ones in descending id
                    // order. With nStar 20 and Record_Per_Page 10 the result is matching rows 21
                    // to 30. With nStar 0 the inner set is empty, giving the first page.
                    SqlDataAdapter myCommand = new SqlDataAdapter(@"select TOP " + Record_Per_Page.ToString() + " [数据锁定],[id],[人员编号],[姓名],[所属机构],[考核周期],[考核得分],[考核等第] " + strSql_field.ToString() + " from kh_evaluation where " + strSelected + "  AND ( [id] not in (select TOP " + nStar.ToString() + " [id] from kh_evaluation where " + strSelected + " Order by [id] desc)) order by [id] desc", con);
                    AddParameter(myCommand.SelectCommand, "@staff", strStaff);
                    AddParameter(myCommand.SelectCommand, "@department", strDepartment);
                    AddParameter(myCommand.SelectCommand, "@leveler", strLevelerValue);

                    DataSet ds = new DataSet();
                    myCommand.Fill(ds);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Eight fixed columns, including 数据锁定 and id, come before the items, so
                        // renaming starts at index 8.
                        ds.Tables[0].Columns[i + 8].ColumnName = dt.Rows[i]["字段名称"].ToString();
                    }

                    // The field lookup, the fill and the rename all sit in the try here, so any of
                    // their failures are logged and reported through strException.
                    dsinfo.ds = ds;
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs.cs selectevaluation", exstatus.Message);
                    dsinfo.strException = "查询数据异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

       

        /// <summary>
        /// 按照条件查询考核情况
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectevaluation(string strStaff, string strDepartment, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            string strLevelerValue = strLeveler;
            switch (strLeveler)
            {
                case "-1":
                    strLeveler = " AND [评价人]!='0' AND [评价人]!='1' AND [评价人]!='2'";
                    break;
                case "":
                    strLeveler = "";
                    break;
                default:
                    strLeveler = " AND [评价人]=@leveler ";
                    break;
            }

            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {

                if (strDepartment == "所有")
                {
                    dsinfo = projectB_DAO.selectField_All();
                }
                else
                {
                    dsinfo = projectB_DAO.selectField(strDepartment);
                }
                if (dsinfo.strException != null)
                {
                    return dsinfo;
                }

                StringBuilder strSql_field = new StringBuilder();

                for (int index = 0; index < dsinfo.ds.Tables[0].Rows.Count; index++)
                {
                    strSql_field.Append("," + dsinfo.ds.Tables[0].Rows[index]["列名"].ToString());
                }

                DataTable dt = dsinfo.ds.Tables[0];

                string strSelected = "";

                if (strDepartment == "所有")
                {
                    strSelected = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "' " + strLeveler + ")";
                }
                else
                {
                    strSelected = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@department AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "' " + strLeveler + ")";
                }

                // Seven fixed columns and no id, so items start at index 7. Rows are ordered by
                // period, then grade, then id.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select [数据锁定],[人员编号],[姓名],[所属机构],[考核周期],[考核得分],[考核等第] " + strSql_field.ToString() + " from kh_evaluation where " + strSelected + " order by [考核周期],[考核等第],[id] ", con);
                AddParameter(myCommand.SelectCommand, "@staff", strStaff);
                AddParameter(myCommand.SelectCommand, "@department", strDepartment);
                AddParameter(myCommand.SelectCommand, "@leveler", strLevelerValue);

                
                DataSet ds = new DataSet();
                // Only the fill and the rename are guarded. The field lookup above runs outside
                // the try and reports its own errors through the strException it returns.
                try
                {
                    myCommand.Fill(ds);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ds.Tables[0].Columns[i + 7].ColumnName = dt.Rows[i]["字段名称"].ToString();
                    }

                    dsinfo.ds = ds;
                }
                catch (Exception exstatus)
                {
                    exlog.insexception("kh_evaluationDAO.cs selectevaluation", exstatus.Message);
                     dsinfo.strException = "查询数据异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }


        /// <summary>
        /// 按照指标查询考核等第
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectevaluation_rank(string strStaff, string strDepartment, int strEvaluationdate1, int strEvaluationdate2, string strLeveler)
        {
            string strLevelerValue = strLeveler;
            switch (strLeveler)
            {
                case "-1":
                    strLeveler = " AND [评价人]!='0' AND [评价人]!='1' AND [评价人]!='2'";
                    break;
                case "":
                    strLeveler = "";
                    break;
                default:
                    strLeveler = " AND [评价人]=@leveler ";
                    break;
            }

			dsinfo = new LS.Model.datasetinfo();
			string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
			using(SqlConnection con= new SqlConnection(strcon))
			{
                string strSelected = "";

                if (strDepartment == "所有")
                {
                    strSelected = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%')) AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "' " + strLeveler + ")";
                }
                else
                {
                    strSelected = "((([人员编号]=@staff) OR ([姓名] LIKE '%' + @staff + '%'))AND [所属机构]=@department AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "' " + strLeveler + ")";
                }

                // Distinct grades among the rows the list queries would return, ascending. NULL
                // grades collapse into a single DBNull row, because DISTINCT treats NULLs as
                // equal.
                SqlDataAdapter myCommand = new SqlDataAdapter(@"select distinct [考核等第] from kh_evaluation where " + strSelected + " order by [考核等第] ", con);
                AddParameter(myCommand.SelectCommand, "@staff", strStaff);
                AddParameter(myCommand.SelectCommand, "@department", strDepartment);
                AddParameter(myCommand.SelectCommand, "@leveler", strLevelerValue);

				DataSet ds = new DataSet();
				try
				{
					myCommand.Fill(ds);
					dsinfo.ds = ds;
				}
				catch(Exception exstatus)
				{
					exlog.insexception("kh_evaluationDAO.cs selectevaluation",exstatus.Message);
                    dsinfo.strException = "查询考核等第异常。";
				    return dsinfo;
				}
			}
			return dsinfo;
		}
		
		/// <summary>
        /// 按照人员和考核周期范围查询考核等第
        /// </summary>
        /// <returns></returns>
        public LS.Model.datasetinfo selectevaluation_rank(string strStaff, int strEvaluationdate1, int strEvaluationdate2)
	    {
            dsinfo = new LS.Model.datasetinfo();
		    string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
		    using(SqlConnection con= new SqlConnection(strcon))
		    {

                // No evaluator or department filter here. All of the person's records in the
                // inclusive range count, and only an exact 人员编号 match is used, not the name
                // search.
                string strSelected = "[人员编号]=@staff AND [考核周期]>='" + strEvaluationdate1.ToString() + "' AND [考核周期]<='" + strEvaluationdate2.ToString() + "'";

		    SqlDataAdapter myCommand = new SqlDataAdapter(@"select distinct [考核等第] from kh_evaluation where "+ strSelected + " order by [考核等第] ", con);
                AddParameter(myCommand.SelectCommand, "@staff", strStaff);
			
			    DataSet ds = new DataSet();
			    try
			    {
				    myCommand.Fill(ds);
				    dsinfo.ds = ds;
			    }
			    catch(Exception exstatus)
			    {
				    exlog.insexception("kh_evaluationDAO.cs selectevaluation",exstatus.Message);
                    dsinfo.strException = "查询考核等第异常。";
				    return dsinfo;
			    }
		    }
		    return dsinfo;
	    }


	}
}
