// Stand-in for the maker's shared library: the parameters of one report run.
using System.Collections;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// The parameters of a report run, looked up by name.
    /// </summary>
    public class ProcessParameters : CollectionBase
    {
        #region "Public Methods"

        public void Add(ProcessParameter parameter)
        {
            List.Add(parameter);
        }

        /// <summary>
        /// Returns the parameter of that name, or null where the run has none.
        /// </summary>
        public ProcessParameter Item(string name)
        {
            foreach (ProcessParameter parameter in List)
            {
                if (parameter.Name == name)
                {
                    return parameter;
                }
            }
            return null;
        }

        #endregion
    }
}
