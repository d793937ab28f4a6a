/*
 * Views, uploads or deletes the Word document of a batch, chosen by qstype. Files live in
 * WriteWordToDB.FileFolder as <batchID>.doc. "liulan" rebuilds a missing file from the database
 * and forwards to "success". "tianjia" saves the posted file and stores it through Word2DB. Any
 * other value deletes the file and clears BJGZ01.UploadFile. Outcomes go into "result", and upload
 * results are written as JSON-like text.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Report.Data;
using NVelocity;
using SolraDex.ezWeb.Template;
using System.IO;

namespace SolraDex.Report.Web.GBGZ
{
    class showQSWordAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string qstype = request["qstype"] ?? "";
            string batchID = request["batchID"] ?? "";
            string path = "";
            WriteWordToDB objw2d = new WriteWordToDB();
            string fileFolder = objw2d.FileFolder;
            string filename = fileFolder + batchID + ".doc";
            if (qstype == "liulan")
            {
                path = "success";
                try
                {
                    // Only a missing file triggers DB2Word; an existing file is shown as it is.
                    if (!File.Exists(filename))
                    {
                        string guid = objw2d.DB2Word(batchID);
                    }
                    // The view receives the batch ID as the file name, without ".doc".
                    form.Ctx.Put("guid", batchID);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("result",ex.Message);
                    path = "saveresult";
                }
            }
            else if (qstype == "tianjia")
            {
                path = "saveresult";
                try
                {
                    // Takes only the first posted file; a request without files throws and is
                    // reported as a failure.
                    HttpPostedFile hpf = request.Files[0];
                    // A batchID with any directory part is refused, so the saved file stays in
                    // FileFolder.
                    if (batchID != Path.GetFileName(batchID))
                    {
                        throw new ArgumentException("batchID");
                    }
                    string savepath = Path.Combine(fileFolder, batchID + ".doc");
                    hpf.SaveAs(savepath);
                    bool reslut = objw2d.Word2DB(savepath, batchID);
                    if (reslut)
                    {
                        form.Ctx.Put("result", "{success:true,msg:'上传成功！'} ");
                    }
                    else
                    {
                        form.Ctx.Put("result", "{success:false,msg:'上传失败！'}");

                    }
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("result", "{success:false,msg:'"+ex.Message+"'}");
                }

            }
            else
            {
                path = "saveresult";
                string delsql = "update BJGZ01 set UploadFile = null where batchid = '"+batchID.Replace("'", "''")+"'";
                try
                {
                    // The file is removed only when the name is bare and the file exists; the
                    // database column is cleared either way.
                    if (batchID == Path.GetFileName(batchID) && File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    DataSource.ExecuteNonQuery(delsql);
                    form.Ctx.Put("result", "删除成功！");
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("result", ex.Message);
                }

            }
            return mapping.FindForward(path);
        }
    }
}
