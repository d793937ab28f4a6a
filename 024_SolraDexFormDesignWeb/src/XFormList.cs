/*
 * Lists the *.xfrm files and subdirectories of the folder given in the Path parameter, provided it
 * lies inside the application's physical folder. The results go into the context together with a
 * parser, the request and a DataSource.
 */
using System;
using System.IO;
using System.Web;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;

namespace SolraDex.FormDesign.Web
{
	public class XFormList : Action
	{
		public XFormList()
		{
		}

		#region Action 成员

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			form.Ctx.Put("parser",new XFormParser());
			form.Ctx.Put("request",request);
			form.Ctx.Put("dao",new DataSource());

			string path = request["Path"]+string.Empty;
			if(path != string.Empty && IsUnderApplication(request, path))
			{
				DirectoryInfo dir = new DirectoryInfo(path);
				FileInfo[] files = dir.GetFiles("*.xfrm");
				DirectoryInfo[] dirs = dir.GetDirectories();
				form.Ctx.Put("files",files);
				form.Ctx.Put("directories",dirs);
			}

			return mapping.FindForward(SR.f_Success);
		}

		/// <summary>
		/// Both paths get a trailing separator before the prefix test, so a Path equal to the
		/// application root passes, while a sibling folder such as appX for root app does not.
		/// </summary>
		private static bool IsUnderApplication(HttpRequest request, string path)
		{
			string root = Path.GetFullPath(request.PhysicalApplicationPath);
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(path);
			if(!full.EndsWith(Path.DirectorySeparatorChar.ToString()))
				full += Path.DirectorySeparatorChar;
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		#endregion
	}
}
