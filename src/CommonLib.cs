using System.Data;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI
{
    /// <summary>
    /// Helpers shared by the lookups of the MI module
    /// </summary>
    internal class CommonLib
    {
        private DataLib dataLibrary = null;

        /// <summary>Constructor</summary>
        internal CommonLib(DataLib dataLibrary)
        {
            this.dataLibrary = dataLibrary;
        }

        /// <summary>
        /// Creates the temp table #tableName on the connection with the one column, fills it with
        /// that column's value from every row of the view and returns the temp table's name.
        /// </summary>
        internal string CreateTempTable(IDbConnection connection, string tableName, DataView dataView, string columnName)
        {
            string tempTableName = "#" + tableName;

            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "DROP TABLE IF EXISTS " + tempTableName + "; CREATE TABLE " + tempTableName + " (" + columnName + " sql_variant)";
                command.ExecuteNonQuery();

                command.CommandText = "INSERT INTO " + tempTableName + " (" + columnName + ") VALUES (@value)";
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@value";
                command.Parameters.Add(parameter);

                foreach (DataRowView rowView in dataView)
                {
                    parameter.Value = rowView.Row[columnName];
                    command.ExecuteNonQuery();
                }
            }

            return tempTableName;
        }
    }
}
