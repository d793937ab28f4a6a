/*
 * Searches g099 in the database named by the DBConStrGZW app setting for rows whose dmcpt or dmhnd
 * contains the personinf text. The table goes to the view as "persondt". When personinf is empty,
 * no filter is added and every g099 row is returned.
 */
using SolraDex.ezWeb.Action;
using System;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.GBXXGL.Web.Controller
{
    internal class PLWHGetDWInfoFromGZW : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string str = (request["personinf"] != null) ? request["personinf"] : "";
            string str2 = (request["unitinf"] != null) ? request["unitinf"] : "";
            string cmdText = "";
            PageCtrl ctrl = new PageCtrl();
            string str3 = "";
            if (str != "")
            {
                // AND binds tighter than OR, so this reads "(1=1 and dmcpt like X) or dmhnd like
                // X". That selects the same rows as matching either column.
                str3 = str3 + "and dmcpt like @personinf or dmhnd like @personinf ";
            }
            cmdText = "select * from g099 where 1=1 " + str3;
            DataTable table = null;
            SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStrGZW"]);
            try
            {
                conn.Open();
                SqlCommand selectCommand = conn.CreateCommand();
                selectCommand.CommandType = CommandType.Text;
                selectCommand.CommandText = cmdText;
                // The parameter is always added and wrapped in % wildcards for a contains match.
                // When personinf is empty, the command text never references it.
                selectCommand.Parameters.AddWithValue("@personinf", "%" + str + "%");
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                table = dataSet.Tables[0];
            }
            catch (Exception exception)
            {
                // Any failure is rethrown with the SQL text in front of the original exception
                // text. The finally block still closes the connection.
                throw new ApplicationException(cmdText + exception);
            }
            finally
            {
                conn.Close();
            }
            form.Ctx.Put("persondt", table);
            return mapping.FindForward("success");
        }
    }
}
