/*
 * Holds settings in one shared static instance: a cap on the online count, the current online
 * count, a list of node strings and four template path strings. Callers read and set these through
 * properties on Instance, and IsCanAutoGen compares the two counts.
 */
using log4net;
using System.Collections.Generic;

namespace AcceptDb
{
	public class StatWebConstant
	{
		public static StatWebConstant Instance = new StatWebConstant();
		List<string> nodeInOperating = new List<string>();
		int maxNumber;
		int onLineNumber;
		string templateTLJCIISPath;
		string templateTLJCPath;
		string templateZIPIISPath;
		string templateZIPPath;
		
		/// <summary>
		/// Private, so other classes reach the object only through Instance.
		/// </summary>
		StatWebConstant() {
		}

		/// <summary>
		/// An instance method, so callers need an instance before they can reach the static one.
		/// </summary>
		public StatWebConstant GetInstance() {
			return Instance;
		}

		public bool IsCanAutoGen {
			get {
				// A cap of zero means no limit. With a cap of 5, an online count of 4 gives true
				// and 5 gives false.
				return maxNumber == 0 || onLineNumber < maxNumber;
			}
		}

		public int MaxNumber {
			get { return maxNumber; }
			set { maxNumber = value; }
		}

		public List<string> NodeInOperating {
			get { return nodeInOperating; }
			set { nodeInOperating = value; }
		}

		public int OnlineNumber {
			get { return onLineNumber; }
			set { onLineNumber = value; }
		}

		public string TemplateTLJCIISPath {
			get { return templateTLJCIISPath; }
			set { templateTLJCIISPath = value; }
		}

		public string TemplateTLJCPath {
			get { return templateTLJCPath; }
			set { templateTLJCPath = value; }
		}

		public string TemplateZIPIISPath {
			get { return templateZIPIISPath; }
			set { templateZIPIISPath = value; }
		}

		public string TemplateZIPPath {
			get { return templateZIPPath; }
			set { templateZIPPath = value; }
		}
	}
}
