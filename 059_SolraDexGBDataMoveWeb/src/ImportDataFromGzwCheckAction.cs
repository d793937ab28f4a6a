/*
 * Builds the confirmation list shown before selected people are moved into the target database.
 * The posted a00Strs ids are normalised into a quoted SQL list. Ids already in the target A01
 * table are listed unchecked with an overwrite warning and are cut from that list. The remaining
 * ids are looked up through the DBConStrGZW connection and listed checked as new people. The
 * resulting A00/Desc/checked table reaches the view as "dtlist".
 */
using System; 
using System.Data; 
using System.Data.SqlClient;   
using SolraDex.GBDataMove.Web;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL;
using SolraDex.ezWeb.Action;
using System.Text;
using System.Web;

namespace SolraDex.GBDataMove.Web
{
	/// <summary>
	/// 确定从干部人事信息管理系统数据移植到干部信息管理系统
	/// </summary>
	internal class ImportDataFromGzwCheckAction : SolraDex.ezWeb.Controller.Action
	{

		#region 执行
		public override ActionForward Execute(HttpRequest request,
			HttpResponse response,
			ActionForm form,
			ActionMapping mapping)
		{
			// Example: " 12, 'x',,3" becomes "'12','x','3'".
			string a00strs=BuildSafeIdList(request["a00Strs"] ?? "");

			DataTable dtlist = new DataTable();

			int i=0;
			//1)处理需要覆盖的人员
			if(a00strs != null && a00strs != "")
			{
				//建立数据集
				#region 加载表结构
				dtlist.Columns.Add("A00");
				dtlist.Columns.Add("Desc");
				dtlist.Columns.Add("checked");
				#endregion
				//取出已经在目标库里的人员信息，并处理
				string sqlstr = "select A00,A0101,A0184 from A01 where a00 in (" + a00strs + ")";
				DataTable source_dt_a01 =SolraDex.DataMove.Data.DataSource.ExecuteQuery(sqlstr);
		
				for (i=0; i<source_dt_a01.Rows.Count; i++)
				{
					#region 初始化记录并加入数据集
					//初始化记录
					DataRow dr=dtlist.NewRow();					
					dr["A00"]=source_dt_a01.Rows[i]["A00"];
					dr["Desc"]="人员--" + source_dt_a01.Rows[i]["A0101"] + "--已存在，选中将覆盖原有记录。";
					dr["checked"]=0;
					dtlist.Rows.Add(dr);
					#endregion

					//处理掉对已有的干部id串
					if(a00strs.IndexOf(",'" + source_dt_a01.Rows[i]["A00"].ToString() +  "'") != -1)
					{
						a00strs = a00strs.Replace(",'" + source_dt_a01.Rows[i]["A00"].ToString() + "'","");
					}
					else if(a00strs.IndexOf("'" + source_dt_a01.Rows[i]["A00"].ToString() +  "'," ) != -1)
					{
						a00strs = a00strs.Replace("'" + source_dt_a01.Rows[i]["A00"].ToString() + "',","" );
					}
					else if(a00strs.IndexOf("'" + source_dt_a01.Rows[i]["A00"].ToString() +  "'" ) != -1)
					{
						a00strs = a00strs.Replace("'" + source_dt_a01.Rows[i]["A00"].ToString() + "'","");
					}
				}

				//2)未覆盖的人员列表
                if(a00strs !="")
				{
					//干部人事系统数据库
					sqlstr = "select A00,A0101,A0184 from A01 where a00 in (" + a00strs + ")";
					SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrGZW"]);
					DataTable dt_a01 =SolraDex.DataMove.Data.DataSource.ExecuteQuery(sqlstr,cn);
						
					for (i=0; i<dt_a01.Rows.Count; i++)
					{
						//初始化记录
						DataRow dr=dtlist.NewRow();					
						dr["A00"]=dt_a01.Rows[i]["A00"];
						dr["Desc"]="新增人员--" + dt_a01.Rows[i]["A0101"];
						dr["checked"]=1;
						dtlist.Rows.Add(dr);
					}
				}
			}
			// When no ids were posted, dtlist goes out with no columns and no rows.
			form.Ctx.Put("dtlist",dtlist);

			return mapping.FindForward("success");
		}
		#endregion

		//把传入的人员id串整理为带引号的安全列表
		private static string BuildSafeIdList(string ids)
		{
			// Each part has spaces, then surrounding quotes, stripped, and empty parts are
			// skipped. Inner quotes are doubled, so a'b becomes 'a''b'.
			StringBuilder sb = new StringBuilder();
			foreach (string part in ids.Split(','))
			{
				string id = part.Trim().Trim('\'');
				if (id == "")
				{
					continue;
				}
				if (sb.Length > 0)
				{
					sb.Append(",");
				}
				sb.Append("'").Append(id.Replace("'", "''")).Append("'");
			}
			return sb.ToString();
		}

	}
}
