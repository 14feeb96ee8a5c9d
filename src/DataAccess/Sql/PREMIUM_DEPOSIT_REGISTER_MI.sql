-- PREMIUM_DEPOSIT_REGISTER_MI: the premiums paid @StartDate to @EndDate on distributor @DistID's
-- investors' policies (TranType 'R' an instalment due on DueTo, 'T' a top-up).
--@ main REPremiumDeposit
SELECT pp.PaymID AS "PaymID", p.PoliNumb AS "PoliNumb", p.InsuName AS "InsuName",
       p.ProdName AS "ProdName", p.GrouName AS "GrouName", p.MembName AS "MembName",
       pp.DateOfPaym AS "DateOfPaym", pp.DueTo AS "DueTo", pp.TranType AS "TranType",
       pp.PaidAmou AS "PaidAmou"
FROM PremiumPayment pp
JOIN PolicyView p ON p.PoliKey = pp.PoliKey
WHERE p.DistID = @DistID::int
  AND pp.DateOfPaym BETWEEN @StartDate::date AND @EndDate::date
ORDER BY pp.DateOfPaym, pp.PaymID;
