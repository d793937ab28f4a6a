/*
 * Gathers a person's record tables for the person-detail frame. personid and nodeid are read from
 * the request, with the form context as fallback. Seven Person lookups then run in sequence with
 * the fixed info class "P1", and each result is stored in the context under its own key. When a
 * key is missing, the lookups are skipped and null is stored under each key. An exception during
 * the lookups returns the error forward.
 */
using System;
using SolraDex.Dyzhcx.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;

namespace SolraDex.Dyzhcx.Web.Common.PartyPerson
{
	/// <summary>
	/// 人员基本情况查看主体框架action
	/// </summary>
	class ShowA01Action : SolraDex.ezWeb.Controller.Action
	{

		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			// Every lookup below receives this same info class, so changing it changes all seven
			// tables at once.
			string infoclasses = "P1";

            string PersonId = "";
			PersonId = string.Concat(request["personid"], "");
			string nodeid = string.Concat(request["nodeid"], "");

			string noheader = string.Concat(request["noheader"], "");
			if (PersonId == "")
			{
				PersonId = string.Concat(form.Ctx.Get("personid"), "");
			}
			if (nodeid == "")
			{
				nodeid = string.Concat(form.Ctx.Get("nodeid"), "");
			}

            if (PersonId == "" || nodeid == "")
			{
				form.Ctx.Put("A01s",null);
				form.Ctx.Put("A37s",null);
				form.Ctx.Put("A39s",null);
				form.Ctx.Put("BJJA99s",null);
				form.Ctx.Put("SuperXueli", null);
				form.Ctx.Put("SuperXueWei", null);
				form.Ctx.Put("SuperZhicheng", null);
				return mapping.FindForward("success");
			}
			
			// The try block begins after the empty-key check, so only the lookups, the setting
			// read and the context writes lead to the error forward.
			try
			{
				DataTable dt=SolraDex.Dyxxgl.Data.Person.Person.GetPersonA01(PersonId, nodeid, infoclasses);
				form.Ctx.Put("A01s",dt);
				dt=SolraDex.Dyxxgl.Data.Person.Person.GetPersonA37(PersonId, nodeid, infoclasses);
				form.Ctx.Put("A37s",dt);
				dt=SolraDex.Dyxxgl.Data.Person.Person.GetPersonA39(PersonId, nodeid, infoclasses);
				form.Ctx.Put("A39s",dt);
				dt=SolraDex.Dyxxgl.Data.Person.Person.GetPersonBJJA99(PersonId, nodeid, infoclasses);
				form.Ctx.Put("BJJA99s",dt);
				dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonSuperXueli(PersonId, nodeid, infoclasses);
				form.Ctx.Put("SuperXueli", dt);
				dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonSuperXuewei(PersonId, nodeid, infoclasses);
				form.Ctx.Put("SuperXuewei", dt);
				dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonSuperZhicheng(PersonId, nodeid, infoclasses);
				form.Ctx.Put("SuperZhicheng", dt);

                // The ZHAOPIAN_PATH app setting is passed through as read, and it is null when the
                // setting is absent from configuration.
                form.Ctx.Put("ZPPath", System.Configuration.ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"]);
				
				form.Ctx.Put("noheader",noheader);
				
				return mapping.FindForward("success");
			}
			catch (Exception e)
			{
				return mapping.FindForward("error");
			}
		}
	}
}
