/*
 * Checks the transaction report classes against rows each test passes to Db.Reset. The Rows script
 * serves every test except the two purchase tests. Period supplies distributor 1 and, by default,
 * the first quarter of 2024. Each test reads one named or first table from the DataMember that
 * Db.Single takes out of ProcessData's result, then compares the report name, the object type and
 * a few columns. The last theory moves the period to 2025, where no transaction falls, and expects
 * no member at all.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// The transaction reports, each on rows the test inserts.
    /// </summary>
    public class TransactionReportTests
    {
        [Fact]
        public void PurchaseBLListsThePurchasesOfTheDistributorsInvestorsInThePeriod()
        {
            // Transaction 2, dated on EndDate, is included, and transaction 3, dated 2024-04-01,
            // is not. Transaction 4 has type 2, and transaction 5 is on folio 3, distributor 2's.
            Db.Reset(@"INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount) VALUES
                (1, 1, 1, 1, '2024-01-10', 100, 10, 1000), (2, 2, 2, 1, '2024-03-31', 50, 20, 1000),
                (3, 1, 1, 1, '2024-04-01', 10, 10, 100), (4, 1, 1, 2, '2024-02-01', 10, 10, 100),
                (5, 3, 3, 1, '2024-02-01', 10, 10, 100);");

            DataMember member = Db.Single(new PurchaseBL(Db.DataLib).ProcessData(
                Db.Params("DistID", 1, "StartDate", "2024-01-01", "EndDate", "2024-03-31")));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.DataSet, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["REPurchaseTable"];
            Assert.Equal(new object[] { "F-1001", "F-2001" }, Db.Column(table, "FoliNumb"));
            Assert.Equal(new object[] { 1000m, 1000m }, Db.Column(table, "Amount"));
        }

        [Fact]
        public void PurchaseBLGivesNoMemberForAnEmptyPeriod()
        {
            Db.Reset();

            // With no transaction rows, ProcessData returns an empty collection rather than a
            // member holding an empty table.
            Assert.Empty(new PurchaseBL(Db.DataLib).ProcessData(
                Db.Params("DistID", 1, "StartDate", "2024-01-01", "EndDate", "2024-03-31")));
        }

        /// <summary>
        /// Distributor 1's investors: Asha (folio F-1001) and Vikram (F-2001); Kiran (F-3001) is
        /// distributor 2's. Transaction 7 is the switch in of switch out 6; 9 reverses 8.
        /// </summary>
        private const string Rows = @"INSERT INTO DailyNAV VALUES (1, '2024-01-01', 10), (2, '2024-03-01', 20), (3, '2024-02-15', 2);
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount, ReveTranID, SwitTranID) VALUES
    (1, 1, 1, 1, '2024-01-10', 100, 10, 1000, NULL, NULL), (2, 1, 1, 2, '2024-01-01', 10, 10, 101, NULL, NULL),
    (3, 2, 2, 2, '2024-03-31', 5, 20, 102, NULL, NULL), (4, 1, 1, 2, '2024-04-01', 10, 10, 103, NULL, NULL),
    (5, 3, 3, 2, '2024-02-01', 10, 2, 104, NULL, NULL), (6, 1, 1, 6, '2024-02-15', 20, 10, 200, NULL, NULL),
    (7, 1, 3, 5, '2024-02-15', 100, 2, 200, NULL, 6), (8, 2, 2, 1, '2024-03-01', 10, 20, 200, NULL, NULL),
    (9, 2, 2, 1, '2024-03-05', -10, 20, -200, 8, NULL), (10, 2, 2, 4, '2024-01-05', 1, 20, 20, NULL, NULL);
INSERT INTO BrokerChange VALUES (1, '2024-02-10', 'ARN-5005', 'ARN-1001'), (2, '2023-12-31', 'ARN-1001', 'ARN-6006'),
    (3, '2024-02-01', 'ARN-2002', 'ARN-7007');";

        private static ProcessParameters Period(string startDate = "2024-01-01", string endDate = "2024-03-31")
        {
            return Db.Params("DistID", 1, "StartDate", startDate, "EndDate", endDate);
        }

        [Fact]
        public void RedemptionBLListsTheRedemptionsOfTheDistributorsInvestorsInThePeriod()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new RedemptionBL(Db.DataLib).ProcessData(Period()));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.DataSet, member.ReportObjectType);
            // The amounts 101 to 104 each mark one type 2 row. 101, on StartDate, and 102, on
            // EndDate, are kept; 103 falls on 2024-04-01, and 104 is on folio 3.
            Assert.Equal(new object[] { 101m, 102m }, Db.Column(member.DataSource.Tables["RERedemptionTable"], "Amount"));
        }

        [Fact]
        public void SwitchBLShowsBothSidesOfASwitchWithItsFromAndToFund()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new SwitchBL(Db.DataLib).ProcessData(Period()));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.Report, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["RESwitchTable"];
            // Transaction 7 names 6 in SwitTranID, so the two form one switch from fund 1 into
            // fund 3. That is why both rows carry the same from and to fund.
            Assert.Equal(new object[] { "Switch Out", "Switch In" }, Db.Column(table, "TranType"));
            Assert.Equal(new object[] { "Sunrise Equity Fund", "Sunrise Equity Fund" }, Db.Column(table, "FromFund"));
            Assert.Equal(new object[] { "Sunrise Liquid Fund", "Sunrise Liquid Fund" }, Db.Column(table, "ToFund"));
        }

        [Fact]
        public void ReversalTransactionBLListsTheTransactionsReversedInThePeriod()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new ReversalTransactionBL(Db.DataLib).ProcessData(Period()));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.WebReport, member.ReportObjectType);
            DataRow row = Assert.Single(member.DataSource.Tables["REReversalTransactionTable"].Rows.Cast<DataRow>());
            // Transaction 9 reverses 8. The row takes TranDate from 8 and ReveDate from 9, and
            // shows 8's amount of 200 rather than 9's -200.
            Assert.Equal(new object[] { "F-2001", new DateTime(2024, 3, 1), new DateTime(2024, 3, 5), 200m },
                new object[] { row["FoliNumb"], row["TranDate"], row["ReveDate"], row["Amount"] });
        }

        [Fact]
        public void TransHistoryBLListsEveryTransactionOfTheDistributorsInvestorsInDateOrder()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new TransHistoryBL(Db.DataLib).ProcessData(Period()));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.ReportView, member.ReportObjectType);
            // The rows in date order are 2 (01-01), 10 (01-05), 1 (01-10), 6 and 7 (02-15), 8, 9
            // and 3. Transaction 4 falls in April and 5 is distributor 2's, so both are left out.
            // The reversal 9 is listed with its own -200.
            Assert.Equal(new object[] { 101m, 20m, 1000m, 200m, 200m, 200m, -200m, 102m },
                Db.Column(member.DataSource.Tables["RETransHistoryTable"], "Amount"));
        }

        [Fact]
        public void TransactionIntimationBLListsTheTransactionsInvestorByInvestorWithTheirAddress()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new TransactionIntimationBL(Db.DataLib).ProcessData(Period()));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.ReportView, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["RETransactionIntimationTable"];
            // Rows are grouped by investor and dated within each group: Asha's 2, 1, 6 and 7, then
            // Vikram's 10, 8, 9 and 3.
            Assert.Equal(new object[] { 101m, 1000m, 200m, 200m, 20m, 200m, -200m, 102m }, Db.Column(table, "Amount"));
            // Distinct keeps the order of first appearance, so the addresses follow the investor
            // order.
            Assert.Equal(new object[] { "1 Hill Road", "2 Lake View" }, Db.Column(table, "Addr1").Distinct());
        }

        [Fact]
        public void BrokerChangeBLListsTheFoliosWhoseBrokerChangedInThePeriod()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new BrokerChangeBL(Db.DataLib).ProcessData(Period()));

            Assert.Null(member.ReportName);
            Assert.Equal(default(ReportObjectType), member.ReportObjectType);
            DataRow row = Assert.Single(member.DataSource.Tables[0].Rows.Cast<DataRow>());
            // Only change 1 qualifies. Change 2 is dated before StartDate, and change 3 is on
            // folio 3, distributor 2's.
            Assert.Equal(new object[] { "F-1001", "ARN-5005", "ARN-1001" },
                new object[] { row["FoliNumb"], row["OldBrokCode"], row["NewBrokCode"] });
        }

        [Fact]
        public void ExceptionReportBLListsTheTransactionsWhoseAmountIsOffUnitsTimesNAVByMoreThanARupee()
        {
            Db.Reset(Rows + @"INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount)
                VALUES (11, 1, 1, 11, '2024-02-20', 0, 10, 40);");

            DataMember member = Db.Single(new ExceptionReportBL(Db.DataLib).ProcessData(Period()));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.DataTable, member.ReportObjectType);
            DataRow row = Assert.Single(member.DataSource.Tables[0].Rows.Cast<DataRow>());
            // Transaction 3 is 102 against 5 x 20 = 100, off by 2. Transaction 2 is 101 against 10
            // x 10 = 100, off by exactly 1, and is not listed. Transaction 11, 40 with zero units,
            // is left out as well.
            Assert.Equal(new object[] { 102m, 100m }, new object[] { row["Amount"], row["CalcAmount"] });
        }

        [Theory]
        [InlineData(typeof(RedemptionBL))]
        [InlineData(typeof(SwitchBL))]
        [InlineData(typeof(ReversalTransactionBL))]
        [InlineData(typeof(TransHistoryBL))]
        [InlineData(typeof(TransactionIntimationBL))]
        public void ReportsThatCheckForRowsGiveNoMemberForAnEmptyPeriod(Type reportType)
        {
            Db.Reset(Rows);

            object report = Activator.CreateInstance(reportType, Db.DataLib);
            // Each listed type returns an empty collection for 2025, when no transaction falls.
            // PurchaseBL is covered by its own empty-period test.
            Assert.Empty((DataMembers)reportType.GetMethod("ProcessData").Invoke(report, new object[] { Period("2025-01-01", "2025-12-31") }));
        }
    }
}
