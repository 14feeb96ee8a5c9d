-- UpfrontPayableStmt: the upfront brokerage payable to sales channels on distributor @DistID's
-- purchases and SIP instalments dated @StartDate to @EndDate, 21 columns the class copies by place
-- (WithZero, OrderBy: the class's).
--@ main UBPayableStmt
SELECT TranID AS "TranID", SaleChanID AS "SaleChanID", ChanCode AS "ChanCode", ChanName AS "ChanName",
       BranName AS "BranName", AMCName AS "AMCName", FundName AS "FundName", GrouName AS "GrouName",
       MembName AS "MembName", FoliNumb AS "FoliNumb", TranDate AS "TranDate", TranType AS "TranType",
       Units AS "Units", NAV AS "NAV", Amount AS "Amount", PayRate AS "BrokRate",
       PayBrokerage AS "Brokerage", BrokRate AS "RecBrokRate", CalcOn AS "CalcOn",
       Brokerage AS "RecBrokerage", Brokerage - PayBrokerage AS "Retained"
FROM UpfrontBrokerageView
WHERE DistID = @DistID::int AND TranDate BETWEEN @StartDate::date AND @EndDate::date
  AND SaleChanID IS NOT NULL
ORDER BY ChanName, AMCName, TranDate, TranID;
