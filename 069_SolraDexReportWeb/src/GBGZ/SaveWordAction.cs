/*
 * Saves a Word document for a batch to the database and reports the outcome as a message. Request
 * values go to a WriteWordToDB instance, which does the storing. Which Word2DB overload is called
 * depends on whether a person ID is given and is still non-empty after ProjectDataSource.synA00.
 * The outcome text, or any exception message, goes into the context under "result", and the action
 * always forwards to "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using System.Web;
using System.IO;
using log4net;

namespace SolraDex.Report.Web.GBGZ
{
    class SaveWordAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string A00 = request["A00"] ?? "";
            string batchID = request["batchID"] ?? "";
            string fileName = request["fileName"] ?? "";
            string rt = "";
            bool fw = false;
            try
            {
                // Keeps only the final name part, so directory segments in the request cannot
                // steer the path built from FileFolder below.
                fileName = Path.GetFileName(fileName);
                if (A00 != "")
                {
                    A00 = ProjectDataSource.synA00(A00);
                }
                WriteWordToDB objw2d = new WriteWordToDB();
                // This is also true when synA00 turned a non-empty ID into an empty one. In that
                // case the path under FileFolder is passed with the batch ID only.
                if (A00 == "")
                {
                    string templatePath = objw2d.FileFolder + fileName;
                    fw = objw2d.Word2DB(templatePath, batchID);
                }
                else
                {
                    fw = objw2d.Word2DB(fileName, A00, batchID);
                }
                // Success and failure each get a fixed message; a thrown exception replaces both
                // with its own text.
                if (fw)
                {
                    rt = "保存成功";
                }
                else
                {
                    rt = "保存失败";
                }
            }
            catch (Exception ex)
            {
                rt = ex.Message;
            }
            form.Ctx.Put("result", rt);
            return mapping.FindForward("success");
        }

       
    }
}
