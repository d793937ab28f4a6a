/*
 * Does no processing: Execute ignores the request, response and form and always returns the
 * "success" forward from its mapping.
 */
using System;
using NVelocity.Context;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using System.Data.SqlClient;
using System.Web;

namespace SolraDex.XTDZ.Web.dbTableDZ
{
    /// <summary>
    /// 编码规则定制处理
    /// </summary>
    public class dbCodeDZAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {           

            return mapping.FindForward("success");
        }

    }
}
