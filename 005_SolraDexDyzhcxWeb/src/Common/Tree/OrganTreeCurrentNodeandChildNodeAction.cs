/*
 * Loads the organisations for one node of the organisation tree and forwards to the view. A call
 * without a parent id loads the node's top-level organisations, and a call with one loads that
 * parent's children. treeFlag picks which Organ query runs, and ChildFlag is set alongside the
 * result, "false" only for df children.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyzhcx.Data;
using SolraDex.Dyzhcx.Data.Organ;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.BAP.Util;

namespace SolraDex.Dyzhcx.Web.Common.Tree
{
	/// <summary>
	/// 用于显示当前结点和当前结点下的所有子结点
	/// </summary>
	public class OrganTreeCurrentNodeandChildNodeAction : SolraDex.ezWeb.Controller.Action
	{
		public OrganTreeCurrentNodeandChildNodeAction():base()
		{

		}
		
		public override ActionForward Execute(HttpRequest request,HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			//1.ID
			string nodeID= string.Concat(request["NodeID"],"");
			string parentid = string.Concat(request["parentid"],"");

            // treeFlag and NodeID fall back to the context when the request lacks them; parentid
            // has no fallback, so a missing one always means the root level.
            string treeFlag = string.Concat(request["treeFlag"], "");
            //直接从request传输的参数无法传到下边组装数据中，故此增加该方法
            if (treeFlag == "" || treeFlag == null)
			{
				treeFlag	 = string.Concat(form.Ctx.Get("treeFlag"),"");
			}
			//根据ID号判断,否则根据下面的方式得到
			if (nodeID == "" || nodeID == null)
			{
				nodeID	 = string.Concat(form.Ctx.Get("NodeID"),"");
			}
			
			//判断参数不为空
			if (nodeID == "" || nodeID == null)
			{
				// Without a node id there is nothing to load, so the "error" forward is used.
				return mapping.FindForward("error");
			}
			
			// A blank parent id or the empty GUID is treated as the root level.
			if (parentid =="" || parentid == "00000000-0000-0000-0000-000000000000" || parentid == null) //当parentid为空时做根处理
			{
				// These four flags use the BJ variant of the top-level query; every other flag,
				// including empty, uses the general one.
				if(treeFlag == "2032" || treeFlag == "df" || treeFlag == "dz" || treeFlag == "jc")
				{
					DataTable dt = Dyzhcx.Data.Organ.Organ.GetBJTopOrganUnderAll(nodeID);
					form.Ctx.Put("Organs",dt);
				}
				else
				{
					DataTable dt = Dyzhcx.Data.Organ.Organ.GetTopOrganUnderAll(nodeID);
					form.Ctx.Put("Organs",dt);
				}

				form.Ctx.Put("ChildFlag","true");
				// treeFlag is stored only at the root level, and that stored value is what the
				// context fallback above reads.
				form.Ctx.Put("treeFlag",treeFlag);
				return mapping.FindForward("success");
			}
			else
			{
				// Each known flag has its own child query; df is the only one that sets ChildFlag
				// to "false", and unknown flags use GetChildOrgan.
				if(treeFlag == "df")
				{
					form.Ctx.Put("Organs",Dyzhcx.Data.Organ.Organ.Get2031dfChildOrgan(nodeID,parentid));
					form.Ctx.Put("ChildFlag","false");
				}
				else if(treeFlag == "dz")
				{
					form.Ctx.Put("Organs",Dyzhcx.Data.Organ.Organ.Get2031dzChildOrgan(nodeID,parentid));
					form.Ctx.Put("ChildFlag","true");
				}
				else if(treeFlag == "jc")
				{
					form.Ctx.Put("Organs",Dyzhcx.Data.Organ.Organ.Get2031jcChildOrgan(nodeID,parentid));
					form.Ctx.Put("ChildFlag","true");
				}
				else if(treeFlag == "2032")
				{
                    form.Ctx.Put("Organs", Dyzhcx.Data.Organ.Organ.Get2032ChildOrgan(nodeID, parentid));
					form.Ctx.Put("ChildFlag","true");
				}
				else
				{
                    form.Ctx.Put("Organs", Dyzhcx.Data.Organ.Organ.GetChildOrgan(nodeID, parentid));
					form.Ctx.Put("ChildFlag","true");
				}
				return mapping.FindForward("success");
			}
		}
	
		
	}
}
