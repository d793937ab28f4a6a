/*
 * Builds T-SQL text for a tree of units grouped under codes and runs one query per request,
 * putting the resulting DataTable into the view context. JB02 codes reach units through the
 * b01_jb02_r link table, jb04 codes through B01.BJXB0121 and jb05 codes through B01.BJXB0131.
 * Execute reads request values, doubles quotes in two of them, and goes through the five-argument
 * getAll_GK1 to the four-argument GetGuiKou1DanWei_Sql before getTableBySql runs the text. The
 * getSqlString and getAll_GKn dispatchers pick a builder by code or node type and set the shared
 * forward field. Builders left-join a per-parent child count to derive haschild, and several
 * splice in UserRight rights SQL.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using System.Data;
using System.Web;
using SolraDex.GBXXGL.Web.Controller;
using SolraDex.GBXXGL.Data;
using NVelocity.Exception;
using SolraDex.Security;

namespace SolraDex.GBXXGL.Web.DW2Order
{
    /// <summary>
    /// Controller action for one grid request. Besides Execute it exposes public builders that
    /// return SQL text without running it; getTableBySql is the only member that executes anything.
    /// </summary>
    public class GridAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Forward name written by the three-argument getAll_GK1, getAll_GK2 and getAll_GK3: "Root"
        /// for the GuiKou level and "Unit" for GuiKou2 and Unit. It starts as "success" and is left
        /// unchanged when the node type matches none of those cases.
        /// </summary>
        private string forward = "success";

        public GridAction()
        {
        }

        /// <summary>
        /// Gathers parameters through WebCommon.GetContextValue, builds the unit-list SQL, runs it
        /// and stores the rows in form.Ctx. It returns the same mapping whether the query succeeds,
        /// returns no rows or fails.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Convert.ToString turns a missing session entry into an empty string rather than
            // null.
            string strNodeId = Convert.ToString(HttpContext.Current.Session["NODE_ID"]);//当前用户id
            string doType = WebCommon.GetContextValue(request, form, "doType");//当前标识：getAllData/getChildData/getChildDatatoEdit/getDataBySearchFilter/
            string strGKCode = WebCommon.GetContextValue(request, form, "GKCode");//归口代码
            string strNodeType = WebCommon.GetContextValue(request, form, "nodeType");//节点类型 GuiKou\GuiKou2\Unit
            string strGuiKou = WebCommon.GetContextValue(request, form, "GuiKou");//归口代码
            string strUnitCod = WebCommon.GetContextValue(request, form, "UnitCod");//单位区域代码
            string isEdit = WebCommon.GetContextValue(request, form, "isEdit");//是否为修改界面进入
            string isShangMingCe = WebCommon.GetContextValue(request, form, "isShangMingCe");
            string strGroupID = WebCommon.GetContextValue(request, form, "groupid");//组织id
            string strGKType = WebCommon.GetContextValue(request, form, "gktype");//归口类型
            string strNodeId1 = WebCommon.GetContextValue(request, form, "nodeid");
            string strDmCod = WebCommon.GetContextValue(request, form, "dmcod");
            // GuiKou and dmcod are pasted into quoted SQL literals further down, so they pass
            // through EscapeSqlValue first; isEdit and isShangMingCe are only compared with "1",
            // and this getAll_GK1 overload does not use nodeType. Its arguments reach
            // GetGuiKou1DanWei_Sql(dwdmcod, guikou, ...) by position, so the GuiKou value becomes
            // the parent unit whose children are listed and the dmcod value becomes the code used
            // in the child count.
            string strSql = getAll_GK1(isEdit, isShangMingCe, strNodeType, EscapeSqlValue(strGuiKou), EscapeSqlValue(strDmCod));
            // getTableBySql returns null rather than an empty table when execution throws, so
            // "dtData" can hold null.
            System.Data.DataTable dt = getTableBySql(strSql);
            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("dtData", dt);
            // The local variable hides the forward field, so the mapping is always looked up as
            // "success", whatever the getAll_GKn dispatchers may have written to the field.
            ActionForward forward = mapping.FindForward("success");
            return forward;
        }

        /// <summary>
        /// 转义sql字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles every single quote so the value can sit inside a '...' literal; for example,
            // a'b becomes a''b. A null input stays null, and string concatenation in the builders
            // then inserts it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        //根据归口代码获取sql
        public string getSqlString(string isEdit, string isShangMingCe, string strGKCode, string strNodeType, string strGuiKou, string strUnitCod)
        {
            string strSql = "";
            // "JB02" goes to the edit-aware five-argument getAll_GK1, while "JB04" and "JB05" go
            // to getAll_GK2 and getAll_GK3, which also set the forward field. Any other code,
            // including null, matches no case and returns the empty string set above.
            switch (strGKCode)
            {
                case "JB02":
                    strSql = getAll_GK1(isEdit, isShangMingCe, strNodeType, strGuiKou, strUnitCod);
                    break;
                case "JB04":
                    strSql = getAll_GK2(strNodeType, strGuiKou, strUnitCod);
                    break;
                case "JB05":
                    strSql = getAll_GK3(strNodeType, strGuiKou, strUnitCod);
                    break;
            }
            return strSql;
        }

        /// <summary>
        /// Same dispatch as the six-argument overload, except that JB02 goes to the three-argument
        /// getAll_GK1. That version picks its builder by node type, so every recognized code here
        /// also updates the forward field.
        /// </summary>
        public string getSqlString(string strGKCode, string strNodeType, string strGuiKou, string strUnitCod)
        {
            string strSql = "";
            switch (strGKCode)
            {
                case "JB02":
                    strSql = getAll_GK1(strNodeType, strGuiKou, strUnitCod);
                    break;
                case "JB04":
                    strSql = getAll_GK2(strNodeType, strGuiKou, strUnitCod);
                    break;
                case "JB05":
                    strSql = getAll_GK3(strNodeType, strGuiKou, strUnitCod);
                    break;
            }
            return strSql;
        }

        /// <summary>
        /// Passes the text to the static DataSource.ExecuteQuery. The DataTable created first is
        /// replaced by the query result on success; any exception is caught and the method returns
        /// null instead, so callers must test for null rather than catch.
        /// </summary>
        public System.Data.DataTable getTableBySql(string strSql)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                dt = DataSource.ExecuteQuery(strSql);
            }
            catch (Exception e)
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// 获取归口
        /// </summary>
        /// <param name="strGKField"></param>
        /// <param name="strGuikouCod"></param>
        /// <returns></returns>
        public string getUnitListinGuikou(string strGKField, string strOrderField, string strGuikouCod)
        {
            string strSqlCode = "";
            // The "BJXB0114" case finds membership through the b01_JB02_R link table and fills {0}
            // with string.Format. Any other field name is treated as a B01 column that holds the
            // code, and it is spliced into the SQL unquoted as an identifier, as strOrderField is.
            if (strGKField == "BJXB0114")
            {
                // Keeps units at hierarchy level 0 or 1 that are linked to the code, drops units
                // whose parent is also linked to it, and orders by zb02.inpfrq, using 9999 for
                // units without a zb02 row so they sort last. Subtracting 1 from row_number()
                // renumbers the order from 0: stored values 5, missing and 2 come out as 2→0, 5→1
                // and 9999→2.
                strSqlCode = @"select guikou,b00 as dmcod,b0101 as dmcpt,row_number() over ( order by inpfrq )-1 as inpfrq from (select  b.dmcpt as guikou
	                    ,a.b00 ,a.b0101 ,isnull(z.inpfrq,9999) as inpfrq 
                        from b01 a  
                        left join b01_JB02_R br on br.b00=a.b00 
                        left JOIN JB02 b ON br.dmcod=b.dmcod and br.nodeid=b.nodeid
                        left join zb02 z on z.dmcod=a.b00
	                    left join zb02_hiber h on h.dmcod=a.b00 
                        where br.dmcod='{0}' and (dmparentlev=0 or dmparentlev=1) 
	                    and h.dmparentcod not in (select b00 from b01_jb02_r where dmcod ='{0}') ) t order by inpfrq";
                // string.Format places strGuikouCod in both {0} slots: the link filter and the
                // parent-exclusion subquery.
                strSqlCode = string.Format(strSqlCode, strGuikouCod);
            }
            else
            {
                // Same result shape for a code held directly in the B01 column strGKField. The
                // unit is joined to JB02 on that column, ordered by strOrderField with '999' when
                // it is null, and units whose parent carries the same code are excluded. Both
                // field arguments must be valid column names because they are inserted without
                // quotes.
                strSqlCode = @"select guikou,b00 as dmcod,b0101 as dmcpt,row_number() over ( order by inpfrq )-1 as inpfrq from (select  b.dmcpt as guikou
	                        ,a.b00,a.b0101,isnull(" + strOrderField + @",'999') as inpfrq 
                        from b01 a  
	                        left JOIN JB02 b ON a." + strGKField + @"=b.Dmcod 
	                        left join zb02_hiber h on h.dmcod=a.b00 
                        where " + strGKField + @" ='" + strGuikouCod + @"' and (dmparentlev=0 or dmparentlev=1) 
	                        and dmparentcod not in (select b00 from b01 where " + strGKField + @" ='" + strGuikouCod + @"') ) t order by inpfrq";
            }
            return strSqlCode;
        }

        /// <summary>
        /// 归口1列表
        /// </summary>
        /// <returns></returns>
        public string getAll_GK1(string isEdit, string isShangMingCe, string nodetype, string guikou, string unitcod)
        {
            string strSqlCode = "";
            // Ignores nodetype and always builds the edit-aware child-unit list, leaving the
            // forward field untouched. The arguments fill GetGuiKou1DanWei_Sql(dwdmcod, guikou,
            // isEdit, isShangMingCe) by position, so guikou here becomes the parent unit code and
            // unitcod becomes the code used in the child count.
            strSqlCode = GetGuiKou1DanWei_Sql(guikou, unitcod, isEdit, isShangMingCe);
            return strSqlCode;
        }


        /// <summary>
        /// 归口1列表
        /// </summary>
        /// <returns></returns>
        public string getAll_GK1(string nodetype, string guikou, string unitcod)
        {
            string strSqlCode = "";
            // GuiKou lists the root codes, GuiKou2 the units under one code, and Unit the child
            // units of one unit, and the matching forward name is recorded. Any other node type,
            // including null, leaves the SQL empty and forward unchanged.
            switch (nodetype)
            {
                case "GuiKou":
                    strSqlCode = GetGuiKou_GK1();
                    forward = "Root";
                    break;
                case "GuiKou2":
                    strSqlCode = GetGuiKou2_GK1(guikou);
                    forward = "Unit";
                    break;
                case "Unit":
                    strSqlCode = GetUnit_GK1(guikou, unitcod);
                    forward = "Unit";
                    break;
            }
            return strSqlCode;
        }

        /// <summary>
        /// 二级归口中没孩子的归口直接获取单位
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou_GK1(string isEdit, string GKValue)
        {
            string strSqlCode = "";
            // Lists the JB02 codes of the current system node whose ParentID equals GKValue.
            // ISNULL maps a missing ParentID to '', so passing "" for GKValue returns the
            // top-level codes. The LEFT JOIN keeps codes that have no units, and their haschild is
            // 0.
            string strnodeid = UserRight.GetNodeId();	//系统节点
            string UnitRight = UserRight.GetUnitRight();
            // UnitRight holds rights SQL returning b00 values, spliced in as a derived table. With
            // isEdit "1" the edit-rights text replaces it, so haschild is 1 only when at least one
            // editable unit at level 0 or 1 is linked to the code.
            if (isEdit == "1")
                UnitRight = UserRight.GetUnitEditRight();
            strSqlCode = "select distinct jb02.Dmcod,JB02.NodeID,jb02.DmCpt,JB02.DmLevCod,JB02.InpFrq  " +
                         ",(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild " +
                         "  from jb02 left join (select distinct br.dmcod as dmcod,count(*) as dwcount from b01 " +
                         "inner join (" + UnitRight + ") as ur on ur.b00=b01.b00 " +
                         "inner join zb02 on zb02.dmcod=b01.b00 " +
                         "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod inner join " +
                         "b01_jb02_r br on b01.b00=br.b00  and nodeid='" + strnodeid + "' " +
                         "where zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1 " +
                         "group by br.dmcod) as ct on ct.dmcod=jb02.dmcod " +
                         "where jb02.nodeid='" + strnodeid + "' AND ISNULL(dbo.JB02.ParentID,'')='" + GKValue + "' " +
                         "order by jb02.InpFrq";
            return strSqlCode;
        }

        /// <summary>
        /// 最开始的方法
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou_GK1()
        {
            string strSqlCode = "";
            // Unlike the overload above, there is no node, parent or rights filter, and the INNER
            // JOIN drops codes that have no linked unit at level 0 or 1. Every remaining row
            // therefore has dwcount of at least 1, so haschild is 1 for each code returned; for
            // example, three linked units give dwcount 3 and haschild 1.
            strSqlCode = "select distinct jb02.Dmcod,JB02.NodeID,jb02.DmCpt,JB02.DmLevCod,JB02.InpFrq  " +
                         ",(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild " +
                         "  from jb02 inner join (select distinct br.dmcod as dmcod,count(*) as dwcount from b01 " +
                         "inner join zb02 on zb02.dmcod=b01.b00 " +
                         "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod inner join " +
                         "b01_jb02_r br on b01.b00=br.b00 " +
                         "where zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1 " +
                         "group by br.dmcod) as ct on ct.dmcod=jb02.dmcod " +
                         "order by jb02.InpFrq";
            return strSqlCode;
        }

        #region 归口1左边的sql


        /// <summary>
        /// 归口1单位刷新获取单位sql
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="isEdit"></param>
        /// <param name="isShangMingCe"></param>
        /// <returns></returns>
         //1.归口1单位刷新获取单位sql
        public string GetGuiKou1DanWei_Sql(string guikou, string isEdit, string isShangMingCe)
        {
            // Lists the topmost units of one JB02 code for the current node: units linked to
            // guikou, visible under the chosen rights, at hierarchy level 0 or 1. A unit is
            // excluded when it has a hierarchy row whose parent is also linked to guikou and
            // inside the rights (the zut subquery).
            string strnodeid = UserRight.GetNodeId();	//系统节点
            string UnitRight = UserRight.GetUnitRight();
            string UnitEditRight = UserRight.GetUnitEditRight();
            // The rights query chosen here feeds both the listed units and the child count built
            // next, so haschild counts only children the same rights allow.
            if (isEdit == "1")
                UnitRight = UnitEditRight;
            // The child count receives the same isEdit and isShangMingCe values, so its rights and
            // BJXB0126 filtering match the outer list.
            string guikouChildren = GetStrGuiKou1DWChildren(guikou, isEdit, isShangMingCe);//设置了下级单位归口的单位
            string strWhere = "";
            // With isShangMingCe "1" only units whose BJXB0126 is 1 remain; a null BJXB0126 is
            // read as 0 and filtered out.
            if (isShangMingCe == "1")
            {
                strWhere = " and isnull(B01.BJXB0126,0)=1 ";
            }
            string strSqlCode = "";
            // Both branches return the same columns, including List_POINTID and PAD_POINTID from
            // the gk1 scheme-point row for this code, which are null when no such row exists.
            // Outside edit mode a second temp table, #tempEditright, is filled from the edit
            // rights, and canEdit is '1' only for units the LEFT JOIN finds there. Both temp
            // tables are dropped at the end of the batch.
            if (isEdit == "1")
            {
                // In edit mode the list already uses the edit rights, so canEdit is the constant
                // '1'. The rights query is materialized once into #tempUserright because the
                // statement reads it three times (ur, ur1, ur2). The table is created and dropped
                // inside this one string, so the whole text has to run as a single batch.
                strSqlCode = "select * into #tempUserright from (" + UnitRight + ") tempUserright; " +
                               "select distinct B01.B00 as dmcod " +
                               ",zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue" +
                               ",jb02.DmCpt AS guikouName " +//等于1的单位
                                          ",zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq" +
                                          ",bn.dmcod as guikou" +
                               ",(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
                               ",(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei" +
                               ",(case when b01.BJXB0104='3' then  1 " +
                               "when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
                               ",pr.List_POINTID,pr.PAD_POINTID" +
                               ",isnull(b01.BJXB0126,0) as shangmingce,'1' as canEdit " +
                               " FROM B01 " +
                               "inner join b01_jb02_r bn on b01.b00=bn.b00 " +
                               "and bn.Nodeid='" + strnodeid + "' and bn.dmcod='" + guikou + "' " +
                               "inner join zb02 on b01.b00=zb02.dmcod " +
                               "inner join zb02_hiber s on b01.b00=s.dmcod " +
                               "LEFT JOIN jb02  ON bn.dmcod = jb02.Dmcod " +
                               "inner join #tempUserright as ur on ur.b00=b01.b00 " +
                               "inner join (select distinct dmcod from zb02 " +
                               "where dmcod not in (select ZB02_Hiber.dmcod " +
                               "from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod " +
                               "and b1.Nodeid='" + strnodeid + "' " +
                           "and b1.dmcod='" + guikou + "' " +
                               "inner join #tempUserright as ur1 on ur1.b00=b1.b00 " +
                               "INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod " +
                               "and b2.Nodeid='" + strnodeid + "' " +
                               "and b2.dmcod='" + guikou + "' " +
                               "inner join #tempUserright  as ur2 on ur2.b00=b2.b00 " +
                               "))as zut on zut.dmcod=b01.b00 " +
                               "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
                               "left join s_scheme_point_b01_r pr on pr.b00=b01.b00 " +
                               "and pr.nodeid='" + strnodeid + "' " +
                               "and pr.gktype='gk1' and pr.gkdmcod='" + guikou + "' " +
                               "where ((s.dmparentlev='0') or (s.dmparentlev='1')) " + strWhere + " order by zb02.InpFrq ; drop table   #tempUserright; ";
            }
            else
            {
                //为什么要提成临时表变量，避免不知情人的修改增加操作难度
                strSqlCode = "select * into #tempUserright from (" + UnitRight + ") tempUserright; "
                    + "select * into #tempEditright from (" + UnitEditRight + ") tempEditright; "
                    + "select distinct B01.B00 as dmcod " +
                               ",zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue" +
                               ",jb02.DmCpt AS guikouName " +//等于1的单位
                                          ",zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq" +
                                          ",bn.dmcod as guikou" +
                               ",(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
                               ",(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei" +
                               ",(case when b01.BJXB0104='3' then  1 " +
                               "when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
                               ",pr.List_POINTID,pr.PAD_POINTID" +
                               ",isnull(b01.BJXB0126,0) as shangmingce," +
                               "(case when er.b00 is null then '0' else '1' end) as canEdit " +
                               " FROM B01 " +
                               "inner join b01_jb02_r bn on b01.b00=bn.b00 " +
                               "and bn.Nodeid='" + strnodeid + "' and bn.dmcod='" + guikou + "' " +
                               "inner join zb02 on b01.b00=zb02.dmcod " +
                               "LEFT JOIN jb02  ON bn.dmcod = jb02.Dmcod " +
                               "inner join zb02_hiber s on b01.b00=s.dmcod " +
                               "inner join #tempUserright as ur on ur.b00=b01.b00 " +
                               "inner join (select distinct dmcod from zb02 " +
                               "where dmcod not in (select ZB02_Hiber.dmcod " +
                               "from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod " +
                               "and b1.Nodeid='" + strnodeid + "' " +
                           "and b1.dmcod='" + guikou + "' " +
                               "inner join #tempUserright as ur1 on ur1.b00=b1.b00 " +
                               "INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod " +
                               "and b2.Nodeid='" + strnodeid + "' " +
                               "and b2.dmcod='" + guikou + "' " +
                               "inner join #tempUserright  as ur2 on ur2.b00=b2.b00 " +
                               "))as zut on zut.dmcod=b01.b00 " +
                               "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
                               "left join s_scheme_point_b01_r pr on pr.b00=b01.b00 " +
                               "and pr.nodeid='" + strnodeid + "' " +
                               "and pr.gktype='gk1' and pr.gkdmcod='" + guikou + "' " +
                               "left join #tempEditright er on er.b00=b01.b00 " +
                               "where ((s.dmparentlev='0') or (s.dmparentlev='1')) " + strWhere + " order by zb02.InpFrq ; " +
                               "drop table #tempUserright;  drop table #tempEditright; ";
            }
            return strSqlCode;
        }

        /// <summary>
        /// 归口1二级归口获取下一节点sql
        /// </summary>
        /// <param name="guikou"></param>
        /// <returns></returns>
        public string GetGuiKou2_GK1(string guikou)
        {
            string strSqlCode = "";
            // No node or rights filter here: the result is the units linked to guikou in
            // b01_jb02_r at level 0 or 1, minus those with a hierarchy row whose parent is also
            // linked to guikou, which leaves the top units of the code. Each row is tagged
            // nodetype 'Unit', the node type that getAll_GK1 maps to GetUnit_GK1.
            string guikouChildren = GetStrGuiKou1DWChildren(guikou);
            strSqlCode = "" +
            "  select distinct B01.B00 as dmcod " +
            "   ,zb02.dmAbr1 as dmcpt" +
            "  ,bn.dmcod as guikou" +
            "   ,zb02.Inpfrq" +
            " ,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) " +
            "as haschild" +
            " ,(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei" +
            " ,(case when b01.BJXB0104='3' then  1 " +
            "when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
            "  ,'Unit' as nodetype" +
            "    FROM B01 " +
            "inner join b01_jb02_r bn on b01.b00=bn.b00 " +
            " and bn.dmcod='" + guikou + "' " +
            "inner join zb02 on b01.b00=zb02.dmcod " +
            "inner join zb02_hiber s on b01.b00=s.dmcod " +
            "inner join (select distinct dmcod from zb02 " +
            "where dmcod not in (select ZB02_Hiber.dmcod " +
            "from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod " +
        "and b1.dmcod='" + guikou + "' " +
            "INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod " +
            "and b2.dmcod='" + guikou + "' " +
            "))as zut on zut.dmcod=b01.b00 " +
            "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
            "left join s_scheme_point_b01_r pr on pr.b00=b01.b00 " +
            " where ((s.dmparentlev='0') or (s.dmparentlev='1')) " +
            " " +
            " " +
            " order by zb02.InpFrq  ";
            return strSqlCode;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="guikou"></param>
        /// <returns></returns>
        private string GetStrGuiKou1DWChildren(string guikou)
        {
            string strSqlCode = "";
            // For each parent unit, counts the hierarchy rows whose child and parent are both
            // linked to guikou, across every node. Callers LEFT JOIN this on fdmcod and only test
            // for a nonzero count: a parent P with linked children C1 and C2 gives (P, 2) and
            // haschild 1, and a unit absent here gets ISNULL 0 and haschild 0.
            strSqlCode = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount " +
                   "FROM B01 " +
                   "inner join zb02 cz on cz.dmcod=b01.b00 " +
                   "inner join zb02_hiber cs on cs.dmcod=cz.dmcod " +
                   "inner join b01_jb02_r br on br.b00=cs.dmparentcod " +
                   "and br.dmcod='" + guikou + "' " +
                   "inner join b01_jb02_r cbr on cbr.b00=cs.dmcod " +
                   " and cbr.dmcod='" + guikou + "' " +
                   "group by cs.dmparentcod ";
            return strSqlCode;
        }

        /// <summary>
        /// Node-scoped form of the same count. Only child units inside the rights query are counted
        /// (edit rights when isEdit is "1"), both link rows must belong to the current node, and
        /// with isShangMingCe "1" only children whose BJXB0126 is 1 count. The filter text starts
        /// with "where" because the statement has no other WHERE, and it is placed before GROUP BY.
        /// </summary>
        private string GetStrGuiKou1DWChildren(string guikou,
            string isEdit, string isShangMingCe)
        {
            string strnodeid = UserRight.GetNodeId();	//系统节点
            string UnitRight = UserRight.GetUnitRight();
            if (isEdit == "1")
                UnitRight = UserRight.GetUnitEditRight();
            string strWhere = "";
            if (isShangMingCe == "1")
            {
                strWhere = " where isnull(B01.BJXB0126,0)=1 ";
            }
            string strSqlCode = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount " +
                   "FROM B01 " +
                   "inner join (" + UnitRight + ") as bur on bur.b00=b01.b00 " +
                   "inner join zb02 cz on cz.dmcod=b01.b00 " +
                   "inner join zb02_hiber cs on cs.dmcod=cz.dmcod " +
                   "inner join b01_jb02_r br on br.b00=cs.dmparentcod " +
                   "and br.dmcod='" + guikou + "' and br.nodeid='" + strnodeid + "' " +
                   "inner join b01_jb02_r cbr on cbr.b00=cs.dmcod " +
                   " and cbr.dmcod='" + guikou + "' and cbr.nodeid='" + strnodeid + "' " +
                   strWhere + "" +
                   "group by cs.dmparentcod ";

            return strSqlCode;
        }

        /// <summary>
        /// 归口1点击单位获取下一级单位列表
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="dwdmcod"></param>
        /// <returns></returns>
         //3.归口1点击单位获取下一级单位列表
        public string GetUnit_GK1(string guikou, string dwdmcod)
        {
            string strSqlCode = "";
            // haschild here still comes from the link-table count of GetStrGuiKou1DWChildren, even
            // though the listed units are chosen by the B01 column BJXB0114.
            string guikouChildren = GetStrGuiKou1DWChildren(guikou);
            // Lists the direct child units of dwdmcod within the code. Subquery t gives, for each
            // unit, the lowest dmparentlev among its ancestors that carry the same BJXB0114 code
            // and BJXB0199 = '1', and joining s on that level keeps only the nearest such
            // ancestor. If unit U has qualifying ancestors A at level 1 and B at level 2, t yields
            // 1, so U is listed under A and not under B.
            strSqlCode = "select distinct B01.B00 as dmcod " +
                "    ,zb02.dmAbr1 as dmcpt" +
                   ",zb02.dmcpt as titlevalue" +
                   ",b01.BJXB0114 as guikou" +
                   ",zb02.dmlevcod,zb02.InpAbr,b01.bjxb0133 as Inpfrq,\r\n" +
                    "(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                    "(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei,\r\n" +
                    "(case when b01.BJXB0104='3' then  1 \r\n" +
                    "when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
                   ",pr.pointID,isnull(b01.BJXB0126,0) as shangmingce" +
                   " FROM B01 " +
                   "inner join b01_node_r bn on b01.b00=bn.b00 " +
                   "inner join zb02 on b01.b00=zb02.dmcod " +
                   "inner join zb02_hiber s on b01.b00=s.dmcod " +
                   "inner join " +
                   "(" +
                   "select sz.dmcod,min(sz.dmparentlev) as lev " +
                   "from zb02_hiber sz " +
                   "inner join b01 b on b.b00=sz.dmcod and b.BJXB0114='" + guikou + "' " +
                   "inner join b01 sb on sb.b00=sz.dmparentcod and sb.BJXB0114='" + guikou + "' and sb.BJXB0199='1'\r\n" +
                   "group by sz.dmcod" +
                   ") as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev " +
                   "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
                   "left join s_scheme_point_b01_r pr on pr.b00=b01.b00" +
                   " where b01.BJXB0114='" + guikou + "' and s.dmparentcod='" + dwdmcod + "' " +
                   " order by inpfrq ";

            return strSqlCode;
        }

        /// <summary>
        /// 归口1点击单位修改界面时获取单位，并双击单位
        /// </summary>
        /// <returns></returns>
        //2归口1点击单位修改界面时获取单位，并双击单位 
        public string GetGuiKou1DanWei_Sql(string dwdmcod, string guikou, string isEdit, string isShangMingCe)
        {
            // This is the overload Execute reaches through the five-argument getAll_GK1. The query
            // lists units whose hierarchy row at their own lowest dmparentlev has dwdmcod as
            // parent. It is limited to units of the current node with BJXB0199 = '1' that fall
            // inside the rights query (edit rights when isEdit is "1"). For example, a unit with
            // parent rows at levels 1 and 3 is matched only through its level-1 parent.
            string strnodeid = UserRight.GetNodeId();	//系统节点
            string UnitRight = UserRight.GetUnitRight();
            string UnitEditRight = UserRight.GetUnitEditRight();
            //修改界面时进入
            if (isEdit == "1")
                UnitRight = UnitEditRight;
            string guikouChildren = GetStrGuiKou1DWChildren(guikou, isEdit, isShangMingCe);//设置了下级单位归口的单位
            // guikou only shapes the inline child count, which requires both ends of the hierarchy
            // row to be linked to this code in this node and counts only flagged units of the
            // node. It does not restrict which units are listed.
            string strWhere = "";
            //上名册界面进入
            if (isShangMingCe == "1")
            {
                // The filter is appended after the dwdmcod test in the WHERE clause, which is why
                // it needs its leading "and".
                strWhere = " and isnull(B01.BJXB0126,0)=1 ";
            }
            // #tempEditright holds the node's units with BJXB0199='1' that the user may edit and
            // drives canEdit through the LEFT JOIN. It is dropped at the end of the batch, after
            // the select that reads it.
            string strSqlCode = "" +
                "\r\n--临时表\r\nselect * into #tempEditright from \r\n" +
                "(" +
                "select distinct b01_node_r.b00 from b01_node_r " +
                "inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1'\r\n" +
                "inner join (" + UnitEditRight + ") as uer on uer.b00=b01_node_r.b00\r\n" +
                "where b01_node_r.nodeid='" + strnodeid + "'" +
                ") tempEditright;  \r\n" +
                "\r\n" +
                "select distinct B01.B00 as Dmcod  ," +
                "zb02.dmAbr1 as DmCpt,zb02.dmcpt as titlevalue,\r\n" +
                "--jb02.DmCpt AS guikouName ,\r\n" +
                "zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq AS Inpfrq,\r\n" +
                "--bn.dmcod as guikou,\r\n" +
                "(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
                "(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei,\r\n" +
                "(case when b01.BJXB0104='3' then  1 \r\n" +
                "when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei,\r\n" +
                "pr.List_POINTID,pr.PAD_POINTID,isnull(b01.BJXB0126,0) as shangmingce," +
                "(case when er.b00 is null then '0' else '1' end) as canEdit,\r\n" +
                "(select dmcpt from zb02 " +
                "where dmcod=(select top 1 dmparentcod from zb02_hiber where dmcod=b01.b00 and (dmparentlev=1 or dmparentlev=0))) as parentUnitName,\r\n" +
                "(select top 1 dmcpt from zb04 where dmcod=b01.b0131) as dwxz\r\n" +
                            "FROM B01 \r\n" +
                            "--inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + strnodeid + "'\r\n" +
                            "inner join zb02 on b01.b00=zb02.dmcod --LEFT JOIN jb02  ON bn.dmcod = jb02.Dmcod \r\n" +
                            "inner join zb02_hiber s on b01.b00=s.dmcod \r\n" +
                "inner join ( " +
                "select distinct b01_node_r.b00 from b01_node_r " +
                "inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1'\r\n" +
                "where b01_node_r.nodeid='" + strnodeid + "' " +
                ") as ur on ur.b00=b01.b00 \r\n" +
                "inner join (" + UnitRight + ") as vr on vr.b00=b01.b00 \r\n" +
                "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz \r\n" +
                            "--inner join b01_jb02_r b on b.b00=sz.dmcod and b.nodeid='" + strnodeid + "' \r\n" +
                            "--inner join  b01_jb02_r sb on sb.b00=sz.dmparentcod and b.nodeid='" + strnodeid + "' and sb.dmcod='112' and b.dmcod='112'  \r\n" +
                "inner join b01 on sz.DmCod = b01.b00 and b01.BJXB0199='1' group by sz.dmcod) as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev \r\n" +
                "\r\n" +
                "left join (select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount " +
                   "FROM B01 " +
                "inner join (" +
                "select distinct b01_node_r.b00 from b01_node_r " +
                "inner join b01 on b01.b00=b01_node_r.b00 " +
                "and b01.BJXB0199='1' where b01_node_r.nodeid='" + strnodeid + "'" +
                ") as bur on bur.b00=b01.b00 " +
                "inner join zb02 cz on cz.dmcod=b01.b00 " +
                   "inner join zb02_hiber cs on cs.dmcod=cz.dmcod " +
                   "inner join b01_jb02_r br on br.b00=cs.dmparentcod " +
                   "and br.dmcod='" + guikou + "' and br.nodeid='" + strnodeid + "' " +
                   "inner join b01_jb02_r cbr on cbr.b00=cs.dmcod " +
                   " and cbr.dmcod='" + guikou + "' and cbr.nodeid='" + strnodeid + "' " +
                   " group by cs.dmparentcod ) as ct on ct.fdmcod=b01.b00 \r\n" +
                "left join s_scheme_point_b01_r pr on pr.b00=b01.b00 " +
                "and pr.nodeid='" + strnodeid + "' " +
                "--and pr.gktype='gk1' and pr.gkdmcod='112' \r\n" +
                "left join #tempEditright er on er.b00=b01.b00 \r\n" +
                "where s.dmparentcod='" + dwdmcod + "' " + strWhere + " \r\n" +
                "order by zb02.InpFrq; \r\n" +
                "\r\n" +
                "--删除临时表\r\ndrop table #tempEditright; \r\n";
            // The text contains T-SQL comment lines starting with --, and each one runs to the
            // next \r\n. The node id and other values concatenated into those lines have no
            // effect, and the \r\n breaks must stay, or the joins that follow would become part of
            // a comment. parentUnitName takes the caption of one level-0 or level-1 parent chosen
            // by top 1, and dwxz takes the zb04 caption for b01.b0131.
            return strSqlCode;
        }

        /// <summary>
        /// 归口1修改界面调单位组织
        /// </summary>
        /// <param name="guikou"></param>
        /// <returns></returns>
        public string GetDanWei_Sql4DWPX(string dwdmcod, string guikou, string isEdit, string isShangMingCe)
        {
            // Lists the child units of dwdmcod for one code. Subquery t keeps, for each unit
            // linked to guikou in the current node, the lowest level among parents that are also
            // linked to guikou and flagged BJXB0199 = '1'; s must match that level with dwdmcod as
            // parent. bn filters only by node, so guikou and guikouName come from the unit's JB02
            // links in this node, and each distinct link yields its own row.
            string strnodeid = UserRight.GetNodeId();	//系统节点
            string UnitRight = UserRight.GetUnitRight();
            string UnitEditRight = UserRight.GetUnitEditRight();
            // Edit mode narrows the listed units to the edit rights, as the other edit-aware
            // builders do.
            if (isEdit == "1")
                UnitRight = UnitEditRight;
            string guikouChildren = GetStrGuiKou1DWChildren(guikou, isEdit, isShangMingCe);
            string strWhere = "";
            // With isShangMingCe "1" the filter joins the WHERE after the dwdmcod test, and the
            // child count in guikouChildren applies the same BJXB0126 rule.
            if (isShangMingCe == "1")
            {
                strWhere = " and isnull(B01.BJXB0126,0)=1 ";
            }
            string strSqlCode = "";
            // Edit mode uses the edit rights directly and marks every row canEdit '1' without a
            // temp table. Otherwise #tempEditright is filled from the edit rights, the LEFT JOIN
            // sets canEdit to '1' only for units found there, and the table is dropped at the end
            // of the same batch.
            if (isEdit == "1")
            {
                strSqlCode =
                " select distinct B01.B00 as Dmcod " +
                                           "  ,zb02.dmAbr1 as DmCpt" +
                  "  ,zb02.dmcpt as titlevalue" +
                                           "  ,jb02.DmCpt AS guikouName " +//等于1的单位
                                             "  ,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq as Inpfrq" +
                                             "  ,bn.dmcod as guikou" +
                                             "  ,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
                                             "  ,(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei" +
                                             "  ,(case when b01.BJXB0104='3' then  1 " +
                                             "when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
                                             "  ,pr.List_POINTID,pr.PAD_POINTID" +
                                             "  ,isnull(b01.BJXB0126,0) as shangmingce,'1' as canEdit " +
                                             "  FROM B01 " +
                                             "inner join b01_jb02_r bn on b01.b00=bn.b00 " +
                                             "and bn.Nodeid='" + strnodeid + "'" +
                                "inner join zb02 on b01.b00=zb02.dmcod " +
                                             "  LEFT JOIN jb02  ON bn.dmcod = jb02.Dmcod " +
                                             "inner join zb02_hiber s on b01.b00=s.dmcod " +
                                             "inner join (" + UnitRight + ") as ur on ur.b00=b01.b00 " +
                                             "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz " +
                                             "inner join b01_jb02_r b on b.b00=sz.dmcod and b.nodeid='" + strnodeid + "' " +
                                             "inner join  b01_jb02_r sb on sb.b00=sz.dmparentcod " +
                                             "and b.nodeid='" + strnodeid + "' and sb.dmcod='" + guikou + "' " +
                                             "and b.dmcod='" + guikou + "'  " +
                                             "inner join b01 on sb.b00 = b01.b00 and b01.BJXB0199='1' group by sz.dmcod) as t" +
                                             "  on s.dmcod=t.dmcod and s.dmparentlev=t.lev " +
                                             "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
                                             "left join s_scheme_point_b01_r pr on pr.b00=b01.b00 " +
                                             "and pr.nodeid='" + strnodeid + "' " +
                                             "and pr.gktype='gk1' and pr.gkdmcod='" + guikou + "' " +
                                             "  where s.dmparentcod='" + dwdmcod
                               + "' " + strWhere +
                                             "   order by zb02.InpFrq";
            }
            else
            {
                strSqlCode = "" +
                "select * into #tempEditright from (" + UnitEditRight + ") tempEditright; " +
                "select distinct B01.B00 as Dmcod " +
                               "  ,zb02.dmAbr1 as DmCpt" +
                               "  ,zb02.dmcpt as titlevalue" +
                               "  ,jb02.DmCpt AS guikouName " +//等于1的单位
                                  "  ,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq AS Inpfrq" +
                                  "  ,bn.dmcod as guikou" +
                                  "  ,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
                                  "  ,(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei" +
                                  "  ,(case when b01.BJXB0104='3' then  1 " +
                                  "when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
                                  "  ,pr.List_POINTID,pr.PAD_POINTID" +
                                  "  ,isnull(b01.BJXB0126,0) as shangmingce," +
                               "  (case when er.b00 is null then '0' else '1' end) as canEdit " +
                               "  FROM B01 " +
                               "inner join b01_jb02_r bn on b01.b00=bn.b00 " +
                               "and bn.Nodeid='" + strnodeid + "'" +
                               "inner join zb02 on b01.b00=zb02.dmcod " +
                               "  LEFT JOIN jb02  ON bn.dmcod = jb02.Dmcod " +
                               "inner join zb02_hiber s on b01.b00=s.dmcod " +
                               "inner join ( " + UnitRight + " ) as ur on ur.b00=b01.b00 " +
                               "inner join (select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz " +
                               "inner join b01_jb02_r b " +
                 "on b.b00=sz.dmcod and b.nodeid='" + strnodeid + "' " +
                               "inner join  b01_jb02_r sb on sb.b00=sz.dmparentcod " +
                               "and b.nodeid='" + strnodeid + "' and sb.dmcod='" + guikou + "' " +
                               "and b.dmcod='" + guikou + "'  " +
                               "inner join b01 on sb.b00 = b01.b00 and b01.BJXB0199='1' group by sz.dmcod) as t" +
                               "  on s.dmcod=t.dmcod and s.dmparentlev=t.lev " +
                               "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
                               "left join s_scheme_point_b01_r pr on pr.b00=b01.b00 " +
                               "and pr.nodeid='" + strnodeid + "' " +
                               "and pr.gktype='gk1' and pr.gkdmcod='" + guikou + "' " +
                               "left join #tempEditright er on er.b00=b01.b00 " +
                               "  where s.dmparentcod='" + dwdmcod + "' " + strWhere +
                               "  order by zb02.InpFrq; drop table #tempEditright; ";
               
            }
            return strSqlCode;
        }

        /// <summary>
        /// 归口1单位刷新用于删除虚拟机构后获取单位的SQL
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="nodeid"></param>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public string GetGuiKou1DanWei_V_Sql(string guikou, string nodeid, string groupid)
        {
            // Uses the nodeid argument rather than the session node, and applies no rights filter
            // to the listed units. The child count comes from GetStrGuiKou1DWChildrenNoB00V, so
            // children placed in a virtual group for this node and code do not make a unit
            // expandable.
            string guikouChildren = GetStrGuiKou1DWChildrenNoB00V(guikou, nodeid);
            // A group's inpfrq is the smallest zb02.inpfrq among its member units, so the final
            // ORDER BY InpFrq puts it where its earliest member would sit: members at 7 and 3 give
            // the group 3. A group with no member present in zb02 drops out of the inner join.
            string strSqlCode = "";
            // The first half lists the top units of the code at level 0 or 1, tagged 'DW', minus
            // units belonging to a B01Virtual group of this node and code; canEdit is '1' when the
            // edit-rights query contains the unit. The second half adds one row per group, tagged
            // 'DW_V', with haschild '1' and canEdit '0'. UNION matches columns by position,
            // fourteen in each half, so a column added to one half needs a matching one at the
            // same place in the other.
            strSqlCode = " select * from (select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,bn.dmcod as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.Inpfrq" +
                         ",(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
                         ",'DW' as dwtype" +
                         ",(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei" +
                         ",(case when b01.BJXB0104='3' then  1 when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
                         ",pr.pointID,isnull(b01.BJXB0126,0) as shangmingce,(case when er.b00 is null then '0' else '1' end) as canEdit" +
                         "  FROM B01 inner join b01_jb02_r bn on b01.b00=bn.b00 and bn.Nodeid='" + nodeid + "' and bn.dmcod='" + guikou + "'" +
                         "  inner join zb02 on b01.b00=zb02.dmcod  inner join zb02_hiber s on b01.b00=s.dmcod" +
                         "  inner join (select distinct dmcod from zb02 where dmcod not in (select ZB02_Hiber.dmcod from ZB02_Hiber INNER JOIN b01_jb02_r b1 ON b1.B00 = ZB02_Hiber.DmCod and b1.Nodeid='" + nodeid + "' and b1.dmcod='" + guikou + "' INNER JOIN b01_jb02_r b2 ON b2.B00 = ZB02_Hiber.DmParentCod and b2.Nodeid='" + nodeid + "' and b2.dmcod='" + guikou + "' ))as zut on zut.dmcod=b01.b00" +
                         "  left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00" +//筛选
                         "  left join s_scheme_point_b01_r pr on pr.b00=b01.b00" +
                         "  left join (" + UserRight.GetUnitEditRight() + ") as er on er.b00=b01.b00" +
                         "  where ((s.dmparentlev='0') or (s.dmparentlev='1'))  " +
                         " and  b01.b00 not in (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='" + nodeid + "'  and B01Virtual.jb02dmcod='" + guikou + "' )" +//组织中没有的单位剔除
                         " ) as  dw " +
                         " " +
                         "  union " +
                         "  select B01Virtual.b00v as dmcod ,[name] as dmcpt ,[name] as titlevalue," +
                         "jb02dmcod  as  guikou,'',[name] as inpabr,B01Virtual_inpfrq.inpfrq as inpfrq,'1' as haschild" +
                         ",'DW_V' as dwtype" +
                         ",0 as XvDanWei" +
                         ",0 as ErJiDanWei" +
                         ",'00000000-0000-0000-0000-000000000000' as pointID,'0' as shangmingce,'0' as canEdit " +
                         "   from B01Virtual " +
                         "inner join (select B01Virtual.b00v ,min(zb02.inpfrq) as inpfrq from B01Virtual " +
                         "inner join  B01Virtual_B00  on B01Virtual.b00v = B01Virtual_B00.b00v " +
                         "and B01Virtual.jb02dmcod='" + guikou + "' and B01Virtual.nodeid='" + nodeid + "' " +
                         "inner join zb02 on B01Virtual_B00.b00 = zb02.dmcod " +
                         " group by B01Virtual.b00v ) B01Virtual_inpfrq on B01Virtual.b00v = B01Virtual_inpfrq.b00v " +
                         " order by InpFrq "; 
            return strSqlCode;
        }

        /// <summary>
        /// 归口1单位刷新用于删除虚拟机构后获取的SQL
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        private string GetStrGuiKou1DWChildrenNoB00V(string guikou, string nodeid)
        {
            string strSqlCode = "";
            // Same per-parent count as GetStrGuiKou1DWChildren, but scoped to the given node and
            // leaving out child units that belong to a B01Virtual group of that node and code. If
            // every linked child of a parent has been moved into groups, the parent gets no row
            // and its haschild is 0.
            strSqlCode = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount" +
                         " FROM B01 inner join zb02 cz on cz.dmcod=b01.b00" +
                         " inner join zb02_hiber cs on cs.dmcod=cz.dmcod " +
                         "inner join b01_jb02_r br on br.b00=cs.dmparentcod and br.dmcod='" + guikou + "' and br.nodeid='" + nodeid + "' " +
                         "inner join b01_jb02_r cbr on cbr.b00=cs.dmcod" +
                         " and cbr.dmcod='" + guikou + "' and cbr.nodeid='" + nodeid + "'" +
                         " where b01.b00 not in " +
                         " (select b00 from B01Virtual_B00 inner join B01Virtual on B01Virtual_B00.b00v=B01Virtual.b00v and B01Virtual.nodeid='" + nodeid + "' and B01Virtual.jb02dmcod='" + guikou + "') " +
                         "group by cs.dmparentcod ";
            return strSqlCode;
        }

        #endregion

        /// <summary>
        /// 归口2列表SQL
        /// </summary>
        /// <returns></returns>
        public string getAll_GK2(string nodetype, string guikou, string unitcod)
        {
            string strSqlCode = "";
            // Same node-type dispatch as the three-argument getAll_GK1, applied to jb04 codes and
            // to units whose BJXB0121 holds the code. Any other node type returns an empty string
            // and leaves forward unchanged.
            switch (nodetype)
            {
                case "GuiKou":
                    strSqlCode = GetGuiKou_GK2();
                    forward = "Root";
                    break;
                case "GuiKou2":
                    strSqlCode = GetGuiKou2_GK2(guikou);
                    forward = "Unit";
                    break;
                case "Unit":
                    strSqlCode = GetUnit_GK2(guikou, unitcod);
                    forward = "Unit";
                    break;
            }
            return strSqlCode;
        }

        /// <summary>
        /// 从第一节点点击归口获得一下节点SQL
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou_GK2()
        {
            string strSqlCode = "";
            // Returns root jb04 codes, meaning those with a jb04_hiber row at level 0, that either
            // have their own units at hierarchy level 0 or 1 or have level-1 child codes with such
            // units. Both halves use inner joins, so each count is at least 1 and haschild is 1. A
            // code that qualifies both ways yields identical rows, which UNION merges into one.
            // XvDanWei carries jb04.gktype here, empty when null.
            strSqlCode = "select distinct jb04.dmcod as dmcod,jb04.dmAbr1 as dmcpt,jb04.dmcpt as titlevalue,jb04.dmcod as guikou,jb04.dmlevcod,jb04.InpAbr,jb04.inpfrq," +
                    "(case isnull(ct.jcount,0) when 0 then 0 else 1 end) as haschild," +
                    "isnull(jb04.gktype,'') as XvDanWei,0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID " +
                    "from jb04 " +
                    "inner join (" +
                    "select distinct b01.BJXB0121 as dmcod,count(*) as jcount from b01 " +
                    "inner join zb02 on zb02.dmcod=b01.b00 " +
                    "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod " +
                    "where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1) " +
                    " group by b01.BJXB0121 ) " +
                    "as ct on ct.dmcod=jb04.dmcod " +
                    "inner join jb04_hiber jh on jh.dmcod=jb04.dmcod and jh.dmparentlev=0 " +

                    "union " +

                    "select distinct jb04.dmcod as dmcod,jb04.dmAbr1 as dmcpt,jb04.dmcpt as titlevalue,jb04.dmcod as guikou,jb04.dmlevcod,jb04.InpAbr,jb04.inpfrq," +
                    "(case isnull(ct.jcount,0) when 0 then 0 else 1 end) as haschild," +
                    "isnull(jb04.gktype,'') as XvDanWei,0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID " +
                    "from jb04 " +
                    "inner join (" +
                    "select jb04_hiber.dmparentcod as dmcod,count(*) as jcount from jb04_hiber" +
                    " inner join jb04 on jb04.dmcod=jb04_hiber.dmcod and jb04_hiber.dmparentlev=1" +
                    " inner join b01 on b01.bjxb0121=jb04.dmcod " +
                    "inner join zb02 on zb02.dmcod=b01.b00 " +
                    "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod " +
                    "where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1) " +
                    " group by jb04_hiber.dmparentcod ) " +
                    "as ct on ct.dmcod=jb04.dmcod " +
                    "inner join jb04_hiber jh on jh.dmcod=jb04.dmcod and jh.dmparentlev=0 order by jb04.InpFrq";
            return strSqlCode;
        }

        /// <summary>
        /// 从第二节点点击归口获得一下节点SQL
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou2_GK2(string guikou)
        {
            string strSqlCode = "";
            string guikouChildren = GetStrGuiKou2DWChildren(guikou);
            // Returns two kinds of children of a jb04 code in one result, twelve columns each. The
            // first kind is child codes (level 1 under guikou) that hold level-0/1 units, tagged
            // 'GuiKou2'. The second is the top units whose BJXB0121 is guikou, tagged 'Unit' and
            // ordered by b01.bjxb0123. B00 is converted to nvarchar(36) and XvDanWei is built as
            // '1'/'0' text so both halves line up by type with jb04.dmcod and gktype.
            strSqlCode = " select distinct jb04.dmcod as dmcod,jb04.dmAbr1 as dmcpt,jb04.dmcpt as titlevalue,jb04.dmcod as guikou,jb04.dmlevcod,jb04.InpAbr,jb04.inpfrq," +
                    "(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild," +
                    "isnull(jb04.gktype,'') as XvDanWei," +
                    "0 as ErJiDanWei,'GuiKou2' as nodetype,'00000000-0000-0000-0000-000000000000' as pointID " +
                    "from jb04 " +
                    "inner join (" +
                    "select distinct b01.BJXB0121 as dmcod,count(*) as dwcount from b01 " +
                                 "inner join zb02 on zb02.dmcod=b01.b00 " +
                                 "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod " +
                                 "where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1) " +
                                 "group by b01.BJXB0121 " +
                                 ") as ct on ct.dmcod=jb04.dmcod " +
                                 "inner join jb04_hiber jh on jh.dmcod=jb04.dmcod and jh.dmparentlev=1" +
                                 " where jh.dmparentcod='" + guikou + "'" +
                                 " union" +
                                 " select distinct convert(nvarchar(36),B01.B00) as dmcod " +
                                 "  ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue" +
                                 "  ,b01.BJXB0121 as guikou" +
                                 "  ,zb02.dmlevcod,zb02.InpAbr,b01.bjxb0123 as Inpfrq" +
                                 "  ,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
                                 "  ,(case when b01.BJXB0162=1 then '1' else '0' end) as XvDanWei" +
                                 "  ,(case when b01.BJXB0104='3' then  1 " +
                                 "  when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
                                 "  ,'Unit' as nodetype,pr.pointID " +
                                 "  FROM B01 " +
                                 "inner join zb02 on b01.b00=zb02.dmcod " +
                                 "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                                 "inner join (" +
                                 "select distinct dmcod from zb02 where dmcod not in (" +
                                 "select ZB02_Hiber.dmcod from ZB02_Hiber " +
                                 "INNER JOIN b01 b1 ON b1.B00 = ZB02_Hiber.DmCod " +
                                 "and b1.bjxb0121='" + guikou + "'  " +
                                 "INNER JOIN b01 b2 ON b2.B00 = ZB02_Hiber.DmParentCod " +
                                 "and b2.bjxb0121='" + guikou + "'  " +
                                 ")" +
                                 ")" +
                                 "as zut on zut.dmcod=b01.b00 " +
                                 "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
                                 "left join s_scheme_point_b01_r pr on pr.b00=b01.b00" +
                                 " where b01.bjxb0121='" + guikou + "' and ((s.dmparentlev='0') or (s.dmparentlev='1'))  " +
                                 " order by InpFrq  ";
            return strSqlCode;
        }

        /// <summary>
        /// 获取下级归口为本归口的归口列表
        /// </summary>
        /// <param name="guikou"></param>
        /// <returns></returns>
        private string GetStrGuiKou2DWChildren(string guikou)
        {
            // For each parent unit, counts hierarchy rows whose child and parent both have
            // BJXB0121 equal to guikou. A parent with one such child gives subdwcount 1, and in
            // the callers' LEFT JOIN that becomes haschild 1.
            string strSqlCode = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount" +
                    " FROM B01 " +
                    " inner join zb02 cz on cz.dmcod=b01.b00" +
                    " inner join zb02_hiber cs on cs.dmcod=cz.dmcod " +
                    " inner join b01 br on br.b00=cs.dmparentcod and br.bjxb0121='" + guikou + "'" +
                    " where b01.bjxb0121='" + guikou + "' " +
                    " group by cs.dmparentcod ";
            return strSqlCode;
        }

        /// <summary>
        /// 从第三节点点击归口获得一下节点SQL
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="dwdmcod"></param>
        /// <returns></returns>
        public string GetUnit_GK2(string guikou, string dwdmcod)
        {
            string strSqlCode = "";
            string guikouChildren = GetStrGuiKou2DWChildren(guikou);
            // Lists the direct children of dwdmcod within the jb04 code, limited to the user's
            // unit rights. For each unit with BJXB0121 = guikou, t finds the lowest level among
            // its ancestors with the same code and BJXB0199 = '1'. Only the hierarchy row at that
            // level with parent dwdmcod matches, so a unit with no such ancestor is never listed.
            strSqlCode = " select distinct B01.B00 as dmcod " +
            ",zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue" +
            ",b01.bjxb0121 as guikou" +
            ",zb02.dmlevcod,zb02.InpAbr,b01.bjxb0123 as Inpfrq,\r\n" +
            "(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild,\r\n" +
            "(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei,\r\n" +
            "(case when b01.BJXB0104='3' then  1 " +
            " when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei,\r\n" +
            "pr.pointID\r\n" +
            "FROM B01 " +
            "inner join b01_node_r bn on b01.b00=bn.b00 " +
            "inner join zb02 on b01.b00=zb02.dmcod " +
            "inner join zb02_hiber s on b01.b00=s.dmcod " +
            "inner join (" + UserRight.GetUnitRight() + ") as ur on ur.b00=b01.b00 " +
            "inner join " +
            "(" +
            "select sz.dmcod,min(sz.dmparentlev) as lev from zb02_hiber sz " +
            "inner join b01 b on b.b00=sz.dmcod and b.bjxb0121='" + guikou + "' " +
            "inner join b01 sb on sb.b00=sz.dmparentcod and sb.bjxb0121='" + guikou + "' and sb.BJXB0199='1'\r\n" +
            "group by sz.dmcod" +
            ") as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev " +
            "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
            "left join s_scheme_point_b01_r pr on pr.b00=b01.b00 " +
            " where b01.bjxb0121='" + guikou + "' and s.dmparentcod='" + dwdmcod + "' " +
            " order by inpfrq ";

            return strSqlCode;
        }

        /// <summary>
        /// 归口3列表SQL
        /// </summary>
        /// <returns></returns>
        public string getAll_GK3(string nodetype, string guikou, string unitcod)
        {
            string strSqlCode = "";
            // Same dispatch for jb05 codes and units whose BJXB0131 holds the code; unmatched node
            // types return an empty string.
            switch (nodetype)
            {
                case "GuiKou":
                    strSqlCode = GetGuiKou_GK3();
                    forward = "Root";
                    break;
                case "GuiKou2":
                    strSqlCode = GetGuiKou2_GK3(guikou);
                    forward = "Unit";
                    break;
                case "Unit":
                    strSqlCode = GetUnit_GK3(guikou, unitcod);
                    forward = "Unit";
                    break;
            }
            return strSqlCode;
        }

        /// <summary>
        /// 从第一节点点击归口获得第二节点SQL
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou_GK3()
        {
            string strSqlCode = "";
            // Root jb05 codes, built like GetGuiKou_GK2 with BJXB0131 in place of BJXB0121.
            // haschild is 1 on every returned row because both halves inner join to a count of at
            // least one.
            strSqlCode = "select distinct jb05.dmcod as dmcod,jb05.dmAbr1 as dmcpt,jb05.dmcpt as titlevalue,jb05.dmcod as guikou,jb05.dmlevcod,jb05.InpAbr,jb05.inpfrq," +
                "(case isnull(ct.jcount,0) when 0 then 0 else 1 end) as haschild," +
                "isnull(jb05.gktype,'') as XvDanWei," +
                "0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID  " +
                "from jb05" +
                " inner join (" +
                "select distinct b01.BJXB0131 as dmcod,count(*) as jcount from b01 " +
                "inner join zb02 on zb02.dmcod=b01.b00 " +
                "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod " +
                "where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1) " +
                " group by b01.BJXB0131 ) " +
                "as ct on ct.dmcod=jb05.dmcod " +
                "inner join jb05_hiber jh on jh.dmcod=jb05.dmcod and jh.dmparentlev=0 " +

                "union " +

                "select distinct jb05.dmcod as dmcod,jb05.dmAbr1 as dmcpt,jb05.dmcpt as titlevalue,jb05.dmcod as guikou,jb05.dmlevcod,jb05.InpAbr,jb05.inpfrq," +
                "(case isnull(ct.jcount,0) when 0 then 0 else 1 end) as haschild," +
                "isnull(jb05.gktype,'') as XvDanWei,0 as ErJiDanWei,'00000000-0000-0000-0000-000000000000' as pointID  " +
                "from jb05 " +
                "inner join (" +
                "select jb05_hiber.dmparentcod as dmcod,count(*) as jcount from jb05_hiber" +
                " inner join jb05 on jb05.dmcod=jb05_hiber.dmcod and jb05_hiber.dmparentlev=1" +
                " inner join b01 on b01.bjxb0131=jb05.dmcod " +
                "inner join zb02 on zb02.dmcod=b01.b00 " +
                "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod " +
                "where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1) " +
                " group by jb05_hiber.dmparentcod ) " +
                "as ct on ct.dmcod=jb05.dmcod " +
                "inner join jb05_hiber jh on jh.dmcod=jb05.dmcod and jh.dmparentlev=0 order by jb05.InpFrq";
            return strSqlCode;
        }

        /// <summary>
        /// 从第二节点点击归口获得第三级节点SQL
        /// </summary>
        /// <returns></returns>
        public string GetGuiKou2_GK3(string guikou)
        {
            string guikouChildren = GetStrGuiKou3DWChildren(guikou);
            string strSqlCode = "";
            // Same two-part listing as GetGuiKou2_GK2, for jb05 codes and BJXB0131, with thirteen
            // columns in each half. Code rows show the full jb05.dmcpt as dmcpt and a constant
            // shangmingce '1'. Unit rows take b01.BJXB0126 without ISNULL, so it can be null
            // there, and they are ordered by b01.bjxb0133.
            strSqlCode = " select distinct jb05.dmcod as dmcod,jb05.dmcpt as dmcpt,jb05.dmcpt as titlevalue,jb05.dmcod as guikou,jb05.dmlevcod,jb05.InpAbr,jb05.inpfrq," +
                    "(case isnull(ct.dwcount,0) when 0 then 0 else 1 end) as haschild," +
                    "isnull(jb05.gktype,'') as XvDanWei," +
                    "0 as ErJiDanWei,'GuiKou2' as nodetype,'00000000-0000-0000-0000-000000000000' as pointID,'1' as shangmingce " +
                    "from jb05 " +
                    "inner join (" +
                    "select distinct b01.BJXB0131 as dmcod,count(*) as dwcount from b01 " +
                                 "inner join zb02 on zb02.dmcod=b01.b00 " +
                                 "inner join zb02_hiber on zb02_hiber.dmcod=zb02.dmcod " +
                                 "where (zb02_hiber.dmparentlev=0 or zb02_hiber.dmparentlev=1) group by b01.BJXB0131 " +
                                 ") as ct on ct.dmcod=jb05.dmcod " +
                                 "inner join jb05_hiber jh on jh.dmcod=jb05.dmcod and jh.dmparentlev=1" +
                                 " where jh.dmparentcod='" + guikou + "'" +
                                 " union" +
                                 " select distinct convert(nvarchar(36),B01.B00) as dmcod " +
                                 "  ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue" +
                                 "  ,b01.BJXB0131 as guikou" +
                                 "  ,zb02.dmlevcod,zb02.InpAbr,b01.bjxb0133 as Inpfrq" +
                                 "  ,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
                                 "  ,(case when b01.BJXB0162=1 then '1' else '0' end) as XvDanWei" +
                                 "  ,(case when b01.BJXB0104='3' then  1 " +
                                 "  when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
                                 "  ,'Unit' as nodetype,pr.pointID,b01.BJXB0126 as shangmingce " +
                                 "  FROM B01 " +
                                 "inner join zb02 on b01.b00=zb02.dmcod " +
                                 "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                                 "inner join (" +
                                 "select distinct dmcod from zb02 where dmcod not in (" +
                                 "select ZB02_Hiber.dmcod from ZB02_Hiber " +
                                 "INNER JOIN b01 b1 ON b1.B00 = ZB02_Hiber.DmCod " +
        "and b1.BJXB0131='" + guikou + "'  " +
                                 "INNER JOIN b01 b2 ON b2.B00 = ZB02_Hiber.DmParentCod " +
                                 "and b2.BJXB0131='" + guikou + "'  " +
                                 ")" +
                                 ")" +
                                 "as zut on zut.dmcod=b01.b00 " +
                                 "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
                                 "left join s_scheme_point_b01_r pr on pr.b00=b01.b00" +
                                 " where b01.BJXB0131='" + guikou + "' and ((s.dmparentlev='0') or (s.dmparentlev='1'))  " +
                                 " order by InpFrq; ";


            return strSqlCode;
        }

        /// <summary>
        /// 获取下级归口为本归口的归口列表
        /// </summary>
        /// <param name="guikou"></param>
        /// <returns></returns>
        private string GetStrGuiKou3DWChildren(string guikou)
        {
            // Per-parent child count for jb05 membership: both ends of the hierarchy row must have
            // BJXB0131 equal to guikou.
            string strSqlCode = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount" +
                    " FROM B01 " +
                    " inner join zb02 cz on cz.dmcod=b01.b00" +
                    " inner join zb02_hiber cs on cs.dmcod=cz.dmcod " +
                    " inner join b01 br on br.b00=cs.dmparentcod and br.bjxb0131='" + guikou + "' " +
                    " where b01.bjxb0131='" + guikou + "' " +
                    " group by cs.dmparentcod ";
            return strSqlCode;
        }

        /// <summary>
        /// 从第所有节点点击归口获得第三节点归口SQL
        /// </summary>
        /// <param name="guikou"></param>
        /// <param name="unitcod"></param>
        /// <returns></returns>
        public string GetUnit_GK3(string guikou, string unitcod)
        {
            string guikouChildren = GetStrGuiKou3DWChildren(guikou);
            string strSqlCode = "";
            // Applies the same nearest-ancestor rule as GetUnit_GK1 and GetUnit_GK2, using
            // BJXB0131, but without the rights join GetUnit_GK2 has; it adds shangmingce, reading
            // a null BJXB0126 as 0. A unit whose closest flagged ancestor with the same code sits
            // at level 2 is listed only when unitcod is that ancestor.
            strSqlCode = "  select distinct B01.B00 as dmcod " +
                         "   ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue" +
                         "   ,b01.bjxb0131 as guikou" +
                         "   ,zb02.dmlevcod,zb02.InpAbr,b01.bjxb0133 as Inpfrq" +
                         "   ,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild" +
                         "  ,(case when b01.BJXB0162=1 then 1 else 0 end) as XvDanWei" +
                         "  ,(case when b01.BJXB0104='3' then  1 " +
            "when b01.BJXB0104='2' then  1 else 0 end) as ErJiDanWei" +
            "  ,pr.pointID,isnull(b01.BJXB0126,0) as shangmingce" +
            " FROM B01 " +
            "inner join b01_node_r bn on b01.b00=bn.b00 " +
                         "inner join zb02 on b01.b00=zb02.dmcod " +
            "inner join zb02_hiber s on b01.b00=s.dmcod  " +
                         "inner join " +
                         "(" +
                         "select sz.dmcod,min(sz.dmparentlev) as lev " +
                         "from zb02_hiber sz " +
                         "inner join b01 b on b.b00=sz.dmcod and b.BJXB0131='" + guikou + "' " +
                         "inner join b01 sb on sb.b00=sz.dmparentcod and sb.BJXB0131='" + guikou + "' and sb.BJXB0199='1'\r\n" +
            "group by sz.dmcod" +
            ") as t on s.dmcod=t.dmcod and s.dmparentlev=t.lev " +
            "left join (" + guikouChildren + ") as ct on ct.fdmcod=b01.b00 " +
            "left join s_scheme_point_b01_r pr on pr.b00=b01.b00" +
                         " where b01.BJXB0131='" + guikou + "' and s.dmparentcod='" + unitcod + "' " +
                         " order by inpfrq ";
            return strSqlCode;
        }
    }
}
