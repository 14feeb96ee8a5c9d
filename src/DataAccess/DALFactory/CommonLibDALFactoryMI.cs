/*
 * Hands out the insurance calculator's data layer object, built on the DataLib given to the
 * constructor. Each call to GetCommonCalculatorDAL makes a new CalculatorDALMI that shares that
 * DataLib, so nothing is cached between calls.
 */
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MF.DataAccess;

namespace Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF
{
    /// <summary>
    /// Gives the data layer objects of the insurance office's common library.
    /// </summary>
    public class CommonLibDALFactoryMI
    {
        #region "Variables"

        private DataLib dataLibrary = null;

        #endregion

        #region "Constructor"

        public CommonLibDALFactoryMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region "Public Methods"

        public ICalculatorDALMI GetCommonCalculatorDAL()
        {
            return new CalculatorDALMI(dataLibrary);
        }

        #endregion
    }
}
