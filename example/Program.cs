/*
 * Loads a report class by name from the assembly and namespace of PurchaseBL, builds it on a
 * DataLib for the connection string, and calls its ProcessData with parameters taken from the
 * command line. It then prints each returned data member and its tables as pipe-separated rows.
 * The first argument names the class, and the rest become parameters in order. An exception thrown
 * inside the report is printed and the program returns 1; otherwise it returns 0.
 */
using System;
using System.Data;
using System.Globalization;
using System.Reflection;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.Example
{
    /// <summary>
    /// Runs one report class as its host would and prints what it returns:
    /// dotnet run --project example -- ClassName [Name=Value ...] (an empty value gives null).
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // BRALERIO_DB replaces the local default connection string when it is set.
            string connString = Environment.GetEnvironmentVariable("BRALERIO_DB")
                ?? "Host=localhost;Username=postgres;Password=postgres;Database=bralerio";
            ProcessParameters parameters = new ProcessParameters();
            for (int i = 1; i < args.Length; i++)
            {
                // Each argument must contain '='. The name is the text before the first '=' and
                // the value is everything after it, so A=b=c gives name A with value b=c, and A=
                // gives A with a null value.
                int equals = args[i].IndexOf('=');
                string value = args[i].Substring(equals + 1);
                parameters.Add(new ProcessParameter(args[i].Substring(0, equals), value.Length == 0 ? null : value));
            }

            Type reportType = typeof(PurchaseBL).Assembly.GetType(typeof(PurchaseBL).Namespace + "." + args[0], true);
            DataMembers dataMembers;
            try
            {
                // Reflection wraps any exception from the constructor or from ProcessData in
                // TargetInvocationException, so the catch prints the inner exception, which is the
                // one the report actually threw.
                object report = Activator.CreateInstance(reportType, new DataLib(connString));
                dataMembers = (DataMembers)reportType.GetMethod("ProcessData").Invoke(report, new object[] { parameters });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().FullName + ": " + e.InnerException.Message);
                return 1;
            }

            if (dataMembers == null)
            {
                Console.WriteLine("(no data members)");
                return 0;
            }
            Console.WriteLine(dataMembers.Count + " data member(s)");
            foreach (DataMember dataMember in dataMembers)
            {
                Console.WriteLine("== ReportName " + dataMember.ReportName + ", ReportObjectType " + dataMember.ReportObjectType);
                foreach (DataTable table in dataMember.DataSource.Tables)
                {
                    Console.WriteLine("-- " + table.TableName + " (" + table.Rows.Count + " rows)");
                    string[] cells = new string[table.Columns.Count];
                    for (int c = 0; c < cells.Length; c++)
                    {
                        cells[c] = table.Columns[c].ColumnName;
                    }
                    Console.WriteLine(string.Join(" | ", cells));
                    foreach (DataRow row in table.Rows)
                    {
                        for (int c = 0; c < cells.Length; c++)
                        {
                            // Dates print as yyyy-MM-dd and other values use the invariant
                            // culture, so the output does not change with the locale; DBNull
                            // prints as an empty cell.
                            cells[c] = row[c] is DateTime ? ((DateTime)row[c]).ToString("yyyy-MM-dd") : Convert.ToString(row[c], CultureInfo.InvariantCulture);
                        }
                        Console.WriteLine(string.Join(" | ", cells));
                    }
                }
            }
            return 0;
        }
    }
}
