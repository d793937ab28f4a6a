/*
 * Lists every note stored for one template tid and labels each one using the coordinate convention
 * that SavePostilAction writes. RelRid 0 with row and column 0 gets the table label. Under an
 * area, a zero RowId, a zero ColId or neither pick the other three labels. The labelled DataRows
 * go into the context as "objects", with the tid as curTid.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// ShowAllPostilAction 的摘要说明。
	/// </summary>
	class ShowAllPostilAction : SolraDex.ezWeb.Controller.Action
	{
		public ShowAllPostilAction()
		{
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//传递客户端传上来的tid
			string tid =request["curTid"];

			//以下要判断在数据库中用来保存批注的结构.
			string strfind = "select * ,'' as type " +
				" from Stat_RptCellPostil where tid='"+(tid ?? "").Replace("'", "''")+"'";
			// The query adds an empty type column so each row has a writable field for its label.
			DataTable dtsavetable = DataSource.ExecuteQuery(strfind);
			int count = dtsavetable.Rows.Count;
			IList result = new ArrayList(count);
			for(int i=0;i<count;i++)
			{
				// RelRid, RowId and ColId must parse as integers, or Int32.Parse throws.
				int RelRid = System.Int32.Parse(dtsavetable.Rows[i]["RelRid"].ToString());
				int RowId = System.Int32.Parse(dtsavetable.Rows[i]["RowId"].ToString());
				int ColId = System.Int32.Parse(dtsavetable.Rows[i]["ColId"].ToString());

				if(RelRid==0)
				{
					// A RelRid of 0 with a nonzero RowId or ColId matches no case and keeps an
					// empty type.
					if(RowId ==0 && ColId == 0)
						dtsavetable.Rows[i]["type"]="表报表说明";
				}
				else
				{
					// RowId is tested before ColId, so a note under an area with both zero gets
					// the column label.
					if(RowId ==0)
						dtsavetable.Rows[i]["type"]="列报表说明";
					else
					{
						if(ColId ==0)
						{
							dtsavetable.Rows[i]["type"]="行报表说明";
						}
						else
							dtsavetable.Rows[i]["type"]="单元格报表说明";
					}
				}
				result.Add(dtsavetable.Rows[i]);
			}
			
			//传递传上来的tid
			IContext context = form.Ctx;
			context.Put("curTid",tid);

			context.Put("objects", result);

			return mapping.FindForward("success");
		}
	}
}
