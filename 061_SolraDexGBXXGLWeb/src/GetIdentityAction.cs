/*
 * Finds the JB03 codes that every person in the '|'-separated PersonIDs list holds, and flags them
 * in this node's JB03 list for the view. The JB03 list and each person's A01_JB03_R codes are both
 * restricted by joining the subquery from UserRight.GetJB03Right(). The first person's codes seed
 * a list, and each later person's codes narrow it by intersection. Matching JB03 rows get their
 * tem column set to "1". The table is put into the context as "ObjectDmcods" and the action
 * forwards to "success".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;


namespace SolraDex.GBXXGL.Web
{
    class GetIdentityAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string PersonIds = request["PersonIDs"].ToString();
            string ClassId = request["ClassId"].ToString();
            string SYSTEM_ID = Convert.ToString(HttpContext.Current.Session["SYSTEM_ID"]);
            string nodeID = Convert.ToString(HttpContext.Current.Session["NODE_ID"]);
            // Convert.ToString turns a missing session value into "", so an empty session falls
            // back to these fixed node and system ids.
            if (nodeID == "") nodeID = "0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84";
            if (SYSTEM_ID == "") SYSTEM_ID = "1011";
            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            String right0 = UserRight.GetJB03Right();
            // Each row starts with tem = 0, which is later switched to "1" for shared codes. The
            // rows are ordered by InpFrq.
            string query = "select JB03.Dmcod,JB03.DmCpt,0 as tem from JB03   inner join (" + right0+ ")qx on qx.Dmcod=JB03.Dmcod where jb03.nodeid='" + nodeID+ "' order by InpFrq";
            DataTable objjb03 = DataSource.ExecuteQuery(query);
            string[] ID = PersonIds.Split('|');
            int Length = ID.Length;
            string StrID = "";
            // The first person's permitted codes form the starting set that later persons can only
            // shrink. Apostrophes are doubled before the id goes into the SQL.
            string firstPersonSql = "select A01_JB03_R.Dmcod,0 as temp from A01_JB03_R  inner join (" + right0 + ")qx on qx.Dmcod=A01_JB03_R.Dmcod where A00='" + ID[0].Replace("'", "''") + "'";
            DataTable firstPersonTable = DataSource.ExecuteQuery(firstPersonSql);
            int TabRow= firstPersonTable.Rows.Count;
            System.Collections.IList List = new System.Collections.ArrayList(firstPersonTable.Rows.Count);
            for (int i = 0; i < TabRow; i++)
            {
                List.Add(firstPersonTable.Rows[i][0].ToString());
            }
          
            int k = 0;
            // Keeps only codes every later person also holds. Example: first {A,B,C}, second
            // {B,C,D}, third {C} gives {C}. Removals are collected first because List cannot be
            // changed while it is being enumerated.
            for (int j = 1; j < Length; j++)
            {
                StrID = ID[j].Replace("'", "''");
                string personSql = "select A01_JB03_R.Dmcod from A01_JB03_R  inner join (" + right0 + ")qx on qx.Dmcod=A01_JB03_R.Dmcod where A00='" + StrID + "'";
                DataTable personTable = DataSource.ExecuteQuery(personSql);
                k = personTable.Rows.Count;
                System.Collections.IList personDmcods = new System.Collections.ArrayList(k);
                for (int q = 0; q < k; q++)
                    personDmcods.Add(personTable.Rows[q][0].ToString());
                System.Collections.IList missingDmcods = new System.Collections.ArrayList(k);
                foreach (string re in List)
                {
                    if (personDmcods.IndexOf(re) == -1)
                    {
                        missingDmcods.Add(re);
                    }
                }
                if (missingDmcods.Count > 0)
                {
                    foreach (string re in missingDmcods)
                        List.Remove(re);
                }
            }
            // When no codes are shared, the join gives "", and Split returns a single empty entry,
            // which only a blank Dmcod could match.
            string commonDmcods = "";
            foreach (string st in List)
                commonDmcods = commonDmcods + st +",";
            commonDmcods = commonDmcods.TrimEnd(',');
         string[] StrArr=   commonDmcods.Split(',');
            // Compares each JB03 Dmcod with every shared code and marks a hit in column 2 (tem).
            for (int i = 0; i < objjb03.Rows.Count; i++)
            {
                int p = 0;
                for (; p < StrArr.Length; p++)
                    if (StrArr[p] == objjb03.Rows[i][0].ToString())
                        objjb03.Rows[i][2] = "1";
            }
           
            form.Ctx.Put("ObjectDmcods", objjb03);

            return mapping.FindForward("success");

        }

    }
}
