-- RE_TRAIL_COMMISSION: each folio and fund held between @startDate and @endDate, who pays its trail
-- (offerer 1 the AMC, 2 a principal broker) and the columns the class fills; sub-queries as it calls them.
--@ main RETrailCommissionTable
SELECT h.*, n.NAV AS "NAV", NULL::text AS "DistName", NULL::text AS "ARN", NULL::date AS "TranDate",
       NULL::numeric AS "TrailUnit", NULL::int AS "TrailFor", NULL::int AS "UnitsAgeDays",
       NULL::numeric AS "CommRate", NULL::numeric AS "CommAmount"
FROM (SELECT FundID AS "FundId", FoliID AS "FoliID", AMCID AS "AMCId",
             CASE WHEN MAX(BrokFromID) IS NULL THEN 1 ELSE 2 END AS "offerer",
             COALESCE(MAX(BrokFromID), AMCID) AS "OffeId", FoliNumb AS "FoliNumb",
             FoliNumb AS "FolioNumb", AMCName AS "AMCName", FundName AS "FundName",
             FundShorName AS "FundNames", ShorName AS "MembShorName", MembName AS "InvestorL",
             MembID AS "MembID", SUM(Units * UnitSign) AS "Units"
      FROM TrailTransactionView
      WHERE TranDate <= @endDate::date
      GROUP BY FundID, FoliID, AMCID, FoliNumb, AMCName, FundName, FundShorName, ShorName, MembName, MembID
      HAVING MAX(TranDate) >= @startDate::date
          OR SUM(Units * UnitSign) FILTER (WHERE TranDate < @startDate::date) <> 0) h
LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV WHERE FundID = h."FundId" AND NAVDate <= @endDate::date
                   ORDER BY NAVDate DESC LIMIT 1) n ON true
ORDER BY h."AMCName", h."FundName", h."FundId", h."FoliNumb", h."FoliID";

--@ GetDailyNAV DailyNAVTable
SELECT NAVDate AS "NAVDate", NAV AS "NAV", NULL::numeric AS "CNAV"
FROM DailyNAV
WHERE FundID = @fundID::int AND NAVDate <= @endDate::date
  AND NAVDate >= (SELECT COALESCE(MAX(NAVDate), @startDate::date) FROM DailyNAV
                  WHERE FundID = @fundID::int AND NAVDate < @startDate::date)
ORDER BY NAVDate;

--@ GetInwardOutwardData InwardTable
SELECT TranID AS "SrNo", TranTypeID AS "TranTypeId", TranDate AS "TranDate", DistID AS "DistId",
       DistName AS "DistName", ARN AS "ARN", BranID AS "BranId", SaleChanID AS "SaleChanId",
       BrokFromID AS "BrokFromId", Units AS "Units", 0::numeric AS "AdjUnits", 0::numeric AS "TranAdjUnits"
FROM TrailTransactionView
WHERE FoliID = @foliId::int AND FundID = @fundId::int AND UnitSign = 1 AND TranDate < @startDate::date
ORDER BY TranDate, TranID;

--@ GetInwardOutwardData OutwardTable
SELECT Units AS "Units", TranDate AS "TranDate"
FROM TrailTransactionView
WHERE FoliID = @foliId::int AND FundID = @fundId::int AND UnitSign = -1 AND TranDate < @startDate::date
ORDER BY TranDate, TranID;

--@ GetInwardOutwardData PeriodInwardTable
SELECT TranID AS "SrNo", TranTypeID AS "TranTypeId", TranDate AS "TranDate", DistID AS "DistId",
       DistName AS "DistName", ARN AS "ARN", BranID AS "BranId", SaleChanID AS "SaleChanId",
       BrokFromID AS "BrokFromId", Units AS "Units", 0::numeric AS "AdjUnits", 0::numeric AS "TranAdjUnits"
FROM TrailTransactionView
WHERE FoliID = @foliId::int AND FundID = @fundId::int AND UnitSign = 1
  AND TranDate BETWEEN @startDate::date AND @endDate::date
ORDER BY TranDate, TranID;

--@ GetInwardOutwardData RedemptionTable
SELECT Units AS "Units", TranDate AS "TranDate"
FROM TrailTransactionView
WHERE FoliID = @foliId::int AND FundID = @fundId::int AND UnitSign = -1
  AND TranDate BETWEEN @startDate::date AND @endDate::date
ORDER BY TranDate, TranID;

--@ GetCommissionRate CommissionRateTable
SELECT BrokRate AS "BrokRate"
FROM TrailRate
WHERE FundID = @fundId::int AND Offerer = @offerer::int AND OffeID = @offeID::int
  AND @unitDays::int BETWEEN FromDays AND ToDays AND EffeDate <= @tranDate::date
ORDER BY EffeDate DESC, FromDays DESC
LIMIT 1;
