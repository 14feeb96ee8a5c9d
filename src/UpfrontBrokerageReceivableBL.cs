/*
 * Produces the data for the upfront brokerage receivable report. A DAL selected by
 * REOffice.UpfrontReceivable fetches a data set for the given parameters. That data set becomes
 * the single "MainReport" member only when "REUpfrontBrokerageReceivableTable" holds rows;
 * otherwise nothing is added.
 */
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class UpfrontBrokerageReceivableBL
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        public UpfrontBrokerageReceivableBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// An empty receivable table gives back an empty collection rather than null.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();

            DataSet ubDataSet = null;

            IProcessReportData processReportData = null;

            try
            {
                processReportData = CreateDALInstance();
                ubDataSet = processReportData.ProcessReportData(parameters);


                // The table is looked up by name, so the DAL must return a table called exactly
                // this. If it is absent, the lookup is null and this line throws.
                if (ubDataSet.Tables["REUpfrontBrokerageReceivableTable"].Rows.Count != 0)
                {
                    dataMember.DataSource = ubDataSet;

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
        /// Builds a new factory from the stored DataLib on each call and returns the receivable DAL
        /// it hands out.
        /// </summary>
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory df = null;
            try
            {
                df = new MFREOfficeDALFactory(dataLibrary);
                return df.GetMFREOfficeDAL(REOffice.UpfrontReceivable);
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
