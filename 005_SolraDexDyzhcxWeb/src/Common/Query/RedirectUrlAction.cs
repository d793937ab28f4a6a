/*
 * Sends the browser to the edit page for a person, organisation or unit by id. The type's class
 * code comes from the matching data object and is added to the target URL. A missing id, or a
 * lookup that yields no class, forwards to "error" instead.
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.Dyxxgl.Data.Person;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
    class RedirectUrlAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // Both values come through Util.Common.GetContextValue, so each can come from the
            // request or from the context.
            string id = Util.Common.GetContextValue(form, request, "id");
            string type = Util.Common.GetContextValue(form, request, "type");
            string url = "";
            string pclass = "";
            if (id == "" || id == null)
            {
                return mapping.FindForward("error");
            }

            // The type checks are independent, but at most one can match. The person page also
            // gets noheader=1.
            if (type == "person")
            {
                Dyxxgl.Data.Person.Person person = new Person();
                // getPClass supplies the pclass parameter, and an empty or null result stops the
                // redirect.
                pclass =person.getPClass(id);
                if (pclass == "" || pclass == null)
                { 
                    return mapping.FindForward("error"); 
                }
                url = "/Dyzhcx/Common/PartyPerson/EditPersonInfo.do?personId=" + id + "&pclass=" + pclass + "&noheader=1";
            }
            if (type == "organ")
            {
                SolraDex.Dyxxgl.Data.Organ organ = new SolraDex.Dyxxgl.Data.Organ();
                // GetOrgTypeOfJB006 supplies otype.
                pclass = organ.GetOrgTypeOfJB006(id);
                if (pclass == "" || pclass == null)
                {
                    return mapping.FindForward("error");
                }
                url = "/Dyzhcx/Common/Organ/EditOrganInfo.do?Organid=" + id + "&otype=" + pclass + "&noheader=1";               
            }
            // The unit page gets utype from GetUnitTypeOfJB005 and, unlike the other two, no
            // noheader flag.
            if (type == "unit")
            {
                SolraDex.Dyxxgl.Data.Unit unit = new SolraDex.Dyxxgl.Data.Unit();
                pclass = unit.GetUnitTypeOfJB005(id);
                if (pclass == "" || pclass == null)
                {
                    return mapping.FindForward("error");
                }
                url = "/Dyzhcx/Common/Unit/EditUnitInfo.do?UnitId=" + id + "&utype=" + pclass;
            }
            // With any type other than the three above, url is still "" here.
            response.Redirect(url);


            // Redirect(url) ends the response, so this forward normally is not reached.
            return mapping.FindForward("success");
        }
    }      
}
