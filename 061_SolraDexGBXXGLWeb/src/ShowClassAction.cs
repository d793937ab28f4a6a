/*
 * Prepares the page for changing the class of one or more '|'-separated persons. It loads every
 * BJ015 class for a selection list. It reads each person's BJXA0109 and A0101 from A01, joining
 * the A0101 names with "、". It sets check to whether all persons share the same BJXA0109. The
 * classes, check, that class, the names and the raw id string go into the context.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;


namespace SolraDex.GBXXGL.Web
{
    class ShowClassAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string PersonIDs = request["PersonID"].ToString();
            string[] ID = PersonIDs.Split('|');
            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            string sql = "select Dmcod,DmCpt from BJ015";
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            DataSet ds = new DataSet();
            adapter.Fill(ds, "Classes");
            DataTable dataCls = ds.Tables["Classes"];
            form.Ctx.Put("Classes", dataCls);
            string Name = "";
            int Length = ID.Length;
            string[] result = new string[Length];
            bool check = false;
            DataTable objtab = new DataTable();
            for (int i = 0; i < Length; i++)
            {
                // Each person's row is read from Rows[0], so every id must match an A01 row.
                objtab = DataSource.ExecuteQuery("select BJXA0109,A0101 from A01 where A00='" + ID[i].Replace("'", "''") + "'");
                result[i] = objtab.Rows[0][0].ToString();
                Name = Name + "、" + objtab.Rows[0][1].ToString();
               
                }
            // Every name was prefixed with "、", so the leading separator is removed. For example,
            // "、A、B" becomes "A、B".
            if (Name.Substring(0, 1) =="、")
            {
                Name = Name.Substring(1);
            }
            // check stays true only while every entry equals the first one, and the loop stops at
            // the first mismatch.
            for (int i = 1; i < result.Length; i++)
            {
                if (result[0] == result[i])
                    check = true;
                else
                {
                    check = false;
                    break;
                }
            }
            // With a single person the loop above never runs, so check is set to true here.
            if(ID.Length==1)
              check = true;
            form.Ctx.Put("check", check);
            // objtab still holds the last person's row, so this is the last person's BJXA0109.
            // When check is true, that value is shared by all persons.
            form.Ctx.Put("firstClass", objtab.Rows[0][0].ToString());
            form.Ctx.Put("PersonName", Name.ToString());
            form.Ctx.Put("PersonIDs", PersonIDs);
        

            return mapping.FindForward("success");

        }

    }
}
