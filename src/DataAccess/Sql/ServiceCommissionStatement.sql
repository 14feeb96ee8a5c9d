-- ServiceCommissionStatement: the commission receipts (upfront and trail) from AMCs to distributor
-- @DistID dated @StartDate to @EndDate, the lines behind the service commission invoice.
--@ main ServiceCommStmt
SELECT AMCName AS "AMCName", CommType AS "CommType", RecDate AS "RecDate", FundName AS "FundName",
       FoliNumb AS "FoliNumb", MembName AS "MembName", Amount AS "Amount"
FROM CommissionReceiptView
WHERE DistID = @DistID::int AND RecDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY AMCName, CommType DESC, RecDate, FoliNumb, Amount;
