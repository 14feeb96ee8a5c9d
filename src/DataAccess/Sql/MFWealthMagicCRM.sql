-- MFWealthMagicCRM: distributor @DistID's investors with address, e-mail, phones and holding value
-- as on @EndDate (latest NAV on or before it), for a client-relationship system.
--@ main WealthMagicCRMTable
SELECT g.GrouCode AS "GrouCode", g.GrouName AS "GrouName", m.MembName AS "MembName",
       a.Addr1 AS "Addr1", a.Addr2 AS "Addr2", a.Addr3 AS "Addr3", a.Addr4 AS "Addr4",
       a.EmaiID AS "EmaiID",
       (SELECT concat_ws('-', p.AreaCode, p.TeleNo) FROM Telephone p WHERE p.AddrID = m.AddrID AND p.ID = 'R'
        ORDER BY p.IsDefault DESC, p.TeleNo LIMIT 1) AS "Phone",
       (SELECT p.TeleNo FROM Telephone p WHERE p.AddrID = m.AddrID AND p.ID = 'C'
        ORDER BY p.IsDefault DESC, p.TeleNo LIMIT 1) AS "Mobile",
       COALESCE(v.Value, 0) AS "CurrentValue"
FROM Member m
JOIN InvestorGroup g ON g.GrouID = m.GrouID
LEFT JOIN Address a ON a.AddrID = m.AddrID
LEFT JOIN LATERAL (SELECT SUM(h.Units * n.NAV) AS Value
                   FROM (SELECT FundID, SUM(Units * UnitSign) AS Units
                         FROM TransactionView t
                         WHERE t.MembID = m.MembID AND t.TranDate <= @EndDate::date
                         GROUP BY FundID) h
                   LEFT JOIN LATERAL (SELECT NAV FROM DailyNAV d
                                      WHERE d.FundID = h.FundID AND d.NAVDate <= @EndDate::date
                                      ORDER BY d.NAVDate DESC LIMIT 1) n ON true) v ON true
WHERE g.DistID = @DistID::int
ORDER BY g.GrouCode, m.MembInde, m.MembID;
