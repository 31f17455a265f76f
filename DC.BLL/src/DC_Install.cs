/*
 * Sets up the questionnaire module's database tables. Each createTable_ method looks a table name
 * up through publicDAO.selectTable, passes it to delTable when rows come back, then calls the
 * matching dc_install creator. createTable_DC first adds a manager rank and then runs the six
 * creators in a fixed order. Every step reports through a transitinfo whose non-null strException
 * means failure, and each method returns at the first such result. All methods write into the
 * shared trinfo field, so one instance should not run two of them at once.
 */
namespace DC.BLL
{
    public class DC_Install
    {
        /// <summary>
        /// LS_installDAO is used only for delTable; installDAO supplies the per-table create calls.
        /// </summary>
        LS.DAL_SQL.ls_install LS_installDAO = new LS.DAL_SQL.ls_install();
        DC.DAL_SQL.dc_install installDAO = new DC.DAL_SQL.dc_install();

        /// <summary>
        /// trinfo holds the latest step result. Every method overwrites it and returns it, and
        /// insexample hands back whatever value it holds at that moment.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.DAL_SQL.ls_publicclass publicDAO = new LS.DAL_SQL.ls_publicclass();      //定义公共类

        /// <summary>
        /// 创建列表表【dc_list】
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo createTable_list()
        {
            string strTabeName = "dc_list";
            // A rowsnum above zero is read as the table already existing; zero goes straight to
            // the create call.
            trinfo = publicDAO.selectTable(strTabeName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                // An existing table is passed to delTable before the create call. If that reports
                // an exception, nothing is created and that result is returned.
                trinfo = LS_installDAO.delTable(strTabeName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            // The creator's result is returned as it is, exception or not.
            trinfo = installDAO.createTable_list();
            return trinfo;
        }
        /// <summary>
        /// 创建问卷表【dc_title】
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo createTable_title()
        {
            string strTabeName = "dc_title";
            trinfo = publicDAO.selectTable(strTabeName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTabeName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_title();
            return trinfo;
        }
        /// <summary>
        /// 创建运行时间表【表:dc_runtime】
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo createTable_runtime()
        {
            string strTabeName = "dc_runtime";
            trinfo = publicDAO.selectTable(strTabeName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTabeName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_runtime();
            return trinfo;
        }
        /// <summary>
        /// 创建问卷项目表【dc_project】
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo createTable_object()
        {
            string strTabeName = "dc_project";
            trinfo = publicDAO.selectTable(strTabeName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTabeName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            // Unlike its siblings, this method calls installDAO.ins_object for dc_project, with
            // the same check-and-delete steps before it.
            trinfo = installDAO.ins_object();
            return trinfo;
        }
        /// <summary>
        /// 创建问卷例题主表(dc_t1)
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo createTable_dcT1()
        {
            string strTabeName = "dc_t1";
            trinfo = publicDAO.selectTable(strTabeName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTabeName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_dcT1();
            return trinfo;
        }
        /// <summary>
        /// 创建问卷例题信息表(dc_t2)
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo createTable_dcT2()
        {
            string strTabeName = "dc_t2";
            trinfo = publicDAO.selectTable(strTabeName);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            if (trinfo.rowsnum > 0)
            {
                trinfo = LS_installDAO.delTable(strTabeName);
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
            }
            trinfo = installDAO.createTable_dcT2();
            return trinfo;
        }


        /// <summary>
        /// 创建问卷模块全部数据表
        /// </summary>
        /// <returns></returns>
        public LS.Model.transitinfo createTable_DC()
        {
            // The manager rank is inserted first; if that fails, no table is touched.
            LS.DAL_SQL.ls_managersDAO managersDAO = new LS.DAL_SQL.ls_managersDAO();
            trinfo = managersDAO.ins_managerrank("问卷管理员");
            if (trinfo.strException != null)
            {
                return trinfo;
            }
                // The order is dc_list, dc_title, dc_runtime, dc_t1, dc_t2, dc_project. A failure
                // stops the chain, so tables earlier in the order stay as created and later ones
                // are left untouched.
                trinfo = createTable_list();		//创建列表表【dc_list】
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
                trinfo = createTable_title();		//创建问卷表【dc_title】
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
                trinfo = createTable_runtime();		//创建运行时间表【表:dc_runtime】
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
                trinfo = createTable_dcT1();		//创建例题表【表:dc_t1】
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
                trinfo = createTable_dcT2();		//创建例题表【表:dc_t2】
                if (trinfo.strException != null)
                {
                    return trinfo;
                }
                // The last result is returned without a check, so the caller sees dc_project's
                // outcome, success or failure.
                trinfo = createTable_object();		//创建问卷项目表【dc_project】
                return trinfo;
        }
        /// <summary>
        /// Makes no call. It returns the trinfo field as left by the most recent method on this
        /// instance, or the fresh transitinfo made at construction.
        /// </summary>
        public LS.Model.transitinfo insexample()
        {
            return trinfo;
        }
    }
}
