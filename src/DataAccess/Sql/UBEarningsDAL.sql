-- UBEarningsDAL: the upfront brokerage earned on the purchases and SIP instalments of distributor
-- @DistID's investors dated @StartDate to @EndDate, and its totals by AMC (Type, orderBy: the class's).
--@ main REUBEarningsTable
SELECT AMCName AS "AMCName", FundName AS "FundName", ChanName AS "ChanName", MembName AS "MembName",
       FoliNumb AS "FoliNumb", TranDate AS "TranDate", TranType AS "TranType", Amount AS "Amount",
       CalcOn AS "CalcOn", BrokRate AS "BrokRate", Brokerage AS "Brokerage"
FROM UpfrontBrokerageView
WHERE DistID = @DistID::int AND TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY AMCName, FundName, TranDate, TranID;

--@ main REUBEarningsSummaryTable
SELECT AMCName AS "AMCName", SUM(Amount) AS "Amount", SUM(Brokerage) AS "Brokerage"
FROM UpfrontBrokerageView
WHERE DistID = @DistID::int AND TranDate BETWEEN @StartDate::date AND @EndDate::date
GROUP BY AMCID, AMCName
ORDER BY AMCName, AMCID;
