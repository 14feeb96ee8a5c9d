/*
 * Fetches the portfolio report's DataSet through a DAL from MFREOfficeDALFactory and wraps it as
 * the MainReport data member, or returns no member when REPortfolioTable is empty.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// This is the Business Logic class for Portfolio Report
    /// </summary>
    public class PortfolioBL
    {
        /// <summary>
        /// Handed to a new DAL factory on each CreateDALInstance call.
        /// </summary>
        private DataLib dataLibrary = null;

        public PortfolioBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// ProcessData creates the DataMembers which is used to convert into MemoryStream
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            DataSet dataSet = null;

            IProcessReportData iprocessReportData = null;

            try
            {
                // A new DAL object per report request; nothing is kept between calls.
                iprocessReportData = CreateDALInstance();
                dataSet = iprocessReportData.ProcessReportData(parameters);

                // Only REPortfolioTable decides emptiness; if the DataSet has no table by that
                // name the lookup gives null and this line throws.
                if (dataSet.Tables["REPortfolioTable"].Rows.Count != 0)
                {
                    // The whole DataSet, every table in it, becomes the source of the report named
                    // MainReport.
                    dataMember.DataSource = dataSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.DataSet;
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

       
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory mFREOfficeDALFactory = null;
            try
            {
                mFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                // The REOffice.PortfolioBL key picks which DAL the factory returns.
                return mFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.PortfolioBL);
            }
            catch
            {
                throw;
            }
            finally
            {
                mFREOfficeDALFactory = null;
            }
        }
    }
}
