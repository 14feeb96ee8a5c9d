-- RESIP: the SIPs of distributor @DistID's investors ending @StartDate to @EndDate, with what their
-- folio and fund took in by SIP (type 3) over the SIP (CreditAmount), paid out from its start to
-- @EndDate (DebitAmount) and was worth then at the latest NAV ("NA" without one). Also getCalValue.
--@ GetMainReportData sipExpiryTable
SELECT s.SIPID AS "SIPID", s.GrouName AS "GrouName", s.MembName AS "MembName",
       s.FoliNumb AS "FoliNumb", s.AMCName AS "AMCName", s.FundName AS "FundName",
       s.Amount AS "SIPAmount", s.Frequency AS "Frequency", s.StarDate AS "StarDate",
       s.EndDate AS "EndDate", c.CreditAmount AS "CreditAmount", c.DebitAmount AS "DebitAmount",
       COALESCE(round(c.Units * n.NAV, 2)::text, 'NA') AS "MarketValue", n.NAVDate AS "NAVDate",
       3 AS "TranTypeID", s.AMCID AS "AMCID", s.FoliID AS "FoliID", s.FundID AS "FundID"
FROM SIPView s
CROSS JOIN LATERAL (
    SELECT SUM(t.Amount) FILTER (WHERE t.TranTypeID = 3 AND t.TranDate BETWEEN s.StarDate AND s.EndDate) AS CreditAmount,
           SUM(t.Amount) FILTER (WHERE t.UnitSign = -1 AND t.TranDate >= s.StarDate) AS DebitAmount,
           COALESCE(SUM(t.Units * t.UnitSign), 0) AS Units
    FROM TransactionView t
    WHERE t.FoliID = s.FoliID AND t.FundID = s.FundID AND t.TranDate <= @EndDate::date) c
LEFT JOIN LATERAL (
    SELECT d.NAVDate, d.NAV FROM DailyNAV d
    WHERE d.FundID = s.FundID AND d.NAVDate <= @EndDate::date
    ORDER BY d.NAVDate DESC LIMIT 1) n ON true
WHERE s.DistID = @DistID::int
  AND s.EndDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY s.EndDate, s.GrouCode, s.MembInde, s.SIPID;
