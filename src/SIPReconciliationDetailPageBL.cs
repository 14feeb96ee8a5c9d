/*
 * Fetches the dataset for the SIP reconciliation detail page and passes it back to the report
 * layer as it is. The constructor stores the DataLib. CreateDALInstance builds a factory over that
 * DataLib and asks it for the DAL registered under this page's report key. ProcessData runs that
 * DAL with the caller's parameters and wraps the resulting dataset.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Reconciliation Detail Page - Returns the summary value to cell and data to sub form.
    /// </summary>
    public class SIPReconciliationDetailPageBL
    {
        #region Members...
        /// <summary>
        /// Data access context for every factory this class creates; it is assigned only in the
        /// constructor.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        #endregion

        #region Constructor..
        /// <summary>
        /// To Initialize 
        /// </summary>
        /// <param name="dataLib"></param>
        public SIPReconciliationDetailPageBL(Bralerio.Shared.DataAccess.DataLib dataLib)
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
            try
            {
                // No table is checked by name here. The whole dataset is wrapped in a single
                // DataMember without a report name or object type, so the result holds one member
                // even when the dataset has no rows.
                oIProcessReportData = CreateDALInstance();
                oDataSet = oIProcessReportData.ProcessReportData(parameters);
                oDataMembers = new DataMembers();
                oDataMember = new DataMember();
                oDataMember.DataSource = oDataSet;
                oDataMembers.Add(oDataMember);


            }
            catch
            {
                throw;
            }
            finally
            {
                oIProcessReportData = null;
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
                // A new factory is built on each call, and the REOffice key decides which DAL
                // implementation it returns.
                return oMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.SIPReconciliationDetailPage);
            }
            catch
            {
                throw;
            }
            finally
            {
                oMFREOfficeDALFactory = null;
            }
        }
        #endregion
    }
}
