-- ReversalTransaction: the transactions of distributor @DistID's investors reversed from
-- @StartDate to @EndDate (ReveDate), with the reversed transaction's date and figures.
--@ main REReversalTransactionTable
SELECT o.GrouName AS "GrouName", o.MembName AS "MembName", o.FoliNumb AS "FoliNumb",
       o.AMCName AS "AMCName", o.FundName AS "FundName", o.TranDate AS "TranDate",
       r.TranDate AS "ReveDate", o.TranType AS "TranType", o.Units AS "Units",
       o.NAV AS "NAV", o.Amount AS "Amount"
FROM Transactions r
JOIN TransactionView o ON o.TranID = r.ReveTranID
WHERE o.DistID = @DistID::int
  AND r.TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY r.TranDate, r.TranID;
