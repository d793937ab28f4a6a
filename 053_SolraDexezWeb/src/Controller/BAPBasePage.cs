/*
 * Hands page rendering for each request to a new FrontController, and marks the page as needing
 * session state. The other overrides only call their base versions.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

namespace SolraDex.ezWeb.Controller
{
    public class BAPBasePage : Page, IRequiresSessionState
    {
        public BAPBasePage() {
        }

        /// <summary>
        /// The writer is ignored. Output comes from the controller writing to Context.Response, so
        /// child controls on this page are never rendered.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            FrontController fc = new FrontController();
            fc.ProcessRequest(this.Context);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void EnsureChildControls()
        {
            base.EnsureChildControls();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            base.RenderChildren(writer);

        }
    }
}
