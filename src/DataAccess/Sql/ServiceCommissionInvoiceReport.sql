-- ServiceCommissionInvoiceReport: per AMC, the commission (upfront and trail) it paid distributor
-- @DistID from @StartDate to @EndDate, service tax at the rate in force on @EndDate, and the total.
--@ main ServiceCommInvo
SELECT i.*, ROUND(i."CommAmount" * i."TaxRate" / 100, 2) AS "ServiceTax",
       i."CommAmount" + ROUND(i."CommAmount" * i."TaxRate" / 100, 2) AS "InvoiceAmount"
FROM (SELECT AMCName AS "AMCName",
             COALESCE(SUM(Amount) FILTER (WHERE CommType = 'Upfront'), 0) AS "UpfrontAmount",
             COALESCE(SUM(Amount) FILTER (WHERE CommType = 'Trail'), 0) AS "TrailAmount",
             SUM(Amount) AS "CommAmount",
             COALESCE((SELECT TaxRate FROM ServiceTaxRate WHERE EffeDate <= @EndDate::date
                       ORDER BY EffeDate DESC LIMIT 1), 0) AS "TaxRate"
      FROM CommissionReceiptView
      WHERE DistID = @DistID::int AND RecDate BETWEEN @StartDate::date AND @EndDate::date
      GROUP BY AMCID, AMCName) i
ORDER BY i."AMCName";
