using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.VMGold.MF.DataAccess;

namespace Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF
{
    /// <summary>
    /// Gives the data layer object of an insurance office report key.
    /// </summary>
    public class MIReOfficeDALFactory
    {
        public static IProcessReportData GetMIREOfficeDAL(DataLib dataLib, MIREOffice miReOffice)
        {
            return new ReportDAL(dataLib, miReOffice.ToString());
        }
    }
}
