/*
 * Produces the data for the switch report. ProcessData obtains a DAL through CreateDALInstance,
 * runs it with the caller's parameters, and exposes the dataset as the main report whenever
 * RESwitchTable has at least one row. With zero rows the caller receives an empty DataMembers, not
 * null. Any exception from the factory or the DAL propagates unchanged.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class SwitchBL
    {
        #region Members...
        /// <summary>
        /// Data access context passed in through the constructor and reused for each factory
        /// created here.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        #endregion

        #region Constructor..
        /// <summary>
        /// To Initialize 
        /// </summary>
        /// <param name="dataLib"></param>
        public SwitchBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        #region Business logic methods 
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            // Because both objects exist before the query runs, the return value is non-null even
            // when the report has no rows.
            DataMembers objDataMembers = new DataMembers();
            DataMember objDataMember = new DataMember();
            DataSet objDataSet = null;
            IProcessReportData oIProcessReportData = null;

            try
            {
                oIProcessReportData = CreateDALInstance();
                objDataSet = oIProcessReportData.ProcessReportData(parameters);
                // RESwitchTable must be present in the dataset, because looking up an unknown
                // table name yields null.
                if (objDataSet.Tables["RESwitchTable"].Rows.Count != 0)
                {
                    objDataMember.DataSource = objDataSet;
                    objDataMember.ReportName = "MainReport";
                    objDataMember.ReportObjectType = ReportObjectType.Report;
                    objDataMembers.Add(objDataMember);

                }

            }
            catch
            {
                throw;
            }
            finally
            {
                oIProcessReportData = null;
            }

            return objDataMembers;
        }
        #endregion

        #region private methods
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory oMFREOfficeDALFactory;
            try
            {
                oMFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                // The factory returns the DAL registered for REOffice.Switch.
                return oMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.Switch);
            }
            catch
            {
                throw;
            }
            finally
            {
                oMFREOfficeDALFactory = null;
            }
        }
        #endregion
    }
}
