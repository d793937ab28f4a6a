/*
 * Reads ReadMe.txt from the application base directory, puts its first line in the view context as
 * the version and the rest as HTML content, then forwards to "success".
 */
using System;
using System.Text;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using System.IO;

namespace SolraDex.Portal.Web
{
    class Versionhelp : Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string cuForward = "success";          
            string Version = "";
            string Content = "";
            string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // The file is decoded as GB2312; if it is absent, ReadAllLines throws and no forward
            // is returned.
            string[] lines = File.ReadAllLines(path + "//ReadMe.txt", System.Text.Encoding.GetEncoding("GB2312"));
            for (int i = 0; i < lines.Length; i++)
            {
                if (i == 0)
                {
                    Version = lines[0];
                }
                else
                {
                    // Each later line ends with "<br/>", so body lines "a" and "b" give
                    // "a<br/>b<br/>"; an empty file leaves both values empty.
                    Content = Content + lines[i] + "<br/>";
                }
                
            }

            //版本号
            Version = Version.Replace("*", "");
            // Asterisks are removed first, so "*1.2*" becomes "1.2".
            form.Ctx.Put("VersionValue", Version);
            //版本内容
            form.Ctx.Put("RedmeContent", Content);
            return mapping.FindForward(cuForward);
            
        }
    }
}
