/*
 * Saves a new order for the people under one organization node: Dmcod lists their ids comma
 * separated, and each id with its zero-based position becomes a statement from
 * A01Dao.updateinpfrq, all sent in one DataSource.ExecuteNonQuery call.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using System.Collections.Generic;
using System.Collections;
/// <summary>
/// 信息采集员排序的上移下移 Action
/// </summary>
/// 

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class MoveUpDownAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = WebCommon.GetContextValue(request, form, "pclass");
            string parentid = WebCommon.GetContextValue(request, form, "ap0101");

            string Dmcod = HttpUtility.UrlDecode(request["Dmcod"]);
            string str = string.Empty;
            // A null or empty Dmcod ends with the error forward before any database read.
            if ((Dmcod ?? "") == "")
            {
                return mapping.FindForward("error"); 
            }

            A01Dao a01Dao = new A01Dao();
            IList objects = a01Dao.GetPersonLstByOrgId(nodeid, parentid);

            String[] idS = Dmcod.Split(',') ;
            ArrayList list = new ArrayList();
            // The order is applied only when the id count equals the count from
            // GetPersonLstByOrgId; otherwise list and str stay empty.
            if (objects.Count > 0 && idS.Length == objects.Count)
            {
                for (int i = 0; i < objects.Count; i++)
                {
                    int index = i ;
                    string id = idS[i] ;
                    list.Add(A01Dao.updateinpfrq(id, index.ToString()));
                }
            }


            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                   
                    // For example three ids give three statements joined by ";" and a newline.
                    str += list[i] + ";\n";
                }
                DataSource.ExecuteNonQuery(str);
                return mapping.FindForward("success");
               
            }
            catch (Exception ex)
            {
                // A failing batch still takes the success forward; only errInfo reports it.
                form.Ctx.Put("errInfo", ex.Message);

                return mapping.FindForward("success");
            }


        }
    }
}
