-- RE_TRAIL_COMMISSION_EARNING: the trail AMCs paid from @StartDate to @EndDate on distributor
-- @DistID's investors, by AMC and fund (Type and orderBy pick the class's members).
--@ main RETrailCommissionEarningsTable
SELECT c.AMCName AS "AMCName", c.FundName AS "FundName", s.ChanName AS "ChanName",
       c.MembName AS "MembName", c.FoliNumb AS "FoliNumb", c.RecDate AS "RecDate", c.Amount AS "Amount"
FROM CommissionReceiptView c
LEFT JOIN SalesChannel s ON s.SaleChanID = c.SaleChanID
WHERE c.CommType = 'Trail' AND c.DistID = @DistID::int
  AND c.RecDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY c.AMCName, c.FundName, c.FoliNumb, c.RecDate, c.Amount;
