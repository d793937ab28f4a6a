/*
 * Returns an organisation's level code and suggests the next free three-digit suffix for a new
 * child. Children are the partymana codes that start with the parent code and are exactly three
 * characters longer. The highest numeric suffix among them, plus one and zero-padded, becomes
 * autoLast3. An unknown organid puts neither value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class GetDmlevcodByIdAction : Action
    {
        /// <summary>
        /// dyxxgl/organ/AjaxGetDmlevcodById.do  根据组织ID获取组织编码
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string str = request["organid"] ?? "";
            string str1 = "select dmlevcod from partymana where dmcod='" + str.Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(str1);
            if (dt.Rows.Count > 0)
            {
                string dmLevcod = dt.Rows[0].ItemArray[0].ToString();
                form.Ctx.Put("dmLevcod", dmLevcod);
                // For parent "001002" this matches codes of length 9 such as "001002001" and
                // "001002005".
                str1 = "select dmlevcod from partymana where dmlevcod like '"+ dmLevcod.Replace("'", "''") + "%' and len(dmlevcod)=" + (dmLevcod.Length + 3);
                dt = DataSource.ExecuteQuery(str1);

                if (dt.Rows.Count > 0)
                {
                    int lastcod = 0;
                    string codestr = "";
                    try
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            codestr = dt.Rows[i].ItemArray[0].ToString();
                            // The last three characters are parsed as a number. A non-numeric
                            // suffix throws, and autoLast3 becomes the empty string in the catch.
                            int curcod = Int16.Parse(codestr.Substring(codestr.Length - 3, 3));
                            if (curcod >= lastcod)
                            {
                                lastcod = curcod;
                            }
                        }
                        string lastdmcod = "";
                        // The next number is padded to three digits. With suffixes 001 and 005 the
                        // maximum is 5, giving "006". If the maximum is 999, 1000 has four digits,
                        // no branch matches, and autoLast3 is the empty string.
                        if ((lastcod + 1).ToString().Length == 1)
                        {
                            lastdmcod = "00" + (lastcod + 1).ToString();
                        }
                        else if ((lastcod + 1).ToString().Length == 2)
                        {
                            lastdmcod = "0" + (lastcod + 1).ToString();
                        }
                        else if ((lastcod + 1).ToString().Length == 3)
                        {
                            lastdmcod = (lastcod + 1).ToString();
                        }
                        form.Ctx.Put("autoLast3", lastdmcod);
                    }
                    catch (Exception ex)
                    {
                        form.Ctx.Put("autoLast3", "");
                    }

                }
                else
                {
                    // With no children yet, numbering starts at "001".
                    form.Ctx.Put("autoLast3","001");
                }

            }
            return mapping.FindForward("success");
        }
    }
}
