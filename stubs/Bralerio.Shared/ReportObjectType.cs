// Stand-in for the maker's shared library: how the report host renders a data member. Members
// start at 1, so a member whose type a report never sets shows 0.
namespace Bralerio.Shared.Report
{
    public enum ReportObjectType
    {
        DataReport = 1,
        DataSet,
        DataSource,
        DataSummaryReport,
        DataTable,
        Report,
        ReportView,
        Sections,
        SubReport,
        WebReport
    }
}
