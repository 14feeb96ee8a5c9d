/*
 * Checks the insurance report classes and the age calculator against one shared script of policy,
 * premium schedule, payment, annuity payout and commission rate rows. Each test passes Rows to
 * Db.Reset, builds a class with Db.DataLib and calls ProcessData with a distributor ID and a start
 * and end date. It then asserts on the DataMember that Db.Single takes from the result: its report
 * name, its object type and the values of one column. Run reaches classes by name through
 * reflection, so one theory can cover several reports that share the same constructor and
 * ProcessData shape.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// The insurance reports and the age calculator, on one set of policies: POL-1 (2015, quarterly),
    /// POL-2 and POL-3 (2020, yearly; products taking the age last and nearest birthday), POL-4
    /// (2023, quarterly, paid to July 2023), POL-5 (an annuity), and, for distributor 2, POL-6 and
    /// POL-7 (quarterly, due on the 31st, paid for January 2023 only).
    /// </summary>
    public class InsuranceReportTests
    {
        /// <summary>
        /// POL-4's schedule holds eight instalments, 3000 each in 2023 and 3100 each in 2024, and
        /// payments 5 to 7 cover the first three. POL-7's schedule holds four instalments of 1000,
        /// and only the first is paid. Payment 2, marked T with no due date, is POL-1's top-up.
        /// Rate 1 covers ages 18 to 40 in policy year 1, and rate 2 covers policy years 2 to 6.
        /// </summary>
        private const string Rows = @"
INSERT INTO SalesChannelGroup VALUES (1, 'Agents');
INSERT INTO SalesChannel (SaleChanID, DistID, ChanCode, ChanName, SaleChanGrouID) VALUES (1, 1, 'AG01', 'Ravi Agent', 1);
INSERT INTO Insurer VALUES (1, 'Lifeline Insurance');
INSERT INTO InsuranceProduct VALUES (1, 1, 'Term Shield', 'L', false), (2, 1, 'Endowment Plus', 'L', true),
    (3, 1, 'Pension Annuity', 'A', false);
INSERT INTO Policy VALUES (1, 'POL-1', 1, 1, 1, '2015-01-15', '1975-03-10', 1000000, 2500, 'Q', 20, 10),
    (2, 'POL-2', 1, 2, 1, '2020-12-15', '1980-05-01', 2000000, 12000, 'Y', 20, 20),
    (3, 'POL-3', 2, 1, 1, '2020-12-15', '1980-05-01', 500000, 12000, 'Y', 15, 15),
    (4, 'POL-4', 1, 2, 1, '2023-01-15', '1985-02-20', 800000, 3000, 'Q', 10, 2),
    (5, 'POL-5', 3, 1, 1, '2020-01-15', '1955-06-01', 500000, 500000, 'S', 30, 1),
    (6, 'POL-6', 1, 3, NULL, '2020-12-20', '1990-01-01', 100000, 1000, 'Y', 10, 10),
    (7, 'POL-7', 1, 3, NULL, '2023-01-31', '1980-01-01', 100000, 1000, 'Q', 5, 1);
INSERT INTO PremiumSchedule VALUES (4, '2023-01-15', 3000), (4, '2023-04-15', 3000), (4, '2023-07-15', 3000),
    (4, '2023-10-15', 3000), (4, '2024-01-15', 3100), (4, '2024-04-15', 3100), (4, '2024-07-15', 3100),
    (4, '2024-10-15', 3100), (7, '2023-01-31', 1000), (7, '2023-04-30', 1000), (7, '2023-07-31', 1000), (7, '2023-10-31', 1000);
INSERT INTO PremiumPayment VALUES (1, 1, '2020-12-16', 2500, '2020-12-15', 'R'), (2, 1, '2020-12-20', 10000, NULL, 'T'),
    (3, 2, '2020-12-15', 12000, '2020-12-15', 'R'), (4, 3, '2020-12-15', 12000, '2020-12-15', 'R'),
    (5, 4, '2023-01-15', 3000, '2023-01-15', 'R'), (6, 4, '2023-04-14', 3000, '2023-04-15', 'R'),
    (7, 4, '2023-07-20', 3000, '2023-07-15', 'R'), (8, 6, '2020-12-20', 1000, '2020-12-20', 'R'),
    (9, 7, '2023-01-31', 1000, '2023-01-31', 'R');
INSERT INTO AnnuityPayout VALUES (5, '2020-11-15', 3000), (5, '2020-12-15', 3000), (5, '2021-01-15', 3000);
INSERT INTO CommissionRate (RateID, SaleChanGrouID, WEFDate, AgeFrom, AgeTo, PoliYearFrom, PoliYearTo, PaymMode, CommRate, TopUpRate)
    VALUES (1, 1, '2015-01-14', 18, 40, 1, 1, 'YHQM', 25, 2), (2, 1, '2015-01-14', 0, 0, 2, 6, 'YHQM', 5, 2);";

        /// <summary>
        /// Runs the report class of that name as its host would.
        /// </summary>
        private static DataMember Run(string className, params object[] nameValues)
        {
            // GetType is called with throwOnError true, so a misspelt class name fails the test
            // with a TypeLoadException instead of yielding null.
            Type type = typeof(PolicyRegisterBLMI).Assembly.GetType(typeof(PolicyRegisterBLMI).Namespace + "." + className, true);
            object report = Activator.CreateInstance(type, Db.DataLib);
            // ProcessData is found by name and invoked with one parameter object, and its result
            // is cast to DataMembers.
            return Db.Single((DataMembers)type.GetMethod("ProcessData").Invoke(report, new object[] { Db.Params(nameValues) }));
        }

        /// <summary>
        /// Each row picks a period in which that report has something to list for distributor 1.
        /// December 2020 holds the start of POL-2 and POL-3, payments 1 to 4 and POL-5's second
        /// payout; POL-6 also starts then but is distributor 2's. October 2023 to March 2024 holds
        /// POL-4's instalments of 2023-10-15 (3000) and 2024-01-15 (3100).
        /// </summary>
        [Theory]
        [InlineData("PolicyRegisterBLMI", "2020-12-01", "2020-12-31", "PoliNumb", "POL-2 POL-3", "MainReport", ReportObjectType.DataTable)]
        [InlineData("LifeInsuranceBL", "2024-01-01", "2024-01-31", "PoliNumb", "POL-1 POL-3 POL-2", null, (ReportObjectType)0)]
        [InlineData("PremiumDueBLMI", "2023-10-01", "2024-03-31", "InstPrem", "3000 3100", "MainReport", ReportObjectType.DataTable)]
        [InlineData("PremiumDepositRegisterBLMI", "2020-12-01", "2020-12-31", "PaymID", "3 4 1 2", "MainReport", ReportObjectType.DataTable)]
        [InlineData("AnnuityStatementBLMI", "2020-12-01", "2020-12-31", "AnnuPaid", "3000", "MainReport", ReportObjectType.Report)]
        public void AReportListsTheDistributorsPoliciesOfThePeriod(string className, string startDate, string endDate,
            string columnName, string values, string reportName, ReportObjectType reportObjectType)
        {
            Db.Reset(Rows);

            DataMember member = Run(className, "DistID", 1, "StartDate", startDate, "EndDate", endDate);

            Assert.Equal(reportName, member.ReportName);
            Assert.Equal(reportObjectType, member.ReportObjectType);
            // The values are joined with spaces, so the assertion also fixes the row order of the
            // first table.
            Assert.Equal(values, string.Join(" ", Db.Column(member.DataSource.Tables[0], columnName)));
        }

        /// <summary>
        /// POL-4 owes 2023-10-15 on: to its premium end (2025-01-15) 3000 + 4 x 3100; inside a window to
        /// June 2024 3000 + 3100 + 3100, or from 2024 3100 + 3100. POL-7 owes 2023-04-30, 07-31 and
        /// 10-31: its due day, the 31st, comes back after the 30th.
        /// </summary>
        [Theory]
        [InlineData("LapsePolicyStatementBLMI", "RELapsePolicyData", 1, "2023-10-01", "2023-12-31", 5, 15400)]
        [InlineData("PremiumOutstandingBLMI", "REPremOutstandingData", 1, "2023-10-01", "2024-06-30", 3, 9200)]
        [InlineData("PremiumOutstandingBLMI", "REPremOutstandingData", 1, "2024-01-01", "2024-06-30", 2, 6200)]
        [InlineData("LapsePolicyStatementBLMI", "RELapsePolicyData", 2, "2023-04-01", "2023-04-30", 3, 3000)]
        [InlineData("PremiumOutstandingBLMI", "REPremOutstandingData", 2, "2023-01-01", "2023-12-31", 3, 3000)]
        public void UnpaidInstalmentsAreCountedAndSummed(string className, string tableName, int distID, string startDate,
            string endDate, int unpaidPrems, int totalPremium)
        {
            Db.Reset(Rows);

            DataMember member = Run(className, "DistID", distID, "StartDate", startDate, "EndDate", endDate);

            // Assert.Single holds because only POL-4 (distributor 1) and POL-7 (distributor 2)
            // have PremiumSchedule rows.
            DataRow row = Assert.Single(member.DataSource.Tables[tableName].Rows.Cast<DataRow>());
            Assert.Equal(unpaidPrems, row["UnpaidPrems"]);
            // LapsePolicyStatementBLMI counts past EndDate: for April 2023 it still sums all three
            // of POL-7's unpaid instalments, 3 x 1000. PremiumOutstandingBLMI stops at EndDate.
            Assert.Equal((decimal)totalPremium, row["TotalPremium"]);
        }

        /// <summary>
        /// POL-2 is 40 (last birthday) in its first year: 25%. POL-3 is 41 (nearest birthday): no rate.
        /// POL-1's December 2020 instalment is in policy year 6: 5%. Its top-up takes TopUpRate 2%.
        /// </summary>
        [Fact]
        public void CommissionPayableStmtBLMIRatesEachPremiumByAgeBandPolicyYearAndTopUp()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new CommissionPayableStmtBLMI(Db.DataLib).ProcessData(
                Db.Params("DistID", 1, "StartDate", "2020-12-01", "EndDate", "2020-12-31")));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.DataTable, member.ReportObjectType);
            DataTable table = member.DataSource.Tables[0];
            Assert.Equal(new object[] { 3, 4, 1, 2 }, Db.Column(table, "PaymID"));
            // Payment 3 is POL-2's 12000 at 25% = 3000. Payment 4 is POL-3's, whose age of 41 is
            // outside rate 1's band, so both its columns are DBNull. Payment 1 is 2500 at 5% =
            // 125, and the top-up is 10000 at 2% = 200.
            Assert.Equal(new object[] { 25m, DBNull.Value, 5m, 2m }, Db.Column(table, "CommRate"));
            Assert.Equal(new object[] { 3000m, DBNull.Value, 125m, 200m }, Db.Column(table, "CommAmount"));
        }

        [Theory]
        [InlineData(1, false, 40)]
        [InlineData(2, false, 41)]
        [InlineData(2, true, 40)]
        public void GetAgeTakesTheProductsAgeRuleUnlessTheFlagAsksForTheAgeLastBirthday(int prodID, bool flag, int age)
        {
            Db.Reset(Rows);

            // On 2020-12-15, someone born 1980-05-01 turned 40 228 days earlier and turns 41 137
            // days later, so the nearest birthday gives 41. Products 1 and 2 differ only in their
            // last column.
            Assert.Equal(age, new CommonLibDALFactoryMI(Db.DataLib).GetCommonCalculatorDAL()
                .GetAge(prodID, flag, new DateTime(2020, 12, 15), new DateTime(1980, 5, 1)));
        }
    }
}
