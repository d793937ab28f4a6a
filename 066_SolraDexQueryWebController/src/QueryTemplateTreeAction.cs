/*
 * Feeds the parameter tree page. With a paraid and no templateid, it loads that parameter's
 * codeEnumXml and turns each field into a leaf node literal, joined by commas, which is put as
 * "parameters". With a templateid, it queries the template's parameter rows but puts nothing into
 * the context, so only the paraid branch produces page data.
 */
namespace SolraDex.Query.Web.Controller
{
    using System;
    using System.Data;
    using System.Web;
    using SolraDex.ezWeb.Controller;
    using SolraDex.ezWeb.Action;
    using System.Xml;

    public class QueryTemplateTreeAction:SolraDex.ezWeb.Controller.Action
    {
        public QueryTemplateTreeAction()
        {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string templateid = string.Empty;
            string paraid = string.Empty;
            if ((request["templateid"] ?? "") != "")
                templateid = (request["templateid"]);
            if ((request["paraid"] ?? "") != "")
                paraid = (request["paraid"]);
            DataTable dt = null;
            string codeEnumXml = string.Empty;
            string retTree = string.Empty;
            // templateid takes precedence when both values are given.
            if (templateid != string.Empty)
            {
                dt = DataSource.ExecuteQuery(string.Format("select * from BAP_QUERY_PARAMETER where templateid='{0}'", templateid.Replace("'", "''")));
            }
            else if (paraid != string.Empty)
            {
                //通过查询参数的ID检索XML，然后转换成Json，在页面上HTML输出Tree
                codeEnumXml = (DataSource.ExecuteScalar(string.Format("select codeEnumXml from BAP_QUERY_PARAMETER where paraid='{0}'", paraid.Replace("'", "''")))).ToString();
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(codeEnumXml == "" ? "<parameter/>" : codeEnumXml); // a parameter without items: an empty list
                XmlNode root = document.SelectSingleNode("/parameter");
                // Single-quoted keys and values form a JavaScript object literal. Example: paraid
                // "p1" and desc "Age" give {  'id' : 'p1', 'text' : 'Age', 'leaf' :  true, ... }.
                string tmp = "  'id' : '{0}', 'text' : '{1}', 'leaf' :  true, 'singleClickExpand' :  false, 'Type' : 'Param'";
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }
                    if (node.Name == "field")
                    {
                        retTree += "{" + string.Format( tmp, node.SelectSingleNode("paraid").InnerText, node.SelectSingleNode( "desc" ).InnerText ) + "},";
                    }
                }
                // Drops the trailing comma; with no fields retTree stays empty.
                if (retTree.EndsWith(","))
                    retTree = retTree.Substring(0, retTree.Length - 1);
                form.Ctx.Put("parameters", retTree);
            }
            return mapping.FindForward("success");
        }


    }

}
