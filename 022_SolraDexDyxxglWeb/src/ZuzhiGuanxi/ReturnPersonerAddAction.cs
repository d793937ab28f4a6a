/*
 * Moves persons back by calling ZuzhiGuanxiData.MoveBack for each id in urlparms, then alerts the
 * non-empty messages those calls returned.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class ReturnPersonerAddAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string urlparms = request["urlparms"];
   
            if (urlparms != null && urlparms != "")
            {
                // Segments are colon-separated and each starts with key=value. Only the text after
                // the first '=' of the first comma part is used as the id, so "A00=x,n=y" gives x.
                string[] str = urlparms.Split(':');
           
                string str_return = "";
                string strs = "";
                for (int i = 0; i < str.Length; i++)
                {
                    string[] temp = str[i].Split(',');
                    string strA00 = temp[0].Split('=')[1];
                    try
                    {
                            strs = ZuzhiGuanxiData.MoveBack(strA00);
                            if (strs != "" && strs != null)
                            {
                                str_return = str_return + strs + ",";
                            }
                    }
                    catch (Exception ex)
                    {
                        // Any exception stops the loop and forwards to "first"; ids processed
                        // before it stay moved.
                        return mapping.FindForward("first");
                    }
                }
                // The trailing comma is dropped so the alert lists messages as "m1,m2".
                if (str_return.EndsWith(","))
                {
                    str_return = str_return.Substring(0, str_return.Length - 1);
                }
                if (str_return != "")
                {
                    response.Write("<script>alert('如下人员调出出错：" + str_return + "')</script>");
                }
                return mapping.FindForward("success");
            }
            else
            {
              return mapping.FindForward("success");
            }
        }

    }
}
