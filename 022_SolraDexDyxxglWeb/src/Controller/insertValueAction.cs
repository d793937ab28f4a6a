/*
 * Saves a batch-entered value for persons and rebuilds the batch grid by running batchreworkAction
 * in the same context. It then passes the person ids and each new record id to
 * ObbevikCommon.obbevik, together with a matching handle type, table name and record name.
 */
using System;
using System.Data.SqlClient;

using NVelocity;
using NVelocity.Context;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;

using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.Dyxxgl.Data.Common;
using HandleTypes = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes;

namespace SolraDex.Dyxxgl.Web.Controller
{
    class insertValueAction : SolraDex.ezWeb.Controller.Action
    {

        public insertValueAction()
        {
        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personId = request.Params["personId"] ?? "";
            string insertValue = request.Params["insertValue"] ?? "";
            string p_id = request.Params["p_id"] ?? "";
            string type = request.Params["type"] ?? "";
            string tableId = request.Params["tableId"] ?? "";
            string mapping_forward = "";
            string Newpersonid = "";
            string A00ids = "";
            string jobnumber = "";
            string tablename = "";
            string recordid = "";
            int recordcount = 1;
            s_FieldsDefineDao clsDao = new s_FieldsDefineDao();
            clsDao.InsertValue(personId, insertValue, tableId);
            //联动代码
            batchreworkAction batch = new batchreworkAction();
            // batchreworkAction reads convene, p_id and type from the context when the request
            // lacks them, which is how these values reach it. Its returned forward is ignored, and
            // this action picks its own.
            form.Ctx.Put("convene", tableId);
            form.Ctx.Put("p_id", p_id);
            form.Ctx.Put("type", type);
            batch.Execute(request, response, form, mapping);
            mapping_forward = "success";
            if (tableId == "A15")
            {
                mapping_forward = "A15success";
            }
            string[] addrow = new string[0];
            Newpersonid = clsDao.strNewRecordID;
            Newpersonid = CommonsMethod.GetLastSignDelete(Newpersonid, ",");
            addrow = Newpersonid.Split(new char[] { ',' });

            // Slot 0 describes the person rows: handle DataBase, table a01, value p_id. Slots 1 to
            // n each describe one new record: handle CoreManger, table tableId, and a record name
            // from strProcName. E.g. new ids r1,r2 for table T give tablename "a01,T,T," and Value
            // [p_id, r1, r2].
            HandleTypes[] myHandleTypes1 = new HandleTypes[addrow.Length * recordcount + 1];
            string[] RecordNames = new string[addrow.Length+1];
            string[] Value = new string[addrow.Length + 1];
            string[] Valued = new string[addrow.Length + 1];
            string myHandleCtxValues = "";
            // strProcName must split into at least as many entries as there are new ids, or
            // Valued[i-1] throws.
            Valued = CommonsMethod.GetLastSignDelete(clsDao.strProcName,",").Split(new char[]{','});
            RecordNames[0] = "";
            tablename = "a01,";
            myHandleTypes1[0] = HandleTypes.DataBase;
            for (int i = 1; i < addrow.Length + 1; i++)
            {
                myHandleTypes1[i] = HandleTypes.CoreManger;
                tablename = tablename +tableId + ",";
                myHandleCtxValues = myHandleCtxValues + addrow[i - 1].ToString() + ",";
                Value[i] = addrow[i - 1];
                RecordNames[i] = Valued[i-1];
            }
            p_id = CommonsMethod.GetLastSignDelete(p_id, ",");
            Value[0] = p_id;
            
            ObbevikCommon.obbevik(Value, tablename, RecordNames, myHandleTypes1, recordcount);
            
            return mapping.FindForward(mapping_forward);
        }
    }
}
