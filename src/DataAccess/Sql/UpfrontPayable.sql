-- UpfrontPayable: the upfront brokerage payable to the sales channel that brought each purchase
-- and SIP instalment of distributor @DistID's investors dated @StartDate to @EndDate.
--@ main REUpfrontBrokeragePayableTable
SELECT ChanCode AS "ChanCode", ChanName AS "ChanName", AMCName AS "AMCName", FundName AS "FundName",
       MembName AS "MembName", FoliNumb AS "FoliNumb", TranDate AS "TranDate", TranType AS "TranType",
       Amount AS "Amount", PayRate AS "BrokRate", PayBrokerage AS "Brokerage"
FROM UpfrontBrokerageView
WHERE DistID = @DistID::int AND TranDate BETWEEN @StartDate::date AND @EndDate::date
  AND SaleChanID IS NOT NULL
ORDER BY ChanName, TranDate, TranID;
