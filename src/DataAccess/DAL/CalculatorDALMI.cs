using System;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;

namespace Bralerio.Shared.VMGold.MF.DataAccess
{
    /// <summary>
    /// The insurance calculator's data layer object.
    /// </summary>
    public class CalculatorDALMI : ICalculatorDALMI
    {
        #region "Variables"

        private DataLib dataLibrary = null;

        #endregion

        #region "Constructor"

        public CalculatorDALMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region "Public Methods"

        public int GetAge(int prodID, bool flag, DateTime asOnDate, DateTime birthDate)
        {
            throw new NotImplementedException("GetAge belongs to the issue \"Insurance reports and the age calculator\".");
        }

        #endregion
    }
}
