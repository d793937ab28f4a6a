/*
 * Saves a new display order for units or organisations. Dmcod carries their ids, comma-separated,
 * in the new order, and each one's position becomes its order value. type chooses the unit or
 * partymana branch, and each branch forwards to its own success or fail mapping. Any other type
 * falls through to success.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class MoveUpDownAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = WebCommon.GetContextValue(request, form, "fd_nodeid");
            string parentid = WebCommon.GetContextValue(request, form, "fd_A01_AP0101");
            string type = WebCommon.GetContextValue(request, form, "type");
            // Dmcod is URL-decoded before splitting. A missing or empty value forwards to error
            // before type is looked at.
            string result = HttpUtility.UrlDecode(request["Dmcod"]);
            ActionForward forward;
            if ((result ?? "") == "") return mapping.FindForward("error");

            if (type.ToLower() == "unit")
            {
                if ((result ?? "") != "")
                {
                    DataTable dt = null;
                    // A parent equal to Guid.Empty in braced form loads the node's top units; any
                    // other parent loads the children of that parent.
                    if (parentid == "{" + Guid.Empty.ToString() + "}")
                        dt = Data.Unit.GetTopUnit(nodeid);
                    else
                        dt = Data.Unit.GetChildUnit(nodeid, parentid);

                    string[] unitIds = result.Split(',');
                    System.Collections.ArrayList list = new System.Collections.ArrayList();
                    // Fewer ids than existing units forwards to unit_fail before anything is
                    // written. Extra ids past the row count are ignored.
                    if (unitIds.Length < dt.Rows.Count) return mapping.FindForward("unit_fail");
                    if (dt.Rows.Count > 0)
                    {
                        // The id at position i gets order i. Dmcod "a,b,c" over three units gives
                        // a 0, b 1 and c 2.
                        for (int index = 0; index < dt.Rows.Count; index++)
                        {
                            int i = index;
                            string org = unitIds[i];
                            list.Add(Data.Unit.updateinpfrq(org, i.ToString()));
                        }
                    }

                    try
                    {
                        // Everything updateinpfrq returned is run by ExecuteNonQueryLst. An
                        // exception there forwards to unit_fail.
                        DataSource.ExecuteNonQueryLst(ref list);
                        forward = mapping.FindForward("unit_seccess");
                    }
                    catch (Exception)
                    {
                        forward = mapping.FindForward("unit_fail");
                    }
                    return forward;
                }
            }
            else
                if (type.ToLower() == "partymana")
                {
                    if ((result ?? "") != "")
                    {
                        // The node comes from the session's NODE_ID here, not from fd_nodeid.
                        System.Collections.IList nodes = new SolraDex.Dyxxgl.Data.Organ().GetAllNodeForOrder(HttpContext.Current.Session["NODE_ID"].ToString(), parentid);
                        string[] dmcods = result.Split(',');
                        System.Collections.ArrayList sqlList = new System.Collections.ArrayList();
                        // Update items are built only when there are organisations and the id
                        // count equals their count. Otherwise sqlList stays empty and still goes
                        // to ExecuteNonQueryLst.
                        if (nodes.Count > 0 && dmcods.Length == nodes.Count)
                        {
                            for (int index = 0; index < nodes.Count; index++)
                            {
                                int order = index;
                                string dmcod = dmcods[index];
                                sqlList.Add(SolraDex.Dyxxgl.Data.Organ.updateinpfrq(dmcod, order.ToString()));
                            }
                        }
                        try
                        {
                            // An exception while running the list forwards to partyMana_fail.
                            DataSource.ExecuteNonQueryLst(ref sqlList);
                            forward = mapping.FindForward("partyMana_seccess");
                        }
                        catch (Exception)
                        {
                            forward = mapping.FindForward("partyMana_fail");
                        }
                        return forward;
                    }
                }
            // Reached only when type is neither unit nor partymana.
            return mapping.FindForward("success");
        }
    }
}
