-- SIPTransactionList: the SIP (type 3) and STP (type 7) transactions of distributor @DistID's
-- investors dated @StartDate to @EndDate, by member, IsReve where reversed; then the reversals of
-- those transactions, Amount as the original's and TranDate the original's (what the class matches).
--@ main RESIPTransactionTable
SELECT v.TranID AS "TranID", v.TranDate AS "TranDate", v.FoliID AS "FoliID", v.FundID AS "FundID",
       v.AMCID AS "AMCID", v.FoliNumb AS "FoliNumb", v.FundShorName AS "FundShorName",
       v.AMCShorName AS "AMCShorName", v.GrouID AS "GrouID", v.GrouCode AS "GrouCode",
       v.GrouName AS "GrouName", v.MembID AS "MembID", v.ShorName AS "ShorName",
       v.MembInde AS "MembInde", fu.FundClasID AS "FundClasID", fu.FundCateID AS "FundCateID",
       fc.FundCateDesc AS "FundCateDesc", v.TranType AS "TranType", v.TranTypeID AS "TranTypeID",
       NULL::text AS "ManaName", v.DistID AS "DistID", d.DistName AS "DistName",
       v.Units AS "Units", v.Amount AS "Amount",
       v.IsReve AS "IsReve"
FROM TransactionView v
JOIN Fund fu ON fu.FundID = v.FundID
LEFT JOIN FundCategory fc ON fc.FundCateID = fu.FundCateID
JOIN Distributor d ON d.DistID = v.DistID
WHERE v.DistID = @DistID::int
  AND v.TranTypeID IN (3, 7)
  AND v.ReveTranID IS NULL
  AND v.TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY v.MembID, v.TranDate, v.TranID;
--@ main RESIPReversalTable
SELECT v.TranID AS "TranID", o.TranDate AS "TranDate", v.FoliID AS "FoliID", v.FundID AS "FundID",
       v.AMCID AS "AMCID", v.FoliNumb AS "FoliNumb", v.FundShorName AS "FundShorName",
       v.AMCShorName AS "AMCShorName", v.GrouID AS "GrouID", v.GrouCode AS "GrouCode",
       v.GrouName AS "GrouName", v.MembID AS "MembID", v.ShorName AS "ShorName",
       v.MembInde AS "MembInde", fu.FundClasID AS "FundClasID", fu.FundCateID AS "FundCateID",
       fc.FundCateDesc AS "FundCateDesc", v.TranType AS "TranType", v.TranTypeID AS "TranTypeID",
       NULL::text AS "ManaName", v.DistID AS "DistID", d.DistName AS "DistName",
       v.Units AS "Units", -v.Amount AS "Amount", 1 AS "IsReve"
FROM TransactionView v
JOIN Transactions o ON o.TranID = v.ReveTranID
JOIN Fund fu ON fu.FundID = v.FundID
LEFT JOIN FundCategory fc ON fc.FundCateID = fu.FundCateID
JOIN Distributor d ON d.DistID = v.DistID
WHERE v.DistID = @DistID::int
  AND v.TranTypeID IN (3, 7)
  AND o.TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY v.MembID, o.TranDate, v.TranID;
