/*
 * Fetches the folio list report data and wraps it as the report's main data source. On each
 * ProcessData call, CreateDALInstance builds a new MFREOfficeDALFactory from the stored DataLib
 * and asks it for the REOffice.FolioListReport DAL. ProcessData passes the caller's parameters to
 * that DAL unchanged. It adds a single DataMember named MainReport only when the result holds rows
 * in both of the checked tables.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class FolioListBL
    {
        #region"Declarations"
        /// <summary>
        /// Only the constructor sets this. It is passed to the DAL factory on every ProcessData
        /// call.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion


        #region "Constructors"

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="datalib">IN: Specify DataLib.</param>
        public FolioListBL(DataLib datalib)
        {
            // The catch only rethrows, so a failure here reaches the caller unchanged.
            try
            {
                dataLibrary = datalib;
            }
            catch
            {
                throw;

            }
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
            IProcessReportData iProcessReportData = null;

            try
            {
                dataMembers = new DataMembers();
                dataMember = new DataMember();
                // A new DAL is created for each call, so no DAL state carries over between
                // reports.
                iProcessReportData = CreateDALInstance();
                dataSet = iProcessReportData.ProcessReportData(parameters);
                // Both the first table and the table named FolioListDataTable must have rows. A
                // name lookup on a DataTableCollection returns null for an unknown name, so the
                // result must contain FolioListDataTable for the second check to run.
                if (dataSet.Tables[0].Rows.Count != 0)
                {
                    if (dataSet.Tables["FolioListDataTable"].Rows.Count != 0)
                    {
                        // The whole DataSet is handed to the report, not just FolioListDataTable.
                        dataMember.DataSource = dataSet;
                        dataMember.ReportName = "MainReport";
                        dataMember.ReportObjectType = ReportObjectType.DataSource;
                        dataMembers.Add(dataMember);
                    }
                }

            }

            catch
            {
                throw;
            }

            finally
            {
                dataMember = null;
                iProcessReportData = null;
            }

            // The collection is created before the DAL is called, so a call that returns normally
            // gives a non-null DataMembers. It is empty when either check finds no rows.
            return dataMembers;
        }
        #endregion

        #region"Create DAL"

        private IProcessReportData CreateDALInstance()
        {
            IProcessReportData processReportData = null;
            Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREOfficeDALFactory dalFactory = null;

            try
            {
                dalFactory = new Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREOfficeDALFactory(dataLibrary);
                // REOffice.FolioListReport selects which DAL the factory returns. Everything this
                // class does goes through that DAL.
                processReportData = dalFactory.GetMFREOfficeDAL(REOffice.FolioListReport);
            }

            catch
            {
                throw;
            }
            finally
            {
                dalFactory = null;
            }
            return processReportData;
        }
        #endregion

    }
}
