/*
 * Checks the SIP, STP and SWP report classes, plus SIPDueIntimationBL's balance helper, against
 * rows each test passes to Db.Reset. SIPRows is shared by the due, transaction, business,
 * outstanding and reconciliation tests, while the expiry, balance and STP/SWP tests bring their
 * own rows. Most tests run for distributor 1 over the first half of 2024 through FirstHalf. Each
 * then reads one named table from the returned DataMember and compares a few columns, whose row
 * order the assertions also fix.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// The SIP, STP and SWP reports, each on rows the test inserts.
    /// </summary>
    public class SIPReportTests
    {
        /// <summary>
        /// SIP 2 (member 1, fund 3, monthly on the 15th of 2024) and SIP 3 (member 2, fund 2,
        /// quarterly from 2024-01-15), and SIP 4 of distributor 2's member 3. SIP 2 was received in
        /// January, February, March (late) and June; May's was reversed. SIP 3 was received in
        /// January. Transactions 62 and 64 are STPs into funds 1 and 2.
        /// </summary>
        private const string SIPRows = @"
INSERT INTO SIPRegistration VALUES (2, 1, 3, 500, 'Monthly', 15, '2024-01-15', '2024-12-15', '2024-01-05'),
    (3, 2, 2, 2000, 'Quarterly', 15, '2024-01-15', '2025-01-15', '2024-01-08'),
    (4, 3, 1, 700, 'Monthly', 15, '2024-01-15', '2024-12-15', '2024-01-05');
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount, SystID, ReveTranID) VALUES
    (21, 1, 3, 3, '2024-01-15', 50, 10, 500, 2, NULL), (22, 1, 3, 3, '2024-02-15', 50, 10, 500, 2, NULL),
    (23, 1, 3, 3, '2024-03-18', 50, 10, 500, 2, NULL), (24, 1, 3, 3, '2024-05-15', 40, 12.5, 500, 2, NULL),
    (25, 1, 3, 3, '2024-05-22', -40, 12.5, -500, 2, 24), (26, 1, 3, 3, '2024-06-17', 40, 12.5, 500, 2, NULL),
    (31, 2, 2, 3, '2024-01-15', 100, 20, 2000, 3, NULL), (41, 3, 1, 3, '2024-01-15', 70, 10, 700, 4, NULL),
    (62, 1, 1, 7, '2024-02-01', 160, 12.5, 2000, 1, NULL), (64, 2, 2, 7, '2024-03-01', 50, 20, 1000, 2, NULL);";

        private static ProcessParameters FirstHalf(params object[] nameValues)
        {
            // Distributor 1 and the dates 2024-01-01 to 2024-06-30 always come first, and any
            // extra name/value pairs are appended after them, as the reconciliation detail test
            // does with SIPID 2.
            return Db.Params(new object[] { "DistID", 1, "StartDate", "2024-01-01", "EndDate", "2024-06-30" }.Concat(nameValues).ToArray());
        }

        /// <summary>
        /// From April to June 2024, SIP 2 falls due on the 15th of each month at 500, and SIP 3's
        /// quarterly instalment falls due on April 15 at 2000; SIP 4 is distributor 2's and is left
        /// out. As fetched, the rows interleave the two investors by due date. Otherwise each
        /// investor gets a header row with an empty amount, and Asha's three instalments close with
        /// a Total row of 1500.
        /// </summary>
        [Theory]
        [InlineData(false, "Asha Shah(G1)|Asha Shah|Asha Shah|Asha Shah|Total|Vikram Shah(G1)|Vikram Shah", "|500|500|500|1500||2000")]
        [InlineData(true, "Asha Shah|Vikram Shah|Asha Shah|Asha Shah", "500|2000|500|500")]
        public void SIPDueIntimationBLListsTheInstalmentsDueByInvestorWithHeadersAndTotalsOrAsFetched(bool isPDFOrExcel, string memberNames, string amounts)
        {
            Db.Reset(SIPRows);

            DataMember member = Db.Single(new SIPDueIntimationBL(Db.DataLib).ProcessData(Db.Params("DistID", 1, "StartDate", "2024-04-01",
                "EndDate", "2024-06-30", "IsCRM", 1, "IsPDFOrExcel", isPDFOrExcel, "isInvestorWise", 0)));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.Report, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["RESIPDueIntimationTable"];
            Assert.Equal(memberNames, string.Join("|", Db.Column(table, "MemberName")));
            Assert.Equal(amounts, string.Join("|", Db.Column(table, "SIPAmount")));
        }

        [Fact]
        public void SIPTransactionBLShowsEachReversalUnderItsTransactionAndSubtotalsEachMember()
        {
            Db.Reset(SIPRows);
            ConfigurationManager.AppSettings["WMTempLog"] = Path.GetTempPath();

            DataTable table = Db.Single(new SIPTransactionBL(Db.DataLib).ProcessData(FirstHalf())).DataSource.Tables[0];

            // The subtotal rows have a DBNull TranID. STP transactions 62 and 64 sit in their
            // member's date order and add only to STPAmount.
            Assert.Equal(new object[] { 21, 62, 22, 23, 24, 25, 26, DBNull.Value, 31, 64, DBNull.Value }, Db.Column(table, "TranID"));
            // Member 1's subtotal nets the reversal: 50 + 50 + 50 + 40 - 40 + 40 = 190 units.
            Assert.Equal(new object[] { 50d, 0d, 50d, 50d, 40d, -40d, 40d, 190d, 100d, 0d, 100d }, Db.Column(table, "SIPUnits"));
            // Reversal 25 shows 500 rather than its stored -500, yet member 1's subtotal is 500 x
            // 5 - 500 = 2000.
            Assert.Equal(new object[] { 500d, 0d, 500d, 500d, 500d, 500d, 500d, 2000d, 2000d, 0d, 2000d }, Db.Column(table, "SIPAmount"));
            Assert.Equal(new object[] { 0d, 2000d, 0d, 0d, 0d, 0d, 0d, 2000d, 0d, 1000d, 1000d }, Db.Column(table, "STPAmount"));
        }

        [Fact]
        public void SIPExpiryBLGivesTheAbsoluteReturnAndXIRROfEachSIPEndingInThePeriod()
        {
            // SIP 1: 1000 for 100 units on the 10th of each month of 2023; 100 units redeemed for
            // 1200; the 1100 left at 12 on 2023-12-29 are worth 13200. Absolute return
            // (13200 + 1200 - 12000) / 12000 = 20%; XIRR: r solving 13200 + 1200 * (1 + r)^(9 / 365)
            // = sum of 1000 * (1 + r)^(days to 2023-12-29 / 365) is 41.68%. SIP 5's fund has no NAV.
            Db.Reset(@"INSERT INTO SIPRegistration VALUES (1, 1, 1, 1000, 'Monthly', 10, '2023-01-10', '2023-12-10', '2023-01-02'),
    (5, 2, 2, 1000, 'Monthly', 5, '2023-10-05', '2023-12-05', '2023-10-01');
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount, SystID)
    SELECT n, 1, 1, 3, make_date(2023, n, 10), 100, 10, 1000, 1 FROM generate_series(1, 12) n;
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount, SystID) VALUES
    (13, 1, 1, 2, '2023-12-20', 100, 12, 1200, NULL), (51, 2, 2, 3, '2023-10-05', 50, 20, 1000, 5);
INSERT INTO DailyNAV VALUES (1, '2023-12-28', 11.5), (1, '2023-12-29', 12), (1, '2024-01-02', 12.5);");

            DataMember member = Db.Single(new SIPExpiryBL(Db.DataLib).ProcessData(Db.Params("DistID", 1,
                "StartDate", "2023-12-01", "EndDate", "2023-12-31", "getCalValue", 1)));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.Report, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["sipExpiryTable"];
            // SIP 5 ends on 2023-12-05, so it is listed before SIP 1, which ends on 2023-12-10.
            Assert.Equal(new object[] { 5, 1 }, Db.Column(table, "SIPID"));
            Assert.Equal(new object[] { 1000m, 12000m }, Db.Column(table, "CreditAmount"));
            // The computed columns are strings. Fund 2 has no NAV, so SIP 5 shows NA throughout.
            // SIP 1 is valued at 12, the NAV of 2023-12-29 and the last one on or before EndDate;
            // the 12.5 of 2024-01-02 is not used. That gives 1100 x 12 = 13200.
            Assert.Equal(new object[] { "NA", "13200" }, Db.Column(table, "MarketValue"));
            Assert.Equal(new object[] { "NA", "20" }, Db.Column(table, "absRet"));
            Assert.Equal(new object[] { "NA", "41.68" }, Db.Column(table, "XIRR"));
        }

        [Fact]
        public void GetBalanceUnitsBeforeDividendCountsTheUnitsHeldInTheFolioAndFundBeforeTheDate()
        {
            // 100 bought, 50 by SIP and reversed, 30 redeemed, a payout; the reinvestment on the
            // date and fund 3's units do not count.
            Db.Reset(@"INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount, ReveTranID) VALUES
    (1, 1, 1, 1, '2024-01-10', 100, 10, 1000, NULL), (2, 1, 1, 3, '2024-02-10', 50, 10, 500, NULL),
    (3, 1, 1, 3, '2024-02-12', -50, 10, -500, 2), (4, 1, 1, 2, '2024-03-01', 30, 10, 300, NULL),
    (5, 1, 1, 11, '2024-03-05', 0, 10, 40, NULL), (6, 1, 1, 4, '2024-04-01', 5, 10, 50, NULL),
    (7, 1, 3, 1, '2024-01-10', 10, 10, 100, NULL);");

            // 100 + 50 - 50 - 30 = 70: the redemption's units are stored as 30 but taken off, and
            // the SIP and its reversal cancel out.
            Assert.Equal(70m, new SIPDueIntimationBL(Db.DataLib).GetBalanceUnitsBeforeDividend(1, 1, 1, new DateTime(2024, 4, 1)));
        }

        [Theory]
        [InlineData("ActiveSTPBL", "ActiveSTPTable", "STPID", "2")]
        [InlineData("SIPSTPBL", "sipstpTable", "STPID", "1|2")]
        [InlineData("STPExpiryBL", "RESTPExpiryTable", "STPID", "1")]
        [InlineData("SWPExpiryBL", "RESWPExpiryTable", "SWPID", "1")]
        public void TheSTPAndSWPListsGiveTheDistributorsRegistrationsTheirDatesSelect(string className, string tableName, string idColumn, string ids)
        {
            // STP 2 runs on EndDate; 1 and 2 start in the period, 1 ends in it, 4 ended before it;
            // SWP 1 ends in it, 2 after it; STP 3 and SWP 3 are distributor 2's.
            Db.Reset(@"INSERT INTO Fund VALUES (4, 2, 'Harbor Liquid Fund', 'Harbor Liquid', 2, 1);
INSERT INTO STPRegistration VALUES (1, 1, 3, 1, 2000, 'Monthly', '2024-02-01', '2024-06-01'),
    (2, 2, 4, 2, 1000, 'Monthly', '2024-03-01', '2024-12-01'), (3, 3, 3, 1, 900, 'Monthly', '2024-02-01', '2024-06-01'),
    (4, 1, 1, 3, 500, 'Monthly', '2023-01-01', '2023-12-31');
INSERT INTO SWPRegistration VALUES (1, 1, 1, 1500, 'Monthly', '2023-06-01', '2024-05-31'),
    (2, 2, 2, 800, 'Quarterly', '2024-01-01', '2024-12-31'), (3, 3, 1, 600, 'Monthly', '2023-06-01', '2024-05-31');");
            // This GetType call has no throwOnError, so a wrong name yields null and
            // CreateInstance throws. The dynamic type binds ProcessData at run time.
            dynamic report = Activator.CreateInstance(typeof(SIPSTPBL).Assembly.GetType(typeof(SIPSTPBL).Namespace + "." + className), Db.DataLib);

            DataMember member = Db.Single((DataMembers)report.ProcessData(FirstHalf()));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.Report, member.ReportObjectType);
            // STP 1 ends on 2024-06-01, before EndDate, so ActiveSTPBL leaves it out while
            // STPExpiryBL lists it.
            Assert.Equal(ids, string.Join("|", Db.Column(member.DataSource.Tables[tableName], idColumn)));
        }

        [Fact]
        public void SIPBusinessBLCountsAndAveragesTheSIPsRegisteredInThePeriodPerAMC()
        {
            // SIP 6 still runs in January 2024 but was registered on 2023-03-01, so it must not be
            // counted.
            Db.Reset(SIPRows + @"
INSERT INTO SIPRegistration VALUES (5, 1, 1, 1000, 'Monthly', 5, '2024-03-05', '2025-02-05', '2024-03-01'),
    (6, 1, 1, 900, 'Monthly', 5, '2023-03-05', '2024-02-05', '2023-03-01');");

            DataTable table = Db.Single(new SIPBusinessBL(Db.DataLib).ProcessData(FirstHalf())).DataSource.Tables["RESIPBusinessTable"];

            // Harbor's only SIP in the period is SIP 3 in fund 2, at 2000. Sunrise has SIP 2 in
            // fund 3 and SIP 5 in fund 1, averaging (500 + 1000) / 2 = 750.
            Assert.Equal(new object[] { "Harbor Mutual Fund", "Sunrise Mutual Fund" }, Db.Column(table, "AMCName"));
            Assert.Equal(new object[] { 1, 2 }, Db.Column(table, "SIPCount"));
            Assert.Equal(new object[] { 2000m, 750m }, Db.Column(table, "AvgSipsize"));
        }

        [Fact]
        public void SIPOutstandingBLListsTheInstalmentsDueWithNoTransactionReceived()
        {
            Db.Reset(SIPRows);

            DataMember member = Db.Single(new SIPOutstandingBL(Db.DataLib).ProcessData(FirstHalf()));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.Report, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["RESIPOutstandingTable"];
            // SIP 2's April instalment has no transaction. Its May instalment was received as 24
            // but reversed by 25, so it is still outstanding. March's, received on the 18th, and
            // June's, on the 17th, count as received. SIP 3's April 15 instalment is also missing.
            // The rows come in due-date order.
            Assert.Equal(new object[] { 2, 3, 2 }, Db.Column(table, "SIPID"));
            Assert.Equal(new object[] { new DateTime(2024, 4, 15), new DateTime(2024, 4, 15), new DateTime(2024, 5, 15) }, Db.Column(table, "DueDate"));
        }

        [Fact]
        public void SIPReconciliationBLCountsTheInstalmentsDueReceivedAndMissedPerSIP()
        {
            Db.Reset(SIPRows);

            DataTable table = Db.Single(new SIPReconciliationBL(Db.DataLib).ProcessData(FirstHalf())).DataSource.Tables["RESIPReconciliationTable"];

            Assert.Equal(new object[] { 2, 3 }, Db.Column(table, "SIPID"));
            // SIP 2 falls due every month from January to June, six times. SIP 3, quarterly from
            // January 15, falls due on January 15 and April 15.
            Assert.Equal(new object[] { 6, 2 }, Db.Column(table, "DueCount"));
            Assert.Equal(new object[] { 4, 1 }, Db.Column(table, "ReceCount"));
            // SIP 2 misses April and May, and SIP 3 misses April.
            Assert.Equal(new object[] { 2, 1 }, Db.Column(table, "MissCount"));
        }

        [Fact]
        public void SIPReconciliationDetailPageBLGivesOneSIPsSummaryAndEachInstalmentWithItsTransaction()
        {
            Db.Reset(SIPRows);

            DataSet dataSet = Db.Single(new SIPReconciliationDetailPageBL(Db.DataLib).ProcessData(FirstHalf("SIPID", 2))).DataSource;

            // For SIP 2 the summary row carries the same due, received and missed counts as the
            // reconciliation table.
            Assert.Equal(new object[] { 6, 4, 2 }, Assert.Single(dataSet.Tables["SIPReconciliationSummaryTable"].Rows.Cast<DataRow>()).ItemArray);
            // The detail rows pair each of the six due dates with transactions 21, 22, 23 and 26.
            // April and May get DBNull, since transaction 24 was reversed.
            Assert.Equal(new object[] { 21, 22, 23, DBNull.Value, DBNull.Value, 26 }, Db.Column(dataSet.Tables["SIPReconciliationDetailTable"], "TranID"));
        }
    }
}
