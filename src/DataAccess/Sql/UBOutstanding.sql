-- UBOutstanding: the upfront brokerage due on distributor @DistID's purchases and SIP instalments
-- dated @StartDate to @EndDate that the AMC has not paid in full by @EndDate (Status N or S).
--@ main UBOutstandingDataSet
SELECT AMCName AS "AMCName", FundName AS "FundName", MembName AS "MembName", FoliNumb AS "FoliNumb",
       TranDate AS "TranDate", Amount AS "Amount", CalcOn AS "CalcOn", BrokRate AS "BrokRate",
       Brokerage AS "Brokerage", Received AS "Received", Brokerage - Received AS "Outstanding",
       CASE WHEN Received = 0 THEN 'N' ELSE 'S' END AS "Status"
FROM (SELECT u.*, COALESCE((SELECT SUM(Amount) FROM UBReceipt
                            WHERE TranID = u.TranID AND RecDate <= @EndDate::date), 0) AS Received
      FROM UpfrontBrokerageView u
      WHERE u.DistID = @DistID::int AND u.TranDate BETWEEN @StartDate::date AND @EndDate::date
        AND u.IsReve = 0) o
WHERE Received < Brokerage
ORDER BY AMCName, TranDate, TranID;
