/*
 * Runs a statistics query for a request and puts the paged result into the form context for
 * templates. The SQL comes from, in this order: text stored in the session under sqlid; raw rsql
 * from the context, which is stored under a new session key; or a lookup query resolved by the
 * shared GetSqlObject. Plain queries get an optional unit filter and paging. Statements containing
 * EXEC run whole, and their cell row and column numbers are then remapped to display positions
 * using template area, display and merge tables.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.DQuery.Util;
using NVelocity.Context;

namespace SolraDex.DQuery
{
	/// <summary>
	/// Summary description for StatQueryResultAction.
	/// </summary>
	public class StatQueryResultAction : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// Static, so every request and instance shares this one SQL provider.
		/// </summary>
		public static GetSqlAction GetSqlObject=new GetSqlFromDB();

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			int pageSize=PageHelper.GetPageSize(request,form);

			int pageNo=0;
			// pageno is zero-based; a non-numeric value makes int.Parse throw.
			if (request["pageno"]!=null)
				pageNo=int.Parse(request["pageno"]??"");
				
			int totalCount=0;
			
			//fill context

			string qid=QUtil.GetWebPara(request,form,"qid");
			form.Ctx.Put("qid",qid);
			string sqlFile=QUtil.GetWebPara(request,form,"sqlFile");
			form.Ctx.Put("sqlFile",sqlFile);

			//主键列
			string keyField=QUtil.GetWebPara(request,form,"keyField");
			form.Ctx.Put("keyField",keyField);

			PutFieldData2Ctx(request,form.Ctx);
			
			string with_check=QUtil.GetWebPara(request,form,"with_check");
			form.Ctx.Put("with_check",with_check);

			string sql="";
			
			// An unknown or expired sqlid gives an empty string, because Convert.ToString turns a
			// missing session entry into "".
			string sqlid=request["sqlid"] ?? "";		
			if (sqlid!="")
				sql=Convert.ToString(HttpContext.Current.Session["SQL_" + sqlid]);
			else
			{
				//直接提交执行的sql语句
				if (Convert.ToString(form.Ctx.Get("rsql"))!="")
				{
					sql ="";	
					if ((sql??"")=="")
					{
						sql=Convert.ToString(form.Ctx.Get("rsql"));
					}
					//存储在Session里面
					Guid sessionKey = Guid.NewGuid();
					// Keeping the text in the session lets later page requests send only the key
					// back instead of the SQL itself.
					HttpContext.Current.Session["SQL_"+sessionKey] = sql;
					
					form.Ctx.Put("sqlid",sessionKey);
					
				}
				else
				{
					string sqlGet="";
					// The lookup query is built from TemplateID and QueryID against
					// stat_rptcheckpoint. The provider then turns it into the query to run.
					sqlGet = GetRetSql(request,form);
					sql=GetSqlObject.GetSql(sqlGet,form);
				}
			}

			
			//传递 sqlid用于。
			form.Ctx.Put("sqlid",(request["sqlid"])); 
			
			//----------------排序

			string order=request["order"]??"";
			if (order=="")
			{
				// Falls back to an order value already in the context when the request has none.
				order=Convert.ToString(form.Ctx.Get("order"));
			}

			//find single unit data
			string uid=request["uid"] ?? "";
			// Detection is a case-sensitive search for "EXEC" or "exec", so mixed case such as
			// "Exec" takes the paging branch.
			if (sql.IndexOf("EXEC") < 0 && sql.IndexOf("exec") < 0)
			{
				if (uid != "")
				{
				// Appended with a leading "and", so the SQL must already have a WHERE clause and a
				// table aliased U.
				sql = sql + " and U.Uid='" + uid.Replace("'", "''") + "'";
				}
				if (request["orderDirect"]=="asc" || Convert.ToString(form.Ctx.Get("orderDirect")) =="asc")
				{
					// GetPageSql wraps the query for the requested page and reports the overall
					// row count through totalCount, which SetPagerData uses later.
					sql = SqlUtil.GetPageSql(pageSize,pageNo,sql ,order,true,out totalCount,
                        QUtil.GetWebPara(request,form,"keyField"));
				}
				else
				{	
					sql= SqlUtil.GetPageSql(pageSize,pageNo,sql ,order,false,out totalCount,
                                         QUtil.GetWebPara(request,form,"keyField"));
				}
			}
			else
			{
				if (uid != "")
				{
					// The last character is dropped and the filter is added with its quotes
					// doubled, ending in a single closing quote. For uid a, the text "  and
					// U.Uid=''a'''" is appended. The uid's own quotes are quadrupled because the
					// filter sits inside a quoted argument.
					sql = sql.Trim();
					sql = sql.Substring(0,sql.Length-1);
					sql = sql + "  and U.Uid=''" + uid.Replace("'", "''''") + "'''";
				}	
			}
			
			DataTable dt=DataSource.ExecuteQuery(sql);
			if (sql.IndexOf("EXEC") >= 0 || sql.IndexOf("exec") >= 0)
			{
				DataTable dtAreaDfn = new DataTable();
				DataTable dtAreaDfnDisplay = new DataTable();
				DataTable dtCellMerge = new DataTable();
				// Each template table is loaded independently. If a load fails, the empty table
				// created above is kept.
				string sqlS = "select * from Stat_RptAreaDfn where tid='" + (request["TemplateID"] ?? "").Replace("'", "''") + "'";
				try
				{
					dtAreaDfn = DataSource.ExecuteQuery(sqlS);
				}
				catch
				{
				}
				sqlS = "select * from Stat_RptAreaDfnDisplay where tid='" + (request["TemplateID"] ?? "").Replace("'", "''") + "'";
				try
				{
					dtAreaDfnDisplay = DataSource.ExecuteQuery(sqlS);
				}
				catch
				{
				}
				
				sqlS = "select * from stat_cellmerge where tid='" + (request["TemplateID"] ?? "").Replace("'", "''") + "'";			
				try
				{
					dtCellMerge = DataSource.ExecuteQuery(sqlS);
				}
				catch
				{
				}

				// Each result row must carry integer 区域, 列号 and 行号 columns; int.Parse throws
				// otherwise.
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					string strRelrid = dt.Rows[i]["区域"].ToString();
					string strColid = dt.Rows[i]["列号"].ToString();
					string strRowid = dt.Rows[i]["行号"].ToString();
					int relrid = int.Parse(strRelrid);
					int colid = int.Parse(strColid);
					int rowid = int.Parse(strRowid);
					// A zero column or row number is treated as 1 before mapping.
					colid = colid == 0 ? 1 : colid;
					rowid = rowid == 0 ? 1 : rowid;
					int colNum = getDisplayNum(relrid, colid, rowid, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "C");
					int rowNum = getDisplayNum(relrid, colid, rowid, dtAreaDfn, dtAreaDfnDisplay, dtCellMerge, "R");
					
					// The computed display numbers overwrite the original values in the result
					// table.
					dt.Rows[i]["列号"] = colNum;
					dt.Rows[i]["行号"] = rowNum;
				}

			}
			
			form.Ctx.Put("data",dt);
			form.Ctx.Put("sql",sql);
			
			PageHelper.SetPagerData(form,totalCount,pageSize,pageNo);

			// Template paths already in the context take priority, then request values, then the
			// built-in defaults.
			if (Convert.ToString(form.Ctx.Get("tpl_pager")) == "")
				form.Ctx.Put("tpl_pager",(request["tpl_pager"]??"")==""?"/modules/stat/view/dquery/pager.htm":request["tpl_pager"]);

			if (Convert.ToString(form.Ctx.Get("tpl_datalist")) == "")
				form.Ctx.Put("tpl_datalist",(request["tpl_datalist"]??"")==""?"/modules/stat/view/dquery/datalist/datalist.htm":request["tpl_datalist"]);			
		
			string allcheck = request.Params["allcheck"] ?? "";
			if (allcheck!="")
			{
				form.Ctx.Put("allcheck",allcheck);
			}

			return mapping.FindForward("success");
		}
		private void PutFieldData2Ctx(HttpRequest request,NVelocity.VelocityContext ctx)
		{
			// Copies each non-empty fd_ parameter into the context under its own name, reading the
			// value through request[k]. The second loop repeats this for query-string keys.
			foreach ( string k in request.Params)
			{
				if (k!=null && k.StartsWith("fd_") && request[k]!="") //only fd_ ,is field data.
					ctx.Put(k,request[k]);
			}
			foreach ( string k in request.QueryString)
			{
				if (k!=null && k.StartsWith("fd_") && request[k]!="") //only fd_ ,is field data.
					ctx.Put(k,request[k]);
			}
		}

		/// <summary>
		/// get ret sql
		/// </summary>
		/// <param name="sqlFile"></param>
		/// <returns></returns>
		private string GetRetSql(string sqlFile)
		{
			string sql = "select sqlStr from stat_rptcheckpoint where sqlFile='"+(sqlFile ?? "").Replace("'", "''")+"'";
			return sql;
		}


        /// <summary>
        /// 获取ret
        /// </summary>
        /// <param name="request"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        private string GetRetSql(HttpRequest request,ActionForm form)
        {

            string tId = Util.QUtil.GetWebPara(request, form, "TemplateID");
            string qId = Util.QUtil.GetWebPara(request, form, "QueryID");
			
            string sql = "select sqlStr from stat_rptcheckpoint where Id='" + (qId ?? "").Replace("'", "''") + "' and Tid='" + (tId ?? "").Replace("'", "''") + "'";
			
            form.Ctx.Put("sqlGet",sql);
            
            return sql;
        }
		
		/// <summary>
		/// 获取显示的行列数
		/// </summary>
		/// <param name="relrid"></param>
		/// <param name="colid"></param>
		/// <param name="rowid"></param>
		/// <param name="dtAreaDfn"></param>
		/// <param name="dtAreaDfnDisplay"></param>
		/// <param name="dtCellMerge"></param>
		/// <param name="type"> 'C' or 'R'</param>
		/// <returns></returns>
		private int getDisplayNum(int relrid, int colid, int rowid, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay,
			DataTable dtCellMerge, string type)
		{
			string strWhere = "";
			int num = 0;
			if (type == "R")
			{
				num = rowid;
			}
			if (type == "C")
			{
				num = colid;
			}
			if (dtAreaDfn.Rows.Count > 0)
			{
				strWhere = "relrid='" + relrid + "'";
				if (dtAreaDfn.Select(strWhere).Length > 0)
				{
					DataRow[] rows = dtAreaDfn.Select(strWhere);
					for (int i = 0; i < rows.Length; i++)
					{
						DataRow dr = rows[i];
						string strRelColid = dr["RelCol"].ToString();
						string strRelRowid = dr["RelRow"].ToString();
						string strRowNumid = dr["RowNum"].ToString();
						string strColNumid = dr["ColNum"].ToString();
						int relcolid = int.Parse(strRelColid);
						int relrowid = int.Parse(strRelRowid);
						int rownumid = int.Parse(strRowNumid);
						int colnumid = int.Parse(strColNumid);
						if (rowid >= relrowid && rowid < relrowid + rownumid && colid >= relcolid && colid < relcolid + colnumid)
						{
							strWhere = "relrid='" + relrid + "' AND RelRow='" + relrowid + "' AND RelCol='" + relcolid + "'";
							if (dtAreaDfnDisplay.Select(strWhere).Length > 0)
							{
								DataRow drDisplay = dtAreaDfnDisplay.Select(strWhere)[0];
								string strDisplayColNumid = drDisplay["displayColNum"].ToString();
								string strDisplayRowNumid = drDisplay["displayRowNum"].ToString();
								int displaycolnumid = int.Parse(strDisplayColNumid);
								int displayrownumid = int.Parse(strDisplayRowNumid);
								if (type == "C")
								{
									strWhere = "relrid='" + relrid + "' AND colid>='" + relcolid + "' AND rowid='" + rowid + "'" + " " +
										" AND colid<='" + colid + "'";
									int mergeNum = dtCellMerge.Select(strWhere).Length;
									num = displaycolnumid + colid - relcolid - mergeNum;
								}
								if (type == "R")
								{
									strWhere = "relrid='" + relrid + "' AND colid='" + colid + "' AND rowid>='" + relrowid + "' AND " +
										"rowid<='" + rowid + "'";
									int mergeNum = dtCellMerge.Select(strWhere).Length;
									num = displayrownumid + rowid - relrowid - mergeNum;
								}
							}
						}
					}
				}
			}
			return num;
		}
    }
}
