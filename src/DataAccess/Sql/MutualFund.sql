-- MutualFund: the fund master, each fund with its AMC, category and class; no parameters.
--@ main MutualFundTable
SELECT a.AMCName AS "AMCName", f.FundName AS "FundName", f.FundShorName AS "FundShorName",
       c.FundCateDesc AS "FundCateDesc", l.FundClasDesc AS "FundClasDesc"
FROM Fund f
JOIN AMC a ON a.AMCID = f.AMCID
LEFT JOIN FundCategory c ON c.FundCateID = f.FundCateID
LEFT JOIN FundClass l ON l.FundClasID = f.FundClasID
ORDER BY a.AMCName, a.AMCID, f.FundName, f.FundID;
