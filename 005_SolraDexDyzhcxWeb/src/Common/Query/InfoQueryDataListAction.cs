/*
 * Turns a query request into a result table and display settings stored in form.Ctx for the view.
 * Execute picks the query template id(s) and display template id, has InfoQueryResultAction build
 * the SQL, then rewrites that SQL with CheckAndReplaceSql, IgnoreParameter and text replacements
 * before running it through DataSource. form.Ctx is the shared state: Execute clears the keys left
 * by earlier requests, then writes dtresult, dtColumns, paging and link settings for the page. In
 * photo and report styles, sortA00 builds a one-row-per-person table in result order. The method
 * returns the "next" forward whenever a page value is present, so paging takes priority over the
 * requested forward.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.User.Data;
using System.Text;
using SolraDex.Dyzhcx.Data;
using System.Configuration;
using SolraDex.BAP.Util;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
using BAP_QUERY_DISPLAY_TEMPLATE = SolraDex.Dyxxgl.Data.BAP_QUERY_DISPLAY_TEMPLATE;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
	/// <summary>
	/// 显示查询结果页面。
	/// </summary>
	public class InfoQueryDataListAction:SolraDex.ezWeb.Controller.Action
	{
		public InfoQueryDataListAction():base()
		{
		}

		/// <summary>
		/// Errors raised while running or reading the query are put under DataListErrInfo, and the
		/// method then returns the "success" forward.
		/// </summary>
		public  override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,SolraDex.ezWeb.Action.ActionForm form,SolraDex.ezWeb.Action.ActionMapping mapping)
		{
			// Starts as one empty string so that tempids[0] can be read even when no tempid was
			// supplied; an empty tempids[0] later selects the GetSqlString overload that takes no
			// template.
			string[] tempids = new string[1]{""};
			string tempid			= "";
			string displaytempid	= "";
			string forward			= Dyzhcx.Web.Util.Common.GetContextValue(request,form,"forward");

			string pagesize=Dyzhcx.Web.Util.Common.GetContextValue(request,form,"pagesize");
			// Stored only when supplied, so a page size already in the context stays in force
			// otherwise.
			if (pagesize != string.Empty)
				form.Ctx.Put("pagesize",pagesize);
			string liststyle = Dyzhcx.Web.Util.Common.GetContextValue(request, form, "dataliststyle");
			// Any other value, including empty, falls back to "list".
			if (liststyle != "photo" && liststyle != "report") //形象展示列表
			{
				liststyle = "list";
			}
			form.Ctx.Put("dataliststyle", liststyle);

			
			// These keys are written only for photo/report styles or on success, so clearing them
			// keeps a list-style or failed request from showing values left by an earlier request.
			form.Ctx.Remove("dtresult_a00");
			form.Ctx.Remove("link_url");
			form.Ctx.Remove("link_style");
			form.Ctx.Remove("link_event");
		    form.Ctx.Remove("zhaopianpath");
	     	

			if (forward.Equals(string.Empty))
				forward="success";
			// Defaults to "1" when no page number is given.
			string pagenum =getPageNum(request,form);
			BAP_QUERY_TEMPLATEDAO daoqt=new BAP_QUERY_TEMPLATEDAO();
			
			string temp = Dyzhcx.Web.Util.Common.GetContextValue(form,request,"tempid");
			displaytempid = Dyzhcx.Web.Util.Common.GetContextValue_GUID(form, request, "displaytempid");
			if (temp != string.Empty)
			{
				// Several template ids can come as "T1|T2"; tempids becomes {"T1","T2"}, tempid is
				// "T1", and the whole array goes on to GetSqlString and IgnoreParameter.
				tempids = temp.Split('|');
				tempid  = tempids[0];		
			}
			// Without an explicit display template, the one recorded for the query template is
			// used.
			if(displaytempid.Equals(string.Empty))
				displaytempid = daoqt.GetBAP_QUERY_DISPLAY_TEMPLATEID(tempid);

			// When the count is zero (or the id is empty), the whole query block is skipped and
			// only the paging/forward logic below runs, so no dtresult is stored.
			int displaytempColumnCount=getDisplaytempColumnCount(displaytempid);

			if(displaytempColumnCount>0)
			{
			string resultstring=string.Empty;

			//得到查询显示模板对象
			BAP_QUERY_DISPLAY_TEMPLATEDAO querydisplaytempdao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
			BAP_QUERY_DISPLAY_TEMPLATE querydisplaytemp = querydisplaytempdao.GetBAP_QUERY_DISPLAY_TEMPLATE(displaytempid);
			InfoQueryResultAction infoqueryresultaction = new InfoQueryResultAction();
			
			//得到查询主题的SQL语句
			if(tempids[0] + "" != string.Empty)
			{
                
				// A forward starting with "zaldetor" uses only the first template id and later
				// also passes the SQL through CheckAndReplaceSql.
				if(forward.StartsWith("zaldetor"))    //高级检索
				{
					resultstring=infoqueryresultaction.GetSqlString_zaldetor(request, form,tempids[0], displaytempid);   
				}
				else
				{
					resultstring=infoqueryresultaction.GetSqlString(request, form,tempids, displaytempid);
				}
			}
			else
			{
				resultstring=infoqueryresultaction.GetSqlString(request, displaytempid);
			}

			 string cxwd = "";
             cxwd = Dyzhcx.Web.Util.Common.GetContextValue(request, form, "forward");

            if (forward.StartsWith("zaldetor"))
			{
				resultstring=CheckAndReplaceSql(request, tempids[0],resultstring);
			}

			// Line breaks become spaces so the whole statement is on one line before the substring
			// searches below.
			resultstring =resultstring.Replace("\r\n"," ");

			// With "0", conditions whose parameter was left unfilled are rewritten by
			// IgnoreParameter instead of blocking the query.
			if (Dyzhcx.Web.Util.Common.GetContextValue(form,request,"ismustpara")=="0")
			{
				resultstring =IgnoreParameter(resultstring,tempids);
			}
			if (resultstring.ToUpper().IndexOf(" distinct ")>0 &&resultstring.ToUpper().IndexOf(" order ") > 0)
			{
				resultstring =resultstring.Replace(" distinct "," ");
			}
			#region 查询结果前对语句的检查
			// Any "${" still present marks an unfilled parameter; the query is not run and the SQL
			// is shown in DataListErrInfo instead.
			if (resultstring.IndexOf("${")<0)
			{
				try
				{
					//得到查询的所有数据(先转成DataTable)
					DataTable dtresult=new DataTable();

					try
					{

						dtresult =DataSource.ExecuteQuery(resultstring);
						// Takes the first display column mapped to fldcod A00, by pindex; its
						// column name identifies the person key in the result rows, and an empty
						// value skips the photo/report setup.
						string pk_col_cn = string.Concat(DataSource.ExecuteScalar("select top 1 columnname from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displaytempid  + "' and fldcod='A00' order by pindex"),"");//获得查询结果第1行人员A00值列的中文列名
						if (pk_col_cn != string.Empty)
						{
							
							try
							{
                                if (liststyle == "photo"||liststyle=="report")
							    {
							        //先查询链接URL等信息
							        string sql_line_hrefinfo =
							            "select link_url,link_style,link_event from BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid='" + 
							        querydisplaytemp.DisplayTemplateID.ToString() + 
							        "' and tblcod='A01' and fldcod='A0101' and (link_url<>'' or link_style<>'' or link_event <>'' ) ";
							        // Only the first row found is used for the link settings of
							        // the A0101 column.
							        DataTable dt_hrefinfo = DataSource.ExecuteQuery(sql_line_hrefinfo);
							        if (dt_hrefinfo.Rows.Count > 0)
							        {//第一行是人名栏
							            form.Ctx.Put("link_url", dt_hrefinfo.Rows[0][0] + "");
							            form.Ctx.Put("link_style", dt_hrefinfo.Rows[0][1] + "");
							            form.Ctx.Put("link_event", dt_hrefinfo.Rows[0][2] + "");
							        }



							        //在符合sql语句结果中将A00列和姓名列找出
							        string sqlfa00 = "select distinct a01.a00 ,A01.A0101 ,A01.P0192A,dbo.GetPersonBaseInf(A01.A00) as PersonBaseInf from A01 where A01.A00 in (select [" + pk_col_cn + "] from (" + (string.Concat(querydisplaytemp.SqlOrderBy, "") == "" ? resultstring : resultstring.Replace(querydisplaytemp.SqlOrderBy, " ")) + ") as srctable )";
							        DataTable dtfa00 = new DataTable();
							        dtfa00 = DataSource.ExecuteQuery(sqlfa00);
							        DataTable dtresult_a00 = sortA00(dtresult, dtfa00, pk_col_cn);
							        form.Ctx.Put("dtresult_a00", dtresult_a00);
							    }

								
								// Concat with "" turns a missing ZHAOPIAN_PATH setting into an
								// empty string.
								string zhaopianpath = string.Concat(System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"],"");
								form.Ctx.Put("zhaopianpath", zhaopianpath);
							}
							catch(Exception ex)
							{
							}
						}						
					}
					catch(Exception e)
					{
						// A failed query returns "success" right away, so "sql", "tempid" and
						// "distempid" are not set for this request.
						form.Ctx.Put("DataListErrInfo", "sql语法错误，不能正确查询数据库。\t" + e.Message);
						return mapping.FindForward("success");
					}
					
					


					form.Ctx.Put("dtresult",dtresult);
					form.Ctx.Put("pagenum",pagenum);
					//设置个数
					if(querydisplaytemp.KeyCount + "" != string.Empty)
					{
						form.Ctx.Put("keycount",querydisplaytemp.KeyCount.ToString());
					}

					//显示格式      
					if(Dyzhcx.Web.Util.Common.GetContextValue(form,request,"isshowall")=="1")
					{
						form.Ctx.Put("isshowall","1");
					}

					BAP_QUERY_DISPLAY_COLUMNSDAO querycolumnsdisplaydao=new BAP_QUERY_DISPLAY_COLUMNSDAO();
					BAP_QUERY_DISPLAY_COLUMNS querydisplayc  = new BAP_QUERY_DISPLAY_COLUMNS();					
					// The column definitions are stored only when the display template has at
					// least one row.
					DataTable dtColumns =  querycolumnsdisplaydao.GetBAP_QUERY_DISPLAY_COLUMNSTable_by_DisplayTemplateId(displaytempid);
					
					if(dtColumns.Rows.Count>0)
					{
						form.Ctx.Put("dtColumns",dtColumns);
					}
			
					if(string.Concat(querydisplaytemp.TemplateHtml,"") != "")
					{
						form.Ctx.Put("TemplateHtml",querydisplaytemp.TemplateHtml);
					}				
					
					
					
				}
				catch(Exception e)
				{
					form.Ctx.Put("DataListErrInfo", "不能正确输出查询数据，可能是模板相关程序语法错误。\n"+e.Message);
					return mapping.FindForward("success");
				}
			}
			else
			{
				form.Ctx.Put("DataListErrInfo", "请给查询参数赋值 ：" + resultstring);
			}
			#endregion
			// Set even when parameters were missing, so the page can show the statement as it
			// stood.
			form.Ctx.Put("sql","sql:" + resultstring);
			form.Ctx.Put("tempid",tempids[0]);
			form.Ctx.Put("distempid",displaytempid);
			}

			//为了能使结果分页，需要传递当前要跳转的页面
			string next=request["page"];
			// The request's "page" value wins; the value kept in the context under "page" is used
			// only when the request has none.
			if (string.Concat(next,"")=="")
			{
				//如果是从文页面传来，则想要查看哪一页数据会保存在Session[""]中
				next	     = string.Concat(form.Ctx.Get("page"),"");
			}
			if (string.Concat(next,"")!="")
			{
				//需要重新查询并进行分页
				form.Ctx.Put("next",next);
				// Any page value sends the request to "next", whatever forward was asked for.
				return mapping.FindForward("next");
			}
			else
				return mapping.FindForward(forward);

		}


		/// <summary>
		/// 将查询结果重新排序，原来有的行，在调序表中没有对应的也会排除
		/// </summary>
		/// <param name="srcdt">原始数据列表</param>
		/// <param name="dscdt">用来参照的数据列表</param>
		/// <param name="A00ColumnName">用来比较列</param>
		/// <returns></returns>
		private DataTable sortA00(DataTable srcdt,DataTable dscdt,string A00ColumnName)
		{
			// Output has four string columns. Rows of srcdt are walked in order, each key looked
			// up in dscdt, and a key is added once, on its first match. Example: srcdt keys
			// p2,p1,p2,p3 with dscdt holding p1,p2 gives p2,p1. Rows with no match in dscdt are
			// dropped.
			DataTable dt=new DataTable();
			DataColumn dc=new DataColumn("A00");
			dt.Columns.Add(dc);
			dc=new DataColumn("A0101");
			dt.Columns.Add(dc);
			dc=new DataColumn("P0192A");
			dt.Columns.Add(dc);
			dc=new DataColumn("PersonBaseInf");
			dt.Columns.Add(dc);

			foreach(DataRow dr in srcdt.Rows)
			{
				string a00=dr[A00ColumnName].ToString();
				DataRow[] drs=dscdt.Select("A00='"+a00+"'");
				if(drs.Length>0)
				{
					//以避免重复
					DataRow[] drs1=dt.Select("A00='"+a00+"'");
					if(drs1.Length==0)
					{
						DataRow[] drs2=dscdt.Select("A00='"+a00+"'");
						if(drs2.Length>0)
						{
							DataRow dr1=drs2[0];
							DataRow drnew=dt.NewRow();
							// Appending "" turns DBNull values into empty strings.
							drnew.ItemArray=new object[]{dr1["A00"]+"",dr1["A0101"]+"",dr1["P0192A"]+"",dr1["PersonBaseInf"]+""};
							dt.Rows.Add(drnew);
						}
					}

				}
			}
			return dt;
		}

		/// <summary>
		/// 得到设置的列的数量
		/// </summary>
		/// <param name="displaytempid"></param>
		/// <returns></returns>
		private int getDisplaytempColumnCount(string displaytempid)
		{
			int count = 0;

			if(!displaytempid.Equals(string.Empty))
			{
				// The scalar is parsed as text, counting every column row of the display template.
				count=  int.Parse(string.Concat(DataSource.ExecuteScalar("select count(*) from  BAP_QUERY_DISPLAY_COLUMNS where displaytemplateid ='" + displaytempid  + "'"),""));
			}
			return count;
		}

		/// <summary>
		/// 得到当前是第几页数据
		/// 从request或者ActionForm中得
		/// pagenum
		/// </summary>
		/// <param name="request"></param>
		/// <param name="form"></param>
		/// <returns></returns>
		private string getPageNum(HttpRequest request,ActionForm form)
		{
			// Falls back to page "1" when no page number is given.
			string pagenum=Dyzhcx.Web.Util.Common.GetContextValue(request,form,"pagenum");
			if (pagenum.Equals(string.Empty))
				pagenum="1";
			return pagenum;
		}

		
		/// <summary>
		/// 得到查询表格的Guid,如果没有，则从Session中得
		/// </summary>
		/// <param name="tempid"></param>
		/// <param name="form"></param>
		/// <returns></returns>
		private string getTemp(string tempid,ActionForm form)
		{
			// When empty, takes "tempid" from the context and keeps it only if it parses as a
			// Guid; anything else becomes empty.
			if(tempid.Equals(string.Empty))
			{
				tempid=string.Concat(form.Ctx.Get("tempid"),"");
				try
				{
					System.Guid guid=new System.Guid(tempid);
				}
				catch(Exception e)
				{
					tempid=string.Empty;
				}
			}
			
			return tempid;
		}

		/// <summary>
		/// 得到显示表格的Guid,如果没有，则从Session中得
		/// </summary>
		/// <param name="displaytempid"></param>
		/// <param name="form"></param>
		/// <returns></returns>
		private string getDisplayTemp(string displaytempid,ActionForm form)
		{
			if(displaytempid.Equals(string.Empty))
			{
				// When empty, reads the context's "tempid" value and keeps it only if it parses as
				// a Guid.
				displaytempid=string.Concat(form.Ctx.Get("tempid"),"");
				try
				{
					System.Guid guid=new System.Guid(displaytempid);
				}
				catch(Exception e)
				{
					displaytempid=string.Empty;
				}
			}
			return displaytempid;
		}

		/// <summary>
		/// 依次从主题中取出必填参数设置，如果必填参数没有输入，
		/// 则该必填参数所在的条件连同其所在正负表达式的表达式均
		/// 去掉
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="tempids"></param>
		/// <returns></returns>
		public string IgnoreParameter(string sql,string[] tempids)
		{
			// A placeholder is "${" + a 36-character id + "}", so the first "{" and first "}" are
			// 38 apart: "${" at 10, "}" at 48. The loop ends when the first placeholder is not
			// that shape or none remain (-1 minus -1 is 0).
			string char1 = "${";
			string char2 = "}";
			int i1 = sql.IndexOf(char1);
			int i2 = sql.IndexOf(char2);
			string tempid_ins = "";//保存用于查询的所有主题ID(防止与子主题参数重ID相同)
			foreach(string tid in tempids)
			{
				if(tid!=string.Empty)
				{
					if(tempid_ins=="")
					{
						// Quotes are doubled for the IN list; {"A","","B"} gives "'A','B'",
						// skipping empty ids.
						tempid_ins = "'"+tid.Replace("'","''")+"'";
					}
					else
					{
						tempid_ins = tempid_ins+",'"+tid.Replace("'","''")+"'";
					}
				}
			}
			// If the same id is still first after a pass, nothing was replaced, and the break
			// stops the loop from repeating forever.
			string param_temp = "";//防止死循环
			while (i2 - i1 == 38)
			{
				//必填参数有问题
				if(sql.Substring(i1+2,36)==param_temp)
				{
					break;
				}
                param_temp = sql.Substring(i1+2,36); 	//保存当前参数的ID				
				//到组合条件表中进行查询
				
				DataTable dt = DataSource.ExecuteQuery("select querysubid from BAP_QUERY_TEMPLATEDESC where templateid in ("+
					tempid_ins+") and ((value1_isparameter='1' and value1_value='" + param_temp.Replace("'","''") + 
					"') or (value2_isparameter='1' and value2_value='" + param_temp.Replace("'","''") + "'))");
				
				if(dt.Rows.Count>0)
				{
					foreach(DataRow dr in dt.Rows)
					{
						string querysubid = string.Concat(dr[0],"").ToString();
						BAP_QUERY_TEMPLATEDESCDAO bqtdao = new BAP_QUERY_TEMPLATEDESCDAO();
						BAP_QUERY_TEMPLATEDESC bqtd = bqtdao.GetBAP_QUERY_TEMPLATEDESC(querysubid);
						
						// Each matching condition's text is swapped for its null-parameter form,
						// which removes the placeholder when GetValue matches the SQL text.
						sql = sql.Replace(bqtd.GetValue(),bqtd.GetValue_NullParameter());
						
					}
				}
				i1 = sql.IndexOf(char1);
				i2 = sql.IndexOf(char2);
			}
			return sql;
		}

		/// <summary>
		/// 将sql语句中的${参数信息}替换为1=1
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public string SetSqlPara2Default(string sql)
		{
			// Quoted placeholders '${...}' or '$!{...}' become 1=1. Example: "where t.a='${p}' and
			// t.b=1" cuts back to the last space before the placeholder and resumes after "}'",
			// giving "where 1=1  and t.b=1". With "t.a = '${p}'" only "=" is cut, since the cut
			// starts at the last space.
			string temp1 = "'${";
			string temp2 = "'$!{";
			string temp3 = "}'";
			//先查找有没有${
			int index = sql.IndexOf(temp1);
			if(index<0)
			{
				index = sql.IndexOf(temp2);
				temp1 = temp2;
			}
			// A placeholder at position 0 is not handled because the loop needs index > 0.
			while(index>0)
			{
				int t3 =sql.IndexOf(temp3,index)+2;

				//找到上一个空格						
				int blank = sql.Substring(0,index).Trim().LastIndexOf(" ");
				sql = sql.Substring(0,blank) + " 1=1 " + sql.Substring(t3);
				index = sql.IndexOf(temp1);
				if(index<0)
				{
					index = sql.IndexOf(temp2);
					temp1 = temp2;
				}
			}
			return sql;
		}

		/// <summary>
		/// 格式化输出普通的带类别的表格
		/// 公共变量部分
		/// </summary>
		/// <returns></returns>
		private string PageVariable()
		{
			// The three Page* helpers each return the contents of one HTML fragment under
			// ModuleConfig.ViewPath.
			string DISPLAYPagePath = ModuleConfig.ViewPath+"\\Query\\Display\\QueryDataList_variable.htm";
			string DISPLAYUserPageHtml = FileUtil.GetFile(DISPLAYPagePath);

			return DISPLAYUserPageHtml;
		}
		/// <summary>
		/// 格式化输出普通的带类别的表格
		/// 分页部分
		/// </summary>
		/// <returns></returns>
		private string PagePagination()
		{
			string DISPLAYPagePath = ModuleConfig.ViewPath+"\\Query\\Display\\QueryDataList_Pagination.htm";
			string DISPLAYUserPageHtml = FileUtil.GetFile(DISPLAYPagePath);

			return DISPLAYUserPageHtml;
		}
		/// <summary>
		/// 格式化输出普通的带类别的表格
		/// 显示主体部分
		/// </summary>
		/// <returns></returns>
		private string PageBody()
		{
			string DISPLAYPagePath = ModuleConfig.ViewPath+"\\Query\\Display\\QueryDataList_Body.htm";
			string DISPLAYUserPageHtml = FileUtil.GetFile(DISPLAYPagePath);

			return DISPLAYUserPageHtml;
		}
	

		#region $!replace_sql.sql 造成同一SQL语句中不能存在两个相同的必填参数替换

		#region 用%%占位，将含有参数信息的变量替换掉
		/// <summary>
		/// 替换SQL中所有含有参数信息的变量
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public string ReplaceValueFormRequest(string sql,HttpRequest request)
		{
			{
				// Params covers query string, form, cookies and server variables; only keys longer
				// than 30 characters are substituted, with single quotes doubled.
				foreach( string key in request.Params)
				{
					if (key==null)
						continue;
					{
						{
							string val=string.Concat(request.Params[key],"").Replace("'","''");
							//将复杂点参数的信息设置到sql，引号外的占位符替换为带引号的值
							if(key.Length>30)
							{
								string template=sql;
								// Counts quotes before each match in the unmodified text: an odd
								// count (even split length) means it sits inside a literal and
								// gets the raw value, so "x='${K}'" keeps its quotes and "in
								// (${K})" becomes "in ('v')".
								sql = System.Text.RegularExpressions.Regex.Replace(sql, System.Text.RegularExpressions.Regex.Escape("${" + key + "}"), m => template.Substring(0, m.Index).Split('\'').Length % 2 == 0 ? val : "'" + val + "'");
							}
						}
					}
				}
			}
			return sql;
		}
		#endregion
		public void Dump(HttpRequest request)
		{
			StringBuilder res=new StringBuilder();
			res.Append("params:\r\n");
			// Builds key=value lines for every parameter, then for each query-string key with its
			// value read through Params.
			foreach(string key in request.Params) 
			{
				res.Append(string.Format("{0}={1}\r\n" ,key ,request.Params[key] )); 
			}
			res.Append("QueryString:\r\n");
			foreach(string key in request.QueryString) 
			{
				res.Append(string.Format("{0}={1}\r\n" ,key ,request.Params[key] )); 
			}
		}

		/// <summary>
		/// 把自定义的$！replace_sql.XXX$替换为sql脚本所对应的文件内容，
		/// 目前XXX=sql表示，文件名为  模块运行目录/sql.sql
		/// 如果文件不存在，不进行替换
		/// 
		/// 把待替换的带参数的变量替换掉，用%%占位
		/// </summary>
		/// <param name="request"></param>
		/// <param name="tempid"></param>
		/// <param name="resultstring"></param>
		/// <returns></returns>
		public string CheckAndReplaceSql (HttpRequest request,string tempid,string resultstring)
		{
			Dump(request);
			//$!replace_sql.XXX$ 你要替换的内容$ 
			string Char1="replace_sql.$";
			// Without the "replace_sql.$" marker the SQL is returned untouched, skipping every
			// replacement below.
			int i1=resultstring.IndexOf(Char1);
			if (i1>=0)
			{
				int begin=i1 + Char1.Length;
				int end=resultstring.IndexOf("$",begin+1);
				if (end>i1)
				{
					// The file name is the text between the marker and the next "$":
					// "replace_sql.$rep1$" gives rep1.sql under ModulePath. An existing file
					// replaces the whole SQL; otherwise the original goes on.
					string file_sql=resultstring.Substring(begin,end-begin)+".sql";
					file_sql = ModuleConfig.ModulePath +"\\"+ file_sql;
					if (System.IO.File.Exists(file_sql))
					{
						resultstring =FileUtil.GetFile(file_sql);
					}
				}
			}
			else
				return resultstring;
			
			// Order matters: role id, then where-parameters, then request values, so only
			// placeholders still unfilled reach the 1=1 and %% steps.
			resultstring	= resultstring.Replace(InfoQueryResultAction.ROLEID, string.Concat(HttpContext.Current.Session["ROLE_ID"],""));
			resultstring	= InfoQueryResultAction.ReplaceWhereParam_zaldetor(request,tempid, resultstring);

			resultstring = ReplaceValueFormRequest(resultstring,request);
			resultstring=SetSqlPara2Default(resultstring);
			//用%%占位，将含有参数信息的变量替换掉
			//例如：use controldb;select  querysubid,querytemplatedescid,templateid from BAP_QUERY_TEMPLATEDESC where value2_value in (${8.1}) or ${8.2} order by querysubid
			i1=resultstring.IndexOf("${");
			// The closing "}" is searched from i1+5, and i1 must be above 0. Example: "in (${8.1})
			// or ${8.2}" becomes "in (%%) or %%".
			int i2=resultstring.IndexOf("}",i1+5);
			while (i1>0 && i2>i1)
			{
				resultstring=resultstring.Substring(0,i1)+"%%"+resultstring.Substring(i2+1);
				i1=resultstring.IndexOf("${");
				i2=resultstring.IndexOf("}",i1+5);
			}
			return resultstring;

		}
		#endregion
	}
}
