/*
 * Handles the edit request for one report unit, keyed by the request field bap_sys_id. With no key
 * it forwards to "error". Otherwise it fills form.Ctx with the parent unit code, the action name,
 * a DataSource and a DAO, and then loads dropdown options and the unit's UnitType. Without the
 * actionUpdate field it loads the record and chooses the "first" or "second" view by UnitType.
 * With that field it parses the posted form, writes it through the DAO and forwards to "success".
 */
using RO=SolraDex.ezWeb.Controller;
using RA=SolraDex.ezWeb.Action;
using System;
using System.Data;
using System.Security;
using System.Security.Permissions;

namespace SolraDex.Stat.Web.Controller
{
	#region 
	public class UpdateStat_RptUnitsAction:RO.Action
	{
		public UpdateStat_RptUnitsAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
            // Appending "" turns a missing session value into an empty string rather than null, so
            // the Replace call below does not throw.
            string PID = System.Web.HttpContext.Current.Session["CurrentPid"] + "";
			string pKey=request["bap_sys_id"];
            string UnitType = "";
            string sqlChi = "";
            string CID = "";
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
                string ParentUid = request["ParentUid"];//添加上级单位的区域编码
                form.Ctx.Put("Uid", ParentUid);
				form.Ctx.Put("action","actionUpdate");
				form.Ctx.Put("datasource",new DataSource());
				SolraDex.Stat.Data.Stat_RptUnitsDAO dao=new SolraDex.Stat.Data.Stat_RptUnitsDAO();
				form.Ctx.Put("dao",dao);
                //从报表中的填报机构获取分组依据
                sqlChi = "select cid from stat_rptcatalog  where rptstyle=1 and cid in(select cid from stat_rptperiodscatalog_r where pid ='" + PID.Replace("'", "''") + "')";
                // Only the first matching cid is used, and if there is none, "ds" is never put
                // into the context.
                DataTable tableChi = DataSource.ExecuteQuery(sqlChi);
                if (tableChi.Rows.Count > 0)
                {
                    CID = tableChi.Rows[0][0].ToString();
                    // The cid becomes part of the table name, so cid 7 reads Stat_RptUnitDMDfn7,
                    // and each option's text is its code followed by its caption.
                    string exSql = "select dmcod as [val],dmcod+dmcpt as [tex] from [Stat_RptUnitDMDfn" + CID + "] where type='Dept'";
                    DataTable ds = DataSource.ExecuteQuery(exSql);
                    form.Ctx.Put("ds", ds);
                }
                // Single quotes in the key are doubled so the key stays inside the SQL literal.
                string exSql3 = "select UnitType from stat_RptUnits where uid='" + pKey.Replace("'", "''") + "'";
                DataTable dt3 = DataSource.ExecuteQuery(exSql3);
                // If no unit matches, UnitType stays empty and the "second" page is chosen.
                if (dt3.Rows.Count > 0)
                    UnitType = dt3.Rows[0][0].ToString();  //获取树类型
				// Only the presence of the actionUpdate field matters, not its value; it separates
				// a save from the first display.
				if(request["actionUpdate"]==null)
				{
					SolraDex.Stat.Data.Stat_RptUnits dataObject=dao.GetStat_RptUnits(pKey);
					form.Ctx.Put("object",dataObject);
                    if (UnitType == "2")  //判断UnitType 的值如果为2：显示first页面否则显示second页面
                    {
                        return mapping.FindForward("first");
                    }
                    else
				        return mapping.FindForward("second");
				}
				else
				{
					// The as cast yields null when the form is of another type, and ParseRequest
					// on the next line would then throw.
					SolraDex.Stat.Web.Model.Stat_RptUnitsForm entityForm=form as SolraDex.Stat.Web.Model.Stat_RptUnitsForm;
					entityForm.ParseRequest(request);
					// The record to change is given by pKey from the request, passed beside the
					// parsed data.
					dao.Update(entityForm.Data,pKey);
					return mapping.FindForward("success");
				}
			}
		}
	}
	#endregion
}
