-- COMMISSION_PAYABLE_STATEMENT_MI: the premiums paid @StartDate to @EndDate on distributor @DistID's
-- investors' policies (AnnuPrem: the premium paid), then the commission rates in force by
-- @EndDate, product rates first and the latest first, as the class takes the first that fits.
--@ main RECommissionPayable
SELECT pp.PaymID AS "PaymID", p.PoliNumb AS "PoliNumb", p.InsuName AS "InsuName",
       p.ProdName AS "ProdName", p.MembName AS "MembName", p.ChanName AS "ChanName",
       p.SaleChanGrouID::int AS "SaleChanGrouID", p.InsuID AS "InsuID", p.ProdID AS "ProdID",
       p.CommDate AS "CommDate", p.BirtDate AS "BirtDate", p.Term AS "Term", p.PremTerm AS "PremTerm",
       p.SumAssu AS "SumAssu", p.PaymMode AS "PaymMode", pp.TranType AS "TranType",
       pp.DateOfPaym AS "DateOfPaym", pp.DueTo AS "DueTo", pp.PaidAmou AS "AnnuPrem",
       NULL::int AS "IsProcessed", NULL::numeric AS "CommRate", NULL::numeric AS "CommAmount"
FROM PremiumPayment pp
JOIN PolicyView p ON p.PoliKey = pp.PoliKey
WHERE p.DistID = @DistID::int
  AND pp.DateOfPaym BETWEEN @StartDate::date AND @EndDate::date
ORDER BY pp.DateOfPaym, pp.PaymID;
--@ main RECommissionRate
SELECT RateID AS "RateID", SaleChanGrouID::int AS "SaleChanGrouID", WEFDate AS "WEFDate",
       IsInsuProd AS "IsInsuProd", InsuID AS "InsuID", ProdID AS "ProdID",
       TermFrom AS "TermFrom", TermTo AS "TermTo", PPTFrom AS "PPTFrom", PPTTo AS "PPTTo",
       SumFrom AS "SumFrom", SumTo AS "SumTo", AnnuPremFrom AS "AnnuPremFrom", AnnuPremTo AS "AnnuPremTo",
       AgeFrom AS "AgeFrom", AgeTo AS "AgeTo", PoliYearFrom AS "PoliYearFrom", PoliYearTo AS "PoliYearTo",
       PaymMode AS "PaymMode", CommRate AS "CommRate", TopUpRate AS "TopUpRate"
FROM CommissionRate
WHERE WEFDate <= @EndDate::date
ORDER BY IsInsuProd DESC, WEFDate DESC, RateID;
