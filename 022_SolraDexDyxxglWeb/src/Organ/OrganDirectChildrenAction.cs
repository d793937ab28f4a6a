/*
 * Returns one page of rows for a tree view. With both OrganID and NodeID set, Flag 1 lists persons
 * and Flag 0 lists child organisations. Without them, it lists the top-level organisations for the
 * node. PageHelper slices the table into Objects and sets the pager data.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using System.Data;
using SolraDex.Dyxxgl.Web.Util;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class OrganDirectChildrenAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            int pPageSize = PageHelper.GetPageSize();
            int pPageNo = 0;
            // A missing pageno means page 0, and a non-numeric value makes int.Parse throw.
            if (request["pageno"] != null) pPageNo = int.Parse(request["pageno"]);
            int rowCount = 0;

            string strOrganID = Convert.ToString(request["OrganID"]);
            DataTable dtTemp;

            string strNodeID = request["NodeID"]==null?"":request["NodeID"]; //节点ID
            // Convert.ToInt32 of a null string is 0, so a missing Flag selects child
            // organisations.
            int flags = Convert.ToInt32(request["Flag"]); //0 代表选择带组织的节点  1代表带人员的树

            if (strOrganID != "" && strNodeID != "")
            {
                 if (flags == 1)//人员
                {
                    dtTemp = SolraDex.Dyxxgl.Data.Organ.GetPersonByOrganID(strNodeID, strOrganID);
                }
                else if (flags == 0)//组织
                {
                    dtTemp = SolraDex.Dyxxgl.Data.Organ.GetChildOrganDesc(strNodeID, strOrganID);//带节点
                }
                else
                {
                    // Any other Flag leaves dtTemp null, and reading dtTemp.Rows below then
                    // throws.
                    dtTemp = null;
                }
            }
            else
            {
                dtTemp = SolraDex.Dyxxgl.Data.Organ.GetTopOrganDesc(strNodeID);
            }

            // The total row count is taken before paging, so the pager shows the full count.
            rowCount = dtTemp.Rows.Count;

            object objResult = PageHelper.GetPage(pPageSize, pPageNo, dtTemp.Rows);

            form.Ctx.Put("Objects", objResult);
            PageHelper.SetPagerData(form, rowCount, pPageSize, pPageNo);
            return mapping.FindForward("success");
        }
    }
}
