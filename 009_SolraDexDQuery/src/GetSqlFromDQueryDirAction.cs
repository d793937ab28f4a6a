/*
 * Loads query text from a file under the module's sql directory, named by the sqlFile parameter.
 * The text is then rendered as a Velocity template against the form context and passed through
 * SqlUtil.SetSqlPara2Default before being returned.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.DQuery.Util;
using NVelocity.Context;


namespace SolraDex.DQuery
{
	public class GetSqlFromDQueryDirAction: GetSqlAction
	{
		
		/// <summary>
		/// Combined with DQueryModuleConfig.ModulePath, so ConfigModule must run before any lookup.
		/// </summary>
		public static string baseDir="\\sql\\";

		public override string GetSql(HttpRequest request, ActionForm form)
		{
			string sqlFile=Util.QUtil.GetWebPara(request,form,"sqlFile");			
			
			if (sqlFile=="") throw new ApplicationException("need sqlFile parameter");
			
			string sqlStr="";
			
            string sqlPath=DQueryModuleConfig.ModulePath+baseDir+sqlFile;
			// Both paths are resolved to full form so that segments such as ".." are collapsed.
			// Any result that does not start with the sql directory is then rejected, compared
			// case-insensitively.
			string sqlDir=System.IO.Path.GetFullPath(DQueryModuleConfig.ModulePath+baseDir);
			sqlPath=System.IO.Path.GetFullPath(sqlPath);
			if (!sqlPath.StartsWith(sqlDir, StringComparison.OrdinalIgnoreCase)) throw new ApplicationException("invalid sqlFile parameter");
			
			// A missing file leaves the text empty, and the empty text still goes through the
			// template and default steps.
			if (System.IO.File.Exists(sqlPath))
				sqlStr=FileUtil.GetFile(sqlPath);

			sqlStr=VelocityHelper.EvaluateString(form.Ctx,sqlStr);
			
			sqlStr=SqlUtil.SetSqlPara2Default(sqlStr);
			
			return sqlStr;
		}

	}
}
