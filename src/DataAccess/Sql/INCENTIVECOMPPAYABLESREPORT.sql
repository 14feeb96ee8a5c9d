-- INCENTIVECOMPPAYABLESREPORT: distributor @DistID's incentive schemes for its sales channels that run
-- within @StartDate to @EndDate, and its sales channels; the sub-queries take the class's names.
--@ main REInceCompPayaTable
SELECT IncePayaID AS "IncePayaID", ScheTitl AS "ScheTitl", StarDate AS "StarDate", EndDate AS "EndDate",
       Basis AS "Basis", RewaInceType AS "RewaInceType", RewaInceUnit AS "RewaInceUnit",
       CalcOn AS "CalcOn", MiniApplSize AS "MiniApplSize", MiniMobiAmou AS "MiniMobiAmou",
       NULL::int AS "BusinessDone", NULL::int AS "DaysToGo", NULL::text AS "RewaQualKind",
       NULL::numeric AS "RewaQual", NULL::int AS "NextLevel", NULL::int AS "ShorNextSlab",
       NULL::text AS "RewaNextSlab"
FROM IncentivePayable
WHERE DistID = @DistID::int
  AND StarDate <= @EndDate::date
  AND EndDate >= @StartDate::date
ORDER BY StarDate, IncePayaID;
--@ main RESalesChannelTable
SELECT s.SaleChanID AS "SaleChanID", s.ChanCode AS "ChanCode", s.ChanName AS "ChanName",
       s.ChanShorName AS "ChanShorName", s.ChanType AS "ChanType", ct.ChanTypeDesc AS "ChanTypeDesc",
       s.SaleChanGrouID AS "SaleChanGrouID", g.SaleChanGrouDesc AS "SaleChanGrouDesc",
       a.EmaiID AS "EmaiID", a.Addr1 AS "Addr1", a.Addr2 AS "Addr2", a.Addr3 AS "Addr3",
       a.Addr4 AS "Addr4", s.AddrID AS "AddrID"
FROM SalesChannel s
LEFT JOIN ChannelType ct ON ct.ChanType = s.ChanType
LEFT JOIN SalesChannelGroup g ON g.SaleChanGrouID = s.SaleChanGrouID
LEFT JOIN Address a ON a.AddrID = s.AddrID
WHERE s.DistID = @DistID::int
ORDER BY s.SaleChanID;
--@ GetRewardDetails RERewardTable
SELECT InceFrom AS "InceFrom", InceTo AS "InceTo", Incentive AS "incentive", RewaDesc AS "RewaDesc"
FROM IncentivePayableSlab
WHERE IncePayaID = @IncePayaID::int
ORDER BY InceFrom;
--@ CheckSalesChannelEligibility REEligibilityTable
SELECT count(*) AS "RecCount"
FROM IncentivePayableChannel
WHERE IncePayaID = @IncePayaID::int
  AND SaleChanID = @SaleChanID::int;
--@ GetBusinessDone REApplicationTable
-- One row per purchase or SIP instalment the channel brought, neither a reversal nor reversed.
SELECT t.Amount AS "Amount"
FROM TransactionView t
WHERE t.SaleChanID = @SaleChanID::int
  AND t.TranTypeID IN (1, 3)
  AND t.TranDate BETWEEN @FromDate::date AND @ToDate::date
  AND t.Amount >= @MinApplSize::int
  AND t.IsReve = 0
ORDER BY t.TranDate, t.TranID;
--@ GetTelePhoneNumbers RETelephoneTable
SELECT ID AS "ID", IsDefault AS "IsDefault", AreaCode AS "AreaCode", TeleNo AS "TeleNo",
       Extension AS "Extension"
FROM Telephone
WHERE AddrID = @AddrID::int
ORDER BY ID, IsDefault DESC, TeleNo;
