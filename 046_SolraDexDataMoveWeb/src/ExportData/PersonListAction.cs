/*
 * Loads the people under the given organs, filtered by type, and sets the selected marker on the
 * type dropdown option. Types P1 to P3 set their own marker; every other value, including an empty
 * one, marks the option put under p0selected.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web.ExportData
{
    class PersonListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string idsA = WebCommon.GetContextValue(form, request, "ids");
            string type = WebCommon.GetContextValue(form, request, "type");
            string p1 = " ";
            string p2 = " ";
            string p3 = " ";
            string p4 = " ";
            string p5 = " ";
            // GetContextValue never returns null, so ToUpper is always callable here. An empty
            // type lands in the default case.
            switch (type.ToUpper())
            {
                case "P1":
                    p1 = " selected ";
                    break;
                case "P2":
                    p2 = " selected ";
                    break;
                case "P3":
                    p3 = " selected ";
                    break;
                case "P4":
                    p4 = " selected ";
                    break;
                default:
                    p5 = " selected ";
                    break;
            }
            form.Ctx.Put("p1selected", p1);
            form.Ctx.Put("p2selected", p2);
            form.Ctx.Put("p3selected", p3);
            form.Ctx.Put("p0selected", p5);
            
            if (idsA != null && idsA != "")
            {
                // The type is passed unchanged, not upper-cased. With no ids, no data is put in
                // the context.
                form.Ctx.Put("data", DataMove.Data.A01.GetA01sByOrgan(idsA, type));
            }
            return mapping.FindForward("success");
        }
    }
}
