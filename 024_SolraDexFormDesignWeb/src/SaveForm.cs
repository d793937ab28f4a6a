/*
 * Writes the designer's HTML for a form to a .htm file in the module's Template folder, removing
 * every " CURSOR: move" first. If writing fails it forwards to error with the message.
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
using SolraDex.BAP.Util;

namespace SolraDex.FormDesign.Web
{
	public class SaveForm:Action
	{
		public SaveForm()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string htmlContent = request["FormContent"];
			htmlContent = htmlContent.Replace(" CURSOR: move","");
			string formName = request["FormName"];
			if(formName.IndexOf(":") == -1)
			{
				formName = ezWeb.Constant.AppPath + @"\modules\formdesign\Template\" + formName;
			}
			
			// Only the last path segment with its leading separator is kept, so "D:\forms\Emp"
			// becomes "\Emp" and the file always lands in the Template folder as Emp.htm.
			formName = formName.Substring(Math.Max(formName.LastIndexOf(@"\"), formName.LastIndexOf("/")));
			string fileName = ezWeb.Constant.AppPath + @"\modules\formdesign\Template" + formName + ".htm";
			

			try
			{
				if(!File.Exists(fileName))
				{
					FileStream file = File.Create(fileName);
					file.Close();
				}
				FileUtil.WriteFile(fileName,htmlContent,true);
			}
			catch(Exception ex)
			{
				form.Ctx.Put(SR.f_Error,ex.Message);
				return mapping.FindForward(SR.f_Error);
			}

			return mapping.FindForward(SR.f_Success);
		}




	}
}
