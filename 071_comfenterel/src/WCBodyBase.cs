/*
 * Renders a tag-style control that has a body. It calls doStart and, unless the body is skipped,
 * may redirect output into a new string-backed body buffer, then renders the children again for as
 * long as doAfterBody asks. It then restores the parent output, calls doEnd and ends the response
 * when told to.
 */
using System.IO;
using System.Web;
using System.Web.UI;

public abstract class WCBodyBase : WCIterationBase
{

    public abstract WCBodyContent BodyContent { get; set; }
    public static readonly int EvalBodyBuffered = 2;
    public static readonly int EvalBodyTag = 2;

  public WCBodyBase() { }

      /// <summary>
      /// Content is taken from the parent first, so doStart and an included body write straight to
      /// the parent output.
      /// </summary>
      public override void RenderWCControl() {
        Content = GetParentContent();

        int hc = this.doStart();

        if (hc != WCBase.SkipBody)
        {
            // Any start result other than skip or include buffers the body; doInitBody runs only
            // after Content points at the new buffer.
            if (hc != WCBase.EvalBodyInclude)
            {
                BodyContent = new WCBodyContent(new StringWriter());
                Content = BodyContent;
                doInitBody();
            }

            // With no child controls, doAfterBody is never called.
            if (this.Controls.Count > 0)
            {
                do
                {
                    RenderWCChildControls();
                } while (doAfterBody() == WCIterationBase.EvalBodyAgain);
            }

            if (hc != WCBase.EvalBodyInclude)
            {
                // BodyContent keeps the buffered text after Content returns to the parent output.
                Content = GetParentContent();
            }
        }

        int status = doEnd();

        // doEnd returning SkipPage stops the whole response.
        if (status == SkipPage)
        {

            Response.End();

        }
    }


      public override void RenderWCChildControls()
      {
          foreach (Control item in this.Controls)
          {
              // Literal text goes to BodyContent once one exists, otherwise to the current
              // Content.
              if (item is LiteralControl)
              {
                  if (BodyContent != null)
                      BodyContent.Write(((LiteralControl)item).Text);
                  else
                      Content.Write(((LiteralControl)item).Text);
              }
              else if (item is WCBodyBase)
              {
                  ((WCBodyBase)item).RenderWCControl();
              }
              else if (item is WCIterationBase)
              {
                  ((WCIterationBase)item).RenderWCControl();
              }
              else if (item is WCBase)
              {
                  ((WCBase)item).RenderWCControl();
              }
              else
              {
                  // Controls of any other type are not rendered.
                  ;
              }
          }
      }

      public abstract void doInitBody();
}
