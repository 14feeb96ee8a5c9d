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
        #region "Constructor"

        public ShortTermGainLossDAL(DataLib dataLib)
            : base(dataLib, REOffice.ShortTermGainLossReport.ToString())
        {
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// FolioID asks for the folio's purchase lots, FundID for the fund's exit load, ChkTranLoad 0
        /// for the summary; any other shape for the redemptions that bore an exit load.
        /// </summary>
        public override DataSet ProcessReportData(ProcessParameters parameters)
        {
            string queryName = "main";
            try
            {
                if (parameters.Item("FolioID") != null)
                {
                    queryName = "purchases";
                }
                else if (parameters.Item("FundID") != null)
                {
                    queryName = "load";
                }
                else if (parameters.Item("ChkTranLoad") != null && Convert.ToInt32(parameters.Item("ChkTranLoad").Value) == 0)
                {
                    queryName = "summary";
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
