/*
 * Serves a postil template. The fileCellData blob stored under the StyleFile id is written to the
 * PostilTemp folder as the id plus .cll, replacing any existing file. The id is then passed to the
 * template context for the success forward. The file is written only when a row exists, the blob
 * is non-empty and the path stays inside that folder.
 */
using System;
using System.Data;
using System.Web;
using System.IO;

using NVelocity;
using NVelocity.App;
using NVelocity.Runtime;

using NVelocity.Context;

using SolraDex.ezWeb.Controller;

using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// 显示模板
	/// </summary>
	internal class ViewPostilTemplateAction : SolraDex.ezWeb.Controller.Action
	{
		public ViewPostilTemplateAction()
		{
	
		}

		public override  SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, 
			HttpResponse response, 
			SolraDex.ezWeb.Action.ActionForm form,
			SolraDex.ezWeb.Action.ActionMapping mapping) 
		{
			string file=request["StyleFile"];
			string safeFile=file==null?"":file.Replace("'","''");

			//从数据库中grab出来存到硬盘上。
			string SQL="select fileCellData from Stat_RptPostil_Files where fileId='"+safeFile+"'";
			DataTable styletable=DataSource.ExecuteQuery(SQL);
			if(styletable.Rows.Count>0)
			{
				byte[] cField = (byte[])styletable.Rows[0][0];	
				string strBaseDir=SolraDex.ezWeb.Constant.AppPath
					+@"modules\stat\doc\PostilTemp\";
				// The file name is built from the raw request value, not the quote-escaped one, so
				// the containment check below decides whether it is written.
				string strFullPath=strBaseDir+file+".cll";
				if (cField.Length!=0 && IsInsideFolder(strBaseDir,strFullPath))
				{
					if (File.Exists(strFullPath)) File.Delete(strFullPath);
					FileStream ftemp = new FileStream(strFullPath,FileMode.Create);
					ftemp.Write( cField,0, cField.Length);
					ftemp.Close();
				}

			}
			form.Ctx.Put("file" ,file);

			return mapping.FindForward("success");
		}

		private static bool IsInsideFolder(string folder, string path)
		{
			// Both paths are resolved to absolute form. A trailing separator keeps a sibling
			// folder such as PostilTempX from passing the prefix match. A StyleFile of ..\x
			// resolves outside the folder and fails.
			string root=Path.GetFullPath(folder);
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root+=Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(root,StringComparison.OrdinalIgnoreCase);
		}

	}

}
