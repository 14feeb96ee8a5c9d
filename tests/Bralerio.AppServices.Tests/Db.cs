using System;
using System.Data;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// The test database (BRALERIO_DB, else the local default). Each test resets it to the shared
    /// rows below plus its own, then runs a report class as its host would.
    /// </summary>
    internal static class Db
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("BRALERIO_DB")
            ?? "Host=localhost;Username=postgres;Password=postgres;Database=bralerio";

        /// <summary>
        /// Two distributors; distributor 1 holds group G1 (members 1 and 2), distributor 2 group
        /// G2 (member 3). AMC 1 runs funds 1 and 3, AMC 2 fund 2. Folio n is member n's: 1 and 3
        /// with AMC 1, 2 with AMC 2.
        /// </summary>
        private const string SharedRows = @"
INSERT INTO Distributor VALUES (1, 'Alpha Distributors', 'ARN-1001'), (2, 'Beta Advisors', 'ARN-2002');
INSERT INTO Branch VALUES (1, 1, 'Pune');
INSERT INTO Address VALUES (1, '1 Hill Road', 'Bandra', 'Mumbai', '400050', 'asha@example.com'),
    (2, '2 Lake View', 'Kothrud', 'Pune', '411038', 'vikram@example.com'),
    (3, '3 Park Street', 'Salt Lake', 'Kolkata', '700091', 'kiran@example.com');
INSERT INTO InvestorGroup VALUES (1, 1, 'G1', 'Shah Family'), (2, 2, 'G2', 'Rao Family');
INSERT INTO Member VALUES (1, 1, 1, 'Asha Shah', 'Asha', 1), (2, 1, 2, 'Vikram Shah', 'Vikram', 2),
    (3, 2, 1, 'Kiran Rao', 'Kiran', 3);
INSERT INTO AMC VALUES (1, 'Sunrise Mutual Fund', 'Sunrise'), (2, 'Harbor Mutual Fund', 'Harbor');
INSERT INTO FundCategory VALUES (1, 'Equity'), (2, 'Debt');
INSERT INTO FundClass VALUES (1, 'Growth'), (2, 'Dividend');
INSERT INTO Fund VALUES (1, 1, 'Sunrise Equity Fund', 'Sunrise Equity', 1, 1),
    (2, 2, 'Harbor Bond Fund', 'Harbor Bond', 2, 1), (3, 1, 'Sunrise Liquid Fund', 'Sunrise Liquid', 2, 2);
INSERT INTO Folio VALUES (1, 1, 1, 'F-1001'), (2, 2, 2, 'F-2001'), (3, 3, 1, 'F-3001');
";

        public static DataLib DataLib
        {
            get { return new DataLib(ConnectionString); }
        }

        /// <summary>
        /// Empties every table but the reference table TranType, inserts the shared rows, then the
        /// test's own.
        /// </summary>
        public static void Reset(string rows = "")
        {
            Exec(@"DO $$ BEGIN EXECUTE (SELECT 'TRUNCATE ' || string_agg(quote_ident(tablename), ', ') || ' CASCADE'
                   FROM pg_tables WHERE schemaname = 'public' AND tablename <> 'trantype'); END $$;"
                 + SharedRows + rows);
        }

        public static void Exec(string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Parameters from name, value pairs.
        /// </summary>
        public static ProcessParameters Params(params object[] nameValues)
        {
            ProcessParameters parameters = new ProcessParameters();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                parameters.Add(new ProcessParameter((string)nameValues[i], nameValues[i + 1]));
            }
            return parameters;
        }

        /// <summary>
        /// The one data member a report returned.
        /// </summary>
        public static DataMember Single(DataMembers dataMembers)
        {
            return Assert.Single(dataMembers.Cast<DataMember>());
        }

        /// <summary>
        /// The values of one column of a table, in row order.
        /// </summary>
        public static object[] Column(DataTable table, string columnName)
        {
            return table.Rows.Cast<DataRow>().Select(row => row[columnName]).ToArray();
        }
    }
}
