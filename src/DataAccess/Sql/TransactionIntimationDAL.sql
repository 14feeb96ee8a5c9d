-- TransactionIntimationDAL: the transactions of distributor @DistID's investors dated @StartDate
-- to @EndDate with each investor's name and address, investor by investor, for notices.
--@ main RETransactionIntimationTable
SELECT v.MembName AS "MembName", a.Addr1 AS "Addr1", a.Addr2 AS "Addr2", a.Addr3 AS "Addr3",
       a.Addr4 AS "Addr4", v.FoliNumb AS "FoliNumb", v.AMCName AS "AMCName",
       v.FundName AS "FundName", v.TranDate AS "TranDate", v.TranType AS "TranType",
       v.Units AS "Units", v.NAV AS "NAV", v.Amount AS "Amount"
FROM TransactionView v
LEFT JOIN Address a ON a.AddrID = v.AddrID
WHERE v.DistID = @DistID::int
  AND v.TranDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY v.MembName, v.MembID, v.TranDate, v.TranID;
