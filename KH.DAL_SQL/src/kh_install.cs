/*
 * Issues the DDL that builds the assessment module's tables: one method per table, plus one
 * seeding insert. Each returns the transitinfo from ls_command, so a caller can stop at the first
 * strException. The methods share no state and can run in any order, except that into_info needs
 * the table made by ins_info to exist first.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KH.DAL_SQL
{
    /// <summary>
    /// 考核模块的建表步骤：KH_Install 先删除同名表，再调用这里建表。每步经 ls_command 用自己的
    /// 连接，失败时写日志并在 strException 中返回。kh_project_b、kh_evaluation 的固定列不可为空：
    /// 可为空的列分别是部门（权重）列和考核项目列。
    /// </summary>
    public class kh_install
    {
        //考核主数据表；考核项目列 [A序号] 由 kh_evaluationDAO.insproject 添加
        public transitinfo createTable_evaluation()
        {
            // Each row is one person's result from one evaluator in one cycle. [考核周期] is an int,
            // as is kh_evaluationset.evaluationdate, and every fixed column is not null, so
            // inserts must supply all of them.
            return ls_command.Execute("kh_install.cs createTable_evaluation", "创建考核主数据表异常。", false,
                "CREATE TABLE kh_evaluation([id] [int] IDENTITY (1,1) not null primary key, [数据锁定] [nvarchar] (10) not null, [人员编号] [nvarchar] (50) not null, [姓名] [nvarchar] (50) not null, [所属机构] [nvarchar] (50) not null, [考核周期] [int] not null, [评价人] [nvarchar] (50) not null, [考核得分] [float] not null, [考核等第] [nvarchar] (50) not null) ");
        }

        //考核周期表
        public transitinfo createTable_evaluationset()
        {
            // kh_evaluationsetDAO filters this table on [evaluationdate] and [lock], so those two
            // columns carry the lookups.
            return ls_command.Execute("kh_install.cs createTable_evaluationset", "创建考核管理数据表异常。", false,
                "CREATE TABLE kh_evaluationset([id] [int] IDENTITY (1,1) not null primary key, [evaluationdate] [int] not null, [lock] [nvarchar] (10) not null, [scope] [nvarchar] (50) not null, [departmentratio] [int] not null) ");
        }

        //考核项目表；部门列由 KH_ProjectB.UpdateProjectB_Department 添加
        public transitinfo createTable_project_b()
        {
            // [序号] is an identity but not a primary key. kh_projectB_DAO orders by it and builds
            // the column name A序号 from it, so reseeding it could reuse an existing evaluation
            // column name.
            return ls_command.Execute("kh_install.cs createTable_project_b", "创建机构指标表异常。", false,
                "CREATE TABLE kh_project_b([序号] [int] IDENTITY (1,1) not null, [字段名称] [nvarchar] (50) not null, [列名] [nvarchar] (20) not null, [级别] [nvarchar] (10) not null) ");
        }

        //新建 kh_info 表
        public transitinfo ins_info()
        {
            // A1 to A3 are nullable spare text columns; into_info fills only the two range ints.
            return ls_command.Execute("kh_install.cs ins_info", "创建考核描述信息表异常。", false,
                "CREATE TABLE kh_info([id] [int] IDENTITY (1,1) not null primary key, [daterangestaff] [int] not null, [daterangeadmin] [int] not null, [A1] [nvarchar] (50) null, [A2] [nvarchar] (50) null, [A3] [nvarchar] (50) null) ");
        }

        //写入 kh_info 的唯一一行
        public transitinfo into_info()
        {
            // The ints are given as quoted text and converted by SQL Server on insert. This is the
            // row that kh_infoDAO.updatekhinfo later rewrites without a where clause.
            return ls_command.Execute("kh_install.cs into_info", "向考核描述信息表中写入数据异常。", false,
                "INSERT INTO kh_info(daterangestaff,daterangeadmin) VALUES ('3','1')");
        }

        //等级表
        public transitinfo ins_level()
        {
            return ls_command.Execute("kh_install.cs ins_level", "创建级次表异常。", false,
                "CREATE TABLE kh_level([id] [int] IDENTITY (1,1) not null primary key, [levelname] [nvarchar] (50) not null, [levelnum] [int] not null) ");
        }

        //工作总结表
        public transitinfo ins_summary()
        {
            // [content] is nullable ntext, so a summary row can exist with only an attachment or
            // with neither.
            return ls_command.Execute("kh_install.cs ins_summary", "创建工作总结表异常。", false,
                "CREATE TABLE kh_staffsummary([id] [int] IDENTITY (1,1) not null primary key, [evaluationdate] [int] not null, [staffid] [nvarchar] (50) not null, [staffname] [nvarchar] (50) not null, [content] [ntext] null, [attachment] [nvarchar] (200) null) ");
        }

        //重点工作表
        public transitinfo createTable_khT1()
        {
            // kh_t1 and kh_t2 have the same shape: an identity key and twelve nullable
            // nvarchar(50) columns, A1 to A12.
            return ls_command.Execute("kh_install.cs createTable_khT1", "创建重点工作表异常。", false,
                "CREATE TABLE kh_t1([id] [int] IDENTITY (1,1) not null primary key, [A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null,[A4] [nvarchar] (50) null,[A5] [nvarchar] (50) null,[A6] [nvarchar] (50) null, [A7] [nvarchar] (50) null,[A8] [nvarchar] (50) null,[A9] [nvarchar] (50) null, [A10] [nvarchar] (50) null,[A11] [nvarchar] (50) null,[A12] [nvarchar] (50) null) ");
        }

        //考核工作表(组任务1表)
        public transitinfo createTable_khT2()
        {
            return ls_command.Execute("kh_install.cs createTable_khT2", "创建考核工作表异常。", false,
                "CREATE TABLE kh_t2([id] [int] IDENTITY (1,1) not null primary key, [A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null,[A4] [nvarchar] (50) null,[A5] [nvarchar] (50) null,[A6] [nvarchar] (50) null, [A7] [nvarchar] (50) null,[A8] [nvarchar] (50) null,[A9] [nvarchar] (50) null, [A10] [nvarchar] (50) null,[A11] [nvarchar] (50) null,[A12] [nvarchar] (50) null) ");
        }
    }
}
