/*
 * Loads one person's record tables for a display page. The person and node ids come from the
 * request and fall back to the form context when blank. With both present, seven DataTables
 * fetched through Person are stored in the form context under fixed keys, along with the photo
 * path setting and the noheader flag. With either id missing, the table keys are set to null and
 * the action still forwards to success. An exception during loading forwards to error instead.
 */
using System;
using System.Data;
using System.Web;
using System.Configuration;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data.Person;

namespace SolraDex.Dyzhcx.Web.Common.ApplyPerson
{
    public class ShowA01Action:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) 
        {  
            // Fixed value passed as the third argument to every Person getter below.
            string A99ZCXZ = "P2";
            string personid = "";
            // Appending an empty string turns a missing parameter (null) into "", so one emptiness
            // check covers both absent and blank values.
            personid = request["personid"] + "";
            string nodeid = request["nodeid"] + "";
            string noheader = request["noheader"] + "";
            if (personid == "")
                personid = form.Ctx.Get("personid") + "";

            if (nodeid == "")
                nodeid = form.Ctx.Get("nodeid") + "";

            if (personid == "" || nodeid == "")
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
            else
            {
                try {
                    DataTable dt;
                    dt = Person.GetPersonA01(personid,nodeid,A99ZCXZ);
                    form.Ctx.Put("A01s",dt);
                    dt = Person.GetPersonA37(personid, nodeid, A99ZCXZ);
                    form.Ctx.Put("A37s", dt);
                    dt = Person.GetPersonA39(personid, nodeid, A99ZCXZ);
                    form.Ctx.Put("A39s", dt);
                    dt = Person.GetPersonBJJA99(personid, nodeid, A99ZCXZ);
                    form.Ctx.Put("BJJA99s", dt);
                    dt = Person.GetPersonSuperXueli(personid, nodeid, A99ZCXZ);
                    form.Ctx.Put("SuperXueli", dt);
                    dt = Person.GetPersonSuperXuewei(personid, nodeid, A99ZCXZ);
                    form.Ctx.Put("SuperXuewei", dt);
                    dt = Person.GetPersonSuperZhicheng(personid, nodeid, A99ZCXZ);
                    form.Ctx.Put("SuperZhicheng", dt);
                    form.Ctx.Put("ZPPath",ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"]);
                    form.Ctx.Put("noheader", noheader);
                    return mapping.FindForward("success");
                }
                catch (Exception)
                {
                    // Keys already put before the failing getter stay in the context.
                    return mapping.FindForward("error");
                }
            }
        }
    }
}
