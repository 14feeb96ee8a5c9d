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
    FundClasID int REFERENCES FundClass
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
-- branch that brought it. SystID: the SIP (SIPID, type 3) or STP (STPID, types 7 and 8) it is an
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
    SystID int
);

-- Each transaction with its type, folio, investor, group (DistID: the distributor whose books
-- hold the investor), fund and AMC, as most reports read them.
CREATE VIEW TransactionView AS
SELECT t.TranID, t.FoliID, t.FundID, t.TranTypeID, t.TranDate, t.Units, t.NAV, t.Amount,
       t.BranID, t.SaleChanID, t.ReveTranID, tt.TranType, tt.UnitSign,
       f.FoliNumb, f.MembID, m.MembName, m.ShorName, m.MembInde, m.AddrID,
       g.GrouID, g.GrouCode, g.GrouName, g.DistID,
       fu.AMCID, a.AMCName, a.AMCShorName, fu.FundName, fu.FundShorName
FROM Transactions t
JOIN TranType tt ON tt.TranTypeID = t.TranTypeID
JOIN Folio f ON f.FoliID = t.FoliID
JOIN Member m ON m.MembID = f.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
JOIN Fund fu ON fu.FundID = t.FundID
JOIN AMC a ON a.AMCID = fu.AMCID;

-- == Transaction reports ==

-- == Holdings, fund and deposit reports ==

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
       s.RegiDate, f.FoliNumb, f.MembID, m.MembName, m.MembInde, g.GrouID, g.GrouCode,
       g.GrouName, g.DistID, fu.AMCID, a.AMCName, fu.FundName
FROM SIPRegistration s
JOIN Folio f ON f.FoliID = s.FoliID
JOIN Member m ON m.MembID = f.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
JOIN Fund fu ON fu.FundID = s.FundID
JOIN AMC a ON a.AMCID = fu.AMCID;

-- Each instalment a SIP falls due (DueDate, from StarDate to EndDate) and ReceTranID, the first
-- unreversed SIP transaction of that SIP dated from DueDate to before the next instalment's due
-- date (the last instalment: one Frequency later); NULL where none was received.
CREATE VIEW SIPInstalment AS
SELECT d.SIPID, d.DueDate,
       (SELECT t.TranID FROM Transactions t
        WHERE t.SystID = d.SIPID AND t.TranTypeID = 3 AND t.ReveTranID IS NULL
          AND t.TranDate >= d.DueDate AND t.TranDate < d.NextDueDate
          AND NOT EXISTS (SELECT 1 FROM Transactions r WHERE r.ReveTranID = t.TranID)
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
       f.FoliNumb, f.MembID, m.MembName, g.GrouName, g.DistID, a.AMCName,
       fu.FundName AS FromFundName, tf.FundName AS ToFundName
FROM STPRegistration s
JOIN Folio f ON f.FoliID = s.FoliID
JOIN Member m ON m.MembID = f.MembID
JOIN InvestorGroup g ON g.GrouID = m.GrouID
JOIN Fund fu ON fu.FundID = s.FundID
JOIN Fund tf ON tf.FundID = s.ToFundID
JOIN AMC a ON a.AMCID = fu.AMCID;

-- == Trail and upfront commission ==

-- == Incentives ==

-- == Insurance and SEBI compliance ==
