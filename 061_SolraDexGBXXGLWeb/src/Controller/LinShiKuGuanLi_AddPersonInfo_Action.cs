/*
 * Sets the session's SYSTEM_ID and chooses the forward. A "resume" flag with a non-empty systemID
 * stores that id and forwards to "success". Every other request stores "1011" and forwards to
 * "personInfo".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// LinShiKuGuanLiAddPersonInfo_Action 的摘要说明
    /// </summary>
    public class LinShiKuGuanLi_AddPersonInfo_Action : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest  request,
          System.Web.HttpResponse  response,
          SolraDex.ezWeb.Action.ActionForm form,
          SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // A missing flag becomes "", so the comparisons below never see null.
            string flag = request["flag"] ?? "";
            string strSystem_ID = "";
            if(request["systemID"]!=null)
            {
                strSystem_ID = request["systemID"].ToString();
            }
            // This is the default forward, and only the resume branch replaces it.
            String RootForward = "personInfo";
            // The update branch and the final else do the same thing, so the flag value only
            // matters for "resume".
            if (flag == "update")
            {
                //写session
                HttpContext.Current.Session["SYSTEM_ID"] = "1011";
            }
            else if (flag == "resume" && strSystem_ID !="")
            {
                // The posted value is stored as given. For example, flag=resume&systemID=2002 sets
                // SYSTEM_ID to "2002".
                HttpContext.Current.Session["SYSTEM_ID"] = strSystem_ID; 
                RootForward = "success"; 
            }
            else
            {
                //写session
                HttpContext.Current.Session["SYSTEM_ID"] = "1011";
            }
            return mapping.FindForward(RootForward );
        }      
    }
}
