-- CalculatorMI: the age rule of product @ProdID (AgeNearBirt: true the age nearest birthday, false
-- the age last birthday).
--@ main InsuranceProduct
SELECT AgeNearBirt AS "AgeNearBirt"
FROM InsuranceProduct
WHERE ProdID = @ProdID::int;
