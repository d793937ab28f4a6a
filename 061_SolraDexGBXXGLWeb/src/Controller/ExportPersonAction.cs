/*
 * Handles a person-list request and forwards to the mapping named by "forward", or "success" when
 * that is empty. When "type" is "LiuLanPerson", "cfrom" chooses the work. "exportExcel" builds an
 * export SQL string from the "sqlinner" and "sqlwhere" context values and stores it as
 * "compareInfoSQL". "DeleteCompareInfo" sends each comma-separated ID to a stored procedure
 * through a data adapter and stores the outcome as "issucess".
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class ExportPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string cproce = WebCommon.GetContextValue(form, request, "type");
            string cfoward = WebCommon.GetContextValue(form, request, "forward");
            cfoward = cfoward == "" ? "success" : cfoward;

            string pagesize = request["pagesize"];
            string id = request["ID"];

            // Any other type does no work and only forwards.
            if (cproce == "LiuLanPerson")
            {
                string cfrom = WebCommon.GetContextValue(form, request, "cfrom");

                // Appending "" turns a null context value into an empty string, so the
                // concatenation below still works.
                string sqlinner = form.Ctx.Get("sqlinner") + "";
                string sqlwhere = form.Ctx.Get("sqlwhere") + "";
               
                if (cfrom == "exportExcel")
                {
                    GetPersonInfoFromZhengShiDBExport(sqlinner, sqlwhere, form, request);
                }
                else if (cfrom == "DeleteCompareInfo")
                {
                    if (id != "")
                    {
                        DeleteCompareInfo(id, form, request);
                    }
                }
              

            }

            return mapping.FindForward(cfoward);
        }

        private void GetPersonInfoFromZhengShiDBExport(string sqlinner, string sqlwhere, SolraDex.ezWeb.Action.ActionForm form, System.Web.HttpRequest request)
        {

            string strPersonRight = UserRight.GetPersonRight();

            // The order column is also put in the select list, since SQL Server requires ORDER BY
            // items to appear there when DISTINCT is used.
            string stra02_order = sqlinner.IndexOf("a02_function") >= 0 ? " af2.a02_order " : " A01_function.a01_order ";

            string strSql = "select distinct A01.A00 as 序号," + stra02_order + ",A01.A0101 as 姓名,A02_A0215_all as 单位及职务,zb09.dmcpt as 现任职级,convert(varchar(10),A01_function.CurGradeTime,120) as 任现职级时间,zb02.dmcpt as 主管单位,(case when bjxa0109='1' and bjxa0110 like '%01%' then '是' else '否' end) as 是否在任市管干部 " +
                "from A01 inner join (" + strPersonRight + ") rt on rt.a00=A01.a00 left join A01_function on A01.A00=A01_function.A00 left join zb09 on A01_function.A05_A0501B_Dmcod=zb09.dmcod left join zb02 on A01.BJXA0118=zb02.dmcod ";

            strSql += sqlinner;

            // "where 1=1" lets sqlwhere be empty or begin with " and ...".
            strSql = strSql + " where 1=1 " + sqlwhere;

            strSql = strSql + " order by " + stra02_order;
            strSql = strSql.ToString();

            // No query runs here; the forwarded page is expected to read and run this string.
            form.Ctx.Put("compareInfoSQL", strSql);



        }

        public void DeleteCompareInfo(string ids, SolraDex.ezWeb.Action.ActionForm form, System.Web.HttpRequest request)
        {

            bool isSucess = false;
            string strMessage = "删除人员成功！";
            String[] strids = ids.Split(',');
            try
            {
                SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                SqlCommand cmd = new SqlCommand("proc_DeleteSheHeErrorMessage", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // SourceColumn "rid" makes the adapter fill @RID from each row's rid value for
                // every delete call.
                SqlParameter para_ID = new SqlParameter("@RID", System.Data.SqlDbType.UniqueIdentifier);
                para_ID.SourceColumn = "rid";
                cmd.Parameters.Add(para_ID);
                DataSet ds = CreateDataSet(strids);
                SqlDataAdapter da = new SqlDataAdapter();
                da.DeleteCommand = cmd;
                // Update calls the delete command once for each row in Deleted state, so once per
                // ID.
                da.Update(ds, "IDList");
                isSucess = true;

            }
            catch (Exception)
            {
                // Any exception, whether from building the rows, connecting or the procedure, ends
                // here and sets the flag false.
                isSucess = false;
                strMessage = "删除人员失败！";
            }
            form.Ctx.Put("issucess", isSucess);
        }

        /// <summary>
        /// Builds table "IDList" with one Guid column "rid" and one row per ID, each left in
        /// Deleted state for the adapter.
        /// </summary>
        private DataSet CreateDataSet(string[] IDList)
        {
            DataTable dstable = new DataTable("IDList");
            DataColumn Guidcol = new DataColumn("rid", typeof(Guid));
            dstable.Columns.Add(Guidcol);
            for (int i = 0; i < IDList.Length; i++)
            {
                DataRow dr = dstable.NewRow();
                dr[0] = IDList[i];

                dstable.Rows.Add(dr);
                // AcceptChanges makes the row Unchanged first, so Delete marks it Deleted instead
                // of removing a newly added row. Without this the adapter would send nothing. For
                // example, two IDs give two Deleted rows and two procedure calls.
                dr.AcceptChanges();
                dr.Delete();
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(dstable);
            return ds;

        }
    }
}
