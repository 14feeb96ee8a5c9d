-- AUMGrowthReport: distributor @DistID's AUM (units held x latest NAV) at each month-end from
-- @StartDate to @EndDate, oldest first; no row for month-ends before any transaction.
--@ main AUMGrowthReportTable
SELECT p.Period AS "Period", SUM(h.Units * n.NAV) AS "AUM"
FROM (SELECT (m + interval '1 month - 1 day')::date AS Period
      FROM generate_series(date_trunc('month', @StartDate::date::timestamp), @EndDate::date::timestamp,
                           interval '1 month') m) p
JOIN LATERAL (SELECT FundID, SUM(Units * UnitSign) AS Units
              FROM TransactionView
              WHERE DistID = @DistID::int
                AND TranDate <= p.Period
              GROUP BY FundID) h ON true
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV d
                   WHERE d.FundID = h.FundID AND d.NAVDate <= p.Period
                   ORDER BY d.NAVDate DESC LIMIT 1) n ON true
WHERE p.Period <= @EndDate::date
GROUP BY p.Period
ORDER BY p.Period;
