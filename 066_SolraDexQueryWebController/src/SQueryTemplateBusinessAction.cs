/*
 * Handles the query-template requests of a web query module. Execute reads request and
 * form-context values, dispatches on the type value, and does one of these jobs: saves a new
 * template, builds a runnable statement from user conditions and a display template, checks a
 * statement, or lists, deletes, publishes or unpublishes templates. Three condition builders turn
 * a '$'-separated list of '|'-separated condition records into a WHERE expression, the joins it
 * needs and an item XML. GetDisplayTemplateSql, GetJoin and GetResultXml supply and package the
 * remaining clauses. Results go back through form.Ctx, and at the end any statement under the
 * "sql" key is moved into the session before the forward named by Exp is returned.
 */
using System;
using System.Data;
using System.Web;
using System.Xml;
using SolraDex.Query.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web;
using SolraDex.BAP.Util;
using SolraDex.Query.Web;
using System.Collections;
using System.Data.SqlClient;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// Keeps no per-request state in fields; Execute works only from its arguments, the session and
    /// the database, and the one field is the fixed DefaultDWGroupID.
    /// </summary>
    class SQueryTemplateBusinessAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 查询操作的Action
        /// </summary>
        public SQueryTemplateBusinessAction()
            : base()
        { }
        /// <summary>
        /// Written as the pointid when ShareTemp publishes a template as a type '0004' resource,
        /// and matched again by UnShareTemp. Changing it would stop UnShareTemp from removing the
        /// point and node links of templates published under the old value.
        /// </summary>
        string DefaultDWGroupID = "42B07EEA-19B8-441F-8873-DEC8AB786544";//系统预定义的常用查询
        /// <summary>
        /// Each branch fills form.Ctx and sets Exp to a forward name, usually "success" or
        /// "failure". Only NewQuery returns from inside its branch; all others fall through to the
        /// common tail, which renames failures for system "2000" and stores any built SQL in the
        /// session. An unrecognised type, or a Query or DWSearch whose preconditions fail, leaves
        /// Exp empty, so the forward is looked up by the empty name.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Concatenating with "" turns a missing session value into an empty string rather than
            // null, so the comparisons with "2000" and "7000" below simply fail for a session
            // without System_ID.
            string sysID = HttpContext.Current.Session["System_ID"] + "";
            string type = QueryWebCommon.GetContextValue(request, form, "type");
            string groupID = QueryWebCommon.GetContextValue(request, form, "GroupID");
            string tempName = QueryWebCommon.GetContextValue(request, form, "TemplateName");
            string tempDesc = QueryWebCommon.GetContextValue(request, form, "Template_Desc");
            string tempType = QueryWebCommon.GetContextValue(request, form, "TemplateType");
            string disID = QueryWebCommon.GetContextValue(request, form, "DisplayTemplateID");
            // TemplateID is read through the GUID getter; Add replaces it with a fresh GUID
            // anyway, while tempQuery passes it on as read.
            string tempID = QueryWebCommon.GetContextValue_GUID(request, form, "TemplateID");
            string sqwhere = QueryWebCommon.GetContextValue(request, form, "Sqwhere");
            // sqlxml is taken only from the form context, not from the request, and the Super
            // branch runs only when it is non-empty.
            string sqlxml = form.Ctx.Get("sqlxml") + "";
            string para = QueryWebCommon.GetContextValue(request, form, "para");
            string treetype = QueryWebCommon.GetContextValue(request, form, "treetype");
            string backsqlType = QueryWebCommon.GetContextValue(form, request, "sqlType");
            string luoji = QueryWebCommon.GetContextValue(form, request, "sqlluoji");
            string forw = QueryWebCommon.GetContextValue(form, request, "forw");
            string psize = QueryWebCommon.GetContextValue(form, request, "psize");
            string isExt = QueryWebCommon.GetContextValue(form, request, "isExt");

            // An empty group falls back to "A", which fixes the main table and key below: "A"
            // gives A01 and A00, "B" gives B01 and B00.
            groupID = (groupID == null || groupID == "") ? "A" : groupID;
            forw = (forw == "") ? "success" : forw;
            // The default psize is "23" for systems 2000 and 7000 and "20" elsewhere; an explicit
            // psize is kept as posted.
            if (sysID == "2000" || sysID == "7000") psize = (psize == "") ? "23" : psize;
            else psize = psize == "" ? "20" : psize;
            isExt = (isExt == "") ? "0" : isExt;
            // Main table, key column and qualified key follow the group letter: groupID "A" gives
            // tName "A01", tKey "A00" and tKeyname "A01.A00". The condition joins and the Add and
            // check statements all hang off this key.
            string tName = groupID + "01";
            string tKey = groupID + "00";
            string tKeyname = tName + "." + tKey;
            // Clause buffers shared by the branches; several are passed by ref to the builders,
            // which append to them, so they have to start empty.
            string Exp = "";
            string sql = "";
            string sqlselect = "";
            string sqljoin = "";
            string sqlwhere = "";
            string sqlorder = "";
            string group = "";
            string itemXmls = "";
            string innerTemp = "";
            string tempjoin = "";
            // Row-restriction subquery from UserRight, in its unit form for group B and its person
            // form otherwise. Only the Query branch outside systems 2000/7000 joins it, on
            // tKeyname = roletable.tKey, so it must expose a column named like tKey.
            string rq = (groupID == "B") ? UserRight.GetUnitRight() : UserRight.GetPersonRight();
            string userID = UserRight.GetUserId();
            // The current node id from the session is embedded as text into the node-restriction
            // joins, the MyTemplate listing and the share statements.
            string nodeID = HttpContext.Current.Session["NODE_ID"] + "";
            if (type == "Add")
            {
                // GetWhere appends the joins its conditions need to sqljoin, which is still empty
                // here, and collects the item XML that is saved with the template.
                string where = GetWhere(groupID, sqwhere, luoji, ref sqljoin, ref itemXmls, ref innerTemp);
                // The saved statement selects only distinct main keys, e.g. select distinct
                // A01.A00 from A01 left join A05 on A01.A00=A05.A00 where (...); without
                // conditions the where keyword is left out.
                if (where != "")
                    sql = "select distinct " + tKeyname + " from " + tName + " " + sqljoin + " where " + where;
                else
                    sql = "select distinct " + tKeyname + " from " + tName + " " + sqljoin;

                string retMsg = "";
                if (sql != "")
                {
                    // Every Add generates a new GUID, so a posted TemplateID is not reused; the
                    // stored procedure still reports -100 if the id already exists.
                    tempID = Guid.NewGuid().ToString();
                    // Descriptor stored as @FieldXml: the template id as attribute, then name,
                    // description, type, group, main table and key, then the items built by
                    // GetWhere, or an empty <items /> element when no condition produced one.
                    string tsfxml = "<template id=\"" + tempID + "\">" +
                        "<name>" + tempName + "</name>" +
                        "<description>" + tempDesc + "</description>" +
                        "<typeid>" + tempType + "</typeid>" +
                        "<group>" + groupID + "</group>" +
                        "<maintable>" + tName + "</maintable>" +
                        "<mainfield>" + tKey + "</mainfield>" +
                        ((itemXmls == string.Empty) ? "<items /></template>" : "<items>" + itemXmls + "</items></template>");
                    // A separate GUID identifies the relation row passed as @RelationID.
                    string relationid = Guid.NewGuid().ToString();
                    // The order of this array matters: the return value has to stay at index 15,
                    // because the code reads it back by position after the call.
                    SqlParameter[] param = new SqlParameter[]{
						new SqlParameter("@TempType",tempType),
						new SqlParameter("@Group",groupID),
						new SqlParameter("@TempName",tempName),
						new SqlParameter("@TempDesc",tempDesc),
						new SqlParameter("@DisTempID",disID),
						new SqlParameter("@SqlWhere",where),
						new SqlParameter("@Sql",sql),
						new SqlParameter("@SqlJoin",sqljoin),
						new SqlParameter("@MainTable",tName),
						new SqlParameter("@MainField",tKey),
						new SqlParameter("@TempID",tempID),
						new SqlParameter("@RelationID",relationid),
						new SqlParameter("@FieldXml",tsfxml),
						new SqlParameter("@UserID",userID),
						new SqlParameter("@NodeID",nodeID),
						new SqlParameter("@RETURN_VALUE",SqlDbType.Int)
				};
                    // Marking the last parameter as ReturnValue lets the procedure's integer
                    // result be read after ExecuteNonQuery.
                    param[15].Direction = ParameterDirection.ReturnValue;
                    try
                    {
                        DataSource.ExecuteNonQuery("procSaveSuperQueryTemplate", CommandType.StoredProcedure, param);
                        // Any exception from the procedure call or from parsing its return value
                        // is caught below and becomes a failure carrying the exception message.
                        int iRet = int.Parse(param[15].Value.ToString());
                        switch (iRet)
                        {
                            case 0://新建或者修改模板成功
                                #region 保证三个表的数据是一致的
                                // The copy runs only after the main save returned 0, so the
                                // relation rows it copies have been written.
                                if (sysID == "2000" || sysID == "7000")//将BAP_QUERY_TEMPLATE_RELATION中的关系复制一份到BAP_QUERY_TEMPLATE_RELATION_DYGL，保证默认过滤的正确性
                                {
                                    param = new SqlParameter[]{
                                new SqlParameter("@Templateid",tempID)};
                                    DataSource.ExecuteNonQuery("zennorel_SetBAP_QUERY_TEMPLATE_RELATION_Dygl", CommandType.StoredProcedure, param);
                                }
                                #endregion
                                {
                                    // With isExt "1" a successful save still forwards to
                                    // "failure"; that route then receives the text "ok" through
                                    // the error key set below, while other callers get "success".
                                    Exp = "success";
                                    if (isExt == "1")
                                        Exp = "failure";
                                    // RTempID and RDTempID carry the new template id and its
                                    // display template to the next page, together with the
                                    // requested forward and page size.
                                    form.Ctx.Put("RTempID", tempID);
                                    form.Ctx.Put("RDTempID", disID);
                                    form.Ctx.Put("Forw", forw);
                                    form.Ctx.Put("psize", psize);
                                    retMsg = "ok";
                                    break;
                                }
                            case -100:
                                Exp = "failure";
                                retMsg = "插入的TemplateID在表中已经存在";
                                break;
                            default:
                                Exp = "failure";
                                retMsg = "未知错误";
                                break;

                        }
                    }
                    catch (Exception ex)
                    {
                        retMsg = ex.Message;
                        Exp = "failure";
                    }
                    // Only when isExt is "1" is the outcome text put into the context; otherwise a
                    // failure shows only through the forward name.
                    if (isExt == "1")
                        form.Ctx.Put("error", retMsg);
                }

            }
            else if (type == "NewQuery")
            {
                // NewGetWhere returns the join description and the condition joined by '$'. After
                // splitting, index 0 holds the '§'-separated join entries and index 1 the WHERE
                // text.
                string swhere = NewGetWhere(groupID, sqwhere, luoji, ref sqljoin, ref itemXmls, ref innerTemp);
                string sqljoins = swhere.Split('$')[0] ?? "";
                string sqlwheres = swhere.Split('$')[1] ?? "";
                // The '{nodeid}' placeholder that NewGetWhere writes for the A01_JB03_R join is
                // rewritten as '${nodeid}' in both parts before they are handed on.
                sqljoins = sqljoins.Replace("{nodeid}", "${nodeid}");
                sqlwheres = sqlwheres.Replace("{nodeid}", "${nodeid}");
                form.Ctx.Put("TableJoin", sqljoins);
                form.Ctx.Put("SubWhere", sqlwheres);
                Exp = "success";
                // Returning here skips the common tail, so this branch gets no dyfailure renaming
                // and no session SQL entry.
                return mapping.FindForward(Exp);
            }
            else if (type == "Query" && disID != string.Empty)
            {
                // Loads select, where, join, order and the group letter from the display template.
                // A false result leaves Exp empty and puts nothing into the context. An id that is
                // not a GUID throws from the Guid constructor, and this branch does not catch it.
                bool success = GetDisplayTemplateSql(disID, ref sqlselect, ref sqlwhere, ref sqljoin, ref sqlorder, ref group);

                if (success)
                {
                    string tempjoins = "";
                    // GetWhereNew appends condition joins to sqljoin only for tables the template
                    // join does not already reference. It returns the full set of condition joins
                    // separately in tempjoins, which is passed on as sqljoin in the context.
                    string where = GetWhereNew(groupID, sqwhere, luoji, ref sqljoin, ref itemXmls, ref innerTemp, ref tempjoins);
                    //指定系统下一定要加上使用用户操作角色相应的业务机构的数据，其他系统关联用户权限
                    string userid = HttpContext.Current.Session["System_ID"] + "";
                    if (userid == "2000" || userid == "7000")
                    {
                        string noderulejoin = "";
                        // The next line reads Session["isTopNode"] with ToString, so the value has
                        // to exist once checkTopNode returns; a null there throws.
                        new QueryResultAction().checkTopNode();
                        if (HttpContext.Current.Session["isTopNode"].ToString() != "1")
                        {
                            // Away from the top node, rows are limited through the group's Node_R
                            // table to the current node and to every node for which
                            // dbo.IsParentChildNode(current, node) returns 1. With group "A" this
                            // joins A01_Node_R on A01.A00=Node_R.A00.
                            noderulejoin = "  inner join " + group + "01_Node_R  as Node_R on   " + group + "01." + group + "00=Node_R." + group + "00 and (Node_R.NodeID " +
                               "  in  ( " +
                                 " select distinct nodeid from Z_NodeTree  " +
                                 "  where dbo.IsParentChildNode('" + nodeID + "' , Z_NodeTree.nodeid)=1) " +
                               "or Node_R.NodeID='" + nodeID + "') ";
                        }
                        else
                        {
                            // At the top node the Node_R join is kept but without a node filter;
                            // because it is an inner join, only rows that have some node relation
                            // remain.
                            noderulejoin = "  inner join " + group + "01_Node_R as Node_R on   " + group + "01." + group + "00=Node_R." + group + "00 ";
                        }
                        sqljoin = sqljoin + noderulejoin;
                    }
                    else
                    {
                        // Other systems restrict rows by inner joining the UserRight subquery rq
                        // on the main key.
                        sqljoin = sqljoin + " inner join (" + rq + ") as roletable on " + tKeyname + "=roletable." + tKey;
                    }
                    if (sqlwhere.Length > 5)//判断sqlwhere的前5个字符是不是where
                    {
                        // Only the trimmed first five characters are lower-cased and compared, so
                        // WHERE and Where are stripped as well.
                        string whereStr = sqlwhere.TrimStart(' ').ToLower().Substring(0, 5);
                        if (whereStr == "where")
                        {
                            // Remove(0, 5) drops just the keyword and keeps the space after it,
                            // e.g. "where a=1" becomes " a=1".
                            sqlwhere = sqlwhere.TrimStart(' ').Remove(0, 5);
                        }
                    }
                    // Template and user conditions are ANDed: template "x=1" plus user "(a) and
                    // (b)" gives "x=1 and (a) and (b)". With no template condition, the user
                    // condition stands alone.
                    if (sqlwhere.Trim() != string.Empty)
                    {
                        sqlwhere += where != "" ? (" and " + where) : "";
                    }
                    else
                    {
                        sqlwhere = where;
                    }

                    // The statement is select, joins, an optional where and order; a template with
                    // an empty select leaves sql empty.
                    if (sqlselect != "")
                    {
                        sql = sqlselect + " " + sqljoin;
                        if (sqlwhere.Replace(" ", "") != string.Empty)
                        {
                            sql += " where " + sqlwhere;
                        }
                        sql += " " + sqlorder;
                    }

                    // For system 2000, GetResultXml would add a Node_R join, but the join built
                    // above already contains " as Node_R on ", so the join is not added twice.
                    string xmlsql = GetResultXml(disID, sqlselect, sqljoin, sqlwhere, sqlorder);

                    form.Ctx.Put("RDTempID", disID);
                    // sql is URL-encoded for the context; the common tail decodes it again before
                    // storing it in the session.
                    form.Ctx.Put("sql", HttpUtility.UrlEncode(sql));
                    form.Ctx.Put("sqlxml", xmlsql);
                    form.Ctx.Put("Forw", forw);
                    form.Ctx.Put("psize", psize);
                    form.Ctx.Put("innersql", innerTemp);
                    // sqlwhere and sqljoin in the context hold only the user-built condition and
                    // its joins, not the template's clauses.
                    form.Ctx.Put("sqlwhere", where);
                    form.Ctx.Put("sqljoin", tempjoins);
                    Exp = "success";

                }

            }
            else if (type == "Super" && sqlxml != string.Empty)
            {
                // In Super, GetWhere appends its joins to tempjoin rather than sqljoin, because
                // sqljoin is rebuilt below from the Join section of the incoming XML.
                string where = GetWhere(groupID, sqwhere, luoji, ref tempjoin, ref itemXmls, ref innerTemp);

                XmlDocument xmlDoc = new XmlDocument();
                // Expects an SQL element whose DisplayTempId, Select, Where, Order and Join
                // children exist, with the last four each starting with a CDATA section. A missing
                // node or a different first child throws, and this branch has no catch.
                xmlDoc.LoadXml(sqlxml);
                // Only the first SQL element is read, and the tag name is matched
                // case-sensitively.
                XmlElement xmlSqlNode = (XmlElement)xmlDoc.GetElementsByTagName("SQL")[0];
                disID = xmlSqlNode.SelectSingleNode("DisplayTempId").InnerText;
                XmlNode selectNode = xmlSqlNode.SelectSingleNode("Select");
                XmlCDataSection cDataSelect = (XmlCDataSection)selectNode.ChildNodes[0];
                sqlselect = cDataSelect.Data;
                XmlNode whereNode = xmlSqlNode.SelectSingleNode("Where");
                XmlCDataSection cDataWhere = (XmlCDataSection)whereNode.ChildNodes[0];
                sqlwhere = cDataWhere.Data;
                XmlNode orderNode = xmlSqlNode.SelectSingleNode("Order");
                XmlCDataSection cDataOrder = (XmlCDataSection)orderNode.ChildNodes[0];
                sqlorder = cDataOrder.Data;

                XmlNode joinNode = xmlSqlNode.SelectSingleNode("Join");
                XmlCDataSection cDataJoin = (XmlCDataSection)joinNode.ChildNodes[0];

                // Picks an alias from tj1 to tj99 for the wrapped condition subquery. If the
                // existing join text already contains that alias, a second pick is drawn from
                // random to random+99, e.g. 42 becomes a value between 42 and 141.
                Random ra = new Random();
                int random = ra.Next(1, 100);
                string tstr = cDataJoin.Data;
                if (tstr.IndexOf("tj" + random) >= 0)
                {
                    random = ra.Next(random, random + 100);
                }
                // The user condition becomes a keyed subquery joined onto the stored join:
                // existing join J with alias tj42 gives J inner join (select A01.A00 from A01
                // <joins> where <cond>) as tj42 on A01.A00=tj42.A00. Writing this back into the
                // CDATA node makes the returned sqlxml carry the combined join.
                sqljoin = " (select " + tKeyname + " from " + tName + " " + tempjoin;
                sqljoin += where != "" ? (" where " + where) : "";
                sqljoin += " ) as tj" + random + " ";
                sqljoin = tstr + " inner join " + sqljoin + "on " + tKeyname + "=tj" + random + "." + tKey;
                cDataJoin.Data = sqljoin;
                if (sqlwhere.Length > 5)//判断sqlwhere的前5个字符是不是where
                {
                    string whereStr = sqlwhere.TrimStart(' ').ToLower().Substring(0, 5);
                    if (whereStr == "where")
                    {
                        sqlwhere = sqlwhere.TrimStart(' ').Remove(0, 5);
                    }
                }
                if (sqlselect != "")
                {
                    sql = sqlselect + " " + sqljoin;
                    if (sqlwhere.Replace(" ", "") != string.Empty)
                    {
                        sql += " where " + sqlwhere;
                    }
                    sql += " " + sqlorder;
                }

                // Serialised after the Join section was updated, so the returned document includes
                // the new subquery join.
                string tmpretxml = xmlDoc.InnerXml;

                form.Ctx.Put("RDTempID", disID);
                // When the XML has no display template id, the statement goes under A00orB00Sql
                // instead of sql, so the common tail does not store it in the session.
                if (disID != "")
                {
                    form.Ctx.Put("sql", HttpUtility.UrlEncode(sql));//业务组自己下的区分增加用是否有disid来区分
                }
                else
                {
                    form.Ctx.Put("A00orB00Sql", HttpUtility.UrlEncode(sql));
                }
                form.Ctx.Put("sqlxml", tmpretxml);
                // The posted sqlType is handed back unchanged as backsqlType.
                form.Ctx.Put("backsqlType", backsqlType);
                form.Ctx.Put("Forw", "success");
                Exp = "success";
            }
            else if (type == "DWSearch" && disID != string.Empty && para != string.Empty)
            {
                //常用查询：para是类似键值对
                try
                {
                    // node and gktype feed GetJoin together with para and treetype.
                    string node = QueryWebCommon.GetContextValue(request, form, "node");
                    string gktype = QueryWebCommon.GetContextValue(request, form, "gktype");
                    bool success = GetDisplayTemplateSql(disID, ref sqlselect, ref sqlwhere, ref sqljoin, ref sqlorder, ref group);

                    if (success)
                    {
                        // GetJoin returns an inner join on B01.b00, so the display template's
                        // statement has to provide a B01 table for the result to run.
                        tempjoin = GetJoin(para, treetype, gktype, node);
                        sqljoin += tempjoin;
                        if (sqlwhere.Length > 5)//判断sqlwhere的前5个字符是不是where
                        {
                            string whereStr = sqlwhere.TrimStart(' ').ToLower().Substring(0, 5);
                            if (whereStr == "where")
                            {
                                sqlwhere = sqlwhere.TrimStart(' ').Remove(0, 5);
                            }
                        }
                        if (sqlselect != "")
                        {
                            sql = sqlselect + " " + sqljoin;
                            // Here only an exactly empty condition skips the where keyword; a
                            // condition made only of spaces still gets one.
                            if (sqlwhere != string.Empty)
                            {
                                sql += " where " + sqlwhere;
                            }
                            sql += " " + sqlorder;
                        }

                        // For system 2000, GetResultXml adds the Node_R join only to the XML copy;
                        // the sql statement built above has no node restriction.
                        string xmlsql = GetResultXml(disID, sqlselect, sqljoin, sqlwhere, sqlorder);

                        form.Ctx.Put("RDTempID", disID);
                        form.Ctx.Put("sql", HttpUtility.UrlEncode(sql));
                        form.Ctx.Put("sqlxml", xmlsql);
                        form.Ctx.Put("psize", psize);
                        // Forw is fixed to "gbxxgl_changyongchaxun" here instead of the requested
                        // forw.
                        form.Ctx.Put("Forw", "gbxxgl_changyongchaxun");
                        Exp = "success";
                    }
                }
                catch (Exception ex)
                {
                    Exp = "failure";
                    form.Ctx.Put("ErrInfo", ex.Message);
                }
            }
            else if (type.IndexOf("check") >= 0)
            {
                // Any type containing "check" lands here. CheckSql treats exactly "Addcheck" as
                // the add case and runs only the SQL test for the others. The added top 1 lets the
                // test query return at most one key.
                string where = GetWhere(groupID, sqwhere, luoji, ref sqljoin, ref itemXmls, ref innerTemp);
                if (where != "")
                    sql = "select distinct top 1 " + tKeyname + " from " + tName + " " + sqljoin + " where " + where;
                else
                    sql = "select distinct top 1 " + tKeyname + " from " + tName + " " + sqljoin;

                string chkExp = "";
                // chkExp starts empty, which CheckSql needs before it will run the statement.
                CheckSql(type, tempType, tempName, sql, ref chkExp);
                form.Ctx.Put("error", chkExp);
                // This branch forwards to dyfailure or failure in every outcome; the check result
                // travels in error, with "ok" on success.
                Exp = sysID == "2000" ? "dyfailure" : "failure";
            }
            else if (type == "MyTemplate")
            {
                // Lists templates granted directly to the user with rightvalue 1, minus those also
                // granted through any of the user's roles. typecod comes from a database function,
                // the display template from the default relation row, and isshared is 1 when the
                // template is published as a type '0004' resource on the current node, 0
                // otherwise.
                string ipCheckSql = @"select dbo.GetBAP_QUERY_TEMPLATE_Type_Dygl(t.templateid) as typecod,t.templateid,t.templatename,g.codename,dis.displaytemplatename,dis.displaytemplateid ,t.maintable,g.codevalue,(case when isnull(nt.tcount,0)>0 then 1 else 0 end) as isshared " +
                    " from bap_query_template t  inner join bap_user_query_template_r ut on ut.querytemplateid=t.templateid inner join bap_query_template_group_r gr on gr.querytemplateid=t.templateid" +
                    "  inner join bap_CT_query_template_type g on g.codeid=gr.groupid left join BAP_Query_Template_Relation tr on tr.templateid=t.templateid and isdefault=1 " +
                    " left join bap_query_display_template dis on dis.displaytemplateid=tr.displaytemplateid left join (  select t.templateid,count(*) as tcount from " +
                    " s_scheme_node_r nr inner join s_scheme_point_resource_r pr on pr.rid=nr.point_resource inner join s_scheme_resource r on r.id=pr.resourceid inner join bap_query_template t on t.templateid=r.value1 " +
                    " where r.type='0004' and nr.nodeid='" + nodeID + "' group by t.templateid  ) nt on nt.templateid=t.templateid " +
                    " where ut.rightvalue=1 and ut.userid='" + userID + "' and t.templateid not in (select distinct querytemplateid from bap_role_query_template_r rt inner join BAP_USER_ROLE r" +
                    " on rt.roleid=r.role_id where user_id='" + userID + "' and rightvalue=1 ) ";
                DataTable dt = DataSource.ExecuteQuery(ipCheckSql);
                form.Ctx.Put("dttemp", dt);
                // The table goes out as dttemp to the dtlist forward.
                Exp = "dtlist";
            }
            else if (type == "DelTemplate")
            {
                // The value may hold several ids separated by commas.
                string tempid = QueryWebCommon.GetContextValue(request, form, "TemplateID");
                if (tempid != "")
                {
                    // Quotes are doubled first, then each comma becomes "','", so "id1,id2" turns
                    // into "'id1','id2'" for the IN lists.
                    tempid = "'" + tempid.Replace("'", "''").Replace(",", "','") + "'";
                    // The user relation rows go first, then the template rows, in a single batch.
                    string ipCheckSql = "delete from bap_user_query_template_r where querytemplateid in (" + tempid + ") ;";
                    ipCheckSql += "delete from bap_query_template where templateid in (" + tempid + ") ;";
                    string delRet = "ok";
                    try
                    {
                        DataSource.ExecuteNonQuery(ipCheckSql);
                    }
                    catch (Exception ex)
                    {
                        // On failure the result is replaced by a fixed message and the exception
                        // detail is dropped.
                        delRet = "删除失败!";
                    }
                    form.Ctx.Put("error", delRet);
                    Exp = sysID == "2000" ? "dyfailure" : "failure";
                }
            }
            else if (type == "tempQuery")
            {
                // Passes the posted template and display ids straight through without touching the
                // database.
                form.Ctx.Put("RTempID", tempID);
                form.Ctx.Put("RDTempID", disID);
                form.Ctx.Put("Forw", forw);
                form.Ctx.Put("psize", psize);
                Exp = "success";
            }
            else if (type == "ShareTemp")//发布为资源
            {
                string tempid = QueryWebCommon.GetContextValue(request, form, "TemplateID");
                string tempName2 = QueryWebCommon.GetContextValue(request, form, "tempName");
                if (tempid != "")
                {
                    // Ids and names are paired by position, so the name list needs at least as
                    // many entries as the id list; a pair with an empty id or name is skipped.
                    string[] ids = tempid.Split(',');
                    string[] names = tempName2.Split(',');
                    string idss = DefaultDWGroupID;//常用查询模版分类数据ID
                    for (int i = 0; i < ids.Length; i++)
                    {
                        string id = ids[i];
                        string tempname = names[i];
                        if (id != "" && tempname != "")
                        {
                            // Each step is guarded by if not exists, so publishing twice adds
                            // nothing. In order it ensures: the type '0004' resource whose value1
                            // is the template id; its link to the DefaultDWGroupID point; its
                            // links to the node types of the current node; and the current node's
                            // link to that point resource, named after the template.
                            string strsql = "if not exists(select id from s_scheme_resource where [type]='0004' and value1='{0}') insert into s_scheme_resource(id,Name,pdesc,type,value1) " +
                                " values(newid(),'{1}','{1}','0004','{0}'); if not exists(select rid from s_scheme_point_resource_r where pointid='{2}' and resourceid in (select id from s_scheme_resource where [type]='0004' and value1='{0}')) " +
                                " insert into s_scheme_point_resource_r(rid,pointid,resourceid) select newid(),'{2}',id from s_scheme_resource where [type]='0004' and value1='{0}';" +
                                " if not exists(select rid from s_scheme_resource_nodetype_r where resourceid in (select id from s_scheme_resource where [type]='0004' and value1='{0}') and nodetypeid in (select nodetype from Z_Node_ZENVEREX_R where nodeid='{3}')) " +
                                " insert into s_scheme_resource_nodetype_r(rid,nodetypeid,resourceid,porder) select newid() as rid,n.nodetype,r.id,0 from Z_Node_ZENVEREX_R n,s_scheme_resource r where n.nodeid='{3}'and r.[type]='0004' and r.value1='{0}';" +
                                " if not exists(select rid from s_scheme_node_r where nodeid='{3}' and point_resource in (select pr.rid from S_SCHEME_POINT_RESOURCE_R  pr inner join S_Scheme_resource r on pr.resourceid=r.id where pr.[pointID]='{2}' and r.value1='{0}' and r.type='0004'))" +
                                "insert into s_scheme_node_r(rid,nodeid,point_resource,porder,point_resourceName) select newid(),'{3}',pr.rid,0,'{1}' from S_SCHEME_POINT_RESOURCE_R  pr inner join S_Scheme_resource r on pr.resourceid=r.id where pr.[pointID]='{2}' and r.value1='{0}' and r.type='0004';";
                            // Placeholders: {0} is the template id and {1} the name, both with
                            // quotes doubled; {2} is the fixed point id and {3} the current node
                            // id.
                            strsql = string.Format(strsql, id.Replace("'", "''"), tempname.Replace("'", "''"), idss, nodeID);
                            // The batches for all templates are concatenated and run in one
                            // ExecuteNonQuery call.
                            sql = sql == "" ? strsql : sql + strsql;
                        }
                    }

                    string delRet = "ok";
                    try
                    {
                        DataSource.ExecuteNonQuery(sql);
                    }
                    catch (Exception ex)
                    {
                        delRet = "发布为资源失败!";
                    }
                    form.Ctx.Put("error", delRet);
                    Exp = sysID == "2000" ? "dyfailure" : "failure";
                }
            }
            else if (type == "UnShareTemp")//取消发布为资源
            {
                string tempid = QueryWebCommon.GetContextValue(request, form, "TemplateID");
                if (tempid != "")
                {
                    string[] ids = tempid.Split(',');
                    string idss = DefaultDWGroupID;//常用查询模版分类数据ID
                    for (int i = 0; i < ids.Length; i++)
                    {
                        string id = ids[i];
                        if (id != "")
                        {
                            // Removes the published links in the reverse of their creation order:
                            // node link, node-type link, point link, then the resource. The
                            // earlier deletes find their rows through subqueries on
                            // s_scheme_resource, so deleting the resource first would leave them
                            // unmatched.
                            string strsql = "if exists(select rid from s_scheme_node_r where nodeid='{0}' and point_resource in (select pr.rid from S_SCHEME_POINT_RESOURCE_R  pr inner join S_Scheme_resource r on pr.resourceid=r.id where pr.[pointID]='{1}' and r.value1='{2}' and r.type='0004'))" +
                        "delete from  s_scheme_node_r where  nodeid='{0}' and point_resource in (select pr.rid from S_SCHEME_POINT_RESOURCE_R  pr inner join S_Scheme_resource r on pr.resourceid=r.id where pr.[pointID]='{1}' and r.value1='{2}' and r.type='0004');" +
                                    "if exists(select rid from s_scheme_resource_nodetype_r where resourceid in (select id from S_Scheme_resource where [type]='0004' and value1='{2}') and nodetypeid in (select nodetype from Z_Node_ZENVEREX_R where nodeid='{0}')) " +
                                    " delete from s_scheme_resource_nodetype_r  where resourceid in (select id from S_Scheme_resource where [type]='0004' and value1='{2}') and nodetypeid in (select nodetype from Z_Node_ZENVEREX_R where nodeid='{0}');" +
                                    "if exists(select rid from s_scheme_point_resource_r where pointid='{1}' and resourceid in (select id from S_Scheme_resource where [type]='0004' and value1='{2}')) " +
                                    " delete from s_scheme_point_resource_r where pointid='{1}' and resourceid in (select id from S_Scheme_resource where [type]='0004' and value1='{2}');" +
                                    "if exists(select id from s_scheme_resource where [type]='0004' and value1='{2}') delete from s_scheme_resource where [type]='0004' and value1='{2}'; ";
                            // Here {0} is the current node, {1} the fixed point id and {2} the
                            // template id with quotes doubled.
                            strsql = string.Format(strsql, nodeID, idss, id.Replace("'", "''"));
                            sql = sql == "" ? strsql : sql + strsql;
                        }
                    }
                    string delRet = "ok";
                    try
                    {
                        DataSource.ExecuteNonQuery(sql);
                    }
                    catch (Exception ex)
                    {
                        delRet = "取消发布为资源失败!";
                    }
                    form.Ctx.Put("error", delRet);
                    Exp = sysID == "2000" ? "dyfailure" : "failure";
                }
            }
            // For system 2000 every "failure" forward is renamed dyfailure, including those set
            // directly by the branches.
            if (sysID == "2000" && Exp == "failure")
                Exp = "dyfailure";
            // A branch that put a sql entry gets it decoded and stored in the session under SQL_
            // plus a new GUID. Only that GUID goes back as sqlid, so running the statement later
            // needs the same session.
            if (form.Ctx.Get("sql") != null)
            {
                //生成的查询语句存在Session里，运行链接只带它的键
                string sqlid = Guid.NewGuid().ToString();
                HttpContext.Current.Session["SQL_" + sqlid] = HttpUtility.UrlDecode(form.Ctx.Get("sql") + "");
                form.Ctx.Put("sqlid", sqlid);
            }
            return mapping.FindForward(Exp);
        }
        #region 从前台组织的where拼装成sql语句
        /// <summary>
        /// Builds the WHERE expression from posted conditions: '$'-separated records, each with 12
        /// '|'-separated fields. A record with another field count still counts as (1=1). A
        /// non-empty luoji is a logic template whose [n] placeholders take the n-th condition;
        /// otherwise conditions are ANDed. Needed joins go to join, condition XML to itemXmls, and
        /// innerTemp becomes a keyed select with the same condition.
        /// </summary>
        private string GetWhere(string groupID, string where, string luoji, ref string join, ref string itemXmls, ref string innerTemp)
        {
            string[] wheres = where.Split('$');
            string sqlluoji = luoji;
            int ord = 1;
            string tName = groupID + "01";
            string tKey = groupID + "00";
            string tKeyname = tName + "." + tKey;
            // This local join list is used only for innerTemp; join, the ref list, is deduplicated
            // separately against whatever the caller already put in it.
            string inneljoin = "";
            //在查询中，使用了A02表中的字段，就需要关联A02表，用于限制干部的职数信息
            if (wheres.Length > 0)
            {
                for (int i = 0; i < wheres.Length; i++)
                {
                    string tsql = "";
                    string feildxml = "";
                    string valuename = "";
                    string temp = wheres[i];
                    if (temp != "")
                    {
                        // Field order: 0 table, 1 field, 2 caption, 3 data type, 4 code group, 5
                        // display text, 6 operator id, 7 operator caption, 8 SQL operator, 9
                        // element, 10 value1, 11 value2.
                        string[] items = temp.Split('|');
                        if (items.Length == 12)
                        {
                            string tbl = items[0];
                            string fld = items[1];
                            string fldcpt = items[2];
                            string datatype = items[3];
                            string dmgrp = items[4];
                            string Operator = items[6];
                            string ComCpt = items[7];
                            string ExpValueCode = items[8];
                            string value1 = items[10];
                            string value2 = items[11];
                            string dmvalue = items[9];
                            // str is the text shown for the value: value1 itself for plain fields,
                            // field 5 for coded ones.
                            string str = (dmgrp == string.Empty) ? value1 : items[5];
                            string defaValue = "";
                            // Default used for NULL and for empty values: the zero GUID for type
                            // G, "0" for B, I, L, D or R, "1900-01-01" for T, and an empty string
                            // otherwise. String.IndexOf returns 0 for an empty string, so an empty
                            // datatype also gets "0".
                            if (datatype.ToUpper() == "G")
                                defaValue = "00000000-0000-0000-0000-000000000000";
                            else if ("BILDR".IndexOf(datatype.ToUpper()) >= 0)
                                defaValue = "0";
                            else if ("T".IndexOf(datatype.ToUpper()) >= 0)
                                defaValue = "1900-01-01";

                            // A non-main table is joined at most once: the lowercase join text is
                            // searched for " join <table> ", e.g. " join a05 ". It is a left join
                            // on the main key, e.g. A01.A00=A05.A00, so main rows without a
                            // matching record stay in the result.
                            if (tbl.ToUpper() != tName && inneljoin.ToLower().IndexOf(" join " + tbl.ToLower() + " ") < 0)
                            {
                                // A02_Function is joined through A02 rather than on the main key
                                // directly: for group B the key goes to A02.A0201b, otherwise to
                                // A02.A00, and A02_Function then joins on RecordID.
                                if (tbl.ToLower().Trim() == "a02_function")
                                {
                                    string ttt = groupID.ToUpper() == "B" ? "A02.A0201b" : "A02.A00";
                                    inneljoin = inneljoin + "\r\n left join A02 on " + tKeyname + "=" + ttt + "   left join A02_Function on A02.RecordID=A02_Function.RecordID ";
                                }
                                else
                                {
                                    string tck = "select IsSingleRecord from s_infsetdefine where tblcod='" + tbl.Replace("'", "''") + "'";
                                    object tobj = DataSource.ExecuteScalar(tck);
                                    string issing = tobj == null ? "" : !Convert.ToBoolean(tobj) ? " and " + tbl + "99=1" : "";
                                    inneljoin = inneljoin + "\r\n left join " + tbl + " on " + tKeyname + "=" + tbl + "." + tKey;
                                }
                            }
                            // The same rule applies to the caller's join list, so a table the
                            // caller's join already contains, such as one from a display template,
                            // is not joined a second time.
                            if (tbl.ToUpper() != tName && join.ToLower().IndexOf(" join " + tbl.ToLower() + " ") < 0)
                            {
                                if (tbl.ToLower().Trim() == "a02_function")
                                {
                                    string ttt = groupID.ToUpper() == "B" ? "A02.A0201b" : "A02.A00";
                                    join = join + "\r\n left join A02 on " + tKeyname + "=" + ttt + "   left join A02_Function on A02.RecordID=A02_Function.RecordID ";
                                }
                                else
                                {
                                    string tck = "select IsSingleRecord from s_infsetdefine where tblcod='" + tbl.Replace("'", "''") + "'";
                                    object tobj = DataSource.ExecuteScalar(tck);
                                    string issing = tobj == null ? "" : !Convert.ToBoolean(tobj) ? " and " + tbl + "99=1" : "";
                                    join = join + "\r\n left join " + tbl + " on " + tKeyname + "=" + tbl + "." + tKey;
                                }
                            }
                            if (dmgrp != "")
                            {
                                // Coded fields are always compared as quoted strings, e.g.
                                // isnull(A02.A0201,'0'), and this rewritten fld is also what the
                                // item XML records as fldcod.
                                fld = " isnull(" + fld + ",'" + defaValue + "') ";

                                // For A01.BJXA0110, value1 is split on commas and each value gets
                                // its own comparison. Under 107 the values are wrapped in % and
                                // joined with Or; under 108 they are joined with and. For example,
                                // 107 with operator like and "01,02" gives (f like '%01%' Or f
                                // like '%02%').
                                if (fld.ToUpper().IndexOf("A01.BJXA0110") >= 0)
                                {
                                    #region 处理有附加数据的特殊字段
                                    string[] valuelist = value1.Split(',');
                                    string temptxt = ("107|108".IndexOf(Operator) < 0) ? "" : Operator == "108" ? " and " : " Or ";
                                    string temptxt2 = ("107|108".IndexOf(Operator) >= 0) ? "%" : "";                                    
                                    string temptxt3 = ExpValueCode;
                                    string temptxt4 = ("107|108".IndexOf(Operator) >= 0) ? " " : "";
                                    for (int ii = 0; ii < valuelist.Length; ii++)
                                    {
                                        tsql = (tsql == "") ? fld + temptxt4 + temptxt3 + " '" + temptxt2 + valuelist[ii] + temptxt2 + "'" : tsql + temptxt + fld + temptxt4 + temptxt3 + " '" + temptxt2 + valuelist[ii] + temptxt2 + "'";
                                    }
                                    tsql = (tsql == "") ? "" : "(" + tsql + ")";
                                    #endregion
                                }
                                else
                                {
                                    // Coded values are turned into an IN list by
                                    // QueryCommon.GetValue_Dmcod: 107 and 101 use in, 108 and 106
                                    // use not in. Any other operator leaves this condition empty,
                                    // so it becomes (1=1).
                                    string valuecode = QueryCommon.GetValue_Dmcod(value1, dmgrp);
                                    if (valuecode != string.Empty)//值
                                    {
                                        if (Operator == "107" || Operator == "101") //等于
                                        {
                                            tsql = fld + " in (" + valuecode + ") ";
                                        }
                                        else if (Operator == "108" || Operator == "106") //不等于
                                        {
                                            tsql = fld + " not in (" + valuecode + ") ";
                                        }
                                    }
                                    else
                                    {
                                        // When no code list comes back, the field is compared with
                                        // its NULL default instead.
                                        if (Operator == "107" || Operator == "101") //等于
                                        {
                                            tsql = fld + "= '" + defaValue + "' ";
                                        }
                                        else if (Operator == "108" || Operator == "106") //不等于
                                        {
                                            tsql = fld + "<> '" + defaValue + "' ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Types C, M, G and T are quoted and the rest are written bare,
                                // e.g. datatype I, operator >, value 5 gives isnull(f,0) > 5.
                                string sign = ("CMGT".IndexOf(datatype.ToUpper()) >= 0) ? "'" : "";
                                // An empty second value falls back to the type default, which also
                                // feeds the item XML.
                                if (value2 == "")
                                    value2 = defaValue;
                                fld = " isnull(" + fld + "," + sign + defaValue + sign + ") ";

                                switch (Operator)
                                {
                                    // like and not like wrap value1 in % for a contains match.
                                    // With no value, 107 tests for the default and 108 for
                                    // anything else.
                                    case "107"://like
                                    case "108"://not like
                                        if (value1 != "")
                                            tsql = fld + " " + ExpValueCode + " '%" + value1.Replace("'", "''") + "%' ";
                                        else if (Operator == "107")
                                            tsql = fld + "= " + sign + defaValue + sign + " ";
                                        else
                                            tsql = fld + "<> " + sign + defaValue + sign + " ";
                                        break;
                                    // between quotes both bounds whatever the type. A missing
                                    // bound (value2 only when the type has no default) leaves the
                                    // condition empty, so it becomes (1=1).
                                    case "109"://介于
                                        if (value1 != "" && value2 != "")
                                        {
                                            tsql = fld + " BETWEEN '" + value1.Replace("'", "''") + "' AND '" + value2.Replace("'", "''") + "' ";
                                        }
                                        break;
                                    case "101":
                                    case "106":
                                        // 101 and 106 compare with the default when no value is
                                        // given. Because value1 is changed here, the item XML
                                        // below is also written for such a condition whenever the
                                        // default is non-empty.
                                        if (value1 == "")
                                            value1 = defaValue;
                                        tsql = fld + " " + ExpValueCode + " " + sign + value1.Replace("'", "''") + sign + " ";
                                        break;
                                    default:
                                        // Any other operator adds a condition only when a value is
                                        // given.
                                        if (value1 != "")
                                        {
                                            tsql = fld + " " + ExpValueCode + " " + sign + value1.Replace("'", "''") + sign + " ";
                                        }
                                        break;
                                }
                            }
                            // Item XML is produced only for conditions with a value. ord numbers
                            // the produced items 1, 2, 3 …, so skipped conditions leave no gaps.
                            if (value1 != "")
                            {
                                feildxml = "<compare>" +
                                    "<compareid>" + Operator + "</compareid>" +
                                    "<name>" + ComCpt + "</name>" +
                                    "<value>" + ExpValueCode + "</value>" +
                                    "<element>" + dmvalue + "</element>" +
                                    "</compare>" +
                                    "<value1>" +
                                    "<name>" + str + "</name>" +
                                    "<value>" + value1 + "</value>" +
                                    "<datatype></datatype>" +
                                    "<isparameter>0</isparameter>" +
                                    "</value1>" +
                                    "<value2>" +
                                    "<name>" + value2 + "</name>" +
                                    "<value>" + value2 + "</value>" +
                                    "<datatype></datatype>" +
                                    "<isparameter>0</isparameter>" +
                                    "</value2>";
                                valuename = "<iteminfo>" + fldcpt + " " + ComCpt + " " + str + " " + value2 + "</iteminfo>";
                                // The compare and value fragments sit inside the item, which
                                // repeats the rewritten isnull field both as fldcod and as the
                                // formula's left value.
                                feildxml = "<item id=\"" + ord.ToString() + "\">" +
                                    "<tblcod>" + tbl + "</tblcod>" +
                                    "<fldcod>" + fld + "</fldcod>" +
                                    "<fldcpt>" + fldcpt + "</fldcpt>" +
                                    "<dmgrp>" + dmgrp + "</dmgrp>" +
                                    "<datatype>" + datatype + "</datatype>" +
                                    "<formula>" +
                                    "<not>0</not>" +
                                    "<bracket_left>\"\"</bracket_left>" +
                                    "<formula_left>" +
                                    "<name>" + fldcpt + "</name>" +
                                    "<value>" + fld + "</value>" +
                                    "<datatype>" + datatype + "</datatype>" +
                                    "</formula_left>" +
                                    feildxml +
                                    "<bracket_right>\"\"</bracket_right>" +
                                    "<logic>\"\"</logic>" +
                                    "</formula>" +
                                    valuename +
                                    "</item>";
                                ord++;
                            }
                        }
                    }
                    if (tsql == "")
                        tsql = "(1=1)";//防止逻辑条件中引用查询条件时，这个查询条件为空
                    else tsql = "(" + tsql + ")";
                    if (luoji != "")
                    {
                        // Placeholder numbers are 1-based positions in the '$' list, counting
                        // empty records: luoji "[1] or [2]" with conditions c1 and c2 becomes
                        // "(c1) or (c2)". A placeholder with no matching record stays in the text.
                        sqlluoji = sqlluoji.Replace("[" + (i + 1) + "]", tsql);
                    }
                    else
                    {
                        // Without a logic template the parenthesised conditions are chained with
                        // and, e.g. "(c1) and (c2)".
                        sqlluoji = (sqlluoji == "") ? tsql : sqlluoji + ((tsql == "") ? "" : " and " + tsql);
                    }
                    itemXmls = (itemXmls == "") ? feildxml : itemXmls + feildxml;
                }
            }
            // innerTemp uses the local join list, so it holds every condition table even when the
            // caller's join already had it.
            innerTemp = "select distinct " + tKeyname + " as col1 from " + tName + " " + inneljoin;
            innerTemp = (sqlluoji == "") ? innerTemp : innerTemp + " where " + sqlluoji;

            return sqlluoji.ToString();
        }
        /// <summary>
        /// Same parsing and condition rules as GetWhere, but the join description and the condition
        /// are returned together as joinwhere + "$" + condition. joinwhere is a run of '§'-prefixed
        /// entries "mainTable|table|join text", one per newly joined table, plus an A01_JB03_R
        /// entry with a '{nodeid}' placeholder for each A01.BJXA0110 condition. innerTemp gets the
        /// join text but no where.
        /// </summary>
        private string NewGetWhere(string groupID, string where, string luoji, ref string join, ref string itemXmls, ref string innerTemp)
        {
            string[] wheres = where.Split('$');
            string sqlluoji = luoji;
            int ord = 1;   //序号
            string tName = groupID + "01";  //表名 
            string tKey = groupID + "00";   //列名
            string tKeyname = tName + "." + tKey;  
            //在查询中，使用了A02表中的字段，就需要关联A02表，用于限制干部的职数信息
            string joinwhere = ""; //用于储存整理过后的join语句
            string tempjoin = "";//用于储存没有别名的join语句
            #region 组建join
            //（1）整理返回过来的join：将表名相同的join只保留一次
            if (wheres.Length > 0)
            {
                for (int i = 0; i < wheres.Length; i++)
                {
                    string tsql = "";
                    string feildxml = "";
                    string valuename = "";
                    string temp = wheres[i];  //temp： 查询条件
                    if (temp != "")
                    {
                        string[] items = temp.Split('|');
                        if (items.Length == 12)
                        {
                            string tbl = items[0];  //表名：A02
                            string fld = items[1];  //字段：A0201
                            string fldcpt = items[2];  // 字段名称：职务类别
                            string datatype = items[3]; //字段类型:C
                            string dmgrp = items[4];  //代码组： A57
                            string Operator = items[6]; //比较符编号
                            string ComCpt = items[7];   //比较符名称
                            string ExpValueCode = items[8]; //比较符 ： >=
                            string value1 = items[10]; // 查询的值
                            string value2 = items[11];    // 第二个查询的值
                            string dmvalue = items[9];
                            string str = (dmgrp == string.Empty) ? value1 : items[5];
                            string defaValue = "";
                            if (datatype.ToUpper() == "G")
                                defaValue = "00000000-0000-0000-0000-000000000000";
                            else if ("BILDR".IndexOf(datatype.ToUpper()) >= 0)
                                defaValue = "0";
                            else if ("T".IndexOf(datatype.ToUpper()) >= 0)
                                defaValue = "1900-01-01";
                            //整理temp查询字符串否要加入 join 语句(整理temp更改：将表名相同的join去掉，不能关联多的表)
                            //（1）整理为 tempjoin 和 joinwhere
                            if (tbl.ToUpper() != tName && tempjoin.ToLower().IndexOf(" join " + tbl.ToLower() + " ") < 0)
                            {
                                if (tbl.ToLower().Trim() == "a02_function")
                                {
                                    string ttt = groupID.ToUpper() == "B" ? "A02.A0201b" : "A02.A00";
                                    tempjoin = tempjoin + "\r\n left join A02 on " + tKeyname + "=" + ttt + "   left join A02_Function on A02.RecordID=A02_Function.RecordID ";
                                    // Each entry has the shape "§A01|A05| left join A05 on
                                    // A01.A00=A05.A00", i.e. the join clause without the line
                                    // break used in tempjoin.
                                    joinwhere = joinwhere + "§" + tName + "|" + tbl + "| left join A02 on " + tKeyname + "=" + ttt + "   left join A02_Function on A02.RecordID=A02_Function.RecordID ";
                                }
                                else
                                {
                                    string tck = "select IsSingleRecord from s_infsetdefine where tblcod='" + tbl.Replace("'", "''") + "'";
                                    object tobj = DataSource.ExecuteScalar(tck);
                                    string issing = tobj == null ? "" : !Convert.ToBoolean(tobj) ? " and " + tbl + "99=1" : "";
                                    tempjoin = tempjoin + "\r\n left join " + tbl + " on " + tKeyname + "=" + tbl + "." + tKey;
                                    joinwhere = joinwhere + "§" + tName + "|" + tbl + "| left join " + tbl + " on " + tKeyname + "=" + tbl + "." + tKey;
                                }
                            }
                            //（2）整理为 join
                            if (tbl.ToUpper() != tName && join.ToLower().IndexOf(" join " + tbl.ToLower() + " ") < 0)
                            {
                                if (tbl.ToLower().Trim() == "a02_function")
                                {
                                    string ttt = groupID.ToUpper() == "B" ? "A02.A0201b" : "A02.A00";
                                    join = join + "\r\n left join A02 on " + tKeyname + "=" + ttt + "   left join A02_Function on A02.RecordID=A02_Function.RecordID ";
                                }
                                else
                                {
                                    string tck = "select IsSingleRecord from s_infsetdefine where tblcod='" + tbl.Replace("'", "''") + "'";
                                    object tobj = DataSource.ExecuteScalar(tck);
                                    string issing = tobj == null ? "" : !Convert.ToBoolean(tobj) ? " and " + tbl + "99=1" : "";
                                    join = join + "\r\n left join " + tbl + " on " + tKeyname + "=" + tbl + "." + tKey;
                                }
                            }
                            if (dmgrp != "")  //查询字段是代码类型
                            {

                                fld = " isnull(" + fld + ",'" + defaValue + "') ";    //如：isnull(A02.A0201,'0') 
                                if (fld.ToUpper().IndexOf("A01.BJXA0110") >= 0)
                                {
                                    // DealSpecialField compares A01_JB03_R.DMCOD with the value
                                    // list instead of the isnull field, so a matching A01_JB03_R
                                    // entry limited to '{nodeid}' goes into joinwhere. That entry
                                    // is appended for every such condition and is not added to
                                    // join or tempjoin.
                                    tsql = DealSpecialField(fld, value1, Operator);
                                    tsql = "(" + tsql + ")";
                                    joinwhere = joinwhere + "§" + tName + "|A01_JB03_R| left join A01_JB03_R on A01_JB03_R.a00=A01.A00 and A01_JB03_R.nodeid='{nodeid}' ";
                                }
                                else
                                {
                                    string valuecode = QueryCommon.GetValue_Dmcod(value1, dmgrp);
                                    if (valuecode != string.Empty)//值
                                    {
                                        if (Operator == "107" || Operator == "101") //等于
                                        {
                                            tsql = fld + " in (" + valuecode + ") ";
                                        }
                                        else if (Operator == "108" || Operator == "106") //不等于
                                        {
                                            tsql = fld + " not in (" + valuecode + ") ";
                                        }
                                    }
                                    else
                                    {
                                        if (Operator == "107" || Operator == "101") //等于
                                        {
                                            tsql = fld + "= '" + defaValue + "' ";
                                        }
                                        else if (Operator == "108" || Operator == "106") //不等于
                                        {
                                            tsql = fld + "<> '" + defaValue + "' ";
                                        }

                                    }
                                }
                            }
                            else
                            {
                                string sign = ("CMGT".IndexOf(datatype.ToUpper()) >= 0) ? "'" : "";
                                if (value2 == "") //当value2为空时，将默认值赋给value2
                                    value2 = defaValue;
                                fld = " isnull(" + fld + "," + sign + defaValue + sign + ") ";

                                switch (Operator)
                                {
                                    case "107"://like
                                    case "108"://not like
                                        if (value1 != "")
                                            tsql = fld + " " + ExpValueCode + " '%" + value1.Replace("'", "''") + "%' ";   //用于模糊查询
                                        else if (Operator == "107")
                                            tsql = fld + "= " + sign + defaValue + sign + " ";
                                        else
                                            tsql = fld + "<> " + sign + defaValue + sign + " ";
                                        break;
                                    case "109"://介于
                                        if (value1 != "" && value2 != "")
                                        {
                                            tsql = fld + " BETWEEN '" + value1.Replace("'", "''") + "' AND '" + value2.Replace("'", "''") + "' ";
                                        }
                                        break;
                                    case "101":
                                    case "106":
                                        if (value1 == "")
                                            value1 = defaValue;
                                        tsql = fld + " " + ExpValueCode + " " + sign + value1.Replace("'", "''") + sign + " ";
                                        break;
                                    default:
                                        if (value1 != "")
                                        {
                                            tsql = fld + " " + ExpValueCode + " " + sign + value1.Replace("'", "''") + sign + " ";
                                        }
                                        break;
                                }
                            }
                            if (value1 != "")
                            {
                                feildxml = "<compare>" +
                                    "<compareid>" + Operator + "</compareid>" +
                                    "<name>" + ComCpt + "</name>" +
                                    "<value>" + ExpValueCode + "</value>" +
                                    "<element>" + dmvalue + "</element>" +
                                    "</compare>" +
                                    "<value1>" +
                                    "<name>" + str + "</name>" +
                                    "<value>" + value1 + "</value>" +
                                    "<datatype></datatype>" +
                                    "<isparameter>0</isparameter>" +
                                    "</value1>" +
                                    "<value2>" +
                                    "<name>" + value2 + "</name>" +
                                    "<value>" + value2 + "</value>" +
                                    "<datatype></datatype>" +
                                    "<isparameter>0</isparameter>" +
                                    "</value2>";
                                valuename = "<iteminfo>" + fldcpt + " " + ComCpt + " " + str + " " + value2 + "</iteminfo>";
                                feildxml = "<item id=\"" + ord.ToString() + "\">" +
                                    "<tblcod>" + tbl + "</tblcod>" +         //查询条件的表名 (如：A02)
                                    "<fldcod>" + fld + "</fldcod>" +           //查询的字段(如：isnull(A02.A0201,'0'))
                                    "<fldcpt>" + fldcpt + "</fldcpt>" +    //查询的名称:职位类别
                                    "<dmgrp>" + dmgrp + "</dmgrp>" +      //代码组
                                    "<datatype>" + datatype + "</datatype>" +     //查询字段的类型  (如：C)
                                    "<formula>" +
                                    "<not>0</not>" +
                                    "<bracket_left>\"\"</bracket_left>" +
                                    "<formula_left>" +
                                    "<name>" + fldcpt + "</name>" +
                                    "<value>" + fld + "</value>" +
                                    "<datatype>" + datatype + "</datatype>" +
                                    "</formula_left>" +
                                     feildxml +
                                    "<bracket_right>\"\"</bracket_right>" +
                                    "<logic>\"\"</logic>" +
                                    "</formula>" +
                                    valuename +
                                    "</item>";
                                ord++;
                            }
                        }
                    }
                    //（2）将表格的条件拼接起来形成  tsql
                    if (tsql == "")
                        tsql = "(1=1)";//防止逻辑条件中引用查询条件时，这个查询条件为空
                    else tsql = "(" + tsql + ")";
                    if (luoji != "")
                    {
                        sqlluoji = sqlluoji.Replace("[" + (i + 1) + "]", tsql);
                    }
                    else
                    {
                        sqlluoji = (sqlluoji == "") ? tsql : sqlluoji + ((tsql == "") ? "" : " and " + tsql);
                    }
                    itemXmls = (itemXmls == "") ? feildxml : itemXmls + feildxml;
                }
            }

            #endregion

            // innerTemp here carries only the select and its joins; the condition is returned
            // instead, after the '$'.
            innerTemp = "select distinct " + tKeyname + " as col1 from " + tName + " " + tempjoin;
            // The result always contains at least one '$', even when both parts are empty, so
            // Split('$')[1] in the caller exists.
            sqlluoji = joinwhere + "$" + sqlluoji;
            return sqlluoji.ToString();
        }
        #endregion

        #region 从前台组织的where拼装成sql语句，同时返回条件所需的join
        /// <summary>
        /// Same rules as GetWhere, except that innerTemp's joins are kept in the caller's tempjoin
        /// instead of a local list, so the caller gets them back. Each new table is checked
        /// separately against tempjoin and against join, so tempjoin can gain a table that join
        /// already had.
        /// </summary>
        private string GetWhereNew(string groupID, string where, string luoji, ref string join, ref string itemXmls, ref string innerTemp, ref string tempjoin)
        {
            string[] wheres = where.Split('$');
            string sqlluoji = luoji;
            int ord = 1;
            string tName = groupID + "01";
            string tKey = groupID + "00";
            string tKeyname = tName + "." + tKey;
            //在查询中，使用了A02表中的字段，就需要关联A02表，用于限制干部的职数信息
            if (wheres.Length > 0)
            {
                for (int i = 0; i < wheres.Length; i++)
                {
                    string tsql = "";
                    string feildxml = "";
                    string valuename = "";
                    string temp = wheres[i];
                    if (temp != "")
                    {
                        string[] items = temp.Split('|');
                        if (items.Length == 12)
                        {
                            string tbl = items[0];
                            string fld = items[1];
                            string fldcpt = items[2];
                            string datatype = items[3];
                            string dmgrp = items[4];
                            string Operator = items[6];
                            string ComCpt = items[7];
                            string ExpValueCode = items[8];
                            string value1 = items[10];
                            string value2 = items[11];
                            string dmvalue = items[9];
                            string str = (dmgrp == string.Empty) ? value1 : items[5];
                            #region 默认值设置
                            string defaValue = "";
                            if (datatype.ToUpper() == "G")
                                defaValue = "00000000-0000-0000-0000-000000000000";
                            else if ("BILDR".IndexOf(datatype.ToUpper()) >= 0)
                                defaValue = "0";
                            else if ("T".IndexOf(datatype.ToUpper()) >= 0)
                                defaValue = "1900-01-01";
                            #endregion
                            // tempjoin is the caller's list; in the Query branch it starts empty,
                            // so it ends up holding every condition table regardless of the
                            // display template's join.
                            if (tbl.ToUpper() != tName && tempjoin.ToLower().IndexOf(" join " + tbl.ToLower() + " ") < 0)
                            {
                                if (tbl.ToLower().Trim() == "a02_function")
                                {
                                    string ttt = groupID.ToUpper() == "B" ? "A02.A0201b" : "A02.A00";
                                    tempjoin = tempjoin + "\r\n left join A02 on " + tKeyname + "=" + ttt + "   left join A02_Function on A02.RecordID=A02_Function.RecordID ";
                                }
                                else
                                {
                                    string tck = "select IsSingleRecord from s_infsetdefine where tblcod='" + tbl.Replace("'", "''") + "'";
                                    object tobj = DataSource.ExecuteScalar(tck);
                                    string issing = tobj == null ? "" : !Convert.ToBoolean(tobj) ? " and " + tbl + "99=1" : "";
                                    tempjoin = tempjoin + "\r\n left join " + tbl + " on " + tKeyname + "=" + tbl + "." + tKey;
                                }
                            }
                            if (tbl.ToUpper() != tName && join.ToLower().IndexOf(" join " + tbl.ToLower() + " ") < 0)
                            {
                                if (tbl.ToLower().Trim() == "a02_function")
                                {
                                    string ttt = groupID.ToUpper() == "B" ? "A02.A0201b" : "A02.A00";
                                    join = join + "\r\n left join A02 on " + tKeyname + "=" + ttt + "   left join A02_Function on A02.RecordID=A02_Function.RecordID ";
                                }
                                else
                                {
                                    string tck = "select IsSingleRecord from s_infsetdefine where tblcod='" + tbl.Replace("'", "''") + "'";
                                    object tobj = DataSource.ExecuteScalar(tck);
                                    string issing = tobj == null ? "" : !Convert.ToBoolean(tobj) ? " and " + tbl + "99=1" : "";
                                    join = join + "\r\n left join " + tbl + " on " + tKeyname + "=" + tbl + "." + tKey;
                                }
                            }
                            if (dmgrp != "")
                            {
                                fld = " isnull(" + fld + ",'" + defaValue + "') ";
                                if (fld.ToUpper().IndexOf("A01.BJXA0110") >= 0)
                                {
                                    #region 处理有附加数据的特殊字段
                                    string[] valuelist = value1.Split(',');
                                    string temptxt = ("107|108".IndexOf(Operator) < 0) ? "" : Operator == "108" ? " and " : " Or ";
                                    string temptxt2 = ("107|108".IndexOf(Operator) >= 0) ? "%" : "";
                                    string temptxt3 = ExpValueCode;
                                    string temptxt4 = ("107|108".IndexOf(Operator) >= 0) ? " " : "";
                                    for (int ii = 0; ii < valuelist.Length; ii++)
                                    {
                                        tsql = (tsql == "") ? fld + temptxt4 + temptxt3 + " '" + temptxt2 + valuelist[ii] + temptxt2 + "'" : tsql + temptxt + fld + temptxt4 + temptxt3 + " '" + temptxt2 + valuelist[ii] + temptxt2 + "'";
                                    }
                                    tsql = (tsql == "") ? "" : "(" + tsql + ")";
                                    #endregion
                                }
                                else
                                {
                                    string valuecode = QueryCommon.GetValue_Dmcod(value1, dmgrp);
                                    if (valuecode != string.Empty)
                                    {
                                        if (Operator == "107" || Operator == "101")
                                        {
                                            tsql = fld + " in (" + valuecode + ") ";
                                        }
                                        else if (Operator == "108" || Operator == "106")
                                        {
                                            tsql = fld + " not in (" + valuecode + ") ";
                                        }
                                    }
                                    else
                                    {
                                        if (Operator == "107" || Operator == "101")
                                        {
                                            tsql = fld + "= '" + defaValue + "' ";
                                        }
                                        else if (Operator == "108" || Operator == "106")
                                        {
                                            tsql = fld + "<> '" + defaValue + "' ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                string sign = ("CMGT".IndexOf(datatype.ToUpper()) >= 0) ? "'" : "";
                                if (value2 == "")
                                    value2 = defaValue;
                                fld = " isnull(" + fld + "," + sign + defaValue + sign + ") ";

                                switch (Operator)
                                {
                                    case "107"://like
                                    case "108"://not like
                                        if (value1 != "")
                                            tsql = fld + " " + ExpValueCode + " '%" + value1.Replace("'", "''") + "%' ";
                                        else if (Operator == "107")
                                            tsql = fld + "= " + sign + defaValue + sign + " ";
                                        else
                                            tsql = fld + "<> " + sign + defaValue + sign + " ";
                                        break;
                                    case "109"://介于
                                        if (value1 != "" && value2 != "")
                                        {
                                            tsql = fld + " BETWEEN '" + value1.Replace("'", "''") + "' AND '" + value2.Replace("'", "''") + "' ";
                                        }
                                        break;
                                    case "101":
                                    case "106":
                                        if (value1 == "")
                                            value1 = defaValue;
                                        tsql = fld + " " + ExpValueCode + " " + sign + value1.Replace("'", "''") + sign + " ";
                                        break;
                                    default:
                                        if (value1 != "")
                                        {
                                            tsql = fld + " " + ExpValueCode + " " + sign + value1.Replace("'", "''") + sign + " ";
                                        }
                                        break;
                                }
                            }
                            if (value1 != "")
                            {
                                feildxml = "<compare>" +
                                    "<compareid>" + Operator + "</compareid>" +
                                    "<name>" + ComCpt + "</name>" +
                                    "<value>" + ExpValueCode + "</value>" +
                                    "<element>" + dmvalue + "</element>" +
                                    "</compare>" +
                                    "<value1>" +
                                    "<name>" + str + "</name>" +
                                    "<value>" + value1 + "</value>" +
                                    "<datatype></datatype>" +
                                    "<isparameter>0</isparameter>" +
                                    "</value1>" +
                                    "<value2>" +
                                    "<name>" + value2 + "</name>" +
                                    "<value>" + value2 + "</value>" +
                                    "<datatype></datatype>" +
                                    "<isparameter>0</isparameter>" +
                                    "</value2>";
                                valuename = "<iteminfo>" + fldcpt + " " + ComCpt + " " + str + " " + value2 + "</iteminfo>";
                                feildxml = "<item id=\"" + ord.ToString() + "\">" +
                                    "<tblcod>" + tbl + "</tblcod>" +
                                    "<fldcod>" + fld + "</fldcod>" +
                                    "<fldcpt>" + fldcpt + "</fldcpt>" +
                                    "<dmgrp>" + dmgrp + "</dmgrp>" +
                                    "<datatype>" + datatype + "</datatype>" +
                                    "<formula>" +
                                    "<not>0</not>" +
                                    "<bracket_left>\"\"</bracket_left>" +
                                    "<formula_left>" +
                                    "<name>" + fldcpt + "</name>" +
                                    "<value>" + fld + "</value>" +
                                    "<datatype>" + datatype + "</datatype>" +
                                    "</formula_left>" +
                                    feildxml +
                                    "<bracket_right>\"\"</bracket_right>" +
                                    "<logic>\"\"</logic>" +
                                    "</formula>" +
                                    valuename +
                                    "</item>";
                                ord++;
                            }
                        }
                    }
                    if (tsql == "")
                        tsql = "(1=1)";//防止逻辑条件中引用查询条件时，这个查询条件为空
                    else tsql = "(" + tsql + ")";
                    if (luoji != "")
                    {
                        sqlluoji = sqlluoji.Replace("[" + (i + 1) + "]", tsql);
                    }
                    else
                    {
                        sqlluoji = (sqlluoji == "") ? tsql : sqlluoji + ((tsql == "") ? "" : " and " + tsql);
                    }
                    itemXmls = (itemXmls == "") ? feildxml : itemXmls + feildxml;
                }
            }
            innerTemp = "select distinct " + tKeyname + " as col1 from " + tName + " " + tempjoin;
            // Unlike NewGetWhere, innerTemp here also gets the combined condition as its where
            // clause when there is one.
            innerTemp = (sqlluoji == "") ? innerTemp : innerTemp + " where " + sqlluoji;

            return sqlluoji.ToString();
        }
        #endregion

        /// <summary>
        /// 将4个sql语句拼装为一个xml，用于反解
        /// </summary>
        public string GetResultXml(string displayid, string sqlselect, string sqljoin, string sqlwhere, string sqlorder)
        {
            // Produces an <sql> element holding displaytempid and an empty tempid, then select,
            // join, where and order, each with its text in one CDATA section, e.g.
            // <sql><displaytempid>id</displaytempid><tempid /><select><![CDATA[select
            // ...]]></select>...</sql>.
            XmlDocument xmlDoc = new XmlDocument();
            XmlDocumentFragment xmlDocFrag = xmlDoc.CreateDocumentFragment();

            XmlElement XmlSqlNode = xmlDoc.CreateElement("sql");
            XmlElement XmlDisIDNode = xmlDoc.CreateElement("displaytempid");
            XmlDisIDNode.InnerText = displayid;
            XmlElement XmlTempIDNode = xmlDoc.CreateElement("tempid");

            XmlElement selectNode = xmlDoc.CreateElement("select");
            XmlElement joinNode = xmlDoc.CreateElement("join");
            XmlElement whereNode = xmlDoc.CreateElement("where");
            XmlElement orderNode = xmlDoc.CreateElement("order");

            string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
            // Only system 2000 gets the node restriction here, and only when the join lacks " as
            // Node_R on ". The group letter is the first character of the display template's
            // GroupId, so "A01" gives A01_Node_R joined on A01.A00. The next line needs
            // Session["isTopNode"] to be set after checkTopNode.
            if (HttpContext.Current.Session["System_ID"] + "" == "2000")
            {
                new QueryResultAction().checkTopNode();
                DisplayTemplateSQLClause sqlClause = new DisplayTemplateSQLClause(displayid);
                if (sqljoin.IndexOf(" as Node_R on ") < 0)
                {
                    if (HttpContext.Current.Session["isTopNode"].ToString() != "1")
                    {
                        sqljoin = sqljoin + "  inner join " + sqlClause.GroupId.Substring(0, 1) + "01_Node_R  as Node_R on   " + sqlClause.GroupId.Substring(0, 1) + "01." + sqlClause.GroupId.Substring(0, 1) + "00=Node_R." + sqlClause.GroupId.Substring(0, 1) + "00 and (Node_R.NodeID " +
                        "  in  ( " +
                          "select distinct nodeid from Z_NodeTree  " +
                          "  where dbo.IsParentChildNode('" + nodeid + "' , Z_NodeTree.nodeid)=1) " +
                        "or Node_R.NodeID='" + nodeid + "') ";
                    }
                    else
                    {
                        sqljoin = sqljoin + "  inner join " + sqlClause.GroupId.Substring(0, 1) + "01_Node_R as Node_R on   " + sqlClause.GroupId.Substring(0, 1) + "01." + sqlClause.GroupId.Substring(0, 1) + "00=Node_R." + sqlClause.GroupId.Substring(0, 1) + "00 ";
                    }
                }
            }
            // select, join and order are stored as given; only where is adjusted below.
            XmlCDataSection cDataSelect = xmlDoc.CreateCDataSection(sqlselect);
            XmlCDataSection cDataJoin = xmlDoc.CreateCDataSection(sqljoin);
            // The reverse of the stripping in Execute: a condition longer than five characters
            // that does not start with where gets " where " prepended, e.g. "a.x=1 and b=2"
            // becomes " where a.x=1 and b=2". Shorter text is stored as given.
            if (sqlwhere.Length > 5)//判断sqlwhere的前5个字符是不是where
            {
                string whereStr = sqlwhere.TrimStart(' ').ToLower().Substring(0, 5);
                if (whereStr != "where")
                {
                    sqlwhere = " where " + sqlwhere;
                }
            }
            XmlCDataSection cDataWhere = xmlDoc.CreateCDataSection(sqlwhere);
            XmlCDataSection cDataOrder = xmlDoc.CreateCDataSection(sqlorder);

            selectNode.AppendChild(cDataSelect);
            joinNode.AppendChild(cDataJoin);
            whereNode.AppendChild(cDataWhere);
            orderNode.AppendChild(cDataOrder);

            XmlSqlNode.AppendChild(XmlDisIDNode);
            XmlSqlNode.AppendChild(XmlTempIDNode);
            XmlSqlNode.AppendChild(selectNode);
            XmlSqlNode.AppendChild(joinNode);
            XmlSqlNode.AppendChild(whereNode);
            XmlSqlNode.AppendChild(orderNode);

            xmlDocFrag.AppendChild(XmlSqlNode);

            // Returning the fragment's InnerXml yields the bare <sql> element without an XML
            // declaration.
            return xmlDocFrag.InnerXml;
        }

        /// <summary>
        /// Maps operator ids to SQL: 101 =, 102 &gt;, 103 &gt;=, 104 &lt;, 105 &lt;=, 106 &lt;&gt;,
        /// 107 like, 108 not like. Any other id, including 109, gives an empty string.
        /// </summary>
        private string GetOperateValue(string operatorID)
        {
            string value = "";

            if (operatorID == "101")
            {
                value = "=";
            }
            else if (operatorID == "102")
            {
                value = ">";
            }
            else if (operatorID == "103")
            {
                value = ">=";
            }
            else if (operatorID == "104")
            {
                value = "<";
            }
            else if (operatorID == "105")
            {
                value = "<=";
            }
            else if (operatorID == "106")
            {
                value = "<>";
            }
            else if (operatorID == "107")
            {
                value = "like";
            }
            else if (operatorID == "108")
            {
                value = "not like";
            }
            return value;
        }

        /// <summary>
        /// Fills the ref clauses from the stored display template and returns true. When the DAO
        /// finds nothing it returns false and leaves every ref argument untouched. The Guid
        /// constructor throws for an id that is not a GUID.
        /// </summary>
        private bool GetDisplayTemplateSql(string displayid, ref string sqlselect, ref string sqlwhere, ref string sqljoin, ref string sqlorder, ref string group)
        {
            bool success = false;
            BAP_QUERY_DISPLAY_TEMPLATEDAO disDAO = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            Guid disGuid = new Guid(displayid);
            BAP_QUERY_DISPLAY_TEMPLATE disTemplate = disDAO.GetBAP_QUERY_DISPLAY_TEMPLATE(disGuid);
            if (disTemplate != null)
            {
                sqlselect = disTemplate.SqlSelect;
                // Forces distinct by replacing the first seven characters, which the code takes to
                // be "select ": "select A01.A0101 from" becomes "select  distinct A01.A0101 from".
                // A select that mentions distinct anywhere is kept as is.
                if (sqlselect.Length > 7 && sqlselect.ToLower().IndexOf("distinct") < 0)
                {
                    sqlselect = "select  distinct " + sqlselect.Substring(7);
                }
                sqlorder = disTemplate.SqlOrderBy;
                sqljoin = disTemplate.SqlJoin;
                sqlwhere = disTemplate.SqlWhere;
                success = true;
                // The group letter drives the Node_R join in Execute. A GroupId longer than one
                // character that contains A or a, e.g. "A01", is cut to its first character; any
                // other value is used whole.
                if (disTemplate.GroupId.Length > 1 && disTemplate.GroupId.ToUpper().IndexOf("A") > -1)
                {
                    group = disTemplate.GroupId.Substring(0, 1);
                }
                else
                {
                    group = disTemplate.GroupId;
                }
            }
            return success;
        }

        /// <summary>
        /// 通用查询时，常用查询的时候调用，用于加入单位的选择部分的Join
        /// </summary>
        private string GetJoin(string paramstr, string treetype, string gktype, string node)
        {
            // roleSql is the user's unit-right subquery; most candidate unit lists below are inner
            // joined to it on b00, and it is also the fallback when no candidate is chosen.
            string roleSql = UserRight.GetUnitRight();
            string rjoinsql = "";
            string ryjoin = "";
            // paramstr is a '^'-separated list such as "k1=v1^k2=v2"; the key is everything before
            // the first '=' and the value everything after it.
            string[] paras = paramstr.Split('^');
            NewOrgTreeLoadPara m_newPara = new NewOrgTreeLoadPara();
            m_newPara.IsLoadUnitSelf = "1";
            Unit UnitSearch = new Unit();
            string nodegroup_ids = "";
            string nodetype_ids = "";
            string tunitid = "";
            string unitid = "";
            for (int i = 0; i < paras.Length; i++)
            {
                if (paras[i] != "")
                {
                    string[] keyvalue = new string[2] { "", "" };
                    keyvalue[0] = paras[i].Substring(0, paras[i].IndexOf('='));
                    keyvalue[1] = paras[i].Substring(paras[i].IndexOf('=') + 1);
                    // Spaces are removed from the key and underscores turned into hyphens before
                    // the comparison with the fixed keys below, so a key posted with underscores
                    // still matches.
                    keyvalue[0] = keyvalue[0].Replace(" ", "");
                    keyvalue[0] = keyvalue[0].Replace("_", "-");
                    // Empty values are ignored, and a later entry with the same key overwrites an
                    // earlier one.
                    if (keyvalue[1] != "")
                    {
                        if (keyvalue[0].ToLower() == "affdd3c5-4293-48c9-ad73-b29071a59209")//递归起始节点
                        { unitid = keyvalue[1].Replace("'", "''"); }
                        if (keyvalue[0].ToLower() == "2cb5c0b4-554e-4b92-9e1d-d4cb53454f6b")//统计串
                        { tunitid = keyvalue[1]; }
                        if (keyvalue[0].ToLower() == "5d278ba1-6384-44c8-8316-a342c71dd20b")//组织节点名称
                        { nodegroup_ids = keyvalue[1].Replace("'", "''"); }
                        if (keyvalue[0].ToLower() == "80076796-c210-4174-bc3c-4dedab56b0b9")//编制节点名称
                        { nodetype_ids = keyvalue[1].Replace("'", "''"); }
                    }
                }
            }
            // The steps below run in order and each match overwrites rjoinsql: a single start
            // unit, then default unit lists, then the helper SQL for tunitid, then nodegroup_ids,
            // then nodetype_ids. If nothing is chosen, the result falls back to roleSql.
            if (tunitid == "" && unitid != "")//若统计串为空且统计的起始节点不为空
            {
                if (treetype == "1")
                {
                    // {0} is the unit id, {1} the gktype echoed as a column and {2} the role
                    // subquery, so the result is that one unit at level 0, and only if the user
                    // may see it.
                    rjoinsql = "select B01.b00,'{1}' as gktype,0 as lev from b01 \r\n                      inner join ({2}) as ur on ur.b00=b01.b00 \r\n                      where b01.b00='{0}'";
                    rjoinsql = string.Format(rjoinsql, unitid, gktype, roleSql);
                }
                else
                {
                    rjoinsql = "select B01.b00,'' as gktype,0 as lev from b01  inner join ( " + roleSql + " ) as ur on ur.b00=b01.b00  where b01.b00='" + unitid + "'";
                }
            }
            if (tunitid == "" && unitid == "")//若统计串和统计的起始节点都为空
            {
                if (treetype == "1")
                {
                    IList dmlist = null;
                    DataRow dmrow = null;
                    string dmcod = "";
                    // With no start unit and treetype 1, gk1, gk2 and gk3 each take the first code
                    // row from the matching Unit method and list up to ten of the user's units
                    // carrying that code. An empty code list makes dmlist[0] throw, which DWSearch
                    // catches.
                    if (gktype == "gk1")
                    {
                        dmlist = UnitSearch.GetMinGuiKou1Dmcod();
                        dmrow = dmlist[0] as DataRow;
                        dmcod = dmrow["Dmcod"].ToString();
                        rjoinsql = "select top 10 B01.b00,'{1}' as gktype,0 as lev from b01 \r\n                        inner join ({2}) as ur on ur.b00=b01.b00 \r\n                        inner join b01_jb02_r br on br.b00=b01.b00 where br.dmcod='{0}'";
                        rjoinsql = string.Format(rjoinsql, dmcod, gktype, roleSql);
                    }
                    if (gktype == "gk2")
                    {
                        dmlist = UnitSearch.GetMinGuiKou2Dmcod();
                        dmrow = dmlist[0] as DataRow;
                        dmcod = dmrow["Dmcod"].ToString();
                        rjoinsql = "select top 10 B01.b00,'{1}' as gktype,0 as lev from b01 \r\n                        inner join ({2}) as ur on ur.b00=b01.b00 \r\n                        where b01.bjxb0121='{0}'";
                        rjoinsql = string.Format(rjoinsql, dmcod, gktype, roleSql);
                    }
                    if (gktype == "gk3")
                    {
                        dmlist = UnitSearch.GetMinGuiKou3Dmcod();
                        dmrow = dmlist[0] as DataRow;
                        dmcod = dmrow["Dmcod"].ToString();
                        rjoinsql = "select top 10 B01.b00,'{1}' as gktype,0 as lev from b01 \r\n                        inner join ({2}) as ur on ur.b00=b01.b00 \r\n                        where b01.bjxb0131='{0}'";
                        rjoinsql = string.Format(rjoinsql, dmcod, gktype, roleSql);
                    }
                }
                else
                {
                    // Other tree types take up to ten of the user's units.
                    rjoinsql = "select top 10 B01.b00,'' as gktype,0 as lev from b01 \r\n                    inner join ({0}) as ur on ur.b00=b01.b00 ";
                    rjoinsql = string.Format(rjoinsql, roleSql);
                }
            }
            // A non-empty tunitid is handled only for treetype 1, by the Unit helper matching
            // gktype; other tree types fall back to roleSql unless a later step sets a list.
            if (tunitid != "")//若统计串不为空
            {
                if (treetype == "1")
                {
                    if (gktype == "gk1")
                    {
                        rjoinsql = UnitSearch.GetDanWeiGuiKou1_SubDanWei_Sql(unitid, tunitid, node, "", "0", m_newPara);
                    }
                    if (gktype == "gk2")
                    {
                        rjoinsql = UnitSearch.GetDanWeiGuiKou2_SubDanWei_Sql(unitid, tunitid, node, "", "0", m_newPara);
                    }
                    if (gktype == "gk3")
                    {
                        rjoinsql = UnitSearch.GetDanWeiGuiKou3_SubDanWei_Sql(unitid, tunitid, node, "", "0", m_newPara);
                    }
                }
            }
            // nodegroup_ids overrides everything before it: the result becomes the units related
            // to any node of that group that the user may see.
            if (nodegroup_ids != "")//若存在组织机构节点
            {
                rjoinsql = " select distinct br.b00,'' as gktype,0 as lev from b01_node_r br inner join Z_Node_ZENVEREX_Group_R ngr on br.nodeid=ngr.nodeid inner join ( " + roleSql + " ) as ur on ur.b00=br.b00 where ngr.groupid='" + nodegroup_ids + "'";
            }
            // nodetype_ids overrides again, using b01_jb02_r for treetype 1 and b01_node_r for
            // treetype 0; other tree types keep the previous choice.
            if (nodetype_ids != "")//按照编制节点查找机构
            {
                if (treetype == "1")
                {
                    rjoinsql = " select distinct br.b00,'' as gktype,0 as lev from b01_jb02_r br inner join ( " + roleSql + " ) as ur on ur.b00=br.b00 where br.nodeid='" + nodetype_ids + "'";
                }
                else if (treetype == "0")
                {
                    rjoinsql = " select distinct br.b00,'' as gktype,0 as lev from b01_node_r br  inner join ( " + roleSql + " ) as ur on ur.b00=br.b00 where br.nodeid='" + nodetype_ids + "'";
                }
            }
            // When nothing matched, the plain role subquery is used, so the join still limits rows
            // to the user's units.
            if (rjoinsql == "")
            {
                rjoinsql = roleSql;
            }
            if (rjoinsql != "")
            {
                // The join is on B01.b00, e.g. " inner join (<units>) as tdw on B01.b00 = tdw.B00
                // ", so the caller's statement must contain B01. An empty roleSql with no other
                // match returns an empty string and adds no restriction.
                ryjoin = " inner join (" + rjoinsql + ") as tdw on B01.b00 = tdw.B00 ";
            }
            return ryjoin;
        }



        /// <summary>
        /// 查询模板名称重复检查和SQL语句的合法性检查
        /// </summary>
        /// <param name="type">Addcheck：Add时的检查；其他：Super时的检查</param>
        private void CheckSql(string type, string TemplateType, string tempName, string sql, ref string errormessage)
        {
            // errormessage is both input and output: the SQL test runs only while it is still
            // empty, so the caller has to pass "". Any exception, from the name lookup or from the
            // test query, becomes one generic message.
            try
            {
                // Only the exact type "Addcheck" looks for a template name the current user
                // already owns; the lookup matches on user and name only.
                if (type == "Addcheck")
                {
                    //检查模板名称是否已经相同
                    string userID = UserRight.GetUserId();
                    string sql1 = "SELECT top 1 t.TemplateID FROM BAP_QUERY_TEMPLATE t INNER JOIN BAP_User_Query_Template_R ut ON ut.QueryTemplateID = t.TemplateID " +
                       "WHERE (ut.UserID = '" + userID + "') and templatename='" + (tempName ?? "").Replace("'", "''") + "'";
                    string id = DataSource.ExecuteScalar(sql1) + "";

                    if (id != "") errormessage = "当前用户已经在同一模板分类下建立同名查询模板";
                }
                //检查SQL语句的合法性
                if (errormessage == "")
                {
                    // Executing the statement proves it runs; its rows are discarded, and the top
                    // 1 added by Execute keeps the result small.
                    DataTable dtt = DataSource.ExecuteQuery(sql);
                    errormessage = "ok";
                }
            }
            catch (Exception ex)
            {
                errormessage = "当前查询条件组成的查询语句有错，请检查";
            }
        }

        /// <summary>
        /// Builds the A01.BJXA0110 condition for NewGetWhere against A01_JB03_R.DMCOD: an in list
        /// for 107 and a not in list for 108, with the comma-separated value quoted item by item.
        /// For example, "01,02" with 107 gives " A01_JB03_R.DMCOD  in  ('01','02') ". Any other
        /// field or operator returns an empty string.
        /// </summary>
        private string DealSpecialField(string field, string value, string operatorID)
        {
            //处理  操作列表 中中包括了附加数据的特殊字段  
            string ste = "";
            string selec = field;
            if (field.IndexOf("A01.BJXA0110") >= 0 && ("107|108".IndexOf(operatorID) >= 0))
            {
                selec = "A01_JB03_R.DMCOD";
                string typecod = "'" + value.Replace("'", "''").Replace(",", "','") + "'";
                string txtoperatorID = (operatorID == "107") ? " in " : " not in ";
                ste = " {0} {1} ({2}) ";
                ste = string.Format(ste, selec, txtoperatorID, typecod);
            }
            return ste;
        }
    }
}
