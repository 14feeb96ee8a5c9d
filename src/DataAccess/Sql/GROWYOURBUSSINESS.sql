-- GROWYOURBUSSINESS: distributor @DistID's investors with their holding value as on @EndDate
-- (latest NAV on or before it) and the date of their last transaction, least recent first.
--@ main GrowYourBusinessTable
SELECT h.GrouName AS "GrouName", h.MembName AS "MembName",
       SUM(h.Units * n.NAV) AS "CurrentValue", MAX(h.LastTranDate) AS "LastTranDate"
FROM (SELECT GrouCode, GrouName, MembID, MembInde, MembName, FundID,
             SUM(Units * UnitSign) AS Units, MAX(TranDate) AS LastTranDate
      FROM TransactionView
      WHERE DistID = @DistID::int
        AND TranDate <= @EndDate::date
      GROUP BY GrouCode, GrouName, MembID, MembInde, MembName, FundID) h
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV d
                   WHERE d.FundID = h.FundID AND d.NAVDate <= @EndDate::date
                   ORDER BY d.NAVDate DESC LIMIT 1) n ON true
GROUP BY h.GrouCode, h.GrouName, h.MembID, h.MembInde, h.MembName
ORDER BY MAX(h.LastTranDate), h.GrouCode, h.MembInde, h.MembID;
