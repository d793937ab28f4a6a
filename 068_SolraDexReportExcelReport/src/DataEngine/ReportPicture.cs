/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
namespace SolraDex.Report.ExcelReport.DataEngine
{
    class ReportPicture
    {
        public ReportPicture() { }
    }
}
