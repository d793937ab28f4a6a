/*
 * Builds the template category tree for one category node and hands it to the view. The node comes
 * from the request's id, or from codevalue resolved by GetCodeIDByCodeValue against the session's
 * system. A fixed category id is used when neither yields one. TemplateTree.GetSubNode builds the
 * tree and TraverseNode flattens it. The view receives the root, the list, a Helper and the
 * request's modulepath, and an unknown id forwards to "failure".
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.Query.Data;
using System.Data;
using System.Xml;
using System.Collections;
using SolraDex.GBXXGL.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;

namespace SolraDex.Query.Web.Controller
{
    public class TemplateTypeListAction : SolraDex.ezWeb.Controller.Action
    {
        public TemplateTypeListAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string id = QueryWebCommon.GetContextValue(form, request, "id");
            string sysType = QueryWebCommon.GetContextValue(form, request, "sysType"); //栏目类型 1为查询 2为显示

            string modulepath = QueryWebCommon.GetContextValue(form, request, "modulepath");          
            string codevalue = QueryWebCommon.GetContextValue(form, request, "codevalue");

            //根据编码获取分类节点ID
            if (codevalue != "")
            {
                 // A codevalue overrides any id. If the lookup finds nothing, id becomes empty and
                 // the default below applies.
                 id = GetCodeIDByCodeValue(codevalue);
            }
           
            if (id == "")
                id = "16187BDD-84F7-4629-9FE8-0ECE83DE3476";

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("node");
           
            //获取指定的树目录节点
            string strSql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where " +
                " codeid='" + SqlText(id) + "' order by pindex";

            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                // codeid is matched exactly, so normally one row comes back. With several rows,
                // root keeps only the last row's subtree.
                foreach (DataRow dr in dt.Rows)
                {
                    TemplateTree ttree = new TemplateTree();
                    // The empty element created above is replaced by the returned subtree.
                    root = ttree.GetSubNode(doc, dr["codeid"] + "");
                }
            }            
            else
            {
                return mapping.FindForward("failure");
            }

            form.Ctx.Put("modulepath", modulepath);
            form.Ctx.Put("Root", root);
            IList nodes = new System.Collections.ArrayList();
            TemplateTree tree = new TemplateTree();
            tree.TraverseNode(nodes, root, 0);
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("helper", new Helper());
            return mapping.FindForward("success");
           
        }

        /// <summary>
        /// Finds the first category id with this codevalue in the session's system, where System_ID
        /// "1020" is looked up as "1011". Returns an empty string when no row matches, because the
        /// scalar is concatenated with "".
        /// </summary>
        public string GetCodeIDByCodeValue(string codevalue)
        {
            string sys_id = HttpContext.Current.Session["System_ID"] + "";
            if (sys_id == "1020")
                sys_id = "1011";
            string strSql = "select top 1 codeid from BAP_CT_QUERY_TEMPLATE_TYPE where " +
                " systemid='" + SqlText(sys_id) + "' and " +
                " codevalue='" + SqlText(codevalue) + "'";
            String result =DataSource.ExecuteScalar(strSql) + "";
            return result;
        }       

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
