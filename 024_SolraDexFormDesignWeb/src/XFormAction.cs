/*
 * Renders an XForm by resolving the form name, taken from the context or the XFormName parameter,
 * to a .htm file under Resource. If that file exists it is merged with NVelocity using all request
 * values and the result is put as formContent. Otherwise the file is generated from the form.htm
 * template.
 */
using System;
using System.IO;
using System.Web;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using SolraDex.BAP.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;
using SolraDex.FormDesign.Data;

namespace SolraDex.FormDesign.Web
{
	public class XFormAction : Action
	{
		#region Action 成员

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{

			form.Ctx.Put("dataSource",new DataSource());
			form.Ctx.Put("now",DateTime.Now.ToString("yyyy-MM-dd"));
			string fileName = @"d:\temp\test.htm";

			string formName = form.Ctx.Get("xformName")+string.Empty;
			if(request["XFormName"]+string.Empty != string.Empty)
			{
				formName = request["XFormName"];
			}
		
			// A relative name is placed under AppPath\Resource, and a name resolving outside that
			// folder forwards to success with nothing rendered.
			if(!Path.IsPathRooted(formName))
			{
				formName = ezWeb.Constant.AppPath + @"\Resource\\" + formName;
			}
			fileName = formName + ".htm";
			// only forms inside the Resource folder are read or generated
			if(!Path.GetFullPath(fileName.Replace('\\', '/')).StartsWith(Path.GetFullPath(ezWeb.Constant.AppPath + "Resource") + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
			{
				return mapping.FindForward(SR.f_Success);
			}

			string content;
			VelocityContext context = new VelocityContext();

			foreach(string key in request.QueryString)
			{
				context.Put(key,request.QueryString[key]);
			}

			// Params also contains the query string, so these puts overwrite the values added
			// above under the same keys.
			foreach(string key in request.Params.AllKeys)
			{
				context.Put(key,request.Params[key]);
			}

			context.Put("dataSource",new DataSource());

			#region Merge XForm

			if(File.Exists(fileName))
			{
				content = FileUtil.GetFile(fileName);
				// $now and $nodeFullName are replaced as plain text before evaluation, so Velocity
				// sees literal values in their place.
				content = content.Replace("$now",DateTime.Now.ToString("yyyy-MM-dd"));
				if(!string.IsNullOrEmpty(request["XFormName"]))
				{
					context.Put("formName",request["XFormName"].Replace(@"\",@"\\"));
				}

				content = content.Replace("$nodeFullName",HttpContext.Current.Session["NodeFullName"]+"");
				content = VelocityHelper.EvaluateString(context,content);
				form.Ctx.Put("formContent",content);
			}
			else
			{
				form.Ctx.Put("parser",new XFormParser());
				// This branch only writes the generated file; formContent is put on a later
				// request, when the file exists.
				content = VelocityHelper.Evaluate(form.Ctx, @"\modules\formdesign\view\part\form.htm");
				FileStream file = File.Create(fileName);
				file.Close();
				FileUtil.WriteFile(fileName,content,true);
			}


			#endregion


			return mapping.FindForward(SR.f_Success);
		}

		#endregion
	}
}
