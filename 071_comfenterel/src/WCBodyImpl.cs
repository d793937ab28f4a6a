using System.Web;

// WCBodyImpl, used by ExpressionSupportControl: the body-tag counterpart of WCIterationImpl: a concrete
// WCBodyBase whose defaults skip the body, and whose GetPreviousOut writes to the enclosing output
// rather than to the buffered body.
public class WCBodyImpl : WCBodyBase
{
    public override WCBodyContent BodyContent { get; set; }

    public override void doInitBody() { }

    public override int doAfterBody() { return WCBase.SkipBody; }

    public override int doStart() { return WCBase.SkipBody; }

    public override int doEnd() { return WCBase.EvalPage; }

    public virtual HttpResponse GetPreviousOut() { return new HttpResponse(GetParentContent().Writer); }
}
