/*
 * Serves one level of the unit tree. From a node's type, guikou and level code in the request,
 * UnitTreeDAO returns that node's children as UnitTree items for the view under "nodes". The root
 * level lists guikou entries from BJ76 or BJ108. A GK node lists its top units from B01 and G099,
 * and a DW node lists the units under its level code. Each child gets a HasChildren flag from a
 * count query, and at the root the action also loads the root unit. The ProductID setting picks
 * the table and column names used in every query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;

namespace SolraDex.Query.Web.Controller
{
    //显示结构树的Querystring参数.
    // nodetype-节点类型 Root，GK，DW
    // guikou 归口的代码
    public class OrgTreeAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string forward = QueryWebCommon.GetContextValue(request, form, "forward");
            if (forward == "")
            {
                // ProductID must be present in appSettings, or ToLower throws. "zaldetor" selects its
                // own view, and elsewhere its own tables and columns (BJ108, bjjxb0101 instead of
                // BJ76, t0100).
                if( System.Configuration.ConfigurationSettings.AppSettings["ProductID"].ToLower()=="zaldetor")
                     forward = "zaldetor";
                else
                 forward = "success";
            }

            string nodeType = QueryWebCommon.GetContextValue(request, form, "nodetype");
            string GuiKou = QueryWebCommon.GetContextValue(request, form, "guikou");
            string DwDmcod = QueryWebCommon.GetContextValue(request, form, "dmcod");
            string DwDmLevCode = QueryWebCommon.GetContextValue(request, form, "dmlevcod");
            IList objects = null;

            UnitTreeDAO treeDAO = new UnitTreeDAO();
            // For a DW node, dmlevcod rather than dmcod is what selects the children.
            objects = treeDAO.GetSubNode(nodeType, GuiKou, DwDmLevCode);

            // Both root keys are cleared first, so for GK and DW nodes the template sees neither.
            form.Ctx.Remove("rootunitdmcpt");
            form.Ctx.Remove("rootunit");
            // An empty node type counts as the root, matching the "" case in GetSubNode.
            if (nodeType.ToUpper() == "ROOT" || nodeType == "")
            {
                UnitTree temp = treeDAO.GetRootUnit();
                if ((temp.DmCpt ?? "") != string.Empty)
                {
                    string RootUnitNameDMCPT = temp.DmCpt;
                    form.Ctx.Put("rootunitdmcpt", RootUnitNameDMCPT);
                    form.Ctx.Put("rootunit", temp);

                }
                else
                {
                    // When no root unit is found, the name is set to empty and rootunit stays
                    // unset.
                    form.Ctx.Put("rootunitdmcpt", "");
                }

            }


            form.Ctx.Put("nodes", objects);

            return mapping.FindForward(forward);
        }

        /// <summary>
        /// Builds the tree's nodes by running SQL through DataSource. Request values are passed
        /// through SqlText, and each B01 query also carries the GetRoleLimit condition.
        /// </summary>
        public class UnitTreeDAO
        {
            /// <summary>
            /// RootGuiKou marks the root: GetRootUnit reads the unit under it, and GetRoot leaves
            /// it out of the guikou list.
            /// </summary>
            private string RootGuiKou = "01";

            public UnitTreeDAO()
            {
            }

            /// <summary>
            /// Returns the unit whose guikou column equals RootGuiKou, as a DW node with
            /// HasChildren false. When none matches, the returned object keeps its empty defaults,
            /// which Execute detects through the empty DmCpt.
            /// </summary>
            public UnitTree GetRootUnit()
            {
                string sql = "";

                UnitTree st = new UnitTree();
                if (System.Configuration.ConfigurationSettings.AppSettings["ProductID"].ToLower() == "zaldetor")
                    sql = "select G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.bjjxb0101 FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.bjjxb0101='" + RootGuiKou + "'   and (" + GetRoleLimit() + ") order by g099.dmorder ";
                else
                    sql = "select G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.t0100 FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.T0100='" + RootGuiKou + "'   and (" + GetRoleLimit() + ") order by g099.dmorder ";
             
                  
                // Only the first row is used, so when several units share RootGuiKou the dmorder
                // ordering decides which one is the root.
                DataTable dt = DataSource.ExecuteQuery(sql);

                if (dt.Rows.Count > 0)
                {
                  
                    st.DmCod = dt.Rows[0]["dmcod"] + "";
                    st.DmCpt = dt.Rows[0]["dmcpt"] + "";
                    st.GuiKou = RootGuiKou;
                    st.NodeType = "DW";
                    st.HasChildren = false;

                }
                return st;
            }

            /// <summary>
            /// Supplies the condition that is placed in parentheses and ANDed into the B01 queries;
            /// the value returned, " 1=1 ", matches every row.
            /// </summary>
            private string GetRoleLimit()
            {
                string roleid = System.Web.HttpContext.Current.Session["ROLE_ID"] + "";
                string retvalue = " 1=1 ";
                return retvalue;
            }

            /// <summary>
            /// Chooses the query by node type: "Root" or "" lists guikou nodes, "GK" lists the top
            /// units of GuiKou, and "DW" lists the units below DwDmCode. The match is
            /// case-sensitive, and any other value returns an empty list.
            /// </summary>
            public IList GetSubNode(string NodeType, string GuiKou, string DwDmCode)
            {
                IList children = new ArrayList();
                switch (NodeType)
                {
                    case "Root":
                    case "":
                        children = GetRoot();
                        break;
                    case "GK":
                        children = GetDW(GuiKou);
                        break;
                    case "DW":
                        children = GetDW(GuiKou, DwDmCode);
                        break;
                }
                return children;
            }

            /// <summary>
            /// Lists each guikou from BJ76 (BJ108 for zaldetor) except RootGuiKou, in dmorder
            /// order, as a GK node whose GuiKou and DmCod are both its dmcod. HasChildren runs one
            /// count query per row.
            /// </summary>
            private IList GetRoot()
            {
                string sql = "";

                IList children = new ArrayList();

                if (System.Configuration.ConfigurationSettings.AppSettings["ProductID"].ToLower() == "zaldetor")
                    sql = "select * from BJ108 where dmcod <>'" + RootGuiKou + "' order by dmorder ";
                else
                    sql = "select * from BJ76 where dmcod <>'" + RootGuiKou + "' order by dmorder ";


                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        UnitTree utree = new UnitTree();
                        utree.NodeType = "GK";
                        utree.GuiKou = dr["dmcod"] + "";
                        utree.DmCpt = dr["dmcpt"] + "";
                        utree.DmCod = dr["dmcod"] + "";
                        utree.DmLevCod = dr["dmlevcod"] + "";

                        utree.HasChildren = HasChildren(utree.NodeType, utree.DmCod, "");
                        children.Add(utree);
                    }
                }
                return children;
            }

            /// <summary>
            /// Lists the top-level units of a guikou. The same rows are read twice, ordered by
            /// dmorder and by dmcod, because GetSubChildren picks the top units using the dmcod
            /// order and emits them in dmorder order.
            /// </summary>
            private IList GetDW(string GuiKou)
            {
                IList children = new ArrayList();
                string dmorderSql = "";
                string dmcodSql = "";

                if (System.Configuration.ConfigurationSettings.AppSettings["ProductID"].ToLower() == "zaldetor")
                {
                    dmorderSql = "select G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.bjjxb0101 FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.bjjxb0101='" + SqlText(GuiKou) + "'   and (" + GetRoleLimit() + ") order by g099.dmorder ";
                    dmcodSql = dmcodSql = "select G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.bjjxb0101  FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.bjjxb0101='" + SqlText(GuiKou) + "'   and (" + GetRoleLimit() + ") order by g099.dmcod ";
                }
                else
                {
                    dmorderSql = "select G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.t0100 FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.T0100='" + SqlText(GuiKou) + "'   and (" + GetRoleLimit() + ") order by g099.dmorder ";
                    dmcodSql = dmcodSql = "select G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.t0100  FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.T0100='" + SqlText(GuiKou) + "'   and (" + GetRoleLimit() + ") order by g099.dmcod ";
                }

                DataTable dt_dmorder = DataSource.ExecuteQuery(dmorderSql);
                DataTable dt_dmcod = DataSource.ExecuteQuery(dmcodSql);
                children = GetSubChildren(GuiKou, dt_dmorder, dt_dmcod);

                return children;
            }

            /// <summary>
            /// Lists the units below a DW node: b00 must start with the level code, and dmlevcod
            /// must differ from it, which keeps the node itself out. Example: code 0101 matches b00
            /// 010102 but not 0201. The two orderings then go through GetSubChildren, as in the
            /// other overload.
            /// </summary>
            private IList GetDW(string GuiKou, string DwDmLevCode)
            {
                IList children = new ArrayList();
                string dmorderSql = "";
                string dmcodSql = "";

                if (System.Configuration.ConfigurationSettings.AppSettings["ProductID"].ToLower() == "zaldetor")
                {
                    dmorderSql = "select  G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.bjjxb0101 FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.bjjxb0101='" + SqlText(GuiKou) + "' and b01.b00 like '" + SqlText(DwDmLevCode) + "%' and g099.dmlevcod <>'" + SqlText(DwDmLevCode) + "' and (" + GetRoleLimit() + ") order by g099.dmorder ";
                    dmcodSql = "select  G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.bjjxb0101  FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.bjjxb0101='" + SqlText(GuiKou) + "' and b01.b00 like '" + SqlText(DwDmLevCode) + "%' and g099.dmlevcod <>'" + SqlText(DwDmLevCode) + "' and (" + GetRoleLimit() + ") order by g099.dmcod ";
                }
                else
                {
                    dmorderSql = "select  G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.t0100 FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.T0100='" + SqlText(GuiKou) + "' and b01.b00 like '" + SqlText(DwDmLevCode) + "%' and g099.dmlevcod <>'" + SqlText(DwDmLevCode) + "' and (" + GetRoleLimit() + ") order by g099.dmorder ";
                    dmcodSql = "select  G099.dmcod as dmcod ,g099.dmlevcod as dmlevcod,g099.dmcpt as dmcpt,b01.t0100  FROM B01 inner join G099 on b01.b00=g099.dmcod where B01.T0100='" + SqlText(GuiKou) + "' and b01.b00 like '" + SqlText(DwDmLevCode) + "%' and g099.dmlevcod <>'" + SqlText(DwDmLevCode) + "' and (" + GetRoleLimit() + ") order by g099.dmcod ";
                }
             
                DataTable dt_dmorder = DataSource.ExecuteQuery(dmorderSql);
                DataTable dt_dmcod = DataSource.ExecuteQuery(dmcodSql);
                children = GetSubChildren(GuiKou, dt_dmorder, dt_dmcod);

                return children;
            }

            /// <summary>
            /// Counts matching rows and reports whether there are any. For GK it counts the B01
            /// rows under the guikou. For DW it counts units under the guikou whose dmcod contains
            /// DmLevCode anywhere, not only as a prefix, excluding those whose dmlevcod equals it.
            /// The callers shown pass only GK or DW.
            /// </summary>
            private bool HasChildren(string NodeType, string GuiKou, string DmLevCode)
            {
                string sql = "";
                string colname = "";
                if (System.Configuration.ConfigurationSettings.AppSettings["ProductID"].ToLower() == "zaldetor")
                    colname = "bjjxb0101";
                else
                    colname = "t0100";

                switch (NodeType)
                {
                    case "GK":
                        sql = "select count(*) from b01 where (" + colname + "='" + SqlText(GuiKou) + "') and (" + GetRoleLimit()+")";
                        break;
                    case "DW":
                        sql = "select count(*) from g099 inner join B01 on G099.dmcod = b01.b00  where (b01." + colname + "='" + SqlText(GuiKou) + "' and g099.dmcod like '%" + SqlText(DmLevCode) + "%' and  g099.dmlevcod <> '" + SqlText(DmLevCode) + "') and (" + GetRoleLimit() + ") ";
                        break;
                }

                object o = DataSource.ExecuteScalar(sql);
                if (int.Parse(o + "") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Doubles each single quote so the value stays inside its quoted SQL literal, e.g. a'b
            /// becomes a''b; null becomes an empty string.
            /// </summary>
            private static string SqlText(string value)
            {
                return (value ?? "").Replace("'", "''");
            }

            /// <summary>
            /// Keeps only the top units among the guikou's rows. Walking dt_dmcod, a row is kept
            /// when its dmlevcod does not start with the last kept one, and it then becomes the new
            /// reference; kept dmcods are joined with "|". The Substring length is capped so a
            /// shorter code does not throw. Example: the levels 0101, 010102, 0102 keep the first
            /// and third. Rows of dt_dmorder are then emitted in dmorder order, but only if their
            /// dmcod is in that set, each as a DW node with its own count query.
            /// </summary>
            private IList GetSubChildren(string GuiKou, DataTable dt_dmorder, DataTable dt_dmcod)
            {
                //subSql排除不属于规定国控下面的单位
                //差异在于用国控单位类型得到的不会出现类型编码和目前类型编码一样的，因此为了减少轮询，没有采取用类型编码方法

                IList children = new ArrayList();
                string preDmlevcod = "";
                string subSql = "";
                string dmcod;
                string dmlevcod;

                //找出当前国控单位下面所有可能的parentlev
                foreach (DataRow dr in dt_dmcod.Rows)
                {
                    dmcod = dr["dmcod"] + "";
                    dmlevcod = dr["dmlevcod"] + "";
                    // The first row in dmcod order is always kept and sets the reference.
                    if (preDmlevcod == "")
                    {
                        subSql = dmcod;
                        preDmlevcod = dmlevcod;
                    }
                    else
                    {
                        //由于有主子单位之分如：01010000之前是010100 ，目前是1102 ，但这两个不是从属关系

                        if (dmlevcod.Substring(0, preDmlevcod.Length > dmlevcod.Length ? dmlevcod.Length : preDmlevcod.Length) != preDmlevcod)
                        {
                            subSql = subSql + "|" + dmcod;
                            preDmlevcod = dmlevcod;
                        }
                    }
                }
                if (subSql != "")
                {
                    // Wrapping the list in "|" makes each code match only as a whole: "|01|" is
                    // not found inside "|0101|0102|".
                    subSql = "|" + subSql + "|";

                    //排除与当前国控单位没有关系的所有下级单位
                    foreach (DataRow dr in dt_dmorder.Rows)
                    {
                        dmcod = dr["dmcod"] + "";
                        dmlevcod = dr["dmlevcod"] + "";
                        //容错机制，防止可能出现的脏数据
                        if (subSql.IndexOf("|" + dmcod + "|") >= 0)
                        {
                            UnitTree utree = new UnitTree();
                            utree.NodeType = "DW";
                            utree.DmCod = dr["dmcod"] + "";
                            utree.DmLevCod = dr["dmlevcod"] + "";
                            utree.GuiKou = GuiKou;
                            utree.DmCpt = dr["dmcpt"] + "";
                            utree.HasChildren = HasChildren(utree.NodeType, GuiKou, utree.DmLevCod);
                            children.Add(utree);
                        }
                    }
                }

                return children;
            }
        }

        /// <summary>
        /// Holds one tree node for the view. All strings start empty and HasChildren starts false,
        /// which is what GetRootUnit returns when no root unit is found.
        /// </summary>
        public class UnitTree
        {
            private bool hasChildren = false;
            private string nodeType = "";
            private string guiKou = "";
            private string dmCod = "";
            private string dmLevCod = "";
            private string dmCpt = "";

            public UnitTree()
            { }

            public string NodeType
            {
                get
                {
                    return nodeType;
                }
                set
                {
                    nodeType = value;
                }
            }

            public string GuiKou
            {
                get
                {
                    return guiKou;
                }
                set
                {
                    guiKou = value;
                }
            }

            public string DmCod
            {
                get
                {
                    return dmCod;
                }
                set
                {
                    dmCod = value;
                }
            }

            public string DmLevCod
            {
                get
                {
                    return dmLevCod;
                }
                set
                {
                    dmLevCod = value;
                }
            }

            public string DmCpt
            {
                get
                {
                    return dmCpt;
                }
                set
                {
                    dmCpt = value;
                }
            }

            public bool HasChildren
            {
                get
                {
                    return hasChildren;
                }
                set
                {
                    hasChildren = value;
                }
            }
        }

  
    }
}
