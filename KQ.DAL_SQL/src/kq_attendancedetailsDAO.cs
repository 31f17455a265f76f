/*
 * Stores and queries card-swipe records in kq_attendancedetails. Most methods pass SQL text and a
 * name/value array to ls_command, with strWhere and values supplying the shared filter on person,
 * organization and time range. The two bulk loaders instead open one SqlConnection from the
 * decrypted lsstring connection string and reuse it for every row through command. dsinfo and
 * trinfo are instance fields reassigned by the methods, so one instance should not serve two calls
 * at once.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤明细（刷卡记录）kq_attendancedetails：人员staffid、staffname、department，
    /// 刷卡时间attendancedetails，备注remarks
    /// </summary>
    public class kq_attendancedetailsDAO
    {
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();

        //人员编号或姓名、所属机构（所有为不限）、时间范围
        private static string strWhere(string strDepartment)
        {
            // @staff matches either the exact id or any name containing it, so an empty @staff
            // matches every non-null name. The department 所有 drops the organization test, and both
            // time bounds are inclusive.
            return "((staffid=@staff) OR (staffname LIKE '%' + @staff + '%'))" + (strDepartment == "所有" ? "" : " AND department=@dept") + " AND attendancedetails>=@datestar AND attendancedetails<=@dateend";
        }

        private SqlCommand command(SqlConnection conn, string strSql, string strStaff, string strDepartment, DateTime DateStar, DateTime DateEnd)
        {
            SqlCommand comm = conn.CreateCommand();
            comm.CommandText = strSql;
            comm.Parameters.AddWithValue("@staff", strStaff ?? "");
            comm.Parameters.AddWithValue("@dept", strDepartment ?? "");
            comm.Parameters.AddWithValue("@datestar", DateStar);
            comm.Parameters.AddWithValue("@dateend", DateEnd);
            return comm;
        }

        //人员、机构、时间范围的参数
        private static object[] values(string strStaff, string strDepartment, DateTime DateStar, DateTime DateEnd)
        {
            // Alternating names and values. A null person or organization becomes an empty string,
            // so @staff and @dept always get a value.
            return new object[] { "@staff", strStaff ?? "", "@dept", strDepartment ?? "", "@datestar", DateStar, "@dateend", DateEnd };
        }

        //删除一条记录
        public transitinfo delData(int nid)
        {
            return ls_command.Execute("kq_attendancedetailsDAO.cs delData", "删除数据异常。", false,
                "DELETE kq_attendancedetails WHERE id=@id", "@id", nid);
        }

        //删除将重新生成的时间范围（不含截止时间）内的记录
        public transitinfo delData(DateTime DateStar, DateTime DateEnd)
        {
            // The end bound is exclusive here, unlike strWhere, so a record exactly at DateEnd
            // survives. Person and organization do not appear in this SQL and are passed empty.
            return ls_command.Execute("kq_attendancedetailsDAO.cs delData", "删除数据异常。", false,
                "DELETE kq_attendancedetails WHERE attendancedetails>=@datestar AND attendancedetails<@dateend", values("", "", DateStar, DateEnd));
        }

        //记录数：rowscount
        public transitinfo selectconn(string strStaff, string strDepartment, DateTime DateStar, DateTime DateEnd)
        {
            return ls_command.Execute("kq_attendancedetailsDAO.cs selectconn", "查询数据异常。", true,
                "select count(*) from kq_attendancedetails where " + strWhere(strDepartment), values(strStaff, strDepartment, DateStar, DateEnd));
        }

        //分页查询
        public datasetinfo selectAttendancedetails(int nStar, int Record_Per_Page, string strStaff, string strDepartment, DateTime DateStar, DateTime DateEnd)
        {
            // Pages by exclusion: the outer query takes Record_Per_Page rows after skipping the
            // newest nStar ids. For example, nStar 40 with 20 per page gives rows 41 to 60 by
            // descending id. Both halves use the same filter and parameters.
            return ls_command.Query("kq_attendancedetailsDAO.cs selectAttendancedetails", "查询考勤明细异常。",
                "select TOP " + Record_Per_Page.ToString() + " * from kq_attendancedetails where " + strWhere(strDepartment) + " AND (id not in (select TOP " + nStar.ToString() + " id from kq_attendancedetails where " + strWhere(strDepartment) + " Order by id desc)) order by id desc",
                values(strStaff, strDepartment, DateStar, DateEnd));
        }

        //导出
        public datasetinfo selectAttendancedetails(string strStaff, string strDepartment, DateTime DateStar, DateTime DateEnd)
        {
            // The column order is the export layout, with A1 to A3 carried along. Sorting by time,
            // then id, keeps equal timestamps in a fixed order.
            return ls_command.Query("kq_attendancedetailsDAO.cs selectAttendancedetails", "查询考勤明细异常。",
                "select staffid,staffname,department,attendancedetails,remarks,A1,A2,A3 from kq_attendancedetails where " + strWhere(strDepartment) + " order by attendancedetails,id",
                values(strStaff, strDepartment, DateStar, DateEnd));
        }

        //某人时间范围内的刷卡记录，按时间先后排列
        public datasetinfo selectAttendancedetails(string strStaffid, DateTime DateStar, DateTime DateEnd)
        {
            return ls_command.Query("kq_attendancedetailsDAO.cs selectAttendancedetails", "查询考勤明细异常。",
                "select * from kq_attendancedetails where staffid=@staff AND attendancedetails>=@datestar AND attendancedetails<=@dateend order by attendancedetails,id",
                values(strStaffid, "", DateStar, DateEnd));
        }

        //某人此刷卡时间的记录数：rowscount
        public transitinfo selectAttendancedetails(string strStaffid, string strRecord)
        {
            DateTime DateRecord;
            // An unparseable time is logged with the raw text and returned as a message without
            // querying.
            if (!DateTime.TryParse(strRecord, out DateRecord))
            {
                exlog.insexception("kq_attendancedetailsDAO.cs selectAttendancedetails", "考勤记录：" + strRecord);
                // A fresh transitinfo keeps values from an earlier call on this instance out of
                // the result.
                trinfo = new transitinfo();
                trinfo.strException = "考勤记录格式有误。";
                return trinfo;
            }
            return ls_command.Execute("kq_attendancedetailsDAO.cs selectAttendancedetails", "查询数据异常。", true,
                "select count(*) from kq_attendancedetails where staffid=@staff AND attendancedetails=@datestar", values(strStaffid, "", DateRecord, DateRecord));
        }

        #region 上传EXCEL考勤明细入库
        /// <summary>
        /// 上传表all（人员编号、姓名、所属机构、考勤记录、备注）；入库的行从ds中删除，返回未入库的行，
        /// dsrowscount为入库行数
        /// </summary>
        public datasetinfo insAttendancedetails(DataSet ds)
        {
            int ncount = 0;
            // If ds has no table named all, dtall is null and the loop condition throws, outside
            // the per-row try.
            DataTable dtall = ds.Tables["all"];
            dsinfo = new datasetinfo();
            // One connection serves every row. It is opened on first use inside the loop and
            // closed when the using block ends.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                for (int i = 0; i < dtall.Rows.Count; i++)
                {
                    try
                    {
                        DataRow dr = dtall.Rows[i];
                        // A value that is not a date throws here, which sends the row to the catch
                        // so it stays in dtall.
                        DateTime record = Convert.ToDateTime(dr["考勤记录"].ToString());
                        SqlCommand comm = command(conn, "insert into kq_attendancedetails (staffid,staffname,department,attendancedetails,remarks) values (@staff,@name,@dept,@datestar,@remarks)",
                            dr["人员编号"].ToString(), dr["所属机构"].ToString(), record, record);
                        comm.Parameters.AddWithValue("@name", dr["姓名"].ToString());
                        comm.Parameters.AddWithValue("@remarks", dr["备注"].ToString());
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        comm.ExecuteNonQuery();
                        ncount++;
                        // Delete followed by AcceptChanges removes the row from Rows at once and
                        // shifts the rest down, so i-- makes the next pass read the row now in
                        // slot i. Example: after row 0 of three inserts, the old row 1 becomes row
                        // 0 and is read next.
                        dtall.Rows[i].Delete();
                        dtall.Rows[i].AcceptChanges();
                        i--;
                    }
                    catch (Exception ex)
                    {
                        // Failures are only logged per row; the loop goes on, and the row stays in
                        // the returned table.
                        exlog.insexception("kq_attendancedetailsDAO.cs insAttendancedetails", ex.Message);
                    }
                }
            }
            dsinfo.ds = ds;
            dsinfo.dsrowscount = ncount;
            return dsinfo;
        }
        #endregion 上传EXCEL考勤明细入库

        /// <summary>
        /// 登录记录（ls_stafflog的行）作为刷卡记录入库，登录IP记入备注；rowsnum为入库行数
        /// </summary>
        public transitinfo insAttendancedetails_stafflog(DataTable dt)
        {
            trinfo = new transitinfo();
            // Opens a new connection per call, like the upload, but puts one try around the whole
            // loop.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The first failing row stops the loop. Rows inserted before it stay written,
                // since no transaction is used, and the result then carries only the exception
                // message.
                try
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DateTime login = Convert.ToDateTime(dt.Rows[i]["登录时间"]);
                        SqlCommand comm = command(conn, "insert into kq_attendancedetails (staffid,staffname,department,attendancedetails,remarks) values (@staff,@name,@dept,@datestar,@remarks)",
                            dt.Rows[i]["人员编号"].ToString(), dt.Rows[i]["所属机构"].ToString(), login, login);
                        comm.Parameters.AddWithValue("@name", dt.Rows[i]["姓名"].ToString());
                        comm.Parameters.AddWithValue("@remarks", dt.Rows[i]["登录IP"].ToString());
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        // Adds the affected-row count returned by each insert.
                        trinfo.rowsnum += comm.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_attendancedetailsDAO.cs insAttendancedetails_stafflog", ex.Message);
                    trinfo.strException = "登录记录写入考勤明细异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
