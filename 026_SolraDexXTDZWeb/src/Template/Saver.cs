/*
 * Saves posted form HTML as an .htm file in the Resource folder under the application path. Only
 * the last backslash-delimited part of FormName is kept, so any folders in the name are dropped. A
 * path that resolves outside Resource returns without writing; otherwise a missing file is created
 * empty and then written.
 */
using System;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;
using System.IO;

namespace SolraDex.XTDZ.Web.Template
{
    /// <summary>
    /// 模板工具存储Excel模板
    /// </summary>
    public class Saver
    {
        public void Save(HttpRequest request)
        {
            string html = request["FormContent"];
            string name = request["FormName"];
            if (!name.Contains(":"))
                name = SolraDex.ezWeb.Constant.AppPath + "\\Resource\\" + name;
            // Substring keeps the backslash: "C:\a\b" gives "\b"; a name with a colon but no
            // backslash makes LastIndexOf return -1 and Substring throw.
            name = name.Substring(name.LastIndexOf("\\"));

            string path = SolraDex.ezWeb.Constant.AppPath;
            path = Path.Combine(path ,"Resource\\"  + name + ".htm");

            // Any exception ends the save and is passed on to the caller.
            try
            {
                if (!IsUnderFolder(path, Path.Combine(SolraDex.ezWeb.Constant.AppPath, "Resource")))
                    return;
                if (File.Exists(path))
                {
                }
                else
                {
                    FileStream fs = File.Create(path);
                    fs.Close();
                }
                
                FileUtil.WriteFile(path, html, true);
            }
            catch (Exception)
            {
                throw;
            }


        }

        private static bool IsUnderFolder(string path, string folder)
        {
            string baseDir = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
