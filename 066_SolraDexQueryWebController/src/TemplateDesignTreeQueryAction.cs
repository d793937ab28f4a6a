/*
 * Builds the category tree for the query template design page. It first looks for the children of
 * the system's categories, optionally only those under the category whose codevalue matches the
 * request, and nests them under one parent element. If no category has children, it lists the
 * matching categories themselves as flat nodes under the root. The tree is flattened with
 * TraverseNode for the view. When even that fallback finds nothing, an error text is set and
 * "failure" is returned.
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

namespace SolraDex.Query.Web.Controller
{
    public class TemplateDesignTreeQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public TemplateDesignTreeQueryAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string codeValue = QueryWebCommon.GetContextValue(form, request, "codevalue");
            string sysId = QueryWebCommon.GetContextValue(form, request, "systemid");

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("node");
            root.SetAttribute("type", "root");
            root.SetAttribute("name", "查询模板定制");

            //获取指定的树目录节点
            string strSql = "";
            DataTable dt = null;
            string addwhere = "";
            if (codeValue != "")
            {
                // With a codevalue, the parent set shrinks to that category, and addwhere becomes
                // " and (codevalue='x')" for a value x.
                addwhere = "codevalue='"+SqlText(codeValue)+"'";
            }
            if (addwhere != "")
            {
                addwhere = " and (" + addwhere + ")";
            }

            //遍历所有一级分类          
            strSql = "select * from bap_ct_query_template_type cct inner join " +
                "(select codeid as pid,codename as pname,codevalue as pvalue from bap_ct_query_template_type where systemid='" + SqlText(sysId) + "'" + addwhere + ") pct on pct.pid=cct.parentid order by pindex";
            // Every row returned is a child category, carrying its parent's id, name and code
            // value as pid, pname and pvalue.
            dt = DataSource.ExecuteQuery(strSql);           

            if (dt != null && dt.Rows.Count > 0)
            {
                //遍历根节点
                DataRow dr = dt.Rows[0];
                // The parent element is built from the first row only. When several parents match,
                // all their children end up under that first parent's id, name and value.
                String id = dr["pid"] + "";
                String name = dr["pname"] + "";
                String value = dr["pvalue"] + "";

                XmlElement parentEle = doc.CreateElement("node");
                parentEle.SetAttribute("id", id);
                parentEle.SetAttribute("name", name);
                parentEle.SetAttribute("value", value);

                foreach (DataRow d in dt.Rows)
                {
                    TemplateTree subTree = new TemplateTree();
                    //递归生成树节点,无限级
                    XmlElement ele = subTree.GetSubTreeNode(doc, d["codeid"] + "");
                    parentEle.AppendChild(ele);
                }
                root.AppendChild(parentEle);
            }
            else
            {
                // Fallback when no matching category has children: the matching categories are
                // listed directly, one node each, without subtrees.
                strSql = "select * from bap_ct_query_template_type where systemid='" + SqlText(sysId) + "'" + addwhere;
                dt = DataSource.ExecuteQuery(strSql);

                if (dt != null && dt.Rows.Count > 0)//遍历第一级默认分类
                {
                    for (int k = 0; k < dt.Rows.Count; k++)
                    {
                        DataRow dr = dt.Rows[k];
                        String id = dr["CodeID"] + "";
                        String name = dr["CodeName"] + "";
                        String value = dr["CodeValue"] + "";

                        XmlElement ele = doc.CreateElement("node");
                        ele.SetAttribute("id", id);
                        ele.SetAttribute("name", name);
                        ele.SetAttribute("value", value);

                        root.AppendChild(ele);
                    }
                }
                else
                {                    
                    // The error text says that no default category exists under the current
                    // system.
                    form.Ctx.Put("ErrInfo", "当前系统下不存在默认分类");
                    return mapping.FindForward("failure");
                }
            }

            form.Ctx.Put("Root", root);
            IList nodes = new System.Collections.ArrayList();
            TemplateTree tree = new TemplateTree();
            // Depth 0 starts the flattening at the fixed root.
            tree.TraverseNode(nodes, root, 0);
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("helper", new Helper());
            return mapping.FindForward("success");
        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
