/*
 * Builds the sortable list of people for a unit. It includes people whose A02_Function unit shares
 * a show_group with the unit in nqgb_b01_node_r, plus people placed directly in the unit when
 * their unit has no node row. The list is limited to people with a BJJA25 row where Bjja2599 is
 * '1' and BJJA2511 is empty, with BJXA0109 = 1, and with a row in the user's person-right query.
 * Rows are sorted by five keys, and the result goes to the view, or to the "moveTo" view with the
 * selected person.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity;
using System.Data.SqlClient;
using System.Data;
using SolraDex.GBXXGL.Web.Controller;

namespace SolraDex.GBXXGL.Web
{
    public class UnitInnerSortNQGBAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string UnitId = WebCommon.GetContextValue(form, request, "UnitID");
            string ForwardType = WebCommon.GetContextValue(form, request, "forwardType");
            string selectPersonId = WebCommon.GetContextValue(form, request, "selectPersonId");
            
            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // Both session entries must exist; ToString on a missing one throws.
            string user_id = HttpContext.Current.Session["USER_ID"].ToString();
            string role_Id = HttpContext.Current.Session["ROLE_ID"].ToString();
            // RightSQL is inserted as the derived table QX and joined on A00, so it must be a
            // complete SELECT that returns an A00 column.
            string RightSQL = UserRight.GetPersonRight();
            //如果字段中有NULL值，无法排序所有，将NULL值改成9999999
            //根据担任领导职务时间进行排序
            string sqlOne = @"select A01.A00
                                ,A01.A0101
                                , (CASE A02_ZaiRenZhiWu WHEN '1' THEN a02_function.a02_a0215_bjxa0202 ELSE  a01_function.a02_a0215_all_mingce end) as A02_A0215
                                , ZB02.Dmcpt,isnull( bjja25.BJJA2517,'9999999999-9999999999-9999999999-9999999999')  as  BJJA2517 
                                ,BJ251.inpfrq  AS [排序1] 
                                ,dbo.GetNQGBOrder(@UnitId,a01.a00) as [排序2]
                                , (case when BJ251.dmcod='300' and (A01_Function.A05_A0501B_Dmcod='0122' or A01_Function.A05_A0501B_Dmcod='QY02')  THEN A01_Function.a01_order ELSE '9999999999-9999999999-9999999999-9999999999' END) AS [排序3]
	                            , (case when isnull(zb09.dmcod,'')='' then 9999 else zb09.inpfrq end) as [排序4]
	                            ,isnull( a01_function.curgradetime,getdate()) AS [排序5]
                        from A01
	                        inner join  (select  * from BJJA25  where	Bjja2599='1' )  bjja25 on bjja25.a00=a01.a00
	                        LEFT JOIN A02_Function ON A01.A00 = A02_Function.A00 and  a02_function.a0201b=@UnitId   
	                        LEFT JOIN ZB02 ON A02_function.A0201B = ZB02.Dmcod 
	                        left join BJ251 on bjja25.BJJA2501 = BJ251.Dmcod
							left join A01_Function on A01_Function.A00 = A01.A00
							left join zb09 on zb09.dmcod = A01_Function.A05_A0501B_Dmcod 
                            INNER JOIN (
	                            select  distinct a01.a00 as col1 from a01  
	                            INNER join a02_function on a01.a00=a02_function.a00 
	                            INNER join nqgb_b01_node_r a on a02_function.a0201b=a.b00 
	                            INNER join nqgb_b01_node_r b on a.show_group=b.show_group  
	                            WHERE  b.b00 = @UnitId   
	                            UNION 
	                            SELECT  distinct a01.a00 as col1 from a01   
	                            INNER join a02_function on a01.a00=a02_function.a00  
	                            LEFT join nqgb_b01_node_r c on c.b00=a02_function.a0201b 
	                            WHERE a02_function.a0201b =@UnitId  and c.recordid is null 
	                            ) t ON t.col1=a01.a00

                            inner JOIN  (" + RightSQL + @") as QX on A01.A00 = QX.A00  WHERE bjja25.BJJA2599=1 and  A01.BJXA0109 = 1  and isnull(bjja25.BJJA2511,'') = ''   order by [排序1] ,[排序2],[排序3],[排序4],[排序5]  ";
            // Sort key 1 is BJ251.inpfrq and key 2 comes from dbo.GetNQGBOrder. Key 3 is a01_order
            // only for BJ251 code '300' with A05 code '0122' or 'QY02'; everyone else gets the
            // all-nines string, so they sort after that group. Key 4 is zb09.inpfrq, or 9999 when
            // there is no zb09 code. Key 5 is curgradetime, or the current date. A02_A0215 shows
            // the unit-specific duty when A02_ZaiRenZhiWu is '1'; otherwise it shows all roster
            // duties.
            SqlDataAdapter command = new SqlDataAdapter(sqlOne, conn);
            // Fill opens and closes the connection itself, so conn is never opened explicitly; a
            // null UnitID is sent as an empty string.
            command.SelectCommand.Parameters.AddWithValue("@UnitId", (object)UnitId ?? "");
            
            DataSet ds = new DataSet();
            command.Fill(ds, "Persons");
            DataTable dt = ds.Tables["Persons"];

            form.Ctx.Put("DT", dt);
            form.Ctx.Put("UnitID", UnitId);
            form.Ctx.Put("labeltypemark", "2");  //标记是否显示拼音

            if (ForwardType == "moveTo")
            {
                form.Ctx.Put("selectPersonId", selectPersonId);
                return mapping.FindForward("moveToSuccess");
            }
            return mapping.FindForward("success");

        }
    }
}
