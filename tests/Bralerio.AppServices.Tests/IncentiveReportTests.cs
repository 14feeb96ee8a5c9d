/*
 * Checks the incentive reports on channel, scheme and competition rows built by the tests, tracing
 * each figure from business done to slab, reward, next level and shortfall. Schemes adds to
 * Channels, so resetting with Schemes loads both. Some tests add further schemes or competitions
 * with Db.Exec after a first run, and the new rows come after the earlier ones. Quarter supplies
 * distributor 1's 2024-Q1 parameters to every report call here. The final theory runs one cash
 * scheme through both IncentiveCompPayablesBL and SchemeSuccessNFailureBL for all eight
 * combinations of basis, calculation and unit, and expects the same reward from both.
 */
using System.Data;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// The incentive reports, and BLCommon's reward rules through them, on rows the tests insert.
    /// </summary>
    public class IncentiveReportTests
    {
        /// <summary>
        /// Distributor 1's sales channels: 1 (phones at address 1) brought six applications in
        /// 2024-Q1 (1000, 2000, 3000, 5000, 5000, 5000) and one after it; 2 (address 2, a mobile
        /// only) brought one of 500.
        /// </summary>
        private const string Channels = @"
INSERT INTO ChannelType VALUES (1, 'Sub-broker');
INSERT INTO SalesChannelGroup VALUES (1, 'West');
INSERT INTO SalesChannel VALUES (1, 1, 'SB01', 'Ravi Kumar', 'Ravi', 1, 1, 1), (2, 1, 'SB02', 'Meena Iyer', 'Meena', 1, 1, 2);
INSERT INTO Telephone VALUES (1, 'R', 0, '020', '1111', NULL), (1, 'R', 1, '022', '2222', '12'), (1, 'C', 0, NULL, '98200', NULL),
    (2, 'C', 0, NULL, '98300', NULL);
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, Amount, SaleChanID) VALUES
    (21, 2, 2, 1, '2024-01-02', 1, 1000, 1), (22, 2, 2, 1, '2024-01-03', 1, 2000, 1), (23, 2, 2, 3, '2024-01-04', 1, 3000, 1),
    (24, 2, 2, 1, '2024-01-05', 1, 5000, 1), (25, 2, 2, 1, '2024-01-06', 1, 5000, 1), (26, 2, 2, 1, '2024-01-07', 1, 5000, 1),
    (27, 2, 2, 1, '2024-04-01', 1, 9000, 1), (28, 2, 2, 1, '2024-02-01', 1, 500, 2);";

        /// <summary>
        /// Scheme 1: cash per application beyond each slab, at least 1000 mobilised; scheme 2: in
        /// kind on the amount, from 5000. Both channels are eligible for both.
        /// </summary>
        private const string Schemes = Channels + @"
INSERT INTO IncentivePayable VALUES (1, 1, 'Cash per application', '2024-01-01', '2024-03-31', 1, 1, 1, 2, NULL, 1000),
    (2, 1, 'Gifts on mobilisation', '2024-01-01', '2024-03-31', 2, 2, NULL, 1, NULL, NULL);
INSERT INTO IncentivePayableSlab VALUES (1, 0, 4, 100, NULL), (1, 4, 8, 150, NULL), (1, 8, NULL, 200, NULL),
    (2, 5000, 30000, NULL, 'Pen'), (2, 30000, NULL, NULL, 'Watch');
INSERT INTO IncentivePayableChannel VALUES (1, 1), (1, 2), (2, 1), (2, 2);";

        private static ProcessParameters Quarter(params object[] nameValues)
        {
            // Extra pairs are appended after the fixed three, so nameValues must have an even
            // count for Db.Params to pair them.
            return Db.Params(new object[] { "DistID", 1, "StartDate", "2024-01-01", "EndDate", "2024-03-31" }.Concat(nameValues).ToArray());
        }

        [Fact]
        public void IncentiveCompetitionsBLGivesBusinessRewardAndNextSlabOfTheOfferersCompetitions()
        {
            // Applications into AMC 1's funds: 1000, 2000, 3000 (SIP), 4000 (SIP), 5000; not the
            // reversed 6000, AMC 2's, distributor 2's, a redemption or one after the period. Only
            // 2000 came through principal broker 1, the offerer of competition 3.
            Db.Reset(@"INSERT INTO IncentiveCompetition VALUES
                (1, 1, 'Sunrise cash', 1, 1, '2024-01-01', '2024-03-31', 1, 1, 1, 2, NULL, NULL),
                (2, 1, 'Sunrise gifts', 1, 1, '2024-01-01', '2024-03-31', 2, 2, NULL, 1, NULL, NULL),
                (3, 1, 'Other offerer', 2, 1, '2024-01-01', '2024-03-31', 1, 1, 1, 1, NULL, NULL);
            INSERT INTO IncentiveCompetitionSlab VALUES (1, 0, 4, 10, NULL), (1, 4, 8, 20, NULL), (1, 8, NULL, 30, NULL),
                (2, 0, 10000, NULL, 'Pen'), (2, 10000, 20000, NULL, 'Watch'), (2, 20000, 40000, NULL, 'Phone'),
                (2, 40000, NULL, NULL, 'Tablet'), (3, 0, NULL, 5, NULL);
            INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, Amount, ReveTranID) VALUES
                (1, 1, 1, 1, '2024-01-05', 1, 1000, NULL), (2, 1, 1, 1, '2024-01-10', 1, 2000, NULL),
                (3, 1, 3, 3, '2024-02-05', 1, 3000, NULL), (4, 1, 1, 3, '2024-02-10', 1, 4000, NULL),
                (5, 1, 1, 1, '2024-03-01', 1, 5000, NULL), (6, 1, 1, 1, '2024-03-05', 1, 6000, NULL),
                (7, 1, 1, 1, '2024-03-06', -1, -6000, 6), (8, 2, 2, 1, '2024-01-15', 1, 7000, NULL),
                (9, 3, 1, 1, '2024-01-15', 1, 8000, NULL), (10, 1, 1, 2, '2024-02-15', 1, 9000, NULL),
                (11, 1, 1, 1, '2024-04-02', 1, 10000, NULL);
            UPDATE Transactions SET BrokFromID = 1 WHERE TranID = 2;");

            // Competition 1 counts the 5 qualifying applications. Competition 2 sums their
            // amounts: 1000 + 2000 + 3000 + 4000 + 5000 = 15000.
            DataMember member = Db.Single(new IncentiveCompetitionsBL(Db.DataLib).ProcessData(Quarter("offerer", 1)));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.DataSet, member.ReportObjectType);
            DataTable table = member.DataSource.Tables["REInceCompTable"];
            Assert.Equal(new object[] { 1, 2 }, Db.Column(table, "InceID"));
            Assert.Equal(new object[] { 5, 15000 }, Db.Column(table, "BusinessDone"));
            // 4 applications at 10 and the 5th at 20; no amount in kind.
            Assert.Equal(new object[] { 60m, 0m }, Db.Column(table, "RewaQual"));
            // 15000 falls in competition 2's 10000 to 20000 slab, which pays a Watch.
            Assert.Equal("Watch", table.Rows[1]["RewaQualKind"]);
            // For competitions the next level is the current slab's upper bound: 8 applications,
            // or 20000.
            Assert.Equal(new object[] { 8, 20000 }, Db.Column(table, "NextLevel"));
            // The shortfall is the next level less business plus one: 8 − 5 + 1 = 4, and 20000 −
            // 15000 + 1 = 5001.
            Assert.Equal(new object[] { 4, 5001 }, Db.Column(table, "ShorNextSlab"));
            // In kind, the next slab's reward, not the top slab's.
            Assert.Equal(new object[] { "30 per application from application no. 8", "Phone" }, Db.Column(table, "RewaNextSlab"));

            table = Db.Single(new IncentiveCompetitionsBL(Db.DataLib).ProcessData(Quarter("offerer", 2))).DataSource.Tables["REInceCompTable"];

            // With offerer 2 only competition 3 is reported. Its business is the single 2000
            // application through broker 1, paid 1 × 5.
            Assert.Equal(new object[] { 3, 1, 5m }, new[] { table.Rows[0]["InceID"], table.Rows[0]["BusinessDone"], table.Rows[0]["RewaQual"] });

            // The 5 applications fall in the last slab, which has an upper bound: no next level.
            Db.Exec(@"INSERT INTO IncentiveCompetition VALUES (4, 1, 'Sunrise capped', 1, 1, '2024-01-01', '2024-03-31', 1, 1, 1, 2, NULL, NULL);
                INSERT INTO IncentiveCompetitionSlab VALUES (4, 0, 4, 10, NULL), (4, 4, 8, 20, NULL);");
            table = Db.Single(new IncentiveCompetitionsBL(Db.DataLib).ProcessData(Quarter("offerer", 1))).DataSource.Tables["REInceCompTable"];

            // Competition 4 is the third row here, after competitions 1 and 2.
            Assert.Equal(new object[] { 4, 0 }, new[] { table.Rows[2]["InceID"], table.Rows[2]["NextLevel"] });
        }

        [Fact]
        public void IncentiveCompPayablesBLGivesEachEligibleChannelsBusinessRewardAndNextSlab()
        {
            Db.Reset(Schemes);

            // Scheme 1 counts channel 1's six Q1 applications, and tran 27 in April is left out.
            // Scheme 2 sums them: 1000 + 2000 + 3000 + 5000 × 3 = 21000.
            DataMember member = Db.Single(new IncentiveCompPayablesBL(Db.DataLib).ProcessData(Quarter("IncludeInactiveSalesChannel", true)));

            Assert.Equal("MainReport", member.ReportName);
            Assert.Equal(ReportObjectType.DataSet, member.ReportObjectType);
            DataTable table = Assert.Single(member.DataSource.Tables.Cast<DataTable>());
            Assert.Equal(new object[] { 1, 1, 2, 2 }, Db.Column(table, "IncePayaID"));
            Assert.Equal(new object[] { 1, 2, 1, 2 }, Db.Column(table, "SaleChanID"));
            // Channel 2 mobilised 500, under scheme 1's minimum.
            Assert.Equal(new object[] { 6, 0, 21000, 500 }, Db.Column(table, "BusinessDone"));
            // 4 applications at 100 and 2 at 150.
            Assert.Equal(new object[] { 700m, 0m, 0m, 0m }, Db.Column(table, "RewaQual"));
            // Channel 1's 21000 lies in scheme 2's 5000 to 30000 Pen slab. Channel 2's 500 is
            // under the first slab and gets an empty string. The cash rows give DBNull.
            Assert.Equal(new object[] { System.DBNull.Value, System.DBNull.Value, "Pen", "" }, Db.Column(table, "RewaQualKind"));
            // Channel 2 under scheme 2's first slab gets its own next level and, with no landline,
            // no phone of channel 1's.
            Assert.Equal(new object[] { 9, 1, 30001, 5001 }, Db.Column(table, "NextLevel"));
            Assert.Equal(new object[] { 3, 1, 9001, 4501 }, Db.Column(table, "ShorNextSlab"));
            // Here the application number in the text equals the shortfall, 3 and 1. Channel 2,
            // with no business, is pointed at the first slab's 100.
            Assert.Equal(new object[] { "200 per application from application no. 3", "100 per application from application no. 1", "Watch", "Pen" },
                Db.Column(table, "RewaNextSlab"));
            // Channel 1's landline is the 022 row with extension 12, not the 020 one. The mobile
            // is its C row.
            Assert.Equal(new object[] { "022", "2222", "12", "98200", "" },
                new[] { table.Rows[0]["AreaCode"], table.Rows[0]["TeleNo"], table.Rows[0]["Extension"], table.Rows[0]["MobiNo"], table.Rows[1]["TeleNo"] });

            member = Db.Single(new IncentiveCompPayablesBL(Db.DataLib).ProcessData(Quarter("IncludeInactiveSalesChannel", false)));

            // With the flag false, three rows remain instead of four, so the four-row expectations
            // above depend on passing true.
            Assert.Equal(new object[] { 1, 1, 2 }, Db.Column(member.DataSource.Tables["REInceCompPayaTable"], "SaleChanID"));

            // Scheme 3's slabs all have an upper bound: channel 1 is above them, channel 2 in the
            // last. Scheme 4's one open slab starts above channel 2's 500.
            Db.Exec(@"INSERT INTO IncentivePayable VALUES (3, 1, 'Gifts to 5000', '2024-01-01', '2024-03-31', 2, 2, NULL, 1, NULL, NULL),
                (4, 1, 'Cash from 5000', '2024-01-01', '2024-03-31', 2, 1, 1, 1, NULL, NULL);
                INSERT INTO IncentivePayableSlab VALUES (3, 0, 400, NULL, 'Pen'), (3, 400, 5000, NULL, 'Watch'), (4, 5000, NULL, 10, NULL);
                INSERT INTO IncentivePayableChannel VALUES (3, 1), (3, 2), (4, 1), (4, 2);");
            table = Db.Single(new IncentiveCompPayablesBL(Db.DataLib).ProcessData(Quarter("IncludeInactiveSalesChannel", true))).DataSource.Tables[0];

            Assert.Equal(new object[] { 0, 0, 0, 0 }, Db.Column(table, "NextLevel").Skip(4));
            // For channel 2 the shortfall is 4501 in both schemes, which is 5001 less its 500,
            // while NextLevel stays 0.
            Assert.Equal(new object[] { 0, 4501, 0, 4501 }, Db.Column(table, "ShorNextSlab").Skip(4));
        }

        [Fact]
        public void SchemeSuccessNFailureBLSplitsTheEligibleChannelsIntoSuccessAndFailure()
        {
            Db.Reset(Schemes);

            DataMember[] members = new SchemeSuccessNFailureBL(Db.DataLib).ProcessData(Quarter()).Cast<DataMember>().ToArray();

            // All tables travel in the first member's DataSet. The two subreport members come
            // after it, failure before success.
            Assert.Equal(new[] { "MainReport", "SubRepo_SchemeFailure", "SubRepo_SchemeSuccess" }, members.Select(m => m.ReportName));
            Assert.Equal(new[] { ReportObjectType.WebReport, ReportObjectType.SubReport, ReportObjectType.SubReport }, members.Select(m => m.ReportObjectType));
            DataSet dataSet = members[0].DataSource;
            Assert.Equal("RESchemeSuccessNFailureDataset", dataSet.DataSetName);
            DataTable success = dataSet.Tables["RESchemSuccessTable"];
            Assert.Equal(new object[] { 1, 2, 2 }, Db.Column(success, "IncePayaID"));
            Assert.Equal(new object[] { 1, 1, 2 }, Db.Column(success, "SaleChanID"));
            Assert.Equal(new object[] { 6, 21000, 500 }, Db.Column(success, "BusinessDone"));
            // Cash rewards are shown as Rs. plus the amount, 700 here. Rewards in kind show the
            // gift, or an empty string when the business is under the first slab.
            Assert.Equal(new object[] { "Rs.700", "Pen", "" }, Db.Column(success, "RewaQualKind"));
            Assert.Equal(new object[] { 2, 1, 2 }, Db.Column(success, "RewaLeve"));
            DataRow failure = Assert.Single(dataSet.Tables["RESchemFailureTable"].Rows.Cast<DataRow>());
            // The only failure is channel 2 in scheme 1, whose 500 fell under the 1000 minimum,
            // leaving zero business and no reward.
            Assert.Equal(new object[] { 1, 2, 0, 0m }, new[] { failure["IncePayaID"], failure["SaleChanID"], failure["BusinessDone"], failure["RewaQual"] });
        }

        /// <summary>
        /// Channel 1 alone is eligible; its 6 applications mobilised 21000 and fall in the middle
        /// slab (count 4 to 8, or amount 10000 to 30000) at 10, 20, 30 rupees or percent.
        /// </summary>
        [Theory]
        [InlineData(1, 1, 1, 120)]   // 6 x 20
        [InlineData(1, 1, 2, 4200)]  // 21000 x 20%
        [InlineData(1, 2, 1, 80)]    // 4 x 10 + 2 x 20
        [InlineData(1, 2, 2, 3100)]  // applications 1-4 (11000) x 10% + 5-6 (10000) x 20%
        [InlineData(2, 1, 1, 20)]    // the slab's 20
        [InlineData(2, 1, 2, 4200)]  // 21000 x 20%
        [InlineData(2, 2, 1, 30)]    // 10 + 20
        [InlineData(2, 2, 2, 3200)]  // 10000 x 10% + 11000 x 20%
        public void BLCommonCashRewardFollowsBasisCalcOnAndUnit(int basis, int calcOn, int unit, double reward)
        {
            // The slab tops are chosen so that channel 1 lands in the middle slab on either basis:
            // 6 applications between 4 and 8, or 21000 between 10000 and 30000.
            string top1 = basis == 1 ? "4" : "10000", top2 = basis == 1 ? "8" : "30000";
            Db.Reset(Channels + $@"
                INSERT INTO IncentivePayable VALUES (9, 1, 'Cash', '2024-01-01', '2024-03-31', {basis}, 1, {unit}, {calcOn}, NULL, NULL);
                INSERT INTO IncentivePayableSlab VALUES (9, 0, {top1}, 10, NULL), (9, {top1}, {top2}, 20, NULL), (9, {top2}, NULL, 30, NULL);
                INSERT INTO IncentivePayableChannel VALUES (9, 1);");

            // Only channel 1 is linked to scheme 9, so each report yields a single row.
            DataRow payable = Assert.Single(Db.Single(new IncentiveCompPayablesBL(Db.DataLib).ProcessData(
                Quarter("IncludeInactiveSalesChannel", true))).DataSource.Tables[0].Rows.Cast<DataRow>());
            DataRow success = Assert.Single(new SchemeSuccessNFailureBL(Db.DataLib).ProcessData(Quarter())
                .Cast<DataMember>().First().DataSource.Tables["RESchemSuccessTable"].Rows.Cast<DataRow>());

            // Both reports must give the same reward for channel 1, because both apply the same
            // reward rules to the same scheme.
            Assert.Equal(new object[] { 1, (decimal)reward, 1, (decimal)reward },
                new[] { payable["SaleChanID"], payable["RewaQual"], success["SaleChanID"], success["RewaQual"] });
        }
    }
}
