/*
 * Manages rows of cg_permissioncategories, each of which ties a staff member (staffid, staff),
 * rank, role and managed department to a quota. There are methods to insert and delete rows, two
 * count queries that detect overlapping entries, and several filtered listings returned as
 * DataSets. Every method opens its own connection from the decrypted "lsstring" string and binds
 * all caller values as parameters. The only SQL built by concatenation is a fixed fragment chosen
 * by an input test. Failures are logged through exlog.insexception and reported by a message in
 * strException instead of an exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;
//********************************
//  全局
//  cgPermissionDAO 
//********************************

namespace CG.DAL_SQL
{
    //**************cgPermissionDAO[cg_permissioncategories]表******************
    public class cgPermissionDAO
    {
        /// <summary>
        /// Each method overwrites this field with a new object before use, so the field only keeps
        /// the latest result.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        datasetinfo dsinfo = new datasetinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();

        //添加
        public transitinfo insPermissioncategories(string strStaffid, string strStaff, string strRank, string strRole, string strDepartment, int nQuota)
        {
            trinfo = new transitinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();

                cmd1.CommandType = System.Data.CommandType.Text;
                cmd1.CommandText = @"INSERT INTO cg_permissioncategories (staffid,staff,rank,role,managedepartment,quota)
                    VALUES (@staffid,@staff,@rank,@role,@managedepartment,@quota)";
                cmd1.Parameters.AddWithValue("@staffid", strStaffid);
                cmd1.Parameters.AddWithValue("@staff", strStaff);
                cmd1.Parameters.AddWithValue("@rank", strRank);
                cmd1.Parameters.AddWithValue("@role", strRole);
                cmd1.Parameters.AddWithValue("@managedepartment", strDepartment);
                cmd1.Parameters.AddWithValue("@quota", nQuota);

                try
                {
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                    // Unlike the other writing methods, this one stores the affected-row count in
                    // rowscount rather than rowsnum, so callers must read rowscount here.
                    trinfo.rowscount = cmd1.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs insPermissioncategories", ex.Message);
                    trinfo.strException = "插入类别权限异常。";
                }
            }
            return trinfo;
        }//end insPermissioncategories

        //删除
        public transitinfo delPermissioncategories(string strId)
        {
            trinfo = new transitinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();

                cmd1.CommandType = System.Data.CommandType.Text;
                cmd1.CommandText = "DELETE cg_permissioncategories where id=@id";
                // The id is bound as a string. The server converts it to the id column's type when
                // comparing, and a value that cannot convert ends in the catch below.
                cmd1.Parameters.AddWithValue("@id", strId);

                try
                {
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                    trinfo.rowsnum = cmd1.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs delPermissioncategories", ex.Message);
                    trinfo.strException = "删除权限异常。";
                }
            }
            return trinfo;
        }//end

        //查询冲突
        public transitinfo selectconn(string strStaffid,string  strRole,string strRank,string strDepartment)
        {
            trinfo = new transitinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();
                // Counts rows in the same role and department where either the staff member or the
                // rank is already present. Example: given an existing row (staffid S1, rank 2,
                // role R, department D), a check for S2, rank 2, R, D returns 1 through the rank
                // match.
                cmd1.CommandText = @"select count(*) from cg_permissioncategories where (staffid=@staffid OR rank=@rank) AND role=@role AND managedepartment=@managedepartment  ";
                cmd1.Parameters.AddWithValue("@staffid", strStaffid);
                cmd1.Parameters.AddWithValue("@role", strRole);
                cmd1.Parameters.AddWithValue("@rank", strRank); 
                cmd1.Parameters.AddWithValue("@managedepartment", strDepartment);
                cmd1.CommandType = System.Data.CommandType.Text;

                try
                {
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                    trinfo.rowscount = Convert.ToInt32(cmd1.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectconn", ex.Message);
                    trinfo.strException = "查询权限异常。";
                }
            }
            return trinfo;
        }//end

        //查询冲突+所有
        public transitinfo selectconn(string strStaffid, string strRole, string strRank )
        {
            trinfo = new transitinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd1 = conn1.CreateCommand();
                // Does the same staff-or-rank check across every department, but skips rows whose
                // rank is '10'. Example: an existing row with S1, rank 10 and role R is not
                // counted when checking S2 with rank 10.
                cmd1.CommandText = @"select count(*) from cg_permissioncategories where ( staffid=@staffid OR rank=@rank) AND role=@role AND rank<>'10' ";
                cmd1.Parameters.AddWithValue("@staffid", strStaffid);
                cmd1.Parameters.AddWithValue("@role", strRole);
                cmd1.Parameters.AddWithValue("@rank", strRank); 
                cmd1.CommandType = System.Data.CommandType.Text;

                try
                {
                    if (conn1.State == System.Data.ConnectionState.Closed)
                        conn1.Open();

                    // The result is a message rather than a count, and rowscount is never set.
                    // Because the catch below also writes strException, a non-empty value means
                    // either a duplicate was found or the query failed.
                    if (Convert.ToInt32(cmd1.ExecuteScalar()) > 0)
                        trinfo.strException = "权限有重复。";
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectconn", ex.Message);
                    trinfo.strException = "查询权限异常。";
                }
            }
            return trinfo;
        }//end

        //查询权限表
        public datasetinfo selectPermission(string strRole)
        {
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter adapter1 = new SqlDataAdapter("select * from [cg_permissioncategories] WHERE role = @role Order by rank", conn1);
                // A null role is sent as an empty string, so it matches only rows whose role is ''
                // instead of failing to bind.
                adapter1.SelectCommand.Parameters.AddWithValue("@role", strRole ?? string.Empty);
                DataSet ds1 = new DataSet();

                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectPermission", ex.Message);
                    dsinfo.strException = "查询权限异常。";
                }
            }
            return dsinfo;
        }//end selectPermission

        //查询权限表（按权限和机构）
        public datasetinfo selectPermission(string strRole,string strDepartment)
        {
            string strDepartmentValue = strDepartment;
            // The exact literal 所有 turns off the department filter, and the comparison is ordinal,
            // so there is no trimming and no case folding. Example: for 所有 the query becomes "...
            // WHERE role = @role  Order by rank desc"; for DeptA it becomes "... WHERE role =
            // @role  AND managedepartment=@managedepartment  Order by rank desc".
            if (string.Equals(strDepartment, "所有", StringComparison.Ordinal))
            {
                strDepartment = "";
            }
            else
            {
                strDepartment = " AND managedepartment=@managedepartment ";
            }

            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter adapter1 = new SqlDataAdapter("select * from [cg_permissioncategories] WHERE role = @role "+ strDepartment + " Order by rank desc", conn1);
                adapter1.SelectCommand.Parameters.AddWithValue("@role", strRole ?? string.Empty);
                // The parameter is bound even when the fragment is empty. In that case the
                // statement simply never references it.
                adapter1.SelectCommand.Parameters.AddWithValue("@managedepartment", strDepartmentValue ?? string.Empty);
                DataSet ds1 = new DataSet();

                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectPermission", ex.Message);
                    dsinfo.strException = "查询权限异常。";
                }
            }
            return dsinfo;
        }//end selectPermission


        //查询权限表（按权限、机构及额度）
        public datasetinfo selectPermission(string strRole, string strDepartment,double dCount)
        {
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Returns only rows whose quota is at or below dCount, highest rank first.
                // Example: with dCount 5000, rows with quota 3000 and 5000 are returned and a row
                // with quota 8000 is not.
                SqlDataAdapter adapter1 = new SqlDataAdapter("select * from [cg_permissioncategories] WHERE role = @role AND managedepartment=@managedepartment AND quota<=@quota Order by rank desc", conn1);
                adapter1.SelectCommand.Parameters.AddWithValue("@role", strRole ?? string.Empty);
                adapter1.SelectCommand.Parameters.AddWithValue("@managedepartment", strDepartment ?? string.Empty);
                adapter1.SelectCommand.Parameters.AddWithValue("@quota", dCount);
                DataSet ds1 = new DataSet();

                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectPermission", ex.Message);
                    dsinfo.strException = "查询权限异常。";
                }
            }
            return dsinfo;
        }//end selectPermission

        //查询权限表按staffid查询
        public datasetinfo selectPermission_staff(string strStaffid, string strRole)
        {
            string strRoleValue = strRole;
            // A null or whitespace role leaves strRole as it is, and concatenating null adds
            // nothing. The filter then reduces to "WHERE  staffid = @staffid". Any other role
            // becomes "WHERE  role=@role AND  staffid = @staffid".
            if (!string.IsNullOrWhiteSpace(strRole))
            {
                strRole = " role=@role AND ";
            }

            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter adapter1 = new SqlDataAdapter("select * from [cg_permissioncategories] WHERE " + strRole + " staffid = @staffid  Order by rank", conn1);
                // strRoleValue keeps the caller's original role, because strRole has just been
                // replaced by SQL text. @role is always bound but used only when the fragment was
                // added.
                adapter1.SelectCommand.Parameters.AddWithValue("@role", strRoleValue ?? string.Empty);
                adapter1.SelectCommand.Parameters.AddWithValue("@staffid", strStaffid ?? string.Empty);
                DataSet ds1 = new DataSet();

                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectPermission_staff", ex.Message);
                    dsinfo.strException = "查询权限异常。";
                }
            }
            return dsinfo;
        }//end selectPermission_staff

        //按条件查询权限表staffid查询
        public datasetinfo selectPermission_staff(string strStaffid, string strRole ,string strDepartment)
        {
            string strRoleValue = strRole;
            // Works the same way as the two-argument overload, with a blank role dropping the role
            // condition. Here the department must always match exactly. There is no 所有 shortcut,
            // so 所有 only matches rows stored with that literal value.
            if (!string.IsNullOrWhiteSpace(strRole))
            {
                strRole = " role=@role AND ";
            }

            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter adapter1 = new SqlDataAdapter("select * from [cg_permissioncategories] WHERE " + strRole + " staffid = @staffid AND  managedepartment =@managedepartment  Order by rank", conn1);
                adapter1.SelectCommand.Parameters.AddWithValue("@role", strRoleValue ?? string.Empty);
                adapter1.SelectCommand.Parameters.AddWithValue("@staffid", strStaffid ?? string.Empty);
                adapter1.SelectCommand.Parameters.AddWithValue("@managedepartment", strDepartment ?? string.Empty);
                DataSet ds1 = new DataSet();

                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectPermission_staff", ex.Message);
                    dsinfo.strException = "查询权限异常。";
                }
            }
            return dsinfo;
        }//end selectPermission_staff

        //按staffid查询所管理的机构
        public datasetinfo selectPermission_staff(string strStaffid)
        {
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // DISTINCT returns each managed department once, even when the staff member holds
                // several roles or ranks in it.
                SqlDataAdapter adapter1 = new SqlDataAdapter("select DISTINCT managedepartment from [cg_permissioncategories] WHERE staffid = @staffid", conn1);
                adapter1.SelectCommand.Parameters.AddWithValue("@staffid", strStaffid ?? string.Empty);
                DataSet ds1 = new DataSet();

                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectPermission_staff", ex.Message);
                    dsinfo.strException = "按条件查询权限表异常。";
                }
            }
            return dsinfo;
        }//end selectPermission_staff

        //按机构确定人员（规则：采购人员和财务领导针对所有机构，财务人员只针对指定机构）
        public datasetinfo selectPermissionAllStaff(string strStaffid,string Department)
        {
            dsinfo = new datasetinfo();

            using (SqlConnection conn1 = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Returns the staff member's rows that grant access to Department. A 采购 row counts
                // only if its department is 所有. A 财务 or 财务管理 row counts if its department is 所有 or
                // equals Department. Example: for Department DeptB, a row (财务, DeptA) is excluded,
                // (财务, 所有) is included, and (采购, DeptB) is excluded.
                SqlDataAdapter adapter1 = new SqlDataAdapter("select * from [cg_permissioncategories] WHERE  staffid = @staffid AND ( (role='采购' AND managedepartment='所有') OR (role='财务' AND (managedepartment='所有' OR managedepartment=@department)) OR (role='财务管理' AND (managedepartment='所有' OR managedepartment=@department)) )", conn1);
                adapter1.SelectCommand.Parameters.AddWithValue("@staffid", strStaffid ?? string.Empty);
                // A null department becomes an empty string, so with a null Department only rows
                // stored as 所有 can match.
                adapter1.SelectCommand.Parameters.AddWithValue("@department", Department ?? string.Empty);
                DataSet ds1 = new DataSet();

                try
                {
                    adapter1.Fill(ds1);
                    dsinfo.ds = ds1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_permissioncategoriesDAO.cs selectPermissionAllStaff", ex.Message);
                    dsinfo.strException = "按机构确定人员异常。";
                }
            }
            return dsinfo;
        }//end selectPermissionAllStaff
    }//end
}
