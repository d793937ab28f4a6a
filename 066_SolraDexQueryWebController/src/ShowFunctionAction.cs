/*
 * Loads every field function through s_FldFunctionDAO, places the list in the form context under
 * "functions" for the view to read, and forwards to "success".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Web;
using System.Web.Mail;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Query.Data;
namespace SolraDex.Query.Web.Controller
{
	public class ShowFunctionAction : Action
	{
		public ShowFunctionAction()
		{
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			SolraDex.Commons.Data.s_FldFunctionDAO myDAO = new SolraDex.Commons.Data.s_FldFunctionDAO();

			System.Collections.IList myList = myDAO.GetAll();
			form.Ctx.Put("functions", myList);
			return mapping.FindForward("success");
		}
	}
}
