/*
 * Loads one person's transfer details for the node held in the session. These are the basic A01
 * fields with sex and nationality names, two closed values from A01_Function, and the BJJC03
 * record with its dates as yyyy-mm-dd text. The result goes to the view as persons.
 */
using System;
using System.Web;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using SolraDex.Dyxxgl.Web.Util;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{	
	/// <summary>
	/// 调动人员信息
	/// </summary>
	class TransferPersonInfoAction : Action
	{
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response,
			ActionForm form, ActionMapping mapping)
		{	
			string personId=request["personId"];
		
			// With no personId nothing is queried and persons is not set.
			if(personId!=null && personId!="")
			{
				// BJJC03 is a left join, but the filter on B.nodeid drops anyone without a BJJC03
				// row for the session's NODE_ID. The table can therefore come back empty even for
				// a valid person.
				string sql="select distinct a01.a00,a01.a0101 as a0101,IsNull(gb22611_A0104.dmcpt,'') as A0104,CONVERT(varchar(10) , A0107, 20) as A0107 ,IsNull(gb3304_A0117.dmcpt,'') as A0117, "+
				" A01_Function.BJJA08_BJJA0801_Closed  as A0801, A01_Function.BJJA08_BJJA0830_Closed as A0901, "+
				" IsNull(ZB60B.dmcpt,'') as BJJC0304, IsNull(BJ519.dmcpt,'') as BJJC0307, CONVERT(varchar(10) ,B.BJJC0321 , 20) as BJJC0321," +
				" CONVERT(varchar(10) ,B.BJJC0314 , 20) as BJJC0314, CONVERT(varchar(10) ,B.BJJC0317 , 20) as BJJC0317, " +
				" CONVERT(varchar(10) ,B.BJJC0324 , 20) as BJJC0324, CONVERT(varchar(10) ,B.BJJC0301 , 20) as BJJC0301, "+
				" B.BJJC0334 as BJJC0334, B.BJJC0331 as BJJC0331, B.BJJC0337 as BJJC0337, B.BJJC0344 as BJJC0344, B.BJJC0311 as BJJC0311,"+
				" B.BJJC0351 as BJJC0351, B.BJJC0347 as BJJC0347, B.BJJC0341 as BJJC0341 " +
				" from a01 "+
				" left join gb22611 as gb22611_A0104 on a01.a0104=gb22611_A0104.dmcod "+
				" left join gb3304 as gb3304_A0117 on a01.a0117 = gb3304_A0117.dmcod "+
				" left join BJJC03 as B on B.A00 = a01.a00 " +
				" left join ZB60B on ZB60B.dmcod = B.BJJC0304 " +
				" left join BJ519 on BJ519.dmcod = B.BJJC0307 " +
				" left join A01_Function on a01.A00 = A01_Function.A00"+
				" where  B.nodeid='"+HttpContext.Current.Session["NODE_ID"].ToString()+"' and "+
                 "a01.a00 = '" + personId.Replace("'", "''") +"'";

                 DataTable table = new DataTable();
                 table = DataSource.ExecuteQuery(sql);
                 form.Ctx.Put("persons", table);
       
			}
			
			return mapping.FindForward("success");
		}
		
	
	}
}
