/*
 * Keeps a registry table, gz_project_a, whose rows tie a module name (project) to a table name,
 * view0 and managers, and creates, inspects and drops the tables those rows name. Each public
 * method opens its own SqlConnection from the decrypted "lsstring" connection string and runs one
 * query or statement. It reports through a transitinfo or datasetinfo result rather than throwing.
 * On failure the exception message is logged through exlog with a method label, a fixed message
 * goes into strException and the method returns at once. Registry rows and their tables are
 * changed by separate calls with no shared transaction, so keeping a module row and its table in
 * step takes two calls.
 */
using System;
using System.Linq;
using LS.Model;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace GZ.DAL_SQL
{
    public class gz_projectDAO
    {
        /// <summary>
        /// Turns the stored "lsstring" connection string into a usable one before every
        /// SqlConnection is built.
        /// </summary>
        private LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();
        private LS.DAL_SQL.ls_publicclass publicclassDAO = new LS.DAL_SQL.ls_publicclass();
        /// <summary>
        /// Each method assigns a new transitinfo here before working and returns that instance. A
        /// later call replaces the field but leaves a result already handed back untouched.
        /// </summary>
        private transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Same pattern as trinfo, for the methods that return a DataSet.
        /// </summary>
        private datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Receives a method label and the exception message on every failure path.
        /// </summary>
        private LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();

        /// <summary>
        /// Wraps a raw name in square brackets and doubles any closing bracket inside it, so it
        /// stays one identifier in the DDL built below. For example "a]b" becomes "[a]]b]", and
        /// null becomes "[]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        public transitinfo AddProjectA(Int32 nId,string strProject, string strTableName,string strView0,string strManagers)
        { //添加模块
            trinfo = new transitinfo();
            // The connection is disposed by the using block on both the success and the failure
            // path.
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                // The id is not generated here; the caller must supply a value not already used in
                // gz_project_a.
                cmd.CommandText = "INSERT INTO gz_project_a (id,project,tablename,view0,managers)" +
                                  "VALUES (@nId,@strProject,@strTableName,@view0,@managers)";
                cmd.Parameters.AddWithValue("@nId", nId);
                cmd.Parameters.AddWithValue("@strProject", strProject);
                cmd.Parameters.AddWithValue("@strTableName", strTableName);
                cmd.Parameters.AddWithValue("@view0", strView0);
                cmd.Parameters.AddWithValue("@managers", strManagers);
                try
                {
                    if (cn.State == ConnectionState.Closed) cn.Open();
                    // Holds the number of inserted rows, 1 when the insert succeeds.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs AddProjectA", ex.Message);
                    trinfo.strException = "添加模块异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo AddTable(string strTableName)
        { //创建工资表
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                // Only the table name varies; the five columns are fixed, with 序号 an identity
                // starting at 1 and step 1.
                cmd.CommandText = "CREATE TABLE " + QuoteIdentifier(strTableName) + 
                                  " ([序号] [int] IDENTITY (1,1) not null " +
                                  ", [人员编号] [nvarchar] (50) not null" +
                                  ",[姓名] [nvarchar] (50) not null" +
                                  ",[所属机构] [nvarchar] (50) not null" +
                                  ",[日期] [int] not null " +
                                  ") ";
                
                // Built from the raw name and quoted as a whole afterwards. For example "t1" gives
                // the index name "[ix_t1]".
                string strIndexName = "ix_" + strTableName;
     
                SqlCommand cmda = cn.CreateCommand();
                cmda.CommandText = "CREATE CLUSTERED INDEX " + QuoteIdentifier(strIndexName) + " ON " + QuoteIdentifier(strTableName) + " ([人员编号]) ";

                try
                {
                    if (cn.State == ConnectionState.Closed) cn.Open();
                    // The table must exist before the index on 人员编号 can be built, so the order
                    // matters. A table created before a failing index statement is not removed.
                    cmd.ExecuteNonQuery();
                    cmda.ExecuteNonQuery();
                    // Set to 1 only after both statements succeed, since DDL reports no useful row
                    // count.
                    trinfo.rowsnum = 1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs AddTable", ex.Message);
                    trinfo.strException = "创建工资表异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo selectTableRows(string strTableName)
        { //查询工资表列数
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                // syscolumns has one row per column of the object, so this counts columns. An
                // unknown table name makes OBJECT_ID return NULL and the count 0.
                cmd.CommandText = "select count(*) from syscolumns where id = OBJECT_ID(@strTableName)";
                // A null name is sent as DBNull, which also yields a count of 0.
                cmd.Parameters.AddWithValue("@strTableName", (object)strTableName ?? DBNull.Value);
                try
                {
                    if (cn.State == ConnectionState.Closed) cn.Open();
                    // The count goes into rowscount, not rowsnum.
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar().ToString());
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs selectTableRows", ex.Message);
                    trinfo.strException = "查询工资表异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo selectProjectRows(string strProject)
        { //查询strProject是否存在
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                // A result above 0 means the module name is already registered; names are not
                // enforced unique here.
                cmd.CommandText = "select count(*) from gz_project_a where project=@strProject";
                cmd.Parameters.AddWithValue("@strProject", strProject);
                try
                {
                    if (cn.State == ConnectionState.Closed) cn.Open();
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs selectProject", ex.Message);
                    trinfo.strException = "查询模块异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo selectProjectMaxId()
        { //查询主键最后一个的id
            // Replaces trinfo with whatever the shared helper returns for the id column of
            // gz_project_a; no connection is opened in this method.
            trinfo = publicclassDAO.selectMaxId("id", "gz_project_a");
            return trinfo;
        }

        public datasetinfo selectProject()
        { //查询项目
            dsinfo = new datasetinfo();

            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The connection is not opened explicitly, because Fill opens a closed connection
                // itself and closes it afterwards.
                SqlDataAdapter da = new SqlDataAdapter("select * from gz_project_a", cn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs selectProject", ex.Message);

                    dsinfo.strException = "查询模块列表异常。";
                    return dsinfo;
                }
                // Assigned only after Fill succeeds, so on failure ds stays unset and strException
                // carries the message.
                dsinfo.ds = ds;
            }
            return dsinfo;
        }

        public datasetinfo selectProjectAll(string strProject)
        { //查询项目
            dsinfo = new datasetinfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                // Returns every registry row for the module name, in a DataSet, as selectProject
                // does for the whole table.
                cmd.CommandText = "select * from gz_project_a where project =@project";
                cmd.Parameters.AddWithValue("@project", strProject);

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs selectProjectAll", ex.Message);
                    dsinfo.strException = "查询模块列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }

        public transitinfo selectTableName(string strProject)
        { //查询模块对应的表名称
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select tablename from gz_project_a where project = @strProject ";
                cmd.Parameters.AddWithValue("@strProject", strProject);
                try
                {
                    if (cn.State == ConnectionState.Closed) cn.Open();
                    // ExecuteScalar returns null when no row matches, so ToString throws and the
                    // catch fills strException. When several rows match, the first row's tablename
                    // is taken.
                    trinfo.strTable = cmd.ExecuteScalar().ToString();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs selectTableName", ex.Message);
                    trinfo.strException = "查询表名称异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo delTable(string strTableName)
        { //删除表
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                // The name is bracket-quoted because DDL cannot take it as a parameter. The
                // registry row pointing at this table is left in place.
                cmd.CommandText = "DROP TABLE " + QuoteIdentifier(strTableName);
                try
                {
                    if (cn.State == ConnectionState.Closed) cn.Open();
                    cmd.ExecuteNonQuery();
                    trinfo.rowsnum = 1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs delTable", ex.Message);
                    trinfo.strException = "删除表异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo delProject(string strProject)
        { //删除一条记录
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                // Deletes every registry row with this name, so duplicates all go; the module's
                // table itself is not dropped.
                cmd.CommandText = "DELETE gz_project_a where project=@project";
                cmd.Parameters.AddWithValue("@project", strProject);
                try
                {
                    if (cn.State == ConnectionState.Closed) cn.Open();
                    // Returns 0 when no row matched, which is not treated as an error.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs delProject", ex.Message);
                    trinfo.strException = "删除模块异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo EditProject(string oldProject, string newProject, string strView0,string strManagers)
        { //最省事的修改方法
            trinfo = new transitinfo();   
            using (SqlConnection cn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cn.CreateCommand();
                // Renames the module and replaces view0 and managers in one statement; tablename
                // is not changed, so the row keeps pointing at the same table.
                cmd.CommandText = "UPDATE gz_project_a SET project=@newProject,view0=@view0,managers=@managers WhERE project=@oldProject";
                cmd.Parameters.AddWithValue("@oldProject", oldProject);
                cmd.Parameters.AddWithValue("@newProject", newProject);
                cmd.Parameters.AddWithValue("@view0", strView0);
                cmd.Parameters.AddWithValue("@managers", strManagers);
                try
                {
                    if (cn.State == ConnectionState.Closed) cn.Open();
                    // Holds the number of rows updated; 0 means oldProject matched nothing.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("gz_projectDAO.cs EditProject", ex.Message);
                    trinfo.strException = "修改模块异常。";
                    return trinfo;
                }
           }
            return trinfo;
        }
    }
}
