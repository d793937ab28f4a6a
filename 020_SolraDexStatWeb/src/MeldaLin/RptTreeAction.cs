/*
 * Expands one level of a three-tier report tree on demand, based on the type of the clicked node.
 * Catalogs (C) expand to groups (G), groups expand to templates (T), and any other or missing type
 * produces the catalogs themselves. Each child is built as an RptNode that carries its ancestors'
 * ids and a level one deeper than the request's level. Any exception is caught and its message is
 * passed to the view as "exception"; the action always forwards to "success".
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin
{
	class RptTreeAction : SolraDex.ezWeb.Controller.Action
	{
		public RptTreeAction()
		{

		}
		/// <summary>
		/// 把tid这个参数传进去
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response,
			ActionForm form, ActionMapping mapping)
		{

			try
			{
				int level = 0;
				string uid = string.Empty;
				string gid = string.Empty;
				string tid = string.Empty;
				string cid = string.Empty;
				string type = string.Empty;
				if ((request["uid"] ?? "") != "")
					uid = request["uid"].ToString();
				if ((request["cid"] ?? "") != "")
					cid = request["cid"].ToString();
				if ((request["gid"] ?? "") != "")
					gid = request["gid"].ToString();
				if ((request["tid"] ?? "") != "")
					tid = request["tid"].ToString();
				if ((request["type"] ?? "") != "")
					type = request["type"].ToString();
				// level defaults to 0, so root catalogs come out at level 1. A non-numeric level
				// throws, and the view then receives only the exception message.
				if ((request["level"] ?? "") != "")
					level = int.Parse(request["level"].ToString());

				string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
				string sysid = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";

				IList nodes = new System.Collections.ArrayList();
				
				if (type == "C")
				{
					Stat_RptGroupsDAO dao2 = new Stat_RptGroupsDAO();
					DataTable dt1 = dao2.GetGroupsByCidAndUid(uid, cid);
					if (dt1.Rows.Count > 0)
					{
						foreach (DataRow myRow in dt1.Rows)
						{
							RptNode node = new RptNode();
							node.UID = uid;
							node.Desc = myRow["description"] + "";
							node.CID = cid;
							node.GID = myRow["GID"] + "";
							node.TID = tid;
							node.Name = myRow["Name"] + "";
							node.type = "G";
							node.level = level + 1;
							// Each group's hasChildren value comes from the DAO, looked up by
							// unit, catalog and group id.
							node.hasChildren = dao2.hasChildren(uid, cid, myRow["GID"] + "");
							nodes.Add(node);
						}
					}
				}
				else if (type == "G")
				{
					Stat_RptTemplatesDAO dao3 = new Stat_RptTemplatesDAO();

					DataTable dt1 = dao3.GetTemplatesByGidAndCidAndUid(uid, cid, gid);
					if (dt1.Rows.Count > 0)
					{
						foreach (DataRow myRow in dt1.Rows)
						{
							RptNode node = new RptNode();
							node.UID = uid;
							node.Desc = myRow["description"] + "";
							node.CID = cid;
							node.GID = gid;
							node.TID = myRow["TID"] + "";
							node.Name = myRow["Name"] + "";
							node.type = "T";
							// cmpodr must parse as an integer. An empty value throws, and the
							// whole level is replaced by the exception message.
							node.orderid = int.Parse(myRow["cmpodr"] + "");
							node.level = level + 1;
							// Templates are the last tier, so they never report children.
							node.hasChildren = false;
							nodes.Add(node);
						}
					}
				}
				else
				{

					Stat_RptCatalogDAO dao = new Stat_RptCatalogDAO();
					DataTable dt = new DataTable();
					// Without a uid, the catalogs come from the session's node and system instead.
					if (uid != "")
					{
						dt = dao.GetCatalogByUid(uid);     //得到上报信息表
					}
					else
					{
						dt = dao.GetCatalogByDefalutUid(nodeid, sysid);
					}
					
					if (dt + "" != "")
					{
						if (dt.Rows.Count > 0)
						{
							foreach (DataRow myRow in dt.Rows)
							{
								RptNode node = new RptNode();
								node.UID = myRow["Uid"] + "";
								node.Desc = myRow["description"] + "";
								node.CID = myRow["Cid"] + "";
								node.TID = tid;
								node.GID = gid;
								node.Name = myRow["name"] + "";
								node.type = "C";
								node.level = level + 1;
								node.hasChildren = dao.hasChildren(myRow["Uid"].ToString(), myRow["Cid"].ToString());
								nodes.Add(node);
							}
						}
					}
					else
					{
						form.Ctx.Put("errorInfo", "No Any Nodes");
					}
				}
				// nodes is put in the context even when it is empty, so an unknown id yields an
				// empty list rather than nothing.
				form.Ctx.Put("nodes", nodes);
			}
			catch (Exception ex)
			{
				form.Ctx.Put("exception", ex.Message);
			}
			return mapping.FindForward("success");
		}
	}
}
