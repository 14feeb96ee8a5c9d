/*
 * Supplies the SWP expiry report with its data. CreateDALInstance asks the factory for the DAL
 * registered under REOffice.SWPExpiry, and ProcessData runs it with the given parameters. The
 * dataset is added as the main report only if RESWPExpiryTable contains rows, so an empty result
 * comes back as an empty collection, never null. Errors are rethrown to the caller as they arise.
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
    public class SWPExpiryBL
    {
        #region Members...
        /// <summary>
        /// Stored once by the constructor; this is the data access context for the DAL factory.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        #endregion

        #region Constructor..
        /// <summary>
        /// To Initialize 
        /// </summary>
        /// <param name="dataLib"></param>
        public SWPExpiryBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        #region Business logic methods 
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            // Creating these before the try means an empty, non-null collection is returned when
            // the table has no rows.
            DataMembers objDataMembers = new DataMembers();
            DataMember objDataMember = new DataMember();
            DataSet objDataSet = null;
            IProcessReportData oIProcessReportData = null;

            try
            {

                
                oIProcessReportData = CreateDALInstance();
                objDataSet = oIProcessReportData.ProcessReportData(parameters);
                // The DataTableCollection indexer returns null for a name that is not present, so
                // the DAL has to supply RESWPExpiryTable.
                if (objDataSet.Tables["RESWPExpiryTable"].Rows.Count != 0) 
                {

                    objDataMember.DataSource = objDataSet;
                    objDataMember.ReportName = "MainReport";
                    objDataMember.ReportObjectType = ReportObjectType.Report;
                    objDataMembers.Add(objDataMember);

                }

            }
            catch
            {
                throw;
            }
            finally
            {
                oIProcessReportData = null;
            }

            return objDataMembers;
        }
        #endregion

        #region private methods
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory oMFREOfficeDALFactory;
            try
            {
                oMFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                // The SWPExpiry key selects the DAL implementation the factory hands back.
                return oMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.SWPExpiry);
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
