/*
 * Reads a file the same way as the help action, then wraps every occurrence of the value request
 * parameter in a red anchor with ids spanMethod1, spanMethod2 and so on. Execute puts the
 * rewritten text and the match count into the context. FindText builds its output in the strall
 * field and numbers matches in count, and both start fresh only with a new instance.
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
    class search:SolraDex.ezWeb.Controller.Action
    {
        #region Actions

        private string strHTML = "";//全部文本
        /// <summary>
        /// count starts at 1 and numbers the anchors. After the last match it equals the number of
        /// matches, and it is 0 when nothing matched.
        /// </summary>
        private int count=1;//html文本中出现次数
        private string strall = "";//修改过的文本
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string fileDir = request.MapPath("dyxxgl").ToString();
            string urlLocation = System.AppDomain.CurrentDomain.BaseDirectory.ToString();//路径
            string url = request["url"].ToString();//文件路径
            url = urlLocation+url;
            string htmldetail = "";//html全部字符             
            string valuetext = request["value"];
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
            strHTML = htmldetail;
            htmldetail = FindText(htmldetail, valuetext);//将找到的字符进行替换
            form.Ctx.Put("htmldetail", htmldetail);
            form.Ctx.Put("count", count);
            return mapping.FindForward("success");
        }

        private static bool IsInsideFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        //递归调用--html中文本. value:搜索值
        public string FindText(string htmldetail, string value)
        {
            // The anchor uses count before any increment, so the nth match gets id spanMethodn and
            // shows value itself as its text.
            string strspan = "<a style='color:red;background=''' href='#' onclick='return false' style ='cursor:text' id=spanMethod" + count + ">" + value + "</a>";
            string strout = "";
            int start = htmldetail.IndexOf(value);
            int end = start + value.Length;
            string str = "";//str用来储存递归值       
            // For "a-b-a" with value "a", the first call appends anchor 1 to strall and recurses
            // on "-b-a". The second call appends "-b-" plus anchor 2, finds no further match and
            // returns strall plus the empty remainder. An empty value, or no match on the first
            // call, returns the text unchanged.
            if (start >= 0 && value.Length > 0)//有值
            {

                string newstr = htmldetail.Substring(0, start);//截取value左侧
                strout = strspan;
                strall = strall + newstr + strout;//修改过后的文本
                htmldetail = htmldetail.Substring(end);//得到截短的文本  
                if (htmldetail.IndexOf(value) != -1)//若截短的htmldetail还有value值
                {
                    count++;
                    str = FindText(htmldetail, value);//递归
                }
                else
                    return  strall+ htmldetail;

                return str;
            }
            else
            {
                count = 0;
                return strall + htmldetail;
            }
        }
        #endregion
    }
}
