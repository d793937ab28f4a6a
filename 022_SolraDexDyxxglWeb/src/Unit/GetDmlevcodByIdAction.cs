/*
 * Suggests the next child code for a unit. It reads the unit's dmlevcod, finds the existing
 * children, whose codes are that code followed by three digits, and puts the highest three-digit
 * suffix plus one, zero-padded, into the context as autoLast3. If the unit is not found, neither
 * value is put.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;

namespace SolraDex.Dyxxgl.Web.Unit
{
    class GetDmlevcodByIdAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string dmcod = request["unitid"]==null?"":request["unitid"];
            string sql = "select dmlevcod from zb02 where dmcod='" + dmcod.Replace("'", "''") + "'";
            System.Data.DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                string dmLevcod = dt.Rows[0].ItemArray[0].ToString();
                form.Ctx.Put("dmLevcod", dmLevcod);
                // Children are rows whose code starts with the parent's code and is exactly three
                // characters longer. For example, parent "001002" matches "001002005".
                sql = "select dmlevcod from zb02 where dmlevcod like '" + dmLevcod.Replace("'", "''") + "%' and len(dmlevcod)=" + (dmLevcod.Length + 3);
                dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    int maxCodOfLast3 = 0;
                    string strDmlevcodOfLast3 = "";
                    try
                    {
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            strDmlevcodOfLast3 = dt.Rows[j].ItemArray[0].ToString();
                            // A suffix that is not a number throws, and the catch then sets
                            // autoLast3 to an empty string.
                            int codOfLast3 = Int16.Parse(strDmlevcodOfLast3.Substring(strDmlevcodOfLast3.Length - 3, 3));
                            // Uses greater-or-equal, so the largest suffix found so far is kept.
                            if (!(codOfLast3 < maxCodOfLast3))
                            {
                                maxCodOfLast3 = codOfLast3;
                            }
                        }	
						string strAutoLast3="";
						// Pads to three digits. For example, a maximum of 7 gives "008" and a
						// maximum of 41 gives "042". A maximum of 999 gives 1000, which matches no
						// branch and leaves an empty string.
						if ((maxCodOfLast3+1).ToString().Length==1){
							strAutoLast3="00"+(maxCodOfLast3+1).ToString();
						}else if((maxCodOfLast3+1).ToString().Length==2){
							strAutoLast3="0"+(maxCodOfLast3+1).ToString();
						}else if((maxCodOfLast3+1).ToString().Length==3){
							strAutoLast3=(maxCodOfLast3+1).ToString();
						}
                        form.Ctx.Put("autoLast3", strAutoLast3);
                    }
                    catch (Exception ex)
                    {
                        form.Ctx.Put("autoLast3", "");
                    }
                }
                else
                {
                    // With no children yet, numbering starts at "001".
                    form.Ctx.Put("autoLast3", "001");
                }
            }
            return mapping.FindForward("success");
        }
    }
}
