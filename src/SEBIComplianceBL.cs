/*
 * Builds the data for a short-term gain/loss report. The DAL supplies redemption rows, and each
 * redemption is matched first-in-first-out against its folio's purchase lots. Where a load
 * applies, each match is split into exempt and load-bearing units. Matched lines collect in an
 * in-memory table. Only the load-flagged lines are then summed per folio, fund and redemption
 * date, and those sums overwrite the units and amounts of a second DAL result. One DAL object from
 * CreateDALInstance serves every query, told apart only by the parameters passed. A two-parameter
 * call skips all of this and returns the first result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class SEBIComplianceBL
    {

        #region "Declarations And Initializations"

        /// <summary>
        /// Only the constructor sets this. CreateDALInstance passes it to the DAL factory.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion

        #region "Constructors"

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataLib">IN: Specify DataLib.</param>
        public SEBIComplianceBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region "Process Data"

        /// <summary>
        /// It takes the process parameters and returns the data members.
        /// </summary>
        /// <param name="parameters">IN: Process Parameters</param>
        /// <returns>OUT: Datamembers object.</returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            DataSet dataSet = null;
            DataSet dsPurchase = null;
            DataTable dtRedeem = null;
            DataTable dtPurchase = null;
            DataTable dtSTT = null;
            DataRow drFinal = null;
            DataRow drPur = null;
            DataRow drTemp = null;
            DataRow drPurExem = null;
            DataRow[] foundRows = null;
            // Units taken from the current purchase lot. It is zero when the redemption has no
            // units left to match.
            decimal unitsToClear = 0;
            decimal Exemperc = 0;
            decimal ExemUnits = 0;
            // Member and folio of the previous redemption row, both starting at 0. The first row
            // reloads purchases whenever its MembID or FoliID is nonzero.
            int prevMemberID = 0;
            int prevFolioID = 0;
            decimal saleRate = 0;
            decimal loadAmt = 0;
            // Records whether the current lot's load lookup found a positive exemption. It decides
            // how output units and amounts are taken from the scratch rows.
            bool exemExist = false;
            decimal stt = 0;
            decimal redemUnits = 0;
            bool boolNewRow = false;
            DateTime redemDate = new DateTime(1900, 1, 1);
            DateTime purDate = new DateTime(1900, 1, 1);
            TimeSpan span;
            ProcessParameters param = null;
            DataSet dsLoadData = null;
            // Set when the current lot covers all remaining redemption units. It ends the lot loop
            // once that lot's rows are written.
            bool boolAllExem = false;
            decimal nonExemUnit = 0;
            TimeSpan daysSpan;
            int distID = 0;
            DataTable turnOverRatioTable = null;
            DataTable turnOverRatioCopy = null;
            IProcessReportData iprocessReportData = null;

            try
            {
                iprocessReportData = CreateDALInstance();
                // Table 0 holds the redemption rows. An optional table at index 1 is set aside and
                // appended to the final result as TurnOverRatio.
                dataSet = iprocessReportData.ProcessReportData(parameters);

                // With exactly two parameters, the DAL result is returned as it is in one
                // DataMember, and any other count runs the matching below. In both branches only
                // DataSource is set, and ReportName and ReportObjectType keep their defaults.
                if (parameters.Count == 2)
                {
                    dataMembers = new DataMembers();
                    dataMember = new DataMember();
                    dataMember.DataSource = dataSet;
                    dataMembers.Add(dataMember);
                }
                else
                {
                    // Captured now because dataSet is replaced by the final query. A table can
                    // only be reached through the DataSet that holds it.
                    if (dataSet.Tables.Count>1)
                        turnOverRatioTable = dataSet.Tables[1];
                    string startDate = "";
                    string endDate = "";
                    // StartDate, EndDate and DistID are saved to rebuild the parameter set for the
                    // final query. DBLibrary.IsNull converts a null value to a default of the
                    // given type.
                    startDate = Convert.ToString(DBLibrary.IsNull(parameters.Item("StartDate").Value, typeof(string)));
                    endDate = Convert.ToString(DBLibrary.IsNull(parameters.Item("EndDate").Value, typeof(string)));
                    distID = Convert.ToInt32(DBLibrary.IsNull(parameters.Item("DistID").Value, typeof(Int32)));
                    // Renamed so the loop below can address the redemption rows by name.
                    dataSet.Tables[0].TableName = "MainShortTermGainLossTable";


                    // Clone copies the schema only, so dtRedeem starts empty and collects the
                    // matched output lines. dtSTT is a scratch table with the same columns, filled
                    // and emptied once per purchase lot.
                    dtRedeem = dataSet.Tables[0].Clone();
                    dtRedeem.TableName = "REShortTermGainLossTable";

                    dtSTT = dtRedeem.Clone();

                    // Rows of one member and folio must arrive one after another. If they are
                    // interleaved with another folio, the purchases are reloaded and their
                    // drawn-down balances start over.
                    foreach (DataRow dr in dataSet.Tables["MainShortTermGainLossTable"].Rows)
                    {


                        try
                        {
                            // A null SaleRate counts as 0 here. The load branch replaces saleRate
                            // with a reduced rate.
                            if (dr["SaleRate"] == System.DBNull.Value)
                                saleRate = 0;
                            else
                                saleRate = Convert.ToDecimal(dr["SaleRate"]);

                            // STT and RedemUnits are read through their string form, so a null or
                            // empty value becomes 0.
                            stt = String.IsNullOrEmpty(dr["STT"].ToString()) ? decimal.Zero : Convert.ToDecimal(dr["STT"].ToString());
                            redemUnits = String.IsNullOrEmpty(dr["RedemUnits"].ToString()) ? decimal.Zero : Convert.ToDecimal(dr["RedemUnits"].ToString());
                            drTemp = dtRedeem.NewRow();
                            drTemp["MembID"] = dr["MembID"];
                            drTemp["MembInde"] = dr["MembInde"];
                            drTemp["AMCShorName"] = dr["AMCShorName"];
                            drTemp["FundShorName"] = dr["FundShorName"];
                            drTemp["ShorName"] = dr["ShorName"];
                            drTemp["GrouCode"] = dr["GrouCode"];
                            drTemp["GrouName"] = dr["GrouName"];
                            drTemp["FoliNumb"] = dr["FoliNumb"];
                            drTemp["FundID"] = dr["FundID"];
                            drTemp["Fund"] = dr["Fund"];
                            drTemp["RedemDate"] = dr["RedemDate"];
                            drTemp["TranID"] = dr["TranID"];
                            drTemp["RedemAmount"] = dr["RedemAmount"];
                            drTemp["RedemUnits"] = dr["RedemUnits"];
                            drTemp["SaleRate"] = dr["SaleRate"];
                            drTemp["PurcDate"] = dr["PurcDate"];
                            drTemp["Amount"] = dr["Amount"];
                            drTemp["PurcUnit"] = dr["PurcUnit"];
                            drTemp["PurcRate"] = dr["PurcRate"];
                            drTemp["LongTerm"] = dr["LongTerm"];
                            drTemp["ShortTerm"] = dr["ShortTerm"];
                            drTemp["landLine"] = dr["landLine"];
                            drTemp["Mobile"] = dr["Mobile"];
                            drTemp["ConsAddr"] = dr["ConsAddr"];
                            drTemp["BusiEmai"] = dr["BusiEmai"];
                            drTemp["FoliID"] = dr["FoliID"];
                            drTemp["STT"] = dr["STT"];
                            drTemp["Days"] = dr["Days"];
                            drTemp["GrouID"] = dr["GrouID"];
                            drTemp["FundCateID"] = dr["FundCateID"];
                            drTemp["SubCode"] = dr["SubCode"];
                            drTemp["SubName"] = dr["SubName"];
                            drTemp["LoadFlag"] = dr["LoadFlag"];
                            boolNewRow = true;

                            // Purchases are fetched only when the member or folio changes.
                            // Consecutive redemptions of one folio therefore share dtPurchase and
                            // draw down the same BalUnits, which gives first-in-first-out matching
                            // across them.
                            if (prevMemberID != Convert.ToInt32(dr["MembID"]) || prevFolioID != Convert.ToInt32(dr["FoliID"]))
                            {

                                param = new ProcessParameters();
                                // The same DAL is queried here with FolioID and ChkTranLoad
                                // instead of the report parameters, and returns the folio's
                                // purchase lots in table 0.
                                param.Add(new ProcessParameter("FolioID", Convert.ToInt32(dr["FoliID"])));
                                param.Add(new ProcessParameter("ChkTranLoad", 0));
                                dsPurchase = iprocessReportData.ProcessReportData(param);
                                dsPurchase.Tables[0].TableName = "TotalInwardTable";
                                dtPurchase = dsPurchase.Tables["TotalInwardTable"];
                                // BalUnits holds each lot's unmatched units. For example, Units
                                // 100 with adjUnits 30 leaves 70 to match.
                                dtPurchase.Columns.Add("BalUnits", typeof(decimal));
                                foreach (DataRow drP in dtPurchase.Rows)
                                {
                                    drP["BalUnits"] = Convert.ToDecimal(drP["Units"]) - Convert.ToDecimal(drP["adjUnits"]);
                                }

                            }
                            else
                            {
                                foundRows = dtPurchase.Select("FoliID = " + Convert.ToInt32(dr["FoliID"]));
                            }

                            loadAmt = 0;
                            // This reloads the units read above, a null RedemUnits again as 0.
                            redemUnits = System.Convert.ToDecimal(DBLibrary.IsNull(dr["RedemUnits"], typeof(decimal)));

                            // Only this fund's lots with units left are matched, oldest TranDate
                            // first.
                            foundRows = dtPurchase.Select("FoliID = " + Convert.ToInt32(dr["FoliID"]) + " AND  FundID = " + Convert.ToInt32(dr["FundID"]) + " AND BalUnits > 0 ", "TranDate");
                            foreach (DataRow dRow in foundRows)
                            {
                                boolAllExem = false;
                                unitsToClear = 0;

                                // Example: a 150-unit redemption against lots of 100 and 80. The
                                // first lot is emptied (clears 100, leaving 50). The second covers
                                // the rest (clears 50, balance 30) and sets boolAllExem.
                                if (System.Convert.ToDecimal(dRow["BalUnits"]) >= redemUnits)
                                {
                                    unitsToClear = redemUnits;
                                    dRow["AdjUnits"] = unitsToClear;
                                    dRow["BalUnits"] = System.Convert.ToDecimal(dRow["BalUnits"]) - unitsToClear;
                                    dtPurchase.AcceptChanges();
                                    boolAllExem = true;
                                }
                                else
                                {
                                    unitsToClear = System.Convert.ToDecimal(dRow["BalUnits"]);
                                    dRow["AdjUnits"] = unitsToClear;
                                    // The redemption is not yet covered. The remainder carries to
                                    // the next, later lot.
                                    redemUnits = redemUnits - unitsToClear;
                                    dRow["BalUnits"] = 0;
                                }

                                // A zero-unit redemption clears nothing from a lot, so no rows are
                                // written. Because the break below is also skipped, every
                                // remaining lot is passed over the same way.
                                if (unitsToClear == decimal.Zero)
                                    continue;


                                if (!boolNewRow)
                                {
                                    drFinal = dtRedeem.NewRow();
                                }

                                purDate = Convert.ToDateTime(DBLibrary.IsNull(dRow["TranDate"], typeof(DateTime), new DateTime(1900,1,1)));
                                redemDate = Convert.ToDateTime(dr["RedemDate"]);
                                // Days from this lot's purchase to the redemption. The load lookup
                                // receives this as DayDiff.
                                span = Convert.ToDateTime(dr["RedemDate"]).Subtract(Convert.ToDateTime(dRow["TranDate"]));
                                // to find the exemptions in this folio
                                try
                                {
                                    // The load lookup runs only when the redemption row has a
                                    // positive TranLoadAmou. Otherwise one row for the whole lot
                                    // goes to dtSTT at the redemption row's own SaleRate.
                                    if (dr["TranLoadAmou"] != System.DBNull.Value && Convert.ToDecimal(dr["TranLoadAmou"]) > decimal.Zero)
                                    {
                                        param = new ProcessParameters();
                                        param.Add(new ProcessParameter("ChkTranLoad", 0));
                                        param.Add(new ProcessParameter("FundID", Convert.ToInt32(dr["FundID"])));
                                        param.Add(new ProcessParameter("DayDiff", span.Days));
                                        param.Add(new ProcessParameter("RedeemDate", redemDate));
                                        param.Add(new ProcessParameter("OldFundID", dr["OldFundID"]));
                                        // PurcDate uses the lot's SIPRegiDate and falls back to
                                        // its TranDate. A null purchase OldFundID is sent as 0.
                                        param.Add(new ProcessParameter("PurcDate", dRow["SIPRegiDate"] != System.DBNull.Value ? dRow["SIPRegiDate"] : dRow["TranDate"]));
                                        param.Add(new ProcessParameter("PurcOldFundID", (dRow["OldFundID"] == System.DBNull.Value) ? 0 : Convert.ToInt32(dRow["OldFundID"])));
                                        dsLoadData = iprocessReportData.ProcessReportData(param);

                                        // Only the first returned row is read. A Load above zero
                                        // sends the lot down the exempt/non-exempt split, and any
                                        // other result is treated as no load.
                                        if (dsLoadData != null && dsLoadData.Tables[0].Rows.Count > 0 && dsLoadData.Tables[0].Rows[0]["Load"] != System.DBNull.Value && Convert.ToDecimal(dsLoadData.Tables[0].Rows[0]["Load"]) > decimal.Zero)
                                        {
                                            if (dsLoadData.Tables[0].Rows[0]["ExemPerc"] != System.DBNull.Value && Convert.ToDecimal(dsLoadData.Tables[0].Rows[0]["ExemPerc"]) > decimal.Zero)
                                            {
                                                exemExist = true;
                                                Exemperc = Convert.ToDecimal(dsLoadData.Tables[0].Rows[0]["ExemPerc"]);
                                                drPurExem = dtSTT.NewRow();
                                                AddRowValues(dr, ref drPurExem);
                                                // Exempt share of the cleared units. For example,
                                                // ExemPerc 10 on 50 units gives 5 exempt units,
                                                // valued at the lookup SaleRate when it is present.
                                                ExemUnits = Exemperc / 100 * unitsToClear;
                                                drPurExem["RedemUnits"] = ExemUnits;
                                                drPurExem["SaleRate"] = dsLoadData.Tables[0].Rows[0]["SaleRate"] != System.DBNull.Value ? Convert.ToDecimal(dsLoadData.Tables[0].Rows[0]["SaleRate"]) : Convert.ToDecimal(dr["SaleRate"]);
                                                drPurExem["RedemAmount"] = ExemUnits * Convert.ToDecimal(drPurExem["SaleRate"]);
                                                drPurExem["PurcUnit"] = ExemUnits;
                                                drPurExem["Amount"] = Convert.ToDecimal(dr["PurcRate"]) * ExemUnits;
                                                // The exempt row keeps the LoadFlag copied from the
                                                // redemption row. It therefore survives the later
                                                // LoadFlag filter only when that source value is 1.
                                                dtSTT.Rows.Add(drPurExem);
                                            }
                                            else
                                            {
                                                // Without an exemption, ExemUnits goes back to 0 so
                                                // that all cleared units count as non-exempt below.
                                                // The variable otherwise keeps its value across
                                                // lots.
                                                exemExist = false;
                                                Exemperc = 0;
                                                ExemUnits = 0;
                                            }
                                            loadAmt = Convert.ToDecimal(dsLoadData.Tables[0].Rows[0]["Load"]);

                                            decimal sellRateWithLoad = dsLoadData.Tables[0].Rows[0]["SaleRate"] != System.DBNull.Value ? Convert.ToDecimal(dsLoadData.Tables[0].Rows[0]["SaleRate"]) : Convert.ToDecimal(dr["SaleRate"]);
                                            // The sale rate is reduced by the load percentage and
                                            // rounded to 4 places. For example, rate 20 with Load
                                            // 1 gives 20 - 0.2 = 19.8.
                                            saleRate = Math.Round((sellRateWithLoad - (sellRateWithLoad * (loadAmt / 100))),4);

                                            // Non-exempt remainder. For example, 50 cleared minus
                                            // 5 exempt leaves 45, priced at the reduced rate (45 ×
                                            // 19.8 = 891).
                                            nonExemUnit = unitsToClear - ExemUnits;
                                            drPur = dtSTT.NewRow();
                                            AddRowValues(dr, ref drPur);
                                            drPur["RedemUnits"] = nonExemUnit;
                                            drPur["RedemAmount"] = nonExemUnit * saleRate;
                                            drPur["PurcUnit"] = nonExemUnit;
                                            drPur["SaleRate"] = saleRate;
                                            drPur["Amount"] = Convert.ToDecimal(dr["PurcRate"]) * nonExemUnit;
                                            // LoadFlag 1 marks this as a load-bearing row, which
                                            // is what the later filter keeps.
                                            drPur["LoadFlag"] = 1;
                                            dtSTT.Rows.Add(drPur);
                                        }
                                        else
                                        {
                                            exemExist = false;
                                            drPur = dtSTT.NewRow();
                                            // SaleRate is set before AddRowValues, which copies no
                                            // SaleRate column, so this value is not overwritten.
                                            drPur["SaleRate"] = Convert.ToDecimal(dr["SaleRate"]);
                                            AddRowValues(dr, ref drPur);
                                            dtSTT.Rows.Add(drPur);
                                        }
                                    }
                                    else
                                    {
                                        exemExist = false;
                                        drPur = dtSTT.NewRow();
                                        drPur["SaleRate"] = Convert.ToDecimal(dr["SaleRate"]);
                                        AddRowValues(dr, ref drPur);
                                        dtSTT.Rows.Add(drPur);
                                    }

                                }
                                catch (System.Exception)
                                {
                                    throw;
                                }


                                // Each scratch row becomes one output row tied to the current lot.
                                // The purchase date and rate come from the lot, and the other
                                // columns come from the scratch row.
                                foreach (DataRow drDataRow in dtSTT.Rows)
                                {
                                    drTemp = dtRedeem.NewRow();
                                    drTemp["MembID"] = drDataRow["MembID"];
                                    drTemp["MembInde"] = drDataRow["MembInde"];
                                    drTemp["AMCShorName"] = drDataRow["AMCShorName"];
                                    drTemp["FundShorName"] = drDataRow["FundShorName"];
                                    drTemp["ShorName"] = drDataRow["ShorName"];
                                    drTemp["GrouCode"] = drDataRow["GrouCode"];
                                    drTemp["GrouName"] = drDataRow["GrouName"];
                                    drTemp["FoliNumb"] = drDataRow["FoliNumb"];
                                    drTemp["FundID"] = drDataRow["FundID"];
                                    drTemp["Fund"] = drDataRow["Fund"];
                                    drTemp["RedemDate"] = drDataRow["RedemDate"];
                                    drTemp["TranID"] = drDataRow["TranID"];
                                    // With an exemption, units and amounts come from each scratch
                                    // row's own split. Without one, the whole unitsToClear is
                                    // used, priced at the scratch row's SaleRate.
                                    drTemp["RedemAmount"] = exemExist == true ? (Convert.ToDecimal(drDataRow["SaleRate"]) * Convert.ToDecimal(drDataRow["RedemUnits"])) : Convert.ToDecimal(drDataRow["SaleRate"]) * unitsToClear;
                                    drTemp["RedemUnits"] = exemExist == true ? drDataRow["RedemUnits"] : unitsToClear;
                                    drTemp["SaleRate"] = drDataRow["SaleRate"];
                                    drTemp["PurcDate"] = dRow["TranDate"];
                                    drTemp["Amount"] = exemExist == true ? (Convert.ToDecimal(dRow["PurcRate"]) * Convert.ToDecimal(drDataRow["PurcUnit"])) : (Convert.ToDecimal(dRow["PurcRate"]) * unitsToClear);
                                    drTemp["PurcUnit"] = exemExist == true ? drDataRow["PurcUnit"] : unitsToClear;
                                    drTemp["PurcRate"] = dRow["PurcRate"];
                                    drTemp["LongTerm"] = drDataRow["LongTerm"];
                                    drTemp["ShortTerm"] = drDataRow["ShortTerm"];
                                    drTemp["landLine"] = drDataRow["landLine"];
                                    drTemp["Mobile"] = drDataRow["Mobile"];
                                    drTemp["ConsAddr"] = drDataRow["ConsAddr"];
                                    drTemp["BusiEmai"] = drDataRow["BusiEmai"];
                                    drTemp["FoliID"] = drDataRow["FoliID"];
                                    // STT is written only on the first output row for a given
                                    // folio, fund and TranID, and is DBNull on later ones. A
                                    // redemption split across lots or exempt parts therefore
                                    // carries its STT once.
                                    drTemp["STT"] = dtRedeem.Select("FoliID=" + Convert.ToInt32(drDataRow["FoliID"]) + " AND FundID=" + Convert.ToInt32(drDataRow["FundID"]) + " AND TranID=" + Convert.ToInt32(drDataRow["TranID"])).Length == 0 ? drDataRow["STT"] : System.DBNull.Value;
                                    drTemp["Days"] = drDataRow["Days"];
                                    drTemp["GrouID"] = drDataRow["GrouID"];
                                    drTemp["FundCateID"] = drDataRow["FundCateID"];
                                    drTemp["SubCode"] = drDataRow["SubCode"];
                                    drTemp["SubName"] = drDataRow["SubName"];
                                    drTemp["LoadFlag"] = drDataRow["LoadFlag"];

                                    // Days is recomputed from the lot's purchase date, replacing
                                    // the copied value. A null purchase date counts from
                                    // 1900-01-01.
                                    purDate = Convert.ToDateTime(DBLibrary.IsNull(drTemp["PurcDate"], typeof(DateTime), new DateTime(1900, 1, 1)));
                                    redemDate = Convert.ToDateTime(drTemp["RedemDate"]);
                                    daysSpan = redemDate - purDate;
                                    drTemp["Days"] = daysSpan.Days;
                                    dtRedeem.Rows.Add(drTemp);
                                }
                                // Emptied so that the next lot starts with no scratch rows.
                                dtSTT.Rows.Clear();

                                // Once a lot has covered the remaining units, later lots keep
                                // their balances for the folio's next redemption.
                                if (boolAllExem)
                                    break;
                                boolNewRow = false;
                             }
                             // Recorded after matching, so the next row's check can tell whether
                             // to reload purchases.
                             prevFolioID = Convert.ToInt32(dr["FoliID"]);
                             prevMemberID = Convert.ToInt32(dr["MembID"]);
                            
                            
                        
                        boolNewRow = true;
                        }


                        catch (System.Exception exe)
                        {
                            throw exe;
                        }
                    }

                    /*** filter records where LoadFlag is one ***/

                    DataView loadedView = dtRedeem.DefaultView;
                    // Keeps only rows whose LoadFlag is 1. These are the non-exempt rows from the
                    // load branch, plus any row copied from a redemption already flagged 1.
                    // ToTable builds a new table holding just those rows.
                    loadedView.RowFilter = "LoadFlag IN (1)";
                    dtRedeem = loadedView.ToTable();

                    // A fresh parameter set runs the final query. Its result replaces dataSet, so
                    // the redemption table is no longer part of what is returned.
                    parameters = new ProcessParameters();
                    parameters.Add(new ProcessParameter("ChkTranLoad", 0));
                    parameters.Add(new ProcessParameter("DistID", distID));
                    parameters.Add(new ProcessParameter("StartDate", startDate));
                    parameters.Add(new ProcessParameter("EndDate", endDate));
                    dataSet = iprocessReportData.ProcessReportData(parameters);



                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in dataSet.Tables[0].Rows)
                        {
                            // Sums the filtered RedemUnits for this row's folio, fund and
                            // redemption date, with the date embedded in the filter as a quoted
                            // string. Compute returns DBNull when nothing matches, which is read
                            // as 0.
                            decimal totUnits = dtRedeem.Compute("SUM(RedemUnits)", "FoliID=" + dr["FoliID"].ToString() + " and FundID=" + dr["FundID"].ToString() + " and RedemDate = '" + Convert.ToDateTime(dr["Redemption Date"]) + "'") == System.DBNull.Value ? decimal.Zero : Convert.ToDecimal(dtRedeem.Compute("SUM(RedemUnits)", "FoliID=" + dr["FoliID"].ToString() + " and FundID=" + dr["FundID"].ToString() + " and RedemDate = '" + Convert.ToDateTime(dr["Redemption Date"]) + "'"));
                            decimal totAmt = totUnits * Convert.ToDecimal(dr["Sell NAV"]);
                            // Only rows with matched load-bearing units have Units and Amount
                            // overwritten. Amount is units times the row's Sell NAV, so 45 units
                            // at 20 gives 900. Other rows keep the DAL's values.
                            if (totUnits > decimal.Zero)
                            {
                                dr["Units"] = totUnits;
                                dr["Amount"] = totAmt;
                            }
                        }
                    }

                        // The ID columns serve only the matching above and are removed from the
                        // report table.
                        dataSet.Tables[0].Columns.Remove("Foliid");
                        dataSet.Tables[0].Columns.Remove("FundID");

                        if (turnOverRatioTable != null && turnOverRatioTable.Rows.Count > 0)
                        {
                            // A copy is added because a DataTable can belong to only one DataSet,
                            // and the original still belongs to the first result.
                            turnOverRatioCopy = turnOverRatioTable.Copy();
                            dataSet.Tables.Add(turnOverRatioCopy);
                            // Index 1 is the added copy only when the final query returned a
                            // single table.
                            dataSet.Tables[1].TableName = "TurnOverRatio";
                        }

                        dataMembers = new DataMembers();
                        dataMember = new DataMember();
                        dataMember.DataSource = dataSet;
                        dataMembers.Add(dataMember);
                    }

            }
            catch
            {
                throw;
            }
            finally
            {
                iprocessReportData = null;
            }

            return dataMembers;
        }

        #endregion

        #region "Create DAL Instance"

        /// <summary>
        /// It creates the DALFactory instance.
        /// </summary>
        /// <returns>OUT:  Returns the Bralerio.Shared.ProcessReportData value.</returns>
        private IProcessReportData CreateDALInstance()
        {
            Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREOfficeDALFactory dalFactory;

            try
            {
                dalFactory = new Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREOfficeDALFactory(dataLibrary);
                // The DAL returned for REOffice.ShortTermGainLossReport is the one object behind
                // all queries in ProcessData.
                return dalFactory.GetMFREOfficeDAL(REOffice.ShortTermGainLossReport);
            }
            catch
            {
                throw;
            }
            finally
            {
                dalFactory = null;
            }
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Copies a redemption row's descriptive, unit, amount and STT columns onto a scratch row,
        /// filling it in place. SaleRate is not copied, so callers set it themselves, and they
        /// overwrite units and amounts afterwards where a split needs it.
        /// </summary>
        private void AddRowValues(DataRow finalDataRow, ref DataRow exemDataRow)
        {
            try
            {
                exemDataRow["MembID"] = finalDataRow["MembID"];
                exemDataRow["MembInde"] = finalDataRow["MembInde"];
                exemDataRow["AMCShorName"] = finalDataRow["AMCShorName"];
                exemDataRow["FundShorName"] = finalDataRow["FundShorName"];
                exemDataRow["ShorName"] = finalDataRow["ShorName"];
                exemDataRow["GrouCode"] = finalDataRow["GrouCode"];
                exemDataRow["GrouName"] = finalDataRow["GrouName"];
                exemDataRow["FoliNumb"] = finalDataRow["FoliNumb"];
                exemDataRow["FundID"] = finalDataRow["FundID"];
                exemDataRow["Fund"] = finalDataRow["Fund"];
                exemDataRow["RedemDate"] = finalDataRow["RedemDate"];
                exemDataRow["TranID"] = finalDataRow["TranID"];
                exemDataRow["RedemAmount"] = finalDataRow["RedemAmount"];
                exemDataRow["RedemUnits"] = finalDataRow["RedemUnits"];
                exemDataRow["PurcDate"] = finalDataRow["PurcDate"];
                exemDataRow["Amount"] = finalDataRow["Amount"];
                exemDataRow["PurcUnit"] = finalDataRow["PurcUnit"];
                exemDataRow["PurcRate"] = finalDataRow["PurcRate"];
                exemDataRow["LongTerm"] = finalDataRow["LongTerm"];
                exemDataRow["ShortTerm"] = finalDataRow["ShortTerm"];
                exemDataRow["landLine"] = finalDataRow["landLine"];
                exemDataRow["Mobile"] = finalDataRow["Mobile"];
                exemDataRow["ConsAddr"] = finalDataRow["ConsAddr"];
                exemDataRow["BusiEmai"] = finalDataRow["BusiEmai"];
                exemDataRow["FoliID"] = finalDataRow["FoliID"];
                exemDataRow["STT"] = finalDataRow["STT"];
                exemDataRow["Days"] = finalDataRow["Days"];
                exemDataRow["GrouID"] = finalDataRow["GrouID"];
                exemDataRow["FundCateID"] = finalDataRow["FundCateID"];
                exemDataRow["SubCode"] = finalDataRow["SubCode"];
                exemDataRow["SubName"] = finalDataRow["SubName"];
                exemDataRow["LoadFlag"] = finalDataRow["LoadFlag"];                
            }

            catch (System.Exception exe)
            {
                throw exe;
            }
        }
        #endregion
    }
}
