/*
 * Prepares the data for the batch-entry list page. It takes the person ids from the session
 * selection or the request, and fetches the info sets the current user may see through UserRight's
 * field-rights SQL. It puts these into the view context and forwards to "success".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;

using NVelocity;
using NVelocity.Context;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using System.Web;

namespace SolraDex.Dyxxgl.Web.Controller
{
    class ListForConvene : SolraDex.ezWeb.Controller.Action
    {

        public ListForConvene()
        {
        }



        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
                // A selection stored in the session takes precedence over the persons request
                // value, and string.Concat turns a missing session entry into an empty string.
                string tree=string.Concat(HttpContext.Current.Session["selectedId"]);
                string persons;
                if (!string.IsNullOrEmpty(tree))
                    persons = tree;
                else
                    persons = request["persons"] ?? "";
                string batchType = request["batchType"];
                string SystemID=string.Concat(HttpContext.Current.Session["SYSTEM_ID"]);
                if ((persons ?? "") == "")
                    {
                        // With no selection at all, no person ids are passed on.
                        persons = "";
                    }
                s_InfsetDefineDAO s_InfsetDefineDao = new s_InfsetDefineDAO();
                string fieldRightSQL = null;
            
                // The rights SQL is passed as text for the DAO to embed, so both lists below are
                // filtered by the same user and system rights.
                fieldRightSQL = UserRight.GetFieldsRight();
                System.Collections.IList clsdts = s_InfsetDefineDao.Gets_InfsetDefinUR(fieldRightSQL, SystemID);

                System.Collections.IList batchAdd = s_InfsetDefineDao.Get_NoSingleRecordUR(fieldRightSQL, SystemID);
                
                form.Ctx.Put("posts", clsdts);

                form.Ctx.Put("personId", persons);
                form.Ctx.Put("batchAdd",batchAdd);


                // A missing batchType reaches the template as an empty string rather than null.
                form.Ctx.Put("z_batchType", batchType ?? "");           

                return mapping.FindForward("success");

        }

    }
}
