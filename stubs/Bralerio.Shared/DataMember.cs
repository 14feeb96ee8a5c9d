// Stand-in for the maker's shared library: one data source a report host renders.
using System.Data;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// A data set handed to the report host under a report name and object type.
    /// </summary>
    public class DataMember
    {
        #region "Properties"

        public DataSet DataSource { get; set; }

        public string ReportName { get; set; }

        public ReportObjectType ReportObjectType { get; set; }

        #endregion
    }
}
