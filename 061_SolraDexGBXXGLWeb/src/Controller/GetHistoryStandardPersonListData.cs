/*
 * Returns the person rows of one saved history roster to the view as the DataTable "dt". They are
 * ordered by the ZB02 InpFrq of each row's B00 and then by A02_Order. Only persons whose
 * A02_Function row has A0201B equal to the requested B00 are kept, and rows with a non-empty
 * mctype are skipped.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using NVelocity.Context;
using System.Data;

using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    class GetHistoryStandardPersonListData : SolraDex.ezWeb.Controller.Action
    {
        public GetHistoryStandardPersonListData()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListData_Standard Data_Standard = new BAP_PersonListData_Standard();


            //获取名册记录ID
            string ListRecordID = request["RecordID"] == null ? "" : request["RecordID"];

            //获取当前单位
            string unit = request["B00"] == null ? "" : request["B00"];

            // Because the A0201B test is in WHERE, the LEFT JOIN to A02_Function behaves like an
            // inner join: persons with no A02_Function row for this unit are dropped. DISTINCT
            // merges rows the joins repeat, but rows that differ in any selected column stay
            // separate. Both request values are escaped by doubling single quotes.
            string strSql = @"SELECT DISTINCT
                                BAP_PersonListData_Standard_History.B00 ,
                                dbo.BAP_PersonListData_Standard_History.A00 ,
                                af_A0101 ,
                                A02_A0215_All_MingCe ,
                                A0107 ,
                                A0111B ,
                                BJJA08_BJJA0812_BJJA0830 ,
                                BJJA08_BJJA0806_BJJA0809 ,
                                A06_A0601 ,
                                A01_A0144_2 ,
                                A0134 ,
                                dbo.BAP_PersonListData_Standard_History.A02_A0243_A0253 ,
                                RenXianZhiJiShiJian ,
                                dbo.BAP_PersonListData_Standard_History.UnitMemo ,
                                InpFrq ,
                                A02_Order
                        FROM    dbo.BAP_PersonListData_Standard_History
                                LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListData_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.PersonRecordID
                                LEFT JOIN dbo.ZB02 ON B00 = DmCod
                                LEFT JOIN dbo.A02_Function ON dbo.A02_Function.A00 = dbo.BAP_PersonListData_Standard_History.A00
                        WHERE   ListRecordID = '"+ListRecordID.Replace("'", "''")+ "' and isnull(BAP_PersonListData_Standard_History.mctype,'')='' AND dbo.A02_Function.A0201B = '" + unit.Replace("'", "''") + "'ORDER BY zb02.InpFrq ,dbo.A02_Function.A02_Order";


            // ZB02 is joined on B00 = DmCod only to supply InpFrq for ordering; a B00 with no ZB02
            // row gets a null InpFrq, which SQL Server sorts first in ascending order.
            DataTable Dt = DataSource.ExecuteQuery(strSql);

            form.Ctx.Put("dt", Dt);
            return mapping.FindForward("success");
        }
    }
}
