-- BrokerChange: the folios of distributor @DistID's investors whose broker changed from
-- @StartDate to @EndDate, with the old and the new broker code.
--@ main REBrokerChangeTable
SELECT f.GrouName AS "GrouName", f.MembName AS "MembName", f.FoliNumb AS "FoliNumb",
       a.AMCName AS "AMCName", b.ChanDate AS "ChanDate", b.OldBrokCode AS "OldBrokCode",
       b.NewBrokCode AS "NewBrokCode"
FROM BrokerChange b
JOIN FolioView f ON f.FoliID = b.FoliID
JOIN AMC a ON a.AMCID = f.AMCID
WHERE f.DistID = @DistID::int
  AND b.ChanDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY b.ChanDate, b.FoliID;
