-- SWPExpiry: the SWPs of distributor @DistID's investors ending @StartDate to @EndDate.
--@ main RESWPExpiryTable
SELECT s.SWPID AS "SWPID", g.GrouName AS "GrouName", m.MembName AS "MembName",
       f.FoliNumb AS "FoliNumb", a.AMCName AS "AMCName", fu.FundName AS "FundName",
       s.Amount AS "Amount", s.Frequency AS "Frequency", s.StarDate AS "StarDate",
       s.EndDate AS "EndDate"
FROM SWPRegistration s
JOIN Folio f ON f.FoliID = s.FoliID
JOIN Member m ON m.MembID = f.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
JOIN Fund fu ON fu.FundID = s.FundID
JOIN AMC a ON a.AMCID = fu.AMCID
WHERE g.DistID = @DistID::int
  AND s.EndDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY s.EndDate, g.GrouName, m.MembName, s.SWPID;
