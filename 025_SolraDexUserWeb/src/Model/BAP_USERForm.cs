/*
 * Action form that carries one BAP_USER object in Data; null until assigned.
 */
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Model
{
	public class BAP_USERForm:ActionForm
	{
		public BAP_USERForm()
		{
		}
		
		private BAP_USER data;
		
		public BAP_USER Data
		{
			get{ return data;}
			set{ data = value;}
		}
	}
}
