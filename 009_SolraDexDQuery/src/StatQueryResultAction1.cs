/*
 * Works like StatQueryResultAction, taking SQL from the session, from rsql or from a provider
 * lookup, but with no EXEC handling. Every query is limited to units tied to the session's
 * CurrentPid and NODE_ID, then always paged. The query text shown to templates has "<>" replaced
 * by "#". The lookup reads Stat_RptOptionalCheck.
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
	public class StatQueryResultAction1 : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// A separate static provider, shared by all requests to this action.
		/// </summary>
		public static GetSqlAction GetSqlObject=new GetSqlFromDB();

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			int pageSize=PageHelper.GetPageSize(request,form);

			int pageNo=0;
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
			
			string sqlid=request["sqlid"] ?? "";		
			// A stored statement is reused only when its key is present in the current session.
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
					HttpContext.Current.Session["SQL_"+sessionKey] = sql;
					
					form.Ctx.Put("sqlid",sessionKey);
					
				}
				else
				{
					string sqlGet="";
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
				order=Convert.ToString(form.Ctx.Get("order"));
			}

			// Both values come from the session. A missing entry becomes an empty string, which
			// matches no NodeId or Pid.
			string pid = Convert.ToString(HttpContext.Current.Session["CurrentPid"]);
			string nodeId = Convert.ToString(HttpContext.Current.Session["NODE_ID"]);
			
			//用户权限控制
			string sqlText = "select uid from Stat_RptUnitSubmit where submitUid in ("+
				"SELECT a.Uid FROM Stat_RptUnits a INNER JOIN Stat_RptUnits_Periods_R b ON a.Uid = b.Uid "+
				"INNER JOIN stat_rptunits_hiber h ON h.dmcod=a.uid "+
				"WHERE NodeId='{0}' AND Pid='{1}'  AND h.DmParentCod='00000000-0000-0000-0000-000000000000') "+
				"and State in ('2','3','4') "+
				"union "+
				"select a.uid from Stat_RptUnits a INNER JOIN Stat_RptUnits_Periods_R b ON a.Uid = b.Uid WHERE NodeId='{0}' AND Pid='{1}'";
			// The node and period are inserted as given, without quote doubling.
			sqlText = String.Format(sqlText, nodeId, pid);
            
			// Requires the statement to already have a WHERE clause and a table aliased U, because
			// the filter begins with "and".
			sql = sql + " and U.Uid in ("+sqlText+")";

			// Paging always applies here, so the statement must be one GetPageSql can wrap.
			if (request["orderDirect"]=="asc" || Convert.ToString(form.Ctx.Get("orderDirect")) =="asc")
			{
				sql = SqlUtil.GetPageSql(pageSize,pageNo,sql ,order,true,out totalCount,
                    QUtil.GetWebPara(request,form,"keyField"));
			}
			else
			{	
				sql= SqlUtil.GetPageSql(pageSize,pageNo,sql ,order,false,out totalCount,
                                     QUtil.GetWebPara(request,form,"keyField"));
			}

			DataTable dt=DataSource.ExecuteQuery(sql);
			
			form.Ctx.Put("data",dt);

			//change <> to #, avoid create html err
			string newSql = sql;
			// Only the copy shown to templates is changed; the executed SQL keeps "<>".
			newSql = newSql.Replace("<>","#");
			form.Ctx.Put("sql",newSql);
			
			PageHelper.SetPagerData(form,totalCount,pageSize,pageNo);

			if (Convert.ToString(form.Ctx.Get("tpl_pager")) == "")
				form.Ctx.Put("tpl_pager",(request["tpl_pager"]??"")==""?"/modules/stat/view/dquery/pager.htm":request["tpl_pager"]);

			// The test reads tpl_datalist but the value is written under tpl_datalist1, taken from
			// request tpl_datalist1 or the datalist1 default.
			if (Convert.ToString(form.Ctx.Get("tpl_datalist")) == "")
				form.Ctx.Put("tpl_datalist1",(request["tpl_datalist1"]??"")==""?"/modules/stat/view/dquery/datalist/datalist1.htm":request["tpl_datalist1"]);			
		
			string allcheck = request.Params["allcheck"] ?? "";
			if (allcheck!="")
			{
				form.Ctx.Put("allcheck",allcheck);
			}

			return mapping.FindForward("success");
		}
		private void PutFieldData2Ctx(HttpRequest request,NVelocity.VelocityContext ctx)
		{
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
        /// 获取ret
        /// </summary>
        /// <param name="request"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        private string GetRetSql(HttpRequest request,ActionForm form)
        {

            string tId = Util.QUtil.GetWebPara(request, form, "TemplateID");
            string qId = Util.QUtil.GetWebPara(request, form, "QueryID");
			
            // Both ids have their single quotes doubled before being inserted into the format
            // string.
            string sql = "select sqlStr from Stat_RptOptionalCheck where Id='{0}' and Tid='{1}'";
            sql = String.Format(sql, (qId ?? "").Replace("'", "''"), (tId ?? "").Replace("'", "''"));
			
            form.Ctx.Put("sqlGet",sql);
			
            return sql;
        }
    }
}
