/*
 * Returns the dataset for the STP expiry report. ProcessData gets a DAL from CreateDALInstance and
 * passes the caller's parameters straight through. It adds the dataset as the main report only
 * when RESTPExpiryTable has rows; otherwise the returned DataMembers is empty rather than null.
 * Exceptions from the factory or the DAL reach the caller unchanged.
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
    public class STPExpiryBL
    {
        #region Members...
        /// <summary>
        /// Data access context given to the constructor and used by every factory that
        /// CreateDALInstance builds.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        #endregion

        #region Constructor..
        /// <summary>
        /// To Initialize 
        /// </summary>
        /// <param name="dataLib"></param>
        public STPExpiryBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        #region Business logic methods 
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            // Both objects are created up front, so the method does not return null even when
            // nothing is added.
            DataMembers objDataMembers = new DataMembers();
            DataMember objDataMember = new DataMember();
            DataSet objDataSet = null;
            IProcessReportData oIProcessReportData = null;

            try
            {
                
                oIProcessReportData = CreateDALInstance();
                objDataSet = oIProcessReportData.ProcessReportData(parameters);
                // The table is looked up by name, so the DAL must return one called
                // RESTPExpiryTable, since the indexer yields null for a missing name.
                if (objDataSet.Tables["RESTPExpiryTable"].Rows.Count != 0)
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
                // REOffice.STPExpiry tells the factory which DAL to return.
                return oMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.STPExpiry);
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
