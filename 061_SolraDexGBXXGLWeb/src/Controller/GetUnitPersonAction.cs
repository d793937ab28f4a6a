/*
 * Builds and runs the roster query for the unit, category or tree node clicked on the page, then
 * hands the rows and the table layout to the view. The base SELECT, column names, widths,
 * placements and default WHERE come from MingCeData.CreateSQL for the chosen roster type. That SQL
 * is split at its "Order by". The select part gets the user's unit and person right subqueries as
 * joins, plus a join or filter that depends on the node type and tree type. The order part is
 * appended last. When the query returns no rows, the names of the selected units or node are
 * looked up so the empty table can still show a heading.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;

using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Security.Cryptography;
namespace SolraDex.GBXXGL.Web.Controller
{
    //因为Action.cs中点击按钮后 调用他的Execute方法，
    //所以在这里 和.config中的GetUnitMember.do和 .jsp 对应起来，
    //完成了 刚才我们说了 一系列动作
    class GetUnitPersonAction : Action
    {
        public GetUnitPersonAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            //节点类型 GK=归口 DW=单位 Node=节点
            string noteType = WebCommon.GetContextValue(form, request, "noteType");

            //获取归口代码或组织机构代码
            string unitId = WebCommon.GetContextValue(form, request, "unitId");
            //明册类型
            string mcType = WebCommon.GetContextValue(form, request, "mcType");
            //分类代码
            string gbjb03 = WebCommon.GetContextValue(form, request, "gbjb03");

            //Title
            string title = WebCommon.GetContextValue(form, request, "title");

            //获取层级树类型 1=排序树 0=分类树 
            string treetype = WebCommon.GetContextValue(form, request, "treetype");
            //点之前选择的节点Nodeid;
            string clicknode = WebCommon.GetContextValue(form, request, "clicknode");
            // Every value taken from the request is put inside quoted SQL literals. This escaped
            // copy of the clicked node is used in each of them, in the placeholder, the joins and
            // the fallback lookup.
            string clicknodeSql = EscapeSql(clicknode);


            // Both rights are SQL text, not values. They are embedded below as the derived tables
            // bur (keyed by b00) and rp (keyed by a00).
            string personRight = UserRight.GetPersonRight();
            string unitRight = UserRight.GetUnitRight();
            string nodeId = UserRight.GetNodeId();

            // Splitting an empty string gives one empty element, and both loops below skip empty
            // elements. So a missing parameter adds nothing.
            string[] unitIds = unitId.Split(',');
            string[] gbjb03s = gbjb03.Split(',');

            string sql = "";
            string sqlwhere = "";
            string sqlJoin = "";
            string sqlOrder = "";
            string gbjb03Where = "";
            string gbjb03Join = "";

            #region 获取明册类别类型

            for (int k = 0; k < gbjb03s.Length; k++)
            {
                if (gbjb03s[k] != "")
                {
                    // Builds a quoted list. For example, gbjb03 "A,,B" becomes 'A','B'.
                    gbjb03Where = gbjb03Where == "" ? "'" + EscapeSql(gbjb03s[k]) + "'" : gbjb03Where + ",'" + EscapeSql(gbjb03s[k]) + "'";
                }
            }

            SolraDex.Report.Data.out_SQLInfo mcInfo = SolraDex.Report.Web.Controller.MingCeData.CreateSQL(mcType);//获取当前的明册类型 SQL
            string mcSql = mcInfo.strSQL;
            string ColumnsHeader = mcInfo.ColumnsName;
            int outputColumns = mcInfo.OutputColumns;
            string titleWidth = mcInfo.ColumnsWidth;
            string titlePlace = mcInfo.ColumnsPlace;
            // The roster type's own WHERE clause. When present, it replaces the default set below.
            sqlwhere = mcInfo.WhereSql;//明册类型的Where条件语句

            #endregion

            if (sqlwhere == "")
            {
                // Default filter, used only when the roster type supplies no WHERE clause. After
                // this line sqlwhere is never empty, so later conditions are appended with "and".
                sqlwhere = "where A01.BJXA0109=1 and ((A02.BJXA0202=0 and A02.A0255<>'0') or A02.BJXA0225=1) ";
            }

            /*初始化表格高度和宽度*/
            if (ColumnsHeader != "" && ColumnsHeader != null)
            {

                // The width and placement lists are split on commas. They are only published when
                // a column header list exists.
                string[] tableWidfh = titleWidth.Split(',');

                ArrayList columnswidth = new ArrayList();
                double dbWidth = 0.01;

                for (int i = 0; i < tableWidfh.Length; i++)
                {
                    columnswidth.Add(tableWidfh[i]);
                }

                string[] arrPlace = titlePlace.Split(',');

                // The constant 0.01 is put into the context as "db" alongside the width list.
                form.Ctx.Put("db", dbWidth);
                form.Ctx.Put("arrwidth", columnswidth);
                form.Ctx.Put("arrPlace", arrPlace);
            }

            //把明册SQL拆分为查询部分和排序部分
            string sqlSelect = "";
            sqlOrder = "";
            // IndexOf is case-sensitive, so only the exact text "Order by" splits the SQL. An
            // index of 0 is treated as no ORDER BY.
            int orderIndex = mcSql.IndexOf("Order by");
            if (orderIndex > 0)
            {
                sqlSelect = mcSql.Substring(0, orderIndex);
                sqlOrder = mcSql.Substring(orderIndex);
            }
            else
            {
                sqlSelect = mcSql;
            }

            // The roster SQL may contain the ${nodeid} placeholder. It is replaced with the
            // escaped clicked node ID.
            if (sqlSelect.IndexOf("${nodeid}") >= 0)
            {
                sqlSelect = sqlSelect.Replace("${nodeid}", clicknodeSql);
            }

            if (gbjb03Where != "")
            {
                // The alias ar1 introduced here is the one the category filter refers to further
                // down.
                gbjb03Join = " inner join a01_jb03_r ar1 on ar1.a00=a01.a00 ";
            }

            //添加单位权限和人员权限
            sqlSelect = sqlSelect + "inner join (" + unitRight + ") as bur on bur.b00=a02_function.a0201b inner join (" + personRight + ") as rp on rp.a00 = a01.a00 " + gbjb03Join;

            // The ORDER BY tail is kept aside so that every join and filter added below lands
            // before it in the final statement.
            string orderby = sqlOrder;
            string guikouDmcods = "";

            //获取归口代码或组织机构列表
            for (int i = 0; i < unitIds.Length; i++)
            {
                if (unitIds[i] != "")
                {
                    // Each ID is quoted and followed by a comma. The trailing comma is trimmed
                    // next, e.g. "U1,U2" becomes 'U1','U2'.
                    guikouDmcods = guikouDmcods + "'" + EscapeSql(unitIds[i]) + "',";
                }
            }

            if (guikouDmcods != "")
            {
                guikouDmcods = guikouDmcods.Substring(0, guikouDmcods.Length - 1);
                // unitId now holds the quoted list, so the fallback lookups below can use it
                // directly inside in(...).
                unitId = guikouDmcods;
                if (noteType == "GK")
                {
                    // For a GK node, people are limited to units mapped to the given category
                    // codes under the clicked node. The join also exposes jb02.inpfrq as jorder.
                    sqlJoin = sqlJoin + " inner join (select b00,jb02.inpfrq as jorder from b01_jb02_r bjr inner join jb02 on jb02.dmcod=bjr.dmcod where bjr.Dmcod in(" + guikouDmcods + ") and bjr.nodeid='" + clicknodeSql + "') t on t.b00 =a02_function.a0201b ";
                }
                else if (noteType == "DW")
                {
                    // For a DW node, people are limited to the listed unit codes directly.
                    sqlwhere = sqlwhere + " and A02_Function.a0201b in (" + guikouDmcods + ")";
                }
                // Cleared here, so guikouDmcods adds nothing to the concatenation in the final
                // statement.
                guikouDmcods = "";
            }
            else
            {
                if (noteType == "Node")
                {
                    // With no unit IDs and a Node click, tree type "1" joins units mapped under
                    // the node, exposing jorder. Tree type "0" filters by the node-to-unit table.
                    // Any other tree type adds no restriction.
                    if (treetype == "1")
                    {
                        sqlJoin = sqlJoin + " inner join (select distinct b00,jb02.inpfrq as jorder from b01_jb02_r bjr inner join jb02 on jb02.dmcod=bjr.dmcod where  bjr.nodeid='" + clicknodeSql + "') t on t.b00 =a02_function.a0201b ";
                    }
                    else if (treetype == "0")
                    {
                        sqlwhere = sqlwhere + " and A02_Function.a0201b in (select distinct b00 from b01_node_r where nodeid='" + clicknodeSql + "')";
                    }
                }
            }

            //添加分类代码条件
            if (gbjb03Where != "")
            {
                sqlwhere = sqlwhere == "" ? " ar.dmcod in (" + gbjb03Where + ") " : sqlwhere + " and  ar1.dmcod in (" + gbjb03Where + ") ";
            }

            // Order of assembly: select with rights joins, then node joins, then WHERE, then ORDER
            // BY.
            sql = sqlSelect + sqlJoin + guikouDmcods + sqlwhere + orderby;

            DataTable myTable = DataSource.ExecuteQuery(sql);//执行拼接的总sql
            form.Ctx.Put("data", myTable);

            // The result table is published even when empty. This branch only adds the heading
            // data.
            if (myTable == null || myTable.Rows.Count == 0)
            {
                #region 如果组织机构没有拿到，则在这里构建一个暂时表格
                String Select = "";
                String Unit = "";
                DataTable ColloctSingUnit = null;

                // Here the node type is compared case-insensitively, unlike the checks above.
                if (noteType.ToUpper() == "GK")
                {
                    Select = "select distinct jb02.dmcpt from jb02 where dmcod in(" + unitId + ")";
                }
                else if (noteType.ToUpper() == "DW")
                {
                    Select = "select distinct b0101 from b01 where b00 in (" + unitId + ")";
                }
                else if (noteType.ToUpper() == "NODE")
                {
                    Select = " select distinct [name] from z_nodetree where nodeid='" + clicknodeSql + "'";
                }
                ColloctSingUnit = DataSource.ExecuteQuery(Select);

                if (ColloctSingUnit != null && ColloctSingUnit.Rows.Count > 0)
                {
                    for (int j = 0; j < ColloctSingUnit.Rows.Count; j++)
                    {
                        DataRow sU = ColloctSingUnit.Rows[j];
                        // Names from the first column are joined with commas, e.g. "Unit A,Unit
                        // B".
                        Unit = Unit == "" ? sU[0] + "" : Unit + "," + sU[0];
                    }
                }

                if (ColumnsHeader != "" && ColumnsHeader != null)
                {
                    // Column titles are only put into the context on this empty-result path.
                    string[] titleName = ColumnsHeader.Split(',');

                    form.Ctx.Put("columns", titleName);
                }

                form.Ctx.Put("UnitName", Unit);
                #endregion
            }

            form.Ctx.Put("title", title);
            // outputColumns from the roster definition is passed to the view as "unitNameIndex".
            form.Ctx.Put("unitNameIndex", outputColumns);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
