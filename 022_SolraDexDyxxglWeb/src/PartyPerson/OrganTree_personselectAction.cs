/*
 * Loads one level of the organization tree for selecting people, choosing among the Data.Organ
 * query methods by whether parentid marks the top level and by the parentFlag, withOtherNode and
 * otherNodeIsNotMove flags. Each parameter comes from the request, or from the form context when
 * empty; the result is stored as Organs and the success forward returned, or error when no NodeID
 * is found either way.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Common;
namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class OrganTree_personselectAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //增加登录调用
            SessionSet.InitSession();

            // Absent values become empty strings, and Convert.ToString keeps the context fallbacks
            // non-null, so every test below compares strings.
            string nodeid = request["NodeID"] ?? "";
            string parentid = request["parentid"] ?? "";
            string parentFlag = request["parentFlag"] ?? "";
            //调动时加入其他节点，为区分"基本信息调动"和"调动某节点下的人员到本节点"而增加的判断条件
            string  withOtherNode = request["withOtherNode"] ?? "";
            //是否展示 其他节点 且“不能调动”
            string otherNodeIsNotMove = request["otherNodeIsNotMove"] ?? "";

            if (nodeid == "" || nodeid == null)
            {
                nodeid = Convert.ToString(form.Ctx.Get("NodeID"));
            }
            if (parentid == "" || parentid == null)
            {
                parentid = Convert.ToString(form.Ctx.Get("parentid"));
            }
            if (parentFlag == "" || parentFlag == null)
            {
                parentFlag = Convert.ToString(form.Ctx.Get("parentFlag"));
            }
            if (withOtherNode == "" || withOtherNode == null)
            {
                withOtherNode = Convert.ToString(form.Ctx.Get("withOtherNode"));
            }
            if (otherNodeIsNotMove == "" || otherNodeIsNotMove == null)
            {
                otherNodeIsNotMove = Convert.ToString(form.Ctx.Get("otherNodeIsNotMove"));
            }
            if (nodeid == "" || nodeid == null)
            {
                return mapping.FindForward("error");
            }

            // Empty, null or the all-zero GUID selects the top level.
            if (parentid == "" || parentid == "00000000-0000-0000-0000-000000000000" || parentid == null)//顶级
            {
                // Only the exact lowercase "true" enables the other-node variants;
                // otherNodeIsNotMove matters only when withOtherNode is "true".
                if (withOtherNode == "true")
                {
                    if (otherNodeIsNotMove == "true")
                    {
                        form.Ctx.Put("Organs", Data.Organ.GetTopOrgan_otherNodeIsNotMove(nodeid));
                        form.Ctx.Get("otherNodeIsNotMove");
                    }
                    else
                    {
                        form.Ctx.Put("Organs", Data.Organ.GetTopOrgan_withOtherNode(nodeid));
                        form.Ctx.Get("withOtherNode");
                    }
                }
 
                else
                {
                    form.Ctx.Put("Organs", Data.Organ.GetTopOrgan(nodeid));
                    form.Ctx.Get("withOtherNode");
                }

            }

            else
            {

                // parentFlag "true" wins over both other-node flags.
                if (parentFlag == "true")//有下级时
                {
                    form.Ctx.Put("Organs", Data.Organ.GetOrgan(nodeid, parentid));
                }
                
       
                else if (parentFlag == "false" && withOtherNode == "" || withOtherNode == null)
                {
                    // Since && binds tighter than || and withOtherNode is never null here, this
                    // runs only for parentFlag "false" with an empty withOtherNode.
                    form.Ctx.Put("Organs", Data.Organ.GetChildOrganInNodes(nodeid, parentid));
                }
                else if (withOtherNode == "true")
                {
                    if (otherNodeIsNotMove == "true")
                    {
                        form.Ctx.Put("Organs", Data.Organ.GetChildOrganInNodes_otherNodeIsNotMove(nodeid, parentid));
                    }
                    else
                    {
                        form.Ctx.Put("Organs", Data.Organ.GetChildOrganInNodes_withOtherNode(nodeid, parentid));
                    }

                }
                else
                {
                    // Reached for example with parentFlag and withOtherNode both empty, or with
                    // parentFlag "false" and withOtherNode neither empty nor "true".
                    form.Ctx.Put("Organs", Data.Organ.GetChildOrgan(nodeid, parentid));
                }
            }
            return mapping.FindForward("success");
        }
    }
}
