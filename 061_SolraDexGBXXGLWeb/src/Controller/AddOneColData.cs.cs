/*
 * Handles a request to add one column to a self-defined person table. It reads the column code, a
 * comma-separated person id list and an extra params string from the request, with missing values
 * read as empty. It hands them to BAP_PersonListName_SelfDefining to fetch that one column, and
 * stores the returned table in the form context as "dt".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
namespace SolraDex.GBXXGL.Web.Controller
{
    class AddOneColData : SolraDex.ezWeb.Controller.Action
    {

        public AddOneColData() { }

        /**
        * 添加自定义人员表单里的一列数据
         * Col 人员信息指标
         * A00 人员id可以为多个
        */

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListName_SelfDefining bpl_sd = new BAP_PersonListName_SelfDefining();

            string strCol = request["Col"] == null ? "" : request["Col"];

            //按单位获取人员时的参数，"A00":null,"B00":""code,
            string strA00 = request["A00"] == null ? "" : request["A00"];
            // A trailing comma is dropped, so "id1,id2," becomes "id1,id2" and the list does not
            // end in an empty entry.
            strA00 = strA00.TrimEnd(',');

            // ！！！ 临时加急功能
            string strParams = request["params"] == null ? "" : request["params"];

            DataTable dtResult = bpl_sd.GetOneColPersonDataByOneColAndA00(strCol, strA00, strParams);



            form.Ctx.Put("dt", dtResult);


            return mapping.FindForward("success");
        }
    }
}
