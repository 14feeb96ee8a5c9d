-- AnnuityStatementMi: the annuity policies of distributor @DistID's investors commenced by
-- @EndDate, with the annuity paid on each @StartDate to @EndDate (AnnuPaid, 0 where none).
--@ main REAnnuityStatement
SELECT p.PoliKey AS "PoliKey", p.PoliNumb AS "PoliNumb", p.InsuName AS "InsuName",
       p.ProdName AS "ProdName", p.GrouName AS "GrouName", p.MembName AS "MembName",
       p.CommDate AS "CommDate", p.SumAssu AS "SumAssu",
       COALESCE((SELECT SUM(a.AnnuAmou) FROM AnnuityPayout a
                 WHERE a.PoliKey = p.PoliKey AND a.PaidDate BETWEEN @StartDate::date AND @EndDate::date), 0) AS "AnnuPaid"
FROM PolicyView p
WHERE p.DistID = @DistID::int
  AND p.ProdType = 'A'
  AND p.CommDate <= @EndDate::date
ORDER BY p.GrouName, p.MembName, p.PoliKey;
