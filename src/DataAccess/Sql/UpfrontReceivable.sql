-- UpfrontReceivable: the upfront brokerage receivable from the AMC on each purchase and SIP
-- instalment of distributor @DistID's investors dated @StartDate to @EndDate.
--@ main REUpfrontBrokerageReceivableTable
SELECT AMCName AS "AMCName", FundName AS "FundName", MembName AS "MembName", FoliNumb AS "FoliNumb",
       TranDate AS "TranDate", TranType AS "TranType", Units AS "Units", NAV AS "NAV",
       Amount AS "Amount", CalcOn AS "CalcOn", BrokRate AS "BrokRate", Brokerage AS "Brokerage"
FROM UpfrontBrokerageView
WHERE DistID = @DistID::int AND TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY AMCName, TranDate, TranID;
