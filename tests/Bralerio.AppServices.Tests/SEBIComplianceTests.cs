using System.Data;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    /// <summary>
    /// SEBIComplianceBL on folio 1's fund 1: lots of 100 (2023-05-10) and 80 (2023-08-20) units, 30
    /// units redeemed without a load (2023-09-01), then 150 with one (2024-03-15, NAV 20); a load of
    /// 1% on holdings up to 365 days, 10% of the units exempt.
    /// </summary>
    public class SEBIComplianceTests
    {
        private const string Rows = @"
INSERT INTO ExitLoad VALUES (1, '2020-01-01', 0, 365, 1, 10);
INSERT INTO DailyNAV VALUES (1, '2024-03-15', 20);
INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount, TranLoadAmou, STT) VALUES
    (1, 1, 1, 1, '2023-05-10', 100, 10, 1000, NULL, NULL), (2, 1, 1, 1, '2023-08-20', 80, 12.5, 1000, NULL, NULL),
    (3, 1, 1, 2, '2023-09-01', 30, 11, 330, NULL, NULL), (4, 1, 1, 2, '2024-03-15', 150, 20, 3000, 30, 3);";

        /// <summary>
        /// The redemption takes the first lot's 70 units left and 80 of the second: 90% of 150, 135
        /// units, bear the load, worth 135 x 20. With 20 more redeemed with a load in 2023 and 10
        /// without one in the period before it, it takes the first lot's 40 left and 80: 108 units.
        /// A later outflow changes nothing, nor does a missing NAV.
        /// </summary>
        [Fact]
        public void SEBIComplianceBLTotalsTheLoadedUnitsOfEachRedemption()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new SEBIComplianceBL(Db.DataLib).ProcessData(
                Db.Params("DistID", 1, "StartDate", "2024-01-01", "EndDate", "2024-03-31")));

            Assert.Null(member.ReportName);
            DataRow row = Assert.Single(member.DataSource.Tables[0].Rows.Cast<DataRow>());
            Assert.Equal(135m, row["Units"]);
            Assert.Equal(2700m, row["Amount"]);
            Assert.False(member.DataSource.Tables[0].Columns.Contains("FoliID"));
            Assert.Equal(3000m, member.DataSource.Tables["TurnOverRatio"].Rows[0]["RedemAmount"]);

            Db.Exec(@"INSERT INTO Transactions (TranID, FoliID, FundID, TranTypeID, TranDate, Units, NAV, Amount, TranLoadAmou) VALUES
                (5, 1, 1, 2, '2023-12-01', 20, 15, 300, 3), (6, 1, 1, 2, '2024-01-10', 10, 16, 160, NULL),
                (7, 1, 1, 2, '2025-06-01', 10, 30, 300, NULL);");
            row = Db.Single(new SEBIComplianceBL(Db.DataLib).ProcessData(
                Db.Params("DistID", 1, "StartDate", "2024-01-01", "EndDate", "2024-03-31"))).DataSource.Tables[0].Rows[0];

            Assert.Equal(new object[] { 108m, 2160m }, new[] { row["Units"], row["Amount"] });

            // With no NAV on record the load is taken off the redemption's own NAV.
            Db.Exec("DELETE FROM DailyNAV;");
            row = Db.Single(new SEBIComplianceBL(Db.DataLib).ProcessData(
                Db.Params("DistID", 1, "StartDate", "2024-01-01", "EndDate", "2024-03-31"))).DataSource.Tables[0].Rows[0];

            Assert.Equal(new object[] { 108m, 2160m }, new[] { row["Units"], row["Amount"] });
        }

        [Fact]
        public void SEBIComplianceBLReturnsTheDataOfTwoParametersUntouched()
        {
            Db.Reset(Rows);

            DataMember member = Db.Single(new SEBIComplianceBL(Db.DataLib).ProcessData(Db.Params("FolioID", 1, "ChkTranLoad", 0)));

            DataTable table = member.DataSource.Tables[0];
            Assert.Equal("TotalInwardTable", table.TableName);
            Assert.Equal(new object[] { 100m, 80m }, Db.Column(table, "adjUnits"));
            Assert.False(table.Columns.Contains("BalUnits"));
        }
    }
}
