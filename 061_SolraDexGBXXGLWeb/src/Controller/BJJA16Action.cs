/*
 * Loads one person's BJJA16 records with their code captions, that person's A17 BJXA1701 values
 * and an edit flag, and passes all of them to the view through form.Ctx before forwarding to
 * "success". For every record, the comma-separated BJJA1611 codes are looked up one by one in
 * bj101 and written back as a caption list. GetEditRight sets the flag from the rows that a
 * UserRight query returns.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using Aspose.Cells;
using Aspose.Words;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class BJJA16Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {         
            string forwardName = "success";
            // The personid parameter is required, because calling ToString on a missing value
            // throws before any query runs.
            string personId = request["personid"].ToString();
            
            // BJJA1611_BJ101 is selected as an empty placeholder column so the loop below can
            // write the joined captions into it. The other captions come from left joins, so a
            // code with no match gives an empty caption through isnull instead of dropping the
            // record.
            string sql1 = @"select dbo.DateFmt1(BJJA1601) as BJJA1601,dbo.DateFmt1(BJJA1602) as BJJA1602, 
                            BJJA1603,isnull(ZB09.DmCpt,'') as BJJA16_ZB09,BJJA1609,RecordID,
                            isnull(bjja1610,'') as bjja1610,isnull(BJ104.Dmcpt,'') as BJJA1610_BJ104,
                            isnull(BJJA1611,'') as BJJA1611,'' as BJJA1611_BJ101,
                            isnull(bjja1615,'') as bjja1615,isnull(BJ555.Dmcpt,'') as BJJA1615_BJ555,
                            isnull(bjja1616,'') as bjja1616,isnull(BJ556.Dmcpt,'') as BJJA1616_BJ556 
                            from BJJA16 left join ZB09 on BJJA16.BJJA1604=ZB09.Dmcod 
                            left join BJ104 on BJJA16.BJJA1610=BJ104.dmcod 
                            left join BJ555 on BJJA16.BJJA1615=BJ555.dmcod 
                            left join BJ556 on BJJA16.BJJA1616=BJ556.dmcod 
                            where a00='{0}' order by bjja1601";
            DataTable dt1 = DataSource.ExecuteQuery(String.Format(sql1,personId.Replace("'", "''")));
            string[] b;
            string b_item = string.Empty;
            foreach (DataRow dr in dt1.Rows)
            {
                if (dr["BJJA1611"].ToString() != "")
                {
                    b_item = "";
                    // Example: "01,,03" splits into "01", "" and "03". The empty piece is skipped,
                    // the other two become "caption1,caption3,", and the trailing comma is then
                    // cut.
                    b = dr["BJJA1611"].ToString().Split(',');
                    foreach (string s in b)
                        if (s != "")
                            b_item = b_item + DataSource.ExecuteScalar(string.Format("select dmcpt from bj101 where dmcod='{0}'", s.Replace("'", "''"))) + ",";
                    b_item = b_item.Substring(0, b_item.Length - 1);
                    dr["BJJA1611_BJ101"] = b_item;

                }
            }
            form.Ctx.Put("DT", dt1);

            // All BJXA1701 values of the person are joined, so rows "a" and "b" give "a,b". With
            // no rows, strDuty stays empty.
            DataTable zwInfo = DataSource.ExecuteQuery(String.Format("select BJXA1701 from A17 where A00='{0}'",personId.Replace("'", "''")));
            string strDutyIds ="";
            if (zwInfo.Rows.Count > 0)
            {
                for (int i = 0; i < zwInfo.Rows.Count; i++)
                {
                    strDutyIds = strDutyIds + zwInfo.Rows[i][0].ToString() + ",";
                }
                strDutyIds = strDutyIds.Substring(0, strDutyIds.Length - 1);
            }

            int canEdit = GetEditRight(personId);


            form.Ctx.Put("strDuty", strDutyIds);
            form.Ctx.Put("personId", personId);
            
            form.Ctx.Put("canEdit", canEdit);

            return mapping.FindForward(forwardName);
        }

        /// <summary>
        /// Returns 1 when the person's A00 appears in the result of UserRight's edit-right query,
        /// and 0 otherwise. Doubling the quote keeps the DataTable filter expression valid for ids
        /// that contain an apostrophe.
        /// </summary>
        private int GetEditRight(string personID)
        {
            int result = 0;
            //系统设定，只有下管一级才可以编辑
            string strEditSql = UserRight.GetPersonEditRight();
            DataTable dt = DataSource.ExecuteQuery(strEditSql);
            DataRow[] dtTemp = dt.Select("A00='" + personID.Replace("'", "''") + "'");
            if (dtTemp.Length > 0)
                result = 1;

            return result;
        }
    }
}
