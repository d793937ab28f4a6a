/*
 * Serves one page of rows from the A01_Agent.xml in an extracted import folder as JSON, after
 * optionally writing pending changes into that folder's XML files. FileName names the folder below
 * DataImport, in the form UpFileAction returns as Page_FileName. savestring goes to
 * ImportPersonAction's update methods before the rows are read, so the page shows the saved
 * values.
 */
using System;
using Aspose.Cells;
using System.Data;
using SolraDex.DataMove.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Dyxxgl.Data;
using log4net;
using NVelocity;


namespace SolraDex.Dyxxgl.Web.TransferDataMove
{
    class GetFileData : SolraDex.ezWeb.Controller.Action
    {

        private string path = SolraDex.ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string FileName = WebCommon.GetContextValue(form, request, "FileName");
            // A FileName with a .. segment, split on either slash, returns success with no
            // jsondata.
            if (FileName != null && Array.IndexOf(FileName.Split('\\', '/'), "..") >= 0)
                return mapping.FindForward("success");
            string flagexsist = WebCommon.GetContextValue(form, request, "flagexsist");
            string savestring = WebCommon.GetContextValue(form, request, "savestring");
            
            if (flagexsist.Trim().Length == 0) flagexsist = "FALSE";
           

            if ((savestring ?? "") != "")// 保存原单位、变更情况
            {
                // Each call rewrites its own file in place: A01_Agent.xml gets bjxa0112 and a
                // matched organisation name, and A01.xml gets bjxa0112.
                new ImportPersonAction().Update_A01_aAgent(savestring, path + FileName + "\\");
                new ImportPersonAction().Update_A01(savestring, path + FileName + "\\");
            }

            string Start = WebCommon.GetContextValue(form, request, "start");
            if (Start.Trim().Length == 0) Start = "0";

            string Limit = WebCommon.GetContextValue(form, request, "limit");
            if (Limit.Trim().Length == 0) Limit = "20";



            if (FileName != "")
            {
                DataSet DS = new DataSet();
                DS.ReadXml(path + FileName + "\\" + "A01_Agent.xml", System.Data.XmlReadMode.ReadSchema);
                // Rows are sorted by 编码. With start and limit at their defaults of 0 and 20, the
                // call returns rows 0 to 19 and sets totalRecords to the full count.
                string jsonStr = new JsonTable().GetJsonTable(DS.Tables[0].Select("", "编码 asc"), null, false, int.Parse(Start), int.Parse(Limit));
                form.Ctx.Put("jsondata", jsonStr);
            }

            return mapping.FindForward("success");
        }
    }
}
