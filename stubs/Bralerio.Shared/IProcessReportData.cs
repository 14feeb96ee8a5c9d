// Stand-in for the maker's shared library: the data layer object of a report.
using System.Data;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// Returns the data of a report for the parameters of a run.
    /// </summary>
    public interface IProcessReportData
    {
        DataSet ProcessReportData(ProcessParameters parameters);
    }

    /// <summary>
    /// A data layer object that also answers named sub-queries.
    /// </summary>
    public interface IProcessReportDataEx : IProcessReportData
    {
        DataSet ProcessReportDataEx(ProcessParameters parameters, string queryName);
    }
}
