-- POLICYREGISTERMI: the policies of distributor @DistID's investors that commenced @StartDate to
-- @EndDate, with insurer, product, holder, sum assured, premium, mode and terms.
--@ main REPolicyRegister
SELECT PoliKey AS "PoliKey", PoliNumb AS "PoliNumb", InsuName AS "InsuName", ProdName AS "ProdName",
       GrouName AS "GrouName", MembName AS "MembName", ChanName AS "ChanName", CommDate AS "CommDate",
       SumAssu AS "SumAssu", InstPrem AS "InstPrem", PaymMode AS "PaymMode", Term AS "Term",
       PremTerm AS "PremTerm"
FROM PolicyView
WHERE DistID = @DistID::int
  AND CommDate BETWEEN @StartDate::date AND @EndDate::date
ORDER BY CommDate, PoliKey;
