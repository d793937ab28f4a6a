/*
 * Base action that supplies query text. Subclasses override either GetSql overload to produce the
 * SQL a result action runs.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using SolraDex.DQuery.Util;
using NVelocity.Context;


namespace SolraDex.DQuery
{
	public class GetSqlAction : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// Adds nothing to the base controller behaviour.
		/// </summary>
		public override ActionForward Execute(HttpRequest request,HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			return base.Execute (request,response, form, mapping);
		}
        /// <summary>
        /// set execute sql..
        /// </summary>
        public virtual String GetSql(HttpRequest request,ActionForm form)
		{
			// Both overloads return the same fixed 500-row query unless a subclass overrides them.
			// The parameters are ignored here.
			return "select top 500 * from a01";
		}
        public virtual  String GetSql(string sqlGet,ActionForm form)
        {
            return "select top 500 * from a01";
        }

	}
}
