/*
 * Records one procurement progress row in cg_procurement, pairing an iouid with five text values.
 * The insert opens its own connection from the decrypted "lsstring" setting and reports the
 * affected count in rowsnum. A failure is logged and reported in strException instead of being
 * thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.DAL_SQL;

namespace CG.DAL_SQL
{
    public class cg_procurementDAO
    {
        LS.Model.transitinfo trinfo     = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo     = new LS.Model.datasetinfo();
        LS.DAL_SQL.ls_exception exlog           = new LS.DAL_SQL.ls_exception();
        LS.DAL_SQL.ls_configstring configstringDAO = new LS.DAL_SQL.ls_configstring();

        /// <summary>
        /// 插入采购进程记录
        /// </summary>
        public transitinfo insProcurement(string iouid, string contract, string bid, string procurement, string maintenance, string pay)
        {
            trinfo = new transitinfo();
            //Sql连接         
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // All six columns are written from the caller's strings as given. No timestamp or
                // state is added here, and no id is returned.
                cmd.CommandText = @"INSERT INTO cg_procurement (
                    [iouid]
                   ,[contract]
                   ,[bid]
                   ,[procurement]
                   ,[maintenance]
                   ,[pay]) VALUES ( 
                    @iouid
                   ,@contract
                   ,@bid
                   ,@procurement
                   ,@maintenance
                   ,@pay)";
                cmd.Parameters.AddWithValue("@iouid", iouid);
                cmd.Parameters.AddWithValue("@contract", contract);
                cmd.Parameters.AddWithValue("@bid", bid);
                cmd.Parameters.AddWithValue("@procurement", procurement);
                cmd.Parameters.AddWithValue("@maintenance", maintenance);
                // Each value is bound as a string parameter, so a null argument leads to a
                // missing-parameter error that the catch below turns into strException.
                cmd.Parameters.AddWithValue("@pay", pay);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // A successful insert sets rowsnum to 1; callers detect failure through
                    // strException, not a zero count.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();     //返回行数
                }
                catch (Exception ex)
                {
                    exlog.insexception("cg_procurementDAO.cs insProcurement", ex.Message);
                    trinfo.strException = "插入采购进程数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
