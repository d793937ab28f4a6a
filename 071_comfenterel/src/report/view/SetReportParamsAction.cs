/*
 * Handles a request that collects report parameters, optionally checks them with a ParamProcessor,
 * stores them in ParamsPool and redirects to a result page that carries the pool id. Parameters
 * come from the query string and the form, with blank values dropped; entries from hiddenParams
 * then override parameters of the same name. A processor named in the request gets an Env holding
 * the default connection and every configured database connection, and all of those connections
 * are closed afterwards. The result page must be a relative path or a URL that IsLocalUrl accepts.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.input;
using com.fenterel.report.usermodel;
using System.Data.OleDb;
using System.Web;
namespace com.fenterel.report.view
{
	
	public class SetReportParamsAction
	{
		public static void  execute(HttpContext httpContext)
		{
			System.Web.HttpRequest request = httpContext.Request;
			System.Web.HttpResponse response = httpContext.Response;
			
			//取得结果页面
			System.String resultPageRealPath = request["resultPage"];
			if (resultPageRealPath == null)
			{
				throw new System.Web.HttpException("没有指定显示结果的页面!");
			}
			// A relative page gets a leading slash and the prefix from
			// getUrlPrefixNoApplicationPath, so "rpt/show.aspx" becomes that prefix plus
			// "/rpt/show.aspx". A page that starts with "http" is accepted only if IsLocalUrl
			// approves it.
			if (!resultPageRealPath.ToLower().StartsWith("http"))
			{
				if (!resultPageRealPath.StartsWith("/"))
				{
					resultPageRealPath = "/" + resultPageRealPath;
				}
				resultPageRealPath = ReportHandler.getUrlPrefixNoApplicationPath(httpContext) + resultPageRealPath;
			}
			else if (!ConfigExcelClass.IsLocalUrl(resultPageRealPath, httpContext))
			{
				throw new System.Web.HttpException("显示结果的页面无效!");
			}
			
			Hashtable reportParams = Hashtable.Synchronized(new System.Collections.Hashtable());
			
			//处理报表参数
			System.String strParams = request["hiddenParams"];
			System.String processor = request["processor"];
			
			//从请求中取得参数
			System.Collections.IEnumerator iParams = SupportClass.GetParameterNames(request.QueryString.GetEnumerator(), request.Form.GetEnumerator());
			while (iParams.MoveNext())
			{
				System.String paramName = (System.String) iParams.Current;
				// The three control fields are matched case-insensitively and never copied into
				// the parameter table.
				if (paramName.ToUpper().Equals("resultPage".ToUpper()) || paramName.ToUpper().Equals("hiddenParams".ToUpper()) || paramName.ToUpper().Equals("processor".ToUpper()))
				{
					continue;
				}
				System.String paramValue = request[paramName];
				if (paramValue == null || paramValue.Trim().Length == 0)
				{
					continue;
				}
				reportParams[paramName] = paramValue;
			}
			
			//处理隐藏参数
			if (strParams != null)
			{
				// hiddenParams is parsed as a semicolon-separated SegmentSet. Its values are
				// unescaped and overwrite request parameters of the same name, including with
				// blank values.
				SegmentSet hiddenParams = new SegmentSet(strParams, true, ';');
				System.Collections.IEnumerator iHidden = hiddenParams.keySet().GetEnumerator();
				while (iHidden.MoveNext())
				{
					System.String paramName = (System.String) iHidden.Current;
					System.String paramValue = hiddenParams.get_Renamed(paramName);
					paramValue = Escape.removeEscAndQuote(paramValue);
					reportParams[paramName] = paramValue;
				}
			}
			
			//报表参数预处理
			if (processor != null)
			{
				com.fenterel.report.usermodel.Env env = new com.fenterel.report.usermodel.Env();
				System.Data.OleDb.OleDbConnection con = null;
				// There is one slot per entry in dbTypes. Slots are filled in enumeration order,
				// and any slot left null is skipped when closing.
				System.Data.OleDb.OleDbConnection[] connections = new System.Data.OleDb.OleDbConnection[ReportCalculator.dbTypes.Count];
				try
				{
					//系统内置缺省数据源
					DBObject dbo = ReportCalculator.getDBObject(null);
					con = dbo.Connection;
					env.setConnection(con, dbo.DbEncode, dbo.DbType);
					
					//其它数据库连接
					System.Collections.IEnumerator it = new SupportClass.HashSetSupport(ReportCalculator.dbTypes).GetEnumerator();
					for (int i = 0; it.MoveNext(); i++)
					{
						System.String dbname = (System.String) it.Current;
						dbo = ReportCalculator.getDBObject(dbname);
						connections[i] = dbo.Connection;
						env.setConnection(dbname, connections[i], dbo.DbEncode, dbo.DbType);
					}
					
					// The type name must resolve to a type assignable to ParamProcessor; otherwise
					// the request fails.
					System.Type processorType = System.Type.GetType(processor);
					if (processorType == null || !typeof(ParamProcessor).IsAssignableFrom(processorType))
					{
						throw new System.Exception("报表参数预处理类无效");
					}
					ParamProcessor paramProcess = (ParamProcessor) System.Activator.CreateInstance(processorType);
					paramProcess.setContext(httpContext, env, reportParams);
					// The processor receives the same reportParams table that is pooled below, so
					// any changes it makes are kept. A false result aborts the request with the
					// processor's message, or with a default one when that message is blank.
					if (!paramProcess.process())
					{
						System.String errMsg = paramProcess.getErrorMsg();
						if (errMsg == null || errMsg.Trim().Length == 0)
						{
							errMsg = "不满足报表参数预处理要求";
						}
						throw new System.Exception(errMsg);
					}
				}
				catch (System.Exception e)
				{
					// Every failure, including a false result from process, surfaces as an
					// HttpException that keeps the original exception as its inner exception.
					throw new System.Web.HttpException(e.Message, e);
				}
				finally
				{
					try
					{
						// Each connection is closed only if it exists and is not already closed.
						// An error while closing is rethrown from the finally block.
						if (con != null && con.State != System.Data.ConnectionState.Closed)
							SupportClass.TransactionManager.manager.Close(con);
					}
					catch (System.Exception e)
					{
						throw e;
					}
					for (int ii = 0; ii < connections.Length; ii++)
					{
						try
						{
							if (connections[ii] != null && connections[ii].State != System.Data.ConnectionState.Closed)
								SupportClass.TransactionManager.manager.Close(connections[ii]);
						}
						catch (System.Exception e)
						{
							throw e;
						}
					}
				}
			}
			
			//缓存参数
			System.String id = ParamsPool.createParamsId();
			ParamsPool.put(id, reportParams);
			
			//把参数id传给结果页面,结果页面再用它取得参数对象
			if (resultPageRealPath.IndexOf("?") > 0)
			{
				resultPageRealPath = resultPageRealPath + "&";
			}
			else
			{
				resultPageRealPath = resultPageRealPath + "?";
			}
			resultPageRealPath = resultPageRealPath + "reportParamsId=" + id;
			response.Redirect(SupportClass.GetRealPath(resultPageRealPath, "MyVROOT"));
		}
	}
}
