-- STPExpiry: the STPs of distributor @DistID's investors ending @StartDate to @EndDate.
--@ main RESTPExpiryTable
SELECT STPID AS "STPID", GrouName AS "GrouName", MembName AS "MembName", FoliNumb AS "FoliNumb",
       AMCName AS "AMCName", FromFundName AS "FromFund", ToFundName AS "ToFund", Amount AS "Amount",
       Frequency AS "Frequency", StarDate AS "StarDate", EndDate AS "EndDate"
FROM STPView
WHERE DistID = @DistID::int
  AND EndDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY EndDate, GrouName, MembName, STPID;
