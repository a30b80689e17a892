using System;
using System.Configuration;
using System.Data;
using System.Reflection;
using GARVOZA.DBUtility;
using MySqlConnector;

namespace GARVOZA.Tests
{
    /// <summary>
    /// Test-side access to the WCS database: statements take their values as parameters @p0, @p1, …
    /// </summary>
    public static class TestDb
    {
        static MySqlCommand Command(MySqlConnection connection, string sql, object[] values)
        {
            var cmd = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        public static int Exec(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(DbHelperSQL.connectionString))
            {
                connection.Open();
                return Command(connection, sql, values).ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(DbHelperSQL.connectionString))
            {
                connection.Open();
                return Command(connection, sql, values).ExecuteScalar();
            }
        }

        public static DataTable Table(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(DbHelperSQL.connectionString))
            {
                var table = new DataTable();
                new MySqlDataAdapter(Command(connection, sql, values)).Fill(table);
                return table;
            }
        }

        /// <summary>
        /// Mono swaps ConfigurationManager's configuration system for System.Web's the first time a
        /// web-service proxy runs (mono/mono#20205); the program's appSettings then read empty.
        /// Tests that read them through ConfigurationManager put the program's own back first.
        /// </summary>
        public static void UseAppConfig()
        {
            object system = Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
            typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, system);
        }

        /// <summary>Empties the task tables and puts the warehouse back to FREE.</summary>
        public static void ClearTasks()
        {
            foreach (var t in new[] { "T_Manage_Task", "T_Monitor_Task", "ST_CELL", "T_TASK_LIST" })
                Exec("delete from " + t);
            Exec("update T_Base_PLC_Ask set F_Barcode='', F_HAVE_GOODS=false");
            Exec("update T_Warehouse set F_WarehouseIndex='1', F_TASK_NO='0', F_TASK_TYPE='', F_TASK_STATUS='FREE', F_EQUIP_TYPE=NULL");
            Exec("update T_Base_Manage_Task_Index_Auto_Task set F_ManageTaskIndex=@p0", 0);
        }
    }
}
