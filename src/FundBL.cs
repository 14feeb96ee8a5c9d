/*
 * Fetches mutual fund report data and returns it as the report's MainReport data source. Each
 * ProcessData call uses CreateDALInstance to build a new MFREOfficeDALFactory from the stored
 * DataLib and take its REOffice.MutualFund DAL. It then passes the caller's parameters to that DAL
 * as they are. No row count is checked, so the returned collection always holds exactly one
 * DataMember when the DAL call succeeds.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class FundBL
    {
        #region "Declarations"

        /// <summary>
        /// Only the constructor sets this. CreateDALInstance uses it to build the factory on each
        /// ProcessData call.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion

        #region "Constructor"

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataLib">IN: Specify DataLib.</param>
        public FundBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region "Process Data"

        /// <summary>
        /// It takes the process parameters and returns the data members.
        /// </summary>
        /// <param name="parameters">IN: Process Parameters</param>
        /// <returns>OUT: Datamembers object.</returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            DataSet dataSet = null;
            IProcessReportData dalObject = null;

            try
            {
                dalObject = CreateDALInstance();
                // The caller's parameters go to the DAL unchanged. Any required parameters are set
                // by the DAL, not checked here.
                dataSet = dalObject.ProcessReportData(parameters);
                dataMembers = new DataMembers();
                dataMember = new DataMember();
                // The DataSet is attached whatever it contains, even if it has no rows or is null.
                dataMember.DataSource = dataSet;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.DataSource;
                dataMembers.Add(dataMember);
            }

            catch
            {
                throw;
            }

            finally
            {
                dalObject = null;
            }

            // Because no row count is checked, the report always receives a MainReport member
            // whenever the DAL call succeeds.
            return dataMembers;
        }
        #endregion

        #region "Create DAL Instance"

        /// <summary>
        /// It creates the DALFactory instance.
        /// </summary>
        /// <returns>OUT:  Returns the Bralerio.Shared.ProcessReportData value.</returns>
        private IProcessReportData CreateDALInstance()
        {
            Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREOfficeDALFactory dalFactory;

            try
            {
                dalFactory = new Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREOfficeDALFactory(dataLibrary);
                // The DAL is returned directly. The finally block clears only the local factory
                // reference, not the returned object.
                return dalFactory.GetMFREOfficeDAL(REOffice.MutualFund);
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
