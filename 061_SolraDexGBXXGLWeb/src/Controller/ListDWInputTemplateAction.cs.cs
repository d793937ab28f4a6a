/*
 * Collects what the page needs to grant information sets to a role. When exactly one unit id is
 * posted, that unit's existing rows for the role in B01_Infoset_Modify_R are loaded as "orddt".
 * For the role, it loads the input templates bound to it through the scheme tables that belong to
 * one template group, ordered by porder, as "nodedt", together with the role id and name.
 */
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.GBXXGL.Web.Controller
{
    class ListDWInputTemplateAction : Action
    {

        public ListDWInputTemplateAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //按结点来获取维度表信息
            string nodeid = request["nodeid"];
            string nodename = request["nodename"];

            string dwids = request["dwid"];
            // An id list containing a comma is skipped, so existing grants are shown only for a
            // single selected unit.
            if (!string.IsNullOrEmpty(dwids) && dwids.IndexOf(",") < 0)
            {
                //确定现在维度表选中的人物是否已经有授权的维度
                string strSql = "SELECT * FROM B01_Infoset_Modify_R where b00 = ('" + dwids.Replace("'", "").Trim() + "') and Nodeid = '" + (nodeid ?? "").Replace("'", "''") + "'";
                DataTable orddt = DataSource.ExecuteQuery(strSql);
                form.Ctx.Put("orddt", orddt);
            }


            //通过结点获取信息集绑定模板，然后确定哪些信息集可以授权
            if (nodeid != "")
            {
                // A template is kept only if it is bound at one fixed point and belongs to a group
                // under one fixed parent. The inner joins drop templates that fail either test.
                string nodesql = "SELECT nr.point_resourcename, pt.RESOURCEID AS inputtemplateid,tin.porder " +
                    "FROM S_SCHEME_NODE_R nr INNER JOIN  " +
                        "(SELECT pr.*, s.NAME AS rname " +
                         "FROM S_SCHEME_POINT_RESOURCE_R pr INNER JOIN " +
                             "S_SCHEME_RESOURCE s ON pr.RESOURCEid = s.ID " +
                                 "WHERE (pr.POINTID = '{3F3B9CCE-2D61-4860-89FB-BB31B97DB585}')) pt ON pt.RID = nr.POINT_RESOURCE inner join s_Input_Template tin on " +
                                 "tin.inputtemplateid=pt.RESOURCEID " +
                         "INNER JOIN (SELECT inputtemplateid FROM s_Input_Template_Group_R WHERE (GroupID IN " +
                                 "(SELECT GroupID FROM s_Input_Template_Group WHERE (ParentID = '{2DD11A9E-6845-4336-8783-7E43F42CD1FD}')))) pp on " +
                         " pp.inputtemplateid =pt.RESOURCEID WHERE (nr.NODEID = '" + (nodeid ?? "").Replace("'", "''") + "')order by tin.porder";


                DataTable nodedt = DataSource.ExecuteQuery(nodesql);
                form.Ctx.Put("nodedt", nodedt);
                form.Ctx.Put("nodeid", nodeid);
                form.Ctx.Put("nodename", nodename);
            }



            return mapping.FindForward("success");

        }
    }
}
