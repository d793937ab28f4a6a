/*
 * Checks one report for one unit by calling CheckUtil.Check with the request's type, uid, cid, gid
 * and tid, then passes the result table and the request values on to the view. Parameters that are
 * missing stay empty strings.
 */
using System;
using System.Web;
using System.Collections;

using SolraDex.ezWeb;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Data;
using SolraDex.Stat.Web.Util;
using SolraDex.Stat.Web.DingZhi;


namespace SolraDex.Stat.Web.MeldaLin
{
	class CheckAction:Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			Hashtable ht = new Hashtable();
			ArrayList checkAddtionDesc = new ArrayList();
			ArrayList checkUpdateDesc = new ArrayList();
			ArrayList checkExpDesc = new ArrayList();

			CheckUtil util = new CheckUtil();
			string systemID = System.Web.HttpContext.Current.Session["SYSTEM_ID"]+"";
			string uid = "";
			string cid	= "";
			string gid = "";
			string tid = "";
			string type = "";
			bool editable = true;

			if((request["uid"]??"")!=""){
				uid = request["uid"].ToString();
			}
			if((request["cid"]??"")!=""){
				cid = request["cid"].ToString();
			}

			if((request["gid"]??"")!=""){
				gid = request["gid"].ToString();
			}
			if((request["tid"]??"")!=""){
				tid = request["tid"].ToString();
			}
			if((request["type"]??"")!=""){
                // The type is upper-cased before it reaches CheckUtil.Check and the view.
                type = request["type"].ToString().ToUpper();//本表校核和全表校核
			}
			if((request["editable"]??"")!=""){
				// Any value other than "true" makes the view read-only. Without the parameter it
				// stays editable.
				editable = ( request["editable"]=="true" )?true:false;
			}

			// The returned table must contain checkExpDesc and dt. Exception descriptions go to
			// the view only when there are some.
			ht = util.Check(type,uid,cid,gid,tid);

			checkAddtionDesc = (ArrayList)ht["checkAddtionDesc"];
			checkUpdateDesc = (ArrayList)ht["checkUpdateDesc"];
			checkExpDesc = (ArrayList)ht["checkExpDesc"];

			DataTable dt = (DataTable)ht["dt"];
			AbstractContext context = (AbstractContext)form.Ctx;
			context.Put("dataTable",dt);
			if(checkExpDesc.Count>0){
				context.Put("ExpDesc",checkExpDesc);
			}

			context.Put("editable",editable);

			context.Put("_uid",uid);
			context.Put("_tid",tid);
			context.Put("_cid",cid);
			context.Put("_gid",gid);
			context.Put("sqlType",type);

			context.Put("systemID",systemID);
			return mapping.FindForward("success");
		}

	}
}
