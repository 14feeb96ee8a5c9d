/*
 * Builds the SIP transaction list. The DAL returns transactions in table 0 and, optionally,
 * reversals in table 1. ProcessData copies the transactions into a new table that moves Units and
 * Amount into separate SIP or STP columns according to TranTypeID. Each reversed transaction is
 * followed by its matching reversal, and a subtotal row is appended after each member's last row.
 * Progress and exceptions are buffered in a StringBuilder and written to a log file in the finally
 * block, so a file is written on success as well as on failure.
 */
using System;
using System.Data;
using System.Text;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.Exception;
using System.Linq;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Gets Data for SIP Transaction List Report
    /// </summary>
    public class SIPTransactionBL
    {
        #region Members...
        /// <summary>
        /// Data access context, used only by CreateDALInstance to build the DAL factory.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        #endregion

        #region Constructor..
        /// <summary>
        /// To Initialize dataLib
        /// </summary>
        /// <param name="dataLib"></param>
        public SIPTransactionBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        #region Business logic methods 
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers oDataMembers = null;
            DataMember oDataMember = null;
            DataSet oDataSet = null;
            IProcessReportData oIProcessReportData = null;

            DataTable dtSIPReg;
            DataTable dtReversals = null;
            DataTable dtReport;
            DataRow drSIP;
            DataRow[] reversalRows;

            // Index of drSIPReg within dtSIPReg.Rows, counted by hand so the loop can look ahead
            // at the next row's MembID.
            int iCnt = 0;
            int iMembID = 0;
            // Per-member totals, recomputed from dtReport when a member's last row is reached, so
            // the previous member's values are overwritten rather than carried forward.
            double subtotalSIPUnits = 0;
            double subtotalSIPAmount = 0;
            double subtotalSTPUnits = 0;
            double subtotalSTPAmount = 0;

            //Set the Log location
            StringBuilder sbLog = new StringBuilder();
            // The log folder comes from the WMTempLog app setting; the file name adds only the
            // current millisecond, 0 to 999.
            string sLogPath = System.Configuration.ConfigurationSettings.AppSettings["WMTempLog"].ToString();
            string sFullFilePath = System.IO.Path.Combine(sLogPath, "ErrorLog_SIPTransactionList_" + Convert.ToString(DateTime.Now.Millisecond) + ".txt");

            try
            {
                sbLog.Append("SIP Transaction List: Method started_" + DateTime.Now.ToString("ddMMMyyyy hh:mm:ss") + Environment.NewLine);

                oIProcessReportData = CreateDALInstance();
                oDataSet = oIProcessReportData.ProcessReportData(parameters);

                sbLog.Append("SIP Transaction List: Getting tables count from iProcessReportData.ProcessReportData=" + Convert.ToString(oDataSet.Tables.Count) + "_" + DateTime.Now.ToString("ddMMMyyyy hh:mm:ss") + Environment.NewLine);

                // Table 0 is required. Table 1 is optional, and if dtReversals stays null all
                // reversal matching below is skipped.
                dtSIPReg = oDataSet.Tables[0];
                if (oDataSet.Tables.Count > 1)
                {
                    dtReversals = oDataSet.Tables[1];
                }
                // Clone copies the schema without the rows, so the source must have Units and
                // Amount columns or Remove throws. These two columns are replaced by four double
                // columns so SIP and STP values sit apart.
                dtReport = dtSIPReg.Clone();
                dtReport.Columns.Remove("Units");
                dtReport.Columns.Remove("Amount");
                dtReport.Columns.Add("SIPUnits", typeof(double));
                dtReport.Columns.Add("SIPAmount", typeof(double));
                dtReport.Columns.Add("STPUnits", typeof(double));
                dtReport.Columns.Add("STPAmount", typeof(double));

                sbLog.Append("SIP Transaction List: Getting SIP table_0 row count=" + Convert.ToString(dtSIPReg.Rows.Count) + "_" + DateTime.Now.ToString("ddMMMyyyy hh:mm:ss") + Environment.NewLine);
                sbLog.Append("SIP Transaction List: Getting Reversal table_1 row count=" + Convert.ToString(dtReversals != null ? dtReversals.Rows.Count : 0) + "_" + DateTime.Now.ToString("ddMMMyyyy hh:mm:ss") + Environment.NewLine);

                // Rows must arrive grouped by MembID, because a subtotal is emitted whenever the
                // next row's member differs. A member split across two runs would get two subtotal
                // rows.
                foreach (DataRow drSIPReg in dtSIPReg.Rows)
                {
                    drSIP = dtReport.NewRow();
                    drSIP = AddNewRowValues(drSIPReg, drSIP);
                    dtReport.Rows.Add(drSIP);

                    if (Convert.ToBoolean(drSIPReg["IsReve"]) == true && dtReversals != null)
                    {
                        // A match needs the same date (formatted dd/MMM/yyyy for the filter),
                        // folio, fund and Amount, with Units equal to the negated Units. For
                        // example, Units 25.5 yields the clause Units=-25.5.
                        reversalRows = dtReversals.Select("TranDate='" + Convert.ToDateTime(drSIPReg["TranDate"]).ToString("dd/MMM/yyyy") +
                            "' AND FoliID=" + drSIPReg["FoliID"].ToString() +
                            " AND FundID=" + drSIPReg["FundID"].ToString() +
                            " AND Units=-" + drSIPReg["Units"].ToString() +
                            " AND Amount=" + drSIPReg["Amount"].ToString());

                        // Only the first match is used, and it is added directly after the
                        // original row so the pair stays adjacent in dtReport.
                        if (reversalRows.Count() > 0)
                        {
                            drSIP = null;
                            drSIP = dtReport.NewRow();
                            // The original row's TranTypeID is passed so the reversal fills the
                            // same SIP or STP columns as the transaction it undoes.
                            drSIP = AddReversalRow(reversalRows[0], drSIP, Convert.ToInt32(drSIPReg["TranTypeID"]));
                            dtReport.Rows.Add(drSIP);
                        }
                    }
                    //Subtotal Row
                    iMembID = Convert.ToInt32(drSIPReg["MembID"]);

                    // This is true for the last row overall or when the next row belongs to
                    // another member. For MembIDs 4, 4, 9, a subtotal follows the second row and
                    // the third row.
                    if ((iCnt + 1 == dtSIPReg.Rows.Count) || (iCnt < dtSIPReg.Rows.Count && iMembID != (Convert.ToInt32(dtSIPReg.Rows[iCnt + 1]["MembID"]))))
                    {
                        // Rows with IsReve set are left out. Compute returns DBNull when no row
                        // matches the filter, for instance when every row of the member is
                        // flagged, and the sum then falls back to 0.
                        if (dtReport.Compute("SUM(SIPUnits)", "MembID=" + iMembID + " AND IsReve=0") != DBNull.Value)
                            subtotalSIPUnits = Convert.ToDouble(dtReport.Compute("SUM(SIPUnits)", "MembID=" + iMembID + " AND IsReve=0"));
                        else
                            subtotalSIPUnits = 0;

                        if (dtReport.Compute("SUM(SIPAmount)", "MembID=" + iMembID + " AND IsReve=0") != DBNull.Value)
                            subtotalSIPAmount = Convert.ToDouble(dtReport.Compute("SUM(SIPAmount)", "MembID=" + iMembID + " AND IsReve=0"));
                        else
                            subtotalSIPAmount = 0;

                        if (dtReport.Compute("SUM(STPUnits)", "MembID=" + iMembID + " AND IsReve=0") != DBNull.Value)
                            subtotalSTPUnits = Convert.ToDouble(dtReport.Compute("SUM(STPUnits)", "MembID=" + iMembID + " AND IsReve=0"));
                        else
                            subtotalSTPUnits = 0;

                        if (dtReport.Compute("SUM(STPAmount)", "MembID=" + iMembID + " AND IsReve=0") != DBNull.Value)
                            subtotalSTPAmount = Convert.ToDouble(dtReport.Compute("SUM(STPAmount)", "MembID=" + iMembID + " AND IsReve=0"));
                        else
                            subtotalSTPAmount = 0;


                        // Only the four amount columns are set, so MembID stays DBNull and later
                        // MembID filters never count this row again. For example, an SIP row with
                        // 10 units and 1000 and an STP row with 4 units and 400 give a subtotal of
                        // 10, 1000, 4, 400.
                        drSIP = null;
                        drSIP = dtReport.NewRow();
                        drSIP["SIPUnits"] = subtotalSIPUnits;
                        drSIP["SIPAmount"] = subtotalSIPAmount;
                        drSIP["STPUnits"] = subtotalSTPUnits;
                        drSIP["STPAmount"] = subtotalSTPAmount;
                        dtReport.Rows.Add(drSIP);
                    }

                    iCnt++;
                }

                // When table 0 is empty no rows are produced, oDataMembers stays null, and the
                // method returns null.
                if (dtReport != null && dtReport.Rows.Count > 0)
                {
                    // The DAL's tables are removed, so dtReport is the only table in the returned
                    // dataset.
                    oDataSet.Tables.Clear();
                    oDataSet.Tables.Add(dtReport);

                    oDataMembers = new DataMembers();
                    oDataMember = new DataMember();
                    oDataMember.DataSource = oDataSet;
                    oDataMembers.Add(oDataMember);
                }

                sbLog.Append("SIP Transaction List: Completed_" + DateTime.Now.ToString("ddMMMyyyy hh:mm:ss") + Environment.NewLine);

            }
            catch (System.Exception ex)
            {
                // The message and stack trace are buffered for the log, then the exception is
                // rethrown unchanged.
                sbLog.Append("SIP Transaction List: Exception=" + ex.Message + "_" + DateTime.Now.ToString("ddMMMyyyy hh:mm:ss") + Environment.NewLine);
                sbLog.Append("SIP Transaction List: Stack Trace=" + ex.StackTrace + "_" + DateTime.Now.ToString("ddMMMyyyy hh:mm:ss") + Environment.NewLine);

                throw;
            }
            finally
            {
                oIProcessReportData = null;

                // This runs after success and after failure, and WriteAllText replaces any
                // existing file with the same name.
                System.IO.File.WriteAllText(sFullFilePath, sbLog.ToString());
            }

            return oDataMembers;
        }
        #endregion

        #region private methods
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory oMFREOfficeDALFactory;
            try
            {
                oMFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                return oMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.SIPTransactionList);
            }
            catch
            {
                throw;
            }
            finally
            {
                oMFREOfficeDALFactory = null;
            }
        }//end of method CreateDALInstance

        /// <summary>
        /// Columns are copied one by one, so a column added to the source query must also be added
        /// here. TranTypeID 3 fills the SIP pair and 7 fills the STP pair, with zeros in the other
        /// pair. Any other type leaves all four amount columns DBNull. The row passed in is the row
        /// returned.
        /// </summary>
        private DataRow AddNewRowValues(DataRow sipRow, DataRow newRow)
        {
            //if later if new column has to be added then the AddNewRowValues should be update
            newRow["TranID"] = sipRow["TranID"];
            newRow["TranDate"] = sipRow["TranDate"];
            newRow["FoliID"] = sipRow["FoliID"];
            newRow["FundID"] = sipRow["FundID"];
            newRow["AMCID"] = sipRow["AMCID"];
            newRow["FoliNumb"] = sipRow["FoliNumb"];
            newRow["FundShorName"] = sipRow["FundShorName"];
            newRow["AMCShorName"] = sipRow["AMCShorName"];
            newRow["GrouID"] = sipRow["GrouID"];
            newRow["GrouCode"] = sipRow["GrouCode"];
            newRow["GrouName"] = sipRow["GrouName"];
            newRow["MembID"] = sipRow["MembID"];
            newRow["ShorName"] = sipRow["ShorName"];
            newRow["MembInde"] = sipRow["MembInde"];
            newRow["FundClasID"] = sipRow["FundClasID"];
            newRow["FundCateID"] = sipRow["FundCateID"];
            newRow["FundCateDesc"] = sipRow["FundCateDesc"];
            newRow["TranType"] = sipRow["TranType"];
            newRow["TranTypeID"] = sipRow["TranTypeID"];
            newRow["ManaName"] = sipRow["ManaName"];

            if (Convert.ToInt32(sipRow["TranTypeID"]) == 3)
            {
                newRow["SIPUnits"] = sipRow["Units"];
                newRow["SIPAmount"] = sipRow["Amount"];
                newRow["STPUnits"] = 0;
                newRow["STPAmount"] = 0;
            }
            else if (Convert.ToInt32(sipRow["TranTypeID"]) == 7)
            {
                newRow["SIPUnits"] = 0;
                newRow["SIPAmount"] = 0;
                newRow["STPUnits"] = sipRow["Units"];
                newRow["STPAmount"] = sipRow["Amount"];
            }

            newRow["DistID"] = sipRow["DistID"];
            newRow["DistName"] = sipRow["DistName"];
            // IsReve is copied so the subtotal filter IsReve=0 can leave reversed transactions
            // out.
            newRow["IsReve"] = sipRow["IsReve"];

            return newRow;
        }//end of method AddNewRowValues

        /// <summary>
        /// Mirrors AddNewRowValues for a reversal row, except that the SIP or STP choice uses the
        /// tranTypeID argument from the original transaction; the reversal's own TranTypeID is
        /// still copied as data.
        /// </summary>
        private DataRow AddReversalRow(DataRow reversalRow, DataRow newRow, int tranTypeID)
        {
            //if later if new column has to be added then the AddReversalRow Should be Update
            newRow["TranID"] = reversalRow["TranID"];
            newRow["TranDate"] = reversalRow["TranDate"];
            newRow["FoliID"] = reversalRow["FoliID"];
            newRow["FundID"] = reversalRow["FundID"];
            newRow["AMCID"] = reversalRow["AMCID"];
            newRow["FoliNumb"] = reversalRow["FoliNumb"];
            newRow["FundShorName"] = reversalRow["FundShorName"];
            newRow["AMCShorName"] = reversalRow["AMCShorName"];
            newRow["GrouID"] = reversalRow["GrouID"];
            newRow["GrouCode"] = reversalRow["GrouCode"];
            newRow["GrouName"] = reversalRow["GrouName"];
            newRow["MembID"] = reversalRow["MembID"];
            newRow["ShorName"] = reversalRow["ShorName"];
            newRow["MembInde"] = reversalRow["MembInde"];
            newRow["FundClasID"] = reversalRow["FundClasID"];
            newRow["FundCateID"] = reversalRow["FundCateID"];
            newRow["FundCateDesc"] = reversalRow["FundCateDesc"];
            newRow["TranType"] = reversalRow["TranType"];
            newRow["TranTypeID"] = reversalRow["TranTypeID"];
            newRow["ManaName"] = reversalRow["ManaName"];

            if (tranTypeID == 3)
            {
                newRow["SIPUnits"] = reversalRow["Units"];
                newRow["SIPAmount"] = reversalRow["Amount"];
                newRow["STPUnits"] = 0;
                newRow["STPAmount"] = 0;
            }
            else if (tranTypeID == 7)
            {
                newRow["SIPUnits"] = 0;
                newRow["SIPAmount"] = 0;
                newRow["STPUnits"] = reversalRow["Units"];
                newRow["STPAmount"] = reversalRow["Amount"];
            }

            newRow["DistID"] = reversalRow["DistID"];
            newRow["DistName"] = reversalRow["DistName"];
            // The reversal's own IsReve value decides whether the member subtotals include it.
            newRow["IsReve"] = reversalRow["IsReve"];

            return newRow;
        }//end of method AddReversalRow
        #endregion

    }
}
