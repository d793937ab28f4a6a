/*
 * Builds one level of the unit tree for batch reporting. Without a parentid, or with the empty
 * GUID, it loads the top-level units of the session's node and system. Otherwise it loads the
 * children of the given unit. Each row becomes a RptUnit marked with type "U", a depth one below
 * the requested level and a flag telling the view whether it can expand further. Any exception is
 * caught and its message is stored as "exception", so the page renders anyway.
 */
using System;
using System.Web;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    ///	批量上报单位树Action
    /// </summary>
    class RptUnitsTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public RptUnitsTreeAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string Uid = string.Empty;
                string ParentUid = string.Empty;
                // A parentid parameter that is present but empty counts as no parent.
                if ((request["parentid"] ?? "") != "")
                {
                    ParentUid = request["parentid"] ?? "";
                }
                int iLevel = 0;
                if ((request["level"] ?? "") != "")
                {
                    // level is the depth of the node being expanded. A value that is not a number
                    // throws here, and only the exception message reaches the view.
                    iLevel = Int32.Parse(request["level"]);
                }

                string NodeId = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
                string SystemID = string.Concat(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);

                Stat_RptUnitsDAO dao = new Stat_RptUnitsDAO();

                #region 获取根节点
                // The empty GUID is the parent used for top-level units, so it loads the roots
                // just like a missing parentid does.
                if ((ParentUid == "" || ParentUid == "{00000000-0000-0000-0000-000000000000}") || ParentUid == null)
                {
                    IList ls = new ArrayList();

                    DataTable temp = dao.GetCurrentUnits(NodeId, SystemID);
                    if (temp.Rows.Count > 0)
                    {
                        foreach (DataRow dr in temp.Rows)
                        {
                            RptUnit un = new RptUnit();
                            un.DeptName = dr["name"].ToString();
                            un.dmParentCod = (dr["dmparentcod"]).ToString();
                            // dmparentlev must hold an integer. A null or text value throws and
                            // stops the whole list.
                            un.dmParentLev = Int32.Parse((dr["dmparentlev"]).ToString());
                            // For example, expanding a node at level 2 gives its children level 3.
                            // Root requests without a level give level 1.
                            un.level = iLevel + 1;
                            un.UID = dr["uid"].ToString();
                            un.UnitType = Int32.Parse(dr["unitType"].ToString());
                            // Children are checked one row at a time, so the view knows which
                            // nodes get an expander.
                            un.hasChildren = dao.HasChildren(dr["uid"].ToString());
                            un.type = "U";
                            ls.Add(un);
                        }
                        form.Ctx.Put("nodes", ls);
                    }
                    else
                    {
                        // For roots, an empty result sets errorInfo and leaves nodes unset. For
                        // children, an empty list is still set.
                        form.Ctx.Put("errorInfo", "No Any Nodes");
                    }
                }
                #endregion
                else
                {
                    //获取指定节点的子节点
                    IList ls = new ArrayList();
                    DataTable temp = dao.GetChilds(ParentUid, NodeId, SystemID);
                    if (temp.Rows.Count > 0)
                    {
                        foreach (DataRow dr in temp.Rows)
                        {
                            RptUnit un = new RptUnit();
                            un.DeptName = dr["name"].ToString();
                            un.dmParentCod = (dr["dmparentcod"]).ToString();
                            un.dmParentLev = Int32.Parse((dr["dmparentlev"]).ToString());
                            un.level = iLevel + 1;
                            un.UID = dr["uid"].ToString();
                            un.UnitType = Int32.Parse(dr["unitType"].ToString());
                            un.hasChildren = dao.HasChildren(dr["uid"].ToString());
                            un.type = "U";
                            ls.Add(un);
                        }
                    }
                    form.Ctx.Put("nodes", ls);

                }
            }
            catch (Exception exc)
            {
                form.Ctx.Put("exception", exc.Message);
            }

            return mapping.FindForward("success");
        }
    }
}
