/*
 * Resolves the tree node and flag from the request, falling back to the view context, and returns
 * "error" when no node id is found. It then loads the organ rows for that node into "Organs". With
 * no parent, it loads the top organs under the node. With a parent, it uses the child lookup that
 * matches treeFlag. "ChildFlag" is also set for the view, and the root case echoes the resolved
 * treeFlag. The data comes from two Organ classes, one in SolraDex.Dyzhcx.Data and one in
 * SolraDex.Daily.Data.
 */
using System;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using System.Web;
using SolraDex.Dyzhcx.Data;
using System.Data;
using SolraDex.Daily.Data;
namespace SolraDex.Daily.Web.Tree
{
    /// <summary>
    /// 参数 NodeID：当前节点的值.
    ///  parentid：当前节点父节点值.
    ///  treeFlag：区分查询哪办的树
    ///  获取当前节点的子节点(包括当前节点)
    /// </summary>
    public class OrganTreeCurrentNodeandChildNodeAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Concatenating with "" turns a missing parameter into an empty string.
            string nodeId = string.Concat(request["NodeID"], "");
            string parentid = string.Concat(request["parentid"], "");
            string treeFlag = string.Concat(request["treeFlag"], "");

            if (treeFlag == "" || treeFlag == null)
            {
                // The context is used only when the request carries no treeFlag, for example when
                // another action forwarded here.
                treeFlag = string.Concat(form.Ctx.Get("treeFlag"), "");
            }
            if (nodeId == "" || nodeId == null)
            {
                nodeId = string.Concat(form.Ctx.Get("NodeID"), "");
            }
            // Without a node id from either source, nothing can be queried.
            if (nodeId == "" || nodeId == null)
            {
                return mapping.FindForward("error");
            }

            // An empty parent, or one equal to the all-zero GUID text, is handled as a root
            // request.
            if (parentid == "" || parentid == "00000000-0000-0000-0000-000000000000"
                 || parentid == null)
            {
                // These four flags share the BJ variant of the top-organ lookup. Any other flag,
                // including empty, uses GetTopOrganUnderAll.
                if (treeFlag == "2032" || treeFlag == "df" || treeFlag == "dz" || treeFlag == "jc")
                {
                    DataTable dt = SolraDex.Dyzhcx.Data.Organ.Organ.GetBJTopOrganUnderAll(nodeId);
                    form.Ctx.Put("Organs", dt);
                }
                else
                {
                    DataTable dt = SolraDex.Dyzhcx.Data.Organ.Organ.GetTopOrganUnderAll(nodeId);
                    form.Ctx.Put("Organs", dt);
                }
                form.Ctx.Put("ChildFlag", "true");
                // Only the root branch writes treeFlag back, so the view receives the resolved
                // value.
                form.Ctx.Put("treeFlag", treeFlag);
                return mapping.FindForward("success");
            }
            // Non-root requests pick a child lookup by flag. Unknown flags use GetChildOrgan.
            if (treeFlag == "df")
            {
                form.Ctx.Put("Organs", SolraDex.Daily.Data.Organ.Get2031dfChildOrgan(nodeId, parentid));
                // "df" is the only branch that reports ChildFlag as "false". Every other branch
                // sets "true".
                form.Ctx.Put("ChildFlag", "false");
            }
            else if (treeFlag == "dz")
            {
                form.Ctx.Put("Organs", SolraDex.Daily.Data.Organ.Get2031dzChildOrgan(nodeId, parentid));
                form.Ctx.Put("ChildFlag", "true");
            }
            else if (treeFlag == "jc")
            {
                form.Ctx.Put("Organs", SolraDex.Daily.Data.Organ.Get2031jcChildOrgan(nodeId, parentid));
                form.Ctx.Put("ChildFlag", "true");
            }
            else if (treeFlag == "2032")
            {
                form.Ctx.Put("Organs", SolraDex.Daily.Data.Organ.Get2032ChildOrgan(nodeId, parentid));
                form.Ctx.Put("ChildFlag", "true");
            }
            else
            {
                form.Ctx.Put("Organs", SolraDex.Daily.Data.Organ.GetChildOrgan(nodeId, parentid));
                form.Ctx.Put("ChildFlag", "true");
            }

            return mapping.FindForward("success");
        }
    }
}
