-- LIFE_INSURANCE: the life policies of distributor @DistID's investors in force on @EndDate:
-- commenced, not matured, and every instalment due by then paid.
--@ main RELifeInsurance
SELECT p.PoliKey AS "PoliKey", p.PoliNumb AS "PoliNumb", p.InsuName AS "InsuName",
       p.ProdName AS "ProdName", p.GrouName AS "GrouName", p.MembName AS "MembName",
       p.CommDate AS "CommDate", p.MatuDate AS "MatuDate", p.SumAssu AS "SumAssu",
       p.InstPrem AS "InstPrem", p.PaymMode AS "PaymMode"
FROM PolicyView p
WHERE p.DistID = @DistID::int
  AND p.ProdType = 'L'
  AND p.CommDate <= @EndDate::date
  AND p.MatuDate > @EndDate::date
  AND NOT EXISTS (SELECT 1 FROM PremiumSchedule s
                  WHERE s.PoliKey = p.PoliKey AND s.DueDate <= @EndDate::date
                    AND NOT EXISTS (SELECT 1 FROM PremiumPayment pp WHERE pp.PoliKey = s.PoliKey AND pp.DueTo = s.DueDate))
ORDER BY p.GrouName, p.MembName, p.PoliKey;
