-- SIPBusiness: per AMC, the count and the total instalment amount of the SIPs of distributor
-- @DistID's investors registered @StartDate to @EndDate.
--@ main RESIPBusinessTable
SELECT AMCID AS "AMCID", AMCName AS "AMCName", COUNT(*)::int AS "SIPCount", SUM(Amount) AS "SIPAmount"
FROM SIPView
WHERE DistID = @DistID::int
  AND RegiDate BETWEEN @StartDate::date AND @EndDate::date
GROUP BY AMCID, AMCName
ORDER BY AMCName, AMCID;
