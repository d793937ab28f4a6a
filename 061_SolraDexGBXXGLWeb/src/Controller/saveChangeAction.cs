/*
 * Saves a batch field change. BatchUpdater writes the new value into field codeId of subset
 * tableId for all listed persons, using the code value when a code group is given and the plain
 * text otherwise. batchstep4 then runs on the same form to rebuild the page data. Finally an
 * operation log is written via ObbevikCommon.obbevik, and ThreadWork is started for the persons.
 */
using System;
using System.Runtime;

using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.DBLog.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    class saveChangeAction : SolraDex.ezWeb.Controller.Action
    {
        public saveChangeAction() { }
        public override ActionForward Execute(System.Web.HttpRequest request,
                                            System.Web.HttpResponse response,
                                    ActionForm form,
                                    ActionMapping mapping)
        {
            // All these parameters are required: Params returns null for a missing key, and
            // calling ToString on it throws.
            string tableId = request.Params["tableId"].ToString();
            string codeId = request.Params["codeId"].ToString();
            string dmgrp = request.Params["dmgrp"].ToString();
            string personId = request.Params["personId"].ToString();
            string checkId = request.Params["checkId"].ToString();
            string changeValue = request.Params["changeValue"].ToString();
            string changeValueCode = request.Params["changeValueCode"].ToString();
            string tempId = request.Params["tempId"].ToString();
            string value = "";
            string p_id = request.Params["p_id"].ToString();
            string type = request.Params["type"].ToString();
            //创建批量字段定义类
            s_FieldsDefineDao fileDao = new s_FieldsDefineDao();
            //得到维护人用户的节点ID
            string backId = UserRight.GetNodeId();

            personId = CommonsMethod.GetLastSignDelete(personId, ",");
            string[] persons = personId.Split(new char[] { ',' });
            string strTablename = "";
            int recordCount = 1;
            string[] strOldValues = new string[recordCount + 1];
            string[] strNewValues = new string[2];
            SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] strTypes = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[recordCount + 1];
            
            // checkId is passed to BatchUpdater as value only when tempId is "true"; otherwise
            // value stays empty.
            if (tempId == "true")
            {
                value = checkId;
            }

            // dmgrp decides which value is stored: changeValueCode for a coded field, changeValue
            // otherwise. Both branches put value into slot 1 of the new values, or personId when
            // value is empty.
            if (dmgrp != "")
            {
                fileDao.BatchUpdater(personId, tableId, codeId, changeValueCode, value, backId);

                if (value != "")
                {
                    value = CommonsMethod.GetLastSignDelete(value, ",");
                    strNewValues.SetValue(value, 1);
                }
                else
                {
                    strNewValues.SetValue(personId, 1);
                }
            }
            else
            {
                fileDao.BatchUpdater(personId, tableId, codeId, changeValue, value, backId);

                if (value != "")
                {
                    value = CommonsMethod.GetLastSignDelete(value, ",");
                    strNewValues.SetValue(value, 1);
                }
                else
                {
                    strNewValues.SetValue(personId, 1);
                }
            }

            batchstep4 step4stay = new batchstep4();
            form.Ctx.Put("convene", tableId);
            form.Ctx.Put("p_id", p_id);
            form.Ctx.Put("type", type);

          
            step4stay.Execute(request, response, form, mapping);

            // Reset after batchstep4 runs, so the view always receives an empty arrNoRName.
            form.Ctx.Put("arrNoRName", new string[0]);
            // The log has two entries, both of type 修改: slot 0 for p_id on a01 and slot 1 for the
            // changed subset. strOldValues comes from the DAO's strProcName list.
            strOldValues = CommonsMethod.GetLastSignDelete(fileDao.strProcName, ",").Split(new char[] { ',' });
            strTablename = "a01," + tableId;
            strTypes[0] = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.修改;
            strTypes[1] = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.修改;
            strNewValues.SetValue(p_id, 0);
            ObbevikCommon.obbevik(strNewValues, strTablename, strOldValues, strTypes, recordCount + 1, "批量维护保存更改:" + strTablename);

            // ThreadWork runs after logging, with the trimmed person list.
            ThreadWork threadWork = new ThreadWork(personId);
            threadWork.runwork();

            return mapping.FindForward("success");
        }
    }
}
