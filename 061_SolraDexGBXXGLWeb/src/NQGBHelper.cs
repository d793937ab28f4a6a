/*
 * Maps a comma-separated list of unit IDs to the distinct units that NQGB_B01_NODE_R marks pk = 1
 * for their nodes, and returns them comma-separated with no trailing comma.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;


namespace SolraDex.GBXXGL.Web
{
	internal class NQGBHelper
	{
		public string getDanWei(string unitid)
		{ 
			string pkunitid="",res="";
			string[] arrunitid = unitid.Split(',');
			for (int i = 0; i < arrunitid.Length; i++)
			{
				if (arrunitid[i] != "")
				{
					pkunitid = getPKDanWei(arrunitid[i]);
					// res always ends with a comma, so prefixing one makes every entry
					// comma-delimited: with res "B1,B2," and pk "B2", ",B2," is found and B2 is
					// skipped.
					if (pkunitid != "" && ("," + res).IndexOf("," + pkunitid + ",") == -1)
						res += pkunitid + ",";
				}
			}
			return res.Length>0?res.Substring(0,res.Length-1):"";
		}

		private string getPKDanWei(string b00)
		{
			string sql = @" SELECT b.B00 FROM NQGB_B01_NODE_R  a 
inner join NQGB_B01_NODE_R b on a.nodeid=b.nodeid and b.pk=1 WHERE a.B00 = '{0}'
 union 
select b00 from b01 where b00 not in (select b00 from NQGB_B01_NODE_R) and b01.b00 ='{0}' ";
			sql = string.Format(sql,b00.Replace("'", "''"));
			// Appending "" turns a null result into an empty string, which getDanWei then drops.
			return DataSource.ExecuteScalar(sql)+"";
		}
	}
}
