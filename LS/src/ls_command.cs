/*
 * Runs every SQL statement of the core. Each call opens its own connection, binds the name-value
 * pairs in values as parameters, and then either fills a DataSet or executes a single command.
 * Errors raised inside the try are written through ls_exception under the caller's place text and
 * returned as the caller's failure message instead of being thrown.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// The core's one way to the database: its own connection from "lsstring", values as
    /// parameters, a failure logged through ls_exception and returned in strException.
    /// </summary>
    public static class ls_command
    {
        private static SqlConnection Connect()
        {
            // The lsstring connection string goes through Decryplssting, which returns it
            // unchanged.
            return new SqlConnection(new ls_configstring().Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
        }

        private static SqlCommand Command(SqlConnection connection, string strSql, object[] values)
        {
            SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = strSql;
            // values alternate name and value, and an odd last element has no partner and is
            // ignored. AddWithValue infers the SQL type from the .NET value, so a string is sent
            // as nvarchar.
            for (int i = 0; i + 1 < values.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)values[i], values[i + 1]);
            }
            return command;
        }

        //查询：结果在 ds
        public static datasetinfo Query(string strPlace, string strFail, string strSql, params object[] values)
        {
            datasetinfo dsinfo = new datasetinfo();
            using (SqlConnection connection = Connect())
            {
                DataSet ds = new DataSet();
                try
                {
                    SqlDataAdapter adap = new SqlDataAdapter();
                    adap.SelectCommand = Command(connection, strSql, values);
                    // Fill opens and closes the connection itself, which is why Query never calls
                    // Open.
                    adap.Fill(ds);
                }
                catch (Exception ex)
                {
                    new ls_exception().insexception(strPlace, ex.Message);
                    dsinfo.strException = strFail;
                    // On failure ds is left unset, so callers should check strException before
                    // reading it.
                    return dsinfo;
                }
                dsinfo.ds = ds;
                return dsinfo;
            }
        }

        //执行：rowsnum 为受影响的行数；scalar 为真时 rowscount 为查询的单值
        public static transitinfo Execute(string strPlace, string strFail, bool scalar, string strSql, params object[] values)
        {
            transitinfo trinfo = new transitinfo();
            using (SqlConnection connection = Connect())
            {
                try
                {
                    SqlCommand command = Command(connection, strSql, values);
                    connection.Open();
                    if (scalar)
                    {
                        // Convert.ToInt32 turns a null result into 0, while a DBNull result throws
                        // and is reported like any other failure.
                        trinfo.rowscount = Convert.ToInt32(command.ExecuteScalar());
                    }
                    else
                    {
                        trinfo.rowsnum = command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    new ls_exception().insexception(strPlace, ex.Message);
                    // The count fields keep their initial values, so only strException tells a
                    // failed call apart from one that returned zero.
                    trinfo.strException = strFail;
                }
                return trinfo;
            }
        }
    }
}
