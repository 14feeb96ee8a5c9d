using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.Shared.VMGold.MF.DataAccess
{
    /// <summary>
    /// The data layer object of the key ShortTermGainLossReport. SEBIComplianceBL calls it with four
    /// parameter shapes, so it runs the query the parameters present ask for.
    /// </summary>
    public class ShortTermGainLossDAL : ReportDAL
    {
        #region "Variables"

        private ProcessParameter startDate = null;

        #endregion

        #region "Constructor"

        public ShortTermGainLossDAL(DataLib dataLib)
            : base(dataLib, REOffice.ShortTermGainLossReport.ToString())
        {
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// FolioID asks for the folio's purchase lots, as they stand at the StartDate of the last main
        /// call (with none, after every outflow); FundID for the fund's exit load, ChkTranLoad 0 for
        /// the summary; any other shape for the outflows of the period.
        /// </summary>
        public override DataSet ProcessReportData(ProcessParameters parameters)
        {
            string queryName = "main";
            ProcessParameters purchaseParameters = null;
            try
            {
                if (parameters.Item("FolioID") != null)
                {
                    queryName = "purchases";
                    if (startDate != null)
                    {
                        purchaseParameters = new ProcessParameters();
                        purchaseParameters.Add(parameters.Item("FolioID"));
                        purchaseParameters.Add(startDate);
                        parameters = purchaseParameters;
                    }
                }
                else if (parameters.Item("FundID") != null)
                {
                    queryName = "load";
                }
                else if (parameters.Item("ChkTranLoad") != null && Convert.ToInt32(parameters.Item("ChkTranLoad").Value) == 0)
                {
                    queryName = "summary";
                }
                else
                {
                    startDate = parameters.Item("StartDate");
                }
                return ProcessReportDataEx(parameters, queryName);
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
