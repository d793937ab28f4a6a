/*
 * Runs a data check for a set of people and turns per-rule error rows into one row per person,
 * holding an HTML message list and an XML error document for the view. Execute reads the person
 * scope from a join clause kept in session, plus other request values. It then calls the
 * proc_YWShenHe stored procedure or, for the photo check, CheckPersonPhoto, which returns rows in
 * the same column layout. Both sources must deliver each person's rows next to each other, with an
 * epcount giving that person's row count, because Execute walks the rows group by group. Results
 * and counters go into form.Ctx, and the action forwards to "Other" for the single-person detail
 * view when no session scope exists, otherwise to "success".
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web;
using System.Web;

using System.Data;
using System.IO;
using System.Xml;
using System.Data.SqlClient;

using NVelocity;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// Action whose Execute fills form.Ctx for the view and picks a forward by name; it keeps no
    /// fields, so each request works only on its own locals.
    /// </summary>
    class CheckAllTemplateAction : ezWeb.Controller.Action
    {
        /// <summary>
        /// 执行Action
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            string reviewid = QueryWebCommon.GetContextValue(request, form, "reviewid");
            // The person scope is a SQL join fragment kept in session under "SQL_" plus the sqlid
            // value; appending "" turns a missing session entry into an empty string, which later
            // selects the single-person path.
            string tsql = HttpContext.Current.Session["SQL_" + QueryWebCommon.GetContextValue(request, form, "sqlid")] + "";
            string showType = QueryWebCommon.GetContextValue(request, form, "showType");


            string PID = QueryWebCommon.GetContextValue(request, form, "_A00");
            string type = QueryWebCommon.GetContextValue(request, form, "type");
            string COLINFO = QueryWebCommon.GetContextValue(request, form, "curinfo");
            string COLNAME = QueryWebCommon.GetContextValue(request, form, "curname");
            string COLURL = QueryWebCommon.GetContextValue(request, form, "cururl");
            string jb01Dmcod = QueryWebCommon.GetContextValue(request, form, "jb01dmcod");
            string strRadioType = QueryWebCommon.GetContextValue(request, form, "radiotype");
            string unitId = QueryWebCommon.GetContextValue(request, form, "unitid");
            string personinfo = QueryWebCommon.GetContextValue(request, form, "personinfo");
            string strResult = "";
            string strUnitJoin = "";
            // Node ID and the person-right subquery are passed to the stored procedure or to
            // CheckPersonPhoto, where the right is inlined as a derived table that must return an
            // a00 column.
            string strNodeID = UserRight.GetNodeId();
            string strA00Right = UserRight.GetPersonRight();
            string ryfanwei = tsql;
            string ShowInputTemplate = "1";
            try
            {
                if ((tsql == "") && (PID != ""))// 当select无人员范围，但有人员ID时形成人员子集
                {
                    // Quotes in PID are doubled so the ID stays inside one SQL string literal; the
                    // join limits a01 to that one person.
                    ryfanwei = " inner join (select a00 as col1 from a01 where a00='" + PID.Replace("'", "''") + "') as cdttable  on A01.A00=cdttable.col1 ";
                }
                if (strRadioType == "dwradio")
                {
                    // A comma-separated ID list becomes a quoted IN list: after doubling quotes,
                    // "u1,u2" turns into u1','u2, which the surrounding quotes complete to
                    // ('u1','u2').
                    unitId = unitId.Replace("'", "''").Replace(",", "','");
                    strUnitJoin = "inner join (select a02f.a00 from A02_Function a02f where a02f.A0201B in ('" + unitId + "')) u on u.a00 = a01.a00 ";
                }
                else
                {
                    strUnitJoin = "";
                }
                // The result table holds one row per person; the ItemArray built below must follow
                // this exact column order.
                DataTable dt = new DataTable();
                DataColumn dc = new DataColumn("A00");
                dt.Columns.Add(dc);
                dc = new DataColumn("TemplateID");
                dt.Columns.Add(dc);
                dc = new DataColumn("MainTable");
                dt.Columns.Add(dc);
                dc = new DataColumn("url");
                dt.Columns.Add(dc);
                dc = new DataColumn("姓名");
                dt.Columns.Add(dc);
                dc = new DataColumn("单位名称");
                dt.Columns.Add(dc);
                dc = new DataColumn("错误说明");
                dt.Columns.Add(dc);
                dc = new DataColumn("xml");
                dt.Columns.Add(dc);
                dc = new DataColumn("orderby");
                dt.Columns.Add(dc);
                dc = new DataColumn("csDmcpt");
                dt.Columns.Add(dc);
                DataTable dt2 = null;
                // Any showType other than "showbirth" goes to the stored procedure, which receives
                // the joins built above as string parameters.
                if (showType != "showbirth")
                {
                    SqlParameter[] coll = 
                    {
                       new SqlParameter("@ReviewID",reviewid),
                       new SqlParameter("@UserRight",strA00Right),
                       new SqlParameter("@ryfanwei",ryfanwei), 
                       new SqlParameter("@Unitstr",strUnitJoin),
                       new SqlParameter("@Jb01",jb01Dmcod),
                       new SqlParameter("@NodeID",strNodeID),
                       new SqlParameter("@showType",showType) 
                       
                    };
                    dt2 = DataSource.ExecuteQuery("proc_YWShenHe", CommandType.StoredProcedure, coll);
                }
                else
                {
                    // The photo check yields rows in the same layout, and ShowInputTemplate "2" is
                    // stored under "showinputtemplate" instead of the default "1".
                    dt2 = CheckPersonPhoto(strA00Right, ryfanwei, strUnitJoin, jb01Dmcod, strNodeID);
                    ShowInputTemplate = "2";
                }
                // a00 holds the person of the current group; a row whose ID equals the previous
                // group's person is skipped.
                string a00 = "";
                // rc starts at the total row count and drops for every message skipped as a
                // duplicate, so it ends as the number of distinct messages.
                int rc = dt2.Rows.Count;
                for (int ijk = 0; ijk < dt2.Rows.Count; ijk++)
                {
                    DataRow dr2 = dt2.Rows[ijk];
                    #region 结果数据
                    string PersonID = "" + dr2["A00"];
                    if (a00 != PersonID)
                    {
                        a00 = PersonID;
                        string name = "" + dr2["姓名"];
                        string dept = "" + dr2["单位名称"];
                        string orderby = "" + dr2["orderby"];
                        string csDmcpt = "" + dr2["dmcpt"];
                        string result = "";
                        string tmpErrorXml = "";
                        // int.Parse throws if epcount is empty or not a number; processing then
                        // stops and the catch block shows the exception message.
                        int ec = int.Parse(dr2["epcount"].ToString());
                        int from = ijk;
                        int to = ijk + ec;
                        // Moves the loop to the last row of this person's group so the next
                        // iteration starts at the following person: ijk=4 with epcount 3 covers
                        // rows 4 to 6 and sets ijk to 6, then the loop goes to 7. epcount must
                        // match the real group size, or rows of neighbouring persons get mixed in.
                        ijk = to - 1;
                        string tempInputTemplateid = "";
                        string templateIds = "";
                        #region ErrorXml
                        for (int i = from; i < to; i++)
                        {
                            DataRow dr = dt2.Rows[i];
                            string tempTemplateID = "" + dr["TemplateID"];
                            // Collects distinct template IDs as a comma list; the test is a
                            // substring check, so an ID contained in an earlier one is not added
                            // again.
                            if (!templateIds.Contains(tempTemplateID)) templateIds += (templateIds == "" ? "" : ",") + tempTemplateID;
                            string tempMaintable = "" + dr["maintable"];
                            string tempIsRemind = "" + dr["isremind"];
                            string tempInputTemplateid2 = "" + dr["inputtemplateid"];
                            string tempName = "" + dr["name"];
                            string tempUrl = "" + dr["url"];
                            string tempSuggestion = "" + dr["suggestion"];
                            // An empty suggestion is replaced by a default text before it is
                            // HTML-encoded into the input box or span below.
                            if (tempSuggestion == "")
                            {
                                tempSuggestion = "情况属实";
                            }
                            // Backslashes in the URL are doubled before the value is escaped into
                            // the Error element's url attribute.
                            tempUrl = tempUrl.Replace("\\", "\\\\");
                            string tempErrDesc = "" + dr["errdsc"];
                            // The key "PersonID:TemplateID" is the id of the HTML div, the prefix
                            // of its text box and span ids, and the keyvalue the buttons pass to
                            // DontRemind.
                            string tempKey = PersonID + ":" + tempTemplateID??"";
                            string tempTemplateName = "" + dr["templatedesc"];
                            // Every message except the last one of the group ends with a </br>
                            // line break.
                            string isendflag = ((i==to-1)?"":"</br>");
                            string tempError0 = "";
                            string tempError = "";
                            // With no error description, the template name is shown after a
                            // bullet, with any bullet characters in the name removed.
                            if(tempErrDesc == "")
                            {
                                tempError0 = "·" + tempTemplateName.Replace("·","") + isendflag;                               
                            }
                            else
                            {
                                // A description loses its last comma: "a,b," gives "a,b". With no
                                // comma, or a comma only at the first character, tempError0 stays
                                // empty.
                                int endindex=tempErrDesc.LastIndexOf(',');
                                if(endindex > 0)
                                {
                                    tempError0 = "·" + tempErrDesc.Substring(0, endindex) + tempErrDesc.Substring(endindex + 1) + isendflag;
                                }
                            }
                                // tempError6 keeps the text without line breaks for the XML
                                // message, while tempError0 may be wrapped in HTML below.
                                string tempError6 = tempError0.Replace("</br>", "");
                                if (tempIsRemind.ToLower() == "true")
                                {
                                    // The trailing </br> (5 characters) is dropped because the
                                    // wrapping div already starts a new line.
                                    if (tempError0.EndsWith("</br>"))
                                    {
                                        tempError0 = tempError0.Substring(0, tempError0.Length - 5);
                                    }
                                    // showall gives an editable text box and a button with
                                    // remindtype 1; showbirth gives a photo update button keyed by
                                    // person ID; any other showType shows the suggestion read-only
                                    // in red with a button using remindtype 0.
                                    if (showType == "showall")
                                    {
                                        tempError0 = "<div id = '" + tempKey + "'> " + tempError0 + "&nbsp;&nbsp;" +
                                    "<input type = 'text' id='" + tempKey + "_text' value = '" + HttpUtility.HtmlEncode(tempSuggestion) + "'/>" +
                                    "&nbsp;&nbsp;<input type='button' keyvalue = '" + tempKey + "' remindtype = '1' class = 'button'" +
                                    " onclick='DontRemind(this)' value='提交说明' /></div>";
                                    }
                                    else if (showType == "showbirth")
                                    {
                                        tempError0 = "<div id = '" + tempKey + "'> " + tempError0 + "&nbsp;&nbsp;" +
                                        "<input type='button' keyvalue = '" + PersonID + "' class = 'button'" +
                                        " onclick='UpdatePersonPhoto(this.keyvalue);' value='更新照片' /></div>";
                                    }
                                    else
                                    {
                                        tempError0 = "<div id = '" + tempKey + "'> " + tempError0 + "&nbsp;&nbsp;" +
                                   "<span style='color:red'>(<span id = '" + tempKey + "_span'>" +
                                   HttpUtility.HtmlEncode(tempSuggestion) +
                                   "</span>)</span>" +
                                   "<input type='button' keyvalue = '" + tempKey + "' remindtype = '0' class = 'button'" +
                                   " onclick='DontRemind(this)' value='取消说明'> " +
                                   "</div>";
                                    }
                           
                                }
                                // < and > in the message become entities before the text goes into
                                // the CDATA section.
                                tempError6 = tempError6.Replace("<", "&lt;").Replace(">", "&gt;");
                                // Consecutive rows with equal inputtemplateid share one Error
                                // element: a change closes the open element and starts a new one,
                                // and the last element is closed after the loop. Ids X, X, Y give
                                // <Error X> with two Messages, then <Error Y>. Within a person,
                                // rows must be ordered by inputtemplateid, or the same template
                                // opens several Error elements.
                                if (tempInputTemplateid != tempInputTemplateid2)
                                {
                                    if (tempInputTemplateid != "")
                                        tempError += "</Error>";
                                    tempInputTemplateid = tempInputTemplateid2;
                                    tempError += "<Error id='" + tempInputTemplateid2 + "' name='" + System.Security.SecurityElement.Escape(tempName) + "' url='" + System.Security.SecurityElement.Escape(tempUrl) + "'><Message id = '" + tempTemplateID + "' isShow = 'true'><![CDATA[" + tempError6 + "]]></Message>";
                                }
                                else
                                {
                                    tempError += "<Message id = '" + tempTemplateID + "' isShow = 'true'><![CDATA[" + tempError6 + "]]></Message>";
                                }

                                // A display text already in the list is not appended again. An
                                // empty tempError0 always counts as contained, so it adds nothing
                                // and also lowers rc.
                                if (!result.Contains(tempError0))
                                {
                                    result += tempError0;
                                }
                                else
                                {
                                    rc--;
                                }
                            tmpErrorXml += tempError;
                        }
                        #endregion
                        // Assigning InnerXml parses the fragments under an InputTemplateError
                        // root, with the closing </Error> for the last group added. Malformed
                        // fragments throw and end in the catch block.
                        XmlDocument xd = new XmlDocument();
                        XmlElement xe = xd.CreateElement("InputTemplateError");
                        xe.InnerXml = tmpErrorXml + "</Error>";
                        xd.AppendChild(xe);
                        // The serialized document is stored with < and > entity-escaped; the
                        // single-person path reverses this before URL-encoding.
                        tmpErrorXml = xd.InnerXml.Replace("<", "&lt;").Replace(">", "&gt;");
                        DataRow dr1 = dt.NewRow();
                        // Values follow dt's column order: TemplateID gets the comma list of
                        // template IDs, MainTable and url stay empty, and the HTML list goes into
                        // the error description column.
                        dr1.ItemArray = new object[] { PersonID, templateIds, "", "", name, dept, result, tmpErrorXml, orderby, csDmcpt};
                        dt.Rows.Add(dr1);

                    }
                    #endregion
                }
                // ri counts persons that produced a result row.
                int ri = dt.Rows.Count;
                // These values are set before the branch, so both forwards see the result table.
                form.Ctx.Put("excelxml", "yes");
                form.Ctx.Put("dtresult", dt);
                form.Ctx.Put("showinputtemplate", ShowInputTemplate);
                if (ri > 0)
                {
                    // The summary reads "◎共2人  共5条错误◎" for 2 persons and 5 distinct messages; with
                    // no rows it is "◎◎".
                    strResult = strResult + "共" + ri.ToString() + "人  ";
                }
                if (rc > 0)
                {
                    strResult = strResult + "共" + rc.ToString() + "条错误";
                }
                strResult = "◎" + strResult + "◎";
                {
                    #region 查看详情
                    form.Ctx.Put("errorcount", rc);
                    form.Ctx.Put("personcount", ri);
                    // With no session scope the result covers one person (or only the right scope
                    // when PID is empty too). The detail view is prepared and "Other" is returned
                    // without setting errCountInfo.
                    if (tsql == "")
                    {
                        string personname = "";
                        string ErrorXml = "";
                        string errDsc = "";
                        // The first result row supplies the name, the XML (turned back into
                        // markup) and the HTML list. With no result row, the name is read from a01
                        // by PID.
                        if (dt.Rows.Count > 0)
                        {
                            personname = "" + dt.Rows[0]["姓名"];
                            ErrorXml = "" + dt.Rows[0]["xml"];
                            ErrorXml = ErrorXml.Replace("&lt;","<").Replace("&gt;",">");
                            errDsc = "" + dt.Rows[0]["错误说明"];
                        }
                        else
                        {
                            string sql = "select A0101 from a01 where a00 = '" + PID.Replace("'", "''") + "'";
                            personname = "" + DataSource.ExecuteScalar(sql);
                        }
                        // The name and the XML are URL-encoded before they go into the context.
                        form.Ctx.Put("personname", (HttpUtility.UrlEncode(personname)));
                        form.Ctx.Put("ErrorXml", HttpUtility.UrlEncode(ErrorXml));
                        form.Ctx.Put("personid", PID);
                        form.Ctx.Put("errDsc", errDsc);
                        form.Ctx.Put("type", type);
                        form.Ctx.Put("curInf", COLINFO);
                        form.Ctx.Put("infoname", COLNAME);
                        form.Ctx.Put("infourl", COLURL);
                        form.Ctx.Put("personinfo", personinfo);
                        return mapping.FindForward("Other");
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                {
                    // Any exception, from database access, number parsing or XML, is reported only
                    // as its message in the summary. Context values set before the failure stay in
                    // place, and the action still forwards to "success".
                    strResult = "◎" + ex.Message + "◎";
                }
            }

            form.Ctx.Put("errCountInfo", strResult);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 验证照片是否存在
        /// </summary>
        /// <param name="A00Right"></param>
        /// <param name="ryfw"></param>
        /// <param name="strUnitJoin"></param>
        /// <param name="strJb01Dmcod"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        private DataTable CheckPersonPhoto(string A00Right, string ryfw, string strUnitJoin, string strJb01Dmcod, string nodeid)
        {
            // Finds persons with no usable photo and returns one row each in the layout Execute
            // expects, with epcount 1 so every person forms a group of one row.
            string unitstr = strUnitJoin;
            // A filter on the unit's code and node is built only when strJb01Dmcod is neither
            // "all" nor "4". The next line discards it whenever a unit join was given, so the two
            // never combine. Code "2" with an empty unit join gives where br.dmcod='2' and
            // br.nodeid='<node>'.
            if (strJb01Dmcod!="all" && strJb01Dmcod!="4") unitstr = " where br.dmcod ='" + ("" + strJb01Dmcod).Replace("'", "''") + "' and br.nodeid='" + ("" + nodeid).Replace("'", "''") + "' ";
            unitstr = (strUnitJoin == "") ? unitstr : strUnitJoin;
            // A00Right is inlined as derived table ut joined on a00. hasphoto is 1 only when
            // BJXA0106 contains the person's ID in braces followed by a dot, as "{id}."; null
            // counts as empty and gives 0. ryfw and unitstr are appended after the joins, so ryfw
            // must be a join clause and only unitstr can add a where filter.
            string grpStr = "select " +
                      "a01.a00,a01.A0101,af.A02_A0215_All_MingCe,af.a01_order," +
                        "'E96969D3-58AA-47D1-B7FF-E75CFA25F99E' as inputtemplateid,'基本信息集' as [name]," +
                        "'原有模板\\单表维护模板列表\\基本信息集.xfrm' as url,1 as epcount," +
                        "BJXA0106," +
                        "(case when CHARINDEX('{'+convert(nvarchar(36),a01.a00)+'}.',isnull(BJXA0106,''),0)=0 then 0 else 1 end) as hasphoto,jb01.DmCpt "+
                      "from a01 inner join (" + A00Right + ") as ut " +
                        "on ut.a00 = a01.a00 left join b01_JB01_R br on br.b00=a01.BJXA0118 left join jb01 on jb01.dmcod=br.dmcod and jb01.nodeid=br.nodeid left join a01_function af on af.a00 = a01.a00 " + ryfw + unitstr + " order by  af.a01_order,a01.a00 ";
            DataTable dt = DataSource.ExecuteQuery(grpStr);

            // dt2's column order must match the ItemArray values added below.
            DataTable dt2 = new DataTable();
            DataColumn dc = new DataColumn("A00");
            dt2.Columns.Add(dc);
            dc = new DataColumn("姓名");
            dt2.Columns.Add(dc);
            dc = new DataColumn("单位名称");
            dt2.Columns.Add(dc);
            dc = new DataColumn("orderby");
            dt2.Columns.Add(dc);
            dc = new DataColumn("TemplateID");
            dt2.Columns.Add(dc);
            dc = new DataColumn("MainTable");
            dt2.Columns.Add(dc);
            dc = new DataColumn("inputtemplateid");
            dt2.Columns.Add(dc);
            dc = new DataColumn("name");
            dt2.Columns.Add(dc);
            dc = new DataColumn("url");
            dt2.Columns.Add(dc);
            dc = new DataColumn("templatedesc");
            dt2.Columns.Add(dc);
            dc = new DataColumn("errdsc");
            dt2.Columns.Add(dc);
            dc = new DataColumn("epcount");
            dt2.Columns.Add(dc);
            dc = new DataColumn("suggestion");
            dt2.Columns.Add(dc);
            dc = new DataColumn("isremind");
            dt2.Columns.Add(dc);
            dc = new DataColumn("dmcpt");
            dt2.Columns.Add(dc);
            // Persons without a matching photo name are handled first, then those with one; the
            // final sort restores person order.
            string[] hpstr = { "0", "1" };
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < hpstr.Length; i++)
                {
                    string hp = hpstr[i];
                    DataRow[] drs = dt.Select(" hasphoto=" + hp);
                    for (int j = 0; j < drs.Length; j++)
                    {
                        DataRow dr = drs[j];
                        string pid = "" + dr["A00"];
                        string pname = "" + dr["A0101"];
                        string dwname = "" + dr["A02_A0215_All_MingCe"];
                        string porderby = "" + dr["a01_order"];
                        string photoUrl = "" + dr["BJXA0106"];
                        string tmpErrorXml = "";
                        string maintable = "A01";
                        string tempInputTemplateid = "" + dr["inputtemplateid"];
                        string tempName = "" + dr["name"];
                        string tempUrl = "" + dr["url"];
                        string csDmcpt = "" + dr["DmCpt"];
                        string csTemplatedesc = "";
                        // epcount is the literal 1 from the query.
                        int ec = int.Parse(dr["epcount"].ToString());
                        // hasphoto 0 adds a row at once. hasphoto 1 adds a row only when the file
                        // is not on disk, so persons with an existing photo are left out.
                        if (hp == "0")
                        {
                            string templatedesc = "照片不存在,请设定照片";
                            DataRow dr2 = dt2.NewRow();
                            // TemplateID gets an empty string and errdsc stays empty, so Execute
                            // shows templatedesc as the message. isremind "true" makes it render
                            // the photo update button under showbirth.
                            dr2.ItemArray = new object[] { pid, pname, dwname, porderby, tmpErrorXml, maintable, tempInputTemplateid, tempName, tempUrl, templatedesc, csTemplatedesc, ec, "", "true", csDmcpt };
                            dt2.Rows.Add(dr2);
                        }
                        else
                        {
                            // The photo folder comes from the ZHAOPIAN_PATH constant, read once
                            // per person; a missing key gives null, and ToString then throws.
                            string sharebase = (SolraDex.ezWeb.Constant.s_ConstantHashtable[("ZHAOPIAN_PATH")]).ToString();
                            if (!sharebase.EndsWith(@"/") && !sharebase.EndsWith(@"\"))
                            {
                                sharebase += @"/";
                            }
                            string realpath = photoUrl;
                            // A folder without ":" counts as relative and gets the application
                            // path prefixed: "Photos/" becomes AppPath + "Photos/", and the
                            // checked file is that plus BJXA0106.
                            if (sharebase.IndexOf(":") == -1)
                            {
                                sharebase = ezWeb.Constant.AppPath + sharebase;
                            }
                            realpath = sharebase + realpath;
                            if (!File.Exists(realpath))
                            {
                                string templatedesc = "照片存储路径有误,请重新设定";
                                DataRow dr2 = dt2.NewRow();
                                dr2.ItemArray = new object[] { pid, pname, dwname, porderby, tmpErrorXml, maintable, tempInputTemplateid, tempName, tempUrl, templatedesc, csTemplatedesc, ec, "", "true", csDmcpt };
                                dt2.Rows.Add(dr2);
                            }
                        }
                    }
                }
            }

            DataView dv = dt2.DefaultView;
            // All columns here are strings, so orderby sorts as text and "10" comes before "9".
            // Sorting by orderby, then a00, keeps each person's rows together as Execute requires.
            dv.Sort = "orderby,a00 Asc";
            DataTable dtresult = dv.ToTable();
            return dtresult;
        }

    }
}
