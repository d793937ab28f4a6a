/*
 * Builds an initials string for the name in rptname. Each character is looked up in s_hz, the
 * first letter of its hzpy value is appended, and characters with no row are skipped. The result
 * is written straight to the response, which is then ended.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;

namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	/// 取拼音简码
	/// </summary>
	class GetPinYinAction : Action
	{
		public GetPinYinAction()
		{

		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, 
			ActionForm form, ActionMapping mapping)
		{
			string rptname="";
			string pinyin="";
			string strSql="";
			string ss_hz="";
			if (request["rptname"] != null)
				rptname = request["rptname"];
			
			if(rptname.Length>0)
			{
				for(int i=0;i<rptname.Length;i++)
				{
					ss_hz = rptname.Substring(i, 1);
					strSql = "select  isnull(substring(hzpy,1,1),'') as hzpy from s_hz where hz='"+ss_hz.Replace("'", "''")+"'";
					DataTable rd = DataSource.ExecuteQuery(strSql);
					if (rd.Rows.Count>0)
					{
						pinyin = pinyin + rd.Rows[0]["hzpy"].ToString();
					}
				}
			}
			string str = "";
			if(pinyin!=null)
			{
				str = pinyin.ToString();
			}
			response.Write(str);
			// Ending the response here means only the initials string is sent back.
			response.End();
			return mapping.FindForward("success");
		}
	}
}
