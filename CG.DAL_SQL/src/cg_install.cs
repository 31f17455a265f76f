/*
 * Creates a set of cg_ tables on SQL Server, with one public method per table; each method runs a
 * single CREATE TABLE statement and reports the outcome through a LS.Model.transitinfo object.
 * Every method follows the same path. It replaces the shared trinfo field with a fresh object,
 * reads the lsstring connection string from configuration, passes it through
 * configstringDAO.Decryplssting, opens a connection inside a using block and runs the DDL with
 * ExecuteNonQuery. Errors raised while opening or executing are caught, logged through
 * exlog.insexception under a method label, and returned as a message in strException instead of
 * being thrown. No statement declares foreign keys, so the methods can run in any order, but none
 * checks for an existing table, so each succeeds only once per database.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace CG.DAL_SQL
{
    /// <summary>
    /// Holds one table-creation method per cg_ table, plus the helper fields declared at the bottom
    /// of the class. The methods share state only through the trinfo field, which each call
    /// overwrites before doing anything else, and through the exlog and configstringDAO instances
    /// they all use.
    /// </summary>
    public class cg_install
    {
        //创建申请表
        public  LS.Model.transitinfo createTable_Application()
        {
            // A new result object is created for each call and stored in the shared field. The
            // method returns this same object on both the success path and the failure path, so
            // the caller gets a result that reflects this call alone.
            trinfo = new LS.Model.transitinfo();
            // The configured string is looked up by the name lsstring and passed through
            // Decryplssting before use. These steps sit outside the try block, so a missing entry
            // or an error from Decryplssting or the SqlConnection constructor reaches the caller
            // instead of being logged. A missing entry makes the indexer return null and the
            // property access then throws. The using block disposes and closes the connection on
            // every exit, including the returns inside try and catch.
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            // CreateCommand binds the command to this connection, so no separate Connection
            // assignment is needed before executing.
            SqlCommand cmd = con.CreateCommand();
            // No primary key or index is declared. IDENTITY(1,1) numbers rows 1, 2, 3 and so on,
            // though failed inserts can leave gaps in the sequence. The required columns are
            // staffid, staff, department, title, budget, applicationdate, state and appiouid; the
            // rest accept NULL. budget is a SQL float, an approximate double-precision value.
            // Under default settings, text longer than a column's declared length, such as more
            // than 100 characters in title, is rejected at insert time.
            cmd.CommandText = @"CREATE TABLE [cg_application] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [staffid] [nvarchar](50) NOT NULL,
	                [staff] [nvarchar](50) NOT NULL,
	                [department] [nvarchar](50) NOT NULL,
	                [title] [nvarchar](100) NOT NULL,
	                [budget] [float] NOT NULL,
	                [attachment] [nvarchar](200) NULL,
	                [contract] [nvarchar](50) NULL,
	                [bid] [nvarchar](50) NULL,
	                [maintenance] [nvarchar](50) NULL,
	                [installment] [nvarchar](50) NULL,
                    [pay] [nvarchar](50) NULL,
                    [funds] [nvarchar](50) NULL,
	                [applicationdate] [datetime] NOT NULL,
	                [state] [nvarchar](50) NOT NULL,
	                [appiouid] [nvarchar](200) NOT NULL,
                    [manager] [nvarchar](50) NULL,
	                [managertime] [datetime] NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     // Only opening the connection and executing the statement are guarded here.
                     // Any SqlException raised during those steps lands in the catch, including
                     // the one SQL Server raises when a table with this name already exists.
                     try
                         {
                             // A freshly constructed SqlConnection is in the Closed state, so on
                             // every call this test passes and Open runs.
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             // CREATE TABLE returns no rows. ExecuteNonQuery returns -1 for DDL
                             // statements, and that value is ignored.
                             cmd.ExecuteNonQuery();
                             // On success strException is left at whatever value transitinfo
                             // starts with. The message written in the catch is the only signal of
                             // failure.
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             // The label combines the file name and the method name so that log
                             // entries from different methods can be told apart. Only ex.Message
                             // is passed to the logger, not the stack trace or the exception type.
                             exlog.insexception("cg_install.cs createTable_Application", ex.Message);
                             // Failure is reported through the returned object rather than
                             // rethrown, so the caller must inspect strException. Calling this
                             // method a second time against the same database ends here, because
                             // the table already exists.
                             trinfo.strException = "创建申请表异常。";
                             return trinfo;
                         }
            }
        }
        //创建采购进程表
        public LS.Model.transitinfo createTable_Procurement()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // Only id and iouid are required. contract, bid, procurement, maintenance and pay are
            // nullable nvarchar(50) slots. No primary key or unique constraint is declared, so the
            // schema allows several rows with the same iouid.
            cmd.CommandText = @"CREATE TABLE [cg_procurement] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [iouid] [nvarchar](50) NOT NULL,
	                [contract] [nvarchar](50) NULL,
	                [bid] [nvarchar](50) NULL,
                    [procurement] [nvarchar](50) NULL,
	                [maintenance] [nvarchar](50) NULL,
	                [pay] [nvarchar](50) NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL)";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             // The caught exception is logged under this method's label, and only
                             // a message goes back to the caller through the returned object.
                             exlog.insexception("cg_install.cs createTable_Procurement", ex.Message);
                             trinfo.strException = "创建采购进程表常。";
                             return trinfo;
                         }
            }
        }
        //创建计量单位表
        public LS.Model.transitinfo createTable_Unit()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // Each row holds one required unit name. No unique constraint is declared, so the same
            // unit text can be inserted more than once, and each copy gets its own identity id.
            cmd.CommandText = @"CREATE TABLE [cg_unit] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
                	[unit] [nvarchar](50) NOT NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Unit", ex.Message);
                             trinfo.strException = "创建计量单位表异常。";
                             return trinfo;
                         }
            }
        }
        //创建年度表
        public LS.Model.transitinfo createTable_Years()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // years is a plain int with no range check, and the table has no primary key or unique
            // constraint. A duplicate value is therefore stored as a second row rather than
            // rejected.
            cmd.CommandText = @"CREATE TABLE [cg_years] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
                	[years] [int] NOT NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Years", ex.Message);
                             trinfo.strException = "创建年度表异常。";
                             return trinfo;
                         }
            }
        }
        //创建申请明细表
        public LS.Model.transitinfo createTable_Applist()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // Planned values (project, number, price, unit, total) sit beside fact-prefixed
            // counterparts, and all of them are nullable. total and facttotal are stored columns,
            // not computed ones, so the schema does not keep total equal to number times price.
            // For example, a row with number 3 and price 10 can be saved with any total. appid is
            // nvarchar(50). The brackets around user are required because USER is a reserved word
            // in T-SQL.
            cmd.CommandText = @"CREATE TABLE [cg_applist] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [appid] [nvarchar](50) NOT NULL,
	                [project] [nvarchar](50) NULL,
	                [number] [float] NULL,
	                [price] [float] NULL,
	                [unit] [nvarchar](50) NULL,
	                [total] [float] NULL,
	                [user] [nvarchar](100) NULL,
	                [factproject] [nvarchar](50) NULL,
	                [factnumber] [float] NULL,
	                [factprice] [float] NULL,
	                [factunit] [nvarchar](50) NULL,
	                [facttotal] [float] NULL,
	                [state] [nvarchar](50) NULL,
	                [factdatetime] [datetime] NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     // The try and catch below match the earlier methods. Any failure, including
                     // an existing cg_applist, returns the object created at the top of this call
                     // with strException set.
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Applist", ex.Message);
                             trinfo.strException = "创建申请明细表异常。";
                             return trinfo;
                         }
            }
        }
        //创建招标代理表
        public LS.Model.transitinfo createTable_Bidagent()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // This is the first statement here that declares id as the primary key. By SQL Server
            // default that also gives the table a clustered index on id, and duplicate or NULL ids
            // are rejected. company and corporate are required; the contact columns are nullable.
            cmd.CommandText = @"CREATE TABLE [cg_bidagent] ([id] [int] IDENTITY(1,1) NOT NULL primary key,[company] [nvarchar](100) NOT NULL,[corporate] [nvarchar](50) NOT NULL,[contacts] [nvarchar](50) NULL,[address] [nvarchar](100) NULL,[tel] [nvarchar](50) NULL,[email] [nvarchar](100) NULL,[companyid] [nvarchar](50) NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Bidagent", ex.Message);
                             trinfo.strException = "创建招标代理表异常。";
                             return trinfo;
                         }
            }
        }

        //创建招标明细表
        public LS.Model.transitinfo createTable_Bidlist()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // Every column except id is nullable, so a row can be inserted with only some of its
            // fields filled. The datetime columns (biddatestar, bidopendate, winbiddateend,
            // managertime) and the float winbidprice stay NULL until they are set. The literal
            // contains a tab before winbidnoticeid, which SQL Server treats as ordinary
            // whitespace.
            cmd.CommandText = @"CREATE TABLE [cg_bidlist] ([id] [int] IDENTITY(1,1) NOT NULL primary key,[bidid] [nvarchar](50) NULL,[bidagent] [nvarchar](50) NULL,[contacts] [nvarchar](50) NULL,[bidagenttel] [nvarchar](50) NULL,[bidagentemail] [nvarchar](50) NULL,[bidnoticetitle] [nvarchar](200) NULL,[department] [nvarchar](50) NULL,[bidnoticeid] [nvarchar](50) NULL,[attachment] [nvarchar](200) NULL,[bidweb] [nvarchar](50) NULL,[biddatestar] [datetime] NULL,[bidopendate] [datetime] NULL,	[winbidnoticeid] [nvarchar](50) NULL,[winbider] [nvarchar](50) NULL,[winbidprice] [float] NULL,[winattachment] [nvarchar](200) NULL,[winbiddateend] [datetime] NULL,[manager] [nvarchar](50) NULL,[managername] [nvarchar](50) NULL,[managertime] [datetime] NULL,[state] [nvarchar](50) NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             // As in the other methods, the exception message goes to the logger
                             // and a fixed message goes back to the caller in strException.
                             exlog.insexception("cg_install.cs createTable_Bidlist", ex.Message);
                             trinfo.strException = "创建招标明细表异常。";
                             return trinfo;
                         }
            }
        }
        //创建采购设置表
        public LS.Model.transitinfo createTable_System()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // This minimal table has an identity primary key, one nullable cgid column and the
            // three A columns. Nothing limits it to a single row.
            cmd.CommandText = @"CREATE TABLE [cg_system] ([id] [int] IDENTITY(1,1) NOT NULL primary key,[cgid] [nvarchar](50) NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_System", ex.Message);
                             trinfo.strException = "创建采购设置表异常。";
                             return trinfo;
                         }
            }
        }
        //创建审批表
        public LS.Model.transitinfo createTable_Check()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // rank is an int here, so sorting by rank is numeric: rank 2 comes before rank 10.
            // type, iouid, checkdecided and checknote are all nullable nvarchar(50), which caps a
            // check note at 50 characters.
            cmd.CommandText = @"CREATE TABLE [cg_check] ([id] [int] IDENTITY(1,1) NOT NULL primary key,	[type] [nvarchar](50) NULL,[iouid] [nvarchar](50) NULL,[checker] [nvarchar](50) NULL,[checkername] [nvarchar](50) NULL,[rank] [int] NULL,[checkdecided] [nvarchar](50) NULL,[checknote] [nvarchar](50) NULL,[checktime] [datetime] NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Check", ex.Message);
                             trinfo.strException = "创建审核表异常。";
                             return trinfo;
                         }
            }
        }
        //创建合同表
        public LS.Model.transitinfo createTable_Contract()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // The table has 27 columns, and every one except id is nullable. conid carries no
            // unique constraint here, unlike in cg_pmlist, where conid is the primary key.
            // checkstate and state are separate columns, and price is a float.
            cmd.CommandText = @"CREATE TABLE [cg_contract] ([id] [int] IDENTITY(1,1) NOT NULL primary key,[conid] [nvarchar](50) NULL,[conname] [nvarchar](200) NULL,[department] [nvarchar](50) NULL,[conotherid] [nvarchar](50) NULL,[company] [nvarchar](50) NULL,[corporate] [nvarchar](50) NULL,[consigner] [nvarchar](50) NULL,[address] [nvarchar](100) NULL,[tel] [nvarchar](50) NULL,[email] [nvarchar](100) NULL,[depositbank] [nvarchar](50) NULL,[bankaccount] [nvarchar](50) NULL,[businesslicense] [nvarchar](50) NULL,[attachment] [nvarchar](200) NULL,[checkstate] [nvarchar](50) NULL,[signname] [nvarchar](50) NULL,[signdate] [datetime] NULL,[enddate] [datetime] NULL,[managerid] [nvarchar](50) NULL,[managername] [nvarchar](50) NULL,[managerdate] [datetime] NULL,[price] [float] NULL,[state] [nvarchar](50) NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             // This method follows the same pattern as the others: it logs the
                             // error under this method's label and reports a message in
                             // strException instead of throwing.
                             exlog.insexception("cg_install.cs createTable_Contract", ex.Message);
                             trinfo.strException = "创建合同表异常。";
                             return trinfo;
                         }
            }
        }
        //创建维保表
        public LS.Model.transitinfo createTable_Maintenance()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // appiouid is required, and no primary key is declared. maintenancecom,
            // maintenancecontacts and maintenancetel are varchar rather than nvarchar, so they use
            // the database code page instead of Unicode. managerdate is nvarchar(50), so its
            // values are stored as text and sort as strings rather than as dates.
            cmd.CommandText = @"CREATE TABLE [cg_maintenance] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [appiouid] [nvarchar](50) NOT NULL,
	                [title] [nvarchar](50) NULL,
	                [maintenancecom] [varchar](200) NULL,
	                [maintenanceenddate] [datetime] NULL,
	                [maintenancecontacts] [varchar](50) NULL,
	                [maintenancetel] [varchar](50) NULL,
                    [state] [nvarchar](50) NULL,
	                [managerid] [nvarchar](50) NULL,
	                [managername] [nvarchar](50) NULL,
	                [managerdate] [nvarchar](50) NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             // ExecuteNonQuery either creates the whole table or throws. If it
                             // throws, control passes to the catch below before return trinfo is
                             // reached.
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Maintenance", ex.Message);
                             trinfo.strException = "创建维保表异常。";
                             return trinfo;
                         }
            }
        }

        //创建维保明细表
        public LS.Model.transitinfo createTable_Maintenancedetails()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // contents uses the text type for long free-form content, and id is the primary key.
            // appiouid is nullable here, whereas cg_maintenance requires it.
            cmd.CommandText = @"CREATE TABLE [cg_maintenancedetails] ([id] [int] IDENTITY(1,1) NOT NULL primary key,[appiouid] [nvarchar](50) NULL,[title] [nvarchar](100) NULL,[contents] [text] NULL,[attachment] [nvarchar](200) NULL,[managerid] [nvarchar](50) NULL,[managername] [nvarchar](50) NULL,[managerdate] [datetime] NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Maintenancedetails", ex.Message);
                             trinfo.strException = "创建维保明细表异常。";
                             return trinfo;
                         }
            }
        }
        //创建付款表
        public LS.Model.transitinfo createTable_Pay()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // payorder is an int. The planned and actual amounts are separate float columns
            // (planmoney and money, plancumulativescale and cumulativescale), and none of them is
            // computed. The schema therefore does not keep a cumulative scale consistent with the
            // amounts entered. There are two sets of approval columns, manager* and accountant*,
            // plus accountantDateLast. No primary key is declared.
            cmd.CommandText = @"CREATE TABLE [cg_pay] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [conid] [nvarchar](50) NULL,
	                [conname] [nvarchar](50) NULL,
                    [department] [nvarchar](50) NULL,
                    [funds] [nvarchar](50) NULL,
	                [payorder] [int] NULL,
	                [planmoney] [float] NULL,
	                [plancumulativescale] [float] NULL,
	                [planpaydate] [datetime] NULL,
	                [money] [float] NULL,
	                [cumulativescale] [float] NULL,
                    [paynote] [nvarchar](50) NULL,
	                [payeddate] [datetime] NULL,
	                [state] [nvarchar](50) NULL,
	                [managerid] [nvarchar](50) NULL,
	                [managername] [nvarchar](50) NULL,
	                [managerdate] [datetime] NULL,
                    [accountantId] [nvarchar](50) NULL,
	                [accountantName] [nvarchar](50) NULL,
	                [accountantDate] [datetime] NULL,
	                [accountantDateLast] [datetime] NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     // The try and catch repeat the pattern above: open if closed, execute, and
                     // return trinfo either way.
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Pay", ex.Message);
                             trinfo.strException = "创建付款表异常。";
                             return trinfo;
                         }
            }
        }
        //创建额度表
        public LS.Model.transitinfo CreateTableQuota()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // balance is stored beside money as its own float, so the schema does not derive one
            // from the other. annex allows 200 characters, and no key is declared.
            cmd.CommandText = @"CREATE TABLE [cg_quota] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [quotadate] [datetime] NULL,
	                [department] [nvarchar](50) NULL,
	                [money] [float] NULL,
	                [appid] [nvarchar](50) NULL,
	                [appname] [nvarchar](100) NULL,
	                [payid] [nvarchar](50) NULL,
	                [note] [nvarchar](50) NULL,
	                [annex] [nvarchar](200) NULL,
	                [balance] [float] NULL,
	                [state] [nvarchar](50) NULL,
	                [managerid] [nvarchar](50) NULL,
	                [manager] [nvarchar](50) NULL,
	                [managertime] [datetime] NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     try
                     {
                         if (con.State == ConnectionState.Closed)
                         {
                             con.Open();
                         }
                         cmd.ExecuteNonQuery();
                         return trinfo;
                     }
                     catch (Exception ex)
                     {
                         // The method name here is PascalCase, and the log label uses that exact
                         // spelling, so it is the text to search for in the exception log.
                         exlog.insexception("cg_install.cs CreateTableQuota", ex.Message);
                         trinfo.strException = "创建额度表异常。";
                         return trinfo;
                     }
            }
        }
        //创建额度确认表
        public LS.Model.transitinfo CreateTableFinanced()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // Only department is required besides id. With no unique constraint, the same
            // department can appear in several rows.
            cmd.CommandText = @"CREATE TABLE [cg_financed] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [department] [nvarchar](50) NOT NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     try
                     {
                         if (con.State == ConnectionState.Closed)
                         {
                             con.Open();
                         }
                         cmd.ExecuteNonQuery();
                         return trinfo;
                     }
                     catch (Exception ex)
                     {
                         exlog.insexception("cg_install.cs CreateTableFinanced", ex.Message);
                         // The message text here is the same one CreateTableQuota returns. The log
                         // label, not the message, identifies which table failed.
                         trinfo.strException = "创建额度表异常。";
                         return trinfo;
                     }
            }
        }
        //补录审核表
        public LS.Model.transitinfo CreateTableSupplementCheck()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // This table has the same columns as cg_check except type, but rank is nvarchar(50)
            // here. Sorting by rank therefore compares text, and '10' comes before '2'. checknote
            // allows 200 characters here against 50 in cg_check.
            cmd.CommandText = @"CREATE TABLE [cg_SupplementCheck](
	                [id] [int] IDENTITY(1,1) NOT NULL,
	                [iouid] [nvarchar](50) NULL,
	                [checker] [nvarchar](50) NULL,
	                [checkername] [nvarchar](50) NULL,
	                [rank] [nvarchar](50) NULL,
	                [checkdecided] [nvarchar](50) NULL,
	                [checknote] [nvarchar](200) NULL,
	                [checktime] [datetime] NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     try
                     {
                         if (con.State == ConnectionState.Closed)
                         {
                             con.Open();
                         }
                         cmd.ExecuteNonQuery();
                         return trinfo;
                     }
                     catch (Exception ex)
                     {
                         exlog.insexception("cg_install.cs CreateTableSupplementCheck", ex.Message);
                         trinfo.strException = "创建补录审核表异常。";
                         return trinfo;
                     }
            }
        }
        //创建管理权限等级表
        public LS.Model.transitinfo createTable_Permissioncategories()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // rank and quota are both int, so quota holds whole numbers only, unlike the float
            // money columns in cg_quota. id is the primary key, and staffid is nullable and not
            // unique.
            cmd.CommandText = @"CREATE TABLE [cg_permissioncategories] ([id] [int] IDENTITY(1,1) NOT NULL primary key,	[staffid] [nvarchar](50) NULL,[staff] [nvarchar](50) NULL,[rank] [int] NULL,[role] [nvarchar](50) NULL,[managedepartment] [nvarchar](50) NULL,[quota] [int] NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Permissioncategories", ex.Message);
                             trinfo.strException = "创建管理权限等级表异常。";
                             return trinfo;
                         }
            }
        }
        //创建项目验收表
        public LS.Model.transitinfo createTable_Pmcheck()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // finalprice is a float, and contents uses the text type. No primary key is declared,
            // so rows are identified only by the identity id.
            cmd.CommandText = @"CREATE TABLE [cg_pmcheck] (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [appiouid] [nvarchar](50) NULL,
	                [checkappid] [nvarchar](50) NULL,
	                [conname] [nvarchar](50) NULL,
	                [contents] [text] NULL,
	                [attachment] [nvarchar](200) NULL,
                    [finalprice] [float] NULL,
	                [checkdate] [datetime] NULL,
	                [state] [nvarchar](50) NULL,
	                [managerid] [nvarchar](50) NULL,
	                [managername] [nvarchar](50) NULL,
	                [managerdate] [datetime] NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Pmcheck", ex.Message);
                             trinfo.strException = "创建项目验收表异常。";
                             return trinfo;
                         }
            }
        }
        //项目实施明细表
        public LS.Model.transitinfo createTable_Pmdetails()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // This table has the same layout as cg_maintenancedetails, but its conid column takes
            // the place of appiouid. id is the primary key.
            cmd.CommandText = @"CREATE TABLE [cg_pmdetails] ([id] [int] IDENTITY(1,1) NOT NULL primary key,[conid] [nvarchar](50) NULL,[title] [nvarchar](50) NULL,[contents] [text] NULL,[attachment] [nvarchar](200) NULL,[managerid] [nvarchar](50) NULL,[managername] [nvarchar](50) NULL,[managerdate] [datetime] NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Pmdetails", ex.Message);
                             trinfo.strException = "创建项目实施明细表异常。";
                             return trinfo;
                         }
            }
        }
        //创建项目列表
        public LS.Model.transitinfo createTable_Pmlist()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // Here the primary key is conid, not id. conid is NOT NULL and unique, so a second
            // insert with the same conid fails. id is still an identity column but carries no key.
            cmd.CommandText = @"CREATE TABLE [cg_pmlist] ([id] [int] IDENTITY(1,1) NOT NULL,[conid] [nvarchar](50) NOT NULL primary key,[conname] [nvarchar](50) NULL,[state] [nvarchar](50) NULL,[managerid] [nvarchar](50) NULL,[managername] [nvarchar](50) NULL,[managerdate] [datetime] NULL,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                     try
                         {
                             if (con.State == ConnectionState.Closed)
                             {
                                 con.Open();
                             }
                             cmd.ExecuteNonQuery();
                             return trinfo;
                         }
                         catch (Exception ex)
                         {
                             exlog.insexception("cg_install.cs createTable_Pmlist", ex.Message);
                             trinfo.strException = "创建项目列表异常。";
                             return trinfo;
                         }
            }
        }


        //创建备用表
        public LS.Model.transitinfo createTable_cgT1()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // This generic table has an identity primary key and twelve nullable nvarchar(50)
            // columns, A1 through A12. The unbracketed name works because cg_t1 is a plain
            // identifier.
            cmd.CommandText = @"CREATE TABLE cg_t1([id] [int] IDENTITY (1,1) not null primary key, [A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null,[A4] [nvarchar] (50) null,[A5] [nvarchar] (50) null,[A6] [nvarchar] (50) null, [A7] [nvarchar] (50) null,[A8] [nvarchar] (50) null,[A9] [nvarchar] (50) null, [A10] [nvarchar] (50) null,[A11] [nvarchar] (50) null,[A12] [nvarchar] (50) null) ";
            try
            {

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd.ExecuteNonQuery();
                return trinfo;
            }
            catch (Exception ex)
            {
                // The log label for this method reads ls_install.cs createTable_cg_T1, and that is
                // the text that appears in the exception log for this method.
                exlog.insexception("ls_install.cs createTable_cg_T1", ex.Message);
                trinfo.strException = "创建备用表异常。";
                return trinfo;
            }
            }
        }

        //创建备用表
        public LS.Model.transitinfo createTable_cgT2()
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection con = new SqlConnection(configstringDAO.Decryplssting(System.Configuration.ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
            SqlCommand cmd = con.CreateCommand();
            // This creates a second table with the same twelve-column layout as cg_t1 under the
            // name cg_t2.
            cmd.CommandText = @"CREATE TABLE cg_t2 ([id] [int] IDENTITY (1,1) not null primary key, [A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null,[A4] [nvarchar] (50) null,[A5] [nvarchar] (50) null,[A6] [nvarchar] (50) null, [A7] [nvarchar] (50) null,[A8] [nvarchar] (50) null,[A9] [nvarchar] (50) null, [A10] [nvarchar] (50) null,[A11] [nvarchar] (50) null,[A12] [nvarchar] (50) null) ";
            try
            {

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd.ExecuteNonQuery();
                return trinfo;
            }
            catch (Exception ex)
            {
                // Failures are logged under ls_install.cs createTable_cg_T2, in the same form as
                // the cg_t1 label.
                exlog.insexception("ls_install.cs createTable_cg_T2", ex.Message);
                trinfo.strException = "创建备用表异常。";
                return trinfo;
            }
            }
        }

        LS.DAL_SQL.ls_managersDAO ls_managersDAO = new LS.DAL_SQL.ls_managersDAO();

        /// <summary>
        /// This initial value is replaced at the start of every method before any return, so the
        /// object created here is never returned to a caller.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// This logger is used by every catch block. insexception receives a label of the form file
        /// name plus method name, together with the exception message.
        /// </summary>
        LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();
        /// <summary>
        /// This instance supplies Decryplssting, which every method applies to the configured
        /// lsstring value before building its SqlConnection.
        /// </summary>
        LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();
    }
}
