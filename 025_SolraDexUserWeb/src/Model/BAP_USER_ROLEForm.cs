/*
 * Action form that carries one BAP_USER_ROLE object in Data; null until assigned.
 */
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Model
{
	public class BAP_USER_ROLEForm:ActionForm
	{
		public BAP_USER_ROLEForm()
		{
		}
		
		private BAP_USER_ROLE data;
		
		public BAP_USER_ROLE Data
		{
			get{ return data;}
			set{ data = value;}
		}
	}
}
