/*
 * Fetches the AUM report data through a data-access object that MFREOfficeDALFactory builds for
 * REOffice.AUM, and wraps the returned DataSet as one DataMember named "MainReport" of type
 * Report. ProcessData asks CreateDALInstance for a new data-access object on each call, so an
 * instance keeps only the DataLib given to its constructor.
 */
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;


namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class AUMBL
    {
        #region Variable

        /// <summary>
        /// Connection context passed to the factory on every call; set once by the constructor.
        /// </summary>
        DataLib dataLibrary = null;

        #endregion

        #region Constructor

        public AUMBL(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        #endregion

        #region Process Data

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            DataSet dataSet = null;
            IProcessReportData iProcessReportData = null;
            try
            {
                iProcessReportData = CreateDALInstance();

                // The DataSet is attached as returned, with no check for null or empty tables, so
                // the caller gets exactly one member whenever no exception is thrown.
                dataSet = iProcessReportData.ProcessReportData(parameters);
                dataMembers = new DataMembers();
                dataMember = new DataMember();
                dataMember.DataSource = dataSet;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.Report;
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

        #endregion

        #region Private Functions

        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory objMFREOfficeDALFactory;
            try
            {
                objMFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                // A new factory is built on each call, and any exception from building it or from
                // the lookup reaches ProcessData unchanged.
                return objMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.AUM);
            }
            catch
            {
                throw;
            }
            finally
            {
                objMFREOfficeDALFactory = null;
            }
        }

        #endregion
    }
}
