/*
 * Checks the trail and upfront commission reports against small data sets. Each test hands SQL
 * inserts to Db.Reset, runs a report class chosen by name through Run over a period, and compares
 * chosen columns of the returned tables, joined into text by Rows, with an expected string.
 * Channels is the start of both Lots and Upfront, so every data set has sales channels 1 and 2. A
 * test may append its own SQL, as the redemption theory does with an UPDATE.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// The trail and upfront commission reports, each on rows the test inserts.
    /// </summary>
    public class CommissionReportTests
    {
        private const string Channels = @"
INSERT INTO SalesChannel (SaleChanID, DistID, ChanCode, ChanName) VALUES (1, 1, 'SC1', 'Mehta'), (2, 1, 'SC2', 'Nair');";

        /// <summary>
        /// Folio 1 in fund 1: 100 units bought 10 Dec through channel 1, 50 on 15 Dec through
        /// channel 2; 30 redeemed on 10 Jan and 70 on 20 Jan. NAV 10 every day; trail 1% a year.
        /// </summary>
        private const string Lots = Channels + @"
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, Amount, SaleChanID) VALUES
    (1, 1, 1, 1, '2023-12-10', 100, 1000, 1), (2, 1, 1, 1, '2023-12-15', 50, 500, 2),
    (3, 1, 1, 2, '2024-01-10', 30, 300, NULL), (4, 1, 1, 2, '2024-01-20', 70, 700, NULL);
INSERT INTO DailyNAV SELECT 1, d, 10 FROM generate_series(date '2023-12-31', date '2024-01-31', interval '1 day') d;
INSERT INTO TrailRate VALUES (1, 1, 1, '2023-01-01', 0, 99999, 1.0);
INSERT INTO TrailPayRate VALUES (1, 1, '2023-01-01', 0, 99999, 1.0), (1, 2, '2023-01-01', 0, 99999, 1.0);";

        /// <summary>
        /// Distributor 1's purchases in February and March: 1010 in fund 1 through channel 1 at 1%
        /// of the gross amount (0.5% only from March), 50 units at NAV 20 in fund 2 through channel
        /// 2 at 2% of the net amount, an SIP instalment in fund 3 with no rate; distributor 2's
        /// purchase is not reported. Receipts of upfront brokerage and trail; service tax 18%.
        /// </summary>
        private const string Upfront = Channels + @"
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount, BranID, SaleChanID) VALUES
    (11, 1, 1, 1, '2024-02-10', 100, 10, 1010, 1, 1), (12, 2, 2, 1, '2024-02-05', 50, 20, 1000, NULL, 2),
    (13, 1, 3, 3, '2024-03-01', 10, 10, 100, NULL, 1), (14, 3, 1, 1, '2024-02-12', 10, 10, 100, NULL, NULL);
INSERT INTO UBRate VALUES (1, '2023-01-01', 1, 1.0), (1, '2024-03-01', 1, 0.5), (2, '2023-01-01', 2, 2.0);
INSERT INTO UBPayRate VALUES (1, 1, '2023-01-01', 0.5), (2, 2, '2023-01-01', 1.0);
INSERT INTO UBReceipt VALUES (11, '2024-02-15', 4.10);
INSERT INTO TrailReceipt VALUES (1, 1, 1, '2024-02-20', 3.50), (2, 2, 2, '2024-03-10', 2.00), (1, 1, 1, '2024-04-02', 9.99);
INSERT INTO ServiceTaxRate VALUES ('2023-01-01', 12.36), ('2024-01-01', 18);";

        [Fact]
        public void TrailCommissionBLPaysTrailOnEachLotAndSliceAtTheRateOfItsAge()
        {
            // The 11 Jan redemption cuts the first lot into 100 units for 1-10 Jan and 70 units
            // for 11-31 Jan. NAV rows exist only for January. The two TrailRate bands pay 0.5% for
            // ages 0 to 45 and 1% for 46 and up.
            Db.Reset(Channels + @"
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, Amount, SaleChanID) VALUES
    (1, 1, 1, 1, '2023-12-10', 100, 1000, 1), (2, 1, 1, 1, '2023-12-20', 50, 500, 1), (3, 1, 1, 2, '2024-01-11', 30, 300, NULL);
INSERT INTO DailyNAV SELECT 1, d, 10 + extract(day FROM d) FROM generate_series(date '2024-01-01', date '2024-01-31', interval '1 day') d;
INSERT INTO TrailRate VALUES (1, 1, 1, '2023-01-01', 0, 45, 0.5), (1, 1, 1, '2023-01-01', 46, 99999, 1.0);");

            DataMember member = Db.Single(Run("TrailCommissionBL", "2024-01-01", "2024-01-31"));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.DataReport, member.ReportObjectType);
            // UnitsAgeDays runs from the purchase date to the last day of the slice, counting both
            // ends: 10 Dec to 10 Jan gives 32, 10 Dec to 31 Jan gives 53, and 20 Dec to 31 Jan
            // gives 43. The band is chosen by that age, so only the 53-day slice is paid at 1%.
            DataTable table = member.DataSource.Tables["RETrailCommissionTable"];
            // 100 units 1-10 Jan, the 70 left 11-31 Jan (aged from 10 Dec), 50 units all January.
            Assert.Equal("100 10 32 0.5; 70 21 53 1; 50 31 43 0.5", Rows(table, "TrailUnit TrailFor UnitsAgeDays CommRate"));
            // NAV 10 + day summed over the days: 155 x 100 x 0.5% / 365, 651 x 70 x 1% / 365, 806 x 50 x 0.5% / 365.
            Assert.Equal(new[] { 0.212329, 1.248493, 0.552055 }, Db.Column(table, "CommAmount").Select(amount => Math.Round(Convert.ToDouble(amount), 6)));
        }

        /// <summary>
        /// The second redemption takes the 70 units left of the first lot, or those and 10 of the second.
        /// </summary>
        [Theory]
        [InlineData("TrailCommissionBL", ReportObjectType.DataReport, 0, 70, "100 9 31; 70 10 41; 50 31 48")]
        [InlineData("TrailCommissionBL", ReportObjectType.DataReport, 2, 70, "50 31 48")]
        [InlineData("TrailCommissionBL", ReportObjectType.DataReport, 0, 80, "100 9 31; 70 10 41; 50 19 36; 40 12 48")]
        [InlineData("TrailPayableStatementBL", ReportObjectType.ReportView, 0, 70, "100 9 31; 70 10 41; 50 31 48")]
        [InlineData("TrailPayableStatementBL", ReportObjectType.ReportView, 2, 70, "50 31 48")]
        [InlineData("TrailPayableStatementBL", ReportObjectType.ReportView, 0, 80, "100 9 31; 70 10 41; 50 19 36; 40 12 48")]
        public void TrailReportsEndALotAtAFullRedemptionAfterAPartOneAndFilterBySalesChannel(string report, ReportObjectType type, int saleChanID, int redeemed, string expected)
        {
            // With TranID 4 set to 70 units, the 20 Jan redemption takes exactly what the 10 Jan
            // redemption left of the first lot. With 80 units it also takes 10 units of the second
            // lot, which then shows 50 units for 1-19 Jan and 40 units for 20-31 Jan.
            Db.Reset(Lots + $"UPDATE Transactions SET Units = {redeemed} WHERE TranID = 4;");
            DataTable saleChans = new DataTable { Columns = { { "LookUpID", typeof(int) } } };
            // saleChanID 0 leaves the LookUpID table empty, and the expected rows show that this
            // keeps every channel; a value of 2 keeps only the lot bought through channel 2.
            if (saleChanID != 0)
            {
                saleChans.Rows.Add(saleChanID);
            }

            DataMember member = Db.Single(Run(report, "2024-01-01", "2024-01-31", saleChans: saleChans.DefaultView));

            Assert.Equal(type, member.ReportObjectType);
            DataTable table = member.DataSource.Tables[0];
            // A slice ends on the day before its redemption: with the 10 Jan redemption, the first
            // lot shows 100 units for 9 days, aged 31 days from 10 Dec.
            Assert.Equal(expected, Rows(table, "TrailUnit TrailFor UnitsAgeDays"));
            // Trail is NAV 10 x days x units x 1% / 365 on each row, and every row shows the NAV.
            Assert.All(Db.Column(table, "CommAmount").Zip(Db.Column(table, "TrailUnit"), Db.Column(table, "TrailFor")),
                row => Assert.Equal(10 * Convert.ToDouble(row.Second) * Convert.ToDouble(row.Third) * 0.01 / 365, Convert.ToDouble(row.First), 9));
            // Each NAV value is compared with 10m as an object, so the column must come back as
            // decimal; a double equal to 10 would fail.
            Assert.All(Db.Column(table, "NAV"), nav => Assert.Equal(10m, nav));
        }

        /// <summary>
        /// Fund 1's rate drops to 0.5% only from 1 Mar, so the 10 Feb purchase earns 1% of 1010 =
        /// 10.10. Fund 2 earns 2% of 1000 = 20.00, and the instalment with no rate earns 0.00. The
        /// 4.10 receipt leaves 6.00 outstanding on TranID 11. Channel pay is 0.5% of 1010 = 5.05
        /// and 1% of 1000 = 10.00. Tax at 18% gives 0.36 on 2.00 and 1.37 on 4.10 + 3.50 = 7.60.
        /// The 2 Apr receipt falls after the period.
        /// </summary>
        [Theory]
        [InlineData("UBEarningsBL", false, "OnlySummary", "A", "UBEarnings_Summary Sections", "REUBEarningsTable", "Brokerage", "20.00; 10.10; 0.00")]
        [InlineData("UBEarningsBL", false, "Detail", "A", "UBEarnings_Summary Sections; MainReport ReportView", "REUBEarningsSummaryTable", "Amount Brokerage", "1000 20.00; 1110 10.10")]
        [InlineData("UBOutstandingBL", false, "", "", "MainReport DataTable", "REUBOutstandingTable", "Received Outstanding Status", "0 20.00 N; 4.10 6.00 S")]
        [InlineData("UpfrontBrokerageReceivableBL", false, "", "", "MainReport DataTable", "REUpfrontBrokerageReceivableTable", "CalcOn Brokerage", "2 20.00; 1 10.10;  0.00")]
        [InlineData("UpfrontBrokeragePayableBL", false, "", "", "MainReport DataTable", "REUpfrontBrokeragePayableTable", "ChanCode Brokerage", "SC1 5.05; SC1 0.00; SC2 10.00")]
        [InlineData("UpfrontPayableStatementBL", false, "", "A", "MainReport DataTable", "UBPayableStmt", "AMCName Brokerage", "Harbor Mutual Fund 10.00; Sunrise Mutual Fund 5.05")]
        [InlineData("UpfrontPayableStatementBL", true, "", "A", "MainReport DataTable", "UBPayableStmt", "TranID Brokerage", "11 5.05; 13 0.00; 12 10.00")]
        [InlineData("ServiceCommInvoiceBL", false, "", "", "MainReport DataSource", "ServiceCommInvo", "CommAmount ServiceTax InvoiceAmount", "2.00 0.36 2.36; 7.60 1.37 8.97")]
        [InlineData("ServiceCommStatementBL", false, "", "", "MainReport DataSource", "ServiceCommStmt", "CommType Amount", "Trail 2.00; Upfront 4.10; Trail 3.50")]
        [InlineData("TrailCommissionEarningsBL", false, "OnlySummary", "S", "TrailCommissionEarningsSalesChannel_Summary DataSummaryReport", "RETrailCommissionEarningsTable", "ChanName Amount", "Nair 2.00; Mehta 3.50")]
        [InlineData("TrailCommissionEarningsBL", false, "Detail", "S", "TrailCommissionEarningsSalesChannel_Summary DataSummaryReport; MainReport DataReport", "RETrailCommissionEarningsTable", "Amount", "2.00; 3.50")]
        public void UpfrontAndReceiptReportsGiveTheBrokerageOfThePeriod(string report, bool withZero, string type, string orderBy, string members, string tableName, string columns, string expected)
        {
            Db.Reset(Upfront);

            // withZero true keeps rows with no brokerage: the payable statement then lists TranID
            // 13 at 0.00 between TranIDs 11 and 12.
            DataMembers dataMembers = Run(report, "2024-02-01", "2024-03-31", withZero, type, orderBy);

            // Members are compared as "ReportName ObjectType" joined by "; ", so both the number
            // of members and their order are checked. Only the last member's table is compared
            // after that.
            Assert.Equal(members, string.Join("; ", dataMembers.Cast<DataMember>().Select(member => member.ReportName + " " + member.ReportObjectType)));
            Assert.Equal(expected, Rows(dataMembers.Cast<DataMember>().Last().DataSource.Tables[tableName], columns));
        }

        [Theory]
        [InlineData("TrailCommissionEarningsBL")]
        [InlineData("UBEarningsBL")]
        [InlineData("UBOutstandingBL")]
        [InlineData("UpfrontBrokerageReceivableBL")]
        [InlineData("UpfrontBrokeragePayableBL")]
        [InlineData("UpfrontPayableStatementBL")]
        [InlineData("ServiceCommInvoiceBL")]
        [InlineData("ServiceCommStatementBL")]
        public void CommissionReportsGiveNoMemberForAnEmptyPeriod(string report)
        {
            Db.Reset(Upfront);

            // No inserted row falls in this period, so each report must return a collection with
            // no members, not a member holding an empty table.
            Assert.Empty(Run(report, "2025-01-01", "2025-01-31"));
        }

        /// <summary>
        /// Runs the named report with every parameter the commission reports read.
        /// </summary>
        private static DataMembers Run(string report, string start, string end, bool withZero = false, string type = "", string orderBy = "A", DataView saleChans = null)
        {
            // The class is resolved by name in PurchaseBL's namespace and assembly, throwing if it
            // is absent. CreateInstance needs a public constructor that accepts the single
            // argument given.
            Type reportType = typeof(PurchaseBL).Assembly.GetType(typeof(PurchaseBL).Namespace + "." + report, true);
            object reportBL = Activator.CreateInstance(reportType, Db.DataLib);
            // ProcessParameters.Item compares names exactly, so StartDate and startDate, and
            // OrderBy and orderBy, are separate parameters. Both spellings carry the same value,
            // so a report reading either one finds it. Every Temp list except the sales channels
            // is null, and DataLib.FillDataSet binds a null value as a database null.
            return (DataMembers)reportType.GetMethod("ProcessData").Invoke(reportBL, new object[] { Db.Params(
                "DistID", 1, "StartDate", start, "EndDate", end, "startDate", start, "endDate", end, "WithZero", withZero,
                "Type", type, "orderBy", orderBy, "OrderBy", orderBy, "TempBranches", null, "TempDistributor", null,
                "TempPrincipalBroker", null, "TempSalesChannel", saleChans, "TempAMC", null, "TempFund", null) });
        }

        /// <summary>
        /// The rows of a table as "a b; c d", the given columns of each row.
        /// </summary>
        private static string Rows(DataTable table, string columns)
        {
            // Each cell goes through Convert.ToString with the invariant culture, so a DBNull cell
            // becomes empty. That is why the receivable row for the unrated instalment reads "
            // 0.00", leaving two spaces after the separator.
            return string.Join("; ", table.Rows.Cast<DataRow>().Select(row =>
                string.Join(" ", columns.Split(' ').Select(column => Convert.ToString(row[column], CultureInfo.InvariantCulture)))));
        }
    }
}
