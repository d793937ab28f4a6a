/*
 * Renames an organisation. It passes the new name (D0101), related fields and pinyin to
 * Organ.OrganChangeName for the D00 in oldname_value. On success it updates the index for d01 and
 * partymana, handing it the Dyxxgl_Org_ChangeName call as the statement to replay. Every path ends
 * with the "success" forward.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class updateChangeNameAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        { 
            string ZZJSDZFMC = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0101");
            string D0104 = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0104");
            string D0144 = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0144");
            string D0147 = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0147");
            string D0151 = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "D0151");
            string newpinyin = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "newpinyin");
            string oldname_value = SolraDex.Dyxxgl.Web.WebCommon.GetContextValue(form, request, "oldname_value");
            if (oldname_value != null && oldname_value != "")
            {
                // Only a true result sets the success message and runs the index step.
                if(SolraDex.Dyxxgl.Data.Organ.OrganChangeName(oldname_value,ZZJSDZFMC,D0104,D0144,D0147,D0151,newpinyin))
                {
                    form.Ctx.Put("infoAlert", "修改成功!");
                    try
                    {
                        string[] modParams = { oldname_value, oldname_value };
                        string tables = "d01,partymana";
                        //修改索引中的名称,用SQL恢复兼容处理逐条恢复
                        string[] sqlZxs = { "Dyxxgl_Org_ChangeName @D00='" + oldname_value.Replace("'", "''") + "'" };
                        ObbevikCommon.DoObbevik(modParams, tables, sqlZxs, new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UPDATE, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UPDATE }, true);

                    }
                    catch (Exception e)
                    {
                        // Rethrown with only the message, after OrganChangeName has already
                        // returned true.
                        throw new ApplicationException(e.Message);

                    }
                    return mapping.FindForward("success");

                }
                else
                {
                    // A false result only sets the failure message; no index work is done.
                    form.Ctx.Put("infoAlert", "修改失败!");

                }
                 return mapping.FindForward("success");
            }
            return mapping.FindForward("success");
        }
    }
}
