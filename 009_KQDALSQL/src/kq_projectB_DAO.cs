using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;
using LS.DAL_SQL;

namespace KQ.DAL_SQL
{
    /// <summary>
    /// 考勤统计项目词典kq_project_b：[字段名称]是kq_attendancelist中统计项目的列名，[序号]定其次序
    /// </summary>
    public class kq_projectB_DAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// 统计项目列表，按序号排列
        /// </summary>
        public datasetinfo selectFieldList()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter da = new SqlDataAdapter("select * from kq_project_b order by [序号]", cona);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_projectB_DAO.cs selectFieldList", ex.Message);
                    dsinfo.strException = "查询考勤项目列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }

        /// <summary>
        /// 项目已有的行数：rowscount
        /// </summary>
        public transitinfo selectFieldrows(string strField)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = "select count(*) from kq_project_b where [字段名称]=@field";
                cmd.Parameters.AddWithValue("@field", strField ?? "");
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_projectB_DAO.cs selectFieldrows", ex.Message);
                    trinfo.strException = "查询考勤项目异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 添加项目
        /// </summary>
        public transitinfo insField(int nid, string strField)
        {
            return execute("INSERT INTO kq_project_b ([序号],[字段名称]) VALUES (@value,@field)", strField, nid, "insField", "添加考勤项目异常。");
        }

        /// <summary>
        /// 修改项目的序号
        /// </summary>
        public transitinfo updateFieldId(string strField, int nFieldId)
        {
            return execute("UPDATE kq_project_b SET [序号]=@value WHERE [字段名称]=@field", strField, nFieldId, "updateFieldId", "修改考勤项目序号异常。");
        }

        /// <summary>
        /// 修改项目名称（考勤表的列名由KQ_Attendancelist.updateproject修改）
        /// </summary>
        public transitinfo updateField(string strOldField, string strNewField)
        {
            return execute("UPDATE kq_project_b SET [字段名称]=@value WHERE [字段名称]=@field", strOldField, strNewField ?? "", "updateField", "修改考勤项目名称异常。");
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        public transitinfo delField(string strField)
        {
            return execute("DELETE kq_project_b WHERE [字段名称]=@field", strField, "", "delField", "删除考勤项目异常。");
        }

        private transitinfo execute(string strSql, string strField, object value, string strPlace, string strFail)
        {
            trinfo = new transitinfo();
            using (SqlConnection cona = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = cona.CreateCommand();
                cmd.CommandText = strSql;
                cmd.Parameters.AddWithValue("@field", strField ?? "");
                cmd.Parameters.AddWithValue("@value", value);
                try
                {
                    if (cona.State == ConnectionState.Closed) cona.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("kq_projectB_DAO.cs " + strPlace, ex.Message);
                    trinfo.strException = strFail;
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
