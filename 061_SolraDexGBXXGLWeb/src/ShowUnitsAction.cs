/*
 * Looks up the display names of a person in A01 and a unit in ZB02. It picks the target action URL
 * from type and puts the ids, names, type and URL into the view context. Both lookups share one
 * open connection, which is closed in finally.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity;
using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web
{
    public class ShowUnitsAction:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string PersonId = request["PersonID"].ToString();
            string UnitId = request["UnitID"].ToString();
            string type = request["type"].ToString();
            string PersonName = "";
            string UnitName = "";
            string url = "";
            // Only "duty" selects the duty sort action; every other type selects the unit inner
            // sort action.
            if (type == "duty")
            {
                url = "/gbxxgl/GBdutySort.do";
            }
            else
            {
                url = "/gbxxgl/UnitInnerSort.do";
            }
            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            conn.Open();
            try
            {

            SqlCommand command = new SqlCommand();
            command.Connection = conn;

            SqlDataReader reader;
            string sql = "";
            // The literal text "undefined" is treated as "no person", and the name stays empty.
            if (PersonId != "undefined")
            {
                //根据ID获取PersonName
                sql = "select A0101 from A01  where A00=@PersonId";
                command.CommandText = sql;
                // The command object is reused, so the unit query below is sent with both
                // @PersonId and @UnitId, though its text only references @UnitId.
                command.Parameters.AddWithValue("@PersonId", PersonId);
                reader = command.ExecuteReader();
                // If several rows match, the last one wins; if none match, the name stays empty.
                while (reader.Read())
                PersonName = reader[0].ToString();
                // The reader must be closed before the command is executed again on the same
                // connection.
                reader.Close();
            }
            // An empty UnitID skips the lookup, and UnitName stays empty.
            if (UnitId != "")
            {
                //根据UnitID获取UnitName
                sql = "select Dmcpt from ZB02 where Dmcod=@UnitId";
                command.CommandText = sql;
                command.Parameters.AddWithValue("@UnitId", UnitId);
                reader = command.ExecuteReader();
                while (reader.Read())
                    UnitName = reader[0].ToString();
                reader.Close();
            }
            }
            finally
            {
                conn.Close();
            }
            form.Ctx.Put("PersonID", PersonId);
            form.Ctx.Put("PersonName", PersonName);
            form.Ctx.Put("UnitName", UnitName);
            form.Ctx.Put("UnitID", UnitId);
            form.Ctx.Put("type", type);
            form.Ctx.Put("url", url);

            return mapping.FindForward("success");
        }
    }
}
