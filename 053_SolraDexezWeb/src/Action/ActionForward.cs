/*
 * The forward type that actions return and that ActionMapping stores under each forward name; it
 * keeps ForwardConfig's name, path, redirect, master page and JSON settings as they are.
 */
using System;
using NVelocity;
using System.Web;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using SolraDex.BAP.Util.Extentions;
using log4net;
using SolraDex.ezWeb.Config;

namespace SolraDex.ezWeb.Action
{
    public class ActionForward : SolraDex.ezWeb.Config.ForwardConfig
    {
        public ActionForward()
        {
        }
    }
}
