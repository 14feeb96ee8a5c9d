using System.Data;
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

            Assert.Empty(new PurchaseBL(Db.DataLib).ProcessData(
                Db.Params("DistID", 1, "StartDate", "2024-01-01", "EndDate", "2024-03-31")));
        }
    }
}
