/*
 * Builds the data for an SIP due intimation report. It fetches a DataSet through the DAL that
 * MFREOfficeDALFactory returns for REOffice.SIPDUE. When "RESIPDueIntimationTable" has rows, it
 * may insert a header row (Sequence 0) and a total row (Sequence 2) around each block of detail
 * rows (Sequence 1), grouped by member and group code, by due date, or by AMCID, depending on
 * isInvestorWise. The rows are then sorted so each header comes before its details and each total
 * after them, and the table goes back into the DataSet, which is wrapped in one DataMember named
 * "MainReport". A separate path takes the units paid out of one folio and fund first-in-first-out
 * from its lots, then sums each remaining lot's share of every later reinvested and paid-out
 * dividend.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.Shared.VMGold.MF.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Holds only the DataLib handed to the constructor; each CommonLibBL and DAL factory it needs
    /// is built from that on every call.
    /// </summary>
    public class SIPDueIntimationBL
    {
        private DataLib dataLibrary = null;

        public SIPDueIntimationBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Returns an empty DataMembers when the fetched table has no rows, otherwise exactly one
        /// member. A missing "RESIPDueIntimationTable" makes the Rows access throw, and any
        /// exception propagates after the finally block has run.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            CommonLibBL objCommonLibBL = null;
            DataMember itemDataMember = new DataMember();
            DataMembers cliDataMbrs = new DataMembers();
            DataSet dsSIPDueIntimation = null;
            IProcessReportData objIProcessReportData = null;
            ProcessParameter prcparam = null;
            string CurrDate = "";
            DataTable distinctTable = null;
            DataRow newRow = null;
            // Starts as an empty table but is replaced by the fetched table, or by a sorted copy
            // of it, before it is used.
            DataTable dtSIPDueIntimation = new DataTable();


            if (prcparam != null)
            {
                objCommonLibBL = new CommonLibBL(Convert.ToString(prcparam.Value), dataLibrary);
            }
            else
            {
                objCommonLibBL = new CommonLibBL(dataLibrary);
            }
            try
            {
                objIProcessReportData = CreateDALInstance();
                dsSIPDueIntimation = objIProcessReportData.ProcessReportData(parameters);



                if (dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Rows.Count > 0)
                {
                    dtSIPDueIntimation = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"];

                    // Both parameters must be present for the reshaping, but IsCRM is only checked
                    // for presence, not value. When IsPDFOrExcel is true, the rows go to the
                    // report without header or total rows.
                    if (parameters.Item("IsCRM") != null && parameters.Item("IsPDFOrExcel") != null && !(Convert.ToBoolean(parameters.Item("IsPDFOrExcel").Value)))
                    {
                        // Values 0 and 1 give the same layout. Any isInvestorWise value other than
                        // 0 to 3 leaves the rows as fetched.
                        if (Convert.ToInt32(parameters.Item("isInvestorWise").Value) == 0 || Convert.ToInt32(parameters.Item("isInvestorWise").Value) == 1)
                        {
                            // ToTable(true, ...) returns the distinct pairs as a separate
                            // snapshot, so rows added in the loop are not visited again. Example:
                            // detail rows (G1, 7), (G1, 7) and (G2, 7) give two pairs, so member 7
                            // gets two headers.
                            distinctTable = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].DefaultView.ToTable(true, "GrouCode", "MembID");

                            foreach (DataRow dr in distinctTable.Rows)
                            {
                                newRow = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].NewRow();

                                newRow["MembID"] = dr["MembID"];
                                newRow["GrouCode"] = dr["GrouCode"];
                                // MembInde comes from the member's first Sequence 1 row in any
                                // group. The Sequence filter keeps earlier header and total rows
                                // out, and indexing [0] throws if the member has no Sequence 1
                                // row.
                                newRow["MembInde"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("MembID=" + dr["MembID"] + " AND Sequence=1")[0]["MembInde"];

                                // Zero ids plus Sequence 0 mark the row as a header; the later
                                // filters and the sort depend on that Sequence value.
                                newRow["GrouID"] = 0;
                                newRow["SIPID"] = 0;
                                // The header caption joins the member name and group code, so name
                                // A in group G1 reads A(G1).
                                newRow["MemberName"] = Convert.ToString(dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("MembID=" + dr["MembID"] + " AND Sequence=1")[0]["MemberName"]) + "(" + Convert.ToString(dr["GrouCode"]) + ")";
                                newRow["Sequence"] = 0;
                                dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Rows.Add(newRow);


                                // A total row is added only when a member has two or more detail
                                // rows in this group; a single plan gets a header but no total.
                                if (dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("MembID=" + dr["MembID"] + " AND GrouCode='" + dr["GrouCode"] + "' AND Sequence=1").Length > 1)
                                {
                                    newRow = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].NewRow();
                                    newRow["GrouID"] = 0;
                                    newRow["MembID"] = dr["MembID"];
                                    // GrouCode and MembInde are copied so the sort keeps the total
                                    // in the same block as its header and details; Sequence 2 then
                                    // places it last.
                                    newRow["GrouCode"] = dr["GrouCode"];
                                    newRow["MembInde"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("MembID=" + dr["MembID"] + " AND Sequence=1")[0]["MembInde"];
                                    newRow["SIPID"] = 0;
                                    newRow["MemberName"] = "Total";
                                    // The sum is filtered by MembID and GrouCode, so it runs after
                                    // the header row is added; that row leaves SIPAmount unset, and
                                    // SUM skips null values.
                                    newRow["SIPAmount"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Compute("SUM(SIPAmount)", "MembID=" + dr["MembID"] + " AND GrouCode='" + dr["GrouCode"] + "'");
                                    // The count is taken from this group's Sequence 1 rows only, so
                                    // header and total rows added earlier are not counted. It goes
                                    // into the StarDate column so the report shows it there.
                                    newRow["StarDate"] = "SIP Count : " + dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("MembID=" + dr["MembID"] + " AND GrouCode='" + dr["GrouCode"] + "' AND Sequence=1").Length;
                                    newRow["Sequence"] = 2;
                                    dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Rows.Add(newRow);
                                }
                            }

                            // Blocks are ordered by GrouCode, then MembInde, and within a block by
                            // Sequence, so header (0), details (1) and total (2) come in that
                            // order; details then follow fund name, folio and due date.
                            // Field<Int16?> and Field<int> cast to the column types, so a change
                            // in those types or a null Sequence makes the sort throw.
                            dtSIPDueIntimation = (from t in dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].AsEnumerable()
                                                 orderby t.Field<string>("GrouCode"), t.Field<Int16?>("MembInde"), t.Field<int>("Sequence"),t.Field<string>("AMCFundName"), t.Field<string>("FoliNumb"),t.Field<DateTime?>("SIPDueOn") ascending
                                                 select t).CopyToDataTable();
                        }
                        else if (Convert.ToInt32(parameters.Item("isInvestorWise").Value) == 2)
                        {

                            distinctTable = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].DefaultView.ToTable(true, "SIPDueOn");

                            foreach (DataRow dr in distinctTable.Rows)
                            {
                                // The filters below match on this SIPDueDate text, so every row of
                                // one due date is expected to carry the same SIPDueDate.
                                CurrDate = Convert.ToString(dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("SIPDueOn='" + dr["SIPDueOn"] + "'")[0]["SIPDueDate"]);
                                newRow = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].NewRow();

                                // MembID is taken from this date's first row whatever its
                                // Sequence, while GrouCode and MembInde come from its first detail
                                // row.
                                newRow["MembID"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("SIPDueDate='" + CurrDate + "'")[0]["MembID"];
                                newRow["GrouCode"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("SIPDueDate='" + CurrDate + "' AND Sequence=1")[0]["GrouCode"];
                                newRow["MembInde"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("SIPDueDate='" + CurrDate + "' AND Sequence=1")[0]["MembInde"];
                                newRow["GrouID"] = 0;
                                newRow["SIPID"] = 0;
                                // The sort reads SIPDueOn as a non-nullable DateTime, so the
                                // header, like the total, must carry it. It also keeps the header
                                // in its date's block.
                                newRow["SIPDueOn"] = dr["SIPDueOn"];
                                newRow["SIPDueDate"] = CurrDate;
                                newRow["Sequence"] = 0;
                                dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Rows.Add(newRow);

                                // A date with only one detail row gets a header but no total.
                                if (dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("SIPDueOn='" + dr["SIPDueOn"] + "' AND Sequence=1").Length > 1)
                                {
                                    newRow = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].NewRow();
                                    newRow["GrouID"] = 0;
                                    // MembID 0 is used because the total spans every member due on
                                    // that date.
                                    newRow["MembID"] = 0;
                                    newRow["SIPID"] = 0;

                                    newRow["GrouCode"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("SIPDueDate='" + CurrDate + "' AND Sequence=1")[0]["GrouCode"];
                                    newRow["MembInde"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("SIPDueDate='" + CurrDate + "' AND Sequence=1")[0]["MembInde"];
                                    newRow["SIPDueOn"] = dr["SIPDueOn"];
                                    newRow["MemberName"] = "Total";
                                    // The header row for this date has no SIPAmount, so it adds
                                    // nothing to the sum. Example: plans of 1000, 2000 and 500 due
                                    // on one date give 3500 and "SIP Count : 3".
                                    newRow["SIPAmount"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Compute("SUM(SIPAmount)", "SIPDueDate='" + CurrDate + "'");
                                    newRow["StarDate"] = "SIP Count : " + dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("SIPDueDate='" + CurrDate + "' AND Sequence=1").Length;
                                    newRow["Sequence"] = 2;
                                    dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Rows.Add(newRow);
                                }
                            }

                            // Blocks are ordered by due date, and within a date by Sequence; ties
                            // among details fall to group code, MembInde and fund name.
                            dtSIPDueIntimation = (from t in dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].AsEnumerable()
                                                  orderby t.Field<DateTime>("SIPDueOn"), t.Field<int>("Sequence"), t.Field<string>("GrouCode"), t.Field<Int16?>("MembInde"), t.Field<string>("AMCFundName") ascending
                                                  select t).CopyToDataTable();

                        }
                        else if (Convert.ToInt32(parameters.Item("isInvestorWise").Value) == 3)
                        {
                            // Mode 3 makes one block per distinct AMCID. The header and total take
                            // the AMC text from that AMCID's first row, since the sort groups on
                            // AMC rather than AMCID.
                            distinctTable = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].DefaultView.ToTable(true, "AMCID");

                            foreach (DataRow dr in distinctTable.Rows)
                            {
                                newRow = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].NewRow();

                                // MembID comes from this AMCID's first row, while GrouCode and
                                // MembInde come from its first detail row.
                                newRow["MembID"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"])[0]["MembID"];
                                newRow["GrouID"] = 0;
                                newRow["SIPID"] = 0;
                                newRow["AMC"] = Convert.ToString(dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"])[0]["AMC"]);
                                newRow["GrouCode"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"] + " AND Sequence=1")[0]["GrouCode"];
                                newRow["MembInde"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"] + " AND Sequence=1")[0]["MembInde"];
                                newRow["Sequence"] = 0;
                                dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Rows.Add(newRow);

                                // The header row just added has no AMCID, so as in the other
                                // groupings only detail rows count: a fund house with one detail
                                // row gets no total row.
                                if (dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"]).Length > 1)
                                {
                                    newRow = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].NewRow();
                                    newRow["GrouID"] = 0;
                                    newRow["MembID"] = 0;
                                    newRow["SIPID"] = 0;

                                    newRow["GrouCode"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"] + " AND Sequence=1")[0]["GrouCode"];
                                    newRow["MembInde"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"] + " AND Sequence=1")[0]["MembInde"];
                                    newRow["AMC"] = Convert.ToString(dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"])[0]["AMC"]);
                                    newRow["MemberName"] = "Total";
                                    // The sum and the count read only this AMCID's detail rows.
                                    // Example: SIPAmount 1500 and 2500 give 4000 and "SIP Count :
                                    // 2".
                                    newRow["SIPAmount"] = dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Compute("SUM(SIPAmount)", "AMCID=" + dr["AMCID"]);
                                    newRow["StarDate"] = "SIP Count : " + dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Select("AMCID=" + dr["AMCID"] + " AND Sequence=1").Length;
                                    newRow["Sequence"] = 2;
                                    dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].Rows.Add(newRow);
                                }
                            }

                            // Sorting on AMC, then Sequence, puts each header before its AMC's
                            // details and the total after them. Details then follow GrouCode,
                            // MembInde, due date and Fund.
                            dtSIPDueIntimation = (from t in dsSIPDueIntimation.Tables["RESIPDueIntimationTable"].AsEnumerable()
                                                  orderby t.Field<string>("AMC"), t.Field<int>("Sequence"), t.Field<string>("GrouCode"), t.Field<Int16?>("MembInde"),t.Field<DateTime?>("SIPDueOn"),t.Field<string>("Fund") ascending
                                                  select t).CopyToDataTable();

                        }


                    }

                    // The table is named explicitly so the report finds it under this name. The
                    // old table is removed before the add so two tables with one name never sit in
                    // the DataSet. When no reshaping ran, dtSIPDueIntimation is the fetched table
                    // itself, and removing it first is what lets it be added back.
                    dtSIPDueIntimation.TableName = "RESIPDueIntimationTable";
                    dsSIPDueIntimation.Tables.Remove("RESIPDueIntimationTable");
                    dsSIPDueIntimation.Tables.Add(dtSIPDueIntimation);

                    // A single member is built from the whole DataSet under the report name
                    // MainReport.
                    itemDataMember.DataSource = dsSIPDueIntimation;
                    itemDataMember.ReportName = "MainReport";
                    itemDataMember.ReportObjectType = ReportObjectType.Report;
                    cliDataMbrs.Add(itemDataMember);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // The DataSet is disposed even though it has been handed to the report member; a
                // fetch that failed leaves none to dispose.
                if (dsSIPDueIntimation != null)
                {
                    dsSIPDueIntimation.Dispose();
                }
                objIProcessReportData = null;
            }
            return cliDataMbrs;
        }


        /// <summary>
        /// A new factory is built from dataLibrary on each call and returns the DAL registered
        /// under REOffice.SIPDUE.
        /// </summary>
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory objMFREOfficeDALFactory = null;
            try
            {
                objMFREOfficeDALFactory = new MFREOfficeDALFactory(this.dataLibrary);
                return objMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.SIPDUE);
            }
            catch
            {
                throw;
            }
            finally
            {
                objMFREOfficeDALFactory = null;
            }
        }

        /// <summary>
        /// Returns the dividend earned up to sipEndDate by the lots still held in one folio and
        /// fund, as reinvested plus paid-out amounts. The units that left (the second table) are
        /// taken from the transaction rows in the order they arrive: lots that are used up are
        /// dropped, and the first lot only partly used keeps its remainder. Each kept lot then
        /// earns, for every later dividend, the dividend amount divided by the units held before
        /// it, times the lot's own units.
        /// </summary>
        private double GetDividend(int foliID, int fundID, DateTime sipEndDate)
        {
            CommonLibBL objCommonLibBL = null;
            DataSet dsResult = null;
            DataTable dttransaction = null;
            DataTable dtDividend = null;
            DataTable heldLotsTable = null;
            Decimal DebitUnits = 0;
            bool addRow = false;
            bool toNeedReduceUnits = false;
            DataRow drDividend = null;
            int folioPrev = 0, fundPrev = 0;
            DataRow[] selRows;
            decimal reinvestedDividend, dividendAmount, lotUnits, unitsBeforeDividend, lotDividend, payoutDividend = 0, totalReinvested = 0, totalPayout = 0;
            DataRow[] fltRows;
            double GrandTotal = 0;

            try
            {
                objCommonLibBL = new CommonLibBL(this.dataLibrary);
                dsResult = objCommonLibBL.GetInwardOutwardTransForActiveSIP(foliID, fundID, sipEndDate);
                dttransaction = dsResult.Tables[0];
                dtDividend = dsResult.Tables[1];

                #region Transaction Data Clone and its Results
                heldLotsTable = dttransaction.Clone();
                heldLotsTable.Columns.Add("DiviRE", typeof(double));
                heldLotsTable.Columns.Add("DiviPayout", typeof(double));

                foreach (DataRow dr in dttransaction.Rows)
                {
                    drDividend = null;
                    // The running debit is reset only when FoliID or FundID differs from the
                    // previous row. Rows of one pair are therefore expected to come together;
                    // otherwise the debit is taken again.
                    if (folioPrev != Convert.ToInt32(dr["FoliID"]) || !(fundPrev == Convert.ToInt32(dr["FundID"])))
                    {
                        folioPrev = Convert.ToInt32(dr["FoliID"]);
                        fundPrev = Convert.ToInt32(dr["FundID"]);
                        if (dtDividend.Select("FoliID=" + dr["FoliID"] + " AND FundID=" + dr["FundID"]).Length > 0)
                        {
                            // Math.Abs makes the debit positive whatever sign BalanceUnits has in
                            // the second table.
                            DebitUnits = Math.Abs(Convert.ToDecimal(dtDividend.Compute("SUM(BalanceUnits)", "FoliID=" + dr["FoliID"] + " AND FundID=" + dr["FundID"])));
                        }
                        else
                        {
                            DebitUnits = 0;
                        }
                    }
                    if (DebitUnits > 0)
                    {
                        // Example: 15 units debited against lots of 10 and 8 units. The 10-unit
                        // lot is used up and dropped, leaving a debit of 5, and the 8-unit lot
                        // keeps 3 units.
                        if (Convert.ToDecimal(dr["BalanceUnits"]) <= DebitUnits)
                        {
                            DebitUnits = DebitUnits - Convert.ToDecimal(dr["BalanceUnits"]);
                            addRow = false;
                            toNeedReduceUnits = true;
                        }
                        else
                        {
                            // The reduced units are written back into the source transaction row,
                            // which the dividend share below reads as lotUnits.
                            dr["BalanceUnits"] = Convert.ToDecimal(dr["BalanceUnits"]) - DebitUnits;
                            DebitUnits = 0;
                            drDividend = heldLotsTable.NewRow();
                            drDividend = AddNewRowValues(dr, drDividend);
                            addRow = true;
                            toNeedReduceUnits = true;
                        }
                    }
                    else
                    {
                        drDividend = heldLotsTable.NewRow();
                        drDividend = AddNewRowValues(dr, drDividend);
                        addRow = true;
                        toNeedReduceUnits = false;
                    }
                    if (addRow)
                    {
                        drDividend["BalanceUnits"] = dr["BalanceUnits"];
                        if (toNeedReduceUnits)
                        {
                            // A partly used lot is revalued at its purchase NAV, rounded to two
                            // places half to even. Example: 3 units at 12.345 give 37.035, stored
                            // as 37.04.
                            drDividend["Amount"] = Math.Round(Convert.ToDecimal(drDividend["BalanceUnits"]) * Convert.ToDecimal(drDividend["PurchaseNAV"]), 2);
                        }
                        reinvestedDividend = 0;
                        // Reinvested dividends are TranTypeID 4 rows in the transaction table
                        // dated after this lot; the date is compared through the text put into the
                        // filter string.
                        selRows = dttransaction.Select("FoliID=" + dr["FoliID"] + " AND FundID=" + dr["FundID"] + " AND TranTypeID=4 AND TranDate>'" + dr["TranDate"] + "'");

                        if (selRows.Length > 0)
                        {
                            foreach (DataRow drTemp in selRows)
                            {
                                dividendAmount = Convert.ToDecimal(drTemp["Amount"]);
                                lotUnits = Convert.ToDecimal(dr["BalanceUnits"]);
                                unitsBeforeDividend = GetBalanceUnitsBeforeDividend(Convert.ToInt32(dr["MembID"]), Convert.ToInt32(dr["FoliID"]), Convert.ToInt32(dr["FundID"]), Convert.ToDateTime(drTemp["TranDate"]));

                                // Example: a dividend of 500 paid when 1000 units were held gives
                                // a 200-unit lot 100. A unitsBeforeDividend of zero makes
                                // Decimal.Divide throw.
                                lotDividend = Decimal.Divide(dividendAmount, unitsBeforeDividend) * lotUnits;
                                reinvestedDividend = reinvestedDividend + lotDividend;
                            }

                            // Math.Round on a decimal without digits rounds half to even, so 12.5
                            // is stored as 12.
                            drDividend["DiviRE"] = Math.Round(reinvestedDividend);
                        }
                        else
                        {
                            drDividend["DiviRE"] = 0;
                        }

                        payoutDividend = 0;
                        // Paid-out dividends are TranTypeID 11 rows read from the second table,
                        // not from the transaction table.
                        fltRows = dtDividend.Select("FoliID=" + dr["FoliID"] + " AND FundID=" + dr["FundID"] + " AND TranTypeID=11 AND TranDate>'" + dr["TranDate"] + "'");
                        if (fltRows.Length > 0)
                        {
                            foreach (DataRow drTemp in fltRows)
                            {
                                dividendAmount = Convert.ToDecimal(drTemp["Amount"]);
                                lotUnits = Convert.ToDecimal(dr["BalanceUnits"]);
                                unitsBeforeDividend = GetBalanceUnitsBeforeDividend(Convert.ToInt32(dr["MembID"]), Convert.ToInt32(dr["FoliID"]), Convert.ToInt32(dr["FundID"]), Convert.ToDateTime(drTemp["TranDate"]));

                                lotDividend = Decimal.Divide(dividendAmount, unitsBeforeDividend) * lotUnits;
                                payoutDividend = payoutDividend + lotDividend;

                            }

                            drDividend["DiviPayout"] = Math.Round(payoutDividend);
                        }
                        else
                        {
                            drDividend["DiviPayout"] = 0;
                        }
                        if (drDividend != null)
                        {
                            heldLotsTable.Rows.Add(drDividend);
                        }
                    }
                }

                // Only rows with TranTypeID 3 are kept for the totals. Other kept rows were given
                // dividend shares above but are dropped here.
                selRows = heldLotsTable.Select("TranTypeID<>3");
                if (selRows != null && selRows.Length > 0)
                {
                    foreach (DataRow dr in selRows)
                    {
                        heldLotsTable.Rows.Remove(dr);
                    }
                }
                // If no lot remains, both totals stay 0 and the method returns 0.
                if (heldLotsTable != null && heldLotsTable.Rows.Count > 0)
                {
                    totalReinvested = Convert.ToDecimal(heldLotsTable.Compute("SUM(DiviRE)", ""));
                    totalPayout = Convert.ToDecimal(heldLotsTable.Compute("SUM(DiviPayout)", ""));

                }
                GrandTotal = Convert.ToDouble(totalReinvested + totalPayout);
                #endregion

            }
            catch
            {
                throw;
            }
            return GrandTotal;
        }

        /// <summary>
        /// Copies ten columns of a transaction row into a held-lots row and returns that same row
        /// object. DiviRE and DiviPayout are left for the caller to fill.
        /// </summary>
        private DataRow AddNewRowValues(DataRow inwardRow, DataRow newRow)
        {
            newRow["TranID"] = inwardRow["TranID"];
            newRow["FoliID"] = inwardRow["FoliID"];
            newRow["FundID"] = inwardRow["FundID"];
            newRow["BalanceUnits"] = inwardRow["BalanceUnits"];
            newRow["TranDate"] = inwardRow["TranDate"];
            newRow["Amount"] = inwardRow["Amount"];
            newRow["TranTypeID"] = inwardRow["TranTypeID"];
            newRow["SystematicID"] = inwardRow["SystematicID"];
            newRow["PurchaseNAV"] = inwardRow["PurchaseNAV"];
            newRow["MembID"] = inwardRow["MembID"];

            return newRow;
        }

        /// <summary>
        /// Delegates to a new CommonLibBL on each call. GetDividend calls this once for each
        /// dividend of each kept lot.
        /// </summary>
        public decimal GetBalanceUnitsBeforeDividend(int membID, int foliID, int fundID, DateTime diviDate)
        {
            CommonLibBL objCommonLibBL = null;
            decimal balunits = 0;
            try
            {
                objCommonLibBL = new CommonLibBL(this.dataLibrary);
                balunits = objCommonLibBL.GetBalanceUnitsBeforeDividend(membID, foliID, fundID, diviDate);
                return balunits;
            }
            catch
            {
                throw;
            }
        }
    }
}
