/*
 * Prepares the person-edit page. It passes pclass through, makes sure the session holds a
 * DataSource under ds, and, when called from the person browser with an organisation code, lists
 * the members of that organisation.
 */
using System;
using System.Web;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.Dyxxgl.Data;
using NVelocity.Context;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    class ToEditPersonInfoAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string pclass = request["pclass"];
            string personID=WebCommon.GetContextValue_GUID(form,request,"personId");
            form.Ctx.Put("pclass", pclass);


            // Created only once per session; later requests reuse the stored instance.
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new DataSource();
            }
			//查询人员信息时，保存班子内部成员的所在组织信息
            if (request["personbrouse"] != null)
            {
                if ((request["ap0101"] ?? "") != "")
                {
                    string ap0101 = request["ap0101"].ToString();
                    // The inner join keeps only organisations with CanMana = 1. The members must
                    // also match pclass in BJXA0111, and they are ordered by level code, then
                    // BJXA0113, then A00.
                    DataTable dt = DataSource.ExecuteQuery("select a00,a0101 from a01 inner JOIN partymana ON partymana.Dmcod = a01.BJXA0112 AND partymana.CanMana = 1  where bjxa0112 = '" + ap0101.Replace("'", "''") + "' and bjxa0111='" + (pclass ?? "").Replace("'", "''") + "' order by dmlevcod ASC, bjxa0113 ASC, a00 ASC");
                    form.Ctx.Put("ap0101sperson", dt);
                }
            }

            return mapping.FindForward("success");
        }
    }
}
