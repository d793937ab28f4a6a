/*
 * Saves, then shows, two sets of checked codes for the current user, stored as BAP_userconfig rows
 * under the keys gbsf and gblb. The view queries mark which codes are stored.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.ganbuMessage
{
	internal class EditGanbuShenfenLeibieAction:SolraDex.ezWeb.Controller.Action
	{
		
		public override ActionForward Execute(HttpRequest request, 
			HttpResponse response, 
			ActionForm form, 
			ActionMapping mapping)
		{
			string s = "";
			string userid = UserRight.GetUserId();

			// On save, the user's existing gbsf and gblb rows are deleted first, so the inserts
			// below replace the whole selection. Unchecking everything leaves no rows.
			if ((request["btnSave"] ?? "") != "")
			{				
				DataSource.ExecuteNonQuery(string.Format("delete from BAP_userconfig where userid='{0}' and configkey='gbsf'",userid));
				DataSource.ExecuteNonQuery(string.Format("delete from BAP_userconfig where userid='{0}'and configkey='gblb'",userid));
				
				// Checkbox groups post their values joined by commas. A missing field becomes "",
				// which splits into one empty entry that the loop skips.
				string[] gbsf = (request["cb_gbsf"] ?? "").Split(',');
				string[] gblb = (request["cb_gblb"] ?? "").Split(',');

				foreach(string t in gbsf)
				{
					if ((t ?? "") != "")
						DataSource.ExecuteNonQuery(string.Format("insert into BAP_userconfig(userid,configkey,configvalue) values('{0}','{1}','{2}')", userid, "gbsf", t.Replace("'", "''")));
				}
				foreach(string t in gblb)
				{
					if ((t ?? "") != "")
						DataSource.ExecuteNonQuery(string.Format("insert into BAP_userconfig(userid,configkey,configvalue) values('{0}','{1}','{2}')", userid, "gblb", t.Replace("'", "''")));
				}
				form.Ctx.Put("status","ok");
			}
			else
			{
				form.Ctx.Put("status","first");
			}
			// The right join keeps every JB03 code the user is allowed to see, with Configvalue
			// null unless that code is stored for them under gbsf.
			s = "select a.Configvalue,b.Dmcod,b.DmCpt from bap_userconfig  a right join ( "+
				" select Dmcod,DmCpt from jb03 where dmcod in("+UserRight.GetJB03Right()+"))b "+
				" on a.Configvalue=b.dmcod and a.userid='{0}' and a.configkey='gbsf' "+
				" order by b.Dmcod " ;
			form.Ctx.Put("gbsf",DataSource.ExecuteQuery(string.Format(s,userid)));
			form.Ctx.Put("gblb",DataSource.ExecuteQuery(string.Format(SQL_BJ015,userid)));
			
			return mapping.FindForward("success");
		}
		/// <summary>
		/// For gblb over all bj015 rows, the left join leaves configvalue null for codes the user
		/// has not chosen.
		/// </summary>
		public static string SQL_BJ015 = "select b.configvalue,a.* from (select * from bj015 ) a left join (select configvalue from BAP_userconfig where userid='{0}' and configkey='gblb') b on a.dmcod=b.configvalue";

	}
}
