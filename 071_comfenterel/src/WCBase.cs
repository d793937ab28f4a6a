/// <summary>
/// 当（报表集）在ASP.Net环境下运行时，非常有用的“线使”属性（指令属性）和模板，是报表内容的载体。
/// </summary>
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// ParseChildren with ChildrenAsProperties = false turns nested markup into child controls.
/// RenderWCChildControls then walks those children: literal text is copied into Content, and nested
/// WCBase controls render themselves.
/// </summary>
[ParseChildren(ChildrenAsProperties = false)]
public abstract class WCBase : System.Web.UI.UserControl{
	#region 基本控制流标签
	/// <summary>
	/// 标志符，用于标签的开始方法。
	/// </summary>
	public readonly static int                      EvalBodyInclude = 1;
	/// <summary>
	/// 标志符，用于结束页面或比如说Report控件的输出。
	/// </summary>
	public readonly static int                      EvalPage = 6;
	/// <summary>
	/// 标志符，用于标签的开始方法。
	/// </summary>
	public readonly static int                      SkipBody = 0;
	/// <summary>
	/// 标志符，用于结束页面或比如说Report控件的输出。
	/// </summary>
	public readonly static int                      SkipPage = 5;

	/// <summary>
	/// 标签的开始方法，标志符为SKIP_BODY的话这个标签所包含的内容将不被输出。不做递归调用的WCBase类将不会考虑该影响，所有内容都会被输出。
	/// </summary>
	/// <returns>
	/// SKIP_BODY||EVAL_BODY_INCLUDE
	/// </returns>
	public abstract int doStart();
	/// <summary>
	/// 结束方法，一般继承WCBase类的“客户类”会用它来输出内容。
	/// </summary>
	/// <returns>SKIP_PAGE||EVAL_PAGE</returns>
	public abstract int doEnd();
	#endregion
	#region HttpResponse
	/// <summary>
	/// 使得继承WCBase类的“客户类”可以用Response.Write来输出内容。最终输出到的是Content的内容。
	/// </summary>
	/// <returns>返回以Content得到的Writer作为输出的HttpResponse</returns>
	public virtual HttpResponse GetOut(){
		// Content is null until RenderWCControl assigns it, so this only works from inside
		// doStart, child rendering or doEnd. A new HttpResponse is built on each call.
		return  new HttpResponse(this.Content.Writer);
}
	#endregion
	
	#region 渲染Control
	/// <summary>
	/// Nested WCBase children pick up this same object through GetParentContent, so every level
	/// writes into the outermost control's Content.
	/// </summary>
	private WCBodyContent content = null;

	/// <summary>
	/// 通过递归作用到所有的控件上，即先写父控件的内容再写子控件的内容。最终输出的是Content以上层作用的Content作为输出。
	/// </summary>
	public virtual WCBodyContent Content{
		get{
			return this.content;
		}
		set{
			this.content = value;
		}
	}
	/// <summary>
	/// 如果父控件是WCBase的“客户类”接下来操作的Content的输出内容会是它的父类的Content - 最终Content都会是以第一层所继承WCBase类- 的“客户类”的Content为输出的内容。当不需要输出时标志符为SKIP_BODY。当需要输出时则把其下层控件包含其中。当标志符为EVAL_BODY_INCLUDE该控件所有下属的子控件（包括控件上层递归调用所继承WCBase“客户类”的子控件）都会被输出。
	/// </summary>
	public virtual void RenderWCControl()
	{
		// Content has to be set before doStart, because doStart, the child walk and doEnd all
		// write through it.
		this.Content = this.GetParentContent();
		int rs = this.doStart();
		// Only SkipBody suppresses the children. doEnd still runs either way.
		if (rs != WCBase.SkipBody) {
			this.RenderWCChildControls();
		}
		int e = this.doEnd();
		// SkipPage calls Response.End, so nothing after this control is sent.
		if (e == WCBase.SkipPage)
		{
			Response.End();
		}
	}

	/// <summary>
	/// 获取其父控件。没有的话添加一个ParentContent - 为WCBodyContent类型。
	/// </summary>
	/// <returns>返回（假如）本继承WCBase的类放在某WCBase继承的类中，则得到该类即其父类；否则新建一个WCBodyContent</returns>
	public virtual WCBodyContent GetParentContent()
	{
		// A WCBase directly inside another WCBase shares its parent's Content object. Under any
		// other parent, a fresh WCBodyContent is created over Response.Output.
		if (Parent is WCBase)
			return ((WCBase)Parent).Content;
		else
			return new WCBodyContent(Response.Output);
	}

	/// <summary>
	/// 依据递归调用，从上层写到下层
	/// </summary>
	public virtual void  RenderWCChildControls()
	{
		// Children are handled in collection order, so literal markup and nested controls come out
		// in markup order. Controls of any other kind are neither written nor rendered.
		foreach (System.Web.UI.Control obj1 in this.Controls)
		{
			if (obj1 is System.Web.UI.LiteralControl)
			{
				this.Content.Write(((System.Web.UI.LiteralControl) obj1).Text);
			}
			else if (obj1 is WCBase)
			{
				((WCBase)obj1).RenderWCControl();
			}
			else
			{}
		}
	}

	/// <summary>
	/// The supplied HtmlTextWriter is ignored, and output goes through Content instead.
	/// </summary>
	protected override void Render(HtmlTextWriter output) {
		RenderWCControl();
	}

	#endregion
}

/// <summary>
/// Adds a repeat loop around the body: after each pass over the children, doAfterBody decides
/// whether to render them again.
/// </summary>
public abstract class WCIterationBase : WCBase{
	/// <summary>
	/// “疯狂算法”（借鉴），看似麻烦的递归调用其实解决方法是简单的。用于递归调用标志的方法。
	/// </summary>
	/// <returns>SKIP_BODY||EVAL_BODY_AGAIN</returns>
	public abstract int doAfterBody();
	/// <summary>
	/// “疯狂算法”（借鉴），看似麻烦的递归调用其实解决方法是简单的。用于递归调用标志的标志符。标志符若为EVAL_BODY_AGAIN则重新执行RenderWCChildControls()中的代码。
	/// </summary>
	public readonly static int EvalBodyAgain = 2;

	/// <summary>
	/// Children render once if doStart isn't SkipBody, then repeat while doAfterBody returns
	/// EvalBodyAgain (2). For example, returning EvalBodyAgain twice and then SkipBody renders the
	/// children three times.
	/// </summary>
	public override void  RenderWCControl()
	{
		this.Content = this.GetParentContent();
		int rs = this.doStart();
		if (rs != WCBase.SkipBody)
		{
			do 
			{
				this.RenderWCChildControls();
			}
			while(this.doAfterBody() == WCIterationBase.EvalBodyAgain);
		}
		int e = this.doEnd();
		if (e == WCBase.SkipPage)
		{
			Response.End();
		}
	}

	/// <summary>
	/// Starts at from.Parent, not at from itself, and climbs while each parent is a WCBase. Only an
	/// exact runtime type match counts, so a subclass of type doesn't match. Returns null at the
	/// first parent that isn't a WCBase.
	/// </summary>
	public static WCBase FindAncestorWithClass(WCBase from, System.Type type)
	{
		while (true){
			if (from.Parent.GetType() == null || !(from.Parent is WCBase)){
				return null;
			}
			if (from.Parent.GetType() == type){
				return (WCBase)from.Parent;
			}
			from = (WCBase) from.Parent;
		} 
	}

}

// 用例
[ToolboxData("<{0}:report runat=server></{0}:report>"),DefaultProperty("Text")]
public class WCIterationImpl : WCIterationBase {
    // 保存每个指令属性的值
    private Hashtable values = new Hashtable();

    /// <summary>
    /// Any value other than EvalBodyAgain ends the loop after one pass.
    /// </summary>
    public override int doAfterBody()    {
        // 不递归
        return WCBase.SkipBody;
    }

    /// <summary>
    /// SkipBody means none of this control's children or literal text are written.
    /// </summary>
    public override int doStart()    {
        // 除非真的需要显示控件内容，否则 SkipBody
        return WCBase.SkipBody;
    }

    /// <summary>
    /// EvalPage lets the response continue.
    /// </summary>
    public override int doEnd()    {
        // SkipPage 是特殊情况
        // EvalPage 将在下面的子控件（如果存在）上继续
        return WCBase.EvalPage;
    }

    #region 指令（属性）的get和set方法

    /// <summary>
    /// The Hashtable indexer gives null for a missing key.
    /// </summary>
    public virtual System.Object GetValue(String key)    {
        return values[key];
    }

    /// <summary>
    /// Indexer assignment adds or replaces, so a duplicate key overwrites the earlier value.
    /// </summary>
    public virtual void SetValue(String key, System.Object o)    {
        values[key] = o;
    }

    /// <summary>
    /// Removing an absent key does nothing.
    /// </summary>
    public virtual void RemoveValue(String key)    {
        values.Remove(key);
    }

    /// <summary>
    /// Yields DictionaryEntry pairs in no set order.
    /// </summary>
    public virtual System.Collections.IEnumerator GetValues()    {
        return values.GetEnumerator();
    }
    #endregion

}
