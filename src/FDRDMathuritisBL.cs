/*
 * Fetches FD and RD maturity report data through a data access object and returns the DataSet
 * unchanged as a single "MainReport" data member. ProcessData asks CreateDALInstance for a new
 * data access object on every call, so the class keeps no state apart from the DataLib given to
 * its constructor. Exceptions from the factory or the fetch are rethrown as they are.
 */
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class FDRDMathuritisBL
    {
        #region MEMBERS

        private DataLib dataLibrary = null;

        #endregion

        #region CONSTRUCTORS

        public FDRDMathuritisBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// The returned DataMembers wraps the whole DataSet, every table included, as its data
        /// source.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;

            System.Data.DataSet ds = null;
            IProcessReportData iProcessReportData = null;
            try
            {
                iProcessReportData = CreateDALInstance();
                ds = iProcessReportData.ProcessReportData(parameters);

                dataMembers = new DataMembers();
                dataMember = new DataMember();
                dataMember.DataSource = ds;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.DataTable;
                dataMembers.Add(dataMember);
            }
            catch
            {
                throw;
            }
            finally
            {
                iProcessReportData = null;
            }
            return dataMembers;
        }

        /// <summary>
        /// Builds a new factory from the stored DataLib on each call, so no data access object is
        /// reused between ProcessData calls.
        /// </summary>
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory dalFactory;
            try
            {
                dalFactory = new MFREOfficeDALFactory(dataLibrary);
                return dalFactory.GetMFREOfficeDAL(REOffice.FDRD_MATHURITIS);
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
    }
}
