-- TransHistoryDAL: every transaction of distributor @DistID's investors dated @StartDate to
-- @EndDate, in date order.
--@ main RETransHistoryTable
SELECT GrouName AS "GrouName", MembName AS "MembName", FoliNumb AS "FoliNumb",
       AMCName AS "AMCName", FundName AS "FundName", TranDate AS "TranDate",
       TranType AS "TranType", Units AS "Units", NAV AS "NAV", Amount AS "Amount"
FROM TransactionView
WHERE DistID = @DistID::int
  AND TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY TranDate, TranID;
