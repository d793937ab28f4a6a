 /*
  * Reads a file named by the url request value, relative to the application base directory, and
  * puts its text into the template context as "htmldetail" with flag "true". Any failure,
  * including a path that resolves outside that directory, sets flag "false" and leaves htmldetail
  * as the literal "$htmldetail".
  */
 using System;
using System.Web;
using System.IO;
using NVelocity;
using NVelocity.App;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Commons.Web
{
    class help:SolraDex.ezWeb.Controller.Action
    {
         #region Actions

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string fileDir = request.MapPath("dyxxgl").ToString();
            string urlLocation = System.AppDomain.CurrentDomain.BaseDirectory.ToString();//路径
            string url = request["url"].ToString();//文件路径
            url = urlLocation + url;
            string htmldetail="$htmldetail";             
            try
            {
                if (!IsInsideFolder(urlLocation, url))
                {
                    throw new UnauthorizedAccessException();
                }
                StreamReader sr = new StreamReader(url);
                htmldetail = sr.ReadToEnd();
                sr.Close();
                form.Ctx.Put("flag", "true");
            }
            catch
            {
                form.Ctx.Put("flag", "false");
            }
            form.Ctx.Put("htmldetail", htmldetail);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Both paths are made absolute and the base gets a trailing separator, so a sibling folder
        /// whose name merely begins with the base folder's name does not pass.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
