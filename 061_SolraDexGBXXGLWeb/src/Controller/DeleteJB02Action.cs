/*
 * Deletes one or more JB02 records of the current node named by bap_sys_id, which may hold a
 * comma-separated list. Each code is first checked with B01_JB02_RDAO.CheckDmcod, and a result of
 * "1" skips it. A record whose Attribute is 0 is kept. The outcome reaches the view through the
 * "temp" context entry. The deleted codes are joined with commas and passed once to
 * ObbevikCommon.DoObbevik with a DELET handle type.
 */
using System;

using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;
using JalviRex = SolraDex.DXA.Adapter.JalviRex;


namespace SolraDex.GBXXGL.Web.Controller
{
    public class DeleteJB02Action : SolraDex.ezWeb.Controller.Action
    {
        public DeleteJB02Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string strId = request["bap_sys_id"];
            if ((strId ?? "") == "")
                return mapping.FindForward("error");

            JB02DAO doJB02DAO = new JB02DAO();
            B01_JB02_RDAO b01_jb02_rDao = new B01_JB02_RDAO();
            JB02 jb = null;
            string llMg = "";
            string deleted = "";

            string strNodeId = UserRight.GetNodeId();

            // IndexOf > 0 needs a comma after the first character; a value starting with a comma
            // takes the single-code branch. The list itself is read again from request.Form rather
            // than from strId.
            if (strId.IndexOf(",") > 0)
            {
                string[] strValues = request.Form["bap_sys_id"].ToString().Split(',');
                for (int i = 0; i < strValues.Length; i++)
                {
                   llMg =  b01_jb02_rDao.CheckDmcod(strValues[i], strNodeId);
                    // Codes that CheckDmcod reports as "1" are skipped, and temp records that
                    // result.
                    if (llMg == "1")
                    {
                        form.Ctx.Put("temp", llMg);
                        continue;
                    }
                    
                    jb = doJB02DAO.GetJB02(strValues[i], strNodeId);
                    // Records with Attribute 0 are kept, and temp is set to the char '2' instead
                    // of a string.
                    if (jb.Attribute != 0)
                    {
                        doJB02DAO.Delete(strValues[i], strNodeId);
                        // Deleted codes accumulate as "a,b"; DoObbevik receives the whole string
                        // as a single array element.
                        deleted += (deleted == "" ? "" : ",") + strValues[i];
                    }
                    else
                        form.Ctx.Put("temp",'2');
                }
            }
            else
            {
                llMg = b01_jb02_rDao.CheckDmcod(strId,strNodeId);
                if (llMg == "1")
                {
                    form.Ctx.Put("temp",llMg );
                    
                }
                else
                {
                   
                    jb = doJB02DAO.GetJB02(strId, strNodeId);
                    if (jb.Attribute != 0)
                    {
                        doJB02DAO.Delete(strId, strNodeId);
                        deleted = strId;
                    }
                    else
                        form.Ctx.Put("temp",'2');

                }
            
            }
            // temp is finally overwritten with llMg unless the last check returned "1" or the last
            // record had Attribute 0. E.g. a list whose last code is deletable ends with that
            // code's CheckDmcod result, even if an earlier code was skipped.
            if (llMg != "1" && (jb == null || jb.Attribute != 0))
                form.Ctx.Put("temp",llMg );
            
            // DoObbevik runs only when at least one code was deleted.
            if (deleted != "")
            try
            {
                string[] str = { deleted.Replace("'", "") };
                string TableNames = "JB02";
                JalviRex.EnumCommon.HandleTypes[] types = { JalviRex.EnumCommon.HandleTypes.DELET };
                ObbevikCommon.DoObbevik(str, TableNames, null, types, "删除归口:" + TableNames);
            }
            catch (Exception ex)
            {
                return mapping.FindForward("success");
            }

            
            return mapping.FindForward("success");
        }
    }
}
