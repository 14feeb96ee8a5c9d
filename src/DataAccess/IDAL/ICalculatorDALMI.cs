using System;

namespace Bralerio.AppServices.DataAccess.IDAL.VMGold.MF
{
    /// <summary>
    /// Calculations of the insurance office that need the database.
    /// </summary>
    public interface ICalculatorDALMI
    {
        int GetAge(int prodID, bool isAgeLastBirthday, DateTime asOnDate, DateTime birthDate);
    }
}
