-- TrailPayableStatementDAL: each folio, fund and sales channel that brought some of its units, held
-- between @startDate and @endDate, with the columns the class fills; sub-queries as it calls them.
--@ main RETrailPayableTable
SELECT h.*, c.SaleChanID AS "SaleChanID", s.ChanName AS "ChanName", s.ChanShorName AS "ChanShorName",
       n.NAV AS "NAV", NULL::date AS "TranDate", NULL::numeric AS "TrailUnit", NULL::int AS "TrailFor",
       NULL::int AS "UnitsAgeDays", NULL::numeric AS "CommRate", NULL::numeric AS "CommAmount"
FROM (SELECT FundID AS "FundId", FoliID AS "FoliID", AMCID AS "AMCId", FoliNumb AS "FoliNumb",
             AMCName AS "AMCName", FundName AS "FundName", MembName AS "Investor",
             SUM(Units * UnitSign) AS "Units"
      FROM TrailTransactionView
      WHERE TranDate <= @endDate::date
      GROUP BY FundID, FoliID, AMCID, FoliNumb, AMCName, FundName, MembName
      HAVING MAX(TranDate) >= @startDate::date
          OR SUM(Units * UnitSign) FILTER (WHERE TranDate < @startDate::date) <> 0) h
JOIN LATERAL (SELECT DISTINCT SaleChanID FROM TrailTransactionView
              WHERE FoliID = h."FoliID" AND FundID = h."FundId" AND UnitSign = 1
                AND SaleChanID IS NOT NULL AND TranDate <= @endDate::date) c ON true
JOIN SalesChannel s ON s.SaleChanID = c.SaleChanID
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV WHERE FundID = h."FundId" AND NAVDate <= @endDate::date
                   ORDER BY NAVDate DESC LIMIT 1) n ON true
ORDER BY h."AMCName", h."FundName", h."FundId", h."FoliNumb", h."FoliID", s.ChanName, c.SaleChanID;

--@ GetDailyNAV DailyNAVTable
SELECT NAVDate AS "NAVDate", NAV AS "NAV", NULL::numeric AS "CNAV"
FROM DailyNAV
WHERE FundID = @fundID::int AND NAVDate <= @endDate::date
  AND NAVDate >= (SELECT COALESCE(MAX(NAVDate), @startDate::date) FROM DailyNAV
                  WHERE FundID = @fundID::int AND NAVDate < @startDate::date)
ORDER BY NAVDate;

--@ GetInwardOutwardData InwardTable
SELECT TranID AS "SrNo", TranTypeID AS "TranTypeId", TranDate AS "TranDate", SaleChanID AS "SaleChanId",
       ChanName AS "SaleChanName", Units AS "Units", 0::numeric AS "AdjUnits", 0::numeric AS "TranAdjUnits",
       FundID AS "FundID", AMCID AS "AMCID"
FROM TrailTransactionView
WHERE FoliID = @foliId::int AND FundID = @fundId::int AND UnitSign = 1 AND TranDate < @startDate::date
ORDER BY TranDate, TranID;

--@ GetInwardOutwardData OutwardTable
SELECT Units AS "Units", TranDate AS "TranDate"
FROM TrailTransactionView
WHERE FoliID = @foliId::int AND FundID = @fundId::int AND UnitSign = -1 AND TranDate < @startDate::date
ORDER BY TranDate, TranID;

--@ GetInwardOutwardData TransactionTable
SELECT TranID AS "SrNo", TranTypeID AS "TranTypeId", TranDate AS "TranDate", SaleChanID AS "SaleChanId",
       ChanName AS "SaleChanName", Units AS "Units", 0::numeric AS "AdjUnits", 0::numeric AS "TranAdjUnits",
       FundID AS "FundID", AMCID AS "AMCID"
FROM TrailTransactionView
WHERE FoliID = @foliId::int AND FundID = @fundId::int AND UnitSign = 1
  AND TranDate BETWEEN @startDate::date AND @endDate::date
ORDER BY TranDate, TranID;

--@ GetInwardOutwardData SummaryTable
SELECT Units AS "Units", TranDate AS "TranDate"
FROM TrailTransactionView
WHERE FoliID = @foliId::int AND FundID = @fundId::int AND UnitSign = -1
  AND TranDate BETWEEN @startDate::date AND @endDate::date
ORDER BY TranDate, TranID;

--@ GetCommissionRate CommissionRateTable
SELECT BrokRate AS "BrokRate"
FROM TrailPayRate
WHERE FundID = @fundId::int AND SaleChanID = @saleChanID::int
  AND @unitDays::int BETWEEN FromDays AND ToDays AND EffeDate <= @tranDate::date
ORDER BY EffeDate DESC, FromDays DESC
LIMIT 1;
