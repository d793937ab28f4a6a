/*
 * Generates a static HTML query page for one saved query template. Execute loads the template's
 * parameter rows and wraps each in a TemplatePara. It then renders the shared QueryTemplate.htm
 * through Velocity with that list and writes the result as <templateid>.htm in the same folder
 * under the application base directory. TemplatePara.Parameters is computed on every get: it
 * queries the row's codeEnumXml and parses it into PARA objects. IsInFolder must pass before
 * CreateFile writes, and CreateFile's bool result decides which info message the page shows.
 */
namespace SolraDex.Query.Web.Controller
{
	using System;
    using System.Data;
    using System.Text;
    using System.Web;
    using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using SolraDex.ezWeb.Template;
    using System.Collections;
    using System.Xml;
	using System.IO;

	/// <summary>
	/// 常用查询模板生成
	/// </summary>
	public class CreateTemplateAction:SolraDex.ezWeb.Controller.Action
	{
		//模板保存路径常量
		string strAppPath = AppDomain.CurrentDomain.BaseDirectory;

		public CreateTemplateAction()
		{
		}

        /// <summary>
        /// Holds one BAP_QUERY_PARAMETER row's paraid and cname, and exposes that row's enumerated
        /// items through Parameters.
        /// </summary>
        public class TemplatePara
        {
            private IList parameters;
            private string paraid = string.Empty;

            public string Paraid
            {
                get { return paraid; }
                set { paraid = value; }
            }
            private string cname = string.Empty;

            public string Cname
            {
                get { return cname; }
                set { cname = value; }
            }
            public IList Parameters
            {
                get 
                {
                    // A new list is built on every get, so each read queries the database again
                    // and callers never share a list.
                    parameters = new ArrayList();
                    string codeEnumXml = string.Empty;
                    codeEnumXml = DataSource.ExecuteScalar(string.Format("select codeEnumXml from BAP_QUERY_PARAMETER where paraid='{0}'", Paraid)).ToString();
                    // Anything shorter than 10 characters, including an empty column, counts as
                    // having no item XML and yields null rather than an empty list, so readers
                    // must check for null.
                    if (codeEnumXml.Length < 10)
                    {
                        return null;
                    }
                    XmlDocument document = new XmlDocument();
                    // Without a resolver the parser does not fetch external DTDs or entities.
                    document.XmlResolver = null;
                    document.LoadXml(codeEnumXml);
                    XmlNode root = document.SelectSingleNode("/parameter");
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Comment)
                        {
                            continue;
                        }
                        if (node.Name == "field")
                        {
                            PARA p = new PARA();
                            // Each field must carry paraid, desc, type, dmgrp and value children,
                            // otherwise SelectSingleNode returns null and reading InnerText
                            // throws.
                            p.Paraid = node.SelectSingleNode("paraid").InnerText.ToString();
                            p.Desc = node.SelectSingleNode("desc").InnerText;
                            p.Type = node.SelectSingleNode("type").InnerText;
                            p.Pdmgrp = node.SelectSingleNode("dmgrp").InnerText;
                            p.Pvalue = node.SelectSingleNode("value").InnerText;
                            parameters.Add(p);
                        }
                    }
                    return parameters;
                }
            }
        }

        /// <summary>
        /// One enumerated item from codeEnumXml, mirroring the children of a field element; every
        /// value starts as an empty string.
        /// </summary>
        public class PARA
        {
            private string paraid = string.Empty;

            public string Paraid
            {
                get { return paraid; }
                set { paraid = value; }
            }
            private string desc = string.Empty;

            public string Desc
            {
                get { return desc; }
                set { desc = value; }
            }
            private string type = string.Empty;

            public string Type
            {
                get { return type; }
                set { type = value; }
            }
            private string pdmgrp = string.Empty;

            public string Pdmgrp
            {
                get { return pdmgrp; }
                set { pdmgrp = value; }
            }
            private string pvalue = string.Empty;

            public string Pvalue
            {
                get { return pvalue; }
                set { pvalue = value; }
            }
        }

        /// <summary>
        /// An empty or missing templateid still renders and writes a file: the parameter list is
        /// empty and the output name becomes just ".htm".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
           
            string templateid = string.Empty;
            // Rows are ordered by pindex so the generated page lists parameters in their
            // configured order.
            string strSql = " select * from BAP_QUERY_PARAMETER where templateid='{0}' order by pindex";
            if ((request["templateid"] ?? "") != "")
                templateid = request["templateid"] ?? "";

            // Relative path given to VelocityHelper as the source; the generated file goes into
            // the same folder under strAppPath.
            string strFilePath = "modules\\gbxxgl\\view\\query\\changyongquery\\QueryTemplate.htm";
            string strFolderNew = strAppPath + "modules\\gbxxgl\\view\\query\\changyongquery\\";
            string strFilePathNew = strFolderNew + templateid + ".htm";

            string body = string.Empty;

            DataTable dt = null;
            IList lts = new ArrayList();
            //生成模板时模板参数的Paraid是不能生成到参数列表里的，所以新增了TemplatePara类
            if (templateid != "")
            {
                // Quotes in templateid are doubled before it is formatted into the SQL literal.
                dt = DataSource.ExecuteQuery(string.Format(strSql, templateid.Replace("'", "''")));
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    TemplatePara tp = new TemplatePara();
                    tp.Paraid = dt.Rows[i]["paraid"].ToString();
                    tp.Cname = dt.Rows[i]["cname"].ToString();
                    lts.Add(tp);
                }

            }
            // Itemp and templateid are the names the template reads, so both must be put before
            // Evaluate runs.
            form.Ctx.Put("Itemp", lts);

            form.Ctx.Put("templateid", templateid);


            body = SolraDex.ezWeb.Template.VelocityHelper.Evaluate(form.Ctx, strFilePath);
            bool isok = false;
            // Example: templateid "..\\..\\x" resolves to a full path two folders above
            // strFolderNew, so IsInFolder returns false, no file is written and the failure
            // message is set.
            if (IsInFolder(strFilePathNew, strFolderNew))
                isok = CreateFile(strFilePathNew, body);
            // A rejected path and a failed write end here with the same failure text.
            if (isok)
                form.Ctx.Put("info", "模板生成成功！");
            else
                form.Ctx.Put("info", "模板生成失败！请查看modules\\gbxxgl\\view\\query\\changyongquery文件夹是否有读写权限！");
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 判断文件路径是否位于指定文件夹内
        /// </summary>
        private static bool IsInFolder(string path, string folder)
        {
            try
            {
                // Both paths are normalized so ".." segments and mixed separators are resolved
                // before the prefix test.
                string fullPath = Path.GetFullPath(path);
                string fullFolder = Path.GetFullPath(folder);
                // The trailing separator stops a sibling folder such as "changyongquery2" from
                // matching the prefix "changyongquery".
                if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    fullFolder += Path.DirectorySeparatorChar;
                // Case is ignored, as it is for Windows file paths.
                return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Invalid path characters or any other GetFullPath exception are treated as
                // outside the folder.
                return false;
            }
        }

        /// <summary>
        /// 生成文件，输出文本信息
        /// </summary>
        /// <param name="FileName">文件路径</param>
        /// <param name="FileContents">要输出的文本信息</param>
        /// <returns>true成功；false失败</returns>
        public bool CreateFile(string FileName, string FileContents)
        {
            try
            {
                // Overwrites any existing file with the same name; Encoding.UTF8 writes a byte
                // order mark before the text.
                File.WriteAllText(FileName, FileContents ,System.Text.Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                // Any I/O or permission error is swallowed and reported only as false.
                return false;
            }
        }
	}
}
