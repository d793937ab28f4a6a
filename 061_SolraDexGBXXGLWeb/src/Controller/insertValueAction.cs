/*
 * Handles a batch insert. s_FieldsDefineDao.InsertValue adds the value for the given persons to
 * the subset named by tableId, then batchreworkAction runs on the same form to refill the page
 * data. After that, an operation log is written through ObbevikCommon.obbevik, and a security log
 * records the affected persons' name, unit and job, and birth date through CommonLog. The forward
 * is "A15success" for subset A15 and "success" otherwise.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;
using SolraDex.DBLog.Web;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web.Controller
{
    class insertValueAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// One CommonLog instance is shared by every request, because the field is static.
        /// </summary>
        private static CommonLog logger = new CommonLog();
        public insertValueAction() { }
        public override ActionForward Execute(
           System.Web.HttpRequest request,
           System.Web.HttpResponse response,
           ActionForm form,
           ActionMapping mapping)
        {
            string personId = request.Params["personId"] == null ? "" : request.Params["personId"].ToString();
            string insertValue = request.Params["insertValue"] == null ? "" : request.Params["insertValue"].ToString();
            string p_id = request.Params["p_id"] == null ? "" : request.Params["p_id"].ToString();
            string type = request.Params["type"] == null ? "" : request.Params["type"].ToString();
            string convene = request.Params["tableId"] == null ? "" : request.Params["tableId"].ToString();

            string forward = "";
            string strTablename = ""; // 操作日志的表名
            string strCheckValue = "";
            string strID = "";
            string wh = "";
            int recordCount = 1;

            s_FieldsDefineDao tt = new s_FieldsDefineDao();
            tt.InsertValue(personId, insertValue, convene);

            // convene, p_id and type are placed in the context before batchreworkAction runs on
            // the same form and mapping; the forward it returns is ignored.
            batchreworkAction queryById = new batchreworkAction();
            form.Ctx.Put("convene", convene);
            form.Ctx.Put("p_id", p_id);
            form.Ctx.Put("type", type);

            queryById.Execute(request, response, form, mapping);

            if (convene == "A15")
            {
                forward = "A15success";
            }
            else
            {
                forward = "success";
            }

            // strNewRecordID is a comma list of the inserted IDs; after GetLastSignDelete it is
            // split into results.
            string[] results = new string[0];
            strID = tt.strNewRecordID;
            strID = CommonsMethod.GetLastSignDelete(strID, ",");
            results = strID.Split(new char[] { ',' });
            // The log arrays reserve slot 0 for the person row and slots 1..n for the n new
            // records. For example, two new IDs give types [修改, 新增, 新增] and new values [p_id, id1,
            // id2].
            SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] strTypes = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[results.Length * recordCount + 1];
            string[] strOldValues = new string[results.Length + 1];
            string[] strNewValues = new string[results.Length + 1];
            string[] strTablenames = new string[results.Length + 1];


            // strTablenames is replaced by the DAO's strProcName list, whose entries fill
            // strOldValues at positions 1..n, so that list needs at least as many entries as
            // results.
            strTablenames = CommonsMethod.GetLastSignDelete(tt.strProcName, ",").Split(new char[] { ',' });

            string strCheckValue2 = "";
            strOldValues.SetValue("", 0);
            strTablename = "a01,";
            strTablename += convene + ",";
            strTypes[0] = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.修改;
            for (int k = 1; k < results.Length + 1; k++)
            {
                strTypes[k] = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.新增;
                strCheckValue += results[k - 1].ToString() + ",";
                strNewValues.SetValue(results[k - 1], k);
                strOldValues.SetValue(strTablenames[k - 1], k);
            }
            // Slot 0 of the new values receives p_id after GetLastSignDelete, with personId reused
            // to hold it.
            personId = CommonsMethod.GetLastSignDelete(p_id, ",");
            strNewValues.SetValue(personId, 0);
            ObbevikCommon.obbevik(strNewValues, strTablename, strOldValues, strTypes, recordCount, "批量增加:" + strTablename);

            #region 日志数据查询
            string sql = @"
                                            SELECT A01.A00,A01.A0101 AS '姓名',A01_function.A02_A0215_All AS '单位及职务',CONVERT(varchar(100),A0107,23) AS '出生日期' FROM A01
                                            INNER JOIN A01_function ON A01_function.A00 = A01.A00
                                            WHERE A01.A00 IN ({0})
                                            ";
            // Each person ID is quoted, with single quotes doubled, for the IN list; for example,
            // p_id "a,b" becomes 'a','b'.
            string ids = "'" + p_id.Replace("'", "''").Replace(",", "','") + "'";
            string sql_security = string.Format(sql, ids);
            DataSet ds_security = null;
            #region 查询数据
            // Failures in this lookup and in the security log are swallowed, so the result page is
            // still returned; a failed query passes null to logger.Security.
            try
            {
                ds_security = DataSource.ExecuteDataset(sql_security);
            }
            catch (Exception ex)
            {
            }
            #endregion
            #region 记录日志
            try
            {
                logger.Security("/gbxxgl/piliangweihu/insertValueAction.do", ds_security);
            }
            catch (Exception ex) { }
            #endregion
            #endregion
            return mapping.FindForward(forward);
        }
    }
}
