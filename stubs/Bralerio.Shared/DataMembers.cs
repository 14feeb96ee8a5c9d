// Stand-in for the maker's shared library: what a report returns to its host.
using System.Collections;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// The data members a report returns.
    /// </summary>
    public class DataMembers : CollectionBase
    {
        #region "Public Methods"

        public void Add(DataMember dataMember)
        {
            List.Add(dataMember);
        }

        #endregion
    }
}
