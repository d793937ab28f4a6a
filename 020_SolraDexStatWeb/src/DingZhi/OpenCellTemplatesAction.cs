/*
 * Makes sure the template's cell file exists on disk before the template is shown. When the file
 * under modules\stat\doc\temp is missing, it is rewritten from the bytes stored in
 * Stat_RptTemplate_Files; tid is then passed to the view.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.IO;
using SolraDex.ezWeb;
using System.Data;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 如果服务器端没有*.cll文件，则从数据库读取二进制数据并生成相应文件

    /// </summary>
    class OpenCellTemplatesAction : Action
    {
        public OpenCellTemplatesAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string curTid = "";
            if (request["tid"] != null)
                curTid = request[ "tid" ];

            // UpCellFileAction writes the same path after an upload, so an existing file is used
            // as it is, without reading the database.
            string cellfile = Constant.AppPath + @"modules\stat\doc\temp\" + curTid + ".cll";
            if (File.Exists(cellfile) == false)	//如果文件不存在
            {
                string sqlstr = "select fileCellData from Stat_RptTemplate_Files where fileId = '" + curTid.Replace("'", "''") + "'";
                DataTable shuzuO = DataSource.ExecuteQuery(sqlstr);
                if (shuzuO.Rows.Count > 0)
                {
                    byte[] CellTemplates = (byte[])shuzuO.Rows[0][0];
                    // Nothing is written when no record exists or the stored data is empty.
                    if (CellTemplates.Length != 0)
                    {
                        SolraDex.BAP.Util.FileUtil.WriteFile(cellfile, CellTemplates, true);
                    }
                }
            }
            form.Ctx.Put("tid", curTid);

            return mapping.FindForward("success");
        }
    }

}
