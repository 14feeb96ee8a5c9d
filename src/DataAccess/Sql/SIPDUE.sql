-- SIPDUE: each instalment of the SIPs of distributor @DistID's investors falling due @StartDate to
-- @EndDate. The class also reads IsCRM, IsPDFOrExcel and isInvestorWise (grouping).
--@ main RESIPDueIntimationTable
SELECT s.GrouID AS "GrouID", s.MembID AS "MembID", s.GrouCode AS "GrouCode",
       s.MembInde AS "MembInde", s.SIPID AS "SIPID", s.MembName AS "MemberName", 1 AS "Sequence",
       s.Amount AS "SIPAmount", to_char(s.StarDate, 'DD/Mon/YYYY') AS "StarDate",
       i.DueDate AS "SIPDueOn", to_char(i.DueDate, 'DD/Mon/YYYY') AS "SIPDueDate",
       s.AMCID AS "AMCID", s.AMCName AS "AMC", s.AMCName || ' - ' || s.FundName AS "AMCFundName",
       s.FoliNumb AS "FoliNumb", s.FundName AS "Fund", s.Frequency AS "Frequency"
FROM SIPInstalment i
JOIN SIPView s ON s.SIPID = i.SIPID
WHERE s.DistID = @DistID::int
  AND i.DueDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY i.DueDate, s.GrouCode, s.MembInde, s.SIPID;
