-- CommonLib: CommonLibBL's sub-queries on one folio and fund (FoliID, FundID): XIRRCashFlows (also
-- AMCID, TranTypeID, StartDate, EndDate, NAVDate), BalanceUnitsBeforeDividend (MembID, DiviDate)
-- and InwardOutwardTransForActiveSIP (SIPEndDate).
--@ XIRRCashFlows XIRRTable
-- The amounts paid in a folio and fund of AMC AMCID by transactions of type TranTypeID dated
-- StartDate to EndDate (reversals negative), and the amounts taken out by its unreversed
-- outflows dated StartDate to NAVDate, negative (money received).
SELECT TranDate AS "TranDate", Amount * UnitSign AS "Amount"
FROM TransactionView
WHERE AMCID = @AMCID::int
  AND FoliID = @FoliID::int
  AND FundID = @FundID::int
  AND (TranTypeID = @TranTypeID::int AND TranDate BETWEEN @StartDate::date AND @EndDate::date
       OR UnitSign = -1 AND IsReve = 0 AND TranDate BETWEEN @StartDate::date AND @NAVDate::date)
ORDER BY TranDate, TranID;
--@ BalanceUnitsBeforeDividend BalanceUnitsTable
-- The units member MembID held in the folio and fund before DiviDate.
SELECT COALESCE(SUM(Units * UnitSign), 0) AS "BalanceUnits"
FROM TransactionView
WHERE MembID = @MembID::int
  AND FoliID = @FoliID::int
  AND FundID = @FundID::int
  AND TranDate < @DiviDate::date;
--@ InwardOutwardTransForActiveSIP InwardTable
-- The unreversed transactions bringing units into the folio and fund up to SIPEndDate, oldest
-- first, each lot's units as BalanceUnits.
SELECT v.TranID AS "TranID", v.FoliID AS "FoliID", v.FundID AS "FundID", v.Units AS "BalanceUnits",
       v.TranDate AS "TranDate", v.Amount AS "Amount", v.TranTypeID AS "TranTypeID",
       t.SystID AS "SystematicID", v.NAV AS "PurchaseNAV", v.MembID AS "MembID"
FROM TransactionView v
JOIN Transactions t ON t.TranID = v.TranID
WHERE v.FoliID = @FoliID::int
  AND v.FundID = @FundID::int
  AND v.UnitSign = 1
  AND v.IsReve = 0
  AND v.TranDate <= @SIPEndDate::date
ORDER BY v.FoliID, v.FundID, v.TranDate, v.TranID;
--@ InwardOutwardTransForActiveSIP OutwardTable
-- The unreversed transactions taking units out (BalanceUnits negative) and the dividend payouts
-- (BalanceUnits 0) of the folio and fund up to SIPEndDate.
SELECT v.FoliID AS "FoliID", v.FundID AS "FundID", v.Units * v.UnitSign AS "BalanceUnits",
       v.TranTypeID AS "TranTypeID", v.TranDate AS "TranDate", v.Amount AS "Amount"
FROM TransactionView v
WHERE v.FoliID = @FoliID::int
  AND v.FundID = @FundID::int
  AND (v.UnitSign = -1 OR v.TranTypeID = 11)
  AND v.IsReve = 0
  AND v.TranDate <= @SIPEndDate::date
ORDER BY v.FoliID, v.FundID, v.TranDate, v.TranID;
