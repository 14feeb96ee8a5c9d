-- BrokerChange: the folios of distributor @DistID's investors whose broker changed from
-- @StartDate to @EndDate, with the old and the new broker code.
--@ main REBrokerChangeTable
SELECT g.GrouName AS "GrouName", m.MembName AS "MembName", f.FoliNumb AS "FoliNumb",
       a.AMCName AS "AMCName", b.ChanDate AS "ChanDate", b.OldBrokCode AS "OldBrokCode",
       b.NewBrokCode AS "NewBrokCode"
FROM BrokerChange b
JOIN Folio f ON f.FoliID = b.FoliID
JOIN Member m ON m.MembID = f.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
JOIN AMC a ON a.AMCID = f.AMCID
WHERE g.DistID = @DistID::int
  AND b.ChanDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY b.ChanDate, b.FoliID;
