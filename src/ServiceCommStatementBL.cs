/*
 * Fetches service commission statement data and returns it as the report's MainReport data source.
 * CreateDALInstance builds a new MFREOfficeDALFactory from the stored DataLib and takes its
 * REOffice.ServiceCommissionStatement DAL. ProcessData passes the caller's parameters to that DAL
 * unchanged. The DataMember is added only when the ServiceCommStmt table has rows; otherwise an
 * empty collection is returned.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class ServiceCommStatementBL
    {

        #region "Declarations And Initializations"

        /// <summary>
        /// Only the constructor sets this. It is passed to the DAL factory each time ProcessData
        /// runs.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion

        #region "Constructors"

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataLib">IN: Specify DataLib.</param>
        public ServiceCommStatementBL(DataLib dataLib)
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
            // Created up front, before the DAL call, so the method never returns null when it
            // completes. The collection is simply empty when there is no data.
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            IProcessReportData iprocessReportData = null;
            DataSet dataSet = null;
            DataTable dataTable = null;
            try
            {

                iprocessReportData = CreateDALInstance();
                dataSet = iprocessReportData.ProcessReportData(parameters);

                // The result must include a ServiceCommStmt table. A name lookup returns null when
                // the table is absent, and the Rows access below would then throw.
                dataTable = dataSet.Tables["ServiceCommStmt"];

                if (dataTable.Rows.Count != 0)
                {
                    // The whole DataSet is attached, not just ServiceCommStmt, so the report can
                    // read any other tables it holds.
                    dataMember.DataSource = dataSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.DataSource;
                    dataMembers.Add(dataMember);
                }
            }

            catch
            {
                throw;
            }
            finally
            {
                iprocessReportData = null;
            }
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
                // REOffice.ServiceCommissionStatement selects the DAL that this class's single
                // query goes to.
                return dalFactory.GetMFREOfficeDAL(REOffice.ServiceCommissionStatement);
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
