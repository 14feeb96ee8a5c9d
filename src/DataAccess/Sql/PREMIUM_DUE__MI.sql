-- PREMIUM_DUE__MI: the premium instalments of distributor @DistID's investors' policies falling
-- due @StartDate to @EndDate.
--@ main REPremiumDue
SELECT p.PoliKey AS "PoliKey", p.PoliNumb AS "PoliNumb", p.InsuName AS "InsuName",
       p.ProdName AS "ProdName", p.GrouName AS "GrouName", p.MembName AS "MembName",
       p.PaymMode AS "PaymMode", s.DueDate AS "DueDate", s.InstPrem AS "InstPrem"
FROM PremiumSchedule s
JOIN PolicyView p ON p.PoliKey = s.PoliKey
WHERE p.DistID = @DistID::int
  AND s.DueDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY s.DueDate, p.PoliKey;
