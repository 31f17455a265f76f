/*
 * Installs the evaluation module's database tables and, optionally, sample data. Each
 * createTable_* method follows one pattern: selectTable checks whether its table exists,
 * ls_install drops it when rowsnum is above zero, and the kh_install DAO then creates it, so
 * running the installer again discards existing data in these tables. createTable_KH registers the
 * 考核管理员 manager rank and then runs the table steps in a fixed order, stopping at the first
 * strException. insexample fills in sample projects, field settings, levels and an evaluation
 * period through the other BLL classes.
 */
using System;
using System.Linq;


namespace KH.BLL
{
    public class KH_Install
    {
        KH.DAL_SQL.kh_install installDAO = new KH.DAL_SQL.kh_install();
        /// <summary>
        /// Shared result holder. Each step overwrites it, and the last result is returned.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.DAL_SQL.ls_install LS_installDAO = new LS.DAL_SQL.ls_install();
        LS.DAL_SQL.ls_publicclass publicDAO = new LS.DAL_SQL.ls_publicclass();
        /// <summary>
        /// These BLL objects are used only by insexample, so the sample data goes through the same
        /// paths as normal use.
        /// </summary>
        KH_ProjectB projectB_BLL = new KH_ProjectB();
        KH_Evaluation evaluationBLL = new KH_Evaluation();
        KH_Level KHLevelBLL = new KH_Level();

        /// <summary>
        ///创建考核主数据表
        /// </summary>
        public LS.Model.transitinfo createTable_evaluation()
        {
            string strTable = "kh_evaluation";//安装表

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // rowsnum > 0 means selectTable found the table. The drop result replaces trinfo, and
            // only its strException is checked before the create runs.
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            trinfo = installDAO.createTable_evaluation();
            return trinfo;
        }

        /// <summary>
        ///考核管理数据表
        /// </summary>
        public LS.Model.transitinfo createTable_evaluationset()
        {
            string strTable = "kh_evaluationset";//安装表

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            trinfo = installDAO.createTable_evaluationset();
            return trinfo;
        }

        /// <summary>
        ///机构指标表
        /// </summary>
        public LS.Model.transitinfo createTable_project_b()
        {
            string strTable = "kh_project_b";//安装表

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            trinfo = installDAO.createTable_project_b();
            return trinfo;
        }

        /// <summary>
        ///考核描述信息表
        /// </summary>
        public LS.Model.transitinfo createTable_info()
        {
            string strTable = "kh_info";//安装表

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            // kh_info is created by ins_info and then filled by into_info. An error from the
            // create skips the fill.
            trinfo = installDAO.ins_info();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = installDAO.into_info();
            return trinfo;
        }

        /// <summary>
        ///创建级次表
        /// </summary>
        public LS.Model.transitinfo createTable_level()
        {
            string strTable = "kh_level";//安装表

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            trinfo = installDAO.ins_level();
            return trinfo;
        }

        /// <summary>
        ///创建工作总结表
        /// </summary>
        public LS.Model.transitinfo createTable_summary()
        {
            string strTable = "kh_staffsummary";//安装表

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            trinfo = installDAO.ins_summary();
            return trinfo;
        }

        /// <summary>
        ///重点工作表
        /// </summary>
        public LS.Model.transitinfo createTable_khT1()
        {
            string strTable = "kh_t1";//安装表

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_khT1();
            return trinfo;
        }

        /// <summary>
        ///考核工作表(组任务1表)
        /// </summary>
        public LS.Model.transitinfo createTable_khT2()
        {
            string strTable = "kh_t2";//安装表

            trinfo = publicDAO.selectTable(strTable);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTable);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_khT2();
            return trinfo;
        }



        /// <summary>
        ///创建考核安装主程序
        /// </summary>
        public LS.Model.transitinfo createTable_KH()
        {
            // The manager rank is added before any table step, so a failure here stops the install
            // before any table is dropped.
            LS.DAL_SQL.ls_managersDAO rankLS = new LS.DAL_SQL.ls_managersDAO();
            trinfo = rankLS.ins_managerrank("考核管理员");
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // Table steps run in this order: kh_evaluation, kh_evaluationset, kh_project_b,
            // kh_info, kh_level, kh_staffsummary, kh_t1, kh_t2. A failure leaves earlier tables
            // already recreated and later ones untouched.
            trinfo = createTable_evaluation();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_evaluationset();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_project_b();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_info();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_level();
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            trinfo = createTable_summary();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = createTable_khT1();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // The last step's result is returned as is, whether or not it carries an exception.
            trinfo = createTable_khT2();
            return trinfo;

        }

        public LS.Model.transitinfo insexample()
        {
            // Sample project names, inserted in this order through insField.
            string[] arr = new string[] { "工作态度", "任务完成", "出勤", "工作实绩" };

            // Department setup for the project table runs first, then the fields are added and
            // updated. Any strException stops the sample load at that step.
            trinfo = projectB_BLL.UpdateProjectB_Department();
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            for (int i = 0; i < arr.Count(); i++)
            {
                trinfo = projectB_BLL.insField(arr[i]);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }

            trinfo = projectB_BLL.upField();
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // updateFieldId is called for ids 1 to 4 with the values 1, 5, 1 and 3 for 办公室.
            trinfo = projectB_BLL.updateFieldId(1, 1, "办公室");
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            trinfo = projectB_BLL.updateFieldId(2, 5, "办公室");
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = projectB_BLL.updateFieldId(3, 1, "办公室");
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = projectB_BLL.updateFieldId(4, 3, "办公室");
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // Thresholds are 85, 70, 60 and 0. Because the lowest is 0, every non-negative score
            // has at least one level at or below it when KH_Evaluation grades scores.
            trinfo = KHLevelBLL.inslevel("优秀", "85");
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = KHLevelBLL.inslevel("良好", "70");
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = KHLevelBLL.inslevel("合格", "60");
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = KHLevelBLL.inslevel("不合格", "0");
            if (trinfo.strException != null)
            {
                return trinfo;
            }

            // Adds the previous month as a period in yyyyMM form (in January this gives December
            // of the previous year), with scope 所有 and ratio 50. If that period already exists,
            // addevaluationdate returns the existing count without adding, and no exception is
            // set.
            trinfo = evaluationBLL.addevaluationdate(DateTime.Now.AddMonths(-1).ToString("yyyyMM"), "所有", 50);

            return trinfo;
        }
    }
}
