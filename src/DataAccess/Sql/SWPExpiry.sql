-- SWPExpiry: the SWPs of distributor @DistID's investors ending @StartDate to @EndDate.
--@ main RESWPExpiryTable
SELECT s.SWPID AS "SWPID", f.GrouName AS "GrouName", f.MembName AS "MembName",
       f.FoliNumb AS "FoliNumb", a.AMCName AS "AMCName", fu.FundName AS "FundName",
       s.Amount AS "Amount", s.Frequency AS "Frequency", s.StarDate AS "StarDate",
       s.EndDate AS "EndDate"
FROM SWPRegistration s
JOIN FolioView f ON f.FoliID = s.FoliID
JOIN Fund fu ON fu.FundID = s.FundID
JOIN AMC a ON a.AMCID = fu.AMCID
WHERE f.DistID = @DistID::int
  AND s.EndDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY s.EndDate, f.GrouName, f.MembName, s.SWPID;
