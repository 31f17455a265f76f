/*
 * Builds the database tables for the wage module and seeds them with sample data. createTable_GZ
 * first registers a manager rank and then calls the per-table create methods in a fixed order.
 * Each of those methods drops an existing table of the same name before gz_install creates it, so
 * running it again discards earlier rows. insexample works through GZ_Project, GZ_ProjectB and
 * GZ_Wage to add two wage types, register ten fields under "工资" and upload two sample pay rows for
 * "办公室". Every step returns a transitinfo, and the first non-null strException stops the chain and
 * is passed back unchanged.
 */
using System;
using System.Linq;
using LS.Model;
using GZ.DAL_SQL;
using LS.DAL_SQL;
using System.Data;

namespace GZ.BLL
{
    public class GZ_Install
    {
        ls_install LS_installDAO = new ls_install();
        gz_install installDAO = new gz_install();
        /// <summary>
        /// Shared result holder that every method overwrites with the latest call's result, so its
        /// strException and row counts describe only the most recent step.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        ls_publicclass publicDAO = new ls_publicclass();
        datasetinfo dsinfo = new datasetinfo();
        GZ_Project GZProjectBLL = new GZ_Project();
        GZ_ProjectB GZProjectB_BLL = new GZ_ProjectB();
        GZ_Wage GZWageBLL = new GZ_Wage();

        /// <summary>
        /// 创建二级模块“工资”数据表
        /// </summary>
        public transitinfo createTable_info()
        {
            string strTableName = "gz_info";
            // A positive rowsnum from selectTable leads to dropping gz_info before it is
            // recreated, so any rows it held are lost.
            trinfo = publicDAO.selectTable(strTableName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            else if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTableName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_info();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // Of the tables built here, only gz_info gets initial rows after creation, and a
            // failure here comes back through the same trinfo.
            trinfo = installDAO.ins_info();
            return trinfo;

        }

        /// <summary>
        /// 创建二级模块“工资”数据表
        /// </summary>
        public transitinfo createTable_project_a()
        {
            string strTableName = "gz_project_a";
            trinfo = publicDAO.selectTable(strTableName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            else if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTableName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_project_a();
            return trinfo;  
        }

        /// <summary>
        /// 创建二级模块“工资”数据表
        /// </summary>
        public transitinfo createTable_project_b()
        {
            string strTableName = "gz_project_b";
            trinfo = publicDAO.selectTable(strTableName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            else if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTableName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_project_b();  
            return trinfo;  
        }

        /// <summary>
        /// 创建二级模块“工资”数据表
        /// </summary>
        public transitinfo createTable_gzT1()
        {
            string strTableName = "gz_t1";
            trinfo = publicDAO.selectTable(strTableName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            else if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTableName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            trinfo = installDAO.createTable_gzT1();  
            return trinfo;  
        }

        /// <summary>
        /// 创建二级模块“工资”数据表
        /// </summary>
        public transitinfo createTable_gzT2()
        {
            string strTableName = "gz_t2";
            trinfo = publicDAO.selectTable(strTableName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            else if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTableName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            trinfo = installDAO.createTable_gzT2();
            return trinfo;
        }

        /// <summary>
        /// 创建二级模块“工资”角色
        /// </summary>
        public transitinfo createTable_GZ()
        {
            ls_managersDAO ls_managersDAO = new ls_managersDAO();
            // The manager rank is added before any table, so a failure here leaves every table
            // untouched.
            trinfo = ls_managersDAO.ins_managerrank("工资管理员");//建立“工资”管理员级别
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // Tables are rebuilt in this order and the chain stops at the first exception: tables
            // before the failing one are already recreated, and tables after it are not touched.
            trinfo = createTable_info();//建表
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_project_a();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_gzT1();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_gzT2();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_project_b();
            return trinfo;  
        }

        /// <summary>
        /// 添加工资类型
        /// </summary>
        public transitinfo insexample()
        {
            // AddProject returns early without an exception when the type already exists, so
            // running this seeding again continues instead of stopping here.
            trinfo = GZProjectBLL.AddProject("工资", "否", "");
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = GZProjectBLL.AddProject("奖金", "否", "");
            if (trinfo.strException != null)
            {
                return trinfo;
            }



            // The position of each name also sets its display marker below (1 to 10) and its
            // column position in the sample table.
            string[] strC = { "级别工资", "薪级工资", "绩效工资", "补贴", "津贴", "应发工资", "扣养老保险", "扣医疗保险", "扣住房公积金", "实发工资" };
            // Department and type entries of gz_project_b are synchronised before any field is
            // inserted.
            trinfo = GZProjectB_BLL.UpdateProjectB_Department();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = GZProjectB_BLL.UpdateProjectB_ProjectA();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            for (int i = 0; i < strC.Count(); i++)
            {
                // insField skips a name already registered under "工资", so a rerun creates no
                // duplicate field rows.
                trinfo = GZProjectB_BLL.insField("工资", strC[i]);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            // upField must run after the inserts: it processes the rows returned by selectFieldid
            // and adds an "A" plus 序号 column for each one through GZ_Wage.
            trinfo = GZProjectB_BLL.upField();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            for (int i = 0; i < strC.Count(); i++)
            {
                // Marks each field for "办公室" with its one-based position; for example "扣养老保险" at
                // index 6 gets "7".
                trinfo = GZProjectB_BLL.updataFieldAndDepartment("工资", strC[i], "办公室", (i + 1).ToString());
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }



            //部门类型
            DataTable GZ_dataTable = new DataTable();
            // Column order matters because values are written by index: the ten field columns come
            // first, then 人员编号, 所属机构, 姓名 and 日期, fourteen columns in all.
            for (int i = 0; i < strC.Count(); i++)
            {
                GZ_dataTable.Columns.Add(strC[i]);
            }
            GZ_dataTable.Columns.Add("人员编号");
            GZ_dataTable.Columns.Add("所属机构");
            GZ_dataTable.Columns.Add("姓名");
            GZ_dataTable.Columns.Add("日期");

            // The row is added to the table before it is filled, so Rows[0] refers to it.
            DataRow GZ_dataRow1 = GZ_dataTable.NewRow();
            GZ_dataTable.Rows.Add(GZ_dataRow1);
            // The figures agree with each other: 5000+2400+2800+800+4300 = 15300 for 应发工资, and
            // 15300 − (1220+306+1377) = 12397 for 实发工资. The last value is today's date as a
            // yyyyMMdd string.
            string[] strValue1 = { "5000", "2400", "2800", "800", "4300", "15300", "1220", "306", "1377", "12397", "123", "办公室", "张飞", DateTime.Now.ToString("yyyyMMdd") };
            for (int i = 0; i < strValue1.Count(); i++)
            {
                GZ_dataTable.Rows[0][i] = strValue1[i];
            }


            DataRow GZ_dataRow2 = GZ_dataTable.NewRow();
            GZ_dataTable.Rows.Add(GZ_dataRow2);
            // Same layout: 8000+3500+2800+900+4300 = 19500, and 19500 − (1560+390+1755) = 15795.
            string[] strValue2 = { "8000", "3500", "2800", "900", "4300", "19500", "1560", "390", "1755", "15795", "999", "办公室", "刘备", DateTime.Now.ToString("yyyyMMdd") };
            for (int i = 0; i < strValue2.Count(); i++)
            {
                GZ_dataTable.Rows[1][i] = strValue2[i];
            }

       


            DataSet GZ_dataset = new DataSet();
            GZ_dataset.Tables.Add(GZ_dataTable);
            // upload returns a datasetinfo, so its error is copied into trinfo to keep a single
            // return type.
            dsinfo = GZWageBLL.upload(GZ_dataset, "办公室", "工资");
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }

            // On success the result is the trinfo left by the last updataFieldAndDepartment call.
            return trinfo;
        }
    }
}
