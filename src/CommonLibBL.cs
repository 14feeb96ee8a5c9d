using System;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Calculations shared by the SIP reports: XIRR of a SIP, units held before a dividend and
    /// the inward and outward transactions of a folio and fund.
    /// </summary>
    public class CommonLibBL
    {
        #region "Variables"

        private DataLib dataLibrary = null;
        private string companyID = null;

        #endregion

        #region "Constructors"

        public CommonLibBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public CommonLibBL(string compID, DataLib dataLib)
        {
            companyID = compID;
            dataLibrary = dataLib;
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// The XIRR in percent a year of a SIP: the amounts of the folio and fund's transactions of
        /// type tranTypeID dated startDate to endDate paid out on their dates, the amounts of its
        /// unreversed outflows dated startDate to navDate received on their dates, and marketValue
        /// received on navDate. Solved by Newton's method from 10%; 0 where there is no such flow.
        /// </summary>
        public double GetXIRRForSIP(int amcID, int foliID, int fundID, double marketValue, DateTime navDate, int tranTypeID, DateTime startDate, DateTime endDate)
        {
            ProcessParameters parameters = new ProcessParameters();
            DataTable dtCashFlows = null;
            double rate = 0.1;
            double value, slope, years, step;
            try
            {
                parameters.Add(new ProcessParameter("AMCID", amcID));
                parameters.Add(new ProcessParameter("FoliID", foliID));
                parameters.Add(new ProcessParameter("FundID", fundID));
                parameters.Add(new ProcessParameter("TranTypeID", tranTypeID));
                parameters.Add(new ProcessParameter("StartDate", startDate));
                parameters.Add(new ProcessParameter("EndDate", endDate));
                parameters.Add(new ProcessParameter("NAVDate", navDate));
                dtCashFlows = CreateDALInstance().ProcessReportDataEx(parameters, "XIRRCashFlows").Tables["XIRRTable"];
                if (dtCashFlows.Rows.Count == 0)
                {
                    return 0;
                }
                // Each flow is carried forward to navDate: marketValue less the sum of every amount
                // times (1 + rate) to the power of its years before navDate is zero at the XIRR.
                for (int count = 0; count < 100; count++)
                {
                    value = marketValue;
                    slope = 0;
                    foreach (DataRow dr in dtCashFlows.Rows)
                    {
                        years = (navDate - Convert.ToDateTime(dr["TranDate"])).Days / 365.0;
                        value -= Convert.ToDouble(dr["Amount"]) * Math.Pow(1 + rate, years);
                        slope -= Convert.ToDouble(dr["Amount"]) * years * Math.Pow(1 + rate, years - 1);
                    }
                    step = value / slope;
                    rate -= step;
                    if (Math.Abs(step) < 1e-10)
                    {
                        break;
                    }
                }
                return rate * 100;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The units the member held in the folio and fund before diviDate.
        /// </summary>
        public decimal GetBalanceUnitsBeforeDividend(int membID, int foliID, int fundID, DateTime diviDate)
        {
            ProcessParameters parameters = new ProcessParameters();
            try
            {
                parameters.Add(new ProcessParameter("MembID", membID));
                parameters.Add(new ProcessParameter("FoliID", foliID));
                parameters.Add(new ProcessParameter("FundID", fundID));
                parameters.Add(new ProcessParameter("DiviDate", diviDate));
                return Convert.ToDecimal(CreateDALInstance().ProcessReportDataEx(parameters, "BalanceUnitsBeforeDividend").Tables["BalanceUnitsTable"].Rows[0]["BalanceUnits"]);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The folio and fund's transactions up to sipEndDate: Tables[0] the lots brought in, oldest
        /// first; Tables[1] the units taken out and the dividend payouts.
        /// </summary>
        public DataSet GetInwardOutwardTransForActiveSIP(int foliID, int fundID, DateTime sipEndDate)
        {
            ProcessParameters parameters = new ProcessParameters();
            try
            {
                parameters.Add(new ProcessParameter("FoliID", foliID));
                parameters.Add(new ProcessParameter("FundID", fundID));
                parameters.Add(new ProcessParameter("SIPEndDate", sipEndDate));
                return CreateDALInstance().ProcessReportDataEx(parameters, "InwardOutwardTransForActiveSIP");
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Gets the data layer object of the shared sub-queries from the factory.
        /// </summary>
        private IProcessReportDataEx CreateDALInstance()
        {
            MFREOfficeDALFactory objMFREOfficeDALFactory = null;
            try
            {
                objMFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                return objMFREOfficeDALFactory.GetCommonLibDAL();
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

        #endregion
    }
}
