-- Switch: the switch outs and switch ins of distributor @DistID's investors dated @StartDate to
-- @EndDate, each with the fund switched from and the fund switched to.
--@ main RESwitchTable
SELECT v.GrouName AS "GrouName", v.MembName AS "MembName", v.FoliNumb AS "FoliNumb",
       v.AMCName AS "AMCName", v.TranDate AS "TranDate", v.TranType AS "TranType",
       ff.FundName AS "FromFund", tf.FundName AS "ToFund",
       v.Units AS "Units", v.NAV AS "NAV", v.Amount AS "Amount"
FROM TransactionView v
JOIN Transactions t ON t.TranID = v.TranID
LEFT JOIN Transactions si ON si.SwitTranID = v.TranID
LEFT JOIN Transactions so ON so.TranID = t.SwitTranID
LEFT JOIN Fund ff ON ff.FundID = CASE WHEN v.TranTypeID = 6 THEN v.FundID ELSE so.FundID END
LEFT JOIN Fund tf ON tf.FundID = CASE WHEN v.TranTypeID = 6 THEN si.FundID ELSE v.FundID END
WHERE v.DistID = @DistID::int
  AND v.TranTypeID IN (5, 6)
  AND v.TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY v.TranDate, v.TranID;
