using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace LS.DAL_SQL
{
    /// <summary>
    /// Writes a failure into the log table ls_exception. It never throws: a failure to log is
    /// dropped, so the caller's own error path goes on.
    /// </summary>
    public class ls_exception
    {
        //写系统异常错误日志
        public void insexception(string strPlace, string strMessage)
        {
            try
            {
                string strconn = new ls_configstring().Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
                using (SqlConnection connection = new SqlConnection(strconn))
                {
                    SqlCommand command = connection.CreateCommand();
                    command.CommandText = "INSERT INTO ls_exception([place],[message],[happentime]) VALUES (@place,@message,@happentime)";
                    command.Parameters.AddWithValue("@place", strPlace ?? "");
                    command.Parameters.AddWithValue("@message", strMessage ?? "");
                    command.Parameters.AddWithValue("@happentime", DateTime.Now);
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
