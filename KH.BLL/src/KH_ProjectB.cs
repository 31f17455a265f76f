/*
 * Keeps the department list, the project B field list and the kh_evaluation project columns in
 * step, and wraps kh_projectB_DAO for queries and updates. Each sync method loads two tables,
 * compares string values with nested loops, and calls a DAO or KH_Evaluation method for every
 * value missing on one side. It returns at the first result whose strException is set. Every
 * method writes its result into the shared trinfo or dsinfo field before returning it, so these
 * fields hold the last call's result.
 */
using System;

namespace KH.BLL
{
    public class KH_ProjectB
    {
        KH.DAL_SQL.kh_projectB_DAO projectB_DAO = new KH.DAL_SQL.kh_projectB_DAO();
        /// <summary>
        /// Result holders shared by all methods of this instance; every method below assigns one of
        /// them and returns it.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();

        KH_Evaluation khevaluation_BLL = new KH_Evaluation();

        LS.DAL_SQL.ls_departmentDAO departmentDAO = new LS.DAL_SQL.ls_departmentDAO();
        LS.DAL_SQL.ls_publicclass publicclassDAO = new LS.DAL_SQL.ls_publicclass();

        /// <summary>
        /// 更新考核B表的部门
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo UpdateProjectB_Department()
        {
            // Reset so that when no department needs adding or removing, the method returns an
            // empty result with no strException.
            trinfo = new LS.Model.transitinfo();
            dsinfo = departmentDAO.selectdepartment();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // Only column 0 of this table and of dtField is compared, as strings.
            System.Data.DataTable dtDepartment = dsinfo.ds.Tables[0];

            dsinfo = projectB_DAO.selectField();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            System.Data.DataTable dtField = dsinfo.ds.Tables[0];
            bool bflag = false;


            // Pass one adds each department missing from dtField. Example: departments {A, B} and
            // fields {B, C} add A here and remove C in pass two.
            for (int i = 0; i < dtDepartment.Rows.Count; i++)
            {
                bflag = false;
                for (int j = 0; j < dtField.Rows.Count; j++)
                {
                    if (dtDepartment.Rows[i][0].ToString() == dtField.Rows[j][0].ToString())
                    {
                        bflag = true;
                        break;
                    }
                }
                //是新字段则添加
                if (bflag == false)
                {
                    trinfo = projectB_DAO.insDepartment(dtDepartment.Rows[i][0].ToString());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }

                    // Runs only after insDepartment succeeded, giving the new department the
                    // default "0" in kh_project_b.
                    trinfo = publicclassDAO.editAdddefault("kh_project_b", dtDepartment.Rows[i][0].ToString(), "0");
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }

                }
            }
            // Pass two walks dtField as loaded before pass one, so departments just inserted are
            // not rechecked. Any entry with no matching department is removed.
            for (int i = 0; i < dtField.Rows.Count; i++)
            {
                bflag = false;
                for (int j = 0; j < dtDepartment.Rows.Count; j++)
                {
                    if (dtField.Rows[i][0].ToString() == dtDepartment.Rows[j][0].ToString())
                    {
                        bflag = true;
                        break;
                    }
                }
                //部门已不存在则删除
                if (bflag == false)
                {
                    trinfo = projectB_DAO.delField(dtField.Rows[i][0].ToString());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }



            // Result of the last DAO call made, or the fresh empty result if nothing changed.
            return trinfo;
        }


        /// <summary>
        /// 清除考核表里无用的字段
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo UpdateProjectB_Field()
        {
            trinfo = new LS.Model.transitinfo();
            // Column 0 of this table is matched against the 列名 column of the field list.
            dsinfo = publicclassDAO.selectIsnullfield("kh_evaluation");
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            System.Data.DataTable dtField_kh = dsinfo.ds.Tables[0];

            dsinfo = projectB_DAO.selectFieldList();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            System.Data.DataTable dtField_Field = dsinfo.ds.Tables[0];
            bool bflag = false;
            // Each kh_evaluation name with no matching 列名 entry goes to KH_Evaluation.delproject;
            // UpdateProjectB_FieldAdd handles the reverse direction.
            for (int i = 0; i < dtField_kh.Rows.Count; i++)
            {
                bflag = false;
                for (int j = 0; j < dtField_Field.Rows.Count; j++)
                {
                    if (dtField_Field.Rows[j]["列名"].ToString() == dtField_kh.Rows[i][0].ToString())
                    {
                        bflag = true;
                        break;
                    }
                }
                if (bflag == false)
                {
                    trinfo = khevaluation_BLL.delproject(dtField_kh.Rows[i][0].ToString());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Mirror of UpdateProjectB_Field: every 列名 value not yet present in column 0 of
        /// selectIsnullfield("kh_evaluation") is created through KH_Evaluation.insproject, stopping
        /// at the first failing insert.
        /// </summary>
        public LS.Model.transitinfo UpdateProjectB_FieldAdd()
        {
            trinfo = new LS.Model.transitinfo();
            dsinfo = publicclassDAO.selectIsnullfield("kh_evaluation");
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            System.Data.DataTable dtField_kh = dsinfo.ds.Tables[0];

            dsinfo = projectB_DAO.selectFieldList();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            System.Data.DataTable dtField_Field = dsinfo.ds.Tables[0];
            for (int i = 0; i < dtField_Field.Rows.Count; i++)
            {
                bool bflag = false;
                for (int j = 0; j < dtField_kh.Rows.Count; j++)
                {
                    if(dtField_Field.Rows[i]["列名"].ToString() == dtField_kh.Rows[j][0].ToString())
                    {
                        bflag = true;
                        break;
                    }
                }
                if(bflag == false)
                {
                    trinfo = khevaluation_BLL.insproject(dtField_Field.Rows[i]["列名"].ToString());
                    if(trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Department-filtered overload of the selectField query that UpdateProjectB_Department
        /// uses unfiltered.
        /// </summary>
        public LS.Model.datasetinfo selectFieldAndDepartment(string strDepartment)
        {
            dsinfo = projectB_DAO.selectField(strDepartment);
            return dsinfo;
        }

        /// <summary>
        /// Inserts only when selectFieldrows reports no existing row. A duplicate, for example
        /// rowscount 1, returns a result carrying that rowscount with no strException, and nothing
        /// is inserted.
        /// </summary>
        public LS.Model.transitinfo insField(string strField)
        {
            trinfo = new LS.Model.transitinfo();
            //检查有无重复项目
            LS.Model.transitinfo tr = projectB_DAO.selectFieldrows(strField);
            if (tr.strException != null)
            {
                // Returns the lookup result itself, not trinfo, so its error reaches the caller.
                return tr;
            }
            if (tr.rowscount > 0)
            {
                trinfo.rowscount = tr.rowscount;
                return trinfo;
            }
            trinfo = projectB_DAO.insField(strField);
            return trinfo;
        }

        /// <summary>
        /// For each row from selectFieldid, updates the field by its trimmed column 0 value, then
        /// creates the project "A" plus the trimmed 序号, e.g. " 12 " gives "A12". It stops at the
        /// first failure, and rows already handled are not reverted here.
        /// </summary>
        public LS.Model.transitinfo upField()
        {
            trinfo = new LS.Model.transitinfo();
            dsinfo = projectB_DAO.selectFieldid();
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
                {
                    // Single-argument DAO overload, distinct from the three-argument one behind
                    // updateField below.
                    trinfo = projectB_DAO.updateField(dsinfo.ds.Tables[0].Rows[i][0].ToString().Trim());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                    trinfo = khevaluation_BLL.insproject("A" + dsinfo.ds.Tables[0].Rows[i]["序号"].ToString().Trim());
                    if (trinfo.strException != null)
                    {
                        return trinfo;
                    }
                }
            }
            return trinfo;
        }

        public LS.Model.transitinfo updateFieldId(int nFieldid, int nFieldid_Depart, string strDepartment)
        {
            trinfo = projectB_DAO.updateFieldId(nFieldid, nFieldid_Depart, strDepartment);
            return trinfo;
        }

        public LS.Model.transitinfo updateField(string strId, string strNewField, string strLevel)
        {
            trinfo = projectB_DAO.updateField(strId, strNewField, strLevel);
            return trinfo;
        }

        /// <summary>
        /// Uses the DAO's delFieldid, not the delField used when pruning departments.
        /// </summary>
        public LS.Model.transitinfo delField(string strFielid)
        {
            trinfo = projectB_DAO.delFieldid(strFielid);
            return trinfo;
        }


        /// <summary>
        /// 根据条件修改字段
        /// </summary>
        /// <param name="strField"></param>
        /// <param name="strDepartment"></param>
        /// <param name="strMarker"></param>
        /// <returns></returns>
        public LS.Model.transitinfo updataFieldAndDepartment(string strField,string strDepartment,string strMarker)
        {
            trinfo = projectB_DAO.updataFieldAndDepartment(strField, strDepartment, strMarker);
            return trinfo;
        }


        public LS.Model.transitinfo updataFieldAndDepartment(string strDepartment, string strMarker)
        {
            trinfo = projectB_DAO.updataFieldAndDepartment(strDepartment, strMarker);
            return trinfo;
        }


        /// <summary>
        /// Unfiltered list whose column 0 UpdateProjectB_Department matches against department
        /// names.
        /// </summary>
        public LS.Model.datasetinfo selectField()
        {
            dsinfo = projectB_DAO.selectField();
            return dsinfo;
        }


        public LS.Model.datasetinfo selectFieldList_view(string strDepartment)
        {
            dsinfo = projectB_DAO.selectFieldList_view(strDepartment);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            // The third column is renamed to "权重" for display. This assumes the query returns at
            // least three columns.
            dsinfo.ds.Tables[0].Columns[2].ColumnName = "权重";
            return dsinfo;
        }

        public LS.Model.datasetinfo selectFieldList_view()
        {
            dsinfo = projectB_DAO.selectFieldList_view();
            return dsinfo;
        }
    }
}
