/*
 * Request action that exports fixed IDs to Excel and sends the file as a download. It calls
 * ExportToExcel with one fixed unit ID and two fixed person IDs, saves the result in the temp
 * folder under the name strName_person, and then streams that file back in the response.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using NVelocity;


namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// 导出到excel
    /// </summary>
    class ExportToExcelAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            ExportToExcel exportToExcel = new ExportToExcel();
            string strId_person;
            string strId_unit;
            string savePath;

            string strIds_outputType = "C4A81AB6-67DB-46EA-AE2B-000113F6DFE8,A34BA70F-9A21-4D3C-875A-000E16B39497";

            string strName_person = "社保局51DA1311-629A-4702-9528-00AC07D3A511";
            string strGUID = "51DA1311-629A-4702-9528-00AC07D3A511";

            strId_unit = strGUID;
            strId_person = strIds_outputType;
            savePath = ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + strName_person + ".xls";

            // 生产所需要的Excel
            exportToExcel.ExportToExcelById(strId_unit, strId_person, savePath);

            // 导出excel并下载
            response.ContentType = "application/x-excel";
            // The file name is URL-encoded as UTF-8 so its non-ASCII characters survive in the
            // header.
            response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}.xls", HttpUtility.UrlEncode(strName_person, System.Text.Encoding.UTF8)));
            response.TransmitFile(savePath);
            // The file has already been written to the response, so null is returned instead of a
            // forward.
            return null;
        }
    }
}
