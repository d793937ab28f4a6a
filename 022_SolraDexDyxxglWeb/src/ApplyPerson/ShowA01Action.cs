/*
 * Loads one person's record sets for display and puts them into the form context under fixed keys.
 * The person and node IDs come from the query string and fall back to values already in form.Ctx.
 * If either is still missing, the keys are set to null and the success view is shown. Otherwise
 * seven Person.Person lookups run with the table mark P2 and a photo path is resolved. Any
 * exception switches to the error forward.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.IO;
using System.Configuration;

using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using Person = SolraDex.Dyxxgl.Data.Person;

namespace SolraDex.Dyxxgl.Web.ApplyPerson
{
    public class ShowA01Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(
            HttpRequest request,
            HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            //历届人员信息表,微表标识是P2
            string bsP2 = "P2";
            string personid = "";
            personid = request["personid"] ?? "";
            string nodeid = request["nodeid"] ?? "";
            string noHeader = request["noheader"] ?? "";
            if (personid == "")
            {
                // Appending "" turns a missing context value into empty text instead of null.
                personid = form.Ctx.Get("personid") + "";
            }
            if (nodeid == "")
            {
                nodeid = form.Ctx.Get("nodeid") + "";
            }
            if (personid == "" || nodeid == "")
            {
                form.Ctx.Put("A01s", null);
                form.Ctx.Put("A37s", null);
                form.Ctx.Put("A39s", null);
                form.Ctx.Put("BJJA99s", null);
                form.Ctx.Put("SuperXueli", null);
                form.Ctx.Put("SuperXueWei", null);
                form.Ctx.Put("SuperZhicheng", null);
                form.Ctx.Put("ZPPath", null);
                return mapping.FindForward("success");

            }

            try
            {

                DataTable A01s = Person.Person.GetPersonA01(personid, nodeid, bsP2);
                form.Ctx.Put("A01s", A01s);
                // A01s is reused for each lookup; only the context key tells the tables apart.
                A01s = Person.Person.GetPersonA37(personid, nodeid, bsP2);
                form.Ctx.Put("A37s", A01s);
                A01s = Person.Person.GetPersonA39(personid, nodeid, bsP2);
                form.Ctx.Put("A39s", A01s);
                A01s = Person.Person.GetPersonBJJA99(personid, nodeid, bsP2);
                form.Ctx.Put("BJJA99s", A01s);
                A01s = Person.Person.GetPersonSuperXueli(personid, nodeid, bsP2);
                form.Ctx.Put("SuperXueli", A01s);
                A01s = Person.Person.GetPersonSuperXuewei(personid, nodeid, bsP2);
                form.Ctx.Put("SuperXuewei", A01s);
                A01s = Person.Person.GetPersonSuperZhicheng(personid, nodeid, bsP2);
                form.Ctx.Put("SuperZhicheng", A01s);

                string zpUrl = "";
                string strPath = ConfigurationManager.AppSettings["ZHAOPIAN_PATH"];
                // The photo URL is ZHAOPIAN_PATH + "/{personid}.jpg"; e.g. a path of Photos and ID
                // 42 give Photos/{42}.jpg.
                zpUrl = strPath + "/" + (!string.IsNullOrEmpty(personid) ? "{" + personid + "}" : "{00000000-0000-0000-0000-000000000002}") + ".jpg";
                // The relative URL is stored only when the file exists under Constant.AppPath;
                // otherwise the view gets an empty string.
                form.Ctx.Put("ZPPath", File.Exists(Constant.AppPath + zpUrl) ? zpUrl : "");
                form.Ctx.Put("noheader", noHeader);
                return mapping.FindForward("success");

            }
            catch (Exception)
            {
                // noheader is set only on the success path, not here or on the return for missing
                // IDs.
                return mapping.FindForward("error");

            }
        }
    }
}
