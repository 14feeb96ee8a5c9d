/*
 * Fetches fund maturity report data through the extended DAL interface and wraps it as the
 * report's MainReport source. CreateDALInstance asks a new MFREOfficeDALFactory for the
 * REOffice.FundMaturity DAL through GetMFREOfficeDALEx. ProcessData calls ProcessReportDataEx with
 * the caller's parameters and the fixed string GetMainReportData. The result becomes a DataMember
 * only when its FundMaturityTable has rows.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class FundMaturityBL
    {
        #region "Declarations And Initializations"

        /// <summary>
        /// Only the constructor sets this. It is handed to the DAL factory each time ProcessData
        /// runs.
        /// </summary>
        private DataLib dataLibrary = null;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataLib">IN: Specify DataLib.</param>
        public FundMaturityBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region "Process Data"

        /// <summary>
        /// It takes the process parameters and sets the data members.
        /// </summary>
        /// <param name="parameters">IN: Process Parameters</param>
        /// <returns>OUT: Datamembers object.</returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            IProcessReportDataEx dalObject = null;
            DataSet dataSet = null;

            try
            {
                // The Ex interface is used because this call needs the extra string argument that
                // plain ProcessReportData does not take.
                dalObject = CreateDALInstance();
                dataSet = dalObject.ProcessReportDataEx(parameters,"GetMainReportData");

                dataMember = new DataMember();
                dataMembers = new DataMembers();

                // The result must contain a table named FundMaturityTable. A name lookup returns
                // null when that table is absent, so the Rows access would throw.
                if (dataSet.Tables["FundMaturityTable"].Rows.Count != 0)
                {
                    // The whole DataSet is attached, so the report can also read any other tables
                    // the DAL returned.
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
                dataMember = null;
                dataSet = null;
                dalObject = null;
            }

            // When FundMaturityTable is empty, an empty but non-null DataMembers is returned.
            return dataMembers;
        }
        #endregion

        #region "Create DAL Instance"

        /// <summary>
        /// It creates the DALFactory instance.
        /// </summary>
        /// <returns>OUT:  Returns the Bralerio.Shared.ProcessReportData value.</returns>
        private IProcessReportDataEx CreateDALInstance()
        {
            Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREOfficeDALFactory dalFactory;

            try
            {
                dalFactory = new Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF.MFREOfficeDALFactory(dataLibrary);
                // GetMFREOfficeDALEx returns the IProcessReportDataEx form of the DAL, which
                // ProcessData needs for ProcessReportDataEx.
                return dalFactory.GetMFREOfficeDALEx(REOffice.FundMaturity);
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
