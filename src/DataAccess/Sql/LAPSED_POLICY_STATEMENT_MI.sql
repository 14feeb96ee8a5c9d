-- LAPSED_POLICY_STATEMENT_MI: distributor @DistID's investors' policies that lapsed @StartDate to
-- @EndDate (first unpaid instalment due then; single-premium policies never lapse), and their
-- premium schedule from @StartDate on.
--@ main RELapsePolicyData
SELECT p.PoliKey AS "poliKey", p.PoliNumb AS "PoliNumb", p.InsuName AS "InsuName",
       p.ProdName AS "ProdName", p.GrouName AS "GrouName", p.MembName AS "MembName",
       p.SumAssu AS "SumAssu", p.InstPrem AS "InstPrem", u.DueDate AS "AmtToBePaidBefore1",
       p.PremEndDate AS "PremEndDate", 'MI' AS "Application", p.PaymMode AS "Payment",
       p.CommDate AS "CommDate", NULL::int AS "UnpaidPrems", NULL::numeric AS "TotalPremium"
FROM PolicyView p
JOIN LATERAL (SELECT MIN(s.DueDate) AS DueDate FROM PremiumSchedule s
              WHERE s.PoliKey = p.PoliKey
                AND NOT EXISTS (SELECT 1 FROM PremiumPayment pp WHERE pp.PoliKey = s.PoliKey AND pp.DueTo = s.DueDate)) u ON true
WHERE p.DistID = @DistID::int
  AND p.PaymMode IN ('Y', 'H', 'Q', 'M')
  AND u.DueDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY u.DueDate, p.PoliKey;
--@ main PremiumSchedule
SELECT s.PoliKey AS "poliKey", s.DueDate AS "DueDate", s.InstPrem AS "InstPrem"
FROM PremiumSchedule s
JOIN PolicyView p ON p.PoliKey = s.PoliKey
WHERE p.DistID = @DistID::int
  AND s.DueDate >= @StartDate::date
ORDER BY s.PoliKey, s.DueDate;
