/*
 * Forwards every request straight to the "success" mapping and puts nothing in the page context.
 */
using System;
using System.IO.Compression;
using System.Web;
using System.Net.Mail;

using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using log4net;
using log4net.Core;
using NVelocity.App;
using NVelocity.Context;

using System.Data.SqlClient;
using System.Web.SessionState;
using Aspose.Cells;

namespace SolraDex.Stat.Web.Ext
{
class Paste : SolraDex.ezWeb.Controller.Action
{
 #region IExcuteAction 成员

  public override ActionForward Execute(HttpRequest request,           HttpResponse response,           ActionForm form,           ActionMapping mapping)
  {
        return mapping.FindForward("success");
}

    #endregion
}
}
