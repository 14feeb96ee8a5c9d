/*
 * Builds the data for the reversal transaction report. ProcessData gets a report data-access
 * object from CreateDALInstance, passes the caller's parameters to it and wraps the returned
 * DataSet as a single web report member named MainReport. When the REReversalTransactionTable
 * table has no rows, an empty collection comes back, so callers must treat an empty result as no
 * report.
 */
using Bralerio.AppServices.Exception;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using System.Data;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class ReversalTransactionBL
    {
        /// <summary>
        /// Connection context supplied by the caller; it is handed to the DAL factory each time a
        /// data-access object is created.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public ReversalTransactionBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataMembers ProcessData(ProcessParameters parameters)
        {

            DataMember dataMember = new DataMember();
            DataMembers dataMembers = new DataMembers();
            DataSet dataSource = null;
            IProcessReportData iProcessReportData = null;


            try
            {
                iProcessReportData = CreateDALInstance();
                dataSource = iProcessReportData.ProcessReportData(parameters);

                // Only a non-empty reversal table yields a report member, and the dataset returned
                // by the DAL must contain a table with exactly this name.
                if (dataSource.Tables["REReversalTransactionTable"].Rows.Count > 0)
                {
                    dataMember.DataSource = dataSource;

                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.WebReport;
                    dataMembers.Add(dataMember);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (dataSource != null)
                {
                    dataSource.Dispose();
                }
                iProcessReportData = null;
            }

            return dataMembers;
        }

        private Bralerio.Shared.Report.IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory dalFactory = null;
            try
            {
                dalFactory = new MFREOfficeDALFactory(dataLibrary);
                // The factory picks the reversal-transaction implementation from the REOffice
                // value passed here.
                return dalFactory.GetMFREOfficeDAL(Bralerio.Shared.VMGold.MF.REOffice.ReversalTransaction);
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
    }
}
