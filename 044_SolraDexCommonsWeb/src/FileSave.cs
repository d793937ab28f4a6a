/*
 * Saves each uploaded file under a folder named from the attachment catalog of the posted type.
 * Each saved file is recorded through the s_filesave procedure with its person, type, user and
 * node. The type, person and div id are then passed back to the success view. Files whose stored
 * name has a colon or a script-like extension are skipped without a record.
 */
using System;
using System.IO;
using System.Web;

using NVelocity;
using SolraDex.BAP.Util.DB;
using SolraDex.ezWeb.Action;


namespace SolraDex.Commons.Web
{
    public class FileSave : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            HttpFileCollection files = HttpContext.Current.Request.Files;

            string personid = request["personid"] ?? "";
            string typeid = request["typeid"] ?? "";
            string upfiledivid = request["upfiledivid"] ?? "";
            string nodeid = HttpContext.Current.Session["Node_ID"] + "";
            string userid = HttpContext.Current.Session["User_ID"] + "";


            #region cata

            // ctypeName takes the catalog's catalogname column and becomes the folder name.
            // catalogname below takes CtypeName and is used only as @CatalogName.
            string ctypeName = DataSource.ExecuteScalar("SELECT catalogname FROM dbo.s_attachment_catalog WHERE ctype = '" + typeid.Replace("'", "''") + "'") + "";
            string catalogname = DataSource.ExecuteScalar("SELECT CtypeName FROM dbo.S_Attachment_CatalogType WHERE CtypeID = '" + typeid.Replace("'", "''") + "'") + "";
            #endregion
            for (int i = 0; i < files.Count; i++)
            {
                HttpPostedFile postedFile = files[i];
                // Files of zero or one byte, including empty file inputs, are skipped.
                if (postedFile.ContentLength > 1)
                {
                    // Keeps only the part after the last backslash, for browsers that send a full
                    // client path.
                    string filename = postedFile.FileName.Substring(postedFile.FileName.LastIndexOf('\\') + 1);
                    string dirUri = "";
                    string fileUri = "";
                    fileUri = SolraDex.ezWeb.Constant.AppPath + "Resource\\AttachMent\\附件\\" + ctypeName + "\\";
                    if (!Directory.Exists(fileUri))
                    {
                        Directory.CreateDirectory(fileUri);
                    }
                    string date = DateTime.Now.ToString("yyyy-MM-dd hh-mm-ss");
                    // The stored name has the shape personid[yyyy-MM-dd hh-mm-ss]filename, using a
                    // 12-hour clock. GetFileName drops anything up to a separator inside personid,
                    // and trailing dots and spaces are trimmed before the extension check.
                    string saveName = Path.GetFileName(personid + "[" + date + "]" + filename).TrimEnd('.', ' ');
                    string ext = Path.GetExtension(saveName).ToLowerInvariant();
                    if (saveName.IndexOf(':') >= 0 || Array.IndexOf(new string[] { ".aspx", ".asp", ".asa", ".cer", ".cdx", ".ashx", ".asmx", ".ascx", ".axd", ".svc", ".rem", ".soap", ".cshtml", ".vbhtml", ".php", ".jsp" }, ext) >= 0)
                        continue;
                    dirUri = "../Resource/AttachMent/附件/" + ctypeName + "/" + saveName;
                    fileUri = fileUri + saveName;

                    // An upload with the same name in the same second replaces the earlier file.
                    if (File.Exists(fileUri))
                        File.Delete(fileUri);
                    postedFile.SaveAs(fileUri);
                    // savepath gets the web-relative dirUri, while filepath gets the name exactly
                    // as the client sent it.
                    string upText = "exec s_filesave @a00 = '" + personid.Replace("'", "''") + "', @filename = '" + filename.Replace("'", "''") +
                   "', @filepath = '" + postedFile.FileName.Replace("'", "''") + "', @savepath = '" + dirUri.Replace("'", "''") +
                   "', @type = '" + typeid.Replace("'", "''") + "', @userid= '" + userid.Replace("'", "''") + "',@CatalogName = '" + catalogname.Replace("'", "''") + "', @nodeid = '" + nodeid.Replace("'", "''") + "'";

                    DataSource.ExecuteNonQuery(upText);
                }
            }

            form.Ctx.Put("type", typeid);
            form.Ctx.Put("X00", personid);
            form.Ctx.Put("upfiledivid", upfiledivid);



            return mapping.FindForward("success");
        }
    }
}
