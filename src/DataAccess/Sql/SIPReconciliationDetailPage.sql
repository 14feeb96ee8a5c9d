-- SIPReconciliationDetailPage: SIP @SIPID of distributor @DistID's investors, its instalments due
-- @StartDate to @EndDate: one summary row (due, received, missed), then each with its transaction.
--@ main SIPReconciliationSummaryTable
SELECT COUNT(*)::int AS "DueCount", COUNT(i.ReceTranID)::int AS "ReceCount",
       (COUNT(*) - COUNT(i.ReceTranID))::int AS "MissCount"
FROM SIPInstalment i
JOIN SIPView s ON s.SIPID = i.SIPID
WHERE i.SIPID = @SIPID::int
  AND s.DistID = @DistID::int
  AND i.DueDate BETWEEN @StartDate::date AND @EndDate::date;
--@ main SIPReconciliationDetailTable
SELECT i.DueDate AS "DueDate", s.Amount AS "SIPAmount", t.TranID AS "TranID",
       t.TranDate AS "TranDate", t.Units AS "Units", t.Amount AS "Amount"
FROM SIPInstalment i
JOIN SIPView s ON s.SIPID = i.SIPID
LEFT JOIN Transactions t ON t.TranID = i.ReceTranID
WHERE i.SIPID = @SIPID::int
  AND s.DistID = @DistID::int
  AND i.DueDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY i.DueDate;
