// Stand-in for the maker's shared library: runs SQL on the database through Npgsql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Bralerio.Shared.Report;
using Npgsql;

namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// Holds the connection string of the database and fills data sets from it.
    /// </summary>
    public class DataLib
    {
        #region "Variable"

        private string connectionString = null;

        #endregion

        #region "Constructor"

        public DataLib(string connString)
        {
            connectionString = connString;
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Runs one statement and fills its rows into a new table of that name, with a plain
        /// adapter fill (no keys or constraints). Each @Name the statement uses is bound to the
        /// parameter of that name, or to null where the run has none; the others are not bound.
        /// </summary>
        public void FillDataSet(DataSet dataSet, string tableName, string commandText, ProcessParameters parameters)
        {
            List<string> boundNames = new List<string>();
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(commandText, connection))
            {
                foreach (Match match in Regex.Matches(commandText, @"@(\w+)"))
                {
                    string name = match.Groups[1].Value;
                    ProcessParameter parameter = parameters == null ? null : parameters.Item(name);
                    if (!boundNames.Contains(name))
                    {
                        command.Parameters.AddWithValue(name, parameter == null ? DBNull.Value : parameter.Value ?? DBNull.Value);
                        boundNames.Add(name);
                    }
                }
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
                {
                    adapter.Fill(dataSet, tableName);
                }
            }
            ReadDatesAsDateTime(dataSet.Tables[tableName]);
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Npgsql reads a date column as DateOnly; the reports read dates as DateTime, so each
        /// such column is replaced by a DateTime column of the same name and place.
        /// </summary>
        private static void ReadDatesAsDateTime(DataTable table)
        {
            foreach (DataColumn column in new List<DataColumn>(table.Columns.Cast<DataColumn>()))
            {
                if (column.DataType == typeof(DateOnly))
                {
                    DataColumn dateColumn = table.Columns.Add(column.ColumnName + "_DateTime", typeof(DateTime));
                    dateColumn.SetOrdinal(column.Ordinal);
                    foreach (DataRow row in table.Rows)
                    {
                        row[dateColumn] = row[column] is DateOnly ? ((DateOnly)row[column]).ToDateTime(TimeOnly.MinValue) : DBNull.Value;
                    }
                    table.Columns.Remove(column);
                    dateColumn.ColumnName = column.ColumnName;
                }
            }
            table.AcceptChanges();
        }

        #endregion
    }
}
