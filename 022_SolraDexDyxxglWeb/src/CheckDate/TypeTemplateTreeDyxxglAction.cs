/*
 * Looks up the BAP_CT_QUERY_TEMPLATE_TYPE codeid for a CodeValue and asks
 * BAP_CT_QUERY_TEMPLATE_TYPEDAO.GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT for the list belonging to
 * that codeid. The list is put into the view as typenodes, and the action forwards to the given
 * forward name, or to success.
 */
using System;
using System.Data;
using System.Collections;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using SolraDex.DXA.Adapter.JalviRex;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using Aspose.Cells;
using System.Collections.Generic;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.Report.Data;
using SolraDex.FormDesign.Data;
using System.Transactions;
using SolraDex.User.Data;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.CheckDate
{
    class TypeTemplateTreeDyxxglAction : SolraDex.ezWeb.Controller.Action
    {
        override public ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string forward = WebCommon.GetContextValue(request, form, "forward");
            if (forward == "") { forward = "success"; }
            string CodeValue = WebCommon.GetContextValue(request, form, "CodeValue");
            // A non-empty CodeType request parameter overrides the CodeValue taken from the
            // request or form context.
            if ((request.Params["CodeType"] ?? "") != "")
            {
                CodeValue = request.Params["CodeType"] ?? "";
            }
            IList nodes = new ArrayList();
            string pidstr = string.Empty;
            DataTable dt_paernt = DataSource.ExecuteQuery("select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where codevalue = '" + CodeValue.Replace("'", "''") + "'");
            BAP_CT_QUERY_TEMPLATE_TYPEDAO bctqtdao = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
            // An unknown code leaves typenodes as an empty list. When several rows match, only the
            // first codeid is used.
            if (dt_paernt.Rows.Count > 0)
            {
                pidstr = dt_paernt.Rows[0][0].ToString();
                nodes = bctqtdao.GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT(pidstr);
            }
          
            form.Ctx.Put("typenodes", nodes);
            return mapping.FindForward(forward);
        }
    }
}
