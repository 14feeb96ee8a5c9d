/*
 * Builds the data for the UB outstanding report. A data-access object obtained from
 * MFREOfficeDALFactory runs the query for the caller's parameters. When the "UBOutstandingDataSet"
 * table it returns has rows, that table is renamed and the whole data set is wrapped in one
 * DataMember for "MainReport". The DataLib given to the constructor is the only state kept, and it
 * is handed to a new factory on every call.
 */
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class UBOutstandingBL
    {
        private const byte CALC_ON_GROSS = 1;
        private const byte CALC_ON_NETT_AMOUNT = 2;
        private const char NOT_RECEVIED = 'N';
        private const char SOME_RECEVIED = 'S';
        private const char BOTH_RECEVIED = 'B';

        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        public UBOutstandingBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Returns a collection with at most one member. When the query yields no rows the
        /// collection is empty rather than null, so callers must check its count.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();

            DataSet UBOutstanding = null;
            DataTable remarksTable = null;

            IProcessReportData processReportData = null;

            try
            {
               processReportData = CreateDALInstance();
               UBOutstanding = processReportData.ProcessReportData(parameters);
              
                remarksTable = UBOutstanding.Tables["UBOutstandingDataSet"];

                // If the returned data set has no table of this name, the lookup gives null and
                // the Rows access throws; the catch below rethrows it unchanged.
                if (UBOutstanding.Tables["UBOutstandingDataSet"].Rows.Count != 0)
                {
                    // The report binds to "REUBOutstandingTable", so the table is renamed in
                    // place; remarksTable is that table of the data set, not a copy.
                    remarksTable.TableName = "REUBOutstandingTable";

                    dataMember.DataSource = UBOutstanding;
                   
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.DataTable;
                    dataMembers.Add(dataMember);
                }
            }

            catch
            {
                throw;
            }
            finally
            {
                processReportData = null;
            }

            return dataMembers;
        }

        /// <summary>
        /// Creates a fresh factory from the stored DataLib and asks it for the DAL keyed by
        /// REOffice.UBOutstanding. Any failure propagates to ProcessData.
        /// </summary>
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory df = null;
            try
            {
                df = new MFREOfficeDALFactory(dataLibrary);
                return df.GetMFREOfficeDAL(REOffice.UBOutstanding);
            }
            catch
            {
                throw;
            }
            finally
            {
                df = null;
            }
        }

    }
}
