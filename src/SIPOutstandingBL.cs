/*
 * Fetches the SIP outstanding data through the DAL that MFREOfficeDALFactory returns for
 * REOffice.RESIP_OUTSTANDING. When "RESIPOutstandingTable" has rows, the DataSet is wrapped
 * unchanged in one DataMember named "MainReport"; otherwise the returned DataMembers is empty.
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
    public class SIPOutstandingBL
    {
        private DataLib dataLibrary = null;
        /// <summary>
        /// Set by CreateDALInstance and cleared in ProcessData's finally block, so it holds a DAL
        /// only while a call runs; all calls on one instance share it.
        /// </summary>
        private IProcessReportData iprocessReportData = null;
        public SIPOutstandingBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers cliDataMbrs = new DataMembers();
            DataMember itemDataMember = new DataMember();
            DataSet dsResult = null;

            try
            {
                iprocessReportData = CreateDALInstance();
                dsResult = iprocessReportData.ProcessReportData(parameters);
                if (dsResult.Tables["RESIPOutstandingTable"].Rows.Count != 0)
                {
                    itemDataMember.DataSource = dsResult;
                    itemDataMember.ReportName = "MainReport";
                    itemDataMember.ReportObjectType = ReportObjectType.Report;
                    cliDataMbrs.Add(itemDataMember);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                itemDataMember = null;
                dsResult = null;
                iprocessReportData = null;
            }
            return cliDataMbrs;
        }

        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory objMFREOfficeDALFactory = null;
            try
            {
                objMFREOfficeDALFactory = new MFREOfficeDALFactory(this.dataLibrary);
                // The DAL is stored in the field as well as returned.
                iprocessReportData = objMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.RESIP_OUTSTANDING);
                return iprocessReportData;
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
