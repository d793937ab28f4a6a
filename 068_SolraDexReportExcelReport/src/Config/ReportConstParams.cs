/*
 * Holds static settings shared by the Excel report export: a loop cap, the key prefix that marks
 * picture parameters, two Excel file extensions and the name of an empty template.
 */
using SolraDex.Framework.Office.Excel;

namespace SolraDex.Report.ExcelReport.Config
{
    /// <summary>
    /// 导出excel时使用的常量集
    /// </summary>
    internal class ReportConstParams
    {
        public ReportConstParams()
        {
        }

        /// <summary>
        /// 转换报表时循环最大次数（防止dl模板中多次创建类，模板无用行的句柄没有被释放）
        /// </summary>
        public static int RowEndLoopCount = 100;

        /// <summary>
        /// 自定应报表对应图片参数在Params中的关键字
        /// </summary>
        public static string PictureColumPrefix = "ReportPicture.";

        public static string ExcelReserveFileExtension = ".xls";
        public static string ExcelFileExtension = ".xlsx";

        public static string ExcelReportEmptyTemplate = "ExcelReport_EmptyTemplate";
    }
}
