using System;
using System.Data;
using Bralerio.Shared.DataAccess;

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

        public double GetXIRRForSIP(int amcID, int foliID, int fundID, double marketValue, DateTime navDate, int tranTypeID, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException("GetXIRRForSIP belongs to the issue \"SIP due intimation, SIP transaction list, SIP expiry and CommonLibBL\".");
        }

        public decimal GetBalanceUnitsBeforeDividend(int membID, int foliID, int fundID, DateTime diviDate)
        {
            throw new NotImplementedException("GetBalanceUnitsBeforeDividend belongs to the issue \"SIP due intimation, SIP transaction list, SIP expiry and CommonLibBL\".");
        }

        public DataSet GetInwardOutwardTransForActiveSIP(int foliID, int fundID, DateTime sipEndDate)
        {
            throw new NotImplementedException("GetInwardOutwardTransForActiveSIP belongs to the issue \"SIP due intimation, SIP transaction list, SIP expiry and CommonLibBL\".");
        }

        #endregion
    }
}
