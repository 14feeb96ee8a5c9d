-- RedemptionBL: the redemptions of distributor @DistID's investors dated @StartDate to @EndDate.
--@ main RERedemptionTable
SELECT GrouName AS "GrouName", MembName AS "MembName", FoliNumb AS "FoliNumb",
       AMCName AS "AMCName", FundName AS "FundName", TranDate AS "TranDate",
       TranType AS "TranType", Units AS "Units", NAV AS "NAV", Amount AS "Amount"
FROM TransactionView
WHERE DistID = @DistID::int
  AND TranTypeID = 2
  AND TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY TranDate, TranID;
