-- EXCEPTIONREPORT: the transactions that move units (a dividend payout moves none) of
-- distributor @DistID's investors dated @StartDate to @EndDate whose amount differs by more than
-- one rupee from units x the fund's NAV of that date (its latest NAV on or before it), with both
-- figures.
--@ main REExceptionTable
SELECT v.GrouName AS "GrouName", v.MembName AS "MembName", v.FoliNumb AS "FoliNumb",
       v.AMCName AS "AMCName", v.FundName AS "FundName", v.TranDate AS "TranDate",
       v.TranType AS "TranType", v.Units AS "Units", n.NAV AS "NAV", v.Amount AS "Amount",
       v.Units * n.NAV AS "CalcAmount"
FROM TransactionView v
CROSS JOIN LATERAL (SELECT NAV FROM DailyNAV d
                    WHERE d.FundID = v.FundID AND d.NAVDate <= v.TranDate
                    ORDER BY d.NAVDate DESC LIMIT 1) n
WHERE v.DistID = @DistID::int
  AND v.TranDate BETWEEN @StartDate::date AND @EndDate::date
  AND v.UnitSign <> 0
  AND ABS(v.Amount - v.Units * n.NAV) > 1
ORDER BY v.TranDate, v.TranID;
