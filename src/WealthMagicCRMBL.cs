/*
 * Fetches the WealthMagic CRM data through a DAL selected by REOffice.MFWealthMagicCRM. The data
 * set is returned unchanged inside a single DataMember. Unlike a report-bound result, it has no
 * row check, no report name and no object type set.
 */
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class WealthMagicCRMBL
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        public WealthMagicCRMBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Returns one member even when the data set has no rows. The result is null only if an
        /// exception escapes, in which case nothing is returned at all.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            DataSet wmCRM = null;
            IProcessReportData processReportData = null;

            try
            {
                processReportData = CreateDALInstance();
                wmCRM = processReportData.ProcessReportData(parameters);
                // The collections are created only after the query succeeds, so a failing query
                // never leaves a partly filled result.
                dataMembers = new DataMembers();
                dataMember = new DataMember();
                // The member carries only its data source; ReportName and ReportObjectType keep
                // whatever defaults DataMember gives them.
                dataMember.DataSource = wmCRM;
                dataMembers.Add(dataMember);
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
        /// Builds a new factory around the stored DataLib for each call and returns the CRM DAL it
        /// provides.
        /// </summary>
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory df = null;
            try
            {
                df = new MFREOfficeDALFactory(dataLibrary);
                return df.GetMFREOfficeDAL(REOffice.MFWealthMagicCRM);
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
