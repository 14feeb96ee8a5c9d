-- ActiveSTP: the STPs of distributor @DistID's investors running on @EndDate.
--@ main ActiveSTPTable
SELECT STPID AS "STPID", GrouName AS "GrouName", MembName AS "MembName", FoliNumb AS "FoliNumb",
       AMCName AS "AMCName", FromFundName AS "FromFund", ToFundName AS "ToFund", Amount AS "Amount",
       Frequency AS "Frequency", StarDate AS "StarDate", EndDate AS "EndDate"
FROM STPView
WHERE DistID = @DistID::int
  AND @EndDate::date BETWEEN StarDate AND EndDate
ORDER BY GrouName, MembName, STPID;
