-- FundMaturity: holdings of distributor @DistID's investors in funds maturing from @StartDate to
-- @EndDate: units held before the maturity date, valued at the latest NAV on or before it.
--@ GetMainReportData FundMaturityTable
SELECT h.GrouName AS "GrouName", h.MembName AS "MembName", h.FoliNumb AS "FoliNumb",
       h.AMCName AS "AMCName", h.FundName AS "FundName", h.MatuDate AS "MatuDate",
       h.Units AS "Units", n.NAV AS "NAV", h.Units * n.NAV AS "MaturityValue"
FROM (SELECT t.GrouCode, t.GrouName, t.MembInde, t.MembName, t.FoliID, t.FoliNumb, t.AMCName,
             t.FundID, t.FundName, f.MatuDate, SUM(t.Units * t.UnitSign) AS Units
      FROM TransactionView t
      JOIN Fund f ON f.FundID = t.FundID
      WHERE t.DistID = @DistID::int
        AND f.MatuDate BETWEEN @StartDate::date AND @EndDate::date
        AND t.TranDate < f.MatuDate
      GROUP BY t.GrouCode, t.GrouName, t.MembInde, t.MembName, t.FoliID, t.FoliNumb, t.AMCName,
               t.FundID, t.FundName, f.MatuDate
      HAVING SUM(t.Units * t.UnitSign) <> 0) h
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV d
                   WHERE d.FundID = h.FundID AND d.NAVDate <= h.MatuDate
                   ORDER BY d.NAVDate DESC LIMIT 1) n ON true
ORDER BY h.MatuDate, h.GrouCode, h.MembInde, h.FoliNumb, h.FoliID, h.FundName, h.FundID;
