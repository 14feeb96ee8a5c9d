/*
 * Fetches the SIP reconciliation data through the DAL that MFREOfficeDALFactory returns for
 * REOffice.SIP_RECONSILIATION, and returns it in one DataMember without checking rows or setting a
 * report name.
 */
using System.Data;
using Bralerio.Shared.VMGold.MF.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class SIPReconciliationBL
    {
        private DataLib dataLibrary = null;

        public SIPReconciliationBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// The member is added whatever the DataSet holds, even when it has no rows. An exception
        /// from the DAL propagates, so the null start value of cliDataMbrs is never returned.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers cliDataMbrs = null;
            DataMember itemDataMember = null;
            DataSet dsSIPReconciliation = null;
            IProcessReportData objIProcessReportData = null;
            try
            {
                objIProcessReportData = CreateDALInstance();
                dsSIPReconciliation = objIProcessReportData.ProcessReportData(parameters);
                cliDataMbrs = new DataMembers();
                itemDataMember = new DataMember();
                itemDataMember.DataSource = dsSIPReconciliation;
                cliDataMbrs.Add(itemDataMember);
            }
            catch
            {
                throw;
            }
            finally
            {
                objIProcessReportData = null;
            }
            return cliDataMbrs;
        }

        /// <summary>
        /// A new factory is built from dataLibrary on each call and supplies the DAL for
        /// REOffice.SIP_RECONSILIATION.
        /// </summary>
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory objMFREOfficeDALFactory = null;
            try
            {
                objMFREOfficeDALFactory = new MFREOfficeDALFactory(this.dataLibrary);
                return objMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.SIP_RECONSILIATION);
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
    }
}
