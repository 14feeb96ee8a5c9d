-- ProfitLossBL: per investor of distributor @DistID and fund, @StartDate to @EndDate: value at start,
-- invested (no reinvested dividends), redeemed (with dividends paid), value at end (latest NAV), gain.
--@ main REProfitLossTable
SELECT h.GrouName AS "GrouName", h.MembName AS "MembName", h.AMCName AS "AMCName",
       h.FundName AS "FundName", COALESCE(h.OpenUnits * o.NAV, 0) AS "OpeningValue",
       h.Invested AS "Invested", h.Redeemed AS "Redeemed", h.Units * c.NAV AS "CurrentValue",
       h.Units * c.NAV + h.Redeemed - h.Invested - COALESCE(h.OpenUnits * o.NAV, 0) AS "Gain"
FROM (SELECT GrouCode, GrouName, MembID, MembInde, MembName, AMCName, FundID, FundName,
             COALESCE(SUM(Units * UnitSign) FILTER (WHERE TranDate < @StartDate::date), 0) AS OpenUnits,
             SUM(Units * UnitSign) AS Units,
             COALESCE(SUM(Amount) FILTER (WHERE TranDate >= @StartDate::date
                                            AND UnitSign = 1 AND TranTypeID <> 4), 0) AS Invested,
             COALESCE(SUM(Amount) FILTER (WHERE TranDate >= @StartDate::date
                                            AND (UnitSign = -1 OR TranTypeID = 11)), 0) AS Redeemed
      FROM TransactionView
      WHERE DistID = @DistID::int
        AND TranDate <= @EndDate::date
      GROUP BY GrouCode, GrouName, MembID, MembInde, MembName, AMCName, FundID, FundName) h
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV d
                   WHERE d.FundID = h.FundID AND d.NAVDate < @StartDate::date
                   ORDER BY d.NAVDate DESC LIMIT 1) o ON true
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV d
                   WHERE d.FundID = h.FundID AND d.NAVDate <= @EndDate::date
                   ORDER BY d.NAVDate DESC LIMIT 1) c ON true
WHERE h.OpenUnits <> 0 OR h.Invested <> 0 OR h.Redeemed <> 0
ORDER BY h.GrouCode, h.MembInde, h.MembID, h.FundName, h.FundID;
