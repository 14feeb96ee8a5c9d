-- AUM: assets under management of distributor @DistID's investors as on @EndDate, by AMC and
-- fund: units held times the latest NAV on or before that date.
--@ main AUMTable
SELECT h.AMCName AS "AMCName", h.FundName AS "FundName", h.Units AS "Units", n.NAV AS "NAV",
       h.Units * n.NAV AS "AUM"
FROM (SELECT AMCID, AMCName, FundID, FundName, SUM(Units * UnitSign) AS Units
      FROM TransactionView
      WHERE DistID = @DistID::int
        AND TranDate <= @EndDate::date
      GROUP BY AMCID, AMCName, FundID, FundName
      HAVING SUM(Units * UnitSign) <> 0) h
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV d
                   WHERE d.FundID = h.FundID AND d.NAVDate <= @EndDate::date
                   ORDER BY d.NAVDate DESC LIMIT 1) n ON true
ORDER BY h.AMCName, h.AMCID, h.FundName, h.FundID;
