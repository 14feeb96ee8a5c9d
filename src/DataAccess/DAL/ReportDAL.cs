/*
 * Runs the SQL of one report key, read again on every call from the embedded resource
 * Sql.{key}.sql. Each statement tagged with the requested query name fills its own table of a new
 * DataSet through DataLib, in file order. ProcessReportData runs the query main and is virtual, so
 * a subclass can choose a different query. A missing resource, or a query name with no statement,
 * throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.Shared.VMGold.MF.DataAccess
{
    /// <summary>
    /// The data layer object of one report key. Its statements are kept in DataAccess/Sql/{key}.sql:
    /// a line "--@ {query} {table}" starts a statement of that query ("main" for ProcessReportData,
    /// else the sub-query name) which fills the named table; a query fills its tables in file order.
    /// </summary>
    public class ReportDAL : IProcessReportDataEx
    {
        #region "Variables"

        protected DataLib dataLibrary = null;
        private string reportKey = null;

        #endregion

        #region "Constructor"

        public ReportDAL(DataLib dataLib, string key)
        {
            dataLibrary = dataLib;
            reportKey = key;
        }

        #endregion

        #region "Public Methods"

        public virtual DataSet ProcessReportData(ProcessParameters parameters)
        {
            return ProcessReportDataEx(parameters, "main");
        }

        public DataSet ProcessReportDataEx(ProcessParameters parameters, string queryName)
        {
            DataSet dataSet = new DataSet();
            bool isFound = false;
            try
            {
                foreach (string[] statement in ReadStatements())
                {
                    if (statement[0] == queryName)
                    {
                        dataLibrary.FillDataSet(dataSet, statement[1], statement[2], parameters);
                        isFound = true;
                    }
                }
                // isFound is set only when at least one statement ran, so an unknown query name is
                // an error rather than an empty DataSet.
                if (!isFound)
                {
                    throw new NotSupportedException("Report key " + reportKey + " has no query " + queryName + ".");
                }
            }
            catch
            {
                throw;
            }
            return dataSet;
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Reads the key's statements as {query, table, text}.
        /// </summary>
        private List<string[]> ReadStatements()
        {
            List<string[]> statements = new List<string[]>();
            // GetManifestResourceStream returns null when no resource has exactly this logical
            // name, so the resource must be embedded under Sql.{key}.sql.
            Stream stream = typeof(ReportDAL).Assembly.GetManifestResourceStream("Sql." + reportKey + ".sql");
            if (stream == null)
            {
                throw new NotSupportedException("No SQL has been written for report key " + reportKey + ".");
            }
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("--@"))
                    {
                        // The words after --@, split on whitespace, give the query name and then
                        // the table name. A header with only one word throws on names[1], and any
                        // words after the second are ignored.
                        string[] names = line.Substring(3).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        statements.Add(new string[] { names[0], names[1], string.Empty });
                    }
                    else if (statements.Count > 0)
                    {
                        // Header lines never become part of a statement's text. Lines before the
                        // first header belong to no statement and are dropped; every other line is
                        // appended, with a newline, to the latest statement.
                        statements[statements.Count - 1][2] += line + "\n";
                    }
                }
            }
            return statements;
        }

        #endregion
    }
}
