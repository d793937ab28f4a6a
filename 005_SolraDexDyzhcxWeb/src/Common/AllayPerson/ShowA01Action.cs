/*
 * Loads one person's record sets for a display page and hands them to the view through the form
 * context. The person id and node id come from the request, and the values already in the form
 * context fill in for either one the request lacks. The id type is always "P3". Each Person query
 * result is stored under its own key before forwarding to "success". A missing id stores nulls
 * instead, and any exception forwards to "error".
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data;
using System.Configuration;

namespace SolraDex.Dyzhcx.Web.Common.AllayPerson
{
    class ShowA01Action : Action
    {
         public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Fixed id type passed to every Person query below.
            string strPersonIDType = "P3";
            string strPersonID = "";
            // Appending "" turns a missing parameter (null) into "", so the emptiness checks below
            // need no null test.
            strPersonID = request["personid"] + "";
            string strNodeID = request["nodeid"] + "";
            string noheader = request["noheader"] + "";

            // The request value wins, and the context value is read only when the request left
            // this empty.
            if (strPersonID == "")
            { 
                strPersonID = form.Ctx.Get("personid") + "";            
            }
            if (strNodeID == "")
            { 
                strNodeID = form.Ctx.Get("nodeid") + "";                        
            }
            // With either id still empty, no query runs and the view gets null tables under the
            // same keys, still through "success".
            if (strPersonID == "" || strNodeID == "")
            {
                form.Ctx.Put("A01s", null);
                form.Ctx.Put("A37s", null);
                form.Ctx.Put("A39s", null);
                form.Ctx.Put("BJJA99s", null);
                form.Ctx.Put("SuperXueli", null);
                form.Ctx.Put("SuperXueWei", null);
                form.Ctx.Put("SuperZhicheng", null);
                return mapping.FindForward("success");
            }

            // Any exception from a query forwards to "error", but keys stored before the failure
            // stay in the context.
            try
            {
                DataTable dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonA01(strPersonID, strNodeID, strPersonIDType);
                form.Ctx.Put("A01s", dt);

                dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonA37(strPersonID, strNodeID, strPersonIDType);
                form.Ctx.Put("A37s", dt);

                dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonA39(strPersonID, strNodeID, strPersonIDType);
                form.Ctx.Put("A39s", dt);

                dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonBJJA99(strPersonID, strNodeID, strPersonIDType);
                form.Ctx.Put("BJJA99s", dt);

                dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonSuperXueli(strPersonID, strNodeID, strPersonIDType);
                form.Ctx.Put("SuperXueli", dt);

                dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonSuperXuewei(strPersonID, strNodeID, strPersonIDType);
                form.Ctx.Put("SuperXuewei", dt);

                dt = SolraDex.Dyxxgl.Data.Person.Person.GetPersonSuperZhicheng(strPersonID, strNodeID, strPersonIDType);
                form.Ctx.Put("SuperZhicheng", dt);

                // Photo path is read from the ZHAOPIAN_PATH app setting and set only on this
                // successful path.
                form.Ctx.Put("ZPPath", ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"]);

                form.Ctx.Put("noheader",noheader);
                return mapping.FindForward("success");
            }
            catch (Exception)
            {
                return mapping.FindForward("error");
            }
               
        }

    }
}
