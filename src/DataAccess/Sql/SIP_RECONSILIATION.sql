-- SIP_RECONSILIATION: each SIP of distributor @DistID's investors with instalments due @StartDate
-- to @EndDate, counting those due, those received and those missed.
--@ main RESIPReconciliationTable
SELECT s.SIPID AS "SIPID", s.GrouName AS "GrouName", s.MembName AS "MembName",
       s.FoliNumb AS "FoliNumb", s.AMCName AS "AMCName", s.FundName AS "FundName",
       s.Amount AS "SIPAmount", s.Frequency AS "Frequency", s.StarDate AS "StarDate",
       s.EndDate AS "EndDate", c.DueCount AS "DueCount", c.ReceCount AS "ReceCount",
       c.DueCount - c.ReceCount AS "MissCount"
FROM (SELECT SIPID, COUNT(*)::int AS DueCount, COUNT(ReceTranID)::int AS ReceCount
      FROM SIPInstalment
      WHERE DueDate BETWEEN @StartDate::date AND @EndDate::date
      GROUP BY SIPID) c
JOIN SIPView s ON s.SIPID = c.SIPID
WHERE s.DistID = @DistID::int
ORDER BY s.GrouCode, s.MembInde, s.SIPID;
