/*
 * Sends the browser to the edit page of a person, organisation or unit. The id and type come from
 * the form context or the request. For each type a classification code is looked up and added to
 * the page URL, and a missing id or code forwards to error instead. If the session has no
 * DataSource yet, one is placed there first.
 */
using System;

using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data.Person;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class redirectUrlAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string id = WebCommon.GetContextValue(form, request, "id");
            string type = WebCommon.GetContextValue(form, request, "type");
            string url = "";
            string url_ = "";
            if (System.Web.HttpContext.Current.Session["ds"] == null)
            {
                System.Web.HttpContext.Current.Session["ds"] = new DataSource();
            }
            if (id == "" || id == null)
            {
                return mapping.FindForward("error");
            }
            if (type == "person")
            {
                // getPClass supplies the pclass value for the person page. The organ and unit
                // branches do the same with their own type lookups.
                url_ = new SolraDex.Dyxxgl.Data.Person.Person().getPClass(id);
                if (url_ == "" || url_ == null)
                {
                    return mapping.FindForward("error");
                }

                url = "/Dyxxgl/Manage/PartyPerson/EditPersonInfo.do?personId=" + id + "&pclass=" + url_ + "&noheader=1";
            }
            if (type == "organ")
            {
                url_ = new SolraDex.Dyxxgl.Data.Organ().GetOrgTypeOfJB006(id);
                if (url_ == "" || url_ == null)
                {
                    return mapping.FindForward("error");
                }

                url = "/Dyxxgl/Manage/Organ/EditOrganInfo.do?OrganId=" + id + "&otype=" + url_ + "&noheader=1";
            }
            if (type == "unit")
            {
                url_ = new SolraDex.Dyxxgl.Data.Unit().GetUnitTypeOfJB005(id);
                if (url_ == "" || url_ == null)
                {
                    return mapping.FindForward("error");
                }

                // Unlike the person and organ URLs, the unit URL carries no noheader flag.
                url = "/Dyxxgl/Manage/Unit/EditUnitInfo.do?UnitId=" + id + "&utype=" + url_;
            }

            // The one-argument Response.Redirect ends the response, so the success forward below
            // is normally not reached.
            response.Redirect(url);
            return mapping.FindForward("success");
        }
      

    }
}
