// Stand-in for Enterprise Library's data block (Microsoft.Practices.EnterpriseLibrary.Data), which no
// package registry here serves. It holds only the members that the project calls, and runs the named
// stored procedure for real on MariaDB through MySqlConnector: CALL name(@p0, @p1, ...) with the values in order.
using System.Configuration;
using System.Linq;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        /// <summary>
        /// The database of a connection string: the name itself when isConnectionString is true,
        /// else the connectionStrings entry of that name in the configuration.
        /// </summary>
        public static Database CreateDatabase(string name, bool isConnectionString)
        {
            return new Database(isConnectionString ? name : ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }
    }

    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                return CreateCommand(connection, storedProcedureName, parameterValues).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the procedure's first row; null when it has no row.
        /// </summary>
        public object ExecuteScalar(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                return CreateCommand(connection, storedProcedureName, parameterValues).ExecuteScalar();
            }
        }

        private static MySqlCommand CreateCommand(MySqlConnection connection, string storedProcedureName, object[] parameterValues)
        {
            // Values bind to the procedure's parameters by position only. Enterprise Library
            // instead discovers the procedure's parameters and assigns the values to them.
            MySqlCommand command = new MySqlCommand("CALL " + storedProcedureName + "("
                + string.Join(",", Enumerable.Range(0, parameterValues.Length).Select(i => "@p" + i)) + ")", connection);
            for (int i = 0; i < parameterValues.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, parameterValues[i]);
            }
            return command;
        }
    }
}
