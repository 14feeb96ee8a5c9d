// Stand-in for the maker's shared library: a named value handed from the report host to a report.
namespace Bralerio.Shared.Report
{
    /// <summary>
    /// One named parameter of a report run.
    /// </summary>
    public class ProcessParameter
    {
        #region "Constructor"

        public ProcessParameter(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        #endregion

        #region "Properties"

        public string Name { get; set; }

        public object Value { get; set; }

        #endregion
    }
}
