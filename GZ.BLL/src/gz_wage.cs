/*
 * Business logic over the wage records of an account (户头). Each method first resolves the account
 * to its wage table through projectDAO.selectTableName, then calls gz_wageDAO. Stored cell values
 * are decrypted with a key from configstringDAO.Decryppassting, and some methods append a blank
 * row and a 合计 total row. Dates arrive as dash-separated strings and become integers by stripping
 * the dashes, so "2024-01-31" becomes 20240131. Results travel in transitinfo or datasetinfo
 * objects, where a non-null strException means failure. The shared fields trinfo and dsinfo are
 * overwritten by most calls, so a returned object can be the same one the next call on this
 * instance reuses.
 */
using System;
using System.Collections.Generic;
using LS.Model;
using GZ.DAL_SQL;
using LS.DAL_SQL;
using System.Data;
using System.Text.RegularExpressions;
using LS.BLL;

namespace GZ.BLL
{
    public class GZ_Wage
    {

        /// <summary>
        /// One DAO instance per collaborator is created with the object and reused by every method.
        /// No method here disposes or replaces them.
        /// </summary>
        gz_wageDAO wageDAO = new gz_wageDAO();
        /// <summary>
        /// Shared result holder for the transitinfo-returning methods. Each of those methods
        /// reassigns it before returning it, so callers should read it before calling again on the
        /// same instance.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        gz_projectDAO projectDAO = new gz_projectDAO();
        /// <summary>
        /// Shared result holder for the dataset queries. The date-parse failure paths write
        /// strException onto whatever object this field holds at that moment, except in the two
        /// methods that first assign a fresh datasetinfo.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        ls_exception exlog = new ls_exception();
        ls_staffDAO staffDAO = new ls_staffDAO();
        /// <summary>
        /// Supplies the decryption key through Decryppassting and decrypts a single cell string
        /// through DecryDatasting. Every read method fetches the key once and then decrypts cell by
        /// cell.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();
        ls_publicclass publicclassDAO = new ls_publicclass();
        /// <summary>
        /// 插入工资项目名称
        /// </summary>
        /// <param name="strProjectA">数据库中工资项目类型的列名</param>
        /// <param name="strproject">所属项目名称</param>
        /// <returns></returns>
        public transitinfo insproject(string strProjectA, string strproject)
        {
            // An error while resolving the table name ends the call, and that lookup's own result
            // is returned unchanged.
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                return ti;
            }
            string strTable = ti.strTable;
            //先查询该表中是否有此条记录，若无则在添加，否则返回对应的Exception
            trinfo = wageDAO.selectconn(strTable, strproject);
            // A columnscount above zero on this first lookup means the project already exists. The
            // result is returned untouched, so the caller sees columnscount > 0 as "duplicate" and
            // nothing is inserted.
            if (trinfo.strException != null || trinfo.columnscount > 0)
            {
                return trinfo;
            }
            // The insert result replaces trinfo. Only a failure is returned from here; success is
            // confirmed by querying again.
            trinfo = wageDAO.insproject(strTable, strproject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            //不知道插入到第几行，查询整个表，
            trinfo = wageDAO.selectconn(strTable, strproject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // This turns the re-query into the success signal: columnscount is reset to 0 and
            // columnsnum to 1. A caller tells "inserted" (columnsnum 1, columnscount 0) apart from
            // "duplicate" (columnscount > 0 from the first check). If the re-query finds no row,
            // its result is returned as is.
            if (trinfo.columnscount > 0)
            {
                trinfo.columnscount = 0;
                trinfo.columnsnum = 1;
            }
            return trinfo;
        }
        /// <summary>
        /// 删除工资项目
        /// </summary>
        /// <param name="strProjectA">数据库中工资项目类型的列名</param>
        /// <param name="strProject">所属的项目名称</param>
        /// <returns></returns>
        public transitinfo delproject(string strProjectA, string strProject)
        {
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                return ti;
            }

            // The delete runs first. The following lookup then checks whether the project still
            // exists in that table.
            trinfo = wageDAO.delproject(ti.strTable, strProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            trinfo = publicclassDAO.selectproject(ti.strTable, strProject);
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // Result encoding: columnsnum 0 means the project is still present, and 1 means it is
            // gone. columnscount is always cleared, so callers must read columnsnum rather than
            // the raw count.
            if (trinfo.columnscount > 0)
            {
                trinfo.columnsnum = 0;
            }
            else
            {
                trinfo.columnsnum = 1;
            }
            trinfo.columnscount = 0;
            return trinfo;
        }
        /// <summary>
        /// 员工在某一时间的工资
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strStaff">员工编号</param>
        /// <param name="strId">工资编号</param>
        /// <returns></returns>
        public datasetinfo selectwageid(string strProjectA, string strStaff, string strId)
        {
            // The account string is passed straight to the DAO here; no table-name lookup is done
            // first.
            dsinfo = wageDAO.selectwageid(strProjectA, strStaff, strId);
            if (dsinfo.ds != null)
            {
                // The key is fetched once per call, and only when a dataset came back.
                byte[] key = configstringDAO.Decryppassting();
                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
                    {
                        // Columns 0 to 4 are left as stored and every column from index 5 on is
                        // decrypted. Only the first table of the dataset is touched.
                        for (int j = 5; j < dsinfo.ds.Tables[0].Columns.Count; j++)
                        {
                            dsinfo.ds.Tables[0].Rows[i][j] = configstringDAO.DecryDatasting(dsinfo.ds.Tables[0].Rows[i][j].ToString(), key);
                        }
                    }

                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 修改操作时根据id查询的工资
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strStaff">员工编号</param>
        /// <param name="nId">工资编号</param>
        /// <param name="nDate">工资日期</param>
        /// <returns></returns>
        public transitinfo selectwageupid(string strProjectA, string strStaff, int nId, int nDate)
        {
            // Pass-through: the DAO result is stored in the shared trinfo field and returned
            // without any decryption.
            trinfo = wageDAO.selectwageupid(strProjectA, strStaff, nId, nDate);
            return trinfo;
        }
        /// <summary>
        /// 某人一段时间的工资明细
        /// </summary>
        /// <param name="strStaff">员工编号</param>
        /// <param name="strDateStar">起始时间</param>
        /// <param name="strDateEnd">结束时间</param>
        /// <param name="strProjectA">户头</param>
        /// <returns></returns>
        public datasetinfo selectwage(string strStaff, string strDateStar, string strDateEnd, string strProjectA)
        {
            int nDateStar, nDateEnd;
            try
            {
                // Stripping dashes turns "2024-03-05" into 20240305. A null string, or one such as
                // "2024/03/05", throws here and is caught below.
                nDateStar = Convert.ToInt32(strDateStar.Replace("-", ""));
                nDateEnd = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                // The failure is logged, and a fixed message is set on the shared dsinfo instead
                // of letting the exception escape.
                exlog.insexception("GZ_Wage.cs selectWage", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            dsinfo = wageDAO.selectwage(strStaff, nDateStar, nDateEnd, strProjectA);
            if (dsinfo.ds != null)
            {
                // The row count is taken before ds_decry appends its blank and total rows, so it
                // counts data rows only.
                dsinfo.dsrowscount = dsinfo.ds.Tables[0].Rows.Count;
            }
            // The string overload is used: it sorts by 日期 descending, decrypts from column 4,
            // totals the project columns, and may hide project columns according to the account's
            // view0 setting.
            dsinfo = ds_decry(dsinfo, strProjectA, "desc");
            return dsinfo;
        }
        /// <summary>
        /// 按机构选择工资
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strStaff">员工编号</param>
        /// <param name="strDepartment">机构</param>
        /// <param name="strDateStar">起始日期</param>
        /// <param name="strDateEnd">结束日期</param>
        /// <returns></returns>
        public datasetinfo selectWage(string strProjectA, string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            int nDateStar, nDateEnd;
            try
            {
                nDateStar = Convert.ToInt32(strDateStar.Replace("-", ""));
                nDateEnd = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("GZ_Wage.cs selectWage", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            // The account is turned into the physical table name before querying; a lookup error
            // is copied into dsinfo.strException.
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                dsinfo.strException = ti.strException;
                return dsinfo;
            }
            string strTable = ti.strTable;
            dsinfo = wageDAO.selectwage(strStaff, strDepartment, nDateStar, nDateEnd, strTable, strProjectA);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            // The data-row count is recorded before totals are appended.
            dsinfo.dsrowscount = dsinfo.ds.Tables[0].Rows.Count;
            // The integer overload is used with start column 4 and an empty sort suffix, so the
            // view sorts on "日期 " ascending. It keeps the dtc table as a second table, which
            // selectWage_sum relies on.
            dsinfo = ds_decry(dsinfo, 4, "");

            return dsinfo;
        }

        /// <summary>
        /// 按机构选择工资(分页)
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="Record_Per_Page"></param>
        /// <param name="strStaff">员工编号</param>
        /// <param name="nPage"></param>
        /// <param name="strDepartment">机构</param>
        /// <param name="strDateStar">起始日期</param>
        /// <param name="strDateEnd">结束日期</param>
        /// <returns></returns>
        public datasetinfo selectWage(string strProjectA, int Record_Per_Page, int nPage, string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            int nDateStar, nDateEnd;
            try
            {
                nDateStar = Convert.ToInt32(strDateStar.Replace("-", ""));
                nDateEnd = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("GZ_Wage.cs selectWage", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                dsinfo.strException = ti.strException;
                return dsinfo;
            }
            string strTable = ti.strTable;
            //先获得数据库中记录的条目数，以进行分页
            trinfo = wageDAO.selectconn(strStaff, strDepartment, nDateStar, nDateEnd, strTable);
            if (trinfo.strException != null)
            {
                dsinfo.strException = trinfo.strException;
                return dsinfo;
            }
            //获取分页信息
            allowpaging ap = new LS_Allowpaging().Allowpage(trinfo.rowscount, Record_Per_Page, nPage);
            if (ap.nException > 0)
            {
                dsinfo.strException = "分页异常。";
                return dsinfo;
            }
            dsinfo = wageDAO.selectwage(ap.nPageStart, Record_Per_Page, strStaff, strDepartment, nDateStar, nDateEnd, strTable, strProjectA);
            // dsrowscount carries the total matching rows across all pages, not the size of this
            // page, so the caller can work out the page count.
            dsinfo.dsrowscount = trinfo.rowscount;
            // In the paged result, decryption and totals start at column 5 instead of 4, and the
            // rows are sorted by 日期 descending. The 合计 row therefore totals only the rows on this
            // page.
            dsinfo = ds_decry(dsinfo, 5, "desc");
            return dsinfo;
        }

        /// <summary>
        /// Sorts, decrypts and totals the first table. It then uses the account's view0 setting to
        /// drop project columns that hold no non-"0" value. Project columns are those whose names
        /// also appear in the dataset's "dtc" table. On return the dataset holds only the processed
        /// table, and dsinfo is the object returned by selectProjectAll.
        /// </summary>
        private datasetinfo ds_decry(datasetinfo dsinfo, string strProjectA, string strSort)
        {
            if (dsinfo.ds == null)
            {
                return dsinfo;
            }

            //先按日期排序，然后对数据进行解密
            DataView dv_temp = dsinfo.ds.Tables[0].DefaultView;
            // strSort is appended after "日期 ", so "desc" gives newest first and an empty string
            // gives the default ascending order.
            dv_temp.Sort = "日期 " + strSort;
            // ToTable copies the rows in view order. All later edits go to this copy, while
            // dsinfo.ds.Tables[0] and "dtc" stay readable for the column checks.
            DataTable dt_temp = dv_temp.ToTable();

            byte[] key = configstringDAO.Decryppassting();
            // With no rows, or no columns past index 3, nothing is decrypted or totalled. The
            // sorted copy still replaces the dataset's tables below.
            if (dt_temp.Rows.Count > 0 && dt_temp.Columns.Count > 4)
            {
                // Marker row: a project column gets 1 here once any row holds a numeric value
                // other than the exact string "0". It is appended temporarily so the hide step can
                // read it.
                DataRow dr_xiangmuhao = dt_temp.NewRow();
                //合计
                Double[] d = new Double[dt_temp.Columns.Count - 4];
                for (int i = 0; i < dt_temp.Rows.Count; i++)
                {
                    for (int j = 4; j < dt_temp.Columns.Count; j++)
                    {
                        // Each cell is replaced by its decrypted text before the numeric test, so
                        // the sums work on plain values.
                        dt_temp.Rows[i][j] = configstringDAO.DecryDatasting(dt_temp.Rows[i][j].ToString(), key);
                        //判断字段是否是项目，若是则累加合计
                        if (dsinfo.ds.Tables["dtc"].Columns.Contains(dt_temp.Columns[j].ColumnName) && Regex.Match(dt_temp.Rows[i][j].ToString().Trim(), @"^(-?\d+)(\.\d+)?$").Success)
                        {
                            // The regex accepts values like "12" or "-3.50" but rejects "", ".5",
                            // "12." and "1e3", which are then left out of the sum. For example,
                            // "100.5" and "-20" in one column give a total of 80.5.
                            d[j - 4] += Convert.ToDouble(dt_temp.Rows[i][j].ToString().Trim());
                            //进行判断，保证考勤有数据时才存储
                            if (dt_temp.Rows[i][j].ToString() != "0")
                            {
                                // The test compares text, so "0.00" or "0.0" still marks the
                                // column as having data.
                                dr_xiangmuhao[j] = 1;
                            }
                        }

                    }                   

                }
                DataRow dr_space = dt_temp.NewRow();
                DataRow dr_heji = dt_temp.NewRow();
                // Column 1 of the total row carries the label. Only project columns get a sum, and
                // other cells stay DBNull.
                dr_heji[1] = "合计";
                for (int i = 4; i < dt_temp.Columns.Count; i++)
                {
                    if (dsinfo.ds.Tables["dtc"].Columns.Contains(dt_temp.Columns[i].ColumnName))
                        dr_heji[i] = d[i - 4].ToString();
                }

                // The blank row, the total row and the marker row are appended in that order. The
                // marker row's place at the end is what the hide step and the removal below rely
                // on.
                dt_temp.Rows.Add(dr_space);
                dt_temp.Rows.Add(dr_heji);
                dt_temp.Rows.Add(dr_xiangmuhao);
                //用于判断是否看得到该列数据
                DataSet ds = dsinfo.ds;
                dsinfo = projectDAO.selectProjectAll(strProjectA);
                if (dsinfo.strException != null)
                {
                    return dsinfo;
                }
                // The count is taken from the original table, which never received the appended
                // rows, so it reflects data rows only.
                dsinfo.dsrowscount = ds.Tables[0].Rows.Count;
                // view0 is read from the first settings row. When it is "否", project columns whose
                // marker cell is not "1" are removed.
                if (dsinfo.ds.Tables[0].Rows[0]["view0"].ToString().Trim() == "否")
                {
                    for (int j = 4; j < dt_temp.Columns.Count; j++)
                    {
                        if (ds.Tables["dtc"].Columns.Contains(dt_temp.Columns[j].ColumnName) && dt_temp.Rows[dt_temp.Rows.Count-1][j].ToString() != "1")
                        {
                            // Removing a column shifts later columns left by one; j-- re-examines
                            // the same index so no column is skipped.
                            dt_temp.Columns.RemoveAt(j);
                            j--;
                        }
                    }
                }
                // The marker row is removed last, leaving the data rows followed by the blank and
                // total rows.
                dt_temp.Rows.RemoveAt(dt_temp.Rows.Count - 1);
            }
            // Any other tables, including "dtc", are dropped here. Callers of this overload get
            // only the processed table.
            dsinfo.ds.Tables.Clear();
            dsinfo.ds.Tables.Add(dt_temp);

            return dsinfo;
        }

        /// <summary>
        /// Same sort, decrypt and total steps as the other overload, but from column nColumns on,
        /// with no marker row and no column hiding. It ends with the processed table at index 0 and
        /// the original "dtc" table kept as a second table.
        /// </summary>
        private datasetinfo ds_decry(datasetinfo dsinfo, int nColumns, string strSort)
        {
            if (dsinfo.ds == null)
            {
                return dsinfo;
            }

            //先按日期排序，然后对数据进行解密
            DataView dv_temp = dsinfo.ds.Tables[0].DefaultView;
            dv_temp.Sort = "日期 " + strSort;
            DataTable dt_temp = dv_temp.ToTable();

            byte[] key = configstringDAO.Decryppassting();
            // Columns before nColumns are neither decrypted nor totalled. With nColumns 4, column
            // 4 sums into d[0].
            if (dt_temp.Rows.Count > 0 && dt_temp.Columns.Count > nColumns)
            {
                //合计
                Double[] d = new Double[dt_temp.Columns.Count - nColumns];
                for (int i = 0; i < dt_temp.Rows.Count; i++)
                {
                    for (int j = nColumns; j < dt_temp.Columns.Count; j++)
                    {
                        dt_temp.Rows[i][j] = configstringDAO.DecryDatasting(dt_temp.Rows[i][j].ToString(), key);
                        //判断字段是否是项目，若是则累加合计
                        if (dsinfo.ds.Tables["dtc"].Columns.Contains(dt_temp.Columns[j].ColumnName) && Regex.Match(dt_temp.Rows[i][j].ToString().Trim(), @"^(-?\d+)(\.\d+)?$").Success)
                        {
                            // Only project columns listed in "dtc" whose decrypted text passes the
                            // numeric regex add to the sum.
                            d[j - nColumns] += Convert.ToDouble(dt_temp.Rows[i][j].ToString().Trim());
                        }

                    }
                }
                DataRow dr_space = dt_temp.NewRow();
                DataRow dr_heji = dt_temp.NewRow();
                dr_heji[1] = "合计";
                for (int i = nColumns; i < dt_temp.Columns.Count; i++)
                {
                    if (dsinfo.ds.Tables["dtc"].Columns.Contains(dt_temp.Columns[i].ColumnName))
                        dr_heji[i] = d[i - nColumns].ToString();
                }
                // Two rows are appended: a blank one, then the 合计 total. Callers that strip them
                // rely on them being the last two rows.
                dt_temp.Rows.Add(dr_space);
                dt_temp.Rows.Add(dr_heji);
            }
            // The "dtc" table reference is taken before Clear so it can be re-added after the
            // processed table. This puts it at index 1.
            DataTable dt = dsinfo.ds.Tables["dtc"];
            dsinfo.ds.Tables.Clear();
            dsinfo.ds.Tables.Add(dt_temp);
            dsinfo.ds.Tables.Add(dt);
            return dsinfo;
        }
        /// <summary>
        /// 统计项目
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strStaff">员工编号</param>
        /// <param name="strDepartment">机构</param>
        /// <param name="strDateStar">起始时间</param>
        /// <param name="strDateEnd">终止时间</param>
        /// <returns></returns>
        public datasetinfo selectWage_sum(string strProjectA, string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            int nDateStar, nDateEnd;
            try
            {
                nDateStar = Convert.ToInt32(strDateStar.Replace("-", ""));
                nDateEnd = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("GZ_Wage.cs selectWage_sum", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }

            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                dsinfo.strException = ti.strException;
                return dsinfo;
            }
            string strTable = ti.strTable;
            // This query supplies the list of staff (人员编号, 姓名) to aggregate over. With no staff,
            // its dataset is returned as is and no totals are built.
            dsinfo = wageDAO.selectwage_staff(strStaff, strDepartment, nDateStar, nDateEnd, strTable, strProjectA);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }

            dsinfo.dsrowscount = dsinfo.ds.Tables[0].Rows.Count;
            if (dsinfo.dsrowscount > 0)
            {

                // The staff table is kept in a local before the dataset is cleared and dsinfo is
                // replaced by the detailed query below.
                DataTable dt_staff = dsinfo.ds.Tables[0];
                dsinfo.ds.Tables.Clear();
                // Reuses the non-paged query, so the rows arrive decrypted from column 4 on,
                // sorted by date, with a blank row and a total row at the end and "dtc" as the
                // second table.
                dsinfo = selectWage(strProjectA, strStaff, strDepartment, strDateStar, strDateEnd);
                if (dsinfo.strException != null)
                {
                    return dsinfo;
                }
                dsinfo.dsrowscount = dt_staff.Rows.Count;
                // Dropping these two columns leaves the staff id and name in columns 0 and 1, so
                // the project columns start at index 2.
                dsinfo.ds.Tables[0].Columns.Remove("所属机构");
                dsinfo.ds.Tables[0].Columns.Remove("日期");
                //添加列
                DataTable dt_temp = dsinfo.ds.Tables[0].Clone();

                for (int i = 2; i < dt_temp.Columns.Count; i++)
                {
                    if (dsinfo.ds.Tables["dtc"].Columns.Contains(dsinfo.ds.Tables[0].Columns[i].ColumnName))
                        dt_temp.Columns[i].DataType = Type.GetType("System.Double");
                }
                //添加行
                for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
                {
                    // Empty rows are added for every source row, including the blank and total
                    // rows. The last two stay empty, and their null 人员编号 keeps them out of the
                    // per-staff filters below.
                    dt_temp.Rows.Add();
                }
                //赋值
                for (int i = 0; i < (dsinfo.ds.Tables[0].Rows.Count) - 2; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        dt_temp.Rows[i][j] = dsinfo.ds.Tables[0].Rows[i][j].ToString();
                    }
                    for (int j = 2; j < dsinfo.ds.Tables[0].Columns.Count; j++)
                    {
                        if (dsinfo.ds.Tables["dtc"].Columns.Contains(dsinfo.ds.Tables[0].Columns[j].ColumnName) && Regex.Match(dsinfo.ds.Tables[0].Rows[i][j].ToString().Trim(), @"^(-?\d+)(\.\d+)?$").Success)
                        {
                            dt_temp.Rows[i][j] = dsinfo.ds.Tables[0].Rows[i][j].ToString();
                        }
                        else
                        {
                            dt_temp.Rows[i][j] = 0;
                        }
                    }
                }
                DataTable dt_temp1 = dt_temp.Clone();
                for (int i = 0; i < dt_staff.Rows.Count; i++)
                {
                    DataRow dr = dt_temp1.NewRow();
                    dr[0] = dt_staff.Rows[i]["人员编号"].ToString();
                    dr[1] = dt_staff.Rows[i]["姓名"].ToString();
                    for (int j = 2; j < dt_temp1.Columns.Count; j++)
                    {
                        if (dsinfo.ds.Tables["dtc"].Columns.Contains(dt_temp.Columns[j].ColumnName))
                            dr[j] = dt_temp.Compute("sum([" + dt_temp.Columns[j].ColumnName + "])", "人员编号='" + dr[0].ToString().Replace("'", "''") + "'");
                    }
                    dt_temp1.Rows.Add(dr);
                }
                // As with the detail query, a blank row and then a 合计 total row close the table.
                DataRow dr_space = dt_temp1.NewRow();
                dt_temp1.Rows.Add(dr_space);
                DataRow dr_heji = dt_temp1.NewRow();
                dr_heji[1] = "合计";
                for (int i = 2; i < dt_temp1.Columns.Count; i++)
                {
                    if (dsinfo.ds.Tables["dtc"].Columns.Contains(dt_temp1.Columns[i].ColumnName))
                        dr_heji[i] = dt_temp1.Compute("sum([" + dt_temp1.Columns[i].ColumnName + "])", "true");
                }
                dt_temp1.Rows.Add(dr_heji);
                // The result ends up as per-staff totals first, with "dtc" second. dsrowscount was
                // set above to the number of staff.
                DataTable dt = dsinfo.ds.Tables["dtc"];
                dsinfo.ds.Tables.Clear();
                dsinfo.ds.Tables.Add(dt_temp1);
                dsinfo.ds.Tables.Add(dt);
            }

            return dsinfo;

        }
        /// <summary>
        /// 平均每月
        /// </summary>
        /// <param name="strProjectA"></param>
        /// <param name="strStaff"></param>
        /// <param name="strDepartment"></param>
        /// <param name="strDateStar"></param>
        /// <param name="strDateEnd"></param>
        /// <returns></returns>
        public datasetinfo selectWage_ave(string strProjectA, string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            //获取月份数
            int nMonth;
            try
            {
                // The date strings are parsed as DateTime here, unlike the dash-stripping used
                // elsewhere. An unparsable date goes to the catch block.
                DateTime dte = Convert.ToDateTime(strDateEnd);
                DateTime dts = Convert.ToDateTime(strDateStar);
                // For example, 2023-11-01 to 2024-01-31 gives (1)*12 + 1 - 11 + 1 = 3 months.
                // Only months count, not days.
                nMonth = (dte.Year - dts.Year) * 12 + dte.Month - dts.Month + 1;
            }
            catch (Exception ex)
            {
                exlog.insexception("GZ_Wage.cs selectWage_ave", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }


            // Builds on the per-staff totals. Any error from that call is returned unchanged.
            dsinfo = selectWage_sum(strProjectA, strStaff, strDepartment, strDateStar, strDateEnd);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                // Every row except the last two (blank and total) is divided by the month count.
                // For example, a staff total of 3000 over 3 months becomes 1000.00.
                for (int i = 0; i < (dsinfo.ds.Tables[0].Rows.Count) - 2; i++)
                {
                    for (int j = 2; j < dsinfo.ds.Tables[0].Columns.Count; j++)
                    {
                        if (dsinfo.ds.Tables["dtc"].Columns.Contains(dsinfo.ds.Tables[0].Columns[j].ColumnName))
                            dsinfo.ds.Tables[0].Rows[i][j] = Math.Round(Convert.ToDouble(dsinfo.ds.Tables[0].Rows[i][j].ToString()) / nMonth, 2);
                    }
                }
                // The last row is relabelled and turned into the average per month per staff.
                // Rows.Count - 2 is the number of staff rows. For example, a total of 3000 over 3
                // months and 2 staff gives 3000 / 3 / 2 = 500.00.
                dsinfo.ds.Tables[0].Rows[dsinfo.ds.Tables[0].Rows.Count - 1][1] = "总平均";
                for (int j = 2; j < dsinfo.ds.Tables[0].Columns.Count; j++)
                {
                    if (dsinfo.ds.Tables["dtc"].Columns.Contains(dsinfo.ds.Tables[0].Columns[j].ColumnName))
                        dsinfo.ds.Tables[0].Rows[dsinfo.ds.Tables[0].Rows.Count - 1][j] = Math.Round(Convert.ToDouble(dsinfo.ds.Tables[0].Rows[dsinfo.ds.Tables[0].Rows.Count - 1][j].ToString()) / nMonth / (dsinfo.ds.Tables[0].Rows.Count - 2), 2);
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 工资上传(考勤)
        /// </summary>
        /// <param name="ds">数据表</param>
        /// <param name="strDepartment">机构代码</param>
        /// <param name="strProjectA">户头</param>
        /// <returns></returns>
        public datasetinfo upload(DataSet ds, string strDepartment, string strProjectA)
        {
            // Pass-through to the DAO, which does the actual storing; the result replaces the
            // shared dsinfo.
            dsinfo = wageDAO.upload(ds, strDepartment, strProjectA);
            return dsinfo;
        }
        /// <summary>
        /// 删除某天的工资数据
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strDate">日期</param>
        /// <returns></returns>
        public transitinfo delData(string strProjectA, string strDate)
        {
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                return ti;
            }
            string strTable = ti.strTable;

            // The date is converted the same way as elsewhere, but outside a try block, so a
            // malformed string throws to the caller instead of producing strException.
            int nDate = Convert.ToInt32(strDate.Replace("-", ""));
            trinfo = wageDAO.delData(strTable, nDate);

            return trinfo;
        }
        /// <summary>
        /// 删除某人某天的工资数据(工资处)
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strId">工资编号Id</param>
        /// <returns></returns>
        public transitinfo delDataId(string strProjectA, string strId)
        {
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                return ti;
            }

            // The id string is passed as given; only the table name is resolved here.
            trinfo = wageDAO.delDataId(ti.strTable, strId);
            return trinfo;
        }
        /// <summary>
        /// 查询某个项目下某人一段时间的工资数据
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strStaff">员工编号</param>
        /// <param name="strDepartment">机构编号</param>
        /// <param name="strDateStar">起始时间</param>
        /// <param name="strDateEnd">结束时间</param>
        /// <param name="strXiangmu">所属项目</param>
        /// <returns>包括工资项目明细</returns>
        public datasetinfo selectWage(string strProjectA, string strStaff, string strDepartment, string strDateStar, string strDateEnd, string strXiangmu)
        {
            // A fresh datasetinfo is created so that a date-parse failure does not attach its
            // message to an earlier call's result.
            dsinfo = new datasetinfo();
            int nDateStar, nDateEnd;
            try
            {
                nDateStar = Convert.ToInt32(strDateStar.Replace("-", ""));
                nDateEnd = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("GZ_Wage.cs selectWage", ex.Message);
                dsinfo.strException = "日期格式有误";
                return dsinfo;
            }

            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                dsinfo.strException = ti.strException;
                return dsinfo;
            }
            string strTable = ti.strTable;
            // The extra strXiangmu argument limits the query to the rows of one project.
            dsinfo = wageDAO.selectwage(strStaff, strDepartment, nDateStar, nDateEnd, strTable, strProjectA, strXiangmu);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }



            DataSet ds = dsinfo.ds;
            // The 电话 column is added only when the query did not return one, so its values are
            // filled in below either way.
            if (!ds.Tables[0].Columns.Contains("电话"))
            {
                ds.Tables[0].Columns.Add("电话");
            }
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // One staff lookup runs per row. dsinfo is reused as the lookup result, so any
                // lookup error aborts the whole call and returns that lookup's object.
                dsinfo = staffDAO.selectstaff_zhengjian(ds.Tables[0].Rows[i]["人员编号"].ToString());
                if (dsinfo.strException != null)
                {
                    return dsinfo;
                }
                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first matching staff row supplies the 电话 value; staff with no match
                    // keep an empty cell.
                    ds.Tables[0].Rows[i]["电话"] = dsinfo.ds.Tables[0].Rows[0]["电话"].ToString();
                }
            }

            byte[] key = configstringDAO.Decryppassting();
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Only column 2 is decrypted in this query, unlike the column-4-onward decryption
                // of the other queries.
                ds.Tables[0].Rows[i][2] = configstringDAO.DecryDatasting(ds.Tables[0].Rows[i][2].ToString(), key);
            }
            // dsinfo is the last lookup's object here (or the wage query's, if there were no
            // rows), with its ds pointed back at the wage dataset.
            dsinfo.ds = ds;

            return dsinfo;

        }
        /// <summary>
        /// 工资上传(考勤)
        /// </summary>
        /// <param name="ds">数据表</param>
        /// <param name="strDepartment">机构代码</param>
        /// <param name="strProjectA">户头</param>
        /// <param name="strSQL">查询SQL</param>
        /// <returns></returns>
        public datasetinfo upload(DataSet ds, string strDepartment, string strProjectA, string strSQL)
        {
            // Pass-through with an extra SQL string that is handed unchanged to the DAO.
            dsinfo = wageDAO.upload(ds, strDepartment, strProjectA, strSQL);
            return dsinfo;
        }
        /// <summary>
        /// 查询工资Sms
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strStaff">员工编号</param>
        /// <param name="strDepartment">机构代码</param>
        /// <param name="strDateStar">开始时间</param>
        /// <param name="strDateEnd">结束时间</param>
        /// <returns></returns>
        public datasetinfo selectWageSms(string strProjectA, string strStaff, string strDepartment, string strDateStar, string strDateEnd)
        {
            // A fresh result object is created, as in the per-project query, so parse failures
            // start from an empty object.
            dsinfo = new datasetinfo();
            int nDateStar, nDateEnd;
            try
            {
                nDateStar = Convert.ToInt32(strDateStar.Replace("-", ""));
                nDateEnd = Convert.ToInt32(strDateEnd.Replace("-", ""));
            }
            catch (Exception ex)
            {
                exlog.insexception("GZ_Wage.cs selectWage", ex.Message);
                dsinfo.strException = "日期格式有误。";
                return dsinfo;
            }
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                dsinfo.strException = ti.strException;
                return dsinfo;
            }
            string strTable = ti.strTable;
            // Same DAO call as the non-paged query, but here there is no sorting, no totals and no
            // "dtc" handling.
            dsinfo = wageDAO.selectwage(strStaff, strDepartment, nDateStar, nDateEnd, strTable, strProjectA);
            if (dsinfo.strException != null)
            {
                return dsinfo;
            }

            byte[] key = configstringDAO.Decryppassting();
            // Every column from index 4 is decrypted in place. Each row is then given a 电话 value
            // through the same per-row staff lookup used by the per-project query.
            for (int i = 0; i < dsinfo.ds.Tables[0].Rows.Count; i++)
            {
                for (int j = 4; j < dsinfo.ds.Tables[0].Columns.Count; j++)
                {
                    dsinfo.ds.Tables[0].Rows[i][j] = configstringDAO.DecryDatasting(dsinfo.ds.Tables[0].Rows[i][j].ToString(), key);
                }
            }
            DataSet ds = dsinfo.ds;
            if (!ds.Tables[0].Columns.Contains("电话"))
            {
                ds.Tables[0].Columns.Add("电话");
            }
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                dsinfo = staffDAO.selectstaff_zhengjian(ds.Tables[0].Rows[i]["人员编号"].ToString());
                if (dsinfo.strException != null)
                {
                    return dsinfo;
                }
                if (dsinfo.ds.Tables[0].Rows.Count > 0)
                {
                    ds.Tables[0].Rows[i]["电话"] = dsinfo.ds.Tables[0].Rows[0]["电话"].ToString();
                }
            }

            dsinfo.ds = ds;
            return dsinfo;
        }
        /// <summary>
        /// 删除某几天的工资数据
        /// </summary>
        /// <param name="strProjectA">户头</param>
        /// <param name="strDate">日期</param>
        /// <returns></returns>
        public transitinfo delDataDate(string strProjectA, string strDate)
        {
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                return ti;
            }
            string strTable = ti.strTable;
            // A single date becomes one integer before the DAO delete. An invalid string throws
            // here instead of setting strException.
            int nDate = Convert.ToInt32(strDate.Replace("-", ""));
            trinfo = wageDAO.delDataDate(strTable, nDate);

            return trinfo;
        }
        /// <summary>
        /// Deletes wage data across a date range. Both dates are converted to integers and put in
        /// ascending order before the DAO call.
        /// </summary>
        public transitinfo delDataDate(string strProjectA, string strDate1, string strDate2)
        {
            transitinfo ti = projectDAO.selectTableName(strProjectA);
            if (ti.strException != null)
            {
                return ti;
            }
            string strTable = ti.strTable;
            int nDate1 = Convert.ToInt32(strDate1.Replace("-", ""));
            int nDate2 = Convert.ToInt32(strDate2.Replace("-", ""));
            // The bounds are swapped if given in reverse. For example, 20240131 and 20240101 reach
            // the DAO as 20240101 to 20240131.
            if (nDate1 > nDate2)
            {
                int nTemp = nDate1;
                nDate1 = nDate2;
                nDate2 = nTemp;
            }
            trinfo = wageDAO.delDataDate(strTable, nDate1, nDate2);

            return trinfo;
        }
    }
}
