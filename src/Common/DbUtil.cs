using System.Data.SqlClient;

namespace Common
{
    public class DbUtil
    {
        /// <summary>
        /// Drops the procedure procName where it exists, then runs sql, which creates it anew.
        /// </summary>
        public static void NewStoredProc(string connString, string procName, string sql)
        {
            using (SqlConnection connection = new SqlConnection(connString))
            {
                connection.Open();

                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandText = "DROP PROCEDURE IF EXISTS [" + procName + "]";
                cmd.ExecuteNonQuery();

                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
