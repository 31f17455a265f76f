/*
 * Creates the attendance module's tables, one table per method. Each public method hands fixed DDL
 * to createTable, which runs it through ls_command and passes back only the failure text. If a
 * method runs when its table already exists, SQL Server raises an error, which is logged and
 * returned in strException.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤模块安装：每个方法新建一张表，失败时记录日志并在strException中返回
    /// </summary>
    public class kq_install
    {
        //执行建表语句，只返回strException
        private transitinfo createTable(string strSql, string strPlace, string strFail)
        {
            // The DDL runs as a non-query and its row count is dropped; only strException is
            // copied into a fresh transitinfo, so a caller can tell failure only by that field
            // being set.
            return new transitinfo { strException = ls_command.Execute("kq_install.cs " + strPlace, strFail, false, strSql).strException };
        }

        //新建考勤明细表
        public transitinfo createTable_AttendanceDetails()
        {
            // Each detail row requires staffid and the datetime attendancedetails; the name and
            // department may be null, and A1 to A3 are spare nullable text columns.
            return createTable("CREATE TABLE kq_attendancedetails([id] [int] IDENTITY (1,1) not null primary key, [staffid] [nvarchar] (50) not null, [staffname] [nvarchar] (50) null, [department] [nvarchar] (50) null, [attendancedetails] [datetime] not null, [remarks] [nvarchar] (200) null, [A1] [nvarchar] (50) null, [A2] [nvarchar] (50) null, [A3] [nvarchar] (50) null) ",
                "createTable_AttendanceDetails", "创建考勤明细表异常。");
        }

        //新建考勤统计表：统计项目由upNetatt及insproject以可为空的列加入，所以固定列都不可为空
        public transitinfo createTable_Attendancelist()
        {
            // The start and end dates are int columns, not datetime, and the summary is limited to
            // 200 characters.
            return createTable("CREATE TABLE kq_attendancelist([id] [int] IDENTITY (1,1) not null primary key, [人员编号] [nvarchar] (50) not null, [姓名] [nvarchar] (50) not null, [所属机构] [nvarchar] (50) not null, [起始日期] [int] not null, [终止日期] [int] not null, [摘要] [nvarchar] (200) not null) ",
                "createTable_Attendancelist", "创建考勤统计表异常。");
        }

        //新建考勤规则（班次）表，时间为HH:mm
        public transitinfo createTable_Attregulation()
        {
            // Clock times are text of at most 10 characters, and absenteeism_day keeps two decimal
            // places, so a value of 0.5 is stored exactly.
            return createTable("CREATE TABLE kq_attregulation([id] [int] IDENTITY (1,1) not null primary key, [timename] [nvarchar] (50) not null, [timestar] [nvarchar] (10) null, [timeend] [nvarchar] (10) null, [atttimestar] [nvarchar] (10) not null, [atttimeend] [nvarchar] (10) not null, [late] [int] not null, [leaveearly] [int] not null, [absenteeism_day] [dec] (18,2) not null) ",
                "createTable_Attregulation", "创建考勤规则表异常。");
        }

        //新建考勤设置表，只有一行，建表时写入：未启用网络考勤，周六周日休息，按IP段考勤，从今天开始
        public transitinfo createTable_Kqinfo()
        {
            // The table and its one row are created in a single batch; CONVERT style 23 formats
            // today as yyyy-MM-dd, which is exactly 10 characters and fits updatetime.
            return createTable("CREATE TABLE kq_info([id] [int] IDENTITY (1,1) not null primary key, [netatt] [nvarchar] (10) not null, [rest] [nvarchar] (100) not null, [ip] [nvarchar] (10) not null, [updatetime] [nvarchar] (10) not null, [A1] [nvarchar] (50) null, [A2] [nvarchar] (50) null, [A3] [nvarchar] (50) null); " +
                "INSERT INTO kq_info(netatt,rest,ip,updatetime) VALUES ('F','Saturday,Sunday','F',CONVERT(nvarchar(10),GETDATE(),23))",
                "createTable_Kqinfo", "创建考勤设置表异常。");
        }

        //新建许可IP段表，IP以数字形式存放
        public transitinfo createTable_Kqiplist()
        {
            // ipstar and ipend are text, so IPIsTF parses them to long before comparing; a bound
            // that does not parse is skipped there.
            return createTable("CREATE TABLE kq_iplist([id] [int] IDENTITY (1,1) not null primary key, [ipstar] [nvarchar] (50) not null, [ipend] [nvarchar] (50) not null) ",
                "createTable_Kqiplist", "创建IP段表异常。");
        }

        //新建人员IP表
        public transitinfo createTable_Kqstaffip()
        {
            // No unique key covers staffid, so one staff member can have several rows, one per
            // bound IP.
            return createTable("CREATE TABLE kq_staffip([id] [int] IDENTITY (1,1) not null primary key, [staffid] [nvarchar] (50) not null, [staffname] [nvarchar] (50) null, [ip] [nvarchar] (50) not null) ",
                "createTable_Kqstaffip", "创建人员IP表异常。");
        }

        //新建考勤项目表：序号由程序给出（最大序号加10），不是自增列
        public transitinfo createTable_project_b()
        {
            // There is no identity column and no key, so the order and uniqueness of 序号 and 字段名称
            // depend entirely on the code that inserts them.
            return createTable("CREATE TABLE kq_project_b([序号] [int] not null, [字段名称] [nvarchar] (50) not null) ",
                "createTable_project_b", "创建考勤项目表异常。");
        }

        //新建t1表
        public transitinfo createTable_kqT1()
        {
            // A spare table with an id and twelve nullable nvarchar(50) columns, A1 to A12.
            return createTable("CREATE TABLE kq_t1([id] [int] IDENTITY (1,1) not null primary key, [A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null,[A4] [nvarchar] (50) null,[A5] [nvarchar] (50) null,[A6] [nvarchar] (50) null, [A7] [nvarchar] (50) null,[A8] [nvarchar] (50) null,[A9] [nvarchar] (50) null, [A10] [nvarchar] (50) null,[A11] [nvarchar] (50) null,[A12] [nvarchar] (50) null) ",
                "createTable_kqT1", "创建备用表异常。");
        }

        //新建t2表
        public transitinfo createTable_kqT2()
        {
            // Same layout as kq_t1.
            return createTable("CREATE TABLE kq_t2([id] [int] IDENTITY (1,1) not null primary key, [A1] [nvarchar] (50) null,[A2] [nvarchar] (50) null,[A3] [nvarchar] (50) null,[A4] [nvarchar] (50) null,[A5] [nvarchar] (50) null,[A6] [nvarchar] (50) null, [A7] [nvarchar] (50) null,[A8] [nvarchar] (50) null,[A9] [nvarchar] (50) null, [A10] [nvarchar] (50) null,[A11] [nvarchar] (50) null,[A12] [nvarchar] (50) null) ",
                "createTable_kqT2", "创建备用表异常。");
        }
    }
}
