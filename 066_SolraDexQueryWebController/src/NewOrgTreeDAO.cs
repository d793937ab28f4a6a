/*
 * Builds the child nodes of an organisation tree one level at a time. GetSubNode routes by the
 * type of the node being expanded (root, GK category, DW unit, DW_V virtual unit). Each loader
 * then picks a Unit query by gktype (gk1, gk2, gk3) and turns every returned row into a NewOrgTree
 * through GetTreeNodeInfo, or through GetPersonNodeInfo for people. NewOrgTreeLoadPara carries
 * request-wide settings such as the checkbox flag, expand path, level-path prefix, display
 * template and IsShangMingCe, which are copied onto nodes or steer the queries. Unknown node types
 * or gktypes yield an empty list rather than an error.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using SolraDex.GBXXGL.Web;
using System.Web;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// NewOrgTreeDAO NewOrgTreeDAO
    /// </summary>

    public class NewOrgTreeDAO
    {

        public NewOrgTreeDAO()
        {
        }
        //绑定树结点
        private NewOrgTree GetTreeNodeInfo(string isEdit, NewOrgTreeLoadPara objpara, string gktype, string nodetype, Boolean Isvirtual, string guikou, string groupid, string nodeid, DataRow dr)
        {
            // The row must contain canEdit, dmcpt, dmcod, InpAbr, inpFrq, titlevalue, haschild,
            // XvDanWei, ErJiDanWei, List_POINTID, PAD_POINTID and shangmingce, because the DataRow
            // indexer throws for a missing column.
            NewOrgTree objnode = new NewOrgTree();
            objnode.IsEdit = isEdit;
            objnode.CanEdit = string.Concat(dr["canEdit"]);
            objnode.NodeType = nodetype;
            objnode.GKType = gktype;
            objnode.HasCheckBox = objpara.HasCheckBox;
            objnode.ExpandLevcod = objpara.ExpandLevcod;
            // For GK nodes the row's own code becomes the guikou key; deeper nodes inherit the
            // guikou passed down from their parent.
            if (nodetype == "GK")
                objnode.GuiKou = string.Concat(dr["dmcod"]);
            else
                objnode.GuiKou = guikou;
            objnode.Group = groupid;
            objnode.Node = nodeid;
            objnode.TreeJb02Type = "1";
            objnode.DmCpt = string.Concat(dr["dmcpt"]);
            objnode.DmCpt = objnode.DmCpt.Replace("\r\n", "");
            objnode.DmCod = string.Concat(dr["dmcod"]);
            // The code is upper-cased before the level path is built, so paths always carry
            // upper-case codes.
            objnode.DmCod = objnode.DmCod.ToUpper();
            // The path appends TYPE:CODE| to the parent's path from objpara.Dmlevcod, e.g. prefix
            // GK:A| and a DW row with code b12 give GK:A|DW:B12|; with an empty prefix the path is
            // just DW:B12|.
            objnode.DmLevCod = objnode.NodeType + ":" + objnode.DmCod + "|";
            if (objpara.Dmlevcod != "")
                objnode.DmLevCod = objpara.Dmlevcod + objnode.DmLevCod;

            objnode.InpAbr = string.Concat(dr["InpAbr"]);
            objnode.InpFrq = string.Concat(dr["inpFrq"]);
            objnode.Isvirtual = Isvirtual;
            
            objnode.titlevalue = string.Concat(dr["titlevalue"]);
            objnode.titlevalue = objnode.titlevalue.Replace("\r\n", "");
            // Any haschild text except "0" marks the node as expandable.
            objnode.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
            objnode.XvDanWei = string.Concat(dr["XvDanWei"]);
            objnode.ErJiDanWei = string.Concat(dr["ErJiDanWei"]);
            string vlist_id = string.Concat(dr["List_POINTID"]);
            objnode.ListPointID = vlist_id == "00000000-0000-0000-0000-000000000000" ? "" : vlist_id;
            string vpad_id = string.Concat(dr["PAD_POINTID"]);
            objnode.PADPointID = vpad_id == "00000000-0000-0000-0000-000000000000" ? "" : vpad_id;
            objnode.TreeIsShangMingCe = objpara.IsShangMingCe;
            objnode.ShangMingCe = string.Concat(dr["shangmingce"]);
            return objnode;
        }

        //绑定树结点
        private NewOrgTree GetPersonNodeInfo(string isEdit, NewOrgTreeLoadPara objpara, string gktype, string nodetype, Boolean Isvirtual, string guikou, string groupid, string nodeid, DataRow dr)
        {
            // Maps a person row (A00, a0101, 排序, 现任职务) to a leaf node; unlike GetTreeNodeInfo it
            // sets no IsEdit, CanEdit or DmLevCod.
            NewOrgTree objnode = new NewOrgTree();
            objnode.NodeType = nodetype;
            objnode.GKType = gktype;
            objnode.HasCheckBox = objpara.HasCheckBox;
            objnode.ExpandLevcod = objpara.ExpandLevcod;
            if (nodetype == "GK")
                objnode.GuiKou = string.Concat(dr["dmcod"]);
            else
                objnode.GuiKou = guikou;
            objnode.Group = groupid;
            objnode.Node = nodeid;
            objnode.TreeJb02Type = "1";
            objnode.DmCod = string.Concat(dr["A00"]);
            objnode.DmCpt = string.Concat(dr["a0101"]);

            objnode.InpFrq = string.Concat(dr["排序"]);
            objnode.InpAbr = string.Concat(dr["现任职务"]);
            // When InpAbr has any non-space character, the title is DmCpt and InpAbr joined by a
            // comma; otherwise it is DmCpt alone, e.g. InpAbr " " gives just DmCpt.
            objnode.titlevalue = objnode.InpAbr.Replace(" ", "") != "" ? objnode.DmCpt + "," + objnode.InpAbr : objnode.DmCpt;
            objnode.HasChildren = false;
            // This overrides the HasCheckBox value copied from objpara above, so person nodes
            // always carry an empty value.
            objnode.HasCheckBox = "";
           
            return objnode;
        }

        //取角色权限
        private string GetRoleLimit()
        {
            //角色权限
            string SHID = string.Concat(System.Web.HttpContext.Current.Session["ROLE_ID"]);
            string rolelimit=" 1=1 ";
            return rolelimit;
        }

        //得到树结点的子结点
        public IList GetSubNode(string NodeType, string GuiKou, string DwDmCode, string Isvirtual, string nodeid, string groupid)
        {
            // Empty GKType is treated as gk1 by GetRoot, GetGKSub and GetDW, but GetDW_V returns
            // nothing for it; isEdit is empty and the load parameters are defaults.
            NewOrgTreeLoadPara objpara=new NewOrgTreeLoadPara();
            return GetSubNode("", NodeType, GuiKou, DwDmCode, Isvirtual, nodeid, groupid, "", objpara);
        }

        //得到树结点的子结点
        public IList GetSubNode(string GKType, string NodeType, string GuiKou, string DwDmCode, string Isvirtual, string nodeid, string groupid, string isEdit, NewOrgTreeLoadPara objpara)
        {
            // The switch routes by the type of the node being expanded; an unmatched type returns
            // this empty list.
            IList objList = new ArrayList();
            switch (NodeType)
            {
                case "Root"://树的根节点,显示各选项根节点
                case "Node":
                case ""://第一次加载树，需要显示各选项根节点
                    objList = GetRoot(GKType, nodeid, groupid, isEdit, objpara);
                    break;
                case "GK"://选项根节点，显示该选项下的单位
                    objList = GetGKSub(GKType, GuiKou, nodeid, groupid, isEdit, Isvirtual, objpara);
                    break;
                case "DW"://单位
                    objList = GetDW(GKType, GuiKou, DwDmCode, nodeid, groupid, isEdit, objpara);
                    break;
                case "DW_V"://虚拟单位
                    // This call resolves to the GetDW_V overload that takes DwDmCode.
                    objList = GetDW_V(GKType, GuiKou, DwDmCode, nodeid, groupid, isEdit, objpara);
                    break;
            }
            return objList;
        }

        //取树根节点
        private IList GetRoot(string gktype, string nodeid, string groupid, string isEdit, NewOrgTreeLoadPara objpara)
        {
            IList ilstRoot = new ArrayList();
            Unit unitnode = new Unit();
            DataTable nodedt = null;
            // Any gktype other than gk1, gk2, gk3 or empty leaves nodedt null, which gives an
            // empty list.
            switch (gktype)
            {
                case "gk2":
                    nodedt = unitnode.GetDanWeiGuiKou2(nodeid, groupid, isEdit, objpara);
                    break;
                case "gk3":
                    nodedt = unitnode.GetDanWeiGuiKou3(nodeid, groupid, isEdit, objpara);
                    break;
                case "gk1":
                case ""://第一次加载树，需要显示各选项根节点
                    nodedt = unitnode.GetDanWeiGuiKou1(nodeid, groupid, isEdit, objpara);
                    break;
            }
            if (nodedt != null)
            {
                if (nodedt.Rows.Count > 0)
                {
                    foreach (DataRow dr in nodedt.Rows)
                    {
                        // Root rows become GK nodes; guikou is passed empty because
                        // GetTreeNodeInfo takes a GK node's guikou from its dmcod.
                        NewOrgTree objnode = GetTreeNodeInfo(isEdit, objpara, gktype, "GK", false, "", groupid, nodeid, dr);

                        ilstRoot.Add(objnode);
                    }
                }
            }
            return ilstRoot;
        }

        //取单位类型子结点
        private IList GetGKSub(string gktype, string guikou, string nodeid, string groupid, string isEdit, string Isvirtual, NewOrgTreeLoadPara objpara)
        {
            IList ilstGKSub = new ArrayList();
            Unit unitnode = new Unit();
            DataTable nodedt = null;
            string columnname = "";
            switch (gktype)
            {
                case "gk2":
                    nodedt = unitnode.GetDanWeiGuiKou2_Sub(guikou, nodeid, groupid, isEdit, objpara);
                    columnname = "nodetype";
                    break;
                case "gk3":
                    nodedt = unitnode.GetDanWeiGuiKou3_Sub(guikou, nodeid, groupid, isEdit, objpara);
                    columnname = "nodetype";
                    break;
                case "gk1":
                case "":
                    // Virtual listing applies only to gk1 or empty gktype, and only when Isvirtual
                    // is exactly "1".
                    if (Isvirtual == "1")
                    {
                        columnname = "dwtype";
                        nodedt = unitnode.GetGuiKou1DanWei_V(guikou, nodeid, groupid, isEdit, objpara);
                    }
                    else
                    {
                        nodedt = unitnode.GetGuiKou1DanWei(guikou, nodeid, groupid, isEdit, objpara);
                    }
                    break;
            }
            if (nodedt != null)
            {
                if (nodedt.Rows.Count > 0)
                {
                    foreach (DataRow dr in nodedt.Rows)
                    {

                        // For gk2, gk3 and virtual gk1 the node type is copied as-is from the
                        // chosen column, so it must be a value GetSubNode routes, or that node's
                        // children load as empty; plain gk1 rows are always DW.
                        string vnodetype = columnname == "" ? "DW" : string.Concat(dr[columnname]);
                        NewOrgTree objnode = GetTreeNodeInfo(isEdit, objpara, gktype, vnodetype, false, guikou, groupid, nodeid, dr);
                        ilstGKSub.Add(objnode);
                    }
                }
            }
            return ilstGKSub;
        }


        //取单位结点
        private IList GetDW(string gktype, string guikou, string dwdmcod, string nodeid, string groupid, string isEdit, NewOrgTreeLoadPara objpara)
        {
            IList ilstDW = new ArrayList();
            Unit unitnode = new Unit();
            DataTable nodedt = null;
            switch (gktype)
            {
                case "gk2":
                    nodedt = unitnode.GetGuiKou2DanWei(dwdmcod, guikou, nodeid, groupid, isEdit, objpara);
                    break;
                case "gk3":
                    nodedt = unitnode.GetGuiKou3DanWei(dwdmcod, guikou, nodeid, groupid, isEdit, objpara);
                    break;
                case "gk1":
                case "":
                    nodedt = unitnode.GetGuiKou1DanWei(dwdmcod, guikou, nodeid, groupid, isEdit, objpara);

                    break;
            }
            // For gk2 and gk3 with a display template, person nodes are loaded first and unit
            // nodes appended after them, so people list ahead of sub-units; gk1 never adds people.
            if ((gktype == "gk2" || gktype == "gk3") && objpara.DisplayTemplateId != "")
            {
                // Assigning over ilstDW drops nothing, because the list is still empty at this
                // point.
                ilstDW = GetDWPerson(gktype, guikou, dwdmcod, nodeid, groupid, isEdit, objpara);
            }
            if (nodedt != null)
            {
                if (nodedt.Rows.Count > 0)
                {
                    foreach (DataRow dr in nodedt.Rows)
                    {
                        NewOrgTree objnode = GetTreeNodeInfo(isEdit, objpara, gktype, "DW", false, guikou, groupid, nodeid, dr);
                        ilstDW.Add(objnode);
                    }
                }
            }
            return ilstDW;
        }
        //取单位 人员结点
        private IList GetDWPerson(string gktype, string guikou, string dwdmcod, string nodeid, string groupid, string isEdit, NewOrgTreeLoadPara objpara)
        {
            IList ilstDW = new ArrayList();
            Unit unitnode = new Unit();
            // People are fetched by unit code, edit flag and template id only; gktype and guikou
            // are just copied onto each node.
            DataTable nodedt = unitnode.GetDWPerson(dwdmcod, isEdit, objpara.DisplayTemplateId);
            if (nodedt != null)
            {
                if (nodedt.Rows.Count > 0)
                {
                    foreach (DataRow dr in nodedt.Rows)
                    {
                        NewOrgTree objnode = GetPersonNodeInfo(isEdit, objpara, gktype, "Person", false, guikou, groupid, nodeid, dr);
                        ilstDW.Add(objnode);
                    }
                }
            }
            return ilstDW;
        }
        //取虚拟单位结点
        private IList GetDW_V(string gktype, string guikou, string nodeid, string groupid, string isEdit, NewOrgTreeLoadPara objpara)
        {
            // Only gk1 has a virtual query; each node's type comes from the row's dwtype column,
            // and the node is marked virtual.
            IList ilstDW = new ArrayList();
            Unit unitnode = new Unit();
            DataTable nodedt = null;
            switch (gktype)
            {
                case "gk1":
                    nodedt = unitnode.GetGuiKou1DanWei_V(guikou, nodeid, groupid, isEdit, objpara);
                    break;
            }
            if (nodedt != null)
            {
                if (nodedt.Rows.Count > 0)
                {
                    foreach (DataRow dr in nodedt.Rows)
                    {
                        string dwtype = string.Concat(dr["dwtype"]);
                        NewOrgTree objnode = GetTreeNodeInfo(isEdit, objpara, gktype, dwtype, true, guikou, groupid, nodeid, dr);
                        ilstDW.Add(objnode);
                    }
                }
            }
            return ilstDW;
        }
        //取虚拟单位结点
        private IList GetDW_V(string gktype, string guikou, string dwdmcod, string nodeid, string groupid, string isEdit, NewOrgTreeLoadPara objpara)
        {
            // Reached from GetSubNode for DW_V nodes, this lists rows under dwdmcod as ordinary DW
            // nodes marked non-virtual; any gktype except gk1, including empty, yields an empty
            // list.
            IList ilstDW = new ArrayList();
            Unit unitnode = new Unit();
            DataTable nodedt = null;
            switch (gktype)
            {
                case "gk1":
                    nodedt = unitnode.GetGuiKou1DanWei_V(dwdmcod, guikou, nodeid, groupid, isEdit, objpara);
                    break;
            }
            if (nodedt != null)
            {
                if (nodedt.Rows.Count > 0)
                {
                    foreach (DataRow dr in nodedt.Rows)
                    {
                        NewOrgTree objnode = GetTreeNodeInfo(isEdit, objpara, gktype, "DW", false, guikou, groupid, nodeid, dr);
                        ilstDW.Add(objnode);
                    }
                }
            }
            return ilstDW;
        }
    }

}
