/*
 * Answers rights and tree queries chosen by a number. Execute reads the "right" parameter and maps
 * it through the Rights, Tables and Fields enums to a name, a table and a key column. It then
 * picks a SQL string from UserRight, from the treecs tree builders, from the current node
 * constants or from GetSqlJiaoBen. The chosen text goes into form.Ctx as "sql", and for codes
 * below 13 it is also wrapped into "sql1", a select on the mapped table filtered by that SQL. Of
 * the chosen SQL, only code 21's is run here; nothing is put into the context when "right" is
 * empty.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using SolraDex.GBXXGL.Web;
using System.Web.Security;
using System.Text.RegularExpressions;


namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 模板设置相关功能处理Action
    /// </summary>
    public class TestAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Rights
        /// </summary>
        private enum  Rights
        {
            /// <summary>
            /// Values match the "right" codes; 16, 17, 18 and 21 have no name, so Enum.GetName
            /// gives null and Right is stored as null for them.
            /// </summary>
            GetFieldsRight = 1,
            GetFunRight = 2,
            GetInfsetRight =3,
            GetInputTempRight =4,
            GetJB01Right =5,
            GetJB02Right =6,
            GetJB03Right =7,
            GetPersonRight =8,
            GetPersonRight_All =9,
            GetTemplateRight =10,
            GetUnitRight =11,
            GetDisplayTemplateRight =12,
            orgTreeGetGK =13,
            orgTreeGetDW =14,
            orgTreeGetDWSub = 15,
            orgTreeGetDW_V = 19,
            orgTreeGetDWSub_V = 20
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TestAction() : base() { }
        
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        /// <param name="form">Action接受的对象</param>
        /// <param name="mapping">Action请求URL的配置信息</param>
        /// <returns>返回一个ActionForward</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm  form, ActionMapping mapping)
        {
            string iOp = QueryWebCommon.GetContextValue(form, request, "right");
            string GK = QueryWebCommon.GetContextValue(form, request, "GK");
            string DW = QueryWebCommon.GetContextValue(form, request, "DW");

            string Table = QueryWebCommon.GetContextValue(form, request, "Table");
            string pk = QueryWebCommon.GetContextValue(form, request, "pk");
            string index = QueryWebCommon.GetContextValue(form, request, "index");
            string sql = "";
            string Right = "";
            string table = "";
            string field = "";
            string sql1 = "";
            string nodeid = UserRight.GetNodeId();
            if ((iOp ?? "") != "")
            {
                #region 权限分支
                int iipos =0;
                System.Type rt = typeof(Rights);
                // int.Parse throws FormatException on a non-numeric "right", before any context
                // value is set.
                Right = Enum.GetName(rt, (int)int.Parse(iOp));
                // Tables has no 9, so code 9 reuses entry 8 (A01); codes such as 13 or 21 find no
                // entry and leave table null.
                if (iOp == "9")
                {
                    iipos =8 ;
                }
                else
                {
                    iipos = int.Parse(iOp);
                }
                table = Enum.GetName(typeof(Tables), iipos);
                // Codes 6 and 7 share Fields value 5 (dmcod) with code 5, and 9 uses A00; for
                // example "6" gives table JB02 and field dmcod.
                if (iOp == "6" || iOp == "7")
                {
                    iipos = 5;
                }
                else if (iOp == "9")
                {
                    iipos = 8;
                }
                else
                {
                    iipos = int.Parse(iOp);
                }
                field = Enum.GetName(typeof(Fields), iipos);
                // All five tree strings are built on every request, whatever the code, and each
                // treeGetSubNode call runs its own node-constant lookup first.
                treecs t = new treecs();
                string subnode = t.treeGetSubNode("", "", "", "0");
                string subgk = t.treeGetSubNode("GK", GK, "", "0");
                string subgk_v = t.treeGetSubNode("GK", GK, "", "1");
                string subdw = t.treeGetSubNode("DW", GK, DW, "0");
                string subdw_v = t.treeGetSubNode("DW_V", GK, DW, "1");
                // Lists the current node's constants with their values in PORDER order; only code
                // 21 selects it.
                string temptree1 =
                    string.Format("SELECT  n.ID AS constantid, n.PNAME, nr.CVALUE, nr.CNAME "+
                    "FROM  S_NODE_CONSTANT_R AS nr INNER JOIN "+
                    "S_NODE_CONSTANT AS n ON nr.NODECONSTANTID = n.ID "+
                    "WHERE (nr.NODEID = '{0}') ORDER BY nr.PORDER ", nodeid);


                switch (iOp)
                {
                    case "1":
                        sql = UserRight.GetFieldsRight();
                        break;
                    case "2":
                        sql = UserRight.GetFunRight();
                        break;
                    case "3":
                        sql = UserRight.GetInfsetRight();
                        break;
                    case "4":
                        sql = UserRight.GetInputTempRight();
                        break;
                    case "5":
                        sql = UserRight.GetJB01Right();
                        break;
                    case "6":
                        sql = UserRight.GetJB02Right();
                        break;
                    case "7":
                        sql = UserRight.GetJB03Right();
                        break;
                    case "8":
                        sql = UserRight.GetPersonRight();
                        break;
                    case "9":
                        sql = UserRight.GetPersonRight_All();
                        break;
                    case "10":
                        sql = UserRight.GetTemplateRight();
                        break;
                    case "11":
                        sql = UserRight.GetUnitRight();
                        break;
                    case "12":
                        sql = UserRight.GetDisplayTemplateRight();
                        break;
                    case "13": 
                        sql = subnode;
                        break;

                    case "14": 
                        sql = subgk;
                        break;

                    case "15":
                        sql = subdw;
                        break;
                    // Code 17 returns a pipe-separated list of node constant values in this fixed
                    // field order, not SQL.
                    case "17":
                        //得到节点拥有的常量
                        NodeContant nc = NodeConstantOption.GetCurrentNodeContant();
                        sql = nc.BJ_JB03 + "|" + nc.SJ_JB03 + "|" + nc.XJ_JB03 + "|" + nc.HB_ZB09 + "|"
                            + nc.ZB09_1 + "|" + nc.ZB09_2 + "|" + nc.ZB09_3 + "|" + nc.Reward_ZB03 + "|"
                            + nc.ZB03_1 + "|" + nc.ZB03_2+"|"+nc.JB03;
                        break;
                    // Code 18 returns export script text built from the Table, pk and index
                    // parameters.
                    case "18":
                        sql = GetSqlJiaoBen(Table, pk, index);
                        break;
                    case "19":
                        sql = subgk_v;
                        break;
                    case "20":
                        sql = subdw_v;
                        break;
                    case "21":
                        sql = temptree1;
                        break;
                }
                #endregion
                 // Example: "9" with UserRight SQL S gives "select A01.* from A01 where A01.A00 in
                 // (S) "; codes 13 and above leave sql1 empty.
                 if (int.Parse(iOp) < 13)
                {
                    sql1 = "select " + table + ".* from " + table + " where " + table + "." + field + " in (" + sql + ") ";
                }
                // Only code 21 is executed against DataSource; the other codes hand their text to
                // the view unrun.
                if (sql != "" && iOp == "21")
                {
                    DataTable dt = DataSource.ExecuteQuery( sql );
                    form.Ctx.Put("dtresult", dt);
                }
            form.Ctx.Put("nodeid", nodeid);
            form.Ctx.Put("sql", sql);
            form.Ctx.Put("sql1", sql1);
         form.Ctx.Put("right", Right);
         // Puts a fixed "0000000000" into the context as "s" through a testValue.
         testValue ss = new testValue();
         ss.v1 = "0000000000";
         form.Ctx.Put("s",  ss);
            }
            string result = "success";
            return mapping.FindForward(result);
        }

        /// <summary>
        /// 获得代管单位的子单位集合--字符串--带括号
        /// </summary>
        /// <param name="GuiKou"></param>
        /// <returns></returns>
        private string GetStrDWChildren(string GuiKou)
        {
            // Builds, per parent unit code, the number of child units in the user's unit rights
            // where both child and parent are linked to GuiKou in b01_jb02_r; it does not filter
            // those links by node.
            string nodeid = UserRight.GetNodeId();
            string userdw = UserRight.GetUnitRight();
            string sql = "select distinct cs.dmparentcod as fdmcod,count(*) as subdwcount " +
                                    " FROM B01 inner join(" + userdw + ") as ur on ur.b00=b01.b00" +
                                    " inner join zb02 cz on cz.dmcod=b01.b00" +
                                    " inner join zb02_hiber cs on cs.dmcod=cz.dmcod" +
                                    " inner join b01_jb02_r br on br.b00=cs.dmparentcod and br.dmcod='" + GuiKou + "'" +
                                    " inner join b01_jb02_r cbr on cbr.b00=cs.dmcod  and cbr.dmcod='" + GuiKou + "'" +
                                    " group by cs.dmparentcod ";
            return sql;
        }

        /// <summary>
        /// 生成从数据库导出的SQL语句文本
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="pk">主键</param>
        /// <param name="itemi">配置的表</param>
        /// <returns></returns>
        private string GetSqlJiaoBen(string table, string pk, string itemi)
        {
            // Table and pk are placed into the statement text as names, so an empty value or one
            // with characters other than letters, digits and underscores returns an empty string.
            if (!Regex.IsMatch(table ?? "", @"^\w+$") || !Regex.IsMatch(pk ?? "", @"^\w+$"))
            {
                return "";
            }
            // The index picks one of twelve column lists in storeno and the matching tail in
            // where; a value outside 0..11 throws IndexOutOfRangeException and a non-number throws
            // FormatException.
            int storepos = int.Parse(itemi);
            string[] storeno = new string[] { "[ID],PName,PDESC,systemID", "[ID], NODECONSTANTID, NODEID, CNAME, CVALUE, CDESC, CTYPE, PORDER",
                "[ID],PName,PDESC,systemID","dmcod,dmcpt",
                "ListID,ListName,ListDesc,OutPutUrl,OutPutEvent,OutPutSqlNodeID,OutPutTempName,GBJB03",
                "ReportID,ReportName,ReportDesc,OutPutUrl,OutPutEvent,OutPutTempName",
                "StatID,StatName,StatDesc,StatLoadUrl,StatLoadParms,StatUrl,StatProcedure,StatProcedureParms,IsLoad,DisplayTemplateID,RowID,ColID,ColCount,RCount,IsAlterRow,StatParms",
                "QueryID,QueryName,QueryDesc,TemplateID,TemplateParams,DisplayTemplateID,QueryUrl,QueryParms,TitleEvent,ShowSub",
                "[ID],[Name],PDesc,Type,Value1",
            "[RID],[PointID],ResourceID","[RID],NodeID,[Point_Resource],POrder,Point_ResourceName","[RID],[NodeTypeID],[ResourceID],porder"};
            // Entries 0 to 7 add no clause; entries 8 to 11 join or filter using fixed table
            // names, so for those the table parameter has to be the table the clause names, such
            // as S_SCHEME_POINT_RESOURCE_R for entry 9.
            string[] where = new string[]{"","","","","","","","",
                " where type='0002' or type='0003' or type='0007' or type='0008'order by type" ,
                " inner join S_SCHEME_RESOURCE  s on S_SCHEME_POINT_RESOURCE_R .resourceid=s.[ID] where s.type='0002' or s.type='0003' or s.type='0007' or s.type='0008'" ,
                " INNER JOIN S_SCHEME_POINT_RESOURCE_R sr ON S_SCHEME_NODE_R .POINT_RESOURCE = sr.RID INNER JOIN S_SCHEME_RESOURCE s ON sr.RESOURCEID = s.ID INNER JOIN S_SCHEME_POINT p ON p.ID = sr.POINTID WHERE (p.ID <> '{3F3B9CCE-2D61-4860-89FB-BB31B97DB585}') AND (p.ID <> '{7E6559E8-E0F8-4713-8A57-A6496DC916CF}')" ,
                " INNER JOIN S_SCHEME_RESOURCE s ON S_SCHEME_RESOURCE_NODETYPE_R.ResourceID = s.ID where porder<>0 order by nodetypeid,s.TYPE,porder"};
            string sqldelete = " delete from " + table + "  where [" + pk + "]='";
            // The select gets table-prefixed column names, for example entry 3 with table T gives
            // "T.dmcod,T.dmcpt"; empty pieces are skipped.
            string[] split = storeno[storepos].Split(',');
            string fields = "";
            for (int i = 0; i < split.Length; i++)
            {
                if (split[i] != "")
                {
                    fields = fields == "" ? table + "." + split[i] : fields + "," + table + "." + split[i];
                }
            }
            // The insert keeps the unprefixed column list exactly as stored, so its value order
            // matches the select's column order.
            string sqlinsert = " insert into " + table + " (" + storeno[storepos] + ") values(";
            string select = " select " + fields + " from " + table + where[storepos];
            string strdelete = "";
            string strinsert = "";
            DataTable dv = DataSource.ExecuteQuery(select);
            for (int ii = 0; ii < dv.Rows.Count; ii++)
            {
                DataRow mydatarow = dv.Rows[ii];
                string strvalue = "";
                // The pk column has to be among the selected columns or the DataRow indexer
                // throws; quotes are doubled so the key stays inside its literal.
                string strwhere = (mydatarow[pk] + "").Replace("'", "''");

                for (int j = 0; j < dv.Columns.Count; j++)
                {
                    // DBNull becomes NULL, Int32 columns are written bare, and every other type is
                    // quoted with quotes doubled; for entry 0, a row with ID "O'K", PName null,
                    // PDESC "x" and an Int32 systemID of 3 yields values('O''K',NULL,'x',3).
                    string value = mydatarow.IsNull(j) ? "NULL" : dv.Columns[j].DataType == Type.GetType("System.Int32") ? mydatarow[j] + "" : ("'" + (mydatarow[j] + "").Replace("'", "''") + "'");
                    strvalue = strvalue == "" ? value : strvalue + "," + value;
                }
                // Each statement ends with "\r\n<br/>" so it breaks lines both as plain text and
                // in HTML.
                strdelete = strdelete + sqldelete + strwhere + "' \r\n<br/>";
                strinsert = strinsert + sqlinsert + strvalue + ")\r\n<br/>";
            }
            // Returns all deletes, a blank separator, then all inserts, so running the text in
            // order removes each key before its row is inserted again.
            strdelete = strdelete + "\r\n<br/>" + strinsert;
            return strdelete;
        }

        /// <summary>
        /// tables
        /// </summary>
        private enum Tables
        {
            /// <summary>
            /// Values line up with the Rights codes 1 to 12 except 9, which Execute maps to 8.
            /// </summary>
            s_fieldsdefine = 1,
            s_Qry_Function = 2,
            s_InfsetDefine = 3,
            s_Input_Template = 4,
            JB01 = 5,
            JB02 = 6,
            JB03 = 7,
            A01 = 8,
            BAP_Query_template = 10,
            B01 = 11,
            BAP_Query_Display_template = 12
        }

        private enum Fields
        {
            /// <summary>
            /// Unnumbered members continue from the previous value: FntID 2, tblcod 3,
            /// InputTemplateID 4, B00 11, DisplayTemplateID 12.
            /// </summary>
            id=1,
            FntID,
            tblcod,
            InputTemplateID,
            dmcod=5,
            A00=8,
            TemplateID=10,
            B00,
            DisplayTemplateID

        }

    }

    public class testValue
    {
        private string vv1;
        public string v1
        {
            set { vv1 = value; }
            get { return vv1; }
        }

    }
    
}
