-- FDRD_MATHURITIS: the fixed and recurring deposits of distributor @DistID's investors maturing
-- from @StartDate to @EndDate.
--@ main FDRDMaturityTable
SELECT g.GrouName AS "GrouName", m.MembName AS "MembName", d.DepoType AS "DepoType",
       d.CompName AS "CompName", d.DepoNumb AS "DepoNumb", d.StarDate AS "StarDate",
       d.MatuDate AS "MatuDate", d.Amount AS "Amount", d.MatuAmou AS "MatuAmou"
FROM Deposit d
JOIN Member m ON m.MembID = d.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
WHERE g.DistID = @DistID::int
  AND d.MatuDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY d.MatuDate, d.DepoID;
