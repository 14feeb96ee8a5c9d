-- RESIP_OUTSTANDING: the instalments of distributor @DistID's investors' SIPs due @StartDate to
-- @EndDate for which no SIP transaction was received.
--@ main RESIPOutstandingTable
SELECT s.SIPID AS "SIPID", s.GrouName AS "GrouName", s.MembName AS "MembName",
       s.FoliNumb AS "FoliNumb", s.AMCName AS "AMCName", s.FundName AS "FundName",
       s.Amount AS "SIPAmount", i.DueDate AS "DueDate"
FROM SIPInstalment i
JOIN SIPView s ON s.SIPID = i.SIPID
WHERE s.DistID = @DistID::int
  AND i.DueDate BETWEEN @StartDate::date AND @EndDate::date
  AND i.ReceTranID IS NULL
ORDER BY i.DueDate, s.GrouCode, s.MembInde, s.SIPID;
