using System;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace GARVOZA.DBUtility
{
    /// <summary>
    /// 数据访问基础类：the WCS database, reached through MySqlConnector. MariaDB stands in for the
    /// site's SQL Server; the connection string is the program's appSettings "ConnectionString".
    /// </summary>
    public class DbHelperSQL
    {
        public static string connectionString = ConfigurationManager.AppSettings["ConnectionString"];

        /// <summary>
        /// SQL Server accepts "delete T_X where ..." without FROM; MariaDB needs the FROM, which is
        /// the only change made to the given SQL.
        /// </summary>
        private static readonly Regex DeleteWithoutFrom = new Regex(@"^(\s*delete\s+)(?!from\s)", RegexOptions.IgnoreCase);

        private static MySqlCommand CreateCommand(MySqlConnection connection, string SQLString)
        {
            return new MySqlCommand(DeleteWithoutFrom.Replace(SQLString, "$1from "), connection);
        }

        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        public static int ExecuteSql(string SQLString)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = CreateCommand(connection, SQLString))
            {
                connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行一条计算查询结果语句，返回查询结果（object）；无记录或DBNull时返回null
        /// </summary>
        public static object GetSingle(string SQLString)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = CreateCommand(connection, SQLString))
            {
                connection.Open();
                object obj = cmd.ExecuteScalar();
                return (obj == null || obj == DBNull.Value) ? null : obj;
            }
        }

        /// <summary>
        /// 执行查询语句，返回DataSet
        /// </summary>
        public static DataSet Query(string SQLString)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = CreateCommand(connection, SQLString))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                adapter.Fill(ds, "ds");
                return ds;
            }
        }
    }
}
