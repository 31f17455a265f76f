/*
 * Reads the whole category list from cg_categories, ordered by categoriesid, and returns it in a
 * datasetinfo. On failure it logs the error and returns a fixed message in strException instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;


namespace CG.DAL_SQL
{
    public class cg_categoriesDAO
    {
        transitinfo trinfo = new transitinfo();
        datasetinfo dsinfo = new datasetinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();

        /// <summary>
        /// 查询类别名称
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectCategories()
        {
            // There is no filter or parameter, so every row is returned. Fill opens and closes the
            // connection itself, and the using block disposes of it.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter sda = new SqlDataAdapter("select * from [cg_categories]  Order by categoriesid", conn);
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_categoriesDAO.cs selectCategories", ex.Message);
                    dsinfo.strException = "查询类别名称异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
