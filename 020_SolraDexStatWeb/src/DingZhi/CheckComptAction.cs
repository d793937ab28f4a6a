/*
 * Answers a validation request with plain text. The CheckCompt request value is normalized against
 * ModVerifyTan's separators and handed to G_CheckSeparator1tan. Its ResultString is written
 * straight to the response, and the response is then ended. A value that is blank, or becomes
 * empty after cleanup, gives an empty body.
 */
using System;
using System.Web;
using System.Web.SessionState;

using NVelocity;
using NVelocity.App;
using NVelocity.Runtime;
using NVelocity.Context;


using SolraDex.ezWeb.Controller;

using SolraDex.ezWeb.Action;


namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// 反馈验证结果
	/// </summary>
	internal class CheckComptAction : SolraDex.ezWeb.Controller.Action
	{
		public CheckComptAction()
		{
	
		}

		public override   SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, 
			HttpResponse response, 
			SolraDex.ezWeb.Action.ActionForm form,
			SolraDex.ezWeb.Action.ActionMapping mapping) 
		{
			String sCheckScopes =request["CheckCompt"];
			ModVerifyTan sv = new ModVerifyTan();
			String strResult="";
			if(sCheckScopes.Trim()!="")
			{
				// Separator index 2 is folded into index 0, so the later steps only deal with one
				// list separator.
				sCheckScopes=sCheckScopes.Replace(sv.G_ArySeparator1[2],sv.G_ArySeparator1[0]);
				if(sCheckScopes.Trim()!="")
				{
					// This repeats until no doubled separator remains; with separator S, aSSSb
					// becomes aSb.
					while (sCheckScopes.IndexOf(sv.G_ArySeparator1[0]+sv.G_ArySeparator1[0])>=0)
					{
						sCheckScopes=sCheckScopes.Replace(sv.G_ArySeparator1[0]+sv.G_ArySeparator1[0],sv.G_ArySeparator1[0]);
					}

					while (sCheckScopes.IndexOf(sv.G_ArySeparator1[0]+sv.G_Separator2)>=0)
					{
						sCheckScopes=sCheckScopes.Replace(sv.G_ArySeparator1[0]+sv.G_Separator2,sv.G_Separator2);
					}

					// Leading and trailing separators are trimmed so that no empty item reaches
					// the check.
					if(sCheckScopes.Substring(0,1)==sv.G_ArySeparator1[0])
						sCheckScopes=sCheckScopes.Substring(1);

					if(sCheckScopes.Length>0 && sCheckScopes.Substring(sCheckScopes.Length-1)==sv.G_ArySeparator1[0])
						sCheckScopes=sCheckScopes.Substring(0,sCheckScopes.Length-1);

					if( sCheckScopes!="")
					{
						sv.G_CheckSeparator1tan(sCheckScopes);
						strResult+=sv.ResultString;
					}

				}
			}

			response.Write(strResult);
			response.End();
			return mapping.FindForward("success");
		}

	}

}
