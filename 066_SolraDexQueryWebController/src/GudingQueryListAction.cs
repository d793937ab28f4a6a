/*
 * Builds the menu tree for the fixed-query section. Top-level template types are read from
 * BAP_CT_QUERY_TEMPLATE_TYPE, and each one is expanded by TemplateTree into an XML subtree under a
 * single root element. That tree is also flattened into a list for the view. Both forms of the
 * tree, plus a Helper, are placed in the Velocity context.
 */
using System;
using System.Xml;
using System.Data;
using System.Web;
using System.Collections;
using Vf = NVelocity.VelocityContext;
using System.Collections.Generic;

using SolraDex.ezWeb;
using SolraDex.Query.Web.Model;
using SolraDex.Query.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    public class GudingQueryListAction : Action
    {
        public GudingQueryListAction()
        {
        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            System.Xml.XmlDocument xmlDoc = new XmlDocument();
            System.Xml.XmlElement xmlRoot = xmlDoc.CreateElement("node");

            #region 结构树菜单部分

            //绑定固定查询结构树

            string mysql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where ( parentid is null or parentid = codeid ) and (pub_status <> 0 or pub_status is null) and Codename='固定查询' order by pindex desc";
            // A row counts as top level when parentid is null or equals its own codeid. Rows with
            // pub_status 0 are excluded, while null pub_status is kept. Rows are ordered by pindex
            // descending.
            DataTable rl = DataSource.ExecuteQuery(mysql);
            // When no type matches, the failure forward is returned and nothing is put into the
            // context.
            if (rl.Rows.Count > 0)
            {
                foreach (DataRow row in rl.Rows)
                {
                    TemplateTree tree = new TemplateTree();
                    // A new TemplateTree is created for every top-level row. Its subtree for that
                    // codeid is appended under the shared root, in query order.
                    System.Xml.XmlElement xmlNode = tree.GetSubNode(xmlDoc, row["codeid"].ToString());
                    xmlRoot.AppendChild(xmlNode);
                }
            }
            else
            {
                return mapping.FindForward("failure");
            }

            ((Vf)form.Ctx).Put("Root", xmlRoot);
            IList nodes = new System.Collections.ArrayList();
            TemplateTree Ttree = new TemplateTree();
            // TraverseNode walks the finished root with a starting value of 0 and fills nodes. It
            // must therefore run after every subtree has been appended.
            Ttree.TraverseNode(nodes, xmlRoot, 0);
            ((Vf)form.Ctx).Put("nodes", nodes);
            #endregion
            ((Vf)form.Ctx).Put("helper", new Helper());
            return mapping.FindForward("success");
        }
    }
}
