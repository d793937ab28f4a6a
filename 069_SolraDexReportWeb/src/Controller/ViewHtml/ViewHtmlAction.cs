/*
 * Renders report pages by turning request parameters into data for one or two templates, then
 * picking a forward name for the controller. Execute reads the template settings and copies every
 * request parameter into a VelocityContext and a Hashtable. It then calls GenHTML once, or twice
 * for a comma-separated pair. GenHTML loads the XML data-binding file beside each template, fills
 * its SQL with those parameters, and stores each query result in the form context under its name.
 * When asked, it also splits a stored text into dated lines through GetJianLi and GetChildResume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Runtime;
using NVelocity.Context;
using SolraDex.ezWeb;
using SolraDex.Report.Web;


namespace SolraDex.Report.Web.Controller.ViewHtml
{
    public class ViewHtmlAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Returns the "success", "double" or "fail" forward from the mapping. Any error raised
        /// while generating is turned into "fail" with its message stored in the form context as
        /// "error".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string template = this.GetContextValue(request, form, "template");
            // A null or empty template name stops the request before any parameter is copied.
            if ((template ?? "") == "")
            {
                throw new System.ApplicationException("need template name");
            }
            string templateDir = this.GetContextValue(request, form, "templateDir");
            string isdouble = this.GetContextValue(request, form, "isdouble");
            Hashtable htParam = new Hashtable();


            VelocityContext vtx = new VelocityContext();
            foreach (string  key in request.QueryString)
            {
                string value = request.QueryString[key] ?? "";
                vtx.Put(key, value);
                htParam[key] = value;
            
            }

            // Params also includes the query string, so keys already copied above are written
            // again and the value from Params is the one kept.
            foreach (string  key in request.Params)
            {
                string value = request.Params[key] ?? "";
                vtx.Put(key, value);

                htParam[key] = value;
            }
            string url="success";
            try{
                // Two templates are used only when isdouble is "1" and the name splits into
                // exactly two parts. For example, "a,b" renders a and b, while "a,b,c" falls to
                // the single branch with the whole string as one name.
                if (isdouble == "1" && template.Split(',').Length == 2)
                {
                    string template_left = template.Split(',')[0];
                    string template_right = template.Split(',')[1];
                    string htmlpath_left = this.GenHTML(form, vtx, template_left, templateDir, htParam);
                    string htmlpath_right = this.GenHTML(form, vtx, template_right, templateDir, htParam);

                    form.Put("lefthtmlpath", htmlpath_left);
                    form.Put("righttmlpath", htmlpath_right);

                    url = "double";
                }
                else
                {
                    // Backslashes are turned into forward slashes only on this single-template
                    // path.
                    string htmlpath = this.GenHTML(form, vtx, template, templateDir, htParam);
                    htmlpath = htmlpath.Replace("\\", "/");
                    form.Put("htmlpath", htmlpath);
                }
                form.Put("int", 1);
                form.Put("string", "");
            }
            catch (System.Exception  exp)
            {
                url = "fail";
                string error = exp.Message;
                form.Ctx.Put("error", error);
            }

            return mapping.FindForward(url);
        }

        /// <summary>
        /// Get the parameter from the request or the context
        /// </summary>
        public string GetContextValue(HttpRequest request, ActionForm form, string KeyWord)
        {
            // The query string is checked before posted form fields, and the form context comes
            // last. string.Concat turns a missing context entry into "", so absence and an empty
            // value are treated alike.
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if (string.Concat(form.Ctx.Get(KeyWord)) != "")
            {
                return string.Concat(form.Ctx.Get(KeyWord));
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Generate HTML according to the template and parameters
        /// </summary>
        public string GenHTML(ActionForm form, VelocityContext vtx, string template, string templateDir, Hashtable htParam)
        {
            // The path is built from the caller's templateDir and template with no separator added
            // between them, so templateDir must end with one when it is not empty.
            string htmlpath = ReportConstant.TEMPLATE_HTML_Path + templateDir + template + ".htm";
            string filepath = ezWeb.Constant.AppPath + htmlpath + ReportConstant.DataBindExt;

            try
            {
                string baseDir = ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_HTML_Path;
                // Runs before the file is read, so a name containing ".." segments that resolves
                // outside the template folder is refused.
                if (!IsInsideFolder(baseDir, filepath))
                {
                    throw new System.ApplicationException("template path outside template folder");
                }

                //databind
                XmlDocument doc = new XmlDocument();
                doc.Load(filepath);
                // Only children of the /datasource root are read, and each StringSql node must
                // contain name and sql elements.
                XmlNode root = doc.SelectSingleNode(@"/datasource");

                //loop the query node
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }

                    if (node.Name == "StringSql")
                    {
                        XmlNode nodeName = node.SelectSingleNode("name");
                        XmlNode nodeSql = node.SelectSingleNode("sql");

                        string strName = nodeName.InnerText;
                        string strSql = nodeSql.InnerText;

                        // Lowercasing the whole SQL lets the lowercased {key} placeholders match
                        // whatever case the file used.
                        strSql = strSql.ToLower();

                        foreach (System.Collections.DictionaryEntry item in htParam)
                        {
                            string key = string.Concat(item.Key);
                            key = key.ToLower();

                            string value = string.Concat(item.Value);
                            // Single quotes in values are doubled before substitution. For
                            // example, with the parameter id=O'Neil, "{id}" becomes O''Neil.
                            strSql = strSql.Replace("{" + key + "}", value.Replace("'", "''"));
                        }
                        DataTable dt = new DataTable();

                        try
                        {
                            // A failing query is swallowed, so its name is simply never put into
                            // the context and the remaining queries still run.
                            dt = DataSource.ExecuteQuery(strSql);
                            form.Ctx.Put(strName, dt);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                ///处理 简历
                if (htParam.ContainsKey("dealJianLi") && (htParam.ContainsKey("A00") || htParam.ContainsKey("personid")) && htParam["dealJianLi"].ToString() == "1")
                {
                    string A00 = "";

                    if (htParam.ContainsKey("A00"))
                        A00 = string.Concat(htParam["A00"]);
                    else
                        A00 = string.Concat(htParam["personid"]);

                    IList jianli = GetJianLi(A00);
                    form.Ctx.Put("RenYuanJianLi", jianli);
                }


                // Reads the ZHAOPIAN_PATH entry on every call, so that key must exist in
                // s_ConstantHashtable or the whole generation fails.
                string path = ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
                form.Ctx.Put("PhotoFilePath", path);
            }
            catch (System.Exception)
            {
                htmlpath = "";
                throw;
            }

            return htmlpath;
        }


        private static bool IsInsideFolder(string baseDir, string path)
        {
            // An empty base means the current directory. GetFullPath resolves ".." so the
            // comparison below works on real locations.
            string root = System.IO.Path.GetFullPath(baseDir.Length == 0 ? "." : baseDir);
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                // The trailing separator keeps a sibling folder such as "tpl2" from matching a
                // base of "tpl" by prefix alone.
                root += System.IO.Path.DirectorySeparatorChar;
            }
            string full = System.IO.Path.GetFullPath(path);
            // The comparison ignores case, so paths differing only in letter case count as inside.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private IList GetJianLi(string A00)
        {
            string sql = "Select dbo.A17_Jianli(A01.A00)  From A01   where A01.A00='" + A00.Replace("'", "''") + "'";
            DataTable dt_a17 = DataSource.ExecuteQuery(sql);
            // Uses the first cell of the first row, so an A00 with no matching row throws and ends
            // in the "fail" forward.
            IList data = this.GetChildResume((dt_a17.Rows[0][0]).ToString());
            return data;
        }

        private IList GetChildResume(string Resume)
        {
            // Splits on CRLF by first mapping it to "$", so any "$" already in the text also
            // starts a new line.
            string Str_Resume = Resume.ToString().Replace("\r\n", "$");
            string[] sptary_Reme = Str_Resume.ToString().Split('$');

            Str_Resume = Str_Resume.ToString().Replace("．", ".");

            IList list_Reme = new System.Collections.ArrayList();
            string strsql_Reme = "";
            for (int i = 0; i < sptary_Reme.Length; i++)
            {
                string str_sptary_Reme = sptary_Reme[i].ToString();

                // Lines of 15 characters or fewer are dropped. Each kept line gives its first 15
                // characters as date, skips the 16th and keeps the rest as Resume. For example,
                // "2001.09-2005.07 Student" gives "2001.09-2005.07" and "Student".
                if (str_sptary_Reme != "" && str_sptary_Reme.Length > 15)
                {
                    string str_date_Reme = str_sptary_Reme.Substring(0, 15);
                    string str_Resume_Reme = str_sptary_Reme.Substring(16, str_sptary_Reme.Length - 16);
                    // Each line becomes one SELECT carrying its index i as porder, and the SELECTs
                    // are chained with " Union ".
                    strsql_Reme = strsql_Reme + "SELECT '" + str_date_Reme.Replace("'", "''") + "' as date,'" + str_Resume_Reme.Replace("'", "''") + "' as Resume," + i + " as [porder]  Union ";
                }
            }

            // Removing the last 6 characters strips the final "Union ". Sorting by porder then
            // restores the original line order.
            if (strsql_Reme.Length >= 6)
            {
                strsql_Reme = strsql_Reme.Substring(0, strsql_Reme.Length - 6) + " order by [porder]";
                DataTable dt_Reme = DataSource.ExecuteQuery(strsql_Reme);

                for (int k = 0; k < dt_Reme.Rows.Count; k++)
                {
                    list_Reme.Add(dt_Reme.Rows[k]);
                }
            }
            // An empty list is returned when no line qualifies; no query is run in that case.
            return list_Reme;
        }
    }
}
