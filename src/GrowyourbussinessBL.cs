/*
 * Fetches report data for the REOffice.GROWYOURBUSSINESS report through a data access object and
 * returns the DataSet unchanged as a single data member. ProcessData asks CreateDALInstance for a
 * new data access object on every call, so the class keeps no state apart from the DataLib given
 * to its constructor. Exceptions are rethrown as they are.
 */
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class GrowyourbussinessBL
    {
        #region MEMBERS

        private DataLib dataLibrary = null;

        #endregion

        #region CONSTRUCTORS

        public GrowyourbussinessBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// The single DataMember gets only its DataSource. ReportName and ReportObjectType keep
        /// whatever defaults DataMember gives them.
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
                return dalFactory.GetMFREOfficeDAL(REOffice.GROWYOURBUSSINESS);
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
