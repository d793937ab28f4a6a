/*
 * Collects the posted form fields into a name/value table, passes it to CommonDAO.Delete, then
 * forwards to success.
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;


namespace SolraDex.FormDesign.Web
{
	public class Delete:Action
	{
		public Delete()
		{
		}

		#region 实现抽象类

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string[] keys = request.Form.AllKeys;

			System.Collections.Hashtable paraName_ValueTable = new System.Collections.Hashtable(keys.Length);
			for(int i=0;i<keys.Length;i++)
			{
				int indexOfRule_1 = keys[i].IndexOf("_hidden");
				if(indexOfRule_1 != -1 )
				{
					continue;
				}

				// A companion field named key+"_hidden" wins over the visible one: posting A0101=x
				// and A0101_hidden=01 stores 01 under A0101, while the companion keys themselves
				// are skipped above.
				paraName_ValueTable.Add(keys[i],(request.Form[keys[i] + "_hidden"]==null ? request.Form[keys[i]] : request.Form[keys[i]+ "_hidden"] ));
			}

	


			CommonDAO dao = new CommonDAO();
			dao.Delete(paraName_ValueTable);
			return mapping.FindForward(SR.f_Success);
		}

		#endregion
	}
}
