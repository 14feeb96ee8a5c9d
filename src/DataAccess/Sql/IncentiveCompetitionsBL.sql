-- IncentiveCompetitionsBL: the competitions offered to distributor @DistID by offerers of type @offerer
-- that run within @StartDate to @EndDate; the sub-queries take the class's names (inceId, fromDate, ...).
--@ main REInceCompTable
SELECT InceID AS "InceID", ScheTitl AS "ScheTitl", AvaiFrom AS "AvaiFrom", AvaiFromID AS "AvaiFromID",
       StarDate AS "StarDate", EndDate AS "EndDate", Basis AS "Basis", RewaInceType AS "RewaInceType",
       RewaInceUnit AS "RewaInceUnit", CalcOn AS "CalcOn", MiniApplSize AS "MiniApplSize",
       MiniMobiAmou AS "MiniMobiAmou", NULL::int AS "BusinessDone", NULL::int AS "DaysToGo",
       NULL::text AS "RewaQualKind", NULL::numeric AS "RewaQual", NULL::int AS "NextLevel",
       NULL::int AS "ShorNextSlab", NULL::text AS "RewaNextSlab"
FROM IncentiveCompetition
WHERE DistID = @DistID::int
  AND AvaiFrom = @offerer::int
  AND StarDate <= @EndDate::date
  AND EndDate >= @StartDate::date
ORDER BY StarDate, InceID;
--@ GetRewardDetails RERewardTable
SELECT InceFrom AS "InceFrom", InceTo AS "InceTo", Incentive AS "incentive", RewaDesc AS "RewaDesc"
FROM IncentiveCompetitionSlab
WHERE InceID = @inceId::int
ORDER BY InceFrom;
--@ GetBusinessDone REApplicationTable
-- One row per purchase or SIP instalment of the distributor's investors into the offerer's funds
-- (offererType 1, an AMC) or through the offerer (2, a principal broker), neither a reversal nor
-- reversed.
SELECT t.Amount AS "Amount"
FROM TransactionView t
JOIN IncentiveCompetition c ON c.DistID = t.DistID
WHERE c.InceID = @inceId::int
  AND CASE @offererType::int WHEN 2 THEN t.BrokFromID ELSE t.AMCID END = @offererID::int
  AND t.TranTypeID IN (1, 3)
  AND t.TranDate BETWEEN @fromDate::date AND @toDate::date
  AND t.Amount >= @minApplSize::int
  AND t.IsReve = 0
ORDER BY t.TranDate, t.TranID;
