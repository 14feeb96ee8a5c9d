-- The reports' database, loaded afresh by db/setup: the plainest tables, with only the columns
-- some report reads. Names follow the columns the report classes read (MembID, FoliNumb, ...).

-- == Distributors, branches and sales channels ==

CREATE TABLE Distributor (
    DistID int PRIMARY KEY,
    DistName text NOT NULL,
    ARN text
);

CREATE TABLE Branch (
    BranID int PRIMARY KEY,
    DistID int NOT NULL REFERENCES Distributor,
    BranName text NOT NULL
);

CREATE TABLE Address (
    AddrID int PRIMARY KEY,
    Addr1 text,
    Addr2 text,
    Addr3 text,
    Addr4 text,
    EmaiID text
);

-- ID: 'R' a landline, 'C' a mobile.
CREATE TABLE Telephone (
    AddrID int NOT NULL REFERENCES Address,
    ID char(1) NOT NULL,
    IsDefault int NOT NULL DEFAULT 0,
    AreaCode text,
    TeleNo text NOT NULL,
    Extension text
);

CREATE TABLE ChannelType (
    ChanType smallint PRIMARY KEY,
    ChanTypeDesc text NOT NULL
);

CREATE TABLE SalesChannelGroup (
    SaleChanGrouID smallint PRIMARY KEY,
    SaleChanGrouDesc text NOT NULL
);

CREATE TABLE SalesChannel (
    SaleChanID int PRIMARY KEY,
    DistID int NOT NULL REFERENCES Distributor,
    ChanCode text NOT NULL,
    ChanName text NOT NULL,
    ChanShorName text,
    ChanType smallint REFERENCES ChannelType,
    SaleChanGrouID smallint REFERENCES SalesChannelGroup,
    AddrID int REFERENCES Address
);

-- == Investors: groups (families) of members, each group a distributor's ==

CREATE TABLE InvestorGroup (
    GrouID int PRIMARY KEY,
    DistID int NOT NULL REFERENCES Distributor,
    GrouCode text NOT NULL,
    GrouName text NOT NULL
);

-- MembInde: the member's place within the group.
CREATE TABLE Member (
    MembID int PRIMARY KEY,
    GrouID int NOT NULL REFERENCES InvestorGroup,
    MembInde smallint NOT NULL,
    MembName text NOT NULL,
    ShorName text,
    AddrID int REFERENCES Address
);

-- == AMCs, funds and daily NAV ==

CREATE TABLE AMC (
    AMCID int PRIMARY KEY,
    AMCName text NOT NULL,
    AMCShorName text
);

CREATE TABLE FundCategory (
    FundCateID int PRIMARY KEY,
    FundCateDesc text NOT NULL
);

CREATE TABLE FundClass (
    FundClasID int PRIMARY KEY,
    FundClasDesc text NOT NULL
);

CREATE TABLE Fund (
    FundID int PRIMARY KEY,
    AMCID int NOT NULL REFERENCES AMC,
    FundName text NOT NULL,
    FundShorName text,
    FundCateID int REFERENCES FundCategory,
    FundClasID int REFERENCES FundClass,
    MatuDate date
);

CREATE TABLE DailyNAV (
    FundID int NOT NULL REFERENCES Fund,
    NAVDate date NOT NULL,
    NAV numeric NOT NULL,
    PRIMARY KEY (FundID, NAVDate)
);

-- == Folios and transactions ==

CREATE TABLE Folio (
    FoliID int PRIMARY KEY,
    MembID int NOT NULL REFERENCES Member,
    AMCID int NOT NULL REFERENCES AMC,
    FoliNumb text NOT NULL
);

-- Each folio with its investor and the investor's group (DistID: the distributor whose books
-- hold the investor).
CREATE VIEW FolioView AS
SELECT f.FoliID, f.FoliNumb, f.AMCID, f.MembID, m.MembName, m.ShorName, m.MembInde, m.AddrID,
       g.GrouID, g.GrouCode, g.GrouName, g.DistID
FROM Folio f
JOIN Member m ON m.MembID = f.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID;

-- UnitSign: +1 where the type brings units in, -1 where it takes them out, 0 where neither.
CREATE TABLE TranType (
    TranTypeID int PRIMARY KEY,
    TranType text NOT NULL,
    UnitSign int NOT NULL
);

INSERT INTO TranType VALUES
    (1, 'Purchase', 1),
    (2, 'Redemption', -1),
    (3, 'SIP', 1),
    (4, 'Dividend Reinvestment', 1),
    (5, 'Switch In', 1),
    (6, 'Switch Out', -1),
    (7, 'STP', 1),
    (8, 'STP Out', -1),
    (9, 'SWP', -1),
    (11, 'Dividend Payout', 0);

-- Units and Amount are positive; a reversal is a row of the same type with both negated and
-- ReveTranID naming the transaction it reverses. SaleChanID and BranID: the sales channel and
-- branch that brought it. TranLoadAmou and STT: the exit load and the securities transaction tax
-- an outflow bore. SystID: the SIP (SIPID, type 3) or STP (STPID, types 7 and 8) it is an
-- instalment of.
CREATE TABLE Transactions (
    TranID int PRIMARY KEY,
    FoliID int NOT NULL REFERENCES Folio,
    FundID int NOT NULL REFERENCES Fund,
    TranTypeID int NOT NULL REFERENCES TranType,
    TranDate date NOT NULL,
    Units numeric NOT NULL,
    NAV numeric,
    Amount numeric NOT NULL,
    BranID int REFERENCES Branch,
    SaleChanID int REFERENCES SalesChannel,
    ReveTranID int REFERENCES Transactions,
    SwitTranID int REFERENCES Transactions, -- a switch in: the switch out it came from
    TranLoadAmou numeric,
    STT numeric,
    BrokFromID int, -- the principal broker it came through, if any; that broker, not the AMC, pays its trail
    SystID int
);

-- Each transaction with its type, folio, investor, group (DistID: the distributor whose books
-- hold the investor), fund and AMC, as most reports read them. IsReve: 1 where the transaction
-- is a reversal or has been reversed.
CREATE VIEW TransactionView AS
SELECT t.TranID, t.FoliID, t.FundID, t.TranTypeID, t.TranDate, t.Units, t.NAV, t.Amount,
       t.BranID, t.SaleChanID, t.ReveTranID, t.BrokFromID, t.SystID, tt.TranType, tt.UnitSign,
       (t.ReveTranID IS NOT NULL
        OR EXISTS (SELECT 1 FROM Transactions r WHERE r.ReveTranID = t.TranID))::int AS IsReve,
       f.FoliNumb, f.MembID, f.MembName, f.ShorName, f.MembInde, f.AddrID,
       f.GrouID, f.GrouCode, f.GrouName, f.DistID,
       fu.AMCID, a.AMCName, a.AMCShorName, fu.FundName, fu.FundShorName
FROM Transactions t
JOIN TranType tt ON tt.TranTypeID = t.TranTypeID
JOIN FolioView f ON f.FoliID = t.FoliID
JOIN Fund fu ON fu.FundID = t.FundID
JOIN AMC a ON a.AMCID = fu.AMCID;

-- == Transaction reports ==

-- A folio moved from one broker (distributor code, ARN) to another on ChanDate.
CREATE TABLE BrokerChange (
    FoliID int NOT NULL REFERENCES Folio,
    ChanDate date NOT NULL,
    OldBrokCode text NOT NULL,
    NewBrokCode text NOT NULL,
    PRIMARY KEY (FoliID, ChanDate)
);

-- == Holdings, fund and deposit reports ==

-- A member's fixed ('FD') or recurring ('RD') deposit with a company or bank (CompName).
-- Amount: an FD's sum deposited, an RD's monthly instalment; MatuAmou: the sum repaid at maturity.
CREATE TABLE Deposit (
    DepoID int PRIMARY KEY,
    MembID int NOT NULL REFERENCES Member,
    DepoType char(2) NOT NULL,
    CompName text NOT NULL,
    DepoNumb text NOT NULL,
    StarDate date NOT NULL,
    MatuDate date NOT NULL,
    Amount numeric NOT NULL,
    MatuAmou numeric
);

-- The due dates of a recurring deposit's instalments.
CREATE TABLE RDInstallment (
    DepoID int NOT NULL REFERENCES Deposit,
    DueDate date NOT NULL,
    PRIMARY KEY (DepoID, DueDate)
);

-- == SIP, STP and SWP registrations ==

-- A SIP: Amount into FundID through FoliID (the investor is the folio's), Frequency 'Monthly' or
-- 'Quarterly', on day SIPDay of the month (the month's last day where it is shorter), from
-- StarDate to EndDate; registered on RegiDate.
CREATE TABLE SIPRegistration (
    SIPID int PRIMARY KEY,
    FoliID int NOT NULL REFERENCES Folio,
    FundID int NOT NULL REFERENCES Fund,
    Amount numeric NOT NULL,
    Frequency text NOT NULL,
    SIPDay int NOT NULL,
    StarDate date NOT NULL,
    EndDate date NOT NULL,
    RegiDate date NOT NULL
);

-- An STP: Amount moved from FundID to ToFundID within FoliID, Frequency as a SIP's.
CREATE TABLE STPRegistration (
    STPID int PRIMARY KEY,
    FoliID int NOT NULL REFERENCES Folio,
    FundID int NOT NULL REFERENCES Fund,
    ToFundID int NOT NULL REFERENCES Fund,
    Amount numeric NOT NULL,
    Frequency text NOT NULL,
    StarDate date NOT NULL,
    EndDate date NOT NULL
);

-- An SWP: Amount withdrawn from FundID through FoliID.
CREATE TABLE SWPRegistration (
    SWPID int PRIMARY KEY,
    FoliID int NOT NULL REFERENCES Folio,
    FundID int NOT NULL REFERENCES Fund,
    Amount numeric NOT NULL,
    Frequency text NOT NULL,
    StarDate date NOT NULL,
    EndDate date NOT NULL
);

-- Each SIP with its folio, investor, group (DistID), fund and AMC.
CREATE VIEW SIPView AS
SELECT s.SIPID, s.FoliID, s.FundID, s.Amount, s.Frequency, s.SIPDay, s.StarDate, s.EndDate,
       s.RegiDate, f.FoliNumb, f.MembID, f.MembName, f.MembInde, f.GrouID, f.GrouCode,
       f.GrouName, f.DistID, fu.AMCID, a.AMCName, fu.FundName
FROM SIPRegistration s
JOIN FolioView f ON f.FoliID = s.FoliID
JOIN Fund fu ON fu.FundID = s.FundID
JOIN AMC a ON a.AMCID = fu.AMCID;

-- Each instalment a SIP falls due (DueDate, from StarDate to EndDate) and ReceTranID, the first
-- unreversed SIP transaction of that SIP dated from DueDate to before the next instalment's due
-- date (the last instalment: one Frequency later); NULL where none was received.
CREATE VIEW SIPInstalment AS
SELECT d.SIPID, d.DueDate,
       (SELECT t.TranID FROM TransactionView t
        WHERE t.SystID = d.SIPID AND t.TranTypeID = 3 AND t.IsReve = 0
          AND t.TranDate >= d.DueDate AND t.TranDate < d.NextDueDate
        ORDER BY t.TranDate, t.TranID LIMIT 1) AS ReceTranID
FROM (SELECT s.SIPID, i.DueDate,
             LEAD(i.DueDate, 1, (i.DueDate + i.Step)::date) OVER (PARTITION BY s.SIPID ORDER BY i.DueDate) AS NextDueDate
      FROM SIPRegistration s
      CROSS JOIN LATERAL (
          SELECT (mon + (LEAST(s.SIPDay, EXTRACT(DAY FROM mon + interval '1 month' - interval '1 day')::int) - 1)
                  * interval '1 day')::date AS DueDate, st.Step
          FROM (SELECT CASE s.Frequency WHEN 'Quarterly' THEN interval '3 months' ELSE interval '1 month' END AS Step) st,
               generate_series(date_trunc('month', s.StarDate::timestamp), s.EndDate::timestamp, st.Step) mon) i
      WHERE i.DueDate BETWEEN s.StarDate AND s.EndDate) d;

-- Each STP with its folio, investor, group (DistID), AMC and both funds.
CREATE VIEW STPView AS
SELECT s.STPID, s.FoliID, s.FundID, s.ToFundID, s.Amount, s.Frequency, s.StarDate, s.EndDate,
       f.FoliNumb, f.MembID, f.MembName, f.GrouName, f.DistID, a.AMCName,
       fu.FundName AS FromFundName, tf.FundName AS ToFundName
FROM STPRegistration s
JOIN FolioView f ON f.FoliID = s.FoliID
JOIN Fund fu ON fu.FundID = s.FundID
JOIN Fund tf ON tf.FundID = s.ToFundID
JOIN AMC a ON a.AMCID = fu.AMCID;

-- == Trail and upfront commission ==

-- Trail the distributor earns: BrokRate percent a year of the value of units aged FromDays to
-- ToDays (both included), for units bought on or after EffeDate (the latest such EffeDate).
-- Offerer is who pays: 1 the AMC (OffeID its AMCID), 2 a principal broker (OffeID the broker's
-- id, the BrokFromID of the transactions it brought).
CREATE TABLE TrailRate (
    FundID int NOT NULL REFERENCES Fund,
    Offerer int NOT NULL,
    OffeID int NOT NULL,
    EffeDate date NOT NULL,
    FromDays int NOT NULL,
    ToDays int NOT NULL,
    BrokRate numeric NOT NULL
);

-- Trail the distributor pays a sales channel on the units it brought, in the same form.
CREATE TABLE TrailPayRate (
    FundID int NOT NULL REFERENCES Fund,
    SaleChanID int NOT NULL REFERENCES SalesChannel,
    EffeDate date NOT NULL,
    FromDays int NOT NULL,
    ToDays int NOT NULL,
    BrokRate numeric NOT NULL
);

-- Trail an AMC paid on a folio's units of a fund, with the sales channel its statement names.
CREATE TABLE TrailReceipt (
    FoliID int NOT NULL REFERENCES Folio,
    FundID int NOT NULL REFERENCES Fund,
    SaleChanID int REFERENCES SalesChannel,
    RecDate date NOT NULL,
    Amount numeric NOT NULL
);

-- Upfront brokerage an AMC pays on the purchases and SIP instalments of a fund made on or after
-- EffeDate (the latest such EffeDate): BrokRate percent of the amount (CalcOn 1, gross) or of
-- units times NAV (CalcOn 2, net amount).
CREATE TABLE UBRate (
    FundID int NOT NULL REFERENCES Fund,
    EffeDate date NOT NULL,
    CalcOn smallint NOT NULL,
    BrokRate numeric NOT NULL
);

-- Upfront brokerage the distributor pays a sales channel: BrokRate percent of the amount.
CREATE TABLE UBPayRate (
    SaleChanID int NOT NULL REFERENCES SalesChannel,
    FundID int NOT NULL REFERENCES Fund,
    EffeDate date NOT NULL,
    BrokRate numeric NOT NULL
);

-- Upfront brokerage received from the AMC on a transaction.
CREATE TABLE UBReceipt (
    TranID int NOT NULL REFERENCES Transactions,
    RecDate date NOT NULL,
    Amount numeric NOT NULL
);

-- Service tax on the commission invoiced to AMCs: TaxRate percent from EffeDate.
CREATE TABLE ServiceTaxRate (
    EffeDate date PRIMARY KEY,
    TaxRate numeric NOT NULL
);

-- The transactions that move units, less reversals and the transactions they reverse, with the
-- investor's distributor, the sales channel and the principal broker: the lots of the trail.
CREATE VIEW TrailTransactionView AS
SELECT t.TranID, t.FoliID, t.FundID, t.AMCID, t.TranTypeID, t.TranDate, t.Units, t.UnitSign,
       t.FoliNumb, t.MembID, t.MembName, t.ShorName, t.AMCName, t.FundName, t.FundShorName,
       t.DistID, d.DistName, d.ARN, t.BranID, t.SaleChanID, s.ChanName, t.BrokFromID
FROM TransactionView t
JOIN Distributor d ON d.DistID = t.DistID
LEFT JOIN SalesChannel s ON s.SaleChanID = t.SaleChanID
WHERE t.UnitSign <> 0 AND t.IsReve = 0;

-- Each purchase and SIP instalment (a reversal negative) with the upfront brokerage receivable
-- from the AMC at the fund's rate in force on its date, and that payable to its sales channel
-- (rates 0 where none is in force).
CREATE VIEW UpfrontBrokerageView AS
SELECT t.TranID, t.TranDate, t.TranType, t.Units, t.NAV, t.Amount, t.DistID, t.GrouName,
       t.MembName, t.FoliNumb, t.AMCID, t.AMCName, t.FundName, t.SaleChanID, s.ChanCode,
       s.ChanName, b.BranName, t.IsReve, r.CalcOn, COALESCE(r.BrokRate, 0) AS BrokRate,
       ROUND(CASE WHEN r.CalcOn = 2 THEN t.Units * t.NAV ELSE t.Amount END
             * COALESCE(r.BrokRate, 0) / 100, 2) AS Brokerage,
       COALESCE(p.BrokRate, 0) AS PayRate,
       ROUND(t.Amount * COALESCE(p.BrokRate, 0) / 100, 2) AS PayBrokerage
FROM TransactionView t
LEFT JOIN SalesChannel s ON s.SaleChanID = t.SaleChanID
LEFT JOIN Branch b ON b.BranID = t.BranID
LEFT JOIN LATERAL (SELECT CalcOn, BrokRate FROM UBRate
                   WHERE FundID = t.FundID AND EffeDate <= t.TranDate
                   ORDER BY EffeDate DESC LIMIT 1) r ON true
LEFT JOIN LATERAL (SELECT BrokRate FROM UBPayRate
                   WHERE SaleChanID = t.SaleChanID AND FundID = t.FundID AND EffeDate <= t.TranDate
                   ORDER BY EffeDate DESC LIMIT 1) p ON true
WHERE t.TranTypeID IN (1, 3);

-- Commission received from AMCs, one row a receipt: upfront brokerage on a transaction or trail
-- on a folio's units of a fund.
CREATE VIEW CommissionReceiptView AS
SELECT 'Upfront' AS CommType, r.RecDate, r.Amount, t.DistID, t.AMCID, t.AMCName, t.FundName,
       t.FoliNumb, t.MembName, t.SaleChanID
FROM UBReceipt r
JOIN TransactionView t ON t.TranID = r.TranID
UNION ALL
SELECT 'Trail', r.RecDate, r.Amount, f.DistID, fu.AMCID, a.AMCName, fu.FundName,
       f.FoliNumb, f.MembName, r.SaleChanID
FROM TrailReceipt r
JOIN FolioView f ON f.FoliID = r.FoliID
JOIN Fund fu ON fu.FundID = r.FundID
JOIN AMC a ON a.AMCID = fu.AMCID;

-- == Incentives ==

-- A competition an offerer runs for distributor DistID's business: AvaiFrom is the offerer's type
-- (1 an AMC) and AvaiFromID the offerer (the AMCID); its applications are those into the offerer's
-- funds. Basis 1 counts applications, 2 sums their amounts; RewaInceType 1 cash, 2 in kind;
-- RewaInceUnit 1 rupees, 2 percent (NULL in kind); CalcOn 1 on all business, 2 beyond each slab.
CREATE TABLE IncentiveCompetition (
    InceID int PRIMARY KEY,
    DistID int NOT NULL REFERENCES Distributor,
    ScheTitl text NOT NULL,
    AvaiFrom int NOT NULL,
    AvaiFromID int NOT NULL,
    StarDate date NOT NULL,
    EndDate date NOT NULL,
    Basis int NOT NULL,
    RewaInceType int NOT NULL,
    RewaInceUnit int,
    CalcOn int NOT NULL,
    MiniApplSize int,
    MiniMobiAmou int
);

-- A slab holds business above InceFrom up to InceTo (NULL in the open top slab); Incentive is the
-- cash rate, RewaDesc the reward in kind.
CREATE TABLE IncentiveCompetitionSlab (
    InceID int NOT NULL REFERENCES IncentiveCompetition,
    InceFrom int NOT NULL,
    InceTo int,
    Incentive numeric,
    RewaDesc text
);

-- A scheme distributor DistID runs for its sales channels, its columns as in IncentiveCompetition;
-- its applications are those its channels brought.
CREATE TABLE IncentivePayable (
    IncePayaID int PRIMARY KEY,
    DistID int NOT NULL REFERENCES Distributor,
    ScheTitl text NOT NULL,
    StarDate date NOT NULL,
    EndDate date NOT NULL,
    Basis int NOT NULL,
    RewaInceType int NOT NULL,
    RewaInceUnit int,
    CalcOn int NOT NULL,
    MiniApplSize int,
    MiniMobiAmou int
);

CREATE TABLE IncentivePayableSlab (
    IncePayaID int NOT NULL REFERENCES IncentivePayable,
    InceFrom int NOT NULL,
    InceTo int,
    Incentive numeric,
    RewaDesc text
);

-- The sales channels eligible for a scheme.
CREATE TABLE IncentivePayableChannel (
    IncePayaID int NOT NULL REFERENCES IncentivePayable,
    SaleChanID int NOT NULL REFERENCES SalesChannel,
    PRIMARY KEY (IncePayaID, SaleChanID)
);

-- == Insurance and SEBI compliance ==

CREATE TABLE Insurer (
    InsuID int PRIMARY KEY,
    InsuName text NOT NULL
);

-- ProdType: 'L' life, 'A' annuity. AgeNearBirt: true where the product takes the age nearest
-- birthday, false the age last birthday.
CREATE TABLE InsuranceProduct (
    ProdID int PRIMARY KEY,
    InsuID int NOT NULL REFERENCES Insurer,
    ProdName text NOT NULL,
    ProdType text NOT NULL,
    AgeNearBirt boolean NOT NULL DEFAULT false
);

-- A policy held by member MembID, sold through sales channel SaleChanID. PaymMode: 'Y', 'H', 'Q',
-- 'M' or 'S' (single premium); InstPrem: the premium of one instalment; Term and PremTerm: the
-- policy and premium-paying terms in years from CommDate; BirtDate: the life assured's.
CREATE TABLE Policy (
    PoliKey int PRIMARY KEY,
    PoliNumb text NOT NULL,
    ProdID int NOT NULL REFERENCES InsuranceProduct,
    MembID int NOT NULL REFERENCES Member,
    SaleChanID int REFERENCES SalesChannel,
    CommDate date NOT NULL,
    BirtDate date,
    SumAssu numeric NOT NULL,
    InstPrem numeric NOT NULL,
    PaymMode text NOT NULL,
    Term int NOT NULL,
    PremTerm int NOT NULL
);

CREATE TABLE PremiumSchedule (
    PoliKey int NOT NULL REFERENCES Policy,
    DueDate date NOT NULL,
    InstPrem numeric NOT NULL,
    PRIMARY KEY (PoliKey, DueDate)
);

-- TranType: 'R' a premium paying the instalment due on DueTo, 'T' a top-up (no DueTo).
CREATE TABLE PremiumPayment (
    PaymID int PRIMARY KEY,
    PoliKey int NOT NULL REFERENCES Policy,
    DateOfPaym date NOT NULL,
    PaidAmou numeric NOT NULL,
    DueTo date,
    TranType text NOT NULL
);

CREATE TABLE AnnuityPayout (
    PoliKey int NOT NULL REFERENCES Policy,
    PaidDate date NOT NULL,
    AnnuAmou numeric NOT NULL
);

-- A commission rate of a sales channel group from WEFDate, for one insurer's product where
-- IsInsuProd. Each range applies where its upper end ("To") is above 0; PoliYearTo NULL leaves the
-- policy years open above. PaymMode: the payment mode letters the rate allows.
CREATE TABLE CommissionRate (
    RateID int PRIMARY KEY,
    SaleChanGrouID smallint NOT NULL REFERENCES SalesChannelGroup,
    WEFDate date NOT NULL,
    IsInsuProd boolean NOT NULL DEFAULT false,
    InsuID int REFERENCES Insurer,
    ProdID int REFERENCES InsuranceProduct,
    TermFrom int NOT NULL DEFAULT 0,
    TermTo int NOT NULL DEFAULT 0,
    PPTFrom int NOT NULL DEFAULT 0,
    PPTTo int NOT NULL DEFAULT 0,
    SumFrom numeric NOT NULL DEFAULT 0,
    SumTo numeric NOT NULL DEFAULT 0,
    AnnuPremFrom numeric NOT NULL DEFAULT 0,
    AnnuPremTo numeric NOT NULL DEFAULT 0,
    AgeFrom int NOT NULL DEFAULT 0,
    AgeTo int NOT NULL DEFAULT 0,
    PoliYearFrom int NOT NULL DEFAULT 1,
    PoliYearTo int,
    PaymMode text NOT NULL,
    CommRate numeric NOT NULL,
    TopUpRate numeric NOT NULL DEFAULT 0
);

-- Each policy with its product, insurer, holder, group (DistID) and sales channel; PremEndDate and
-- MatuDate: the ends of the premium-paying and policy terms.
CREATE VIEW PolicyView AS
SELECT p.PoliKey, p.PoliNumb, p.ProdID, pr.ProdName, pr.ProdType, pr.InsuID, i.InsuName, p.MembID,
       m.MembName, g.GrouID, g.GrouName, g.DistID, p.SaleChanID, sc.ChanName, sc.SaleChanGrouID,
       p.CommDate, p.BirtDate, p.SumAssu, p.InstPrem, p.PaymMode, p.Term, p.PremTerm,
       (p.CommDate + make_interval(years => p.PremTerm))::date AS PremEndDate,
       (p.CommDate + make_interval(years => p.Term))::date AS MatuDate
FROM Policy p
JOIN InsuranceProduct pr ON pr.ProdID = p.ProdID
JOIN Insurer i ON i.InsuID = pr.InsuID
JOIN Member m ON m.MembID = p.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
LEFT JOIN SalesChannel sc ON sc.SaleChanID = p.SaleChanID;

-- A fund's exit load from WEFDate (the one in force on the purchase date applies): Load percent
-- on units held DaysFrom to DaysTo days, ExemPerc percent of them free of it.
CREATE TABLE ExitLoad (
    FundID int NOT NULL REFERENCES Fund,
    WEFDate date NOT NULL,
    DaysFrom int NOT NULL,
    DaysTo int NOT NULL,
    Load numeric NOT NULL,
    ExemPerc numeric
);
