/*
 * Action form that carries one BAP_GROUPS object in Data; Data stays null until it is assigned.
 */
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Model
{
	public class BAP_GROUPSForm:ActionForm
	{
		public BAP_GROUPSForm()
		{
		}
		
		private BAP_GROUPS data;
		
		public BAP_GROUPS Data
		{
			get{ return data;}
			set{ data = value;}
		}
	}
}
