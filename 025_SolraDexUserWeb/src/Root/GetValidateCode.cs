/*
 * Creates a random text code, stores it in the session under WebValidateCode, and has ValidateCode
 * draw it as a graphic.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;

namespace SolraDex.User.Web.Root
{
	internal class GetValidateCode : Action
	{
		public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			// The length comes from the length request parameter, else from the context, else
			// stays 4. A failed parse sets it to 0, which the clamp below raises to 4; for
			// example, '12' becomes 10 and '2' becomes 4.
			int length = 4;
			//字符验证码长度
			string codelength = request["length"] ?? "";
			if (string.IsNullOrEmpty(codelength))
			{
				codelength = Convert.ToString(form.Ctx.Get("length"));
				if (!string.IsNullOrEmpty(codelength))
				{
					int.TryParse(codelength, out length);
				}
			}
			else
			{
				int.TryParse(codelength, out length);
			}
			//字符验证码最小为4位
			if (length < 4)
			{
				length = 4;
			}
			//字符验证码最大为10位
			if (length > 10)
			{
				length = 10;
			}
			ValidateCode vCode = new ValidateCode();
			string code = vCode.CreateValidateCode(length);
			// The code is stored in the session before the graphic is drawn from it.
			HttpContext.Current.Session["WebValidateCode"] = code;
			vCode.CreateValidateGraphic(code);
			return mapping.FindForward("success");
		}
	}
}
