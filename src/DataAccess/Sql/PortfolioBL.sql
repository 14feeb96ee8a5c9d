-- PortfolioBL: the holdings of distributor @DistID's investors as on @EndDate, per investor, folio
-- and fund: units, cost (net amount invested), latest NAV on or before @EndDate, current value.
--@ main REPortfolioTable
SELECT h.GrouName AS "GrouName", h.MembName AS "MembName", h.FoliNumb AS "FoliNumb",
       h.AMCName AS "AMCName", h.FundName AS "FundName", h.Units AS "Units", h.Cost AS "Cost",
       n.NAV AS "NAV", h.Units * n.NAV AS "CurrentValue"
FROM (SELECT GrouCode, GrouName, MembInde, MembName, FoliID, FoliNumb, AMCName, FundID, FundName,
             SUM(Units * UnitSign) AS Units, SUM(Amount * UnitSign) AS Cost
      FROM TransactionView
      WHERE DistID = @DistID::int
        AND TranDate <= @EndDate::date
      GROUP BY GrouCode, GrouName, MembInde, MembName, FoliID, FoliNumb, AMCName, FundID, FundName
      HAVING SUM(Units * UnitSign) <> 0) h
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV d
                   WHERE d.FundID = h.FundID AND d.NAVDate <= @EndDate::date
                   ORDER BY d.NAVDate DESC LIMIT 1) n ON true
ORDER BY h.GrouCode, h.MembInde, h.FoliNumb, h.FoliID, h.FundName, h.FundID;
