/*
 * Looks up the units attached to one organisation and puts them in the view context as "Units".
 * The organisation and node ids come from the request, or from the context when the request lacks
 * them. If either id is still empty, "Units" is set to null and the action forwards to "success"
 * without running a query. Otherwise one SQL query builds a DataTable, and any exception from the
 * query is turned into the "error" forward.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using NVelocity;
using System.Data;


namespace SolraDex.Dyxxgl.Web.Unit
{
    /// <summary>
    /// 根据组织ID显示其所属单位信息。
    /// </summary>
    public class ShowUnitByOrganIDAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Declared outside the try block, so the query text is still in scope inside the
            // catch.
            string sql = "";
            try
            {
                DataTable dt;
                // 参数接收与处理
                string strOrganID = request["organid"] == null ? "" : request["organid"];
                string strNodeID = request["nodeid"] == null ? "" : request["nodeid"];
                if (strOrganID == "")
                {
                    // Appending "" turns a null context value into an empty string, so the
                    // emptiness test below still applies.
                    strOrganID = form.Ctx.Get("organid") + "";
                }
                if (strNodeID == "")
                {
                    strNodeID = form.Ctx.Get("nodeid") + "";
                }
                // Both ids must be present; a missing one gives a null "Units" rather than an
                // error.
                if (strOrganID == "" || strNodeID == "")
                {
                    form.Ctx.Put("Units", null);
                    return mapping.FindForward("success");
                }

                // 数据
                sql =
"select B01.B00 as B01_B00, B01.B0101 as B01_B0101,B01.B0104 as B01_B0104,ZB02_B0144B.Dmcod as B01_B0144B_Hidden,ZB02_B0144B.Dmcpt as B01_B0144B," +
"ZB87.Dmcod as B01_B0124_Hidden,ZB87.Dmcpt as B01_B0124," +
"ZB04.Dmcod as B01_B0131_Hidden,ZB04.Dmcpt as B01_B0131,GBT4754.Dmcod as B01_B0134_Hidden,GBT4754.Dmcpt as B01_B0134," +
"ZB03.Dmcod as B01_B0127_Hidden,ZB03.Dmcpt as B01_B0127,ZB01.Dmcod as B01_B0117_Hidden,ZB01.Dmcpt as B01_B0117, " +
"ZB015.Dmcod as B01_B01036_Hidden,ZB015.Dmcpt as B01_B01036, B01.B0137 as B01_B0137, B01.B0161 as B01_B0161, B01.B0191 as B01_B0191," +
"zb90_D1660.dmcod B01_D1660_Hidden, zb90_D1660.dmcpt B01_D1660,B01.B0194 as B01_B0194," +
"ZB88.Dmcod as B99_B9901_Hidden,ZB88.Dmcpt as B99_B9901,ZB89.Dmcod as B99_B9904_Hidden,ZB89.Dmcpt as B99_B9904," +
"ZB90.Dmcod as B99_B9907_Hidden,ZB90.Dmcpt as B99_B9907,ZB91.Dmcod as B99_B9911_Hidden,ZB91.Dmcpt as B99_B9911,BJ087.Dmcod as B99_B9914_Hidden,BJ087.Dmcpt as B99_B9914,KZ22.Dmcod as B99_B9917_Hidden,KZ22.Dmcpt as B99_B9917," +
"B99.B9921 as B99_B9921,B99.B9924 as B99_B9924, B99.B9931 as B99_B9931,B99.B9934 as B99_B9934,B04.B0407 B04_B0407,B04.B0404 B04_B0404, " +
"B99.B9927 as B99_B9927,B99.B9936 as B99_B9936,B99.B9937 as B99_B9937,B99.B9938 as B99_B9938," +
"ZB02.dmlevcod as dmlevcod,substring(ZB02.dmlevcod,1,case when len(ZB02.dmlevcod)-3>0 then len(ZB02.dmlevcod)-3 else 0 end) as parentDmLevcod,substring(ZB02.dmlevcod,len(ZB02.dmlevcod)-2,case when len(ZB02.dmlevcod)>0 then len(ZB02.dmlevcod) else 0 end) as last3DmLevcod " +
"from B01" +
" inner join ZB02 on B01.B00=ZB02.Dmcod" +
" inner join D01_B01_R as DBR on B01.B00 = DBR.B00" +
" inner join B01_Node_R as BNR on B01.B00 = BNR.B00 and BNR.pk=1" +
" inner join D01 on DBR.D00 = D01.D00" +
" inner join PartyMana on DBR.D00 = PartyMana.Dmcod" +
" left join ZB02 as ZB02_B0144B on B01.B0144B = ZB02_B0144B.Dmcod" +
" left join ZB015 on B01.B01036 = ZB015.Dmcod" +
" left join ZB87 on B01.B0124 = ZB87.Dmcod" +
" left join ZB04 on B01.B0131 = ZB04.Dmcod" +
" left join B04 on B01.B00 = B04.B00 and B04.B0499 =1" +
" left join GBT4754 on B01.B0134 = GBT4754.Dmcod" +
" left join ZB03 on B01.B0127 = ZB03.Dmcod" +
" left join zb01 on B01.B0117 = ZB01.Dmcod" +
" left join B99 on B01.B00= B99.B00" +
" left join ZB88 on B99.B9901 = ZB88.Dmcod" +
" left join ZB89 on B99.B9904 = ZB89.Dmcod" +
" left join ZB90 on B99.B9907 = ZB90.Dmcod" +
" left join ZB90 zb90_D1660 on B01.D1660 = zb90_D1660.Dmcod" +
" left join ZB91 on B99.B9911 = ZB91.Dmcod" +
" left join BJ087 on B99.B9914 = BJ087.Dmcod" +
" left join KZ22 on B99.B9917 = KZ22.Dmcod" +
" where DBR.D00='" + strOrganID.Replace("'", "''") + "'";

                // Inner joins keep a unit only if it has matching ZB02, D01_B01_R, B01_Node_R
                // (pk=1), D01 and PartyMana rows. Left joins add code lookups as Dmcod "_Hidden"
                // and Dmcpt display pairs, which are null when nothing matches. parentDmLevcod
                // drops the last three characters of dmlevcod and last3DmLevcod keeps them, so
                // "001002003" gives "001002" and "003". The organisation id has its single quotes
                // doubled before it goes into the literal.
                dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);

                // The table may have zero rows. The view gets it unchanged.
                form.Ctx.Put("Units", dt);
                return mapping.FindForward("success");
            }
            catch (Exception)
            {
                // Exception details are discarded; only the forward name changes.
                return mapping.FindForward("error");
            }
        }
    }
}
