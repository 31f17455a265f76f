/*
 * Read-only lookups over staff, departments and the login log. Each is one parameterised SELECT
 * through ls_command that returns a datasetinfo. Results are ordered by id, or by login time for
 * the log, so lists come back in insertion or time order.
 */
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// The staff register ls_staff: 人员编号, 姓名, 所属机构, 电话.
    /// </summary>
    public class ls_staffDAO
    {
        //按姓名查询人员
        public datasetinfo select_staff_name(string strName)
        {
            // Names need not be unique, so several rows can come back; the two-argument overload
            // narrows them by department.
            return ls_command.Query("ls_staffDAO.cs select_staff_name", "查询人员异常。",
                "SELECT * FROM ls_staff WHERE [姓名]=@name ORDER BY id", "@name", strName);
        }

        //按姓名和所属机构查询人员
        public datasetinfo select_staff_name(string strName, string strDepartment)
        {
            // Both the name and the department must match exactly.
            return ls_command.Query("ls_staffDAO.cs select_staff_name", "查询人员异常。",
                "SELECT * FROM ls_staff WHERE [姓名]=@name AND [所属机构]=@department ORDER BY id", "@name", strName, "@department", strDepartment);
        }

        //所有人员
        public datasetinfo selectstaff()
        {
            return ls_command.Query("ls_staffDAO.cs selectstaff", "查询人员异常。",
                "SELECT * FROM ls_staff ORDER BY id");
        }

        //某机构的人员
        public datasetinfo selectstaff_Department(string strDepartment)
        {
            return ls_command.Query("ls_staffDAO.cs selectstaff_Department", "查询人员异常。",
                "SELECT * FROM ls_staff WHERE [所属机构]=@department ORDER BY id", "@department", strDepartment);
        }

        //按人员编号查询人员
        public datasetinfo selectstaff_zhengjian(string strStaffid)
        {
            // This query has no ORDER BY, so if several rows share the number their order is not
            // fixed.
            return ls_command.Query("ls_staffDAO.cs selectstaff_zhengjian", "查询人员异常。",
                "SELECT * FROM ls_staff WHERE [人员编号]=@staffid", "@staffid", strStaffid);
        }
    }

    /// <summary>
    /// The departments, ls_department.
    /// </summary>
    public class ls_departmentDAO
    {
        //所有机构：第 0 列 department
        public datasetinfo selectdepartment()
        {
            // Departments come back in id order, the order they were added.
            return ls_command.Query("ls_departmentDAO.cs selectdepartment", "查询机构异常。",
                "SELECT department FROM ls_department ORDER BY id");
        }
    }

    /// <summary>
    /// The login log ls_stafflog: 人员编号, 姓名, 所属机构, 登录时间, 登录IP.
    /// </summary>
    public class ls_stafflogDAO
    {
        //某人的登录记录，最近的在前
        public datasetinfo selectstafflog_Login(string strStaffid)
        {
            // The newest login comes first, so row 0 is the latest one.
            return ls_command.Query("ls_stafflogDAO.cs selectstafflog_Login", "查询登录记录异常。",
                "SELECT * FROM ls_stafflog WHERE [人员编号]=@staffid ORDER BY [登录时间] DESC", "@staffid", strStaffid);
        }

        //从开始日期起、到截止日期前的登录记录
        public datasetinfo selectstafflog_datetime(string strDatestar, string strDateend)
        {
            // The end bound is exclusive, so passing a day and the day after it covers exactly
            // that one day, including logins at its midnight.
            return ls_command.Query("ls_stafflogDAO.cs selectstafflog_datetime", "查询登录记录异常。",
                "SELECT * FROM ls_stafflog WHERE [登录时间]>=@datestar AND [登录时间]<@dateend ORDER BY [登录时间]", "@datestar", strDatestar, "@dateend", strDateend);
        }
    }
}
