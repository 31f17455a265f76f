/*
 * Creates the tables of the DC module in SQL Server, one CREATE TABLE statement per public method:
 * dc_list (the table dc_listDAO reads and writes), dc_title, dc_runtime, dc_project, and the spare
 * tables dc_t1 and dc_t2. Each method builds its own connection from the "lsstring"
 * connection-string entry, after passing that entry through configstringDAO.Decryplssting. It runs
 * its statement once and returns a fresh transitinfo held in the shared trinfo field. No statement
 * declares a foreign key, so the methods can be called in any order. Failures are caught, logged
 * through exlog with a method tag, and reported by setting strException rather than by throwing.
 */
namespace DC.DAL_SQL {
    public class dc_install {
        private LS.DAL_SQL.ls_managersDAO ls_managersDAO = new LS.DAL_SQL.ls_managersDAO();
        /// <summary>
        /// Every method replaces this with a new transitinfo and returns it. A caller that keeps a
        /// returned object therefore keeps its own copy of the outcome, even after a later call on
        /// this instance replaces the field.
        /// </summary>
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Receives a tag naming the file and method, plus the exception message, whenever a
        /// statement fails.
        /// </summary>
        private LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// Supplies Decryplssting, which every method applies to the configured connection string
        /// before building the connection.
        /// </summary>
        private LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();
        /// <summary>
        /// 创建报修明细表
        /// </summary>
        public LS.Model.transitinfo createTable_list() {
            // A new result on every call, so a strException set by an earlier failed call never
            // carries over into this one.
            trinfo = new LS.Model.transitinfo();
            // The using block disposes, and so closes, the connection on both the success return
            // and the early return from the catch block.
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // Defines id as an identity primary key, and dcid, staffid and staff as required
                // nvarchar(50) columns. It adds operationtime as a required datetime, then 104
                // optional nvarchar(1000) columns named A0 through A103. dc_listDAO writes to the
                // A columns by the names it is given, so a name outside A0 to A103 fails there
                // with a SQL error.
                myc.CommandText = "CREATE TABLE dc_list ([id] [int] IDENTITY (1,1) not null primary key, [dcid] [nvarchar] (50) not null,[staffid] [nvarchar] (50) not null,[staff] [nvarchar] (50) not null,[operationtime] [datetime] NOT NULL,[A0] [nvarchar] (1000) null,[A1] [nvarchar] (1000) null,[A2] [nvarchar] (1000) null,[A3] [nvarchar] (1000) null,[A4] [nvarchar] (1000) null,[A5] [nvarchar] (1000) null,[A6] [nvarchar] (1000) null,[A7] [nvarchar] (1000) null,[A8] [nvarchar] (1000) null,[A9] [nvarchar] (1000) null,[A10] [nvarchar] (1000) null,[A11] [nvarchar] (1000) null,[A12] [nvarchar] (1000) null,[A13] [nvarchar] (1000) null,[A14] [nvarchar] (1000) null,[A15] [nvarchar] (1000) null,[A16] [nvarchar] (1000) null,[A17] [nvarchar] (1000) null,[A18] [nvarchar] (1000) null,[A19] [nvarchar] (1000) null,[A20] [nvarchar] (1000) null,[A21] [nvarchar] (1000) null,[A22] [nvarchar] (1000) null,[A23] [nvarchar] (1000) null,[A24] [nvarchar] (1000) null,[A25] [nvarchar] (1000) null,[A26] [nvarchar] (1000) null,[A27] [nvarchar] (1000) null,[A28] [nvarchar] (1000) null,[A29] [nvarchar] (1000) null,[A30] [nvarchar] (1000) null,[A31] [nvarchar] (1000) null,[A32] [nvarchar] (1000) null,[A33] [nvarchar] (1000) null,[A34] [nvarchar] (1000) null,[A35] [nvarchar] (1000) null,[A36] [nvarchar] (1000) null,[A37] [nvarchar] (1000) null,[A38] [nvarchar] (1000) null,[A39] [nvarchar] (1000) null,[A40] [nvarchar] (1000) null,[A41] [nvarchar] (1000) null,[A42] [nvarchar] (1000) null,[A43] [nvarchar] (1000) null,[A44] [nvarchar] (1000) null,[A45] [nvarchar] (1000) null,[A46] [nvarchar] (1000) null,[A47] [nvarchar] (1000) null,[A48] [nvarchar] (1000) null,[A49] [nvarchar] (1000) null,[A50] [nvarchar] (1000) null,[A51] [nvarchar] (1000) null,[A52] [nvarchar] (1000) null,[A53] [nvarchar] (1000) null,[A54] [nvarchar] (1000) null,[A55] [nvarchar] (1000) null,[A56] [nvarchar] (1000) null,[A57] [nvarchar] (1000) null,[A58] [nvarchar] (1000) null,[A59] [nvarchar] (1000) null,[A60] [nvarchar] (1000) null,[A61] [nvarchar] (1000) null,[A62] [nvarchar] (1000) null,[A63] [nvarchar] (1000) null,[A64] [nvarchar] (1000) null,[A65] [nvarchar] (1000) null,[A66] [nvarchar] (1000) null,[A67] [nvarchar] (1000) null,[A68] [nvarchar] (1000) null,[A69] [nvarchar] (1000) null,[A70] [nvarchar] (1000) null,[A71] [nvarchar] (1000) null,[A72] [nvarchar] (1000) null,[A73] [nvarchar] (1000) null,[A74] [nvarchar] (1000) null,[A75] [nvarchar] (1000) null,[A76] [nvarchar] (1000) null,[A77] [nvarchar] (1000) null,[A78] [nvarchar] (1000) null,[A79] [nvarchar] (1000) null,[A80] [nvarchar] (1000) null,[A81] [nvarchar] (1000) null,[A82] [nvarchar] (1000) null,[A83] [nvarchar] (1000) null,[A84] [nvarchar] (1000) null,[A85] [nvarchar] (1000) null,[A86] [nvarchar] (1000) null,[A87] [nvarchar] (1000) null,[A88] [nvarchar] (1000) null,[A89] [nvarchar] (1000) null,[A90] [nvarchar] (1000) null,[A91] [nvarchar] (1000) null,[A92] [nvarchar] (1000) null,[A93] [nvarchar] (1000) null,[A94] [nvarchar] (1000) null,[A95] [nvarchar] (1000) null,[A96] [nvarchar] (1000) null,[A97] [nvarchar] (1000) null,[A98] [nvarchar] (1000) null,[A99] [nvarchar] (1000) null,[A100] [nvarchar] (1000) null,[A101] [nvarchar] (1000) null,[A102] [nvarchar] (1000) null,[A103] [nvarchar] (1000) null)";
                try {
                    // A newly built SqlConnection starts closed, so this check always leads to
                    // Open here; it only matters if the connection were opened earlier.
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    // CREATE TABLE raises a SQL error when the table already exists. Running the
                    // install a second time therefore lands in the catch block and leaves the
                    // existing table unchanged.
                    myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    // The exception is swallowed here; callers learn of the failure only through
                    // strException on the returned object.
                    exlog.insexception("dc_install.cs createTable_list", ex.Message);
                    trinfo.strException = "创建报修明细表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }


        /// <summary>
        /// 创建报修标题表
        /// </summary>
        public LS.Model.transitinfo createTable_title() {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // dc_title has an identity id and requires title, datestart and dateend. remarks
                // is a text column, and range, state and A1 to A3 are optional nvarchar(50).
                myc.CommandText = "CREATE TABLE dc_title ([id] [int] IDENTITY(1,1) NOT NULL,[title] [nvarchar](50) NOT NULL,[remarks] [text] NULL,[datestart] [datetime] NOT NULL,[dateend] [datetime] NOT NULL,[range] [nvarchar](50) NULL,[state] [nvarchar](50) NULL,[A1] [nvarchar](50) NULL,[A2] [nvarchar](50) NULL,[A3] [nvarchar](50) NULL,) ";
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    // As with dc_list, an existing dc_title makes this throw, and the error is
                    // reported through strException.
                    myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_install.cs createTable_title", ex.Message);
                    trinfo.strException = "创建标题表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        /// <summary>
        /// 创建每天运行时间表
        /// </summary>
        public LS.Model.transitinfo createTable_runtime() {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // dc_runtime stores, for each dcid, a datestar and a dateend of type time(7),
                // which hold a time of day with no date part.
                myc.CommandText = "CREATE TABLE [dc_runtime]([id] [int] IDENTITY(1,1) NOT NULL,[dcid] [nvarchar](50) NOT NULL,[datestar] [time](7) NULL,[dateend] [time](7) NULL,[A1] [nvarchar](50) NULL,[A2] [nvarchar](50) NULL,[A3] [nvarchar](50) NULL) ";
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    // The log tag here uses the table name rather than the method name, so search
                    // the exception log for dc_runtime when tracing this method.
                    exlog.insexception("dc_install.cs dc_runtime", ex.Message);
                    trinfo.strException = "创建每天运行时间表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        /// <summary>
        /// 创建具体出题来的问题项目表
        /// </summary>
        public LS.Model.transitinfo ins_object() {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // dc_project rows carry an optional dcid, a projectname of up to 2000 characters,
                // nvarchar(50) columnname, necessary, repeat and columntype fields, and an int
                // columnorder. Items and remarks are text columns.
                myc.CommandText = "CREATE TABLE dc_project([id] [int] IDENTITY(1,1) NOT NULL,[dcid] [nvarchar](50) NULL,[projectname] [nvarchar](2000) NULL,[columnname] [nvarchar](50) NULL,[columnorder] [int] NULL,[necessary] [nvarchar](50) NULL,[repeat] [nvarchar](50) NULL,[columntype] [nvarchar](50) NULL,[Items] [text] NULL,[remarks] [text] NULL,[A1] [nvarchar](50) NULL,[A2] [nvarchar](50) NULL,[A3] [nvarchar](50) NULL, ) ";
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    exlog.insexception("dc_install.cs ins_object", ex.Message);
                    trinfo.strException = "创建问题表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }


        //1.  创建备用表1
        public LS.Model.transitinfo createTable_dcT1() {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // dc_t1 has an identity primary key and twelve optional nvarchar(50) columns, A1
                // through A12.
                myc.CommandText = "CREATE TABLE dc_t1(" +
             "[id] [int] IDENTITY (1,1) not null primary key, " + //自动增列ID
             "[A1] [nvarchar] (50) null," +
             "[A2] [nvarchar] (50) null," +
             "[A3] [nvarchar] (50) null," +
             "[A4] [nvarchar] (50) null," +
             "[A5] [nvarchar] (50) null," +
             "[A6] [nvarchar] (50) null, " +
             "[A7] [nvarchar] (50) null," +
             "[A8] [nvarchar] (50) null," +
             "[A9] [nvarchar] (50) null, " +
             "[A10] [nvarchar] (50) null," +
             "[A11] [nvarchar] (50) null," +
             "[A12] [nvarchar] (50) null) ";
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    // This tag string is what identifies this method in the exception log;
                    // createTable_dcT2 uses a tag that differs only in its last character.
                    exlog.insexception("ls_install.cs createTable_dcT1", ex.Message);
                    trinfo.strException = "创建备用表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }



        //2.  创建备用表2
        public LS.Model.transitinfo createTable_dcT2() {
            trinfo = new LS.Model.transitinfo();
            using (System.Data.SqlClient.SqlConnection pagConn = new System.Data.SqlClient.SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))) {
                System.Data.SqlClient.SqlCommand myc = pagConn.CreateCommand();
                // Same layout as dc_t1 apart from the table name; the two statements are separate
                // strings, so a change to one layout must be repeated in the other.
                myc.CommandText = "CREATE TABLE dc_t2(" +
             "[id] [int] IDENTITY (1,1) not null primary key, " + //自动增列ID
             "[A1] [nvarchar] (50) null," +
             "[A2] [nvarchar] (50) null," +
             "[A3] [nvarchar] (50) null," +
             "[A4] [nvarchar] (50) null," +
             "[A5] [nvarchar] (50) null," +
             "[A6] [nvarchar] (50) null, " +
             "[A7] [nvarchar] (50) null," +
             "[A8] [nvarchar] (50) null," +
             "[A9] [nvarchar] (50) null, " +
             "[A10] [nvarchar] (50) null," +
             "[A11] [nvarchar] (50) null," +
             "[A12] [nvarchar] (50) null) ";
                try {
                    if (pagConn.State == System.Data.ConnectionState.Closed) {
                        pagConn.Open();
                    }
                    myc.ExecuteNonQuery();
                }
                catch (System.Exception ex) {
                    exlog.insexception("ls_install.cs createTable_dcT2", ex.Message);
                    trinfo.strException = "创建备用表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        /// <summary>
        /// All fields are initialized inline, so construction needs no setup and no connection
        /// opens until a method runs.
        /// </summary>
        public dc_install() {
        }
    }
}
