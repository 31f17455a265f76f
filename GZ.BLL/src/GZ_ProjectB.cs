/*
 * Keeps gz_project_b, which holds per-type field entries, in step with departments, wage types and
 * the columns of each type's wage table. Each UpdateProjectB_* method reads two lists, compares
 * them with nested loops on exact string equality, and inserts or deletes whatever appears on one
 * side only. UpdateProjectB_FieldAdd and UpdateProjectB_Field cover the two directions between a
 * type's field list and its wage table columns, and they change columns through GZ_Wage.insproject
 * and delproject. The remaining methods pass straight to gz_projectB_DAO. All results share the
 * trinfo and dsinfo fields, and the first strException stops a method.
 */
using System;
using LS.Model;
using GZ.DAL_SQL;
using System.Data;
using LS.DAL_SQL;

namespace GZ.BLL
{
    /// <summary>
    /// ProjectB
    /// </summary>
    public class GZ_ProjectB
    {
        gz_projectDAO projectDAO = new gz_projectDAO();
        ls_departmentDAO departmentDAO = new ls_departmentDAO();
        gz_projectB_DAO projectB_DAO = new gz_projectB_DAO();
        ls_publicclass publicclassDAO = new ls_publicclass();
        /// <summary>
        /// Reused by every method; when a sync finds nothing to change, the returned value is
        /// whatever trinfo held from an earlier call.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        datasetinfo dsinfo = new datasetinfo();
        GZ_Wage gzwage_BLL = new GZ_Wage();

        /// <summary>
        /// 同步表
        /// </summary>
        public transitinfo UpdateProjectB_Department()
        {
            dsinfo = departmentDAO.selectdepartment();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dtdepartment = dsinfo.ds.Tables[0];

            dsinfo = projectB_DAO.selectField();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dtfield = dsinfo.ds.Tables[0];

            bool flag = false;
            // First direction: each department (first column) missing from the selectField results
            // gets an entry through insDepartment, and then editAdddefault runs on gz_project_b
            // with that name and "0".
            for (int i = 0; i < dtdepartment.Rows.Count; i++)
            {
                flag = false;
                for (int j = 0; j < dtfield.Rows.Count; j++)
                {
                    // The comparison is exact and case-sensitive on the ToString of column 0, so
                    // names that differ only in spacing or case do not match.
                    if (dtdepartment.Rows[i][0].ToString() == dtfield.Rows[j][0].ToString())
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag == false)
                {
                    trinfo = projectB_DAO.insDepartment(dtdepartment.Rows[i][0].ToString());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                    trinfo = publicclassDAO.editAdddefault("gz_project_b", dtdepartment.Rows[i][0].ToString(), "0");
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }

            // Second direction: selectField entries with no matching department are deleted.
            // dtfield was read before the inserts above, but every inserted name matches a
            // department, so none of them is removed here.
            for (int i = 0; i < dtfield.Rows.Count; i++)
            {
                flag = false;
                for (int j = 0; j < dtdepartment.Rows.Count; j++)
                {
                    if (dtfield.Rows[i][0].ToString() == dtdepartment.Rows[j][0].ToString())
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag == false)
                {
                    trinfo = projectB_DAO.delField(dtfield.Rows[i][0].ToString());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }

            return trinfo;
        }

        /// <summary>
        /// 同步表
        /// </summary>
        public transitinfo UpdateProjectB_ProjectA()
        {
            dsinfo = projectDAO.selectProject();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dtproject = dsinfo.ds.Tables[0];

            dsinfo = projectB_DAO.selectProjectA();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dtprojecta = dsinfo.ds.Tables[0];

            bool flag = false;
            // This sync only removes: entries whose 所属模块 names a type that is no longer in the
            // project table are deleted, and new types add nothing here.
            for (int i = 0; i < dtprojecta.Rows.Count; i++)
            {
                flag = false;
                for (int j = 0; j < dtproject.Rows.Count; j++)
                {
                    if (dtprojecta.Rows[i]["所属模块"].ToString() == dtproject.Rows[j]["project"].ToString())
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag == false)
                {
                    trinfo = projectB_DAO.delProjectA(dtprojecta.Rows[i]["所属模块"].ToString());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 同步表
        /// </summary>
        public transitinfo UpdateProjectB_FieldAdd(string strProjectA)
        {
            trinfo.strTable = "";
            // selectTableName leaves the type's wage table name in trinfo.strTable, which the next
            // call reads.
            trinfo = projectDAO.selectTableName(strProjectA);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // The first column of these rows is compared with each field's 列名, so it stands for
            // the wage table's existing column names.
            dsinfo = publicclassDAO.selectIsnullfield(trinfo.strTable);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dtfield_site = dsinfo.ds.Tables[0];

            dsinfo = projectB_DAO.selectFieldList(strProjectA);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dtfield = dsinfo.ds.Tables[0];

            bool flag = false;


            // Each listed 列名 not yet among those columns is added through GZ_Wage.insproject; for
            // example, a field A7 with no A7 column gets one.
            for (int i = 0; i < dtfield.Rows.Count; i++)
            {
                flag = false;
                for (int j = 0; j < dtfield_site.Rows.Count; j++)
                {
                    if (dtfield.Rows[i]["列名"].ToString() == dtfield_site.Rows[j][0].ToString())
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    trinfo = gzwage_BLL.insproject(strProjectA, dtfield.Rows[i]["列名"].ToString());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }

            return trinfo;
        }





        /// <summary>
        /// 查询
        /// </summary>
        public datasetinfo selectFieldList(string strProjectA)
        {
            dsinfo = projectB_DAO.selectFieldList(strProjectA);
            return dsinfo;
        }



        /// <summary>
        /// 查询
        /// </summary>
        public datasetinfo selectFieldAndDepartment(string strProjectA, string strDepartment)
        {
            dsinfo = projectB_DAO.selectFieldAndDepartment(strProjectA, strDepartment);
            return dsinfo;
        }

        /// <summary>
        /// 插入table——project_b
        /// </summary>
        public transitinfo insField(string strProjectA, string strField)
        {
            // A local result keeps the shared trinfo unchanged while checking. A positive
            // rowscount returns that lookup without inserting, so repeated calls add each field
            // only once.
            transitinfo ltrinfo = projectB_DAO.selectFieldrows(strProjectA, strField);
            if (ltrinfo.strException != null)
            {
                return ltrinfo;
            }
            else if (ltrinfo.rowscount > 0)
            {
                trinfo = ltrinfo;
                return trinfo;
            }

            trinfo = projectB_DAO.insField(strProjectA, strField);
            return trinfo;
        }

        /// <summary>
        /// Passes an id, a new name and strTongji to the DAO; unlike upField, it adds no wage table
        /// column.
        /// </summary>
        public transitinfo updateField(string strId, string strNewField,string strTongji)
        {
            trinfo = projectB_DAO.updateField(strId, strNewField, strTongji);
            return trinfo;
        }      

        /// <summary>
        /// 更新table——project_b
        /// </summary>
        public transitinfo updataFieldAndDepartment(string strProjectA, string strField, string strDepartment, string strMarker)
        {
            trinfo = projectB_DAO.updataFieldAndDepartment(strProjectA, strField, strDepartment, strMarker);
            return trinfo;
        }

        #region 插入字段编号
        /// <summary>
        /// 查询
        /// </summary>
        public datasetinfo selectField()
        {
            dsinfo = projectB_DAO.selectField();
            return dsinfo;
        }

        /// <summary>
        /// 查询
        /// </summary>
        public datasetinfo selectFieldList_view(string strProjectA,string strDepartment)
        {
            dsinfo = projectB_DAO.selectFieldList_view(strProjectA, strDepartment);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            // Renames the fourth result column by index, so the DAO query must return at least
            // four columns; with fewer, the indexer throws.
            dsinfo.ds.Tables[0].Columns[3].ColumnName = "字段顺序";
            return dsinfo;
        }

        /// <summary>
        /// 更新工资源表
        /// </summary>
        public transitinfo upField()
        {
            dsinfo = projectB_DAO.selectFieldid();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // Each row from selectFieldid is first updated through its trimmed first column and
            // then given a wage table column named "A" plus its 序号; for example, 序号 12 becomes A12
            // in the table of its 所属模块. An error stops the loop, and rows already handled stay
            // changed.
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                for(int i=0;i<dsinfo.ds.Tables[0].Rows.Count;i++)
                {
                    trinfo = projectB_DAO.updateField(dsinfo.ds.Tables[0].Rows[i][0].ToString().Trim());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }

                    trinfo = gzwage_BLL.insproject(dsinfo.ds.Tables[0].Rows[i]["所属模块"].ToString().Trim(), "A" + dsinfo.ds.Tables[0].Rows[i]["序号"].ToString().Trim());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }           
            return trinfo;
        }





        /// <summary>
        /// 查询
        /// </summary>
        public datasetinfo selectFieldList_view(string strProjectA)
        {
            dsinfo = projectB_DAO.selectFieldList_view(strProjectA);
            return dsinfo;
        }

        /// <summary>
        /// 删除table——field
        /// </summary>
        public transitinfo delField(string strFielid)
        {
            // Deletes by id through delFieldid, unlike the name-based delField call in
            // UpdateProjectB_Department.
            trinfo = projectB_DAO.delFieldid(strFielid);
            return trinfo;
        }

   



        /// <summary>
        /// 更新table——field_ID
        /// </summary>
        public transitinfo updateFieldId(int nFieldid, int nFieldid_Depart, string strDepartment)
        {
            trinfo = projectB_DAO.updateFieldId(nFieldid, nFieldid_Depart, strDepartment);
            return trinfo;
        }


        /// <summary>
        /// 同步表
        /// </summary>
        public transitinfo UpdateProjectB_Field(string strProjectA)
        {           
            trinfo.strTable = "";
            trinfo = projectDAO.selectTableName(strProjectA);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            dsinfo = publicclassDAO.selectIsnullfield(trinfo.strTable);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dtfield_site = dsinfo.ds.Tables[0];

   
            dsinfo = projectB_DAO.selectFieldList(strProjectA);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            DataTable dtfield = dsinfo.ds.Tables[0];


            bool flag = false;
            // This is the reverse of UpdateProjectB_FieldAdd: wage table columns with no matching
            // 列名 in the field list are removed through GZ_Wage.delproject.
            for (int i = 0; i < dtfield_site.Rows.Count; i++)
            {
                flag = false;
                for (int j = 0; j < dtfield.Rows.Count; j++)
                {
                    if (dtfield.Rows[j]["列名"].ToString() == dtfield_site.Rows[i][0].ToString())
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    trinfo = gzwage_BLL.delproject(strProjectA, dtfield_site.Rows[i][0].ToString());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }
 
            return trinfo;
        }

        #endregion
        /// <summary>
        /// 更新table——field_department
        /// </summary>
        public transitinfo updataFieldAndDepartment(string strProjectA, string strDepartment, string strMarker)
        {
            // Overload without a field name that passes only the type, department and marker to
            // the DAO.
            trinfo = projectB_DAO.updataFieldAndDepartment(strProjectA, strDepartment, strMarker);
            return trinfo;
        }

    }

}
