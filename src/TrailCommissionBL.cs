/*
 * Accrues trail commission per folio: units still held are found first-in-first-out and charged a
 * rate on the summed daily NAV of the days they were held. ProcessData groups folio rows by fund
 * and builds that fund's cumulative NAV table via SetCNAV. Then, per folio, it fetches inward,
 * outward and redemption data, nets outwards against inwards in CalCulateFIFO, cuts holdings at
 * each redemption in CalculateTransactionFIFO and writes rows in PopulateMainReportData. Fields
 * carry state between these steps, so SetCNAV must precede GetCNAV and CalculateTransactionFIFO
 * must precede PopulateMainReportData. Rows collect in trailCommissionTable, which is returned as
 * one report only if it is non-empty.
 */
using System;
using System.Data;

using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class TrailCommissionBL
    {
        /// <summary>
        /// Result table: it takes the folio query's schema at the start of each ProcessData call
        /// and collects every commission row across all funds and folios of that call.
        /// </summary>
        private DataTable trailCommissionTable = null;
        private DataSet trailCommissionDataSet = null;
        /// <summary>
        /// Running NAV total for the fund being processed, one row per calendar day of the period;
        /// SetCNAV rebuilds it for each fund and GetCNAV reads it.
        /// </summary>
        private DataTable cNAVTable = null;
        /// <summary>
        /// Remaining-balance slices created when a redemption only partly uses a holding, keyed by
        /// the holding's SrNo; CalculateTransactionFIFO rebuilds it for each folio and
        /// PopulateMainReportData reads it.
        /// </summary>
        private DataTable redemptionTable = null;
        private DataLib dataLibrary = null;
        /// <summary>
        /// Data access object for the current ProcessData call; it is created at the start and
        /// cleared in the finally block, so the helpers that query through it only work during that
        /// call.
        /// </summary>
        private IProcessReportDataEx iprocessReportDataex = null;

        /// <summary>
        /// Optional lookup lists from the caller; each non-empty one narrows the reported holdings
        /// by its matching ID column.
        /// </summary>
        private DataView branchDV = null;
        private DataView distributorDV = null;
        private DataView prinBrokerDV = null;
        private DataView saleChanDV = null;

        #region Constructor

        /// <summary>
        /// Only stores the data library; the data access object is made later, once per ProcessData
        /// call.
        /// </summary>
        public TrailCommissionBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        # region Process Data

        /// <summary>
        /// Expects startDate and endDate parameters plus the TempBranches, TempDistributor,
        /// TempPrincipalBroker and TempSalesChannel DataViews, where a null or empty view adds no
        /// filter. Returns an empty collection when no commission row is produced, and rethrows any
        /// error unchanged.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            // The dates stay strings; each helper converts them with Convert.ToDateTime, so they
            // must parse under the current culture.
            string startDate = parameters.Item("startDate").Value.ToString();
            string endDate = parameters.Item("endDate").Value.ToString();
            DataMembers ReportsTobeGenerated = new DataMembers();
            DataMember dataMember = new DataMember();
            DataSet mainDataSet = null;
            DataTable mainTable = null;
            DataSet inwardOutwardDataSet = null;
            DataTable fundTable = null;
            DataTable inwardTable = null;
            DataTable outwardTable = null;
            DataRow[] outwardRows = null;
            DataTable calCulatedFIFOTable = null;
            DataTable inwardOutwardTable = null;
            DataTable redemptionDetailsTable = null;
            DataRow inwardRow = null;
            DataTable transactionInwardTable = null;
            string inwardTransactionFilter = "";

            try
            {
                // Must exist before any helper runs, since GetInwardOutwardData, GetCommissionRate
                // and SetCNAV all query through this field.
                iprocessReportDataex = CreateDALInstance();

                //GetModuleWiseBranches
                branchDV = (DataView)parameters.Item("TempBranches").Value;
                //GetModuleWiseDistributors
                distributorDV = (DataView)parameters.Item("TempDistributor").Value;
                //GetModuleWisePrincipalBrokers
                prinBrokerDV = (DataView)parameters.Item("TempPrincipalBroker").Value;
                //GetModuleWiseSalesChannels
                saleChanDV = (DataView)parameters.Item("TempSalesChannel").Value;

                // Each row of the first table is treated as one folio holding: its FoliID, AMCId
                // and FundId drive the per-folio queries, and its other columns are copied into
                // every commission row.
                mainDataSet = iprocessReportDataex.ProcessReportData(parameters);
                mainTable = mainDataSet.Tables[0];

                //Get Temple FundTable
                trailCommissionTable = mainDataSet.Tables[0].Clone();

                fundTable = new DataTable();
                fundTable.Columns.Add("FundId", typeof(int));

                foreach (DataRow row in mainTable.Rows)
                {
                    // The Select keeps fundTable free of duplicates; for example, folio rows with
                    // funds 5, 5 and 9 give fundTable rows 5 and 9, so each fund's NAV table is
                    // built once.
                    DataRow[] rows = fundTable.Select("FundId = " + Convert.ToInt32(row["FundId"]));
                    if (rows.Length == 0)
                    {
                        DataRow fundRow = fundTable.NewRow();
                        fundRow["FundId"] = row["FundId"];
                        fundTable.Rows.Add(fundRow);
                    }
                }

                //Set Filter
                if (branchDV != null)
                {
                    // Each active list adds an IN clause, and every clause after the first is
                    // joined with AND; branches 3 and 4 plus distributor 8 give " BranId In (3,4)
                    // AND DistId In (8)".
                    if (branchDV.Count != 0)
                    {
                        inwardTransactionFilter = inwardTransactionFilter + " BranId In " + ConvertDataViewToString(branchDV);
                    }
                }

                if (distributorDV != null)
                {
                    if (distributorDV.Count != 0)
                    {
                        if (inwardTransactionFilter == "")
                        {
                            inwardTransactionFilter = inwardTransactionFilter + " DistId In " + ConvertDataViewToString(distributorDV);
                        }
                        else
                        {
                            inwardTransactionFilter = inwardTransactionFilter + " AND DistId In " + ConvertDataViewToString(distributorDV);
                        }
                    }
                }

                if (prinBrokerDV != null)
                {
                    if (prinBrokerDV.Count != 0)
                    {
                        if (inwardTransactionFilter == "")
                        {
                            inwardTransactionFilter = inwardTransactionFilter + " BrokFromId In " + ConvertDataViewToString(prinBrokerDV);
                        }
                        else
                        {
                            inwardTransactionFilter = inwardTransactionFilter + " AND BrokFromId In " + ConvertDataViewToString(prinBrokerDV);
                        }
                    }
                }

                if (saleChanDV != null)
                {
                    if (saleChanDV.Count != 0)
                    {
                        if (inwardTransactionFilter == "")
                        {
                            inwardTransactionFilter = inwardTransactionFilter + " SaleChanId In " + ConvertDataViewToString(saleChanDV);
                        }
                        else
                        {
                            inwardTransactionFilter = inwardTransactionFilter + " AND SaleChanId In " + ConvertDataViewToString(saleChanDV);
                        }
                    }
                }

                // With no list given, the filter 1=1 lets the later Select return every holding.
                if (inwardTransactionFilter == "")
                {
                    inwardTransactionFilter = "1=1";
                }

                foreach (DataRow fundRow in fundTable.Rows)
                {
                    outwardRows = mainTable.Select("FundID = " + fundRow["FundID"]);
                    // Rebuilds cNAVTable for this fund before any of its folios is priced, because
                    // GetCNAV inside PopulateMainReportData reads it.
                    SetCNAV(startDate, endDate, Convert.ToInt32(fundRow["FundID"]));
                    foreach (DataRow row in outwardRows)
                    {
                        //********GET ALL INWARD AND OUTWARD FOR A FUND AND AMC****
                        inwardOutwardDataSet = GetInwardOutwardData(Convert.ToInt32(row["FoliID"]), Convert.ToInt32(row["AMCId"]), Convert.ToInt32(row["FundId"]), startDate, endDate);
                        // The tables are taken by position: 0 is inwards and 1 is outwards for the
                        // FIFO netting, 2 holds extra rows appended to the holdings afterwards,
                        // and 3 holds the redemptions that CalculateTransactionFIFO slices
                        // against.
                        inwardTable = inwardOutwardDataSet.Tables[0];
                        outwardTable = inwardOutwardDataSet.Tables[1];
                        inwardOutwardTable = inwardOutwardDataSet.Tables[2];
                        redemptionDetailsTable = inwardOutwardDataSet.Tables[3];
                        //Calculate FIFO
                        calCulatedFIFOTable = CalCulateFIFO(inwardTable, outwardTable);
                        //Get Inward Outward Table

                        foreach (DataRow periodRow in inwardOutwardTable.Rows)
                        {
                            // These rows join the holdings only after the outward netting, so
                            // outwards never reduce them; their BalanceUnits still comes from the
                            // Units - AdjUnits expression.
                            inwardRow = calCulatedFIFOTable.NewRow();
                            inwardRow["SrNo"] = periodRow["SrNo"];
                            inwardRow["TranTypeID"] = periodRow["TranTypeId"];
                            inwardRow["TranDate"] = periodRow["TranDate"];
                            inwardRow["DistId"] = periodRow["DistId"];
                            inwardRow["DistName"] = periodRow["DistName"];
                            inwardRow["ARN"] = periodRow["ARN"];
                            inwardRow["BranId"] = periodRow["BranId"];
                            inwardRow["SaleChanId"] = periodRow["SaleChanId"];
                            inwardRow["BrokFromId"] = periodRow["BrokFromId"];
                            inwardRow["Units"] = periodRow["Units"];
                            inwardRow["AdjUnits"] = periodRow["AdjUnits"];
                            inwardRow["TranAdjUnits"] = periodRow["TranAdjUnits"];

                            calCulatedFIFOTable.Rows.Add(inwardRow);
                        }

                        // The column is added after all rows exist, so every holding starts with a
                        // null end date. CalculateTransactionFIFO sets it when a redemption ends
                        // the holding, and a null left at the end means the holding is kept
                        // through endDate.
                        calCulatedFIFOTable.Columns.Add("BalanceDateUpto", typeof(DateTime));

                        //Calculate Transaction FIFO
                        transactionInwardTable = CalculateTransactionFIFO(calCulatedFIFOTable, redemptionDetailsTable, inwardTransactionFilter);
                        //Populate data to main table
                        PopulateMainReportData(transactionInwardTable, row, startDate, endDate);
                    }
                }

                trailCommissionDataSet = new DataSet("RETrailCommissionDataset");
                trailCommissionTable.TableName = "RETrailCommissionTable";
                trailCommissionDataSet.Tables.Add(trailCommissionTable);

                // Only a non-empty result yields a report entry; otherwise the returned collection
                // stays empty.
                if (trailCommissionDataSet.Tables["RETrailCommissionTable"].Rows.Count != 0)
                {
                    dataMember.DataSource = trailCommissionDataSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.DataReport;
                    ReportsTobeGenerated.Add(dataMember);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Cleared after every call, whether it succeeds or fails; the next call creates a
                // fresh object.
                iprocessReportDataex = null;
            }
            return ReportsTobeGenerated;
        }

        /// <summary>
        /// Joins the view's LookUpID values into a parenthesised, comma-separated list for an IN
        /// clause: IDs 4 and 7 give "(4,7)". A null or empty view gives "()", which the callers
        /// avoid by checking Count first.
        /// </summary>
        private string ConvertDataViewToString(DataView dvData)
        {
            string strString = "";
            try
            {
                strString = "(";
                if (dvData != null)
                {
                    if (dvData.Count != 0)
                    {
                        for (int i = 0; i <= dvData.Count - 1; i++)
                        {
                            if (i == dvData.Count - 1)
                            {
                                strString = strString + dvData[i]["LookUpID"].ToString();
                            }
                            else
                            {
                                strString = strString + dvData[i]["LookUpID"].ToString() + ",";
                            }
                        }
                    }
                }
                strString = strString + ")";
                return strString;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the commission rows for one folio from the holdings that CalculateTransactionFIFO
        /// returned: one row per holding with positive BalanceUnits, then one row per redemption
        /// slice of that holding. Each amount is cnav x units x rate / 100 / 365, where cnav is the
        /// sum of daily NAVs over the days held. For example, 100 units held 21 days at NAV 10 with
        /// rate 1 give 210 x 100 x 0.01 / 365, about 0.58.
        /// </summary>
        private void PopulateMainReportData(DataTable fifoTable, DataRow folioRow, string startDate, string endDate)
        {
            int trailDys = 0;
            int unitsAgeDays = 0;
            Double commRate = 0;
            Double cnav = 0;
            DataRow[] fIFORows = null;
            DataRow commissionRow = null;
            DataRow[] redemptionRows = null;

            try
            {
                // Holdings fully netted by outwards have BalanceUnits 0 and are skipped; the date
                // order keeps the output rows chronological.
                fIFORows = fifoTable.Select("BalanceUnits > 0", "TranDate");

                foreach (DataRow fifoRow in fIFORows)
                {
                    commissionRow = trailCommissionTable.NewRow();
                    commissionRow["FoliID"] = folioRow["FoliID"];
                    commissionRow["FoliNumb"] = folioRow["FoliNumb"];
                    commissionRow["AMCName"] = folioRow["AMCName"];
                    commissionRow["FundName"] = folioRow["FundName"];
                    commissionRow["MembShorName"] = folioRow["MembShorName"];
                    commissionRow["AMCId"] = folioRow["AMCId"];
                    commissionRow["FundId"] = folioRow["FundId"];
                    commissionRow["Units"] = folioRow["Units"];
                    commissionRow["NAV"] = folioRow["NAV"];
                    commissionRow["DistName"] = fifoRow["DistName"];
                    commissionRow["ARN"] = fifoRow["ARN"];
                    commissionRow["TranDate"] = fifoRow["TranDate"];
                    // TrailUnit is the balance before any redemption in the period; the slice rows
                    // below carry what remains after each redemption.
                    commissionRow["TrailUnit"] = fifoRow["BalanceUnits"];
                    commissionRow["FundNames"] = folioRow["FundNames"];
                    commissionRow["FolioNumb"] = folioRow["FolioNumb"];
                    commissionRow["InvestorL"] = folioRow["InvestorL"];
                    commissionRow["MembID"] = folioRow["MembID"];

                    // A set end date means a redemption cut the holding, so days run from the
                    // later of TranDate and startDate up to that date, excluding it. Otherwise the
                    // holding lasts through endDate, which is counted, hence the + 1. For a period
                    // of 1 to 30 Apr with a purchase on 10 Apr, no end gives 21 days and an end on
                    // 15 Apr gives 5.
                    if (fifoRow["BalanceDateUpto"] != DBNull.Value)
                    {
                        if (Convert.ToDateTime(fifoRow["TranDate"]) > Convert.ToDateTime(startDate))
                        {
                            TimeSpan timeSpan = Convert.ToDateTime(fifoRow["BalanceDateUpto"]) - Convert.ToDateTime(fifoRow["TranDate"]);
                            trailDys = timeSpan.Days;
                        }
                        else
                        {
                            TimeSpan timeSpan = Convert.ToDateTime(fifoRow["BalanceDateUpto"]) - Convert.ToDateTime(startDate);
                            trailDys = timeSpan.Days;
                        }
                    }
                    else
                    {
                        if (Convert.ToDateTime(fifoRow["TranDate"]) > Convert.ToDateTime(startDate))
                        {
                            TimeSpan timeSpan = Convert.ToDateTime(endDate) - Convert.ToDateTime(fifoRow["TranDate"]);
                            trailDys = timeSpan.Days + 1;
                        }
                        else
                        {
                            TimeSpan timeSpan = Convert.ToDateTime(endDate) - Convert.ToDateTime(startDate);
                            trailDys = timeSpan.Days + 1;
                        }

                    }
                    commissionRow["TrailFor"] = trailDys;
                    // Age is measured against startDate, so units bought before the period also
                    // count the days before it; the rate lookup below uses this age.
                    unitsAgeDays = CalculateUnitsAgeDays(Convert.ToDateTime(fifoRow["TranDate"]), Convert.ToDateTime(startDate), trailDys);
                    commissionRow["UnitsAgeDays"] = unitsAgeDays;

                    // The rate is looked up for the purchase date, and a missing rate comes back
                    // as 0.
                    commRate = GetCommissionRate(Convert.ToInt32(folioRow["FundId"]), Convert.ToInt32(folioRow["offerer"]), Convert.ToInt32(folioRow["OffeId"]), Convert.ToInt32(fifoRow["TranTypeId"]), unitsAgeDays, Convert.ToDateTime(fifoRow["TranDate"]));
                    commissionRow["CommRate"] = commRate;

                    DateTime tranDate = Convert.ToDateTime(fifoRow["TranDate"]);
                    // Holdings bought before the period start their NAV window at startDate, since
                    // cNAVTable only covers the period; GetCNAV then sums trailDys days from the
                    // chosen date.
                    if (tranDate >= Convert.ToDateTime(startDate))
                    {
                        cnav = GetCNAV(trailDys, DateLibrary.ConvertDateToInternational(tranDate));
                    }
                    else
                    {
                        cnav = GetCNAV(trailDys, startDate);
                    }

                    // Dividing by 100 and by 365 treats commRate as a yearly percentage applied to
                    // each day's NAV, which fits because cnav is a sum of daily NAVs.
                    commissionRow["CommAmount"] = cnav * Convert.ToDouble(fifoRow["BalanceUnits"]) * (commRate / 100) / 365;

                    // A zero amount is still kept here, while the slice rows below need a strictly
                    // positive amount.
                    if (Convert.ToDouble(commissionRow["CommAmount"]) >= 0)
                    {
                        trailCommissionTable.Rows.Add(commissionRow);
                    }

                    //*******************************For Subdividing records for Redeemed Units During Period************************
                    string filterExpression = "SrNo = " + Convert.ToInt32(fifoRow["SrNo"]);
                    // Slices for this holding are matched by SrNo and taken in redemption-date
                    // order; redemptionTable was rebuilt for this folio, so slices from another
                    // folio cannot match.
                    redemptionRows = redemptionTable.Select(filterExpression, "TranDate");

                    foreach (DataRow redemptionRow in redemptionRows)
                    {
                        commissionRow = trailCommissionTable.NewRow();
                        commissionRow["FoliID"] = folioRow["FoliID"];
                        commissionRow["FoliNumb"] = folioRow["FoliNumb"];
                        commissionRow["AMCName"] = folioRow["AMCName"];
                        commissionRow["FundName"] = folioRow["FundName"];
                        commissionRow["MembShorName"] = folioRow["MembShorName"];
                        commissionRow["AMCId"] = folioRow["AMCId"];
                        commissionRow["FundId"] = folioRow["FundId"];
                        commissionRow["Units"] = folioRow["Units"];
                        commissionRow["NAV"] = folioRow["NAV"];
                        commissionRow["DistName"] = fifoRow["DistName"];
                        commissionRow["ARN"] = fifoRow["ARN"];
                        commissionRow["TranDate"] = fifoRow["TranDate"];
                        // Each slice carries the units left after its redemption, while its
                        // TranDate stays the purchase date so the report ties it to the original
                        // holding.
                        commissionRow["TrailUnit"] = redemptionRow["BalanceUnits"];
                        commissionRow["FundNames"] = folioRow["FundNames"];
                        commissionRow["FolioNumb"] = folioRow["FolioNumb"];
                        commissionRow["InvestorL"] = folioRow["InvestorL"];
                        commissionRow["MembID"] = folioRow["MembID"];
                        // A slice starts on its redemption date. It ends just before the next
                        // redemption that cut it, or runs through endDate inclusive. For example,
                        // a slice from 15 Apr ending 22 Apr gives 7 days, and one left open in a
                        // period ending 30 Apr gives 16.
                        if (redemptionRow["BalanceDateUpto"] != DBNull.Value)
                        {
                            TimeSpan timeSpan = Convert.ToDateTime(redemptionRow["BalanceDateUpto"]) - Convert.ToDateTime(redemptionRow["TranDate"]);
                            trailDys = timeSpan.Days;
                        }
                        else
                        {
                            TimeSpan timeSpan = Convert.ToDateTime(endDate) - Convert.ToDateTime(redemptionRow["TranDate"]);
                            trailDys = timeSpan.Days + 1;
                        }
                        commissionRow["TrailFor"] = trailDys;
                        // The age still counts from the original purchase date (to the slice
                        // date, then its trail days); the rate lookup, though, uses the redemption date.
                        unitsAgeDays = CalculateUnitsAgeDays(Convert.ToDateTime(fifoRow["TranDate"]), Convert.ToDateTime(redemptionRow["TranDate"]), trailDys);
                        commissionRow["UnitsAgeDays"] = unitsAgeDays;

                        commRate = GetCommissionRate(Convert.ToInt32(folioRow["FundId"]), Convert.ToInt32(folioRow["offerer"]), Convert.ToInt32(folioRow["OffeId"]), Convert.ToInt32(fifoRow["TranTypeId"]), unitsAgeDays, Convert.ToDateTime(redemptionRow["TranDate"]));
                        commissionRow["CommRate"] = commRate;

                        // The slice's NAV window starts on the redemption date, so it picks up
                        // exactly where the holding's own window, which excludes that day,
                        // stopped.
                        tranDate = Convert.ToDateTime(redemptionRow["TranDate"]);
                        if (tranDate >= Convert.ToDateTime(startDate))
                        {
                            cnav = GetCNAV(trailDys, DateLibrary.ConvertDateToInternational(tranDate));
                        }
                        else
                        {
                            cnav = GetCNAV(trailDys, startDate);
                        }

                        commissionRow["CommAmount"] = cnav * Convert.ToDouble(redemptionRow["BalanceUnits"]) * (commRate / 100) / 365;


                        if (Convert.ToDouble(commissionRow["CommAmount"]) > 0)
                        {
                            trailCommissionTable.Rows.Add(commissionRow);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the GetInwardOutwardData query for one folio, AMC and fund over the period;
        /// ProcessData reads four tables from the result by position.
        /// </summary>
        private DataSet GetInwardOutwardData(int folioID, int amcID, int fundID, string startDate, string endDate)
        {
            try
            {
                DataSet inwardOutwardDataSet = new DataSet();
                ProcessParameters parameters = null;

                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("foliId", folioID));
                parameters.Add(new ProcessParameter("amcId", amcID));
                parameters.Add(new ProcessParameter("fundId", fundID));
                parameters.Add(new ProcessParameter("startDate", startDate));
                parameters.Add(new ProcessParameter("endDate", endDate));
                inwardOutwardDataSet = iprocessReportDataex.ProcessReportDataEx(parameters, "GetInwardOutwardData");

                return inwardOutwardDataSet;
            }
            catch
            {
                throw;
            }
        }

        //Create Temp Fifo Table
        private DataTable CalCulateFIFO(DataTable inwardTable, DataTable outwardTable)
        {
            // Nets each outward against the inwards, oldest first, by adding to their AdjUnits,
            // and returns the same inward table with those changes. For example, inwards of 100
            // (Jan) and 50 (Feb) against an outward of 120: the first gets AdjUnits +100 and the
            // second +20, leaving BalanceUnits of 0 and 30.
            try
            {
                // Because this is an expression column, BalanceUnits recomputes as AdjUnits grows,
                // so each Select below sees the effect of the earlier outwards.
                inwardTable.Columns.Add("BalanceUnits", typeof(decimal), "Units - AdjUnits");

                foreach (DataRow outwardRow in outwardTable.Rows)
                {
                    Double units = 0;
                    Double balInwardUnits = 0;
                    Double outInwardAdjUnits = 0;

                    units = Convert.ToDouble(outwardRow["Units"]);
                    // The inwards are reselected for every outward so that used-up holdings drop
                    // out; outward units beyond the total remaining balance are left unmatched.
                    DataRow[] inwardRows = inwardTable.Select("BalanceUnits > 0", "TranDate");
                    foreach (DataRow inwardRow in inwardRows)
                    {
                        balInwardUnits = Convert.ToDouble(inwardRow["BalanceUnits"]);
                        if (balInwardUnits >= units)
                        {
                            outInwardAdjUnits = units;
                            units = 0;
                        }
                        else
                        {
                            units = units - balInwardUnits;
                            outInwardAdjUnits = balInwardUnits;
                        }

                        inwardRow["AdjUnits"] = Convert.ToDouble(inwardRow["AdjUnits"]) + outInwardAdjUnits;

                        if (units <= 0)
                        {
                            break;
                        }
                    }
                }

                return inwardTable;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Second FIFO pass, against the redemptions: each redemption uses up holdings oldest first
        /// through TranAdjUnits. When a redemption leaves a holding partly used, a slice with the
        /// remainder and the redemption date goes into redemptionTable, and the holding (or its
        /// previous slice) gets that date as BalanceDateUpto. For example, 100 units redeemed by 30
        /// on 15 Apr and by 20 on 22 Apr: the holding ends on 15 Apr, with slices of 70 (15 to 22
        /// Apr) and 50 (from 22 Apr).
        /// </summary>
        private DataTable CalculateTransactionFIFO(DataTable inwardTable, DataTable outwardTable, string filter)
        {
            Double units = 0;
            Double balInwardUnitsTransaction = 0;
            Double balanceRedemptionUnits = 0;
            Double outInwardAdjUnits = 0;
            DataRow[] inwardRows = null;
            int index = 0;
            DataRow[] rows = null;
            DataTable tranInwardsTable = null;
            DataRow[] filteredRows = null;

            try
            {
                // The balance left after the redemptions handled so far; it recomputes as
                // TranAdjUnits grows.
                inwardTable.Columns.Add("BalanceUnitsTransaction", typeof(decimal), "BalanceUnits - TranAdjUnits");
                // Resets the shared slice table, so the previous folio's slices are dropped before
                // this folio's are built.
                DesignRedemptionTable();
                // A schema-only copy that receives the filtered holdings at the end.
                tranInwardsTable = inwardTable.Clone();

                for (int i = 0; i <= outwardTable.Rows.Count - 1; i++)
                {
                    outInwardAdjUnits = 0;
                    units = Convert.ToDouble(outwardTable.Rows[i]["Units"]);
                    inwardRows = inwardTable.Select("BalanceUnitsTransaction > 0", "TranDate");

                    for (int j = 0; j <= inwardRows.Length - 1; j++)
                    {
                        balInwardUnitsTransaction = Convert.ToDouble(inwardRows[j]["BalanceUnitsTransaction"]);
                        if (balInwardUnitsTransaction >= units)
                        {
                            balanceRedemptionUnits = balInwardUnitsTransaction - units;

                            if (balanceRedemptionUnits != 0)
                            {
                                // Checks whether an earlier redemption already cut this holding:
                                // if so, the table's last row is taken as the slice to close;
                                // otherwise the holding row itself is closed.
                                rows = redemptionTable.Select("SrNo = " + Convert.ToInt32(inwardRows[j]["SrNo"]));

                                DataRow redemptionRow = redemptionTable.NewRow();
                                redemptionRow["SrNo"] = inwardRows[j]["SrNo"];
                                redemptionRow["TranDate"] = outwardTable.Rows[i]["TranDate"];
                                redemptionRow["BalanceUnits"] = balanceRedemptionUnits;

                                if (rows.Length != 0)
                                {
                                    index = redemptionTable.Rows.Count;
                                    redemptionTable.Rows[index - 1]["BalanceDateUpto"] = outwardTable.Rows[i]["TranDate"];
                                }
                                else
                                {
                                    inwardRows[j]["BalanceDateUpto"] = outwardTable.Rows[i]["TranDate"];
                                }
                                redemptionTable.Rows.Add(redemptionRow);
                            }
                            else
                            {
                                // An exact match uses the inward up completely on this date, so no
                                // slice is added; an inward already cut keeps its own end date, and
                                // its latest slice (the last row, as above) ends here instead.
                                (inwardRows[j]["BalanceDateUpto"] == DBNull.Value ? inwardRows[j] : redemptionTable.Rows[redemptionTable.Rows.Count - 1])["BalanceDateUpto"] = outwardTable.Rows[i]["TranDate"];
                            }
                            outInwardAdjUnits = units;
                            units = 0;
                        }
                        else
                        {
                            // Used up as well: the inward, or its latest slice, ends here.
                            (inwardRows[j]["BalanceDateUpto"] == DBNull.Value ? inwardRows[j] : redemptionTable.Rows[redemptionTable.Rows.Count - 1])["BalanceDateUpto"] = outwardTable.Rows[i]["TranDate"];
                            units = units - balInwardUnitsTransaction;
                            outInwardAdjUnits = balInwardUnitsTransaction;
                        }

                        // Records how much of this holding the redemption used, which lowers
                        // BalanceUnitsTransaction for the next redemption's Select.
                        inwardRows[j]["TranAdjUnits"] = Convert.ToDouble(inwardRows[j]["TranAdjUnits"]) + outInwardAdjUnits;

                        if (units <= 0)
                        {
                            break;
                        }
                    }
                }

                // The filter is applied only after both FIFO passes, so holdings outside the
                // selected branches, distributors, brokers or channels still absorb redemptions in
                // date order and are simply left out of the result.
                filteredRows = inwardTable.Select(filter);

                foreach (DataRow row in filteredRows)
                {
                    DataRow tranInwardRow = tranInwardsTable.NewRow();
                    tranInwardRow["SrNo"] = row["SrNo"];
                    tranInwardRow["TranTypeID"] = row["TranTypeId"];
                    tranInwardRow["TranDate"] = row["TranDate"];
                    tranInwardRow["DistId"] = row["DistId"];
                    tranInwardRow["DistName"] = row["DistName"];
                    tranInwardRow["ARN"] = row["ARN"];
                    tranInwardRow["BranId"] = row["BranId"];
                    tranInwardRow["SaleChanId"] = row["SaleChanId"];
                    tranInwardRow["BrokFromId"] = row["BrokFromId"];
                    tranInwardRow["Units"] = row["Units"];
                    tranInwardRow["AdjUnits"] = row["AdjUnits"];
                    tranInwardRow["TranAdjUnits"] = row["TranAdjUnits"];
                    tranInwardRow["BalanceDateUpto"] = row["BalanceDateUpto"];
                    tranInwardRow["BalanceUnits"] = row["BalanceUnits"];
                    tranInwardRow["BalanceUnitsTransaction"] = row["BalanceUnitsTransaction"];
                    tranInwardsTable.Rows.Add(tranInwardRow);
                }
                return tranInwardsTable;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Slice columns: SrNo links a slice to its holding, TranDate is the redemption date it
        /// starts on, BalanceUnits is the units left, and BalanceDateUpto is the next cutting
        /// redemption date, or null while the slice is open.
        /// </summary>
        private void DesignRedemptionTable()
        {
            try
            {
                redemptionTable = new DataTable();
                redemptionTable.Columns.Add("SrNo", typeof(int));
                redemptionTable.Columns.Add("TranDate", typeof(DateTime));
                redemptionTable.Columns.Add("BalanceUnits", typeof(double));
                redemptionTable.Columns.Add("BalanceDateUpto", typeof(DateTime));
            }
            catch
            {
                throw;
            }
        }

        private int CalculateTrailDays(DateTime inwardDate, DateTime startDate, DateTime endDate)
        {
            int trailDys = 0;
            TimeSpan timeSpan = endDate - startDate;
            try
            {
                if (inwardDate <= startDate)
                {
                    trailDys = timeSpan.Days;
                }
                else
                {
                    if (inwardDate <= endDate)
                    {
                        trailDys = (inwardDate - startDate).Days;
                    }
                }
                return trailDys + 1;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Age in days at the end of the trail window: the days from purchase to startDate plus
        /// trailDays, or just trailDays when the purchase falls after startDate. For example, a
        /// purchase on 1 Jan with startDate 1 Apr of a non-leap year and 30 trail days gives 90 +
        /// 30 = 120.
        /// </summary>
        private int CalculateUnitsAgeDays(DateTime inwardDate, DateTime startDate, int trailDays)
        {
            int unitAgeDays = 0;
            TimeSpan timeSpan = startDate - inwardDate;

            try
            {
                if (inwardDate <= startDate)
                {
                    unitAgeDays = timeSpan.Days + trailDays;
                }
                else
                {
                    unitAgeDays = trailDays;
                }

                return unitAgeDays;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the GetCommissionRate query with the fund, the offer fields, the transaction type,
        /// the age in days and the date as DateLibrary formats it, then takes BrokRate from the
        /// first row. With no row the rate is 0, so that row's amount is 0.
        /// </summary>
        private double GetCommissionRate(int fundID, int offerer, int offeID, int tranTypeID, int unitDays, DateTime inwardDate)
        {
            try
            {
                double commisionRate = 0;
                DataSet commissionRateDataSet = null;
                ProcessParameters parameters = null;
                string dateString = DateLibrary.ConvertDateToInternational(inwardDate);

                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("fundId", fundID));
                parameters.Add(new ProcessParameter("offerer", offerer));
                parameters.Add(new ProcessParameter("offeID", offeID));
                parameters.Add(new ProcessParameter("tranTypeID", tranTypeID));
                parameters.Add(new ProcessParameter("unitDays", unitDays));
                parameters.Add(new ProcessParameter("tranDate", dateString));

                commissionRateDataSet = iprocessReportDataex.ProcessReportDataEx(parameters, "GetCommissionRate");

                if (commissionRateDataSet.Tables[0].Rows.Count != 0)
                {
                    commisionRate = Convert.ToDouble(commissionRateDataSet.Tables[0].Rows[0]["BrokRate"]);
                }

                return commisionRate;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sums the daily NAVs over trailDys days beginning on startDate as the difference of two
        /// running totals: the total on the day before, and the total on startDate - 1 + trailDys.
        /// For example, from 10 Apr for 21 days it takes the total at 30 Apr minus the total at 9
        /// Apr, which is the NAVs of 10 to 30 Apr. A date missing from cNAVTable counts as 0, so on
        /// the period's first day the end total is used alone; an empty table gives 0.
        /// </summary>
        private double GetCNAV(int trailDys, string startDate)
        {
            double cnav = 0;
            double startCNAV = 0;
            double endCNAV = 0;
            DataRow[] rows = null;
            DateTime cnavStartDate;
            string dateString;
            string startDtString;

            try
            {
                cnavStartDate = Convert.ToDateTime(startDate);
                cnavStartDate = cnavStartDate.AddDays(-1);

                if (cNAVTable.Rows.Count != 0)
                {

                    dateString = DateLibrary.ConvertDateToInternational(cnavStartDate);
                    rows = cNAVTable.Select("NAVDate = '" + dateString + "'");
                    if (rows.Length != 0)
                    {
                        startCNAV = Convert.ToDouble(rows[0]["CNAV"]);
                    }

                    cnavStartDate = cnavStartDate.AddDays(trailDys);
                    startDtString = DateLibrary.ConvertDateToInternational(cnavStartDate);
                    rows = cNAVTable.Select("NAVDate = '" + startDtString + "'");
                    if (rows.Length != 0)
                    {
                        endCNAV = Convert.ToDouble(rows[0]["CNAV"]);
                    }

                    cnav = endCNAV - startCNAV;
                }
                return cnav;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds cNAVTable with one row per calendar day from startDate to endDate inclusive, each
        /// holding that day's NAV and the running total so far. A day whose NAV is absent, null or
        /// 0 reuses the previous day's NAV; on the first day it falls back to the latest earlier
        /// NAV in the fetched data, or to 0. For example, NAVs of 10, missing and 11 give running
        /// totals of 10, 20 and 31.
        /// </summary>
        private void SetCNAV(string startDate, string endDate, int fundID)
        {
            Double CNAV = 0;
            string tDate;
            DataSet navDataSet = null;
            DataTable nAvTable = null;
            ProcessParameters parameters = null;
            DataRow[] rows;
            DataView dv;
            bool isNAVMissing = false;
            try
            {
                TimeSpan timeSpan = Convert.ToDateTime(endDate) - Convert.ToDateTime(startDate);

                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("fundID", fundID));
                parameters.Add(new ProcessParameter("startDate", startDate));
                parameters.Add(new ProcessParameter("endDate", endDate));
                navDataSet = iprocessReportDataex.ProcessReportDataEx(parameters, "GetDailyNAV");
                nAvTable = navDataSet.Tables[0];

                cNAVTable = nAvTable.Clone();
                DateTime trDate = Convert.ToDateTime(startDate);
                DataRow cnavRow = null;

                // The loop runs timeSpan.Days + 1 times and adds a row on every pass, so Rows[i -
                // 1] below is always the previous day.
                for (int i = 0; i <= timeSpan.Days; i++)
                {
                    cnavRow = cNAVTable.NewRow();
                    tDate = DateLibrary.ConvertDateToInternational(trDate);
                    rows = nAvTable.Select("NAVDATE = '" + tDate + "'");
                    if (rows.Length != 0)
                    {
                        // A database null comes through as DBNull, so a day with a null NAV is
                        // treated as a gap.
                        if (rows[0]["NAV"] != DBNull.Value)
                        {
                            if (Convert.ToDouble(rows[0]["NAV"]) != 0)
                            {
                                CNAV += Convert.ToDouble(rows[0]["NAV"]);
                                cnavRow["NAVDate"] = trDate.Date;
                                cnavRow["NAV"] = Convert.ToDouble(rows[0]["NAV"]);
                                cnavRow["CNAV"] = CNAV;

                            }
                            else
                            {
                                isNAVMissing = true;
                            }
                        }
                        else
                        {
                            isNAVMissing = true;
                        }
                    }
                    else
                    {
                        isNAVMissing = true;
                    }
                    if (isNAVMissing)
                    {
                        isNAVMissing = false;
                        if (cNAVTable.Rows.Count == 0)
                        {
                            // Only reachable on the first day, since every later day has a
                            // previous row; the search covers only the rows the GetDailyNAV query
                            // returned.
                            dv = nAvTable.DefaultView;
                            dv.RowFilter = "NAVDate < '" + tDate + "'";
                            dv.Sort = "NAVDate Desc";
                            if (dv.Count != 0)
                            {
                                CNAV += Convert.ToDouble(dv[0].Row["NAV"]);
                                cnavRow["NAVDate"] = trDate.Date;
                                cnavRow["NAV"] = Convert.ToDouble(dv[0].Row["NAV"]);
                                cnavRow["CNAV"] = CNAV;
                            }
                            else
                            {
                                CNAV += 0;
                                cnavRow["NAVDate"] = trDate.Date;
                                cnavRow["NAV"] = 0;
                                cnavRow["CNAV"] = CNAV;
                            }

                        }
                        else
                        {
                            // Carries the previous day's NAV forward and still adds it to the
                            // running total, so a gap day is priced at the last known NAV.
                            CNAV += Convert.ToDouble(cNAVTable.Rows[i - 1]["NAV"]);
                            cnavRow["NAVDate"] = trDate.Date;
                            cnavRow["NAV"] = Convert.ToDouble(cNAVTable.Rows[i - 1]["NAV"]);
                            cnavRow["CNAV"] = CNAV;
                        }

                    }
                    
                    trDate = trDate.AddDays(1);
                    
                    cNAVTable.Rows.Add(cnavRow);
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Create DAL Instance

        /// <summary>
        /// Gets the extended data access object for the trail commission report from the factory,
        /// bound to the data library passed to the constructor.
        /// </summary>
        private IProcessReportDataEx CreateDALInstance()
        {
            try
            {
                MFREOfficeDALFactory factory = new MFREOfficeDALFactory(dataLibrary);
                return factory.GetMFREOfficeDALEx(Bralerio.Shared.VMGold.MF.REOffice.RE_TRAIL_COMMISSION);
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
