/*
 * Builds an audit report of review errors for people, units or organizations and hands it to the
 * view through form.Ctx. CheckAllTemplateAction loads flat error rows from the stored procedure
 * proc_YWShenHe_party, or from CheckPersonPhoto when showType is "showbirth". It then folds each
 * object's rows into one row that carries HTML error text and an escaped XML error document. The
 * grouping loop relies on the rows of each object being adjacent, with the first row's epcount
 * equal to the size of that group. CallBackCheckTemplateAction repeats the same grouping with
 * fewer inputs and context values, and with no photo branch.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.Dyxxgl.Web.Controller;
using SolraDex.Dyxxgl.Web;
using SolraDex.Dyxxgl.Data;
using System.Xml;

using System.IO;
using SolraDex.ezWeb;
using System.Configuration;

namespace SolraDex.Dyxxgl.Web.Ywcheck
{
    /// <summary>
    /// 人员、单位、组织信息审核
    /// </summary>
    class CheckAllTemplateAction : SolraDex.ezWeb.Controller.Action
    {
        log4net.ILog log = log4net.LogManager.GetLogger(typeof(CheckAllTemplateAction));
        /// <summary>
        /// Reads the request values, works out the object scope, loads and groups the error rows,
        /// and fills form.Ctx. When tsql is empty it adds single-object detail and returns the
        /// "Other" forward without setting errCountInfo. Otherwise, or after any exception, it sets
        /// errCountInfo and returns "success".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            log.Debug("人员、单位、组织信息审核");
            string reviewid = QueryWebCommon.GetContextValue(request, form, "reviewid");
            string tsql = QueryWebCommon.GetContextValue(request, form, "tsql");
            string showType = QueryWebCommon.GetContextValue(request, form, "showType");
            string objectid = QueryWebCommon.GetContextValue(request, form, "objectid");
            string type = QueryWebCommon.GetContextValue(request, form, "type");
            string curinfo = QueryWebCommon.GetContextValue(request, form, "curinfo");
            string curname = QueryWebCommon.GetContextValue(request, form, "curname");
            string cururl = QueryWebCommon.GetContextValue(request, form, "cururl");
            string maintable = QueryWebCommon.GetContextValue(request, form, "maintable");
            string organID = QueryWebCommon.GetContextValue(request, form, "organID");
            string personinfo = QueryWebCommon.GetContextValue(request, form, "personinfo");
            string result = "";

            // Passed to the procedure as @NodeID and to CheckPersonPhoto as the node scope.
            string nodeid = UserRight.GetNodeId();
            string ObjectBound = "";
            // Stays "1" on the stored-procedure path and becomes "2" on the photo-check path, so
            // the view can tell the two apart.
            string showinputtemplate = "1";
            try
            {
                // The "" + turns a missing context value into "". This value becomes the scope
                // whenever a single object is not targeted.
                string ryfw = form.Ctx.Get("ryfw") + "";
                // Only a request with no tsql and a non-empty objectid narrows the scope to one
                // record, through a subquery on its key. In that case the object's NodeID is also
                // stored from the matching *_Node_R table. A maintable other than a01, b01 or d01
                // leaves ObjectBound as "".
                if (tsql == "" && objectid != "")
                {
                    if (maintable.ToLower() == "a01")
                    {
                        ObjectBound = " select a01.a00  from a01 where a01.a00='" + EscapeSql(objectid) + "'";
                        form.Ctx.Put("nodeIDofuser", DataSource.ExecuteScalar(string.Format("SELECT NodeID FROM dbo.A01_Node_R WHERE A00='{0}'", EscapeSql(objectid))).ToString());
                    }
                    else if (maintable.ToLower() == "b01")
                    {
                        ObjectBound = " select b01.b00  from b01 where b01.b00='" + EscapeSql(objectid) + "'";
                        form.Ctx.Put("nodeIDofuser", DataSource.ExecuteScalar(string.Format("SELECT NodeID FROM dbo.B01_Node_R  WHERE B00='{0}'", EscapeSql(objectid))).ToString());
                    }
                    else if ((maintable.ToLower() == "d01"))
                    {
                        ObjectBound = " select d01.d00  from d01 where d01.d00='" + EscapeSql(objectid) + "'";
                        form.Ctx.Put("nodeIDofuser", DataSource.ExecuteScalar(string.Format("SELECT NodeID FROM dbo.D01_Node_R  WHERE D00='{0}'", EscapeSql(objectid))).ToString());
                    }
                }
                else
                {
                    ObjectBound = ryfw;
                }
                DataTable dt = null;
                if (showType != "showbirth")
                {
                    SqlParameter[] parm = {new SqlParameter("@ReviewID",reviewid),
                new SqlParameter("@orgID",organID),
                new SqlParameter("@NodeID",nodeid),
				new SqlParameter("@showType",showType),
                new SqlParameter("@objectBound",ObjectBound)
                       };
                    // Logs a runnable EXEC statement with the values pasted in as they are, only
                    // for debugging; the real call at the next step uses parameters.
                    log.Debug(string.Format("人员、单位、组织信息审核：EXEC dbo.proc_YWShenHe_party @ReviewID ='{0}', @orgID = N'{1}', @NodeID = '{2}',  @showType = N'{3}', @objectBound = N'{4}' ",
                        reviewid,
                        organID,
                        nodeid,
                        showType,
                         ObjectBound
                        ));
                    dt = DataSource.ExecuteQuery("proc_YWShenHe_party", CommandType.StoredProcedure, parm);
                }
                else
                {
                    // CheckPersonPhoto returns rows with the same column names the grouping loop
                    // reads, so the loop below works unchanged for photo errors.
                    dt = CheckPersonPhoto(nodeid, reviewid, organID);
                    showinputtemplate = "2";
                }


                // Clone copies only the schema. Later each grouped row fills the first seven
                // columns by position: objectID, name, org, the HTML text, the person-level error
                // description, the main table and the escaped XML. With CheckPersonPhoto's schema,
                // for example, the HTML text lands in the column named "orderby".
                DataTable newdt = new DataTable();
                newdt = dt.Clone();
                // Holds the objectID of the group just handled, so a new group starts when the ID
                // changes.
                string personxh = "";
                // Starts as the total number of raw rows and is decreased for each duplicate HTML
                // fragment, so it ends up counting the error lines actually shown.
                int incap = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    string objectID = "" + dr["objectID"];
                    if (personxh != objectID)
                    {
                        personxh = objectID;
                        // Name and organization are read by position (columns 1 and 2), not by
                        // name, so the procedure's column order matters.
                        string name = "" + dr[1];
                        string org = "" + dr[2];
                        string orderby = "" + dr["orderby"];
                        string person_errdsc = "" + dr["错误说明"];
                        //单个人的所有错误
                        string tempstr = "";
                        //单个人所有的校对错误信息(原XML格式)
                        string tempxml = "";
                        string middletable = "";
                        // epcount on the group's first row gives the number of rows to consume.
                        // For example, with i=4 and ep=3, rows 4 to 6 are processed and i is set
                        // to 6, so the outer i++ moves on to row 7.
                        int ep = int.Parse(dr["epcount"].ToString());
                        int startindex = i;
                        int endIndex = i + ep;
                        i = endIndex - 1;
                        // Tracks the inputtemplateid of the current open <Error> element, so that
                        // consecutive rows for the same input template share one element.
                        string s_I = "";
                        //单个人的所有错误
                        for (int j = startindex; j < endIndex; j++)
                        {
                            DataRow dr2 = dt.Rows[j];
                            string TemplateID = "" + dr2["TemplateID"];
                            string rowMaintable = "" + dr2["maintable"];
                            string isremind = "" + dr2["isremind"];
                            string inputtemplateid = "" + dr2["inputtemplateid"];
                            string name1 = "" + dr2["name"];
                            string url = "" + dr2["url"];
                            string suggestion = "" + dr2["suggestion"];
                            // A blank suggestion is shown as the default text "情况属实".
                            if (suggestion == "")
                            {
                                suggestion = "情况属实";
                            }
                            // Doubles backslashes before the url goes into the XML attribute; for
                            // example a\b becomes a\\b.
                            url = url.Replace(@"\", @"\\");

                            string errdsc = "" + dr2["errdsc"];
                            // keyvalue has the form "objectID:TemplateID". It is used as the div
                            // id and as the button attribute that identifies which rule a note
                            // belongs to.
                            string keyvalue = objectID + ":" + TemplateID + "" ?? "";

                            string errordsc = "" + dr2["错误说明"];

                            // Every error except the last in the group gets a trailing "</br>", so
                            // the group's fragments read as separate lines when joined.
                            string linefeed = (j == (endIndex - 1)) ? "" : "</br>";
                            string tempstr1 = "";
                            string tempstr2 = "";
                            // With no errdsc, the text in 错误说明 is used: any "·" in it is removed
                            // and a single "·" is put in front. With errdsc, only its last comma
                            // is removed; for example "年龄,超限" becomes "·年龄超限". If the comma is
                            // missing or is the first character, the fragment stays empty.
                            if (errdsc == "")
                            {
                                tempstr1 = "·" + errordsc.Replace("·", "") + linefeed;
                            }
                            else
                            {
                                int dsc_index = errdsc.LastIndexOf(',');
                                if (dsc_index > 0)
                                {
                                    tempstr1 = "·" + errdsc.Substring(0, dsc_index) + errdsc.Substring((dsc_index + 1)) + linefeed;

                                }
                            }

                            // errstr is the plain text without the line break, kept for the XML
                            // message.
                            string errstr = tempstr1.Replace("</br>", "");
                            // Only rows marked for reminding ("1" or "true") get interactive HTML.
                            // The 5 characters removed are the trailing "</br>", so the wrapped
                            // text has no break inside the div.
                            if (isremind.ToLower() == "1" || isremind.ToLower() == "true")
                            {
                                if (tempstr1.EndsWith("</br>"))
                                {
                                    tempstr1 = tempstr1.Substring(0, tempstr1.Length - 5);
                                }
                                // "showall" shows an editable note box and a submit button with
                                // remindtype 1. "showbirth" shows an update-photo button keyed by
                                // objectID. Any other type shows the saved note in red with a
                                // cancel button with remindtype 0. The note is HTML-encoded and
                                // its single quotes become &#39;, because the attributes are
                                // delimited by single quotes.
                                if (showType == "showall")
                                {
                                    //自动判断时使用此HTML格式

                                    tempstr1 = "<div id = '" + keyvalue + "'> " + tempstr1 + "&nbsp;&nbsp;<input type = 'text' id='" + keyvalue + "_text' value = '" + HttpUtility.HtmlEncode(suggestion).Replace("'", "&#39;") + "'/>&nbsp;&nbsp;<input type='button' keyvalue = '" + keyvalue + "' maintable='" + rowMaintable + "' remindtype = '1' class = 'button' onclick='DontRemind(this)' value='提交说明' /></div>";
                                }
                                else if (showType == "showbirth")
                                {
                                    tempstr1 = "<div id = '" + keyvalue + "'> " + tempstr1 + "&nbsp;&nbsp;<input type='button' keyvalue = '" + objectID + "' class = 'button' onclick='UpdatePersonPhoto(this.keyvalue);' value='更新照片' /></div>";

                                }
                                else
                                {
                                    tempstr1 = "<div id = '" + keyvalue + "'> " + tempstr1 + "&nbsp;&nbsp;<span style='color:red'>(<span id = '" + keyvalue + "_span'>" + HttpUtility.HtmlEncode(suggestion).Replace("'", "&#39;") + "</span>)</span><input type='button' keyvalue = '" + keyvalue + "' maintable='" + rowMaintable + "' remindtype = '0' class = 'button' onclick='DontRemind(this)' value='取消说明'> </div>";
                                }

                            }
                            //记录所有错误记录的XML
                            errstr = errstr.Replace("<", "&lt;").Replace(">", "&gt;");
                            // A change of inputtemplateid closes the previous <Error>, if any, and
                            // opens a new one. Rows with the same inputtemplateid append only a
                            // <Message>. The last <Error> of the group is closed when the XML is
                            // wrapped after the loop.
                            if (s_I != inputtemplateid)
                            {
                                if (s_I != "") tempstr2 += "</Error>";
                                s_I = inputtemplateid;
                                tempstr2 += "<Error id='" + inputtemplateid + "' name='" + System.Security.SecurityElement.Escape(name1) + "' url='" + System.Security.SecurityElement.Escape(url) + "'>"
                                    + "<Message id = '" + TemplateID + "' isShow = 'true'><![CDATA["
                                    + errstr + "]]></Message>";
                            }
                            else
                            {
                                tempstr2 += "<Message id = '" + TemplateID + "' isShow = 'true'><![CDATA["
                                    + errstr + "]]></Message>";
                            }


                            // A fragment already contained in the group's text is not added again
                            // and is taken off the error count. Contains checks for a substring,
                            // so a fragment that appears inside earlier text also counts as a
                            // duplicate.
                            if (!tempstr.Contains(tempstr1))
                            {
                                tempstr += tempstr1;
                            }
                            else
                            {
                                incap--;
                            }
                            tempxml += tempstr2;
                            middletable = rowMaintable;
                        }
                        // Wraps the fragments in an InputTemplateError root. Setting InnerXml
                        // parses them, so malformed fragment text raises an exception that the
                        // outer catch reports. The whole document is then escaped with &lt;/&gt;
                        // so it is stored as text; the detail branch reverses this.
                        XmlDocument doc = new XmlDocument();
                        XmlElement el = doc.CreateElement("InputTemplateError");
                        el.InnerXml = tempxml + "</Error>";
                        doc.AppendChild(el);
                        tempxml = doc.InnerXml.Replace("<", "&lt;").Replace(">", "&gt;");
                        DataRow row = newdt.NewRow();
                        row.ItemArray = new object[] { objectID, name, org, tempstr, person_errdsc, middletable, tempxml };
                        newdt.Rows.Add(row);
                    }

                }
                // The number of distinct objects, one grouped row each.
                int personCap = newdt.Rows.Count;

                form.Ctx.Put("excelxml", "yes");
                form.Ctx.Put("dtresult", newdt);
                form.Ctx.Put("showinputtemplate", showinputtemplate);

                // For example, 3 objects with 5 shown errors give "◎共3记录  共5条错误◎". When both
                // counts are zero the result is just "◎◎".
                if (personCap > 0)
                {
                    result += "共" + personCap.ToString() + "记录  ";
                }
                if (incap > 0)
                {
                    result += "共" + incap.ToString() + "条错误";
                }
                result = "◎" + result + "◎";
                form.Ctx.Put("errorcount", incap);
                form.Ctx.Put("personcount", personCap);


                // The single-object view reads the first grouped row: its name (column 1), its XML
                // (column 6, unescaped) and its HTML error text (column 3, by the positions set
                // when the row was built). With no rows, the name is looked up in a01 whatever
                // maintable is.
                if (tsql == "")
                {
                    string name1 = "";
                    string errorxml = "";
                    string perrdsc = "";
                    if (newdt.Rows.Count > 0)
                    {
                        name1 = "" + newdt.Rows[0][1];
                        errorxml = "" + newdt.Rows[0][6];
                        errorxml = errorxml.Replace("&lt;", "<").Replace("&gt;", ">");
                        perrdsc = "" + newdt.Rows[0][3];
                    }
                    else
                    {
                        string sql = "select A0101 from a01 where a00 = '" + EscapeSql(objectid) + "'";
                        name1 = "" + DataSource.ExecuteScalar(sql);
                    }

                    // The class value is stored upper-cased and only for A01 objects.
                    if (maintable.ToUpper() == "A01")
                    {
                        string sqlselpclass = "SELECT BJXA0111 FROM A01 where a00='" + EscapeSql(objectid) + "'";
                        form.Ctx.Put("pclass", DataSource.ExecuteScalar(sqlselpclass).ToString().ToUpper());
                    }

                    form.Ctx.Put("ap0101", organID);
                    // The name and the error XML are URL-encoded before going into the template
                    // context.
                    form.Ctx.Put("personname", HttpUtility.UrlEncode(name1));
                    form.Ctx.Put("ErrorXml", HttpUtility.UrlEncode(errorxml));
                    form.Ctx.Put("personid", objectid);
                    form.Ctx.Put("errDsc", perrdsc);
                    form.Ctx.Put("type", type);
                    form.Ctx.Put("curInf", curinfo);
                    form.Ctx.Put("infoname", curname);
                    form.Ctx.Put("infourl", cururl);
                    form.Ctx.Put("personinfo", personinfo);
                    return mapping.FindForward("Other");
                }
            }
            catch (Exception ex)
            {
                log.Debug("人员、单位、组织信息审核出错");
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                result = "◎" + ex.Message + "◎";
            }
            form.Ctx.Put("errCountInfo", result);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a single-quoted SQL literal; for
        /// example O'Neil becomes O''Neil. A null value is returned as null. Both actions use it.
        /// </summary>
        internal static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds a person query by placing the review template's JoinSQL and whereSQL between
        /// fixed joins and a scope filter. The fixed text that follows begins with " and", so
        /// whereSQL has to leave an open WHERE clause. With no organID, the scope is the node and
        /// its child nodes; otherwise it is the organization code and its direct children. The
        /// result has one row per reported person, with epcount 1 and isremind "true".
        /// </summary>
        private DataTable CheckPersonPhoto(string nodeid, string reviewid, string organID)
        {
            string sqlwhere = "select whereSQL from bap_query_template where templateid in(\tselect templateid from s_review where reviewid='" + EscapeSql(reviewid) + "')";
            string sqlselect = "select JoinSQL from bap_query_template where templateid in(\tselect templateid from s_review where reviewid='" + EscapeSql(reviewid) + "')";

            string sqlp = string.Empty;
            if ((organID ?? "") == "")
            {
                // hasphoto is 1 when BJXA0106 contains "{" + the person's a00 + "}.", and 0
                // otherwise. Only people with BJXA0198 equal to 2 or 3 are read.
                sqlp = "select a01.a00 as objectID,a01.A0101,PartyMana_BJXA0112.Dmcpt,\tA01.BJXA0113,\tinputtemplateid='E96969D3-58AA-47D1-B7FF-E75CFA25F99E' ,\t[name]='基本信息集',url='原有模板\\单表维护模板列表\\基本信息集.xfrm' ,epcount=1,BJXA0106, (case when CHARINDEX('{'+convert(nvarchar(36),a01.a00)+'}.',isnull(BJXA0106,''),0)=0 then 0 else 1 end) as hasphoto  from a01 "
                + " inner join a01_node_r as r on a01.a00=r.a00 left join Z_Nodetree_PartyHiber k on r.nodeid = k.nodeid left join PartyMana as PartyMana_BJXA0112 on a01.BJXA0112=PartyMana_BJXA0112.dmcod "
                + DataSource.ExecuteScalar(sqlselect) + DataSource.ExecuteScalar(sqlwhere)
                + " and (r.NodeID='" + EscapeSql(nodeid) + "' or k.parentnodeid='" + EscapeSql(nodeid) + "') and (a01.BJXA0198=3 or a01.BJXA0198=2) order by PartyMana_BJXA0112.Dmcpt,A01.BJXA0113,a01.A0101";
            }
            else
            {
                sqlp = "select a01.a00 as objectID,a01.A0101,PartyMana_BJXA0112.Dmcpt,\tA01.BJXA0113,\tinputtemplateid='E96969D3-58AA-47D1-B7FF-E75CFA25F99E' ,\t[name]='基本信息集',url='原有模板\\单表维护模板列表\\基本信息集.xfrm' ,epcount=1,BJXA0106, (case when CHARINDEX('{'+convert(nvarchar(36),a01.a00)+'}.',isnull(BJXA0106,''),0)=0 then 0 else 1 end) as hasphoto  from a01 "
                + " inner join a01_node_r as r on a01.a00=r.a00 left join PartyMana as PartyMana_BJXA0112 on a01.BJXA0112 = PartyMana_BJXA0112.DmCod left join partymana_hiber as a on PartyMana_BJXA0112.DmCod = a.DmCod "
                + DataSource.ExecuteScalar(sqlselect) + DataSource.ExecuteScalar(sqlwhere)
                + " and (a.dmcod = '" + EscapeSql(organID) + "' or a.dmparentcod = '" + EscapeSql(organID) + "')  and (a01.BJXA0198=3 or a01.BJXA0198=2) order by PartyMana_BJXA0112.Dmcpt,A01.BJXA0113,a01.A0101";
            }
            DataTable dt = DataSource.ExecuteQuery(sqlp);

            // The columns follow the names and order that Execute reads and that each ItemArray
            // below fills.
            DataTable dt_result = new DataTable();
            dt_result.Columns.Add(new DataColumn("objectID"));
            dt_result.Columns.Add(new DataColumn("姓名"));
            dt_result.Columns.Add(new DataColumn("所在党组织"));
            dt_result.Columns.Add(new DataColumn("orderby"));
            dt_result.Columns.Add(new DataColumn("TemplateID"));
            dt_result.Columns.Add(new DataColumn("MainTable"));
            dt_result.Columns.Add(new DataColumn("inputtemplateid"));
            dt_result.Columns.Add(new DataColumn("name"));
            dt_result.Columns.Add(new DataColumn("url"));
            dt_result.Columns.Add(new DataColumn("错误说明"));
            dt_result.Columns.Add(new DataColumn("errdsc"));
            dt_result.Columns.Add(new DataColumn("epcount"));
            dt_result.Columns.Add(new DataColumn("suggestion"));
            dt_result.Columns.Add(new DataColumn("isremind"));
            // People with no photo reference are handled first, then people with one, so missing
            // photos lead the list. Within each pass the query's ordering is kept.
            string[] hasphoto = new string[] { "0", "1" };


            if (dt.Rows.Count > 0)
            {
                for (int hasphotoIndex = 0; hasphotoIndex < hasphoto.Length; hasphotoIndex++)
                {
                    string haspht = hasphoto[hasphotoIndex];
                    DataRow[] drs = dt.Select(" hasphoto=" + haspht);
                    for (int i = 0; i < drs.Length; i++)
                    {
                        DataRow dr = drs[i];
                        string objectID = "" + dr[0];//人员ID
                        string name = "" + dr[1];//人员姓名
                        string org = "" + dr[2];
                        string orderby = "" + dr[3];

                        string TemplateID = "";
                        string maintable = "A01";

                        string inputtemplateid = "" + dr["inputtemplateid"];
                        string name1 = "" + dr["name"];
                        string url = "" + dr["url"];
                        string errdsc = "";
                        int epcount = int.Parse(dr["epcount"].ToString());

                        // A missing reference gives the "照片不存在" message at once, with no file
                        // check.
                        if (haspht == "0")
                        {
                            //照片不存在
                            string message = "照片不存在,请设定照片";
                            DataRow row = dt_result.NewRow();
                            row.ItemArray = new object[] { objectID, name, org, orderby, TemplateID, maintable, inputtemplateid, name1, url, message, errdsc, epcount, "", "true" };
                            dt_result.Rows.Add(row);
                        }
                        else
                        {
                            //validate  hasphotophoto
                            string photoserverconfig = ConfigurationManager.AppSettings["ZHAOPIAN_PATH"];
                            // A trailing separator is added when missing. A path without ":"
                            // counts as relative to ezWeb.Constant.AppPath; for example "Photos"
                            // becomes AppPath + "Photos/" + the value of BJXA0106.
                            if (!photoserverconfig.EndsWith("/") && !photoserverconfig.EndsWith("\\"))
                            {
                                photoserverconfig += "/";
                            }
                            string haspath = "" + dr["BJXA0106"];
                            if (photoserverconfig.IndexOf(":") == -1)
                            {
                                photoserverconfig = ezWeb.Constant.AppPath + photoserverconfig;
                            }
                            haspath = photoserverconfig + haspath;
                            // Only a file that is not on disk produces a row; people whose photo
                            // file exists are left out of the result.
                            if (!File.Exists(haspath))
                            {
                                string message = "照片存储路径有误,请重新设定";
                                DataRow row = dt_result.NewRow();
                                row.ItemArray = new object[] { objectID, name, org, orderby, TemplateID, maintable, inputtemplateid, name1, url, message, errdsc, epcount, "", "true" };
                                dt_result.Rows.Add(row);
                            }

                        }

                    }
                }
            }

            // Returns a copy of the table taken through its default view.
            DataView dv = dt_result.DefaultView;
            DataTable dt3 = dv.ToTable();
            return dt3;


        }

    }

    /// <summary>
    /// Repeats the grouping of CheckAllTemplateAction with some differences. There is no ryfw
    /// fallback for the scope, no nodeIDofuser and no photo branch. Only "true" counts as a remind
    /// flag, and the buttons carry no maintable attribute. Counts are not put in the context,
    /// pclass is not upper-cased, and exceptions are not logged.
    /// </summary>
    internal class CallBackCheckTemplateAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string reviewid = QueryWebCommon.GetContextValue(request, form, "reviewid");
            string tsql = QueryWebCommon.GetContextValue(request, form, "tsql");
            string showType = QueryWebCommon.GetContextValue(request, form, "showType");
            string objectid = QueryWebCommon.GetContextValue(request, form, "objectid");
            string type = QueryWebCommon.GetContextValue(request, form, "type");
            string maintable = QueryWebCommon.GetContextValue(request, form, "maintable");
            string organID = QueryWebCommon.GetContextValue(request, form, "organID");
            string personinfo = QueryWebCommon.GetContextValue(request, form, "personinfo");
            string result = "";

            string nodeid = UserRight.GetNodeId();
            string ObjectBound = "";
            string showinputtemplate = "1";
            try
            {
                // If no single object is targeted, ObjectBound stays "", unlike the main action,
                // which falls back to ryfw.
                if (tsql == "" && objectid != "")
                {
                    if (maintable.ToLower() == "a01")
                    {
                        ObjectBound = " select a01.a00  from a01 where a01.a00='" + CheckAllTemplateAction.EscapeSql(objectid) + "'";
                    }
                    else if (maintable.ToLower() == "b01")
                    {
                        ObjectBound = " select b01.b00  from b01 where b01.b00='" + CheckAllTemplateAction.EscapeSql(objectid) + "'";
                    }
                    else if (maintable.ToLower() == "d01")
                    {
                        ObjectBound = " select d01.d00  from d01 where d01.d00='" + CheckAllTemplateAction.EscapeSql(objectid) + "'";
                    }
                }
                DataTable dt = null;
                if (showType != "showbirth")
                {
                    SqlParameter[] parm = {new SqlParameter("@ReviewID",reviewid),
                new SqlParameter("@orgID",organID),
                new SqlParameter("@NodeID",nodeid),
				new SqlParameter("@showType",showType),
                new SqlParameter("@objectBound",ObjectBound)
                       };
                    dt = DataSource.ExecuteQuery("proc_YWShenHe_party", CommandType.StoredProcedure, parm);
                }

                DataTable newdt = new DataTable();
                newdt = dt.Clone();
                string personxh = "";
                int incap = dt.Rows.Count;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    string objectID = "" + dr["objectID"];
                    if (personxh != objectID)
                    {
                        personxh = objectID;
                        string name = "" + dr[1];
                        string org = "" + dr[2];
                        string orderby = "" + dr["orderby"];
                        string person_errdsc = "" + dr["错误说明"];
                        //单个人的所有错误
                        string tempstr = "";
                        //单个人所有的校对错误信息(原XML格式)
                        string tempxml = "";
                        string middletable = "";
                        int ep = int.Parse(dr["epcount"].ToString());
                        int startindex = i;
                        int endIndex = i + ep;
                        i = endIndex - 1;
                        string s_I = "";
                        //单个人的所有错误
                        for (int j = startindex; j < endIndex; j++)
                        {
                            DataRow dr2 = dt.Rows[j];
                            string TemplateID = "" + dr2["TemplateID"];
                            string rowMaintable = "" + dr2["maintable"];
                            string isremind = "" + dr2["isremind"];
                            string inputtemplateid = "" + dr2["inputtemplateid"];
                            string name1 = "" + dr2["name"];
                            string url = "" + dr2["url"];
                            string suggestion = "" + dr2["suggestion"];
                            if (suggestion == "")
                            {
                                suggestion = "情况属实";
                            }
                            url = url.Replace(@"\", @"\\");

                            string errdsc = "" + dr2["errdsc"];
                            string keyvalue = objectID + ":" + TemplateID + "" ?? "";

                            string errordsc = "" + dr2["错误说明"];

                            string linefeed = (j == (endIndex - 1)) ? "" : "</br>";
                            string tempstr1 = "";
                            string tempstr2 = "";
                            if (errdsc == "")
                            {
                                tempstr1 = "·" + errordsc.Replace("·", "") + linefeed;
                            }
                            else
                            {
                                int dsc_index = errdsc.LastIndexOf(',');
                                if (dsc_index > 0)
                                {
                                    tempstr1 = "·" + errdsc.Substring(0, dsc_index) + errdsc.Substring((dsc_index + 1)) + linefeed;

                                }
                            }

                            string errstr = tempstr1.Replace("</br>", "");
                            // Only "true" (in any case) enables the interactive HTML here; a value
                            // of "1" does not.
                            if (isremind.ToLower() == "true")
                            {
                                if (tempstr1.EndsWith("</br>"))
                                {
                                    tempstr1 = tempstr1.Substring(0, tempstr1.Length - 5);
                                }
                                if (showType == "showall")
                                {
                                    //自动判断时使用此HTML格式

                                    tempstr1 = "<div id = '" + keyvalue + "'> " + tempstr1 + "&nbsp;&nbsp;<input type = 'text' id='" + keyvalue + "_text' value = '" + HttpUtility.HtmlEncode(suggestion).Replace("'", "&#39;") + "'/>&nbsp;&nbsp;<input type='button' keyvalue = '" + keyvalue + "' remindtype = '1' class = 'button' onclick='DontRemind(this)' value='提交说明' /></div>";
                                }
                                else if (showType == "showbirth")
                                {
                                    tempstr1 = "<div id = '" + keyvalue + "'> " + tempstr1 + "&nbsp;&nbsp;<input type='button' keyvalue = '" + objectID + "' class = 'button' onclick='UpdatePersonPhoto(this.keyvalue);' value='更新照片' /></div>";

                                }
                                else
                                {
                                    tempstr1 = "<div id = '" + keyvalue + "'> " + tempstr1 + "&nbsp;&nbsp;<span style='color:red'>(<span id = '" + keyvalue + "_span'>" + HttpUtility.HtmlEncode(suggestion).Replace("'", "&#39;") + "</span>)</span><input type='button' keyvalue = '" + keyvalue + "' remindtype = '0' class = 'button' onclick='DontRemind(this)' value='取消说明'> </div>";
                                }

                            }
                            //记录所有错误记录的XML
                            errstr = errstr.Replace("<", "&lt;").Replace(">", "&gt;");
                            if (s_I != inputtemplateid)
                            {
                                if (s_I != "") tempstr2 += "</Error>";
                                s_I = inputtemplateid;
                                tempstr2 += "<Error id='" + inputtemplateid + "' name='" + System.Security.SecurityElement.Escape(name1) + "' url='" + System.Security.SecurityElement.Escape(url) + "'>"
                                    + "<Message id = '" + TemplateID + "' isShow = 'true'><![CDATA["
                                    + errstr + "]]></Message>";
                            }
                            else
                            {
                                tempstr2 += "<Message id = '" + TemplateID + "' isShow = 'true'><![CDATA["
                                    + errstr + "]]></Message>";
                            }


                            if (!tempstr.Contains(tempstr1))
                            {
                                tempstr += tempstr1;
                            }
                            else
                            {
                                incap--;
                            }
                            tempxml += tempstr2;
                            middletable = rowMaintable;
                        }
                        XmlDocument doc = new XmlDocument();
                        XmlElement el = doc.CreateElement("InputTemplateError");
                        el.InnerXml = tempxml + "</Error>";
                        doc.AppendChild(el);
                        tempxml = doc.InnerXml.Replace("<", "&lt;").Replace(">", "&gt;");
                        DataRow row = newdt.NewRow();
                        row.ItemArray = new object[] { objectID, name, org, tempstr, person_errdsc, middletable, tempxml };
                        newdt.Rows.Add(row);
                    }

                }
                int personCap = newdt.Rows.Count;

                form.Ctx.Put("excelxml", "yes");
                form.Ctx.Put("dtresult", newdt);
                form.Ctx.Put("showinputtemplate", showinputtemplate);


                // Like the main action, this fills the single-object detail, but it forwards to
                // "success" without setting errCountInfo.
                if (tsql == "")
                {
                    string name1 = "";
                    string errorxml = "";
                    string perrdsc = "";
                    if (newdt.Rows.Count > 0)
                    {
                        name1 = "" + newdt.Rows[0][1];
                        errorxml = "" + newdt.Rows[0][6];
                        errorxml = errorxml.Replace("&lt;", "<").Replace("&gt;", ">");
                        perrdsc = "" + newdt.Rows[0][3];
                    }
                    else
                    {
                        string sql = "select A0101 from a01 where a00 = '" + CheckAllTemplateAction.EscapeSql(objectid) + "'";
                        name1 = "" + DataSource.ExecuteScalar(sql);
                    }

                    if (maintable.ToUpper() == "A01")
                    {
                        string sqlselpclass = "SELECT BJXA0111 FROM A01 where a00='" + CheckAllTemplateAction.EscapeSql(objectid) + "'";
                        form.Ctx.Put("pclass", DataSource.ExecuteScalar(sqlselpclass).ToString());
                    }
                    form.Ctx.Put("ap0101", organID);
                    form.Ctx.Put("personname", HttpUtility.UrlEncode(name1));
                    form.Ctx.Put("ErrorXml", HttpUtility.UrlEncode(errorxml));
                    form.Ctx.Put("personid", objectid);
                    form.Ctx.Put("errDsc", perrdsc);
                    form.Ctx.Put("type", type);
                    form.Ctx.Put("personinfo", personinfo);
                    return mapping.FindForward("success");
                }
            }
            catch (Exception ex)
            {
                // The error message goes only into errCountInfo and is not logged. Outside an
                // exception, result stays "", because counts are never written here.
                result = "◎" + ex.Message + "◎";
            }
            form.Ctx.Put("errCountInfo", result);
            return mapping.FindForward("success");
        }
    }
}
