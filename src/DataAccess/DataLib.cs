using System.Data;

namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// Runs every command on the one connection its caller hands it (a SqlConnection for the real
    /// server), so that a temp table made on GetConnection() is still there for a later command.
    /// </summary>
    public class DataLib
    {
        private IDbConnection connection = null;
        private string dbInUse = "";

        /// <summary>Constructor</summary>
        public DataLib(IDbConnection connection, string dbInUse)
        {
            this.connection = connection;
            this.dbInUse = dbInUse;
        }

        /// <summary>
        /// Name of the application database in use
        /// </summary>
        public string DBInUse
        {
            get { return dbInUse; }
        }

        /// <summary>
        /// Returns the connection, opened when it is not open
        /// </summary>
        public IDbConnection GetConnection()
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();

            return connection;
        }

        /// <summary>
        /// Runs the SQL text and returns its first result
        /// </summary>
        public DataTable GetDataTable(string sqlCommand)
        {
            return ExecuteDataset(CommandType.Text, sqlCommand).Tables[0];
        }

        /// <summary>
        /// Runs the command and returns a table for each of its results
        /// </summary>
        public DataSet ExecuteDataset(CommandType commandType, string sqlCommand)
        {
            DataSet dataSet = new DataSet();

            using (IDbCommand command = GetConnection().CreateCommand())
            {
                command.CommandType = commandType;
                command.CommandText = sqlCommand;

                using (IDataReader reader = command.ExecuteReader())
                {
                    // DataTable.Load moves the reader on to the next result and closes it after the last.
                    while (!reader.IsClosed)
                    {
                        DataTable dataTable = new DataTable();
                        dataTable.Load(reader);
                        dataSet.Tables.Add(dataTable);
                    }
                }
            }

            return dataSet;
        }
    }
}
