/*
 * Action form that carries one BAP_ROLE object in Data; null until assigned.
 */
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Model
{
	public class BAP_ROLEForm:ActionForm
	{
		public BAP_ROLEForm()
		{
		}
		
		private BAP_ROLE data;
		
		public BAP_ROLE Data
		{
			get{ return data;}
			set{ data = value;}
		}
	}
}
