/*
 * Maps a mutual-fund report key to the ReportDAL that reads that key's SQL, and every object it
 * makes shares the DataLib given to the constructor. GetMFREOfficeDAL returns the same object as
 * GetMFREOfficeDALEx, typed as the narrower interface.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.VMGold.MF.DataAccess;

namespace Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF
{
    /// <summary>
    /// Gives the data layer object of a mutual-fund office report key.
    /// </summary>
    public class MFREOfficeDALFactory
    {
        #region "Variables"

        private DataLib dataLibrary = null;

        #endregion

        #region "Constructor"

        public MFREOfficeDALFactory(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region "Public Methods"

        public IProcessReportData GetMFREOfficeDAL(REOffice reOffice)
        {
            return GetMFREOfficeDALEx(reOffice);
        }

        public IProcessReportDataEx GetMFREOfficeDALEx(REOffice reOffice)
        {
            // Only ShortTermGainLossReport gets the subclass that chooses its query from the
            // parameters present; every other key is read through its enum name.
            if (reOffice == REOffice.ShortTermGainLossReport)
            {
                return new ShortTermGainLossDAL(dataLibrary);
            }
            return new ReportDAL(dataLibrary, reOffice.ToString());
        }

        /// <summary>
        /// Gives the data layer object of CommonLibBL's sub-queries.
        /// </summary>
        public IProcessReportDataEx GetCommonLibDAL()
        {
            // CommonLib is not a member of REOffice, so its key is written here as text.
            return new ReportDAL(dataLibrary, "CommonLib");
        }

        #endregion
    }
}
