/*
 * Builds the SQL for a query and display template, counts its rows, fetches one page and puts the
 * rows, paging flags and template settings into the form context for the view named by "forward".
 * Execute takes its SQL from one of three sources: a key-list query joined onto the display
 * template's select and join, a "sqlstring" value from the context, or SQL built by
 * QueryResultAction with ${name} placeholders filled by SetParamValue. A "list" style can rebuild
 * the query for a second query; other styles run a distinct photo query built by getPhotoSQL.
 * Counting and paging then rewrite the SQL text through lowercase keyword searches such as "from",
 * "where", "order" and "by", and GetCurPageTableDY fetches a page with nested TOP queries. The
 * final SQL is kept in Session under a new GUID key so the page can send only that id back.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Web;
using System.Security.Cryptography;
using System.Xml;

using SolraDex.DXA.Adapter;


using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using Aspose.Cells;
using NVelocity.Context;
using NVelocity.Runtime;
using SolraDex.DataMove.Data;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Controller
{
	/// <summary>
	/// Execute returns the forward named by the "forward" value, or "success" when the photo query
	/// throws, after storing an error text.
	/// </summary>
	internal class GetSqlstrAction : SolraDex.ezWeb.Controller.Action
	{
		#region 用来拼图片查询的sql语句
		/// <summary>
		/// Swaps the select list of SQLStr for "select distinct " plus PhotoStr and keeps the text
		/// from " from " up to " order ", so any ORDER BY clause is cut off. Example: "select
		/// a01.a00 from a01 where x order by a01.a0101" becomes "select distinct &lt;PhotoStr&gt;
		/// from a01 where x". It returns an empty string when either keyword is missing.
		/// </summary>
		private string getPhotoSQL(string SQLStr, string PhotoStr)
		{
			string StrSQL = "";
			// Both searches run on a lowercased copy. The Substring indexes are reused on the
			// original text, which works because lowercasing does not change the length of these
			// keywords. A match at position 0 does not count.
			if (SQLStr.ToLower().IndexOf(" from ") > 0 && SQLStr.ToLower().IndexOf(" a01 ") > 0)
			{
				if (SQLStr.ToLower().IndexOf(" order ") > 0)
					StrSQL = "select distinct " + PhotoStr + " " + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "), SQLStr.ToLower().IndexOf(" order ") - SQLStr.ToLower().IndexOf(" from "));
				else
					StrSQL = "select distinct " + PhotoStr + " " + SQLStr.Substring(SQLStr.ToLower().IndexOf(" from "));
			}
			return StrSQL;
		}
		#endregion


		#region 照片、现实表现、显示分页需要改变的代码
		/// <summary>
		/// Collects distinct A00 values in srcdt order and numbers them from 1. It reloads from A01
		/// only those whose number falls between mixRec and maxRec inclusive. Example: mixRec 11
		/// and maxRec 20 return at most the 11th to 20th distinct people.
		/// </summary>
		private DataTable sortA00(DataTable srcdt, string A00ColumnName, int mixRec, int maxRec)
		{
			DataTable returntable = new DataTable();
			DataColumn dc = new DataColumn("A00");
			returntable.Columns.Add(dc);
			dc = new DataColumn("A0101");
			returntable.Columns.Add(dc);
			dc = new DataColumn("BJXa0106");
			returntable.Columns.Add(dc);
			dc = new DataColumn("PersonBaseInf");
			returntable.Columns.Add(dc);
			// Ids already seen are kept in one pipe-delimited string, and they are checked by
			// substring search.
			string arr_a00 = "";
			int iCount = 0;
			foreach (DataRow dr in srcdt.Rows)
			{
				string col_a00 = dr[A00ColumnName].ToString();
				// Only the first row for each id is counted. Later duplicate rows do not advance
				// iCount.
				if (arr_a00.IndexOf(col_a00) < 0)
				{
					arr_a00 += "|" + col_a00 + "|";
					iCount++;
					if (iCount < mixRec)
					{ continue; }
					else if (iCount >= mixRec && iCount <= maxRec)
					{
						// Runs one query for each id in the window. An id with no A01 row adds
						// nothing, so the result can hold fewer rows than maxRec - mixRec + 1.
						DataTable subdt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select  a01.a00 ,A01.A0101 ,A01.BJXa0106,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf from A01 where A01.A00='" + col_a00 + "'");
						if (subdt.Rows.Count > 0)
						{
							returntable.Rows.Add(new object[] { subdt.Rows[0]["A00"].ToString(), subdt.Rows[0]["A0101"].ToString(), subdt.Rows[0]["BJXa0106"].ToString(), subdt.Rows[0]["PersonBaseInf"].ToString() });
						}
					}
					else if (iCount > maxRec)
					{ break; }
				}
			}
			return returntable;
		}

		/// <summary>
		/// Reorders the rows of dscdt to follow the order of ids in srcdt. It keeps one row per A00
		/// and skips ids that dscdt does not contain.
		/// </summary>
		private DataTable sortA00(DataTable srcdt, DataTable dscdt, string A00ColumnName)
		{
			DataTable returntable = new DataTable();
			DataColumn dc = new DataColumn("A00");
			returntable.Columns.Add(dc);
			dc = new DataColumn("A0101");
			returntable.Columns.Add(dc);
			dc = new DataColumn("BJXa0106");
			returntable.Columns.Add(dc);
			dc = new DataColumn("PersonBaseInf");
			returntable.Columns.Add(dc);

			foreach (DataRow dr in srcdt.Rows)
			{
				string col_a00 = dr[A00ColumnName].ToString();
				DataRow[] drTemp = dscdt.Select("A00='" + col_a00 + "'");
				if (drTemp.Length > 0)
				{
					// This check against rows already added keeps a repeated id in srcdt from
					// producing a second output row.
					DataRow[] drReturns = returntable.Select("A00='" + col_a00 + "'");
					if (drReturns.Length == 0)
					{
						DataRow[] drDsc = dscdt.Select("A00='" + col_a00 + "'");
						if (drDsc.Length > 0)
						{
							DataRow drTempData = drDsc[0];
							DataRow newrow = returntable.NewRow();
							newrow.ItemArray = new object[] { drTempData["A00"].ToString(), drTempData["A0101"].ToString(), drTempData["BJXa0106"].ToString(), drTempData["PersonBaseInf"].ToString() };
							returntable.Rows.Add(newrow);
						}
					}
				}
			}
			return returntable;
		}
		#endregion

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			// Each value comes from the form or the request through QueryWebCommon. The GUID
			// variants are used for template ids.
			string tempid = QueryWebCommon.GetContextValue_GUID(form, request, "tempid");
			string displaytempid = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");
			string para = QueryWebCommon.GetContextValue(form, request, "para");
			// sqlstring, A00orB00Sql and resultsql are read only from the form context, not from
			// the request.
			string sqlstring = form.Ctx.Get("sqlstring") + "";
			string forward = QueryWebCommon.GetContextValue(form, request, "forward") ?? "";
			string pagesize = QueryWebCommon.GetContextValue(form, request, "pagesize");
			string curpage = QueryWebCommon.GetContextValue(form, request, "curpage");
			string pagecount = QueryWebCommon.GetContextValue(form, request, "pagecount");
			string dataliststyle = QueryWebCommon.GetContextValue(form, request, "dataliststyle");
			string isshowall = QueryWebCommon.GetContextValue(form, request, "isshowall");
			string resultxml = QueryWebCommon.GetContextValue(form, request, "resultxml");
			string A00orB00Sql = form.Ctx.Get("A00orB00Sql") + "";
			string sqlType = QueryWebCommon.GetContextValue(form, request, "sqlType");
			string userviewtype = QueryWebCommon.GetContextValue(form, request, "userviewtype");
			// Requires a "User_ID" entry in Session. A missing entry makes ToString throw a
			// NullReferenceException.
			string userid = System.Web.HttpContext.Current.Session["User_ID"].ToString() ;
			string resultsql = form.Ctx.Get("resultsql") + "";
			form.Ctx.Put("userviewtype", userviewtype);
			// Uses 200 rows per page when none is given.
			if (pagesize == "")
			{
				pagesize = "200";
			}
			#region 判断查询时是否是查看单位人数
			// The data type of the query template picks the edit page that the view links each row
			// to. Any type other than "D" or "B" opens the person editor.
			string datatype = BAP_QUERY_DISPLAY_TEMPLATEDAO.getTypeOfData(tempid);
			string url = "";
			string urllast = "";
			switch (datatype)
			{
				case "A": url = "/Dyxxgl/Manage/PartyPerson/EditPersonInfo.do?personid="; urllast = "person"; break;
				case "D": url = "/Dyxxgl/Manage/Organ/EditOrganInfo.do?organid="; urllast = "organ"; break;
				case "B": url = "/Dyxxgl/Manage/Unit/EditUnitInfo.do?unitid="; urllast = "unit"; break;
				default: url = "/Dyxxgl/Manage/PartyPerson/EditPersonInfo.do?personid="; urllast = "person"; break;

			}
			form.Ctx.Put("url", url);
			form.Ctx.Put("urllast", urllast);
			#endregion

			#region 若模版类型为某一特殊值，如是由系记年底总结调用
			// "N" marks an ordinary call when no tempType is passed.
			string tempType = QueryWebCommon.GetContextValue(form, request, "tempType");
			if (tempType != "")
				form.Ctx.Put("tempType", tempType);
			else
				form.Ctx.Put("tempType", "N");
			#endregion

			string strsql = "";
			string preyes = "";
			string nextyes = "";
			string pageChangeUrl = "/dyxxgl/query/GetSqlstrForFY.do";
			int pindex = 0;
			DataTable dt = new DataTable();
			DataTable subdt = new DataTable();
			string sqltype = "";

			// para is URL-decoded once here before SetParamValue uses it. sqlstring is decoded
			// only when no "judge" value is present.
			para = System.Web.HttpUtility.UrlDecode(para);
			string judge = QueryWebCommon.GetContextValue(form, request, "judge");
			if (judge == "") sqlstring = System.Web.HttpUtility.UrlDecode(sqlstring);
			A00orB00Sql = System.Web.HttpUtility.UrlDecode(A00orB00Sql);
			BAP_QUERY_DISPLAY_TEMPLATEDAO displayobj = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
			BAP_QUERY_DISPLAY_TEMPLATE theSQl = new BAP_QUERY_DISPLAY_TEMPLATE();

			//这个查询结果tempid可能是Null
			if (displaytempid == "")
			{
				// A key-list SQL with no display template falls back to a built-in template. "B"
				// selects the b00 key column, and any other sqlType is forced to "A" with a00.
				if (A00orB00Sql != "")
				{
					if (sqlType == "B")
					{
						sqltype = "b00";
						displaytempid = "{37E87531-0519-45CE-ACC7-6E55AC6F54FD}";
					}
					else
					{
						sqlType = "A";
						sqltype = "a00";
						displaytempid = "64880636-8C5D-4AD1-9E32-BE670BB20AAD";
					}
				}
				theSQl = displayobj.GetBAP_QUERY_DISPLAY_TEMPLATE(displaytempid);
			}
			else
			{
				theSQl = displayobj.GetBAP_QUERY_DISPLAY_TEMPLATE(displaytempid);
				//没有找到相应的显示模版！
				if (theSQl == null)
				{
					throw new Exception("找不到显示模版！请联系管理员。");
				}
				// The template's GroupId sets the key column name. For example, "A" gives "A00",
				// which the join at the key-list step uses.
				sqlType = theSQl.GroupId;
				sqltype = sqlType + "00";
				// Lists the display templates the user may switch to: those related to tempid,
				// united with those granted to this user for the template's group. Objectdisplayid
				// holds the result.
				if (userviewtype == "")
				{
					string selectuserviewsql = "select distinct bd.displaytemplateid,bd.DisplayTemplateName,bd.displaytemplatedesc," +
												"isdefault from bap_query_display_template as bd " +
												"inner join  BAP_QUERY_TEMPLATE_RELATION  on BAP_QUERY_TEMPLATE_RELATION.DisplayTemplateID=bd.DisplayTemplateID and  " +
												"BAP_QUERY_TEMPLATE_RELATION.TemplateID='" + tempid + "' " +
												"union  " +
												"select distinct bd.displaytemplateid,bd.DisplayTemplateName,bd.displaytemplatedesc,0 as isdefault from "+
												"bap_query_display_template as bd ,bap_user_grp_displaytemplate_r as br "+
												" where bd.displayTemplateid=br.displayTemplateid and bd.groupid='" + sqlType + "' and " +
												"br.userid='" + userid + "' and systemid='2000'";
					form.Ctx.Put("Objectdisplayid", SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(selectuserviewsql));

				}
				else
				{
					// With a userviewtype, the granted templates are filtered by the user's group
					// code (br.grpcod) instead, and those already related to tempid are excluded.
					string selectuserviewsql = "select distinct bd.displaytemplateid,bd.DisplayTemplateName,bd.displaytemplatedesc," +
												"isdefault from bap_query_display_template as bd " +
												"inner join  BAP_QUERY_TEMPLATE_RELATION  on BAP_QUERY_TEMPLATE_RELATION.DisplayTemplateID=bd.DisplayTemplateID and  " +
												"BAP_QUERY_TEMPLATE_RELATION.TemplateID='" + tempid + "' " +
												"union  " +
												"select distinct bd.displaytemplateid,bd.DisplayTemplateName,bd.displaytemplatedesc,0 as isdefault from " +
												"bap_query_display_template as bd ,bap_user_grp_displaytemplate_r as br " +
												" where bd.displayTemplateid=br.displayTemplateid and br.grpcod='" + (userviewtype ?? "").Replace("'", "''") + "' and " +
												"br.userid='" + userid + "' and systemid='2000'  and bd.displayTemplateid not in "+
												"(select DisplayTemplateID   \t\t\t\t"+
												"from BAP_QUERY_TEMPLATE_RELATION  \t\t\t\t"+
												"where TemplateID='" + tempid + "'  )";
					form.Ctx.Put("Objectdisplayid", SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(selectuserviewsql));
				}
			}

			// Defaults: show a single page, start at page 1, use the detail forward and use the
			// list style.
			if (isshowall == "")
			{
				isshowall = "0";
			}

			if (curpage == "")
			{
				curpage = "1";
			}

			if (forward == "")
			{
				forward = "dyxxgl_changyongchaxunDetail";
			}

			if (dataliststyle == "")
			{
				dataliststyle = "list";
			}

			if (pagesize == "")
			{
				pagesize = "23";
			}


			/*如果A00orB00Sql不为空则再加了SQL,这样可以利用原有的模块
			当sql语句传过来时返回不分页的表，同时不使用result.xml*/
			#region 获得SQL语句
			if (A00orB00Sql != "")
			{
				// Example with GroupId "A": "<SqlSelect> <SqlJoin> inner join (<A00orB00Sql>) r1
				// on r1.A00=A01.A00". The key-list SQL must therefore return a column with that
				// key name.
				string A00orB00sSQLstr = theSQl.SqlSelect + " " + theSQl.SqlJoin + " inner join (" + A00orB00Sql + ") r1 on r1." + sqltype + "=" + sqlType + "01." + sqltype;
				if (theSQl.SqlWhere != "")
				{
					A00orB00sSQLstr = A00orB00sSQLstr + " where " + theSQl.SqlWhere;
				}
				strsql = A00orB00sSQLstr;
			}
			else if (sqlstring != "")
			{
				strsql = sqlstring;
				// Line breaks are flattened so that the later keyword searches find clauses split
				// across lines.
				strsql = strsql.Replace("\r\n", " ");
			}
			else
			{
				if (displaytempid.Equals(string.Empty))
				{
					BAP_QUERY_TEMPLATEDAO tp = new BAP_QUERY_TEMPLATEDAO();
					// Falls back to the display template linked to the query template when none
					// was given.
					displaytempid = tp.GetBAP_QUERY_DISPLAY_TEMPLATEID(tempid);
				}
				string para1 = "";
				string sqlxml = string.Empty;
				resultxml = string.Empty;
				QueryResultAction action = new QueryResultAction();
				QueryDataListAction acList = new QueryDataListAction();
				if ((tempid ?? "") != string.Empty)
				{
					// SQL and result XML are built only when tempid is set. Otherwise sqlxml stays
					// empty, and only parameter cleanup runs on it.
					sqlxml = action.GetSqlString(request, form, tempid, displaytempid, para1);
					resultxml = action.GetSqlXML(request, form, tempid, displaytempid, para1);
					resultxml = SetParamValue(resultxml, para);
				}
				sqlxml = sqlxml.Replace("\r\n", " ");

				if (sqlxml.ToUpper().IndexOf(" distinct ") > 0 && sqlxml.ToUpper().IndexOf(" order ") > 0)
				{
					sqlxml = sqlxml.Replace(" distinct ", " ");
				}
				// Fills ${name} placeholders from para and replaces pipe-bounded conditions that
				// were left unfilled with 1=1.
				sqlxml = SetParamValue(sqlxml, para);
				strsql = sqlxml;
			}

			#endregion

			#region 生成显示SQL语句
			if (dataliststyle == "list")
			{
				if (pagesize == "")
				{
					pagesize = "23";
				}
				string secondQuery = QueryWebCommon.GetContextValue(form, request, "secondQuery");
				// A second query rebuilds strsql from the earlier result instead of using the SQL
				// built above.
				if (secondQuery != "")
				{
					if (resultsql == "")
					{
						string xml = form.Ctx.Get("resultxml") + "";
						string sqlselect = "";
						string sqlwhere = "";
						string sqlorder = "";
						string _sqlfrom = "";
						string rs = "";
						string sqlfrom = "";
						string sqlgroup = "";
						string sqlHaving = "";
						string sqlstrselect = "";
						// The ref arguments line up with the method's parameters in order, so
						// _sqlfrom receives DISPLAYTEMPID and rs receives the JOIN text.
						GetSqlFromResultXml(xml, ref _sqlfrom, ref sqlselect, ref sqlwhere, ref rs, ref sqlorder);

						QueryResultAction countAction = new QueryResultAction();
						string resultstring = countAction.GetSql_subString(request, form, tempid, displaytempid);
						resultstring = SetParamValue(resultstring, para);
						string sqlstr = "";
						if (sqlselect != "")
						{
							// The join text and the query template's sub-string sit between the
							// select and the where, giving "<select> <join> <sub-string> where
							// ...".
							sqlstr = sqlselect + " " + rs + " " + resultstring;
							if (sqlwhere.Length > 5)
							{
								// Compares the first five non-space characters, lowercased, with
								// "where". PadRight stops Substring from throwing when trimming
								// leaves fewer than five characters. Example: "A01.A0107='1'"
								// gives "a01.a", so " where " is prefixed. A where text of five
								// characters or fewer is appended unchanged.
								string chanum = sqlwhere.TrimStart(' ').ToLower().PadRight(5).Substring(0, 5);
								if (chanum != "where")
								{
									sqlwhere = " where " + sqlwhere;
								}
							}
							sqlstr += sqlwhere;
						}
						strsql = sqlstr;
					}
					else
					{
						QueryResultAction action1 = new QueryResultAction();
						string resultstring = action1.GetSql_subString(request, form, tempid, displaytempid);
						resultstring = SetParamValue(resultstring, para);
						
						resultsql = System.Web.HttpUtility.UrlDecode(resultsql);
						// Keeps everything from " from " onward and then drops the " from a01"
						// head. Example: "select a01.a00 from a01 where x" gives sqlrs " where x".
						// The rebuilt query is "select a01.a00 from A01 <sub-string> where x", so
						// resultsql must contain both " from " and " a01 ".
						string sqlrs = resultsql.Substring(resultsql.ToLower().IndexOf(" from "), resultsql.Length - resultsql.ToLower().IndexOf(" from "));
						sqlrs = sqlrs.Substring(sqlrs.ToLower().IndexOf(" a01 ") + 4, sqlrs.Length - sqlrs.ToLower().IndexOf(" a01 ") - 4);
						resultsql = resultsql.Substring(0, resultsql.ToLower().IndexOf(" from ")) + " from A01 " + resultstring + sqlrs;
						strsql = resultsql;
					}
				}
				// Tabs become spaces so the keyword searches in counting and paging match.
				strsql = strsql.Replace('\t', ' ');
			}
			else
			{
				try
				{
					// The photo and report styles load id, name, A0101 column value and the
					// database function result for each distinct person in the query. Any failure
					// in this block is caught below.
					string photosql = getPhotoSQL(strsql, " a01.a00 ,A01.A0101 ,A01.BJXa0106,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf ");
					dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(photosql);

					// Looks up the first A00 column of the display template by pindex. Link
					// settings and the photo path are set only when such a column exists.
					string PHOTOA00 = string.Concat(SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar("select top 1 columnname from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displaytempid + "' and fldcod='A00' order by pindex"));
					if (PHOTOA00 != string.Empty)
					{
						try
						{
							if (dataliststyle == "photo" || dataliststyle == "report")
							{
								// Photo and report views show 10 records per page. The link url,
								// style and event of the template's A01.A0101 column are passed on
								// for the name link.
								pagesize = "10";
								string sql = "select link_url,link_style,link_event from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid='" +
									displaytempid + "' and tblcod='A01' and fldcod='A0101' and (link_url<>'' or link_style<>'' or link_event <>'' ) ";
								DataTable dataLinkColumn = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);
								if (dataLinkColumn.Rows.Count > 0)
								{
									form.Ctx.Put("link_url", dataLinkColumn.Rows[0][0].ToString());
									form.Ctx.Put("link_style", dataLinkColumn.Rows[0][1].ToString());
									form.Ctx.Put("link_event", dataLinkColumn.Rows[0][2].ToString());
								}
							}
							// The photo folder comes from the ZHAOPIAN_PATH app setting, or is
							// empty when it is not set.
							string zhaopianpath = ConfigurationManager.AppSettings["ZHAOPIAN_PATH"] ?? "";
							form.Ctx.Put("zhaopianpath", zhaopianpath);

						}
						catch (Exception errmsg)
						{
							throw new ApplicationException(errmsg.Message);
						}
					}
				}
				catch (Exception err)
				{
					// The error text is shown by the "success" view. Counting and paging are
					// skipped.
					form.Ctx.Put("DataListErrInfo", "sql语法错误，不能正确查询数据库。\t" + err.Message);
					return mapping.FindForward("success");
				}
			}
			#endregion

			// 获取查询结果条数
			int rowcount = 0;
			// 显示部分信息
			if ((request["curnumber"] ?? "") != "")
			{
				// A row count passed back in "curnumber" skips the count query. A value that is
				// not a number makes int.Parse throw.
				rowcount = int.Parse(request["curnumber"].Trim());
			}
			else
			{
				string countsql = string.Empty;
				int i = 0;
				// Counting works on a lowercased copy with everything from "order by" onward
				// removed, because ORDER BY is not accepted inside the count subquery.
				string temstr = strsql.ToLower();
				if (temstr.IndexOf("order by") >= 0)
					temstr = temstr.Substring(0, temstr.IndexOf("order by"));
				// Only queries with a "where" past position 0 get a count query. The others run in
				// full here, and their rows are counted.
				if (temstr.IndexOf("where") > 0)
				{
					// The table-name checks look at text ending 13 characters past "from".
					// Example: "select a01.a00,a01.a0101 from a01 where x" contains "from a01"
					// there, so the count becomes "select count(distinct a01.a00) from a01 where
					// x".
					i = temstr.IndexOf("from") + 13;
					if (temstr.Substring(0, i).Trim().IndexOf("from a01") > 0)
					{
						countsql = "select count(distinct a01.a00) " + temstr.Substring(temstr.IndexOf("from"));
					}
					else if (temstr.Substring(0, i).Trim().IndexOf("from zb02") > 0)
					{
						//党建查询的 类别 分页函数
						countsql = "select count(distinct a.Dmcod) " + temstr.Substring(temstr.IndexOf("from"));
					}
					else if (temstr.Substring(0, i).Trim().IndexOf("from partymana") > 0)
					{
						//党费查询 分页函数
						countsql = "select count(distinct a.Dmcod) " + temstr.Substring(temstr.IndexOf("from"));
					}
					else if (temstr.Substring(0, i).Trim().IndexOf("from d01") > 0)
					{
						//非公组织
						countsql = "select count(distinct d01.d00) " + temstr.Substring(temstr.IndexOf("from"));
					}
					else
						countsql = string.Format("select count(*) from ({0}) tb1", temstr);

					rowcount = int.Parse((SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar(countsql)).ToString());
				}
				else
				{
					dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strsql);
					rowcount = dt.Rows.Count;
				}
			}
			// A page size larger than the row count, or "show all", runs the full query as one
			// page.
			if (int.Parse(pagesize) > rowcount || isshowall == "1")
			{
				curpage = "1";
				pagecount = "1";
				subdt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strsql);
			}
			else
			{
				// Otherwise fetches only the current page. Example: 45 rows at 20 per page gives
				// pagecount 3.
				subdt = GetCurPageTableDY(rowcount, strsql, pagesize, curpage);
				pagecount = GetPageCount(pagesize, rowcount).ToString();
			}

			form.Ctx.Put("resultsql", strsql);
			form.Ctx.Put("pageChangeUrl", pageChangeUrl);
			form.Ctx.Put("data", subdt);
			form.Ctx.Put("strsql", strsql);
			//列表的sql保存在Session里面，页面只传sqlid
			string sqlid = Guid.NewGuid().ToString();
			// A new GUID key is used on every request, so each listing adds its own Session entry.
			System.Web.HttpContext.Current.Session["SQL_" + sqlid] = strsql;
			form.Ctx.Put("sqlid", sqlid);
			form.Ctx.Put("pagesize", pagesize);
			form.Ctx.Put("curpage", curpage);
			form.Ctx.Put("rowcount", rowcount);
			form.Ctx.Put("AllCount", rowcount);
			form.Ctx.Put("pagecount", pagecount);
			form.Ctx.Put("forward", forward);

			string firstpage = "";
			string lastpage = "";
			// 判断上一页、下一页、是否有上一页、是否有下一页标志
			if (int.Parse(curpage) != 1)
			{
				firstpage = "yes";
			}
			if (int.Parse(curpage) != int.Parse(pagecount))
			{
				lastpage = "yes";
			}
			if (int.Parse(curpage) - 1 > 0)
			{
				preyes = "yes";
			}
			if (int.Parse(curpage) + 1 <= int.Parse(pagecount))
			{
				nextyes = "yes";
			}

			if ((resultxml ?? "") != "") resultxml = resultxml.ToLower();
			form.Ctx.Put("prepage", preyes);
			form.Ctx.Put("lastpage", lastpage);
			form.Ctx.Put("firstpage", firstpage);
			form.Ctx.Put("nextpage", nextyes);
			form.Ctx.Put("pagesize", pagesize);
			form.Ctx.Put("para", para);
			form.Ctx.Put("dataliststyle", dataliststyle);
			form.Ctx.Put("isshowall", isshowall);
			// This is the zero-based row offset of the page's first row, used for numbering.
			// Example: 20 per page on page 3 gives 40.
			pindex = int.Parse(pagesize) * (int.Parse(curpage) - 1);
			form.Ctx.Put("index", pindex);
			form.Ctx.Put("resultxml", resultxml);
			//返回列的集合
			BAP_QUERY_DISPLAY_COLUMNSDAO bapobj = new BAP_QUERY_DISPLAY_COLUMNSDAO();
			DataTable dtbapcol = bapobj.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(displaytempid);
			if (dtbapcol.Rows.Count > 0)
			{
				form.Ctx.Put("dtColumns", dtbapcol);
			}

			//返回键段列数
			if (theSQl.KeyCount.ToString() != "")
			{
				form.Ctx.Put("keycount", theSQl.KeyCount.ToString());
			}
			//得到栏目前端传过来的sql
			string fromsql = QueryWebCommon.GetContextValue(form, request, "csqlfrom");
			form.Ctx.Put("strsqlfrom", fromsql);
			form.Ctx.Put("displaytempid", displaytempid);
			form.Ctx.Put("tempid", tempid);
			//返回类型
			if (sqlType != "")
				sqlType = sqlType.Substring(0, 1);
			form.Ctx.Put("sqlType", sqlType);

			return mapping.FindForward(forward);
		}

        #region 分页

        /// <summary>
        /// Ceiling division: 45 rows at 20 per page gives 2 with remainder 5, so 3 pages, while 40
        /// rows give 2. A row count of zero or less gives 0, and a page size of 0 with rows throws
        /// DivideByZeroException.
        /// </summary>
        public int GetPageCount(string _pagesize, int rowcount)
        {
            int pagesize = int.Parse(_pagesize);
            int PageCount;
            if (rowcount > 0)
            {
                PageCount = rowcount / pagesize;
                int remain = rowcount % pagesize;
                if (remain > 0)
                {
                    PageCount++;
                }
                else if (remain == 0)
                {
                    PageCount = PageCount;
                }
                else
                {
                    PageCount--;
                }
            }
            else
            {
                PageCount = 0;
            }

            return PageCount;
        }

        /// <summary>
        /// Pages an in-memory table by copying rows from pagesize*(pageNo-1) up to the smaller of
        /// pagesize*pageNo and the row count. Example: 45 rows at 20 per page, page 3, copies rows
        /// 40 to 44. Clone copies only the schema, so each row is imported.
        /// </summary>
        public DataTable GetCurPageTable(DataTable _dt, string _pagesize, string _pageNo)
        {
            int pagesize = int.Parse(_pagesize);
            int pageNo = int.Parse(_pageNo);
            int temppagecount;
            DataTable cloneDT = new DataTable();
            cloneDT = _dt.Clone();
            if (_dt.Rows.Count - pagesize * pageNo < 0)
            {
                temppagecount = _dt.Rows.Count;
            }
            else
            {
                temppagecount = pagesize * pageNo;

            }
            int tempFrom = pagesize * (pageNo - 1);
            for (int i = tempFrom; i < temppagecount; i++)
            {
                DataRow drTemp = _dt.Rows[i];
                cloneDT.ImportRow(drTemp);
            }
            return cloneDT;
        }

        /// <summary>
        /// Swaps asc and desc through a placeholder, so the second replacement does not undo the
        /// first. Example: "a0101 asc,a00 desc" becomes "a0101 desc,a00 asc".
        /// </summary>
        public static string GetReverseOrder(string order)
        {
            string reverseOrder = order.Replace("asc", "shengxu");
            reverseOrder = reverseOrder.Replace("desc", "asc");
            reverseOrder = reverseOrder.Replace("shengxu", "desc");
            return reverseOrder;
        }

        /// <summary>
        /// Pages on the server with nested TOP queries. Page 1 takes the top pagesize rows. The
        /// last page takes the last total % pagesize rows in reverse order and sorts them back. A
        /// middle page takes the top pageNo*pagesize rows, keeps the last pagesize of them by
        /// reversing, and sorts again. The SQL must contain "by" and "order", because it is split
        /// at the first occurrence of each.
        /// </summary>
        public DataTable GetCurPageTableDY(int total, string sql, string _pagesize, string _pageno)
        {
            int pagesize = int.Parse(_pagesize);
            int pageNo = int.Parse(_pageno);
            // Example: "select ... where x order by a01.a0101" gives orderstr " a01.a0101" and sql
            // "select ... where x ".
            string orderstr = sql.Substring(sql.IndexOf("by") + 2);
            sql = sql.Substring(0, sql.IndexOf("order"));
            bool islt = false;
            // With several sort keys, each key gets " asc" unless it already names a direction.
            // islt then means the directions live inside orderstr, and an empty direction is
            // passed to the format strings.
            if (orderstr.IndexOf(",") > 0)
            {
                islt = true;
                string temstr = string.Empty;
                char[] charArr = new char[] { ',' };
                string[] arr = orderstr.Split(charArr);
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].IndexOf("asc") < 0 && arr[i].IndexOf("desc") < 0)
                    {
                        arr[i] = arr[i] + " asc";
                    }
                    temstr = temstr + arr[i] + ",";
                }
                orderstr = temstr.TrimEnd(charArr);
            }
            else
            {
                islt = false;
                // A single key keeps only its first word, so any direction given is dropped and
                // ascending is used. Page 1 ends "order by a01.a0101 asc".
                orderstr = orderstr.Trim();
                if (orderstr.IndexOf(" ") > 0)
                    orderstr = orderstr.Substring(0, orderstr.IndexOf(" "));
            }
            string ascOrderStr = "asc";
            string dscOrderStr = "desc";

            if (pageNo == 1)
            {
                int t = 0;
                if (sql.IndexOf("top 0") < 0)
                {
                    if (sql.IndexOf("from") > 0)
                    {
                        t = sql.IndexOf("from") + 13;
                        sql = sql.Replace("[b00]", "b00"); //当显示模板中的关键字段是a00，而这个判断条件是b00的时候，显示处理
                        if (sql.Substring(0, t).Trim().ToLower().IndexOf("from a01") > 0)
                        {
                            // Puts "distinct top <pagesize>" before the key column, keeping the
                            // text from its first "a00". Example: "select a01.a00,a01.a0101 from
                            // a01 where x" becomes "select distinct top 20 a01.a00,a01.a0101 from
                            // a01 where x".
                            sql = "select distinct top " + pagesize + " a01." + sql.Substring(sql.IndexOf("a00"));
                        }
                        else if (sql.Substring(0, t).Trim().ToLower().IndexOf("from zb02") > 0)
                        {
                            sql = "select distinct top " + pagesize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                        }
                        else if (sql.Substring(0, t).Trim().ToLower().IndexOf("from partymana") > 0)
                        {
                            sql = "select distinct top " + pagesize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                        }
                        else if (sql.Substring(0, t).Trim().ToLower().IndexOf("from d01") > 0)
                        {
                            sql = "select distinct top " + pagesize + " d01.d00 " + sql.Substring(sql.IndexOf("as d00"));
                        }
                        else if (sql.Substring(0, t).Trim().ToLower().IndexOf("from b01") > 0)
                        {
                            sql = "select distinct top " + pagesize + " b01.b00 " + sql.Substring(sql.IndexOf("as b00"));
                        }
                    }
                }
                if (!islt)
                {
                    return SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(string.Format("select top {3} * from ({0} order by {1} {2}) tb1 ", sql, orderstr, ascOrderStr, pagesize));
                }
                else
                {
                    return SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(string.Format("select top {3} * from ({0} order by {1} {2}) tb1", sql, orderstr, "", pagesize));
                }
            }
            // lastpage is the ceiling of total/pagesize, matching GetPageCount.
            int lastpage = total / pagesize;
            if (total % pagesize > 0)
            {
                lastpage++;
            }
            if (pageNo == lastpage)
            {//如果最后当最后一页

                int t = 0;
                // This is the number of rows on the last page. Example: 45 rows at 20 per page
                // gives 5, and 40 rows gives a full 20.
                int tempno = total % pagesize;
                if (tempno == 0)
                    tempno = pagesize;
                if (sql.IndexOf("top 0") < 0)
                {
                    if (sql.IndexOf("from") > 0)
                    {
                        t = sql.IndexOf("from") + 13;
                        if (sql.Substring(0, t).Trim().IndexOf("from partymana") > 0)
                            sql = "select distinct top " + pagesize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                        else if (sql.Substring(0, t).Trim().IndexOf("from a01") > 0)
                            sql = "select distinct top " + pagesize + " a01." + sql.Substring(sql.IndexOf("a00"));
                        else if (sql.Substring(0, t).Trim().IndexOf("from zb02") > 0)
                            sql = "select distinct top " + pagesize + " a." + sql.Substring(sql.IndexOf("dmcod"));
                        else if (sql.Substring(0, t).Trim().IndexOf("from d01") > 0)
                            sql = "select distinct top " + pagesize + " d01." + sql.Substring(sql.IndexOf("d00"));
                        else if (sql.Substring(0, t).Trim().IndexOf("from b01") > 0)
                            sql = "select distinct top " + pagesize + " b01." + sql.Substring(sql.IndexOf("b00"));
                    }
                }
                if (!islt)
                {
                    // Takes the top tempno rows in descending order and sorts them back ascending.
                    // For multiple keys, the inner query uses the reversed directions and the
                    // outer query uses the original ones.
                    return SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(string.Format("select * from ( select top {3} * from ({0} order by {1} {2}) tb1  " +
                                                                                     ") tb2  order by {1} {4}", sql, orderstr, dscOrderStr, tempno, ascOrderStr));
                }
                else
                {
                    string revorder = GetReverseOrder(orderstr);

                    return SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(string.Format("select * from ( select top {3} * from ({0}  order by {1} {2}) tb1" +
                                                                                     ") tb2  order by {1} {4}", sql, "", revorder, tempno, orderstr));
                }
            }
            // Example: 45 rows, 20 per page, page 2, so lastpage is 3 and curTop is 40. The inner
            // query takes rows 1 to 40 ascending, the middle query keeps the last 20 in descending
            // order, and the outer query sorts rows 21 to 40 ascending.
            int curTop = pageNo * pagesize;
            int remainder = total - curTop;
            if (pageNo > 0 && pageNo + 1 <= lastpage)
            {//其余的页码
                int t = 0;
                if (sql.IndexOf("top 0") < 0)
                {
                    if (sql.IndexOf("from") > 0)
                    {
                        t = sql.IndexOf("from") + 13;
                        if (sql.Substring(0, t).Trim().IndexOf("from a01") > 0)
                        {
                            // Inserts "top <curTop>" after "distinct" when the select uses it, and
                            // otherwise right after "select".
                            if (sql.Substring(0, t).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + curTop + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + curTop + sql.Substring(sql.IndexOf("select") + 6);
                        }
                        else if (sql.Substring(0, t).Trim().IndexOf("from zb02") > 0)
                        {
                            if (sql.Substring(0, t).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + curTop + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + curTop + sql.Substring(sql.IndexOf("select") + 6);
                        }
                        else if (sql.Substring(0, t).Trim().IndexOf("from b01") > 0)
                        {
                            if (sql.Substring(0, t).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + curTop + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + curTop + sql.Substring(sql.IndexOf("select") + 6);
                        }
                        else if (sql.Substring(0, t).Trim().IndexOf("from partymana") > 0)
                        {
                            if (sql.Substring(0, t).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + curTop + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + curTop + sql.Substring(sql.IndexOf("select") + 6);
                        }
                        else if (sql.Substring(0, t).Trim().IndexOf("from d01") > 0)
                        {
                            if (sql.Substring(0, t).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + curTop + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + curTop + sql.Substring(sql.IndexOf("select") + 6);
                        }
                    }
                }
                if (!islt)
                {
                    return SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(string.Format("select * from ( select top {0} * from ( {2} order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}"
                                                                                     , pagesize, curTop, sql, orderstr, ascOrderStr, dscOrderStr));
                }
                else
                {
                    string revorder = GetReverseOrder(orderstr);
                    return SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(string.Format("select * from ( select top {0} * from ( {2} order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}"
                                                 , pagesize, curTop, sql, "", orderstr, revorder));
                }

            }
            // Page numbers that no branch above accepts, such as one beyond lastpage, yield null.
            return null;
        }
        #endregion

        /// <summary>
        /// para has the form "name=value^name=value". Every "|" is turned into "," first, so "a|b"
        /// arrives as the value "a,b". Example: "where |a01.a0107='${p1}'| and |a01.a0104='${p2}'|"
        /// with "p1=x" gives "where a01.a0107='x' and 1=1".
        /// </summary>
        public string SetParamValue(string resultstring, string paramstr)
		{
			if (paramstr != "")
			{
				paramstr = paramstr.Replace("|", ",");
				string[] para1 = paramstr.Split('^');
				for (int i1 = 0; i1 < para1.Length; i1++)
				{
					if (para1[i1] != "")
					{
						string[] my_para = new string[2] { "", "" }; ;
						// Each non-empty part must contain '='. Otherwise Substring gets a length
						// of -1 and throws.
						my_para[0] = para1[i1].Substring(0, para1[i1].IndexOf('='));
						my_para[1] = para1[i1].Substring(para1[i1].IndexOf('=') + 1);
						my_para[0] = my_para[0].Replace(" ", "");
						my_para[0] = my_para[0].Replace("_", "-");

						// The name is matched case-insensitively, and only when it appears after
						// position 0. A successful substitution also lowercases the whole string.
						int kk = resultstring.ToLower().IndexOf(my_para[0].ToLower());
						if (kk > 0)
						{
							// Parameters tied to a code table have their values converted by
							// GetValue_Dmcod. The others are used as text with single quotes
							// doubled.
							string s = GetCodeTableName(my_para[0]);
							string paraValue = my_para[1].Replace("'", "''");
							if (s != "")
							{
								paraValue = SolraDex.Dyxxgl.Data.QueryCommon.GetValue_Dmcod(my_para[1], s, ',');
							}
							if (paraValue.IndexOf(" or ") != -1)
							{
								// Values holding " or " are bracketed so they combine with the
								// rest of the where clause as one condition.
								paraValue = "(" + paraValue + ")";
							}
							resultstring = resultstring.ToLower().Replace("${" + my_para[0].ToLower() + "}", paraValue);
						}
					}
				}
			}
			while (resultstring.IndexOf('$') > 0)
			{
				// Replaces the first pipe-bounded segment still containing a '$', meaning an
				// unfilled placeholder, with 1=1. The loop repeats until no '$' remains after
				// position 0 or nothing matches.
				Regex r = new Regex(@"\|[^|]*\$+[^|]*\|");
				Match m = r.Match(resultstring);
				if (m.Success)
				{
					string r1 = m.Value;
					resultstring = resultstring.Replace(r1, "1=1");
				}
				else
				{
					break;
				}
			}
			// The pipes that marked optional conditions are removed, and the result is always
			// lowercase.
			resultstring = resultstring.ToLower().Replace("|", "");
			return resultstring;
		}

		#region 并没有设置表名的方法
		/// <summary>
		/// Returns the CodeTableName of the parameter. string.Concat turns a missing row or null
		/// into an empty string.
		/// </summary>
		public string GetCodeTableName(string paraid)
		{
			string sql = "Select CodeTableName from BAP_QUERY_PARAMETER where paraID='" + paraid.Replace("'", "''") + "'";

			string Str_TableName = string.Concat(SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar(sql));

			return Str_TableName;
		}

		public void GetSqlFromResultXml(string resultxml, ref string disid, ref string sqlselect, ref string sqlwhere, ref string sqljoin, ref string sqlorder)
		{
			// Element names are matched in upper case, so the whole XML, including the CDATA text,
			// is uppercased first.
			resultxml = resultxml.ToUpper();
			XmlDocument dobj = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			dobj.XmlResolver = null;
			dobj.LoadXml(resultxml);
			// Reads the first SQL element. Its SELECT, WHERE, ORDER and JOIN children must each
			// start with a CDATA section, or the cast throws.
			XmlElement sql = (XmlElement)dobj.GetElementsByTagName("SQL")[0];
			disid = sql.SelectSingleNode("DISPLAYTEMPID").InnerText;
			XmlNode select = sql.SelectSingleNode("SELECT");
			XmlCDataSection selectText = (XmlCDataSection)select.ChildNodes[0];
			sqlselect = selectText.Data;
			XmlNode where = sql.SelectSingleNode("WHERE");
			XmlCDataSection whereText = (XmlCDataSection)where.ChildNodes[0];
			sqlwhere = whereText.Data;
			XmlNode order = sql.SelectSingleNode("ORDER");
			XmlCDataSection orderText = (XmlCDataSection)order.ChildNodes[0];
			sqlorder = orderText.Data;
			XmlNode join = sql.SelectSingleNode("JOIN");
			XmlCDataSection joinText = (XmlCDataSection)join.ChildNodes[0];
			sqljoin = joinText.Data;
		}
		#endregion


		//******发现图形统计的模版id修改的位置
		public static string Sql_displayid ="select bd.* from bap_query_display_template as bd "+
				      "inner join (select displaytemplateid as displayid from S_Query_DisplayTemplate_Group_R where groupid='A3E441F0-D4CF-4D29-A583-EF88B7067A1C') as tg "+
						      "on tg.displayid=bd.displaytemplateid ";
	}
}
