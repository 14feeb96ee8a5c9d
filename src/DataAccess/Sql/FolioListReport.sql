-- FolioListReport: the folios of distributor @DistID's investors.
--@ main FolioListDataTable
SELECT g.GrouCode AS "GrouCode", g.GrouName AS "GrouName", m.MembName AS "MembName",
       a.AMCName AS "AMCName", f.FoliNumb AS "FoliNumb"
FROM Folio f
JOIN Member m ON m.MembID = f.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
JOIN AMC a ON a.AMCID = f.AMCID
WHERE g.DistID = @DistID::int
ORDER BY g.GrouCode, m.MembInde, m.MembID, a.AMCName, f.FoliNumb, f.FoliID;
