/*
 * Writes posted form HTML to Resource\<FormName>.htm under the application path after dropping "
 * CURSOR: move" from it. Save throws ArgumentException for any name whose path resolves outside
 * the Resource folder; GetFullPath resolves ".." before the prefix test.
 */
using System;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;
using System.IO;

namespace SolraDex.XTDZ.Web
{
    /// <summary>
    /// 模板设计中保存Excel模板专用
    /// </summary>
    public class SaveForm
    {
        public void Save(HttpRequest request)
        {
            // A missing FormContent makes the Replace call throw.
            string html = request["FormContent"];
            html = html.Replace(" CURSOR: move", "");
            string name = request["FormName"];
            string path = SolraDex.ezWeb.Constant.AppPath;
            path = Path.Combine(path, "Resource\\" + name + ".htm");
            if (!IsUnderFolder(path, Path.Combine(SolraDex.ezWeb.Constant.AppPath, "Resource")))
                throw new ArgumentException("FormName");
            FileUtil.WriteFile(path, html, true);
        }

        private static bool IsUnderFolder(string path, string folder)
        {
            string baseDir = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
