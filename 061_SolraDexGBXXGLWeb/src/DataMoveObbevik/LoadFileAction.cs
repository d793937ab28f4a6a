/*
 * Accepts an uploaded zip package and unpacks it under the WW or BN ImportBag folder. Only the
 * first posted file is used. It is saved as a zip whose name joins the current tick count and the
 * upload's base name, and CompressData.UnZip then receives that zip and a target folder of the
 * form ticks\basename. FilePath, as ticks/basename, and systemtype go into the context for the
 * later import step. Without an uploaded file the action only forwards to success.
 */
using System;
using System.Web;
using System.IO;

using SolraDex.ezWeb;
using SolraDex.GBXXGL.Data.DataMoveObbevik;





namespace SolraDex.GBXXGL.Web.DataMoveObbevik
{
    class LoadFileAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,
            SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string SystemType;
            string loadstate ="noFile";

            HttpFileCollection hf = request.Files;

            SystemType = WebCommon.GetContextValue(form, request, "systemtype");

            string url = "";

            // A $ in systemtype falls back to WW. An empty value is not defaulted here and so
            // selects the BN folder.
            if (SystemType.IndexOf('$') != -1) 
            {
                SystemType = "WW";
            }

            if (SystemType.ToLower() == "ww")
            {
                
                url = Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\WW\\ImportBag\\";
            }
            else
            {
                url = Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\BN\\ImportBag\\";
            }

            // For ticks 100 and an upload named pkg.zip, the zip is saved as ImportBag\100pkg.zip,
            // the target folder is ImportBag\100\pkg\, and FilePath is 100/pkg.
            string Filename = System.DateTime.Now.Ticks.ToString();
            url += Filename;
            if (hf.Count > 0)
            {
                System.Web.HttpPostedFile file = hf[0];
                string str = file.FileName;
                // FileName may carry a client path, so everything up to the last slash or
                // backslash is cut off before the extension is removed.
                str = str.Substring(str.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                str = Path.GetFileNameWithoutExtension(str);
                loadstate = url + str + ".zip";

                if (SystemType.ToLower() == "ww")
                {
                    // Only the ImportBag folder itself is ensured, because the zip is saved
                    // directly inside it.
                    if (!System.IO.Directory.Exists(Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\WW\\ImportBag"))
                    {
                        System.IO.Directory.CreateDirectory(Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\WW\\ImportBag");
                    }
                }
                else
                {
                    if (!System.IO.Directory.Exists(Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\BN\\ImportBag"))
                    {
                        System.IO.Directory.CreateDirectory(Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\BN\\ImportBag");
                    }
                }

                file.SaveAs(loadstate);
                string[] strFile = new string[2];
                strFile[0] = loadstate;
                strFile[1] = url + "\\" + str + "\\";
                // Unzip errors are swallowed, so FilePath is still returned when extraction
                // failed, and the later import reports the folder as not found.
                try
                {
                    CompressData compress = new CompressData();

                    compress.UnZip(strFile);
                }
                catch (Exception ex) { }



                form.Ctx.Put("FilePath", Filename + "/" + str);
                form.Ctx.Put("systemtype", SystemType);
            }

            return mapping.FindForward("success");
        }
    }

   
}
