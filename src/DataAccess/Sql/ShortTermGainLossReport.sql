-- ShortTermGainLossReport: ShortTermGainLossDAL picks the query by the parameters present. main
-- (DistID, StartDate, EndDate): distributor @DistID's investors' outflows in the period, loaded or
-- not, by member, folio and date, and each investor's turnover in the period; purchases (FolioID,
-- and StartDate kept from the main call): the folio's purchase lots, adjUnits the units that the
-- outflows dated before StartDate (without one, every outflow) took from them first in first out,
-- SIPRegiDate the registration date of a SIP instalment's SIP; load (FundID, DayDiff, RedeemDate,
-- PurcDate): the fund's exit load in force on PurcDate for a holding of DayDiff days, and its NAV
-- on RedeemDate; summary (ChkTranLoad 0, DistID, StartDate, EndDate): main's outflows that bore an
-- exit load, totalled by folio, fund and date.
--@ main MainShortTermGainLossTable
SELECT v.MembID AS "MembID", v.MembInde AS "MembInde", v.AMCShorName AS "AMCShorName",
       v.FundShorName AS "FundShorName", v.ShorName AS "ShorName", v.GrouID AS "GrouID",
       v.GrouCode AS "GrouCode", v.GrouName AS "GrouName", v.FoliID AS "FoliID", v.FoliNumb AS "FoliNumb",
       v.FundID AS "FundID", v.FundName AS "Fund", fu.FundCateID AS "FundCateID", v.TranID AS "TranID",
       v.TranDate AS "RedemDate", v.Units AS "RedemUnits", v.Amount AS "RedemAmount", v.NAV AS "SaleRate",
       t.TranLoadAmou AS "TranLoadAmou", t.STT AS "STT", NULL::int AS "OldFundID",
       NULL::date AS "PurcDate", NULL::numeric AS "PurcUnit", NULL::numeric AS "Amount", NULL::int AS "Days",
       (SELECT SUM(p.Amount) / NULLIF(SUM(p.Units), 0) FROM TransactionView p
        WHERE p.FoliID = v.FoliID AND p.FundID = v.FundID AND p.UnitSign = 1 AND p.TranDate <= v.TranDate) AS "PurcRate",
       NULL::numeric AS "LongTerm", NULL::numeric AS "ShortTerm",
       (SELECT concat_ws('-', AreaCode, TeleNo) FROM Telephone
        WHERE AddrID = v.AddrID AND ID = 'R' ORDER BY IsDefault DESC, TeleNo LIMIT 1) AS "landLine",
       (SELECT TeleNo FROM Telephone
        WHERE AddrID = v.AddrID AND ID = 'C' ORDER BY IsDefault DESC, TeleNo LIMIT 1) AS "Mobile",
       concat_ws(', ', a.Addr1, a.Addr2, a.Addr3, a.Addr4) AS "ConsAddr", a.EmaiID AS "BusiEmai",
       sc.ChanCode AS "SubCode", sc.ChanName AS "SubName", 0 AS "LoadFlag"
FROM TransactionView v
JOIN Transactions t ON t.TranID = v.TranID
JOIN Fund fu ON fu.FundID = v.FundID
LEFT JOIN Address a ON a.AddrID = v.AddrID
LEFT JOIN SalesChannel sc ON sc.SaleChanID = v.SaleChanID
WHERE v.DistID = @DistID::int
  AND v.UnitSign = -1
  AND v.TranDate BETWEEN @StartDate::date AND @EndDate::date
  AND v.IsReve = 0
ORDER BY v.MembID, v.FoliID, v.TranDate, v.TranID;
--@ main TurnOverRatio
SELECT v.MembID AS "MembID", v.MembName AS "MembName",
       COALESCE(SUM(v.Amount) FILTER (WHERE v.UnitSign = 1), 0) AS "PurcAmount",
       COALESCE(SUM(v.Amount) FILTER (WHERE v.UnitSign = -1), 0) AS "RedemAmount",
       ROUND(SUM(v.Amount) FILTER (WHERE v.UnitSign = -1)
             / NULLIF(SUM(v.Amount) FILTER (WHERE v.UnitSign = 1), 0), 4) AS "TurnOverRatio"
FROM TransactionView v
WHERE v.DistID = @DistID::int
  AND v.TranDate BETWEEN @StartDate::date AND @EndDate::date
  AND v.UnitSign <> 0
GROUP BY v.MembID, v.MembName
ORDER BY v.MembID;
--@ purchases TotalInwardTable
SELECT v.TranID AS "TranID", v.FoliID AS "FoliID", v.FundID AS "FundID", v.TranDate AS "TranDate",
       v.Units AS "Units", COALESCE(v.NAV, v.Amount / v.Units) AS "PurcRate",
       LEAST(v.Units, GREATEST(0, COALESCE(o.Units, 0)
             - SUM(v.Units) OVER (PARTITION BY v.FundID ORDER BY v.TranDate, v.TranID) + v.Units)) AS "adjUnits",
       sr.RegiDate AS "SIPRegiDate", NULL::int AS "OldFundID"
FROM TransactionView v
LEFT JOIN SIPRegistration sr ON sr.SIPID = v.SystID AND v.TranTypeID = 3
LEFT JOIN LATERAL (SELECT SUM(x.Units) AS Units FROM TransactionView x
                   WHERE x.FoliID = v.FoliID AND x.FundID = v.FundID AND x.UnitSign = -1 AND x.IsReve = 0
                     AND x.TranDate < COALESCE(@StartDate::date, 'infinity')) o ON true
WHERE v.FoliID = @FolioID::int
  AND v.UnitSign = 1
  AND v.IsReve = 0
ORDER BY v.FundID, v.TranDate, v.TranID;
--@ load LoadData
SELECT el.Load AS "Load", el.ExemPerc AS "ExemPerc",
       (SELECT n.NAV FROM DailyNAV n
        WHERE n.FundID = el.FundID AND n.NAVDate <= @RedeemDate::date ORDER BY n.NAVDate DESC LIMIT 1) AS "SaleRate"
FROM ExitLoad el
WHERE el.FundID = @FundID::int
  AND @DayDiff::int BETWEEN el.DaysFrom AND el.DaysTo
  AND el.WEFDate = (SELECT MAX(e.WEFDate) FROM ExitLoad e WHERE e.FundID = el.FundID AND e.WEFDate <= @PurcDate::date)
ORDER BY el.DaysFrom;
--@ summary ShortTermGainLossSummary
SELECT v.FoliID AS "FoliID", v.FundID AS "FundID", v.GrouName AS "GrouName", v.MembName AS "MembName",
       v.FoliNumb AS "FoliNumb", v.FundName AS "Fund", v.TranDate AS "Redemption Date",
       COALESCE(n.NAV, SUM(v.Amount) / SUM(v.Units)) AS "Sell NAV",
       SUM(v.Units) AS "Units", SUM(v.Amount) AS "Amount"
FROM TransactionView v
JOIN Transactions t ON t.TranID = v.TranID
LEFT JOIN LATERAL (SELECT d.NAV FROM DailyNAV d
                   WHERE d.FundID = v.FundID AND d.NAVDate <= v.TranDate ORDER BY d.NAVDate DESC LIMIT 1) n ON true
WHERE v.DistID = @DistID::int
  AND v.UnitSign = -1
  AND v.TranDate BETWEEN @StartDate::date AND @EndDate::date
  AND t.TranLoadAmou > 0
  AND v.IsReve = 0
GROUP BY v.MembID, v.FoliID, v.FundID, v.GrouName, v.MembName, v.FoliNumb, v.FundName, v.TranDate, n.NAV
ORDER BY v.MembID, v.FoliID, v.FundID, v.TranDate;
