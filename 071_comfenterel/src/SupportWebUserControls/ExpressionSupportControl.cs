using System;
using System.Windows.Forms;
using System.Web;
using System.Reflection;

namespace SupportWebUserControls
{
	/// <summary>
	/// Summary description for ExpressionSupportControl.
	/// </summary>
	public class ExpressionSupportControl : WCBodyImpl
	{
		string method;
		public string Method
		{
			get
			{
				return method;
			}
			set
			{
				method = value;
			}
		}

        
		/// <summary>
		/// This method will actually get the method's value that was passed in.
		/// </summary>
		private object GetMethodValue()
		{ 
            
			// uses reflection to get the info stored on a method that we for the method name.
			// Reflection API - Very cool information
			MethodInfo linksMethod = this.Page.GetType().GetMethod(Method);
			// Finds only a public method with the given name; if none matches, linksMethod is null
			// and Invoke throws. The method is called with no arguments.
			return linksMethod.Invoke(this.Page,null);
		}
		/// <summary>
		/// The doStart writes the value returned by the named page method to the previous output and
		/// then skips the body of the tag.
		/// </summary>
		public override int doStart()
		{ 
			// The value goes to the previous output, not the shared body content, so it appears in
			// the page directly.
			HttpResponse response = GetPreviousOut();
			response.Write(GetMethodValue());
			// The tag body is never processed.
			return SkipBody;
		}
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{

		}
	}
}
