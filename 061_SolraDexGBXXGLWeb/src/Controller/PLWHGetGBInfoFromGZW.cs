/*
 * Searches people in the DBConStrGZW database by unit and by name fragment, and pages the result
 * with PageCtrl. The requested unit code is first translated to an old code through
 * B00_convertTable20, falling back to B00_convertTable49. The person query then joins a02 for that
 * code and g099 for the job text. The paging state and the current page slice go into the view
 * context, and the action always forwards to "success".
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    internal class PLWHGetGBInfoFromGZW : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personInfo = (request["personinf"] != null) ? request["personinf"] : "";
            string unitInfo = (request["unitinf"] != null) ? request["unitinf"] : "";
            string pageSize = (request["pagesize"] != null) ? request["pagesize"] : "";
            string curPage = (request["curpage"] != null) ? request["curpage"] : "";
            string pageCount = (request["pagecount"] != null) ? request["pagecount"] : "";
            string isShowAll = (request["isshowall"] != null) ? request["isshowall"] : "";
            string sqlString = (request["sqlstring"] != null) ? request["sqlstring"] : "";
            // sql stays empty until the person query is built. An error in the unit lookup is
            // therefore reported with only the exception text.
            string sql = "";
            if (curPage == "")
            {
                curPage = "1";
            }
            PageCtrl ctrl = new PageCtrl();
            string condition = "";
            if (unitInfo != "")
            {
                DataTable table;
                string oldUnitCode = "";
                // The request carries a new code. The old code found here is the value later
                // compared with a02.a0201B.
                string cmdText = "select oldcode from B00_convertTable20 where newcode=@newcode";
                table = null;
                SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrGZW"]);
                try
                {
                    conn.Open();
                    SqlCommand selectCommand = conn.CreateCommand();
                    selectCommand.CommandType = CommandType.Text;
                    selectCommand.CommandText = cmdText;
                    selectCommand.Parameters.AddWithValue("@newcode", unitInfo);
                    SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                    DataSet dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    table = dataSet.Tables[0];
                    // When several rows match, only the first row's oldcode is used.
                    if (table.Rows.Count > 0)
                    {
                        oldUnitCode = table.Rows[0]["oldcode"].ToString();
                    }
                    else
                    {
                        // The second table is tried only when the first returned no row.
                        cmdText = "select oldcode from B00_convertTable49 where newcode=@newcode";
                        SqlCommand fallbackCommand = conn.CreateCommand();
                        fallbackCommand.CommandType = CommandType.Text;
                        fallbackCommand.CommandText = cmdText;
                        fallbackCommand.Parameters.AddWithValue("@newcode", unitInfo);
                        SqlDataAdapter fallbackAdapter = new SqlDataAdapter(fallbackCommand);
                        // Filling the same DataSet again adds rows to its first table, which is
                        // still empty from the first query. Tables[0] therefore now holds only the
                        // fallback result.
                        fallbackAdapter.Fill(dataSet);
                        table = dataSet.Tables[0];
                        if (table.Rows.Count > 0)
                        {
                            oldUnitCode = table.Rows[0]["oldcode"].ToString();
                        }
                    }
                }
                catch (Exception exception)
                {
                    throw new ApplicationException(sql + exception);
                }
                finally
                {
                    conn.Close();
                }
                // When neither table matches, oldUnitCode stays empty, so only people whose a0201B
                // is an empty string can match. The old code has its quotes doubled because it is
                // joined into the SQL text.
                condition = "and a02.a0201B = '" + oldUnitCode.Replace("'", "''") + "'  ";
            }
            if (personInfo != "")
            {
                personInfo = personInfo.Replace("'", "''");
                // The fragment is tested against a0101 and P0119, so a match in either column is
                // enough.
                condition = condition + "and (a0101 like '%" + personInfo + "%' or P0119 like '%" + personInfo + "%') ";
            }
            // Only people with P0109 = '1' and a02 rows with A0255 = 1 qualify. g099 supplies the
            // job text by a0201b, and the left joins keep people whose codes have no match.
            sql = "select  distinct a01.a00,a0101 as name ,a0107 as birthday, gb2261.dmcpt as sex,g099.dmcpt as job from a01  inner join a02 on a02.a00 = a01.a00 left join gb2261 on a01.a0104 = gb2261.DmCod  left join g099 on a02.a0201b=g099.dmcod where   a01.P0109 = '1' and A02.A0255=1 " + condition;
            sqlString = sql;
            DataTable personTable = null;
            // A second connection runs the person query. The lookup connection was already closed
            // in its finally block.
            SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrGZW"]);
            try
            {
                connection.Open();
                SqlCommand selectCommand = connection.CreateCommand();
                selectCommand.CommandType = CommandType.Text;
                selectCommand.CommandText = sql;
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                personTable = dataSet.Tables[0];
            }
            catch (Exception exception)
            {
                throw new ApplicationException(sql + exception);
            }
            finally
            {
                connection.Close();
            }
            // Paging works as in the GBAll search: the count comes from the full table, then the
            // slice for curPage is taken, then the previous and next flags are set.
            pageCount = ctrl.GetPageCount(pageSize, personTable.Rows.Count, isShowAll).ToString();
            DataTable pageTable = ctrl.Get_ShowTable(personTable, pageSize, curPage, isShowAll);
            string prePage = ctrl.IsHavePrePage(curPage);
            string nextPage = ctrl.IsHaveNextPage(curPage, pageCount);
            // Only the row count of the full table is put into the context, not the table itself.
            form.Ctx.Put("AllCount", personTable.Rows.Count);
            form.Ctx.Put("strsql", sql);
            form.Ctx.Put("pagesize", ctrl._pagesize);
            form.Ctx.Put("curpage", curPage);
            form.Ctx.Put("pagecount", pageCount);
            form.Ctx.Put("prepage", prePage);
            form.Ctx.Put("nextpage", nextPage);
            form.Ctx.Put("persondt", pageTable);
            form.Ctx.Put("isshowall", isShowAll);
            // Page links return to this action, so each page change repeats both the unit lookup
            // and the search.
            form.Ctx.Put("pageChangeUrl", "/gbxxgl/piliangweihu/PLWHGetGBInfoFromGZW.do");
            return mapping.FindForward("success");
        }
    }
}
