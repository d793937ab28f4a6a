/*
 * Loads an organisation's parent and level-code details for an edit page and stores them in
 * form.Ctx. It reads organid from the request and checks whether that organisation's partymana row
 * has a dmlevcod. It then reads the parent's id and name and splits the organisation's own
 * dmlevcod into a leading part and a trailing part. Any exception, including an empty result,
 * leads to the "error" forward; otherwise the result is "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class ModOrganCodeAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                // A missing organid becomes the empty string, so the Replace below never sees
                // null. Single quotes are doubled before the value is placed inside the SQL
                // literal.
                string organid = request["organid"]==null?"":request["organid"];
                string organidSql = organid.Replace("'", "''");
                string senconddata = "select distinct partymana.dmlevcod as 原单位编码 from partymana where dmcod = '" + organidSql + "'";
                System.Data.DataTable sendata = DataSource.ExecuteQuery(senconddata);
                // If no partymana row matches, Rows[0] throws and the catch returns the "error"
                // forward.
                string was = sendata.Rows[0].ItemArray[0].ToString();
                if (was != "")
                {
                    // With a non-empty level code, the last three characters of the organisation's
                    // own dmlevcod (alias z) are split from the rest. For "001002003", column 3
                    // holds "001002" and column 4 holds "003". Column 2, the parent's full code,
                    // is selected but not read.
                    senconddata = "select distinct partymana.dmcod as原隶属组织id,partymana.dmcpt as 原隶属组织, partymana.dmlevcod as 原组织编码全, substring(z.dmlevcod,1,len(z.dmlevcod)-3) as 原组织编码前,substring(z.dmlevcod,len(z.dmlevcod)-2,len(z.dmlevcod)) as 原组织编码后 from d01 left join partymana on d01.d0127 = partymana.dmcod left join partymana z on z.dmcod = d01.d00 where d01.d00 = '" + organidSql + "'";
                    sendata = DataSource.ExecuteQuery(senconddata);
                    string oldOrganid = sendata.Rows[0].ItemArray[0].ToString();
                    string oldOrgan = sendata.Rows[0].ItemArray[1].ToString();
                    string oldOrganCodeforward = sendata.Rows[0].ItemArray[3].ToString();
                    string oldOrganCodeback = sendata.Rows[0].ItemArray[4].ToString();
                    form.Ctx.Put("organid", organid);
                    form.Ctx.Put("oldOrganid", oldOrganid);
                    form.Ctx.Put("oldOrgan", oldOrgan);
                    form.Ctx.Put("oldOrganCodeforward", oldOrganCodeforward);
                    form.Ctx.Put("oldOrganCodeback", oldOrganCodeback);
                }
                else
                {
                    // z is the same partymana row whose dmlevcod was found empty above. Here the
                    // leading part is the whole code and the trailing part starts at position len,
                    // so both come out empty or null.
                    senconddata = "select distinct partymana.dmcod as原隶属组织id,partymana.dmcpt as 原隶属组织, partymana.dmlevcod as 原组织编码全, substring(z.dmlevcod,1,len(z.dmlevcod)) as 原组织编码前,substring(z.dmlevcod,len(z.dmlevcod),len(z.dmlevcod)) as 原组织编码后 from d01 left join partymana on d01.d0127 = partymana.dmcod left join partymana z on z.dmcod = d01.d00 where d01.d00 = '" + organidSql + "'";
                    sendata = DataSource.ExecuteQuery(senconddata);
                    string oldOrganid = sendata.Rows[0].ItemArray[0].ToString();
                    string oldOrgan = sendata.Rows[0].ItemArray[1].ToString();
                    string oldOrganCodeforward = sendata.Rows[0].ItemArray[3].ToString();
                    string oldOrganCodeback = sendata.Rows[0].ItemArray[4].ToString();
                    form.Ctx.Put("organid", organid);
                    form.Ctx.Put("oldOrganid", oldOrganid);
                    form.Ctx.Put("oldOrgan", oldOrgan);
                    form.Ctx.Put("oldOrganCodeforward", oldOrganCodeforward);
                    form.Ctx.Put("oldOrganCodeback", oldOrganCodeback);

                }
               
                
            }
            catch (Exception)
            {
                // Every failure ends here, and nothing is put into the context on this path.
                return mapping.FindForward("error");
            }
            return mapping.FindForward("success");

        } 
       

    }
}
