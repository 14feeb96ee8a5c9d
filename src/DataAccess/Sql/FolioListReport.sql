-- FolioListReport: the folios of distributor @DistID's investors.
--@ main FolioListDataTable
SELECT f.GrouCode AS "GrouCode", f.GrouName AS "GrouName", f.MembName AS "MembName",
       a.AMCName AS "AMCName", f.FoliNumb AS "FoliNumb"
FROM FolioView f
JOIN AMC a ON a.AMCID = f.AMCID
WHERE f.DistID = @DistID::int
ORDER BY f.GrouCode, f.MembInde, f.MembID, a.AMCName, f.FoliNumb, f.FoliID;
