-- RDINSTALLMENTDUE: the recurring-deposit instalments of distributor @DistID's investors falling due
-- from @StartDate to @EndDate.
--@ main RDInstallmentDueTable
SELECT g.GrouName AS "GrouName", m.MembName AS "MembName", d.CompName AS "CompName",
       d.DepoNumb AS "DepoNumb", i.DueDate AS "DueDate", d.Amount AS "Amount"
FROM RDInstallment i
JOIN Deposit d ON d.DepoID = i.DepoID
JOIN Member m ON m.MembID = d.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
WHERE g.DistID = @DistID::int
  AND i.DueDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY i.DueDate, d.DepoID;
