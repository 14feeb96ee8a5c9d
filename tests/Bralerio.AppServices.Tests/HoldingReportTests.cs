/*
 * Runs each holdings, fund and deposit report against a freshly reset database and checks the
 * rows, report name and object type it returns. Every test first calls Db.Reset, so no test
 * depends on rows left by another. The data is the shared set plus the Rows script, which one test
 * extends, and each expected figure is traced from that data. Most values are units held times the
 * latest NAV on or before a date. For example, Asha's 600,000 units of fund 1 at 13 give
 * 7,800,000, and Vikram's 600,000 units of fund 2 at 22 give 13,200,000, both as of 2024-03-31.
 */
using System;
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// The holdings, fund and deposit reports. Distributor 1's investors: Asha buys 1,000,000 units
    /// of fund 1 and redeems 400,000; Vikram buys 500,000 units of fund 2 and 100,000 by SIP. Kiran
    /// (distributor 2) also holds fund 1. Fund 2 matures on 2024-03-15.
    /// </summary>
    public class HoldingReportTests
    {
        /// <summary>
        /// All Telephone rows are for address 1, so only Asha has phone numbers. Deposit 3 points
        /// at id 3, which is Kiran's, and deposit 4 matures in May, so neither appears in
        /// distributor 1's March deposit report.
        /// </summary>
        private const string Rows = @"
INSERT INTO Telephone VALUES (1, 'C', 1, NULL, '9820000001', NULL), (1, 'R', 1, '022', '26400001', NULL);
INSERT INTO DailyNAV VALUES (1, '2024-01-31', 10), (1, '2024-02-29', 12), (1, '2024-03-28', 13),
    (1, '2024-04-01', 14), (2, '2024-01-31', 20), (2, '2024-02-29', 21), (2, '2024-03-29', 22);
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount) VALUES
    (1, 1, 1, 1, '2024-01-10', 1000000, 10, 10000000), (2, 2, 2, 1, '2024-01-15', 500000, 20, 10000000),
    (3, 1, 1, 2, '2024-02-20', 400000, 12, 4800000), (4, 2, 2, 3, '2024-02-10', 100000, 21, 2100000),
    (5, 3, 1, 1, '2024-01-10', 1000, 10, 10000);
UPDATE Fund SET MatuDate = '2024-03-15' WHERE FundID = 2;
INSERT INTO Deposit VALUES (1, 1, 'FD', 'City Bank', 'FD-01', '2023-03-10', '2024-03-10', 100000, 107000),
    (2, 2, 'RD', 'City Bank', 'RD-01', '2023-04-05', '2024-03-05', 5000, 62000),
    (3, 3, 'FD', 'City Bank', 'FD-03', '2023-03-10', '2024-03-10', 100000, 107000),
    (4, 1, 'FD', 'City Bank', 'FD-04', '2023-05-01', '2024-05-01', 50000, 53500);
INSERT INTO RDInstallment VALUES (2, '2024-01-05'), (2, '2024-02-05'), (2, '2024-03-05');";

        /// <summary>
        /// Distributor 1 and the period.
        /// </summary>
        private static ProcessParameters Period(string startDate, string endDate)
        {
            // The dates go in as strings here, while the AUMBL test passes a DateTime, so the
            // reports are called with both forms.
            return Db.Params("DistID", 1, "StartDate", startDate, "EndDate", endDate);
        }

        [Fact]
        public void AUMBLValuesEachFundsUnitsAtTheLatestNAVOnOrBeforeEndDate()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new AUMBL(Db.DataLib).ProcessData(
                Db.Params("DistID", 1, "EndDate", new DateTime(2024, 3, 31))));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.Report, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["AUMTable"];
            // Kiran's 1,000 units of fund 1 are left out because he belongs to distributor 2. Fund
            // 1's NAV of 14 on 2024-04-01 falls after EndDate, so 13 from 2024-03-28 is used.
            Assert.Equal(new object[] { "Harbor Bond Fund", "Sunrise Equity Fund" }, Db.Column(table, "FundName"));
            Assert.Equal(new object[] { 13200000m, 7800000m }, Db.Column(table, "AUM"));
        }

        [Fact]
        public void AUMGrowthReportBLGivesEachMonthEndsTrendAndCroresAndNullForAnEmptyPeriod()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new AUMGrowthReportBL(Db.DataLib).ProcessData(Period("2024-01-01", "2024-03-31")));

            Assert.Equal(ReportObjectType.Report, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["AUMGrowthReportTable"];
            // January is 1,000,000 units at 10 plus 500,000 at 20, giving 20,000,000. February is
            // 600,000 at 12 plus 600,000 at 21, giving 19,800,000. March is 7,800,000 plus
            // 13,200,000.
            Assert.Equal(new object[] { 20000000m, 19800000m, 21000000m }, Db.Column(table, "AUM"));
            // January's 20,000,000 is above February's 19,800,000 and gets 1. February is below
            // March and gets 0. March has no later month and gets null.
            Assert.Equal(new object[] { 1, 0, DBNull.Value }, Db.Column(table, "Trend"));
            // A crore is 10,000,000, so 20,000,000 becomes 2 and 19,800,000 becomes 1.98.
            Assert.Equal(new object[] { 2m, 1.98m, 2.1m }, Db.Column(table, "AUMInCr"));
            // No transaction falls in 2023, so this report returns null rather than an empty
            // collection.
            Assert.Null(new AUMGrowthReportBL(Db.DataLib).ProcessData(Period("2023-01-01", "2023-12-31")));
        }

        [Fact]
        public void PortfolioBLGivesEachHoldingsUnitsCostAndCurrentValue()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new PortfolioBL(Db.DataLib).ProcessData(Period("2024-01-01", "2024-03-31")));

            Assert.Equal(ReportObjectType.DataSet, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["REPortfolioTable"];
            Assert.Equal(new object[] { "F-1001", "F-2001" }, Db.Column(table, "FoliNumb"));
            Assert.Equal(new object[] { 600000m, 600000m }, Db.Column(table, "Units"));
            // Asha's cost is 10,000,000 bought less 4,800,000 redeemed, giving 5,200,000. Vikram's
            // is 10,000,000 plus the 2,100,000 SIP, giving 12,100,000.
            Assert.Equal(new object[] { 5200000m, 12100000m }, Db.Column(table, "Cost"));
            Assert.Equal(new object[] { 7800000m, 13200000m }, Db.Column(table, "CurrentValue"));
        }

        [Fact]
        public void ProfitLossBLCountsDividendsPaidAsRedeemedAndReinvestedAsGain()
        {
            // Row 6 is a 50,000 amount with no units on Asha's folio. Row 7 adds 1,000 units of
            // fund 2 at 21 to Vikram's folio.
            Db.Reset(Rows + @"INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount) VALUES
                (6, 1, 1, 11, '2024-03-01', 0, NULL, 50000), (7, 2, 2, 4, '2024-03-01', 1000, 21, 21000);");

            DataMember member = Db.Single(new ProfitLossBL(Db.DataLib).ProcessData(Period("2024-02-01", "2024-03-31")));

            Assert.Equal(ReportObjectType.DataSet, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["REProfitLossTable"];
            // The opening values are units at the 2024-01-31 NAV: 1,000,000 at 10 and 500,000 at
            // 20.
            Assert.Equal(new object[] { 10000000m, 10000000m }, Db.Column(table, "OpeningValue"));
            Assert.Equal(new object[] { 0m, 2100000m }, Db.Column(table, "Invested"));
            Assert.Equal(new object[] { 4850000m, 0m }, Db.Column(table, "Redeemed"));
            // Asha's gain is 7,800,000 closing plus 4,850,000 redeemed less 10,000,000 opening,
            // giving 2,650,000. Vikram's is 601,000 units at 22 (13,222,000) less 10,000,000 and
            // 2,100,000, giving 1,122,000, so the reinvested 21,000 shows only through the added
            // units.
            Assert.Equal(new object[] { 2650000m, 1122000m }, Db.Column(table, "Gain"));
        }

        [Fact]
        public void FolioListBLListsTheFoliosOfTheDistributorsInvestors()
        {
            Db.Reset();

            // Only the shared rows are loaded. Members 1 and 2 are in distributor 1's group G1, so
            // Kiran's F-3001 is left out.
            DataMember member = Db.Single(new FolioListBL(Db.DataLib).ProcessData(Db.Params("DistID", 1)));

            Assert.Equal(ReportObjectType.DataSource, member.ReportObjectType);
            Assert.Equal(new object[] { "F-1001", "F-2001" }, Db.Column(member.DataSource.Tables["FolioListDataTable"], "FoliNumb"));
        }

        [Fact]
        public void FundBLListsEveryFundWithItsAMCCategoryAndClass()
        {
            Db.Reset();

            DataMember member = Db.Single(new FundBL(Db.DataLib).ProcessData(new ProcessParameters()));

            Assert.Equal(ReportObjectType.DataSource, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["MutualFundTable"];
            // The funds come back in name order. Each category and class is looked up from the
            // fund's own row, so fund 3 is Debt and Dividend.
            Assert.Equal(new object[] { "Harbor Bond Fund", "Sunrise Equity Fund", "Sunrise Liquid Fund" }, Db.Column(table, "FundName"));
            Assert.Equal(new object[] { "Debt", "Equity", "Debt" }, Db.Column(table, "FundCateDesc"));
            Assert.Equal(new object[] { "Growth", "Growth", "Dividend" }, Db.Column(table, "FundClasDesc"));
        }

        [Fact]
        public void FundMaturityBLValuesTheUnitsHeldInAFundMaturingInThePeriod()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new FundMaturityBL(Db.DataLib).ProcessData(Period("2024-03-01", "2024-03-31")));

            Assert.Equal(ReportObjectType.DataSource, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["FundMaturityTable"];
            Assert.Equal(new object[] { "F-2001" }, Db.Column(table, "FoliNumb"));
            // Fund 2 matures on 2024-03-15, so its 600,000 units are valued at 21 from 2024-02-29.
            // The 22 from 2024-03-29 is after maturity and is not used.
            Assert.Equal(new object[] { 12600000m }, Db.Column(table, "MaturityValue"));
        }

        [Fact]
        public void GrowyourbussinessBLListsInvestorsLeastRecentlyActiveFirst()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new GrowyourbussinessBL(Db.DataLib).ProcessData(Period("2024-01-01", "2024-03-31")));

            Assert.Null(member.ReportName);
            DataTable table = member.DataSource.Tables["GrowYourBusinessTable"];
            // Vikram's last transaction, the SIP on 2024-02-10, is older than Asha's redemption on
            // 2024-02-20, so he is listed first.
            Assert.Equal(new object[] { "Vikram Shah", "Asha Shah" }, Db.Column(table, "MembName"));
            Assert.Equal(new object[] { new DateTime(2024, 2, 10), new DateTime(2024, 2, 20) }, Db.Column(table, "LastTranDate"));
            Assert.Equal(new object[] { 13200000m, 7800000m }, Db.Column(table, "CurrentValue"));
        }

        [Fact]
        public void WealthMagicCRMBLGivesEachInvestorsContactsAndHoldingValue()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new WealthMagicCRMBL(Db.DataLib).ProcessData(Period("2024-01-01", "2024-03-31")));

            Assert.Null(member.ReportName);
            DataTable table = member.DataSource.Tables["WealthMagicCRMTable"];
            Assert.Equal(new object[] { "asha@example.com", "vikram@example.com" }, Db.Column(table, "EmaiID"));
            // The landline is built as area code, a hyphen, then the number. Vikram's address has
            // no Telephone rows, so both of his columns are DBNull.
            Assert.Equal(new object[] { "022-26400001", DBNull.Value }, Db.Column(table, "Phone"));
            Assert.Equal(new object[] { "9820000001", DBNull.Value }, Db.Column(table, "Mobile"));
            Assert.Equal(new object[] { 7800000m, 13200000m }, Db.Column(table, "CurrentValue"));
        }

        [Fact]
        public void FDRDMathuritisBLListsTheDepositsMaturingInThePeriod()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new FDRDMathuritisBL(Db.DataLib).ProcessData(Period("2024-03-01", "2024-03-31")));

            Assert.Equal(ReportObjectType.DataTable, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["FDRDMaturityTable"];
            // The rows are in maturity-date order: RD-01 on 2024-03-05 comes before FD-01 on
            // 2024-03-10.
            Assert.Equal(new object[] { "RD-01", "FD-01" }, Db.Column(table, "DepoNumb"));
            Assert.Equal(new object[] { 62000m, 107000m }, Db.Column(table, "MatuAmou"));
        }

        [Fact]
        public void RDInstallmentDueBLListsTheInstalmentsDueInThePeriod()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new RDInstallmentDueBL(Db.DataLib).ProcessData(Period("2024-02-01", "2024-03-31")));

            Assert.Equal(ReportObjectType.DataTable, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["RDInstallmentDueTable"];
            // The 2024-01-05 instalment falls before StartDate. Each amount is the RD's 5000
            // instalment.
            Assert.Equal(new object[] { new DateTime(2024, 2, 5), new DateTime(2024, 3, 5) }, Db.Column(table, "DueDate"));
            Assert.Equal(new object[] { 5000m, 5000m }, Db.Column(table, "Amount"));
        }

        [Theory]
        [InlineData(typeof(PortfolioBL), 1)]
        [InlineData(typeof(ProfitLossBL), 1)]
        [InlineData(typeof(FundMaturityBL), 1)]
        [InlineData(typeof(FolioListBL), 3)]
        public void AReportThatChecksForRowsGivesNoMemberWhenItHasNone(Type reportType, int distID)
        {
            Db.Reset(Rows);

            // Each report is built with its DataLib constructor and called through reflection. The
            // 2023 period has no transactions, and distributor 3 does not exist, so each of these
            // reports returns an empty DataMembers rather than null, unlike AUMGrowthReportBL.
            object report = Activator.CreateInstance(reportType, Db.DataLib);
            Assert.Empty((DataMembers)reportType.GetMethod("ProcessData").Invoke(report, new object[] {
                Db.Params("DistID", distID, "StartDate", "2023-01-01", "EndDate", "2023-12-31") }));
        }
    }
}
