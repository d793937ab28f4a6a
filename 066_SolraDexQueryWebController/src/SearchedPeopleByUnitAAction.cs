/*
 * Builds a person list query for one dw value. It takes the SQL pieces of a display template, then
 * adds joins and filters chosen by tjtype, plus one extra filter chosen by type and name. It
 * assembles a single SQL string and an XML copy of the pieces. Both go into the form context
 * together with paging, style, toolbar and forwarding options from the request. When no displayid
 * is given, a fixed default template is used and each tjtype branch adds its fuller set of joins
 * and status filters.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.Query.Data;
using System.Xml;
using SolraDex.GBXXGL.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Query.Web.Controller
{
    public class SearchedPeopleByUnitAAction :SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Static, so it is read once when the class is first used and shared by all requests.
        /// </summary>
        private static string nodeid = UserRight.GetNodeId();

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tjtype = QueryWebCommon.GetContextValue(request, form, "tjtype");
            string type = QueryWebCommon.GetContextValue(request, form, "type");
            // dw and name are quote-escaped because they are placed inside literals below. The
            // other parameters are not.
            string dw = SqlText(QueryWebCommon.GetContextValue(request, form, "dw"));
            string name = SqlText(QueryWebCommon.GetContextValue(request, form, "name"));            
            string displayid = QueryWebCommon.GetContextValue(request, form, "displayid");
            string grade = QueryWebCommon.GetContextValue(request, form, "grade");
            // grade is converted by NodeConstantOption and later placed unquoted in an IN list, so
            // the converted value must already be list syntax.
            grade = NodeConstantOption.GetConstantDBValue(grade);

            string header = QueryWebCommon.GetContextValue(request, form, "header");

            string showclass = QueryWebCommon.GetContextValue(request, form, "showclass");
            string liststyle = QueryWebCommon.GetContextValue(request, form, "dataliststyle");
            string tempType = QueryWebCommon.GetContextValue(request, form, "tempType");
            string toolbarStyle = QueryWebCommon.GetContextValue(request, form, "toolBarStyle");
            string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");

            // An empty list style falls back to "list".
            if (liststyle == "")
                liststyle = "list";

            if (header != "")
                form.Ctx.Put("header", header); //查询结果头信息

            string forward = QueryWebCommon.GetContextValue(form, request, "forward");
            string isWinOpen = QueryWebCommon.GetContextValue(form, request, "isWinOpen");

            string rightnodestr = UserRight.GetPersonRight();
            // flog is true only when the default template is chosen. Only then do the tjtype
            // branches add the full joins and status filters and build innersql.
            bool flog = false;
            if (displayid == "")
            {
                //默认值,缺省使用第一个模板展现数据
                displayid = "64880636-8C5D-4AD1-9E32-BE670BB20AAD";
                flog = true;
            }
            string sqlorder = "";

            string sqljoin = "";
            string sqlwhere = "";
            string sqlselect = "";
            string cjwhere = "";
            string sqlstr = "";


            string jbwhere = "";
            string jbinner = "";
            string tempjbwhere = "";
            string innersql = "";

            #region TemplateBrowsePage

            BAP_QUERY_DISPLAY_TEMPLATE displaytemplate = new BAP_QUERY_DISPLAY_TEMPLATE();
            BAP_QUERY_DISPLAY_TEMPLATEDAO displaytemplatedao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

            // If no template is found, the SQL pieces stay empty and sqlstr stays empty.
            displaytemplate = displaytemplatedao.GetBAP_QUERY_DISPLAY_TEMPLATE(displayid);
            if (displaytemplate != null)
            {
                sqlselect = displaytemplate.SqlSelect;
                sqljoin = displaytemplate.SqlJoin;
                sqlwhere = displaytemplate.SqlWhere;
                sqlorder = displaytemplate.SqlOrderBy;
            }           

            #endregion

            #region 根据传入参数，加入相应限制
            // Adds one equality filter on the clicked value in name. Types other than "1" to "6"
            // add none. Each filter starts with "and" so it can follow the dw condition directly.
            switch (type)
            {
                case "1":
                    cjwhere = "and A01.A0104='" + name + "'";
                    break;
                case "2":
                    cjwhere = "and A01.A0117='" + name + "'";
                    break;
                case "3":
                    // isnull maps a NULL column to '不详', so rows with no value can still be
                    // matched by that text.
                    cjwhere = "and isnull(A01_Function.BJJA08_BJJA0801_Closed,'不详')='" + name + "'";
                    break;
                case "4":
                    cjwhere = "and isnull(A01_Function.A02_A0215_DPC,'不详')='" + name + "'";
                    break;
                case "5":
                    cjwhere = "and dbo.A01_A0107_Age(A01.A0107)='"+name+"'";
                    break;
                case "6":
                    cjwhere = "and A01.A0141='" + name + "'";
                    break;
            }
            #endregion

            //根据单位类型及查询模板确定数据 0：本单位  1：虚拟单位 2：工作简历 3：任免表
            if (tjtype == "1")
            {

                // 目标数据范围
                if (flog)
                {
                    string nodejb = NodeConstantOption.GetCurrentNodeJb03();
                    // rightnodestr and nodejb are used as derived tables. They must be SELECT
                    // statements returning a00 and cvalue respectively.
                    jbinner = "INNER JOIN A02 ON A01.A00=A02.A00 and a02.BJXA0226 =1 and a02.a0255 <>'0' " +
                               " inner join ( " + rightnodestr + " ) as pr on pr.a00=a01.a00" +
                               " left join A01_Jb03_r ar on  ar.a00=a01.a00"+
                               " inner join (" + nodejb + ") as pjb03 on pjb03.cvalue=ar.dmcod ";
                    jbwhere = " A02.A0201b='" + dw + "' and A01.BJXA0109=1 and A02.BJXA0204=0 and A02.A0255<>'0'" + cjwhere;
                    // innersql is a standalone distinct id query over the same joins. It reaches
                    // the view as "tempinner".
                    innersql = "select distinct a01.A00 as col1 from A01 " + jbinner +
                          " left join A01_Function  on A01_Function.A00=A01.a00 where " + jbwhere;
                }
                else
                {
                    // With a caller-chosen template only the right-list join is added. The A02
                    // condition then depends on the template's own joins supplying A02.
                    jbinner = "inner join ( " + rightnodestr + " ) as pr on pr.a00=a01.a00 ";
                    jbwhere = " A02.A0201b='" + dw + "' " + cjwhere;
                }
                
            }
            else if (tjtype == "2")
            {
                if (flog)
                {
                    jbinner = "inner join  BJJA23 on  BJJA23.A00=A01.A00 and BJJA2399=1" +
                               " inner join ( " + rightnodestr + " ) as pr on pr.a00=a01.a00 ";
                    // In this case the default template also restricts BJJA2314 to '2', '3' or
                    // '5', on top of the dw and BJJA2399 conditions.
                    jbwhere = " BJJA23.BJJA2301B='" + dw + "' and A01.BJXA0109=1 and (BJJA23.BJJA2314='2' or BJJA23.BJJA2314='3' or BJJA23.BJJA2314='5') " + cjwhere;
                    innersql = "select distinct a01.A00 as col1 from A01 " + jbinner +
                          " left join A01_Function  on A01_Function.A00=A01.a00 where " + jbwhere;
                }
                else
                {
                    jbinner = " inner join ( " + rightnodestr + " ) as pr on pr.a00=a01.a00 ";
                    // As with A02, this condition depends on the chosen template joining BJJA23.
                    jbwhere = " BJJA23.BJJA2301B='" + dw + "' " + cjwhere;
                }

                // 增加对照人员类别简历工作节点
                if (grade.Length > 0)
                {
                    // The grade list is appended after cjwhere, so it narrows every variant of
                    // this branch.
                    jbwhere = jbwhere + " and BJJA2303 in (" + grade + ")";
                }
                // tempjbwhere is built only for tjtype "2" and reaches the view as "innersql".
                tempjbwhere = "select a00 as col1 from BJJA23 where " + jbwhere;
            }
            else if (tjtype == "3")
            {
                if (flog)
                {
                    jbinner = "inner join A31 on A31.A00=A01.A00" +
                                " inner join ( " + rightnodestr + " ) as pr on pr.a00=a01.a00 ";
                    // The A31 branch uses the same condition with or without the default template.
                    // Only the join differs.
                    jbwhere = " A31.A3117B='" + dw + "' " + cjwhere;
                }
                else
                {
                    jbinner = " inner join ( " + rightnodestr + " ) as pr on pr.a00=a01.a00 ";
                    jbwhere = " A31.A3117B='" + dw + "' " + cjwhere;
                }
            }
            // The added joins come after the template's own joins.
            sqljoin += jbinner;
            if (sqlwhere.Length >5)
            {
                // Strips a leading WHERE keyword, ignoring case, so the filter can be combined
                // with jbwhere. For example, " WHERE a=1" is trimmed to "WHERE a=1", matches
                // "where", and becomes " a=1". Filters of five characters or fewer are not
                // checked.
                string tempwhere = sqlwhere.TrimStart(' ').ToLower().PadRight(5).Substring(0, 5);
                if (tempwhere == "where")
                {
                    sqlwhere = sqlwhere.TrimStart(' ').Remove(0, 5);
                }
            }            
            if (sqlwhere!=string.Empty)
            {
                // A non-empty template filter gets jbwhere added with " and ". Otherwise jbwhere
                // stands alone, possibly empty.
                sqlwhere += jbwhere != "" ? " and " + jbwhere : "";
            }
            else
            {
                sqlwhere = jbwhere;
            }
            //书写语句
            if (sqlselect != "")
            {
                 // Without a template SELECT no SQL string is produced, but the XML below is still
                 // built.
                 sqlstr = sqlselect + " " + sqljoin;
                 if (sqlwhere != string.Empty) 
                 {
                     // WHERE is added only when some filter exists.
                     sqlstr += " where " + sqlwhere;
                 }
                 sqlstr += " " + sqlorder;
            }
            //组合xml文档
            string resultXml = GetResultXml(displayid, sqlselect, sqljoin, sqlwhere, sqlorder);

            // The SQL string is URL-encoded for the view. The XML copy is passed as is.
            form.Ctx.Put("sql", HttpUtility.UrlEncode(sqlstr));
            form.Ctx.Put("display", displayid);
            form.Ctx.Put("forw", forward);
            form.Ctx.Put("sqlxml", resultXml);          
            form.Ctx.Put("class", showclass);
            form.Ctx.Put("liststyle", liststyle);

            form.Ctx.Put("liststyle", liststyle);
            form.Ctx.Put("innersql", tempjbwhere);
            form.Ctx.Put("tempY", tempType);
            form.Ctx.Put("tempinner", innersql);
            form.Ctx.Put("toolbar", toolbarStyle);

            form.Ctx.Put("psize", pagesize);
            form.Ctx.Put("isWO", isWinOpen);

            return mapping.FindForward("success");

        }

        /// <summary>
        /// Wraps the pieces as an SQL element holding DisplayTempId, an empty TempId, and Select,
        /// Join, Where and Order as CDATA sections, then returns the fragment's markup. The Where
        /// section always begins with " where ", even when the filter is empty.
        /// </summary>
        private string GetResultXml(string displayid, string sqlselect, string sqljoin, string sqlwhere, string sqlorder)
        {
            XmlDocument xmlDoc = new System.Xml.XmlDocument();
            XmlDocumentFragment xmlDocFrag = xmlDoc.CreateDocumentFragment();
            XmlElement selectSqlXml = xmlDoc.CreateElement("SQL");

            XmlElement displayTempIdXml = xmlDoc.CreateElement("DisplayTempId");
            displayTempIdXml.InnerText = displayid;
            XmlElement tempIdXML = xmlDoc.CreateElement("TempId");

            XmlElement selectXML = xmlDoc.CreateElement("Select");
            XmlElement joinXML = xmlDoc.CreateElement("Join");
            XmlElement whereXML = xmlDoc.CreateElement("Where");
            XmlElement orderXML = xmlDoc.CreateElement("Order");

            XmlCDataSection selectcd = xmlDoc.CreateCDataSection(sqlselect);
            XmlCDataSection joincd = xmlDoc.CreateCDataSection(sqljoin);
            XmlCDataSection wherecd = xmlDoc.CreateCDataSection(" where " + sqlwhere);
            XmlCDataSection ordercd = xmlDoc.CreateCDataSection(sqlorder);

            selectXML.AppendChild(selectcd);
            joinXML.AppendChild(joincd);
            whereXML.AppendChild(wherecd);
            orderXML.AppendChild(ordercd);

            selectSqlXml.AppendChild(displayTempIdXml);
            selectSqlXml.AppendChild(tempIdXML);

            selectSqlXml.AppendChild(selectXML);
            selectSqlXml.AppendChild(joinXML);
            selectSqlXml.AppendChild(whereXML);
            selectSqlXml.AppendChild(orderXML);

            xmlDocFrag.AppendChild(selectSqlXml);

            return xmlDocFrag.InnerXml;
        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
