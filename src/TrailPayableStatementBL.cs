/*
 * Computes the trail commission payable on each folio's holdings over a date range and returns it
 * as one report table. ProcessData loads the folios, then for each distinct fund builds a
 * day-by-day cumulative NAV table. For each folio of that fund it loads purchases, redemptions and
 * other transactions and matches redemptions to lots oldest first in two passes. The second pass
 * also splits lots into dated remainders. Each remaining lot and remainder then becomes an output
 * row with days held, age, a looked-up rate and an amount. The DAL instance, cNAVTable and
 * redemptionTable are fields shared between these steps, so the order of calls matters.
 */
#region Using Directives
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;

#endregion

//Namespace of TrailPayableStatementBL
namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// This class contains business process for TrailPayableStatement Report
    /// </summary>
    public class TrailPayableStatementBL
    {
        #region Data Elements
        /// <summary>
        /// Output table, cloned from the folio query's first table so it has the same columns.
        /// Every report row for every fund and folio of one ProcessData call is added here.
        /// </summary>
        DataTable trailCommissionTable = null;
        /// <summary>
        /// Wraps trailCommissionTable under the DataSet and table names the report reads.
        /// </summary>
        DataSet trailCommissionDataSet = null;
        /// <summary>
        /// One row per calendar day of the range for the fund being processed, holding that day's
        /// NAV and the running total CNAV. SetCNAV rebuilds it for each fund and GetCNAV reads it.
        /// </summary>
        DataTable cNAVTable = null;
        /// <summary>
        /// Remainder rows of lots split by a redemption: the lot's SrNo, the split date, the units
        /// left and the date the remainder itself ends. CalculateTransactionFIFO recreates it for
        /// each folio and PopulateMainReportData reads it.
        /// </summary>
        DataTable redemptionTable = null;
        DataLib dataLibrary = null;
        /// <summary>
        /// Optional selections of sales channels, AMCs and funds from the caller. Their LookUpID
        /// values become the IN lists of the filter built by GetSortFilterString.
        /// </summary>
        DataView saleChanDV = null;
        DataView amcDV = null;
        DataView fundDV = null;
        /// <summary>
        /// Set at the start of ProcessData and cleared in its finally block. Every helper that
        /// queries data goes through it, so the helpers work only while ProcessData is running.
        /// </summary>
        IProcessReportDataEx iprocessReportDataex = null;
        /// <summary>
        /// Taken from the WithZero parameter. When true, lots whose looked-up rate is zero or less
        /// still produce output rows.
        /// </summary>
        bool isZeroBrokRateAllow = false;
        #endregion

        #region Constructor for Data Intilization
        /// <summary>
        /// stores the DatalIBrary object
        /// </summary>
        /// <param name="dataLib"></param>
        public TrailPayableStatementBL(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }
        /// <summary>
        /// Creates instance of MFREOfficeDALFactory Class
        /// </summary>
        /// <returns></returns>
        #region CreateDALInstance
        private IProcessReportDataEx CreateDALInstance()
        {
            // Builds a factory over the stored DataLib and asks it for the extended DAL keyed to
            // this report. Clearing the local in finally does not affect the instance returned.
            MFREOfficeDALFactory dalFactory = null;
            try
            {
                dalFactory = new MFREOfficeDALFactory(dataLibrary);
                return dalFactory.GetMFREOfficeDALEx(REOffice.TrailPayableStatementDAL);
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
        #endregion
        #region Methodes
        #region ProcessData
        /// <summary>
        /// Builds the trail commission data for the report
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            // The dates arrive as strings and are parsed with Convert.ToDateTime wherever they are
            // compared, so they must parse under the current culture.
            string startDate = parameters.Item("startDate").Value.ToString();
            string endDate = parameters.Item("endDate").Value.ToString();
            string orderBy = parameters.Item("orderBy").Value.ToString();
            DataMembers dms = new DataMembers();
            DataMember dm = new DataMember();
            DataSet dsFolio = null;
            DataTable foliosTable = null;
            DataSet dsInwardOutwardData = null;
            DataTable fifoTable = null;
            DataTable tableDistinctFunds = null;
            DataTable inwardTable = null;
            DataTable outwardTable = null;
            DataTable summaryTable = null;
            DataTable transactionTable = null;
            DataRow rowFifo = null;
            DataRow[] rowFolios = null;
            string sortFilterString = "";
            try
            {
                // The DAL must exist before any helper below runs, since they all call it through
                // the field.
                this.iprocessReportDataex = CreateDALInstance();
                // These casts throw InvalidCastException if a value is not a DataView. A null
                // value passes through, and GetSortFilterString treats it as no restriction.
                this.saleChanDV = (DataView)parameters.Item("TempSalesChannel").Value;
                this.amcDV = (DataView)parameters.Item("TempAMC").Value;
                this.fundDV = (DataView)parameters.Item("TempFund").Value;
                this.isZeroBrokRateAllow = Convert.ToBoolean(parameters.Item("WithZero").Value);
                // Folio query whose first table supplies FoliID, FundId, AMCId, SaleChanID, the
                // name columns, Units and NAV. These are copied into each output row.
                dsFolio = this.iprocessReportDataex.ProcessReportData(parameters);
                foliosTable = dsFolio.Tables[0];
                // Clone copies only the schema. The folio table must therefore already carry the
                // output columns written later (TranDate, TrailUnit, TrailFor, UnitsAgeDays,
                // CommRate, CommAmount), or assigning them throws.
                this.trailCommissionTable = dsFolio.Tables[0].Clone();
                // Funds are processed one at a time, so the cumulative NAV table is built once per
                // fund rather than once per folio.
                tableDistinctFunds = GetTableForDistinctFunds(foliosTable);
                // Built once from the channel, AMC and fund selections and applied to every
                // folio's lots in the second matching pass.
                sortFilterString = GetSortFilterString();
                
                foreach (DataRow rowFund in tableDistinctFunds.Rows)
                {
                    // Must run before this fund's folios are processed, because GetCNAV reads the
                    // table it leaves in cNAVTable.
                    SetCNAV(startDate, endDate, Convert.ToInt32(rowFund["FundID"]));
                    
                    // FundID is concatenated unquoted, so the filter compares numbers. A fund with
                    // no matching folio rows just yields an empty array.
                    rowFolios = foliosTable.Select("FundID = " + rowFund["FundID"]);
                    foreach (DataRow rowFolio in rowFolios)
                    {
                        // Per-folio query returning four tables in a fixed order. They are: lots
                        // (inward), the redemptions matched against them first, rows appended as
                        // further lots, and the redemptions matched in the second pass.
                        dsInwardOutwardData = GetInwardOutwardData(Convert.ToInt32(rowFolio["FoliID"]), Convert.ToInt32(rowFolio["AMCId"]), Convert.ToInt32(rowFolio["FundId"]), startDate, endDate);

                        inwardTable = dsInwardOutwardData.Tables[0];
                        outwardTable = dsInwardOutwardData.Tables[1];
                        transactionTable = dsInwardOutwardData.Tables[2];
                        summaryTable = dsInwardOutwardData.Tables[3];

                        // Raises each lot's AdjUnits by the first set of redemptions. It returns
                        // the same table object, now with a BalanceUnits column computed as Units
                        // - AdjUnits.
                        fifoTable = CalCulateFIFO(inwardTable, outwardTable);
                       
                        // Transaction rows join the lot table with their own AdjUnits and
                        // TranAdjUnits. Their BalanceUnits comes from the same expression, so the
                        // second pass treats them as lots too.
                        foreach (DataRow rowTran in transactionTable.Rows)
                        {
                            rowFifo = fifoTable.NewRow();
                            rowFifo["SrNo"] = rowTran["SrNo"];
                            rowFifo["TranTypeID"] = rowTran["TranTypeId"];
                            rowFifo["TranDate"] = rowTran["TranDate"];
                            rowFifo["SaleChanId"] = rowTran["SaleChanId"];
                            rowFifo["SaleChanName"] = rowTran["SaleChanName"];
                            rowFifo["Units"] = rowTran["Units"];
                            rowFifo["AdjUnits"] = rowTran["AdjUnits"];
                            rowFifo["TranAdjUnits"] = rowTran["TranAdjUnits"];
                            rowFifo["FundID"] = rowTran["FundID"];
                            rowFifo["AMCID"] = rowTran["AMCID"];
                            fifoTable.Rows.Add(rowFifo);
                        }
                        // Must exist before CalculateTransactionFIFO, which writes each lot's end
                        // date here. It is DBNull for every row until a redemption ends that lot.
                        fifoTable.Columns.Add("BalanceDateUpto", typeof(DateTime));
                        // The foreach over funds already holds its collection, so reusing this
                        // variable for the folio's filtered lots does not change which funds are
                        // visited.
                        tableDistinctFunds = CalculateTransactionFIFO(fifoTable, summaryTable, sortFilterString);
                        // Adds this folio's output rows, using the lots just filtered and the
                        // redemptionTable just filled for the same folio.
                        PopulateMainReportData(tableDistinctFunds, rowFolio, startDate, endDate);
                    }
                }
                this.trailCommissionDataSet = new DataSet("RETrailPayableSet");
                this.trailCommissionTable.TableName = "RETrailPayableTable";
                this.trailCommissionDataSet.Tables.Add(this.trailCommissionTable);
                // With no output rows, the returned DataMembers stays empty and no report member
                // is produced.
                if(this.trailCommissionDataSet.Tables["RETrailPayableTable"].Rows.Count!=0)
                {
                dm.DataSource = this.trailCommissionDataSet;
                dm.ReportName = "MainReport";
                dm.ReportObjectType = ReportObjectType.ReportView;
                dms.Add(dm);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the helpers cannot reach the DAL once
                // ProcessData has returned.
                this.iprocessReportDataex = null;
            }
            return dms;
        }
        #endregion
        # region ConvertDataViewToString
        /// <summary>
        /// Joins the LookUpID of every row in the view with commas inside parentheses, for a
        /// DataTable IN clause. Values 3 and 7 give "(3,7)"; a null or empty view gives "()".
        /// </summary>
        private string ConvertDataViewToString(DataView dvData)
        {
            string strConvertData = "";
            try
            {
                strConvertData = "(";
                if (dvData != null)
                {
                    if (dvData.Count != 0)
                    {
                        for (int index = 0; index <= dvData.Count - 1; index++)
                        {
                            if (index == dvData.Count - 1)
                            {
                                strConvertData = strConvertData + dvData[index]["LookUpID"];
                            }
                            else
                            {
                                strConvertData = strConvertData + dvData[index]["LookUpID"] + ",";
                            }
                        }
                    }
                }
                strConvertData = strConvertData + ")";
                return strConvertData;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region PopulateMainReportData
        /// <summary>
        /// Populates Main reports data
        /// </summary>
        private void PopulateMainReportData(DataTable fifoTable, DataRow folioRow, string startDate, string endDate)
        {
            int trailDays = 0;
            int unitsAgeDays = 0;
            double commRate = 0;
            double cNav = 0;
            TimeSpan tempSpan;
            DataRow[] fifoRows = null;
            DataRow[] redemptionRows = null;
            DataRow rowTrailCommTable;
            try
            {
                // Takes only lots with units left after the first pass and of the folio's own
                // channel, oldest first. BalanceUnits here is Units - AdjUnits, not the
                // second-pass balance. A lot split in the second pass therefore reports its
                // pre-split units up to the split date, and its remainder rows carry what is left
                // after.
                fifoRows = fifoTable.Select("BalanceUnits > 0 AND SaleChanID = " + folioRow["SaleChanID"], "TranDate");
                foreach (DataRow rowTran in fifoRows)
                {
                    rowTrailCommTable = this.trailCommissionTable.NewRow();
                    rowTrailCommTable["FoliID"] = folioRow["FoliID"];
                    rowTrailCommTable["FoliNumb"] = folioRow["FoliNumb"];
                    rowTrailCommTable["AMCName"] = folioRow["AMCName"];
                    rowTrailCommTable["FundName"] = folioRow["FundName"];
                    rowTrailCommTable["ChanName"] = folioRow["ChanName"];
                    rowTrailCommTable["ChanShorName"] = folioRow["ChanShorName"];
                    rowTrailCommTable["Investor"] = folioRow["Investor"];
                    rowTrailCommTable["AMCId"] = folioRow["AMCId"];
                    rowTrailCommTable["FundId"] = folioRow["FundId"];
                    rowTrailCommTable["Units"] = folioRow["Units"];
                    rowTrailCommTable["NAV"] = folioRow["NAV"];
                    rowTrailCommTable["SaleChanID"] = folioRow["SaleChanID"];     
                    rowTrailCommTable["TranDate"] = rowTran["TranDate"];
                    rowTrailCommTable["TrailUnit"] = rowTran["BalanceUnits"];

                    // The span starts at the later of TranDate and startDate. A lot with an end
                    // date stops there, with the end day excluded; otherwise it runs to endDate
                    // inclusive. Example for the range 1 to 30 April: bought 10 April and still
                    // open gives 20 + 1 = 21 days; bought in March and open gives 29 + 1 = 30;
                    // bought in March and ended 15 April gives 14.
                    if (rowTran["BalanceDateUpto"] != System.DBNull.Value)
                    {
                        if (Convert.ToDateTime(rowTran["TranDate"]) > Convert.ToDateTime(startDate))
                        {
                            tempSpan = Convert.ToDateTime(rowTran["BalanceDateUpto"]) - Convert.ToDateTime(rowTran["TranDate"]);
                            trailDays = tempSpan.Days;
                        }
                        else
                        {
                            tempSpan = Convert.ToDateTime(rowTran["BalanceDateUpto"]) - Convert.ToDateTime(startDate);
                            trailDays = tempSpan.Days;
                        }
                    }
                    else
                    {
                        if (Convert.ToDateTime(rowTran["TranDate"]) > Convert.ToDateTime(startDate))
                        {
                            tempSpan = Convert.ToDateTime(endDate) - Convert.ToDateTime(rowTran["TranDate"]);
                            trailDays = tempSpan.Days + 1;
                        }
                        else
                        {
                            tempSpan = Convert.ToDateTime(endDate) - Convert.ToDateTime(startDate);
                            trailDays = tempSpan.Days + 1;
                        }
                    }
                    rowTrailCommTable["TrailFor"] = trailDays;
                    // Age counts from the purchase date, not from startDate. Bought 1 January of a
                    // non-leap year with startDate 1 April and 30 trail days gives 90 + 30 = 120.
                    // A lot bought inside the range has an age equal to its trail days.
                    unitsAgeDays = CalculateUnitsAgeDays(Convert.ToDateTime(rowTran["TranDate"]), Convert.ToDateTime(startDate), trailDays);
                    rowTrailCommTable["UnitsAgeDays"] = unitsAgeDays;
                    // The rate depends on fund, channel, transaction type, age in days and date.
                    // It is 0 when the lookup returns no row.
                    commRate = GetCommissionRate(Convert.ToInt32(folioRow["FundId"]), Convert.ToInt32(folioRow["SaleChanID"]), Convert.ToInt32(rowTran["TranTypeId"]), unitsAgeDays, Convert.ToDateTime(rowTran["TranDate"]));
                    // This continue skips the whole lot, including its remainder rows below, not
                    // only this output row.
                    if (commRate <= 0 && !this.isZeroBrokRateAllow)
                        continue;
                    rowTrailCommTable["CommRate"] = commRate;
                    DateTime tempDate = Convert.ToDateTime(rowTran["TranDate"]);
                    // The NAV sum starts at the purchase date for lots bought within the range and
                    // at startDate for older lots. It covers trailDays days in both cases.
                    if (tempDate >= Convert.ToDateTime(startDate))
                        cNav = GetCNAV(trailDays, Bralerio.Shared.DateLibrary.ConvertDateToInternational(tempDate));
                    else
                        cNav = GetCNAV(trailDays, startDate);
                    // Daily accrual: summed daily NAV times units gives unit-days of value, which
                    // is multiplied by the yearly rate and divided by 365. Example: NAV 10 on each
                    // of 21 days (sum 210), 100 units and rate 0.5 give 210 * 100 * 0.005 / 365 ≈
                    // 0.2877.
                    rowTrailCommTable["CommAmount"] = ((cNav * Convert.ToDouble(rowTran["BalanceUnits"])) * (commRate / 100)) / 365.00;
                    this.trailCommissionTable.Rows.Add(rowTrailCommTable);

                    string filter;
                    filter = "SrNo = " + Convert.ToInt32(rowTran["SrNo"]);
                    // Finds the remainders that CalculateTransactionFIFO created for this lot,
                    // matched by its SrNo, in date order. Each one continues the lot's trail from
                    // its own split date.
                    redemptionRows = redemptionTable.Select(filter, "TranDate");
                   
                        foreach (DataRow rowRedeem in redemptionRows)
                        {
                            rowTrailCommTable = this.trailCommissionTable.NewRow();
                            rowTrailCommTable["FoliID"] = folioRow["FoliID"];
                            rowTrailCommTable["FoliNumb"] = folioRow["FoliNumb"];
                            rowTrailCommTable["AMCName"] = folioRow["AMCName"];
                            rowTrailCommTable["FundName"] = folioRow["FundName"];
                            rowTrailCommTable["ChanName"] = folioRow["ChanName"];
                            rowTrailCommTable["ChanShorName"] = folioRow["ChanShorName"];
                            rowTrailCommTable["AMCId"] = folioRow["AMCId"];
                            rowTrailCommTable["FundId"] = folioRow["FundId"];
                            rowTrailCommTable["SaleChanID"] = folioRow["SaleChanID"];
                            rowTrailCommTable["Units"] = folioRow["Units"];
                            rowTrailCommTable["NAV"] = folioRow["NAV"];
                            rowTrailCommTable["TranDate"] = rowTran["TranDate"];
                            // Units left after the split, not the lot's balance before it.
                            rowTrailCommTable["TrailUnit"] = rowRedeem["BalanceUnits"];
                            rowTrailCommTable["Investor"] = folioRow["Investor"];

                            // A remainder ended by a later redemption stops on that date, with the
                            // end day excluded. An open remainder runs to endDate inclusive. In
                            // both cases the span starts at the remainder's own TranDate, the
                            // split date.
                            if (rowRedeem["BalanceDateUpto"] != System.DBNull.Value)
                            {
                                tempSpan = Convert.ToDateTime(rowRedeem["BalanceDateUpto"]) - Convert.ToDateTime(rowRedeem["TranDate"]);
                                trailDays = tempSpan.Days;
                            }
                            else
                            {
                                tempSpan = Convert.ToDateTime(endDate) - Convert.ToDateTime(rowRedeem["TranDate"]);
                                trailDays = tempSpan.Days + 1;
                            }
                            rowTrailCommTable["TrailFor"] = trailDays;
                            // Aged from the lot's purchase date to the remainder's date, plus its trail days.
                            unitsAgeDays = CalculateUnitsAgeDays(Convert.ToDateTime(rowTran["TranDate"]), Convert.ToDateTime(rowRedeem["TranDate"]), trailDays);
                            rowTrailCommTable["UnitsAgeDays"] = unitsAgeDays;
                            // The rate is looked up with the lot's transaction type but at the
                            // remainder's split date and age.
                            commRate = GetCommissionRate(Convert.ToInt32(folioRow["FundId"]), Convert.ToInt32(folioRow["SaleChanID"]), Convert.ToInt32(rowTran["TranTypeId"]), unitsAgeDays, Convert.ToDateTime(rowRedeem["TranDate"]));
                            // As for the lot, a zero rate is skipped unless zero rates are to be
                            // included.
                            if (commRate <= 0 && !this.isZeroBrokRateAllow)
                                continue;
                            rowTrailCommTable["CommRate"] = commRate;

                            tempDate = Convert.ToDateTime(rowRedeem["TranDate"]);
                            if (tempDate >= Convert.ToDateTime(startDate))
                                cNav = GetCNAV(trailDays, Bralerio.Shared.DateLibrary.ConvertDateToInternational(tempDate));
                            else
                                cNav = GetCNAV(trailDays, startDate);
                            // Same accrual formula as for the lot, applied to the remainder's
                            // units and its own NAV sum.
                            rowTrailCommTable["CommAmount"] = ((cNav * Convert.ToDouble(rowRedeem["BalanceUnits"])) * (commRate / 100)) / 365.00;
                            this.trailCommissionTable.Rows.Add(rowTrailCommTable);
                        }
                    
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region GetInwardOutwardData
        /// <summary>
        /// Runs the DAL's GetInwardOutwardData query for one folio, AMC and fund over the range.
        /// ProcessData reads four tables from the result by position.
        /// </summary>
        private DataSet GetInwardOutwardData(int folioID, int amcID, int fundID, string startDate, string endDate)
        {
            try
            {
                DataSet ds = new DataSet();
                ProcessParameters parameters = null;

                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("foliId", folioID));
                parameters.Add(new ProcessParameter("amcId", amcID));
                parameters.Add(new ProcessParameter("fundId", fundID));
                parameters.Add(new ProcessParameter("startDate", startDate));
                parameters.Add(new ProcessParameter("endDate", endDate));
                ds = this.iprocessReportDataex.ProcessReportDataEx(parameters, "GetInwardOutwardData");
                return ds;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region CalCulateFIFO
        /// <summary>
        /// First matching pass. Each outward row's Units are taken from inward lots with
        /// BalanceUnits &gt; 0, oldest TranDate first, by raising their AdjUnits. Example: lots of
        /// 100 and 50 with a redemption of 120 give the first lot +100 (balance 0) and the second
        /// +20 (balance 30). Units beyond all lots are not recorded anywhere.
        /// </summary>
        private DataTable CalCulateFIFO(DataTable inwardTable, DataTable outwardTable)
        {
            try
            {
                double units;
                double tempUnits;
                // An expression column recomputes from AdjUnits, so each Select sees balances
                // already reduced. Adding the column to the same table again would throw
                // DuplicateNameException.
                inwardTable.Columns.Add("BalanceUnits", typeof(decimal), "Units - AdjUnits");
                double adjUnits;
                DataRow[] rows;
                foreach (DataRow rowOutward in outwardTable.Rows)
                {
                    adjUnits = 0;
                    units = Convert.ToDouble(rowOutward["Units"]);
                    
                    // Re-selected for each redemption, because earlier redemptions change which
                    // lots still have a balance.
                    rows = inwardTable.Select("BalanceUnits > 0", "TranDate");
                    foreach (DataRow rowInward in rows)
                    {
                        tempUnits = Convert.ToDouble(rowInward["BalanceUnits"]);
                        if (tempUnits >= units)
                        {
                            adjUnits = units;
                            units = 0;
                        }
                        else
                        {
                            units = units - tempUnits;
                            adjUnits = tempUnits;
                        }
                        rowInward["AdjUnits"] = Convert.ToDouble(rowInward["AdjUnits"]) + adjUnits;
                        if (units <= 0)
                            break;
                    }
                }
                return inwardTable;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region CalculateTransactionFIFO
        /// <summary>
        /// Second matching pass of summary redemptions (outward) against lots, tracked in
        /// TranAdjUnits so the first pass's AdjUnits stay unchanged. Besides consuming balance
        /// oldest first, it records when each lot or piece of a lot stops earning. A lot used up
        /// gets an end date; a lot partly used also gets a new redemptionTable row holding what is
        /// left from that date. It returns a copy of the lots that pass the filter.
        /// </summary>
        private DataTable CalculateTransactionFIFO(DataTable inwardTable, DataTable outwardTable, string filter)
        {
            double balanceUnits;
            double balance;
            DataRow newRow;
            int lastRowIndex = 0;
            double tempUnits;
            DataRow[] greaterRows = null;
            DataTable tranInwardsTable=null;
            DataRow[] rows=null;

            try
            {
                // Balance left after both passes. Lots at 0 or below drop out of the next Select.
                inwardTable.Columns.Add("BalanceUnitsTransaction", typeof(decimal), "BalanceUnits - TranAdjUnits");
                // Starts redemptionTable empty, so remainders from the previous folio are
                // discarded.
                DesignRedemptionTable();
                 tranInwardsTable = inwardTable.Clone();
                
                for (int outwardIndex = 0; outwardIndex <= outwardTable.Rows.Count - 1; outwardIndex++)
                {
                    tempUnits = 0;
                    balanceUnits = Convert.ToDouble(outwardTable.Rows[outwardIndex]["Units"]);
                    greaterRows = inwardTable.Select("BalanceUnitsTransaction > 0", "TranDate");
                           
                    for (int innerIndex = 0; innerIndex <= greaterRows.Length - 1; innerIndex++)
                    {
                        balance = Convert.ToDouble(greaterRows[innerIndex]["BalanceUnitsTransaction"]);

                        if (balance >= balanceUnits)
                        {
                            // Non-empty when this lot was already split by an earlier redemption.
                            rows = redemptionTable.Select("SrNo = " + Convert.ToInt32(greaterRows[innerIndex]["SrNo"]));
                            double tempDifference;
                            // Units left in the lot after this redemption. Example: a lot balance
                            // of 100 and a redemption of 40 on 15 April add a remainder row of 60
                            // dated 15 April, and the lot, or its latest remainder, ends on 15
                            // April.
                            tempDifference = balance - balanceUnits;
                            if (tempDifference != 0)
                            {
                                newRow = redemptionTable.NewRow();

                                newRow["SrNo"] = greaterRows[innerIndex]["SrNo"];
                                newRow["TranDate"] = outwardTable.Rows[outwardIndex]["TranDate"];
                                newRow["BalanceUnits"] = tempDifference;
                                // When the lot already has remainders, the end date goes on the
                                // last row of redemptionTable; a lot never split takes the end
                                // date itself.
                                if (rows.Length != 0)
                                {
                                    lastRowIndex = redemptionTable.Rows.Count;
                                    redemptionTable.Rows[lastRowIndex - 1]["BalanceDateUpto"] = outwardTable.Rows[outwardIndex]["TranDate"];
                                }
                                else
                                {
                                    greaterRows[innerIndex]["BalanceDateUpto"] = outwardTable.Rows[outwardIndex]["TranDate"];
                                }
                                redemptionTable.Rows.Add(newRow);
                            }
                            else
                            {
                                // Used up exactly: a lot already split keeps its own end date, and
                                // its newest remainder row (the last row, as above) ends here.
                                (greaterRows[innerIndex]["BalanceDateUpto"] == System.DBNull.Value ? greaterRows[innerIndex] : redemptionTable.Rows[redemptionTable.Rows.Count - 1])["BalanceDateUpto"] = outwardTable.Rows[outwardIndex]["TranDate"];
                            }
                            // tempUnits is what this lot gave up. Setting balanceUnits to 0 ends
                            // the inner loop below.
                            tempUnits = balanceUnits;
                            balanceUnits = 0;
                        }
                        else
                        {
                            // A lot smaller than the redemption is used up entirely on the
                            // redemption date (its newest remainder row, if split before), and what
                            // is left of the redemption moves on to the next lot.
                            (greaterRows[innerIndex]["BalanceDateUpto"] == System.DBNull.Value ? greaterRows[innerIndex] : redemptionTable.Rows[redemptionTable.Rows.Count - 1])["BalanceDateUpto"] = outwardTable.Rows[outwardIndex]["TranDate"];
                            balanceUnits = balanceUnits - balance;
                            tempUnits = balance;
                        }
                        greaterRows[innerIndex]["TranAdjUnits"] = Convert.ToDouble(greaterRows[innerIndex]["TranAdjUnits"]) + tempUnits;
                        if (balanceUnits <= 0)
                            break;
                    }
                }
                

                // Keeps only lots matching the channel, AMC and fund selections; "1=1" keeps them
                // all.
                rows = inwardTable.Select(filter);
                foreach (DataRow row in rows)
                {
                    // Rows are copied into a clone, so the returned table holds just the filtered
                    // lots with their end dates and both balances.
                    newRow = tranInwardsTable.NewRow();
                    newRow["SrNo"] = row["SrNo"];
                    newRow["TranTypeID"] = row["TranTypeId"];
                    newRow["TranDate"] = row["TranDate"];
                    newRow["SaleChanId"] = row["SaleChanId"];
                    newRow["Units"] = row["Units"];
                    newRow["AdjUnits"] = row["AdjUnits"];
                    newRow["TranAdjUnits"] = row["TranAdjUnits"];
                    newRow["BalanceDateUpto"] = row["BalanceDateUpto"];
                    newRow["BalanceUnits"] = row["BalanceUnits"];
                    newRow["BalanceUnitsTransaction"] = row["BalanceUnitsTransaction"];
                    tranInwardsTable.Rows.Add(newRow);
                }
                return tranInwardsTable;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region DesignRedemptionTable
        /// <summary>
        /// Creates the empty remainder table: lot SrNo, split date, units left, and an end date
        /// that stays DBNull while the remainder is open.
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
        #endregion
        #region CalculateTrailDays
        /// <summary>
        /// Counts inclusive days of the range up to the inward date. A lot bought on or before
        /// startDate gets the whole range; one bought within it gets the days from startDate to the
        /// purchase; one bought after endDate gets 1. Example for 1 to 30 April: bought 10 April
        /// gives 9 + 1 = 10.
        /// </summary>
        private int CalculateTrailDays(DateTime inwardDate, DateTime startDate, DateTime endDate)
        {
            int trailDays = 0;
            TimeSpan ts = endDate - startDate;

            try
            {
                if (inwardDate <= startDate)
                {
                    trailDays = ts.Days;
                }
                else
                {
                    if (inwardDate <= endDate)
                    {
                        trailDays = (inwardDate - startDate).Days;
                    }
                }
                return trailDays + 1;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region CalculateUnitsAgeDays
        /// <summary>
        /// startDate here is the day trailing begins from: the range start for a lot, or the split
        /// date for a remainder. An inward date after it makes the age just trailDays.
        /// </summary>
        private int CalculateUnitsAgeDays(DateTime inwardDate, DateTime startDate, int trailDays)
        {
            int unitsAgeDays = 0;
            TimeSpan ts = startDate - inwardDate;

            try
            {
                if (inwardDate <= startDate)
                {
                    unitsAgeDays = ts.Days + trailDays;
                }
                else
                {
                    unitsAgeDays = trailDays;
                }
                return unitsAgeDays;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region GetCommissionRate
        /// <summary>
        /// Gets commission rate viz a viz info passed
        /// </summary>
        /// <param name="fundID">Fund ID</param>
        /// <param name="saleChanID">Sales Channel ID</param>
        /// <param name="tranTypeID">Tarnsaction Type ID</param>
        /// <param name="unitDays">Unit Days</param>
        /// <param name="inwardDate">Trasaction Date</param>
        /// <returns></returns>
        private double GetCommissionRate(int fundID, int saleChanID, int tranTypeID, int unitDays, System.DateTime inwardDate)
        {
            // Only the first row's BrokRate is used when the query returns several. The date is
            // passed as the string from DateLibrary.ConvertDateToInternational.
            try
            {
                double commRate = 0;
                DataSet commRateDS = null;
                ProcessParameters parameters = null;
                string tranDate = Bralerio.Shared.DateLibrary.ConvertDateToInternational(inwardDate);

                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("fundId", fundID));
                parameters.Add(new ProcessParameter("saleChanID", saleChanID));
                parameters.Add(new ProcessParameter("tranTypeID", tranTypeID));
                parameters.Add(new ProcessParameter("unitDays", unitDays));
                parameters.Add(new ProcessParameter("tranDate", tranDate));

                commRateDS = this.iprocessReportDataex.ProcessReportDataEx(parameters, "GetCommissionRate");
                if (commRateDS.Tables[0].Rows.Count != 0)
                    commRate = Convert.ToDouble(commRateDS.Tables[0].Rows[0]["BrokRate"]);
                return commRate;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region GetCNAV
        /// <summary>
        /// Returns cumulative NAV
        /// </summary>
        /// <param name="trailDys"></param>
        /// <param name="startDate"></param>
        /// <returns></returns>
        private double GetCNAV(int trailDys, string startDate)
        {
            // Returns the sum of daily NAVs over trailDys days beginning at startDate, as a
            // difference of running totals: CNAV on the last day minus CNAV on the day before
            // startDate. Example: 100 on 9 April and 310 on 30 April, with startDate 10 April and
            // 21 days, give 310 - 100 = 210. A date missing from cNAVTable counts as 0, so a
            // startDate equal to the range start yields the full running total.
            double cNAV = 0;
            double nAVFromDate=0;
            double nAVToDate = 0;
            DateTime nextNAVDate;
            string navOnDate;
            
            DataRow[] rows=null;
            try
            {
                nextNAVDate = Convert.ToDateTime(startDate);
                nextNAVDate = nextNAVDate.AddDays(-1);
                if (this.cNAVTable.Rows.Count != 0)
                {
                    navOnDate = Bralerio.Shared.DateLibrary.ConvertDateToInternational(nextNAVDate);
                    rows = this.cNAVTable.Select("NAVDate = '" + navOnDate + "'");
                    if (rows.Length != 0)
                        nAVFromDate = Convert.ToDouble(rows[0]["CNAV"]);

                    nextNAVDate = nextNAVDate.AddDays(trailDys);
                    navOnDate = Bralerio.Shared.DateLibrary.ConvertDateToInternational(nextNAVDate);
                    rows = this.cNAVTable.Select("NAVDate = '" + navOnDate + "'");
                    if (rows.Length != 0)
                        nAVToDate = Convert.ToDouble(rows[0]["CNAV"]);

                    cNAV = nAVToDate - nAVFromDate;
                }
                return cNAV;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region SetCNAV
        /// <summary>
        /// Sets cummulative NAV
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="fundID"></param>
        private void SetCNAV(string startDate, string endDate, int fundID)
        {
            // Builds cNAVTable with one row per calendar day from startDate to endDate inclusive,
            // which is sp.Days + 1 rows. A usable NAV is carried forward over days whose NAV is
            // missing, DBNull or 0.
            double cumNAV = 0;
            string navOnDate;
            DataSet dsNAV=null;
            DataTable dtNAV=null;
            ProcessParameters parameters=null;
            DataRow[] rows=null;
            DataView dvDailyNAV;
            bool needAdjust = false;

            try
            {
                TimeSpan sp = Convert.ToDateTime(endDate) - Convert.ToDateTime(startDate);

                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("fundID", fundID));
                parameters.Add(new ProcessParameter("startDate", startDate));
                parameters.Add(new ProcessParameter("endDate", endDate));
                dsNAV = this.iprocessReportDataex.ProcessReportDataEx(parameters, "GetDailyNAV");
                dtNAV = dsNAV.Tables[0];

                this.cNAVTable = dtNAV.Clone();
                DateTime startDateLocal = Convert.ToDateTime(startDate);
                DataRow newRow = null;
                for (int i = 0; i <= sp.Days; i++)
                {
                    newRow = this.cNAVTable.NewRow();
                    navOnDate = Bralerio.Shared.DateLibrary.ConvertDateToInternational(startDateLocal);
                    rows = dtNAV.Select("NAVDATE = '" + navOnDate + "'");
                    if (rows.Length != 0)
                    {
                        if (rows[0]["NAV"] != System.DBNull.Value)
                        {
                            if (Convert.ToDouble(rows[0]["NAV"]) != 0)
                            {
                                cumNAV = cumNAV + Convert.ToDouble(rows[0]["NAV"]);

                                newRow["NAVDate"] = startDateLocal.Date;
                                newRow["NAV"] = Convert.ToDouble(rows[0]["NAV"]);
                                newRow["CNAV"] = cumNAV;
                            }
                            else
                            {
                                needAdjust = true;
                            }
                        }
                        else
                        {
                            needAdjust = true;
                        }
                    }
                    else
                    {
                        needAdjust = true;
                    }
                    // A gap on the first day uses the latest NAV before the range, or 0 if there
                    // is none. Later gaps copy the previous day's NAV. Example: NAVs 10, none and
                    // 12 give NAV 10, 10, 12 and CNAV 10, 20, 32.
                    if (needAdjust)
                    {
                        needAdjust = false;
                        if (this.cNAVTable.Rows.Count == 0)
                        {
                            dvDailyNAV = dtNAV.DefaultView;
                            // Filters to dates before the current day, sorted newest first, so
                            // dvDailyNAV[0] is the last NAV before the range.
                            dvDailyNAV.RowFilter = "NAVDate < '" + navOnDate + "'";
                            dvDailyNAV.Sort = "NAVDate Desc";
                            if (dvDailyNAV.Count != 0)
                            {
                                cumNAV = cumNAV + Convert.ToDouble(dvDailyNAV[0].Row["NAV"]);

                                newRow["NAVDate"] = startDateLocal.Date;
                                newRow["NAV"] = Convert.ToDouble(dvDailyNAV[0].Row["NAV"]);
                                newRow["CNAV"] = cumNAV;
                            }
                            else
                            {
                                cumNAV = cumNAV + 0;

                                newRow["NAVDate"] = startDateLocal.Date;
                                newRow["NAV"] = 0;
                                newRow["CNAV"] = cumNAV;
                            }
                        }
                        else
                        {
                            // Rows[i - 1] is the previous day's row, since exactly one row is
                            // added per iteration.
                            cumNAV = cumNAV + Convert.ToDouble(this.cNAVTable.Rows[i - 1]["NAV"]);

                            newRow["NAVDate"] = startDateLocal.Date;
                            newRow["NAV"] = Convert.ToDouble(this.cNAVTable.Rows[i - 1]["NAV"]);
                            newRow["CNAV"] = cumNAV;
                        }
                    }
                    startDateLocal = startDateLocal.AddDays(1);
                    this.cNAVTable.Rows.Add(newRow);
                }

            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region GetSortFilterString
        /// <summary>
        /// Joins the non-empty selections into one DataTable filter with AND, for example "
        /// SaleChanId In (2,5) AND  AMCId In (9)". With no selections it returns "1=1", which every
        /// row satisfies.
        /// </summary>
        private string GetSortFilterString()
        {
            var activeFilterClause = string.Empty;

            if (this.saleChanDV != null && this.saleChanDV.Count > 0)
            {
                activeFilterClause = activeFilterClause
                                     + (activeFilterClause.Trim().Length == 0 ? "" : " AND ")
                                     + " SaleChanId In " + ConvertDataViewToString(this.saleChanDV) + string.Empty;
            }

            if (this.amcDV != null)
            {
                if (this.amcDV.Count != 0)
                    activeFilterClause = activeFilterClause + (activeFilterClause.Trim().Length == 0 ? "" : " AND ") + " AMCId In " + ConvertDataViewToString(this.amcDV) + string.Empty;
            }

            if (this.fundDV != null)
            {
                if (this.fundDV.Count != 0)
                    activeFilterClause = activeFilterClause + (activeFilterClause.Trim().Length == 0 ? "" : " AND ") + " FundID In " + ConvertDataViewToString(this.fundDV) + string.Empty;
            }

            if (activeFilterClause == string.Empty)
            {
                activeFilterClause = "1=1";
            }
            return activeFilterClause;
        }
        #endregion
        #region GetTableForDistinctFunds
        /// <summary>
        /// Returns table for distinct funds contained in given table
        /// </summary>
        /// <param name="fundsTable"></param>
        /// <returns></returns>
        private DataTable GetTableForDistinctFunds(DataTable fundsTable)
        {
            // Keeps the first occurrence of each FundId, in the order the folio rows arrive.
            // FundId is read with Convert.ToInt32, so a DBNull value throws.
            DataRow[] rows;
            DataRow row;
            DataTable distinctTable = new DataTable();
            distinctTable.Columns.Add("FundId", typeof(int));
            foreach (DataRow tempRow in fundsTable.Rows)
            {
                rows = distinctTable.Select("FundId = " + Convert.ToInt32(tempRow["FundId"]));
                if (rows.Length == 0)
                {
                    row = distinctTable.NewRow();
                    row["FundId"] = tempRow["FundId"];
                    distinctTable.Rows.Add(row);
                }
            }
            return distinctTable;
        }
        #endregion
        #endregion
    }
}
