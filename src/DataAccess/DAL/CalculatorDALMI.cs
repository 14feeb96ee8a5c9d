using System;
using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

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

        /// <summary>
        /// The age in whole years on asOnDate by the age rule of product prodID: the age last
        /// birthday, or, where the product takes the age nearest birthday, one more from six months
        /// past the last birthday. isAgeLastBirthday true asks for the age last birthday whatever
        /// the product's rule (the commission statement passes false).
        /// </summary>
        public int GetAge(int prodID, bool isAgeLastBirthday, DateTime asOnDate, DateTime birthDate)
        {
            int age = 0;
            ProcessParameters parameters = null;
            DataSet dataSet = null;
            try
            {
                age = asOnDate.Year - birthDate.Year;
                if (birthDate.AddYears(age) > asOnDate)
                {
                    age--;
                }
                if (!isAgeLastBirthday)
                {
                    parameters = new ProcessParameters();
                    parameters.Add(new ProcessParameter("ProdID", prodID));
                    dataSet = new ReportDAL(dataLibrary, "CalculatorMI").ProcessReportData(parameters);
                    if (Convert.ToBoolean(dataSet.Tables[0].Rows[0]["AgeNearBirt"]) && birthDate.AddYears(age).AddMonths(6) <= asOnDate)
                    {
                        age++;
                    }
                }
            }
            catch
            {
                throw;
            }
            return age;
        }

        #endregion
    }
}
