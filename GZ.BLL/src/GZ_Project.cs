/*
 * Adds, deletes, renames and lists wage types. Each type owns a row in the project table and a
 * data table named gz_wage followed by a number. AddProject and DelProject check through
 * gz_projectDAO whether the row and the table exist before changing them, and they report success
 * as rowsnum 1. Results pass through the shared trinfo and dsinfo fields, and a non-null
 * strException ends a method at once.
 */
using LS.Model;
using GZ.DAL_SQL;

namespace GZ.BLL
{
    public class GZ_Project
    {
        gz_projectDAO projectDAO = new gz_projectDAO();
        gz_projectB_DAO projectBDAO = new gz_projectB_DAO();
        transitinfo trinfo = new transitinfo();
        datasetinfo dsinfo = new datasetinfo();

        /// <summary>
        /// 添加工资类型
        /// </summary>
        public transitinfo AddProject(string strProject,string strView0,string strManagers)
        {
            trinfo = projectDAO.selectProjectRows(strProject);
            // An existing type returns here with no exception set, so callers get only the lookup
            // result and no table is created.
            if (trinfo.strException != null || trinfo.rowscount > 0)
            {
                return trinfo;
            }

            //添加新的表项
            trinfo = projectDAO.selectProjectMaxId();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // The new id is one more than the value selectProjectMaxId puts in rowscount; for
            // example, 2 gives id 3 and table gz_wage3.
            int NewAid = trinfo.rowscount + 1;
            string strNewTable = "gz_wage" + NewAid.ToString();
            trinfo = projectDAO.AddProjectA(NewAid, strProject, strNewTable, strView0, strManagers);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            int recordnum1 = trinfo.rowsnum;

            //添加新表
            trinfo = projectDAO.selectTableRows(strNewTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // A leftover table with the new name is dropped before AddTable runs, so its old rows
            // do not carry into the new type.
            if (trinfo.rowscount > 0)
            {
                trinfo.rowscount = 0;
                trinfo = projectDAO.delTable(strNewTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = projectDAO.AddTable(strNewTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            int recordnum2 = trinfo.rowsnum;


            // rowsnum becomes 1 only when both the row insert and the table creation reported
            // affected rows; otherwise AddTable's own count is returned.
            if (recordnum1 > 0 && recordnum2 > 0)
            {
                trinfo.rowsnum = 1;
            }
            return trinfo;
        }

        /// <summary>
        /// 删除工资类型
        /// </summary>
        public transitinfo DelProject(string strProject)
        {
           
            dsinfo = projectDAO.selectProjectAll(strProject);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // An unknown type is reported as an exception message rather than as an empty success.
            if (dsinfo.ds.Tables[0].Rows.Count == 0)
            {
                trinfo.strException = "工资类型不存在。";
                return trinfo;
            }
            // The stored table name is read before the type row is deleted, because the lookup
            // below depends on it.
            string strTableName=dsinfo.ds.Tables[0].Rows[0]["tablename"].ToString();



            trinfo = projectDAO.selectTableRows(strTableName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowscount > 0)
            {
                trinfo = projectDAO.delTable(strTableName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }



            trinfo = projectDAO.delProject(strProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // The two checks after deletion confirm that neither the row nor the table remains; if
            // either survives, the method returns rowsnum 0 with no exception.
            trinfo = projectDAO.selectProjectRows(strProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowscount > 0)
            {
                trinfo.rowsnum = 0;
                return trinfo;
            }
            trinfo = projectDAO.selectTableRows(strTableName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowscount > 0)
            {
                trinfo.rowsnum = 0;
                return trinfo;
            }

            trinfo.rowsnum = 1;
            return trinfo;
        }

        /// <summary>
        /// 修改工资类型
        /// </summary>
        public transitinfo EditProject(string oldProject,string newProject, string strView0, string strManagers)
        {
            trinfo = projectDAO.EditProject(oldProject, newProject, strView0, strManagers);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // Entries in gz_project_b that reference the old name are renamed too, and the method
            // then returns the row lookup for the new name.
            trinfo = projectBDAO.updateProjectA(oldProject, newProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = projectDAO.selectProjectRows(newProject);
            return trinfo;
        }

        /// <summary>
        /// 查询工资类型
        /// </summary>
        public datasetinfo selecttree()
        {
            dsinfo = projectDAO.selectProject();
            return dsinfo;
        }

        /// <summary>
        /// 查询工资类型
        /// </summary>
        public datasetinfo selectProjectAll(string strProject)
        {
            dsinfo = projectDAO.selectProjectAll(strProject);
            return dsinfo;
        }    
    }
}
