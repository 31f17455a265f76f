/*
 * Sets up the database objects for the wage module. Each public method opens its own connection
 * from the decrypted "lsstring" connection string, runs one fixed SQL statement and returns a
 * fresh transitinfo. No failure reaches the caller as an exception: the method logs its label and
 * the message through exlog.insexception and returns with strException set, so callers must check
 * that field. select_gzrank reports through rowsnum how many manager-rank rows carry the fixed
 * rank name. The remaining methods create gz_info, gz_project_a, gz_project_b, gz_t1 and gz_t2,
 * and ins_info seeds gz_info, so it must run after createTable_info.
 */
using System;


using System.Data;
using System.Data.SqlClient;

using System.Configuration;

using LS.Model;

namespace GZ.DAL_SQL
{
    public class gz_install
    {
        /// <summary>
        /// Applied to the configured connection string before every connection in this class is
        /// built.
        /// </summary>
        private LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();
       
        /// <summary>
        /// Replaced at the top of each method so the result carries nothing from an earlier call.
        /// </summary>
        private transitinfo trinfo = new transitinfo();

        //写系统异常错误日志的类
        private LS.DAL_SQL.ls_exception exlog = new LS.DAL_SQL.ls_exception();

        /// <summary>
        /// Puts the number of ls_managerrank rows whose rank equals the fixed name into rowsnum, so
        /// 0 means that rank is absent and 1 means it exists once.
        /// </summary>
        public transitinfo select_gzrank()
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                // A count(*) always yields one row, so ExecuteScalar returns a value here, never
                // an empty result.
                command.CommandText = "select count(*) from ls_managerrank where  rank = '工资管理员'";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // The count comes back boxed, and Convert.ToInt32 turns it into the int that
                    // rowsnum holds.
                    trinfo.rowsnum = Convert.ToInt32(command.ExecuteScalar());
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("ls_install.cs select_gzrank", ex.Message);
                    trinfo.strException = "查询工资管理员等级异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Creates the settings table that gz_infoDAO reads and updates; id is an identity primary
        /// key, and the three int settings columns are not null.
        /// </summary>
        public transitinfo createTable_info()//新建gz_info表
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE gz_info([id] [int] IDENTITY (1,1) not null  primary key, [gzcolnum] [int] not null , [daterangestaff] [int] not null , [daterangeadmin] [int] not null,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // CREATE TABLE fails when gz_info already exists, so a repeated install ends
                    // in the catch with strException set.
                    command.ExecuteNonQuery();

                }
                catch (System.Exception ex)
                {
                    exlog.insexception("ls_install.cs createTable_info", ex.Message);
                    trinfo.strException = "创建工资查询基本信息表空表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Seeds the single settings row; it fails if gz_info does not exist yet, so
        /// createTable_info has to run first.
        /// </summary>
        public transitinfo ins_info()
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                // The quoted values are converted to the int columns by SQL Server, giving
                // gzcolnum 10, daterangestaff 3 and daterangeadmin 1. Run twice, it adds a second
                // row, and the unfiltered update in gz_infoDAO would then change both.
                command.CommandText = "INSERT INTO gz_info(gzcolnum,daterangestaff,daterangeadmin) VALUES ('10','3','1')";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();

                }
                catch (System.Exception ex)
                {
                    exlog.insexception("ls_install.cs ins_info", ex.Message);
                    trinfo.strException = "向工资查询基本信息表中写入数据异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// id has neither IDENTITY nor a primary key, so whoever inserts rows must supply id
        /// values, and duplicates are not rejected by the table.
        /// </summary>
        public transitinfo createTable_project_a()//新建gz_project_a表，即包含功能模块信息的表
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                // view0 is limited to 4 characters and managers to 1000, so longer values fail on
                // insert.
                command.CommandText = "CREATE TABLE gz_project_a ([id] [int]  not null , [project] [nvarchar] (50) not null,[tablename] [nvarchar] (20) not null ,[view0] [nvarchar] (4) not null ,[managers] [nvarchar] (1000) null,[A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null) ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                    
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("ls_install.cs createTable_project_a", ex.Message);
                    trinfo.strException = "创建工资查询模块表空表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// The serial column 序号 is an identity, so inserts must leave it out; the other columns are
        /// all not null.
        /// </summary>
        public transitinfo createTable_project_b()//新建gz_project_b表，即包含表字段信息的表
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                // All column names here are Chinese identifiers, and any other SQL against this
                // table must use the same bracketed names.
                command.CommandText = "CREATE TABLE gz_project_b([序号] [int] IDENTITY (1,1) not null , [所属模块] [nvarchar] (50) not null,[字段名称] [nvarchar] (50) not null ,[列名] [nvarchar] (20) not null ,[统计] [nvarchar] (10) not null) ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                    
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("ls_install.cs createTable_project_b", ex.Message);
                    trinfo.strException = "创建字段设置表空表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// gz_t1 and gz_t2 share one layout: an identity primary key id plus twelve nullable
        /// nvarchar(50) columns A1 to A12.
        /// </summary>
        public transitinfo createTable_gzT1()//新建t1表
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE gz_t1([id] [int] IDENTITY (1,1) not null primary key, [A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null,[A4] [nvarchar] (50) null,[A5] [nvarchar] (50) null,[A6] [nvarchar] (50) null, [A7] [nvarchar] (50) null,[A8] [nvarchar] (50) null,[A9] [nvarchar] (50) null, [A10] [nvarchar] (50) null,[A11] [nvarchar] (50) null,[A12] [nvarchar] (50) null) ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("ls_install.cs createTable_gzT1", ex.Message);
                    // gz_t1 and gz_t2 set the same strException text, so only the logged label
                    // tells which table failed.
                    trinfo.strException = "创建备用表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Same statement as createTable_gzT1 with only the table name changed; a change to one
        /// layout should be made in both.
        /// </summary>
        public transitinfo createTable_gzT2()//新建t2表
        {
            trinfo = new transitinfo();
            string strconn = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection connection = new SqlConnection(strconn))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE gz_t2([id] [int] IDENTITY (1,1) not null primary key, [A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null,[A4] [nvarchar] (50) null,[A5] [nvarchar] (50) null,[A6] [nvarchar] (50) null, [A7] [nvarchar] (50) null,[A8] [nvarchar] (50) null,[A9] [nvarchar] (50) null, [A10] [nvarchar] (50) null,[A11] [nvarchar] (50) null,[A12] [nvarchar] (50) null) ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // Like the other create methods, this ends in the catch if gz_t2 already
                    // exists.
                    command.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    exlog.insexception("ls_install.cs createTable_gzT2", ex.Message);
                    trinfo.strException = "创建备用表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }



    }
}
