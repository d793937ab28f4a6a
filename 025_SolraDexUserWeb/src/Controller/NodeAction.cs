/*
 * Builds the node list for a tree of manageable system nodes. Execute fetches the current user's
 * system rows once. Without a nodeID it returns the top-level nodes among the rows whose sysnavurl
 * matches; with a nodeID it returns that node's matching children, optionally limited to one
 * location. Rows that have children are flagged by writing "true" into their systemName column,
 * and the rows go to the form context as NodeList.
 */
namespace SolraDex.User.Web.Controller
{
	using System;
	using System.Web;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using SolraDex.User.Data;
	using System.Collections;
	using SolraDex.User.Web.SSOWebService;
	using System.Data;

	public class NodeAction : SolraDex.ezWeb.Controller.Action
	{
		public NodeAction()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//读取可管理的系统机构
			SSOBAP_USERDAO objectdao = new SSOBAP_USERDAO();
			DataTable allSys = objectdao.GET_USER_SYSTEM(string.Concat(HttpContext.Current.Session["USER_ID"]));

			// Only rows with this sysnavurl are listed, but the child checks below still search
			// all of allSys.
			DataRow[] msdr = allSys.Select("sysnavurl='/xtgl/xtglIndex.do'");
			int msdrcount = msdr.Length;

			IList NodeList = new ArrayList();
			//判断是否传入有效的parentid
			if (request["nodeID"] == null || (request["nodeID"] ?? "") == "")
			{
				string[] paraStr;
				for (int i = 0; i < msdrcount; i++)
				{
					// Rows whose parentid is the all-zero GUID in braces are treated as roots.
					if (msdr[i]["parentid"].ToString() == "{00000000-0000-0000-0000-000000000000}")
					{
						// Single quotes are doubled so the id stays a single literal in the
						// DataTable.Select filter. Any row that names this node as its parent
						// marks it as having children.
						if (allSys.Select("parentid='" + msdr[i]["nodeid"].ToString().Replace("'", "''") + "'").Length > 0)
						{
							// This writes into the shared allSys rows, and the view reads the flag
							// from that same column.
							msdr[i]["systemName"] = "true";
						}
						NodeList.Add(msdr[i]);
					}
				}
				//添加只有子节点号子节点的节点
				for (int i = 0; i < msdrcount; i++)
				{
					// temp records whether the row's parent is another filtered row with the same
					// locationid. The break stops at the first match, so temp is only ever 0 or 1,
					// and n filtered rows cost up to n × n comparisons.
					int temp = 0;
					for (int j = 0; j < msdrcount; j++)
					{
						if ((msdr[i]["parentid"].ToString() == msdr[j]["nodeid"].ToString()) && (msdr[i]["locationid"].ToString() == msdr[j]["locationid"].ToString()))
						{
							temp++;
							break;
						}

					}
					// A non-root row whose parent is not among the filtered rows of its location
					// is also shown at the top level. For these rows the children check is limited
					// to the same locationid.
					if (temp == 0 && msdr[i]["parentid"].ToString() != "{00000000-0000-0000-0000-000000000000}")
					{
						paraStr = new string[5];
						paraStr[0] = "parentid='";
						paraStr[1] = msdr[i]["nodeid"].ToString().Replace("'", "''");
						paraStr[2] = "'and locationid ='";
						paraStr[3] = msdr[i]["locationid"].ToString().Replace("'", "''");
						paraStr[4] = "'";
						if (allSys.Select(String.Concat(paraStr)).Length > 0)
						{
							msdr[i]["systemName"] = "true";
						}
						NodeList.Add(msdr[i]);
					}
				}
			}
			else
			{
				// With a nodeID but no locationid, the node's children in any location are listed.
				if (request["locationid"] == null || (request["locationid"] ?? "") == "")
				{
					msdr = allSys.Select("parentid='" + request["nodeID"].ToString().Replace("'", "''") + "'");
					for (int i = 0; i < msdr.Length; i++)
					{
						if (msdr[i]["sysnavurl"].ToString() == "/xtgl/xtglIndex.do")
						{
							if (allSys.Select("parentid='" + msdr[i]["nodeid"].ToString().Replace("'", "''") + "'").Length > 0)
							{
								msdr[i]["systemname"] = "true";
							}
							NodeList.Add(msdr[i]);
						}

					}
				}
				else
				{
					// With both values, only children in that location are listed. In both
					// branches a child is kept only when its own sysnavurl matches.
					string[] paraStr2;
					paraStr2 = new String[5];
					paraStr2[0] = "parentid='";
					paraStr2[1] = request["nodeID"].ToString().Replace("'", "''");
					paraStr2[2] = "' and locationid='";
					paraStr2[3] = request["locationid"].ToString().Replace("'", "''");
					paraStr2[4] = "'";
					msdr = allSys.Select(String.Concat(paraStr2));
					for (int i = 0; i < msdr.Length; i++)
					{
						if (msdr[i]["sysnavurl"].ToString() == "/xtgl/xtglIndex.do")
						{
							if (allSys.Select("parentid='" + msdr[i]["nodeid"].ToString().Replace("'", "''") + "'").Length > 0)
							{
								msdr[i]["systemname"] = "true";
							}
							NodeList.Add(msdr[i]);
						}

					}
				}
			}
			form.Ctx.Put("NodeList", NodeList);
			return mapping.FindForward("success");
		}
	}

}
