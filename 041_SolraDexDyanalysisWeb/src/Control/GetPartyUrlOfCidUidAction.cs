/*
 * Builds the "parturl" query fragment that lists report catalog ids (p_cid) and matching unit ids
 * (p_uid) for several years of one report. Execute reads the table's year span from
 * analysis_table. It then uses GetLastXYearCid to pick the catalog ids, and GetUnitIdByCids to map
 * the source unit onto each of those catalogs. Units are matched by name or by a stored id
 * mapping, depending on byIdOrByName. The two comma-separated lists are then turned into repeated
 * URL parameters.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyanalysis.Data;
using System.Data;

namespace SolraDex.Dyanalysis.Web.Control {
	/// <summary>
	/// 获取当前报表对应几年的真实报表
	/// </summary>
	public class GetPartyUrlOfCidUidAction : SolraDex.ezWeb.Controller.Action {
		/// <summary>
		/// Set only when "bnorbi" is present, so a request without it keeps whatever value the
		/// field already holds.
		/// </summary>
		bool byIdOrByName=false;
	
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
			String srccid=request["cid"].ToString();
			String struid=request["uid"].ToString();
			string tableid=request["tableid"].ToString();
			int years;
			string toQueryCids;
			string toQueryUids;

			if (request["bnorbi"]!=null) {
				byIdOrByName=request["bnorbi"].ToString()=="1";
			}
			// The value is parsed as a short and then widened to int, so a stored span outside the
			// short range throws here.
			years =short.Parse(DataSource.ExecuteScalar("select years from analysis_table where tableid='"+EscapeSql(tableid)+"'").ToString());//找出表格的口径
			// A span of 0 or 1 skips every lookup and passes the incoming cid and uid through
			// unchanged; "needyear" is ignored on this path.
			if (years<=1) {//如果口径无效时用默认系统的口径
				form.Ctx.Put("parturl","&p_cid="+srccid+"&p_uid="+struid);
				return mapping.FindForward("success");
			}else {
				if (request["needyear"]!=null) {
					// "needyear" overrides the table's span only when that span is above 1.
					years=(int)int.Parse(request["needyear"].ToString());
				}
				toQueryCids=GetLastXYearCid(years,srccid);
				toQueryUids=GetUnitIdByCids(toQueryCids,struid);
				string parturl;
				parturl="";
				if (toQueryCids.Length>0) {
					// Collapses a ",," left by an unresolved entry before splitting, e.g. "c3,c2"
					// becomes "&p_cid=c3&p_cid=c2".
					parturl+="&p_cid="+toQueryCids.Replace(",,",",").Replace(",","&p_cid=");
				}
				if (toQueryUids.Length>0) {
					// Example: "u3,,u1" becomes "u3,u1", then "&p_uid=u3&p_uid=u1".
					parturl+="&p_uid="+toQueryUids.Replace(",,",",").Replace(",","&p_uid=");
				}
				form.Ctx.Put("parturl",parturl);
				return mapping.FindForward("success");
			}
		}
		/// <summary>
		/// 根据指定年份,和当前unit的id,获取其对应的指定几年的id
		/// </summary>
		public String GetLastXYearCid(int x,String cid) {
			// Takes up to x catalogs whose orderid is at or below the given cid's, newest name
			// first. Catalogs under systemid 2015 whose names match the LIKE pattern, or whose
			// description is longer than five characters, are skipped.
			string sql="select top "+x+" cid from stat_rptcatalog where systemid=2015 and name not like '%半年报表%' and len(description)<=5 and orderid<=(select orderid from stat_rptcatalog where cid = '"+EscapeSql(cid)+"') order by name desc";
			DataTable dt=DataSource.ExecuteQuery(sql);
			string retu="";
			for(int i=0;i<dt.Rows.Count;i++){
				retu+=dt.Rows[i].ItemArray[0].ToString()+",";
			}
			if (retu.Length>0)
				retu=retu.Remove(retu.LastIndexOf(','));
			return retu;
		}
		/// <summary>
		/// 得到cids对应的uid
		/// </summary>
		/// <param name="cids">','分隔多个id</param>
		/// <param name="srcuid">对应的问题</param>
		/// <returns>','分隔多个id,找不到时对应项为空</returns>
		public String GetUnitIdByCids(string cids,String srcuid) {
			String srcuidName=Convert.ToString(DataSource.ExecuteScalar("select name from stat_rptunits where uid='"+EscapeSql(srcuid)+"'"));
			// An empty cids string still splits into one empty entry, so the loop runs at least
			// once and the final Remove always finds a comma.
			string[] arrcids=cids.Split(',');
			String calBalk="";
			for(int i=0;i<arrcids.Length;i++) {
				if(byIdOrByName)
					calBalk+=GetOtherYearUidById(arrcids[i],srcuid)+",";
				else
					calBalk+=GetOtherYearUidByName(arrcids[i],srcuidName)+",";
			}
			// The result keeps one slot per cid in the same order; a cid with no match leaves an
			// empty slot.
			calBalk=calBalk.Remove(calBalk.LastIndexOf(','));
			return calBalk;
		}
		public String GetOtherYearUidByName(String cid,String srcUName) {
			// Finds the root units (parent is Guid.Empty) for this period under the session's
			// Node_ID; throws if Node_ID is missing from the session.
			string sql="select sr.uid from stat_rptunits sr inner join stat_rptGrpunits_hiber srh on sr.uid=srh.dmcod inner join stat_rptunits_periods_r srpr on sr.uid=srpr.uid inner join stat_rptnodePeriods srs on srs.pid=srpr.pid inner join stat_rptPeriodscatalog_r srr on srr.pid=srs.pid where srs.nodeid='"+EscapeSql(HttpContext.Current.Session["Node_ID"].ToString())+"' and srh.dmparentcod='"+Guid.Empty.ToString()+"' and srr.cid='"+EscapeSql(cid)+"'";
			// Keeps only units with the source unit's exact name that are either those roots or
			// their direct children (dmparentlev below 2).
			sql="select a.uid from stat_rptUnits a inner join stat_rptGrpunits_hiber b on a.uid=b.dmcod where (b.dmparentcod in("+sql+") or b.dmcod in("+sql+")) and b.dmparentlev<2 and a.name ='"+EscapeSql(srcUName)+"'";
			DataTable dt=DataSource.ExecuteQuery(sql);
			if (dt.Rows.Count>0)
				return dt.Rows[0].ItemArray[0].ToString();//取第一个
			else
				return "";
		}
		public String GetOtherYearUidById(String cid,String uid) {
			// Follows the Analysis_Stat_Units_R mapping from the analysis unit to the stat unit
			// recorded for the given cid.
			string sql="select r.uid from Analysis_Units a inner join Analysis_Stat_Units_R r on r.a_uid= a.a_uid where a.a_uid='"+EscapeSql(uid)+"' and cid='"+EscapeSql(cid)+"'";
			DataTable dt=DataSource.ExecuteQuery(sql);
			if (dt.Rows.Count>0)
				return dt.Rows[0].ItemArray[0].ToString();//取第一个
			else
				return "";
		}

		private static string EscapeSql(string value) {
			// Doubles single quotes so a value can sit inside a quoted SQL literal; null stays
			// null.
			return value==null?null:value.Replace("'","''");
		}
	}
}
