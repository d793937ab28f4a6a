/*
 * Reads and reorders ZB02 unit rows for the current node, and builds the unit trees used to pick
 * and move between them. ZB02Dao runs SQL through DataSource, scoping most queries to the node
 * from UserRight and to a group code in B01_jb02_R. Its neighbour lookups return the unit just
 * before or after a given one by InpFrq, either by query or by position in a tree list.
 * updateInpfrq writes a new order value and then runs UDPerOrderByUnit in one transaction.
 * GetTreeNode picks NewOrgTreeDAO or NewDWTreeDAO, which turn rows from Unit into NewOrgTree items
 * one level at a time.
 */
using System;
using System.Data;
using System.Configuration;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using System.Collections;
using System.Text.RegularExpressions;
using System.Net.Mail;
using log4net;
using SolraDex.DBLog.Web;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// String values placed in SQL go through SqlEscape, and caller-supplied sort text goes through
    /// OrderByClause; node ids and numeric fields are concatenated as they are.
    /// </summary>
    public class ZB02Dao
    {

        /// <summary>
        /// 获取排在首位的单位
        /// </summary>
        public IList GetMinDmcod()
        {
            // urRight is a SQL fragment that is pasted in twice as a subquery. It must return a
            // single b00 column, because it is both joined on ur.b00 and used with not in.
            string nodeid = UserRight.GetNodeId();
            string urRight = UserRight.GetUnitRight();
         



            // rightnofather keeps the units the user has rights on whose parent in zb02_hiber lies
            // outside those rights. Ordering by group code and then InpFrq makes top 1 the first
            // of them, so the result holds at most one DataRow.
            string sql = "select distinct top 1 b01.b00 as dmcod ,zb02.dmAbr2 as dmcpt,bn.dmcod as Guikou,zb02.dmlevcod,zb02.inpfrq,zb02.InpAbr from b01 "
                        + "inner join zb02 on b01.b00=zb02.dmcod "
                        + "inner join zb02_hiber s on b01.b00=s.dmcod "
                        + "inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.NodeID='" + nodeid + "' "
                        +"inner join (select distinct self.dmcod from zb02_hiber self inner join ( " + urRight + " ) as ur on ur.b00=self.dmcod where self.dmparentcod not in ( " + urRight + " ) ) as rightnofather on b01.b00 = rightnofather.dmcod"
                        + " order by bn.dmcod,zb02.inpfrq ";


            DataTable dt = DataSource.ExecuteQuery(sql);
            int totalnow = dt.Rows.Count;
            IList ret = new ArrayList(totalnow);
            for (int i = 0; i < totalnow; i++)
            {
                ret.Add(dt.Rows[i]);
            }
            return ret;
        }
        /// <summary>
        /// 方法名：GetPage
        /// 作  用：在页面显示分页数据
        /// 参  数：pageno 第几页
        ///         pagesize 每页显示的记录数
        ///         total 总记录数
        /// 返回值：管理处室列表
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, IList ret)
        {
            // Returns ret unchanged with total set to its count; pageno and pagesize do not affect
            // the result.
            total = ret.Count;
            return ret;
        }

        public IList GetPageZb02Sort(int pageno, int pagesize, ref int total, string orderby, IList ret)
        {
            DataTable dt = new DataTable();

            //转换成表格
            for (int i = 0; i < ret.Count; i++)
            {
                DataRow row = (DataRow)ret[i];
                // The first row's table supplies the schema, and later rows are imported into that
                // clone, so all rows must share its columns. An empty list leaves dt with no
                // columns, and the sort text is then replaced by an empty string so DataView is
                // not asked to sort on a missing column.
                if (dt.Columns.Count == 0) dt = row.Table.Clone();
                dt.ImportRow(row);
            }
            //排序
            DataView dv = new DataView(dt, "", dt.Columns.Count == 0 ? "" : orderby, DataViewRowState.CurrentRows);
            // The items returned are DataRowView objects, not the DataRow objects the input held;
            // total is their count.
            IList retnow = new ArrayList(dv.Count);
            for (int i = 0; i < dv.Count; i++)
            {
                DataRowView rowview = dv[i];
                retnow.Add(rowview);
            }
            total = retnow.Count;

            return retnow;
        }

        /// <param name="id">投档单位编号</param>
        public ZB02 GetZb02(string id)
        {
            // Returns null when no zb02 row has this code; only the first match is used.
            string sql = "select * from zb02 where dmcod='" + SqlEscape(id) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            ZB02 zb02 = null;
            if (dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                zb02 = new ZB02(row);
            }
            return zb02;
        }

        public ZB02 GetNewPreUnits(ZB02 p, IList list)
        {
            // index stays 0 when p.Dmcod is not in the list, which is handled like p being first:
            // no previous unit is returned.
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                GetTreeNode.NewOrgTree treenow = (GetTreeNode.NewOrgTree)list[i];
                if ((treenow.DmCod ?? "") == p.Dmcod)
                {
                    index = i;
                    break;
                }
            }

            ZB02 ret = null;
            if (index < list.Count && index - 1 >= 0)
            {
                GetTreeNode.NewOrgTree treenow = (GetTreeNode.NewOrgTree)list[index - 1];
                string dmcod = treenow.DmCod ?? "";
                // InpFrq is text on the tree item, and Convert.ToInt16 throws when it is empty,
                // non-numeric or outside the Int16 range. The returned ZB02 holds only the code
                // and the order number.
                int inpfrq = Convert.ToInt16(treenow.InpFrq ?? "");
                ret = new ZB02(dmcod, inpfrq);
            }

            return ret;
        }
        public ZB02 GetNewNextUnits(ZB02 p, IList list)
        {
            // Example: for list codes A, B, C, p at B gives C and p at C gives null. If p is
            // absent, index stays 0, so B is returned whenever the list has two or more items.
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                GetTreeNode.NewOrgTree treenow = (GetTreeNode.NewOrgTree)list[i];
                if ((treenow.DmCod ?? "") == p.Dmcod)
                {
                    index = i;
                    break;
                }
            }

            ZB02 ret = null;
            if (index + 1 < list.Count)
            {
                GetTreeNode.NewOrgTree treenow = (GetTreeNode.NewOrgTree)list[index + 1];
                string dmcod = treenow.DmCod ?? "";
                int inpfrq = Convert.ToInt16(treenow.InpFrq ?? "");
                ret = new ZB02(dmcod, inpfrq);
            }

            return ret;
        }


        public void updateInpfrq(string gktype, string nodeid, string guikou, ZB02 dw, string unitId)
        {
            // Opens its own connection from the DBConStr app setting, so the update and the stored
            // procedure can share one transaction.
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            conn.Open();
            using (SqlTransaction trans = conn.BeginTransaction())
            {
                try
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = conn;
                    cmd.Transaction = trans;
                    string unitsql = "";
                    // gktype chooses what is updated: gk2 and gk3 set an order column in b01 for
                    // the unit within the given guikou, while gk1 and any other value set inpFrq
                    // in zb02.
                    switch (gktype)
                    {
                        case "gk2":
                            unitsql = "update b01 set bjxb0123={2} where b00='{0}' and bjxb0121='{1}'";
                            unitsql = string.Format(unitsql, SqlEscape(unitId), SqlEscape(guikou), dw.InpFrq);
                            break;
                        case "gk3":
                            unitsql = "update b01 set bjxb0133={2} where b00='{0}' and bjxb0131='{1}'";
                            unitsql = string.Format(unitsql, SqlEscape(unitId), SqlEscape(guikou), dw.InpFrq);
                            break;
                        case "gk1":

                        default:
                            unitsql = "update zb02 set inpFrq=" + dw.InpFrq + " where dmcod='" + SqlEscape(unitId) + "'";
                            break;
                    }


                    cmd.CommandText = unitsql;
                    cmd.ExecuteNonQuery();


                    // UDPerOrderByUnit runs with the unit id on the same transaction, so it sees
                    // the new order value. If either command fails, both are rolled back and the
                    // exception is rethrown.
                    cmd = new SqlCommand("UDPerOrderByUnit", conn);
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@b00", SqlDbType.VarChar);
                    cmd.Parameters["@b00"].Value = unitId;
                    cmd.ExecuteNonQuery();

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw ex;
                }
            }

            conn.Close();




        }



        /// <summary>
        /// 方法名：GetPage
        /// 作  用：在页面显示分页数据
        /// 参  数：pageno 第几页
        ///         pagesize 每页显示的记录数
        ///         total 总记录数
        ///         unitsId 单位编号
        /// 返回值：管理处室列表
        /// </summary>
        public IList GetPage(int pageno, int pagesize, ref int total, string unitsId)
        {
            string nodeid = UserRight.GetNodeId();
            string sql = "";
            // The query is built only for a non-empty unitsId. It returns every unit in that group
            // for this node in ascending InpFrq, and total is the full row count.
            if (unitsId != "") sql = "SELECT zb02.Dmcod,DmGrp,DmCpt,InpAbr,InpFrq,YesPrv,IsCanUse FROM zb02 inner join B01_jb02_R  bn on  zb02.Dmcod=bn.B00  and bn.Nodeid='" + nodeid + "' where bn.dmcod='" + SqlEscape(unitsId) + "' order by InpFrq asc";

            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList ret = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                ret.Add(dt.Rows[i]);
            }
            return ret;
        }

        public IList GetPageZb02Sort(int pageno, int pagesize, ref int total, string orderby, string unitsId)
        {
            string nodeid = UserRight.GetNodeId();
            // Same selection as GetPage, but the order comes from OrderByClause, which falls back
            // to InpFrq asc for text it does not accept.
            string sql = "SELECT zb02.Dmcod,DmGrp,DmCpt,InpAbr,InpFrq,YesPrv,IsCanUse FROM zb02 inner join B01_jb02_R  bn on  zb02.Dmcod=bn.B00  and bn.Nodeid='" + nodeid + "' where bn.dmcod='" + SqlEscape(unitsId) + "' order by " + OrderByClause(orderby);
            DataTable dt = DataSource.ExecuteQuery(sql);
            total = dt.Rows.Count;
            IList ret = new ArrayList(total);
            for (int i = 0; i < total; i++)
            {
                ret.Add(dt.Rows[i]);
            }
            return ret;
        }
        public ZB02 GetPreUnits(ZB02 p, string unitsId)
        {
            string nodeid = UserRight.GetNodeId();
            // The previous unit is the one with the largest InpFrq below p's within the same group
            // and node. Example: with InpFrq values 3, 5 and 8 and p at 5, this gives 3 and
            // GetNextUnits gives 8; each returns null when no such unit exists.
            string sql = "SELECT top 1 zb02.* FROM zb02 inner join B01_jb02_R  bn on  zb02.Dmcod=bn.B00  and bn.Nodeid='" + nodeid + "' where bn.dmcod='" + SqlEscape(unitsId) + "' and InpFrq<" + p.InpFrq + " order by InpFrq desc";
            DataTable dt = DataSource.ExecuteQuery(sql);
            ZB02 ret = null;
            if (dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                ret = new ZB02(row);
            }
            return ret;
        }
        public ZB02 GetNextUnits(ZB02 p, string unitsId)
        {
            string nodeid = UserRight.GetNodeId();
            // Mirror of GetPreUnits: takes the smallest InpFrq above p's.
            string sql = "SELECT top 1 zb02.* FROM zb02 inner join B01_jb02_R  bn on  zb02.Dmcod=bn.B00  and bn.Nodeid='" + nodeid + "' where bn.dmcod='" + SqlEscape(unitsId) + "' and InpFrq>" + p.InpFrq + " order by InpFrq asc";
            DataTable dt = DataSource.ExecuteQuery(sql);
            ZB02 ret = null;
            if (dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                ret = new ZB02(row);
            }
            return ret;
        }


        /// <summary>
        /// 方法名：Update
        /// 作用：数据更新
        /// 参数：table ZB02对象
        ///       id 编号
        /// </summary>
        public void Update(ZB02 table, string id)
        {
            // IsCanUse is written as 1 only when its text is true in any case, and anything else
            // becomes 0. String fields are escaped, while InpFrq, YesPrv and Attribute are
            // inserted as numbers.
            string isCanUse = (table.IsCanUse.ToString().ToLower() == "true") ? "1" : "0";
            string sql =
                    "update zb02 set DmGrp='" + SqlEscape(table.DmGrp) + "',DmCpt='" + SqlEscape(table.DmCpt) + "',DmLevCod='" + SqlEscape(table.DmLevCod) + "'," +
                    "DmAbr1='" + SqlEscape(table.DmAbr1) + "',DmAbr2='" + SqlEscape(table.DmAbr2) + "',InpAbr='" + SqlEscape(table.InpAbr) + "'," +
                    "DmHnd='" + SqlEscape(table.DmHnd) + "',inpFrq=" + table.InpFrq + ",YesPrv=" + table.YesPrv + "" +
                    ",Attribute=" + table.Attribute + ",IsCanUse=" + isCanUse + " where dmcod='" + SqlEscape(id) + "'";
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch (Exception g)
            {
                throw g;
            }

        }

        private static string SqlEscape(object value)
        {
            // string.Concat turns null into an empty string, and each single quote is doubled, so
            // a'b becomes a''b inside a quoted literal.
            return string.Concat(value).Replace("'", "''");
        }

        private static string OrderByClause(string orderby)
        {
            // Accepts a comma-separated list of column names, each starting with a letter or
            // underscore and made of word characters or dots, each optionally followed by asc or
            // desc in any case. Example: "DmCpt desc, InpFrq" passes, while "1 desc" fails because
            // it starts with a digit. Null or rejected text gives InpFrq asc.
            if (orderby != null && Regex.IsMatch(orderby, @"^\s*[A-Za-z_][\w.]*(\s+(asc|desc))?\s*(,\s*[A-Za-z_][\w.]*(\s+(asc|desc))?\s*)*$", RegexOptions.IgnoreCase))
                return orderby;
            return "InpFrq asc";
        }

    }

    /// <summary>
    /// 属性树数据获取类
    /// </summary>
    public class GetTreeNode
    {
        /// <summary>
        /// This static field is assigned once, when the type is first used, from the node id in
        /// effect at that moment; GetAllNode reads its own local nodeid instead.
        /// </summary>
        private static String nodeid = UserRight.GetNodeId();
        public String GetNodeType()
        {
            // Looks up the node type setting under a fixed key.
            String name = NodeConstantOption.GetConstantValue("88F4C1E8-1313-4B3E-B36E-817A1009D9BC");

            return name;
        }

        /// <summary>
        /// get sys node
        /// </summary>
        /// <param name="guikou">the sub node belong to</param>
        /// <param name="nodetype">the node type</param>
        /// <param name="dw">the parent node guidkou</param>
        public IList GetAllNode(String guikou, String nodetype, String dw, String treetype, String gktype)
        {
            IList nodes = null;

            // Trees are built only when the node's kind is neither 1 nor 2. For those two kinds,
            // and for a treetype other than 1 or 0, the result is null rather than an empty list.
            string nodenodetype = UserRight.GetNodeNodetype();
            string nodeid = UserRight.GetNodeId();
            Unit unit = new Unit();
            NewOrgTreeLoadPara objpara = new NewOrgTreeLoadPara();


            if (nodenodetype == "1")
            {
            }
            else if (nodenodetype == "2")
            {
            }
            else
            {
                if (treetype == "1")
                {
                    NewOrgTreeDAO objtreedao = new NewOrgTreeDAO();
                    // Grouped tree: Isvirtual is passed as 0 and groupid as empty, and dw becomes
                    // the parent unit code.
                    nodes = objtreedao.GetSubNode(gktype, nodetype, guikou, dw, "0", nodeid, "", objpara);
                }
                else if (treetype == "0")
                {
                    NewDWTreeDAO objtreedao = new NewDWTreeDAO();
                    nodes = objtreedao.GetSubNode(nodetype, nodeid, "", dw, objpara);
                }
            }

            return nodes;
        }


        public class NewOrgTreeDAO
        {
            public IList GetSubNode(string GKType, string NodeType, string GuiKou, string DwDmCode, string Isvirtual, string nodeid, string groupid, NewOrgTreeLoadPara objpara)
            {
                IList list = new ArrayList();
                // NodeType names the level being expanded: Root or empty for the top, GK for units
                // under a group, DW for units under a unit, and DW_V for the virtual variant. Any
                // other value yields an empty list.
                switch (NodeType)
                {
                    case "Root":
                    case "":
                        list = GetRoot(GKType, nodeid, groupid, objpara);
                        break;

                    case "GK":
                        list = GetGKSub(GKType, GuiKou, nodeid, groupid, Isvirtual, objpara);
                        break;

                    case "DW":
                        list = GetDW(GKType, GuiKou, DwDmCode, nodeid, groupid, Isvirtual, objpara);
                        break;

                    case "DW_V":
                        list = GetDW_V(GKType, GuiKou, DwDmCode, nodeid, groupid, Isvirtual, objpara);
                        break;

                }
                return list;
            }



            private NewOrgTree GetTreeNodeInfo(string nodetype, string guikou, string nodeid, string groupid, DataRow dr)
            {
                NewOrgTree ret = new NewOrgTree();
                ret.NodeType = nodetype;
                // The row must have dmcpt, dmcod, dmlevcod, InpAbr, inpFrq, titlevalue and
                // haschild columns; line breaks are removed from the caption.
                ret.DmCpt = string.Concat(dr["dmcpt"]);
                ret.DmCpt = ret.DmCpt.Replace("\r\n", "");
                ret.DmCod = string.Concat(dr["dmcod"]);
                ret.GuiKou = (nodetype == "GK") ? ret.DmCod : guikou; //如果为顶级，则取目录
                ret.DmLevCod = string.Concat(dr["dmlevcod"]);
                ret.InpAbr = string.Concat(dr["InpAbr"]);
                ret.InpFrq = string.Concat(dr["inpFrq"]);
                ret.titlevalue = string.Concat(dr["titlevalue"]);
                // HasChildren is false only when haschild reads exactly 0; a null or DBNull value
                // reads as empty and counts as having children.
                ret.HasChildren = (string.Concat(dr["haschild"]) == "0") ? false : true;


                return ret;

            }




            private IList GetRoot(string gktype, string nodeid, string groupid, NewOrgTreeLoadPara objpara)
            {
                IList list = new ArrayList();

                Unit unit = new Unit();
                DataTable dt = null;
                string checkright = "1";
                // gk2 and gk3 pick their own group lists, and gk1 and empty share one. Any other
                // gktype leaves dt null and returns an empty list.
                switch (gktype)
                {
                    case "gk2":
                        dt = unit.GetDanWeiGuiKou2(nodeid, groupid, checkright, objpara);
                        break;
                    case "gk3":
                        dt = unit.GetDanWeiGuiKou3(nodeid, groupid, checkright, objpara);
                        break;
                    case "gk1":
                    case "":
                        dt = unit.GetDanWeiGuiKou1(nodeid, groupid, checkright, objpara);
                        break;
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Every root row becomes a GK node, so GetTreeNodeInfo uses the row's own
                        // code as GuiKou.
                        NewOrgTree one = this.GetTreeNodeInfo("GK", "", nodeid, groupid, dr);
                        list.Add(one);
                    }

                }
                return list;
            }



            private IList GetGKSub(string gktype, string guikou, string nodeid, string groupid, string Isvirtual, NewOrgTreeLoadPara objpara)
            {
                IList list = new ArrayList();

                Unit unit = new Unit();
                DataTable dt = null;
                string dwkey = "";
                string checkright = "1";
                // dwkey names the row column that holds each row's node type; when it stays empty
                // (gk1, not virtual), every row is taken as DW.
                switch (gktype)
                {
                    case "gk2":
                        dt = unit.GetDanWeiGuiKou2_Sub(guikou, nodeid, groupid, checkright, objpara);
                        dwkey = "nodetype";
                        break;
                    case "gk3":
                        dt = unit.GetDanWeiGuiKou3_Sub(guikou, nodeid, groupid, checkright, objpara);
                        dwkey = "nodetype";
                        break;
                    case "gk1":
                    case "":
                        if (Isvirtual == "1")
                        {
                            dwkey = "dwtype";
                            dt = unit.GetGuiKou1DanWei_V(guikou, nodeid, groupid, checkright, objpara);
                        }
                        else
                            dt = unit.GetGuiKou1DanWei(guikou, nodeid, groupid, checkright, objpara);
                        break;
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string nodetype = (dwkey == "") ? "DW" : string.Concat(dr[dwkey]);//默认都为管理单位
                        // Rows whose type is not DW are left out of this level.
                        if (nodetype == "DW")
                        {
                            NewOrgTree one = this.GetTreeNodeInfo(nodetype, guikou, nodeid, groupid, dr);
                            list.Add(one);
                        }

                    }

                }
                return list;
            }


            private IList GetDW(string gktype, string guikou, string dwdmcod, string nodeid, string groupid, string Isvirtual, NewOrgTreeLoadPara objpara)
            {
                IList list = new ArrayList();

                Unit unit = new Unit();
                DataTable dt = null;
                string checkright = "1";
                switch (gktype)
                {
                    case "gk2":
                        dt = unit.GetGuiKou2DanWei(dwdmcod, guikou, nodeid, groupid, checkright, objpara);
                        break;
                    case "gk3":
                        dt = unit.GetGuiKou3DanWei(dwdmcod, guikou, nodeid, groupid, checkright, objpara);
                        break;
                    case "gk1":
                    case "":
                        // For gk1 and empty, both dwdmcod and guikou are passed to
                        // GetGuiKou1DanWei; an unknown gktype gives an empty list.
                        dt = unit.GetGuiKou1DanWei(dwdmcod, guikou, nodeid, groupid, checkright, objpara);
                        break;
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        NewOrgTree one = this.GetTreeNodeInfo("DW", guikou, nodeid, groupid, dr);
                        list.Add(one);
                    }

                }

                return list;
            }


            private IList GetDW_V(string gktype, string guikou, string dwdmcod, string nodeid, string groupid, string Isvirtual, NewOrgTreeLoadPara objpara)
            {
                IList list = new ArrayList();

                Unit unit = new Unit();
                DataTable dt = null;
                string checkright = "1";
                // Only gk1 has a virtual level; other types return an empty list.
                if (gktype == "gk1")
                {
                    dt = unit.GetGuiKou1DanWei_V(guikou, nodeid, groupid, checkright, objpara);
                }


                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Unlike GetGKSub, every row is kept here, and its dwtype value becomes
                        // the node type as it stands.
                        string nodetype = string.Concat(dr["dwtype"]);
                        NewOrgTree one = this.GetTreeNodeInfo(nodetype, guikou, nodeid, groupid, dr);
                        list.Add(one);
                    }

                }

                return list;
            }


        }

        public class NewDWTreeDAO
        {
            /// <summary>
            /// Tree without groups: Root or empty gives the top units, DW gives the children of
            /// DwDmCode, and other values give an empty list.
            /// </summary>
            public IList GetSubNode(string NodeType, string nodeid, string groupid, string DwDmCode, NewOrgTreeLoadPara objpara)
            {
                IList list = new ArrayList();
                switch (NodeType)
                {
                    case "Root":
                    case "":
                        list = GetRoot(nodeid, groupid, objpara);
                        break;
                    case "DW":
                        list = GetDW(DwDmCode, nodeid, groupid, objpara);
                        break;

                }
                return list;
            }



            private NewOrgTree GetTreeNodeInfo(NewOrgTreeLoadPara objpara, string nodeid, string groupid, DataRow dr)
            {


                NewOrgTree ret = new NewOrgTree();


                // Every node here is DW with an empty GuiKou; the required columns and the
                // haschild rule match NewOrgTreeDAO.GetTreeNodeInfo.
                ret.NodeType = "DW";
                ret.GuiKou = "";
                ret.DmCpt = string.Concat(dr["dmcpt"]);
                ret.DmCpt = ret.DmCpt.Replace("\r\n", "");
                ret.DmCod = string.Concat(dr["dmcod"]);
                ret.DmLevCod = string.Concat(dr["dmlevcod"]);
                ret.InpAbr = string.Concat(dr["InpAbr"]);
                ret.InpFrq = string.Concat(dr["inpFrq"]);
                ret.titlevalue = string.Concat(dr["titlevalue"]);
                ret.HasChildren = (string.Concat(dr["haschild"]) == "0") ? false : true;


                return ret;
            }

            /// <summary>
            /// 获取根节点【以“非独立管理单位”为Root节点 将单位分为：独立管理单位和非独立管理单位】
            /// </summary>

            private IList GetRoot(string nodeid, string groupid, NewOrgTreeLoadPara objpara)
            {
                IList list = new ArrayList();

                Unit unit = new Unit();
                string checkright = "1";
                DataTable dt = unit.GetNoGuiKouDanWei(nodeid, groupid, checkright, objpara);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        NewOrgTree one = this.GetTreeNodeInfo(objpara, nodeid, groupid, dr);
                        list.Add(one);
                    }

                }

                return list;
            }


            private IList GetDW(string DwDmCode, string nodeid, string groupid, NewOrgTreeLoadPara objpara)
            {
                IList list = new ArrayList();

                Unit unit = new Unit();
                DataTable dt = null;
                string checkright = "1";
                dt = unit.GetNoGuiKouSubDanWei(DwDmCode, nodeid, groupid, checkright, objpara);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        NewOrgTree one = this.GetTreeNodeInfo(objpara, nodeid, groupid, dr);
                        list.Add(one);
                    }

                }

                return list;
            }





        }






        /// <summary>
        /// OrgTree 维护
        /// </summary>
        public class NewOrgTree
        {
            /// <summary>
            /// Holds one tree item. InpFrq is kept as text and parsed by GetNewPreUnits and
            /// GetNewNextUnits. DmParentLev is never assigned by the builders in this file, so it
            /// stays empty.
            /// </summary>
            private string nodeType = "";
            private string guiKou = "";
            private string dmCod = "";
            private string dmLevCod = "";
            private string dmCpt = "";
            private bool hasChildren;
            private string dmparentlev = "";
            private string inpAbr = "";
            private string inpFrq;
            private string title;

            public NewOrgTree()
            {

            }

            public string NodeType
            {
                get { return this.nodeType; }
                set { this.nodeType = value; }
            }

            public string GuiKou
            {
                get { return this.guiKou; }
                set { this.guiKou = value; }
            }

            public string DmCod
            {
                get { return this.dmCod; }
                set { this.dmCod = value; }
            }

            public string DmLevCod
            {
                get { return this.dmLevCod; }
                set { this.dmLevCod = value; }
            }

            public string DmCpt
            {
                get { return this.dmCpt; }
                set { this.dmCpt = value; }
            }

            public bool HasChildren
            {
                get { return this.hasChildren; }
                set { this.hasChildren = value; }
            }

            public string DmParentLev
            {
                get { return this.dmparentlev; }
                set { this.dmparentlev = value; }
            }

            public string InpAbr
            {
                get { return this.inpAbr; }
                set { this.inpAbr = value; }
            }

            public string InpFrq
            {
                get { return this.inpFrq; }
                set { this.inpFrq = value; }
            }
            /// <summary>
            /// titlevalue reads and writes the title field.
            /// </summary>
            public string titlevalue
            {
                get { return this.title; }
                set { this.title = value; }
            }
        }
    }
}
