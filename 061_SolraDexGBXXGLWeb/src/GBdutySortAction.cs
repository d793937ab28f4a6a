/*
 * Loads one person's duty rows from A02, or from BJJA60 when type is non-empty, and rewrites their
 * sort column as 0, 1, 2… in the order the query returned them. It then reads the person's name, a
 * template-right flag and two lists of the person's current duties. All of these go into the view
 * context, and the request is forwarded to "success" or "CWDutySort" depending on type.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using System.Data;
using NVelocity;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web
{
    public class GBdutySortAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // ToString throws when PersonID is absent, so the null check below only matters if
            // UrlDecode itself returns null.
            string PersonId = HttpUtility.UrlDecode(request["PersonID"].ToString());
            string sqlPersonId = PersonId == null ? null : PersonId.Replace("'", "''");
            string type = "";
            // Only the empty string selects the A02 branch; any other value, whatever it is,
            // selects BJJA60.
            if (request["type"] != null)
                type = request["type"];
            else
                type = "";
            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);

            // The loop below reads the record id by column position: index 6 in the A02 query and
            // index 2 in the BJJA60 query. Reordering the select lists would break the updates.
            string sql = "";
            //机构与职务
            if (type == "")
                sql = "select isnull(ZB08.DmCpt,'') + isnull(A02.A0215A,'')+isnull(A02.A0217,'') ,isnull(ZB02.Dmcpt,'')+isnull(BJXA0201C,''),A02.BJXA0204,A02.BJXA0202, A02.A0223,A02.A00 ,A02.RecordId,ZB02.Dmcod,A01.A0101   from A02 LEFT OUTER JOIN ZB08 ON A02.A0215B = ZB08.Dmcod  left outer join ZB02 on A02.A0201B=ZB02.Dmcod  left join A01 on A01.A00 = A02.A00  where A02.A00=@PersonId and A02.a0255<>0 order by A02.A0223";
            //党委委员发到关键职务
            else
                sql = " SELECT ISNULL(BJ077.DmCpt, '') + ISNULL(BJJA60.bjja6001C, '') AS 机构名称, ISNULL(ZB08.DmCpt, '') + ISNULL(BJJA60.bjja6003C, '') AS 职务名称,BJJA60.RecordId as RecordId FROM BJJA60 LEFT OUTER JOIN BJ077 ON BJJA60.bjja6001B = BJ077.DmCod left outer JOIN  ZB08 ON BJJA60.bjja6003B = ZB08.Dmcod  WHERE (BJJA60.A00 = @PersonId) and BJJA60.BJJA6004='1' ORDER BY BJJA6007 ";

            SqlDataAdapter command = new SqlDataAdapter(sql, conn);
            // A null id is sent as an empty string rather than as a missing parameter.
            command.SelectCommand.Parameters.AddWithValue("@PersonId", (object)PersonId ?? "");
            DataSet ds = new DataSet();
            command.Fill(ds, "Duty");
            DataTable dt = ds.Tables["Duty"];
            // j is the new sort value and always equals i.
            int j = 0;
            //排序
            string updateSQL = "";
            // Renumbering keeps the current order and compacts the values: rows sorted with A0223
            // values 3, 3, 7 are rewritten as 0, 1, 2. Equal values keep whatever order the select
            // returned.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (type == "")
                    updateSQL = "Update A02 set A0223=" + j + " where RecordId='" + dt.Rows[i][6].ToString() + "'";
                else
                    updateSQL = "Update BJJA60 set BJJA6007 =" + j + " where RecordId='" + dt.Rows[i][2].ToString() + "'";

                // Each update is a separate call, one per row.
                DataSource.ExecuteNonQuery(updateSQL);
                j++;
            }
           
            //根据ID获取PersonName
            string PersonName = "";
            // Appending "" turns a null scalar result into an empty string.
            PersonName = DataSource.ExecuteScalar("select A0101 from a01 where a00='" + sqlPersonId + "'") + "";

            #region 人大常委会信息导出插入
            string sqlright = UserRight.GetInputTempRight();
            sqlright += " and templateName = '常委、委员、代表信息'";

            DataTable dtright = DataSource.ExecuteQuery(sqlright);
            // The flag is passed to the view as the string "true" or "false", not as a bool. It is
            // "true" when the right query returns at least one row for that template.
            string ishave = "false";
            if (dtright.Rows.Count > 0)
            {
                ishave = "true";

            }
            #endregion

            #region 初始化兼任的所有现任职务
            string sqlDT = "SELECT  A01_Function.A02_A0215_All_MingCe as xrzw FROM    A01_Function WHERE   A01_Function.a00 = '" + sqlPersonId + "' ";
            DataTable dtxrzw = DataSource.ExecuteQuery(sqlDT);
            #endregion

            #region 初始化兼任的所有名册职务
            string sqlMC = "SELECT  a02_a0201, a02_function.a02_a0215_bjxa0202 , a02_function.unitmemo, a02_function.RecordID, isnull(dmabr1,'') as dwmc FROM    a02_function LEFT JOIN ZB02 ON ZB02.DMCOD = a02_function.a0201b WHERE  a02_function.a00 = '" + sqlPersonId + "'";
            DataTable dtmcpt = DataSource.ExecuteQuery(sqlMC);
            #endregion

            form.Ctx.Put("dtXRZW", dtxrzw);
            form.Ctx.Put("dtMCZW", dtmcpt);
            form.Ctx.Put("isHave", ishave);

            form.Ctx.Put("PersonID", PersonId);
            form.Ctx.Put("DT", dt);
            form.Ctx.Put("PersonName", PersonName);
            form.Ctx.Put("Type", type);

            // The empty type goes to the A02 view; any other type goes to the BJJA60 view.
            if (type == "")
                return mapping.FindForward("success");
            else
                return mapping.FindForward("CWDutySort");
        }
    }
}
