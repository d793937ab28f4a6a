/*
 * Saves a new class and a new comma-separated identity list for every person in the '|'-separated
 * PersonID list, then rebuilds the view of shared identities. For each person it updates A01 and
 * replaces all A01_JB03_R rows. It records before and after captions through the static ezlogger.
 * After the loop it passes the changed ids to DoObbevik. It then recomputes the JB03 codes common
 * to all persons, as in GetIdentityAction, but without node or rights filters, and puts them into
 * "ObjectDmcods".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using SolraDex.ezWeb.Log;
using System.Collections;
namespace SolraDex.GBXXGL.Web
{
    class UpDateOfIdentityAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            

            string PersonIDs = request["PersonID"].ToString();
            string ClassId = request["ClassId"].ToString();
            string WorkIDs = request["Identity"].ToString();
            string[] ID = PersonIDs.Split('|');
            int Length = ID.Length;
            string[] WorkID = WorkIDs.Split(',');

            // BJXA0110 receives the whole comma list from the Identity parameter, while A01_JB03_R
            // gets one row per code. Values have their apostrophes doubled before string.Format
            // fills the placeholders.
            string StrUpdateA01 = "update A01 set BJXA0109='{0}',BJXA0110='{1}' where A00='{2}'";
            string StrDeleteA01_JB03_R = "delete from A01_JB03_R where A00='{0}'";
            string nodeID = UserRight.GetNodeId();
            string StrQueryA0101 = "select a0101 from a01 where a00='{0}'";
            // Lists the captions of a person's codes that belong to the current node. It is run
            // before and after the rewrite so both states can be logged.
            string QueryJB03 = " select dmcpt from a01_jb03_r inner join jb03 on jb03.dmcod=a01_jb03_r.dmcod and jb03.nodeid='{0}' where a00='{1}'";
            string QueryA01 = " select dmcpt from a01 inner join bj015 on a01.bjxa0109=bj015.dmcod where a00 ='{0}'";
            string StrID = "";
            string StrName = "";
                for (int i = 0; i < Length; i++)
                {
                    StrID = ID[i].Replace("'", "''");
                    string OldA01 = string.Empty;
                    string NewA01 = string.Empty;
                    DataTable QueryJB03Tab = null;
                    DataTable QueryJB03TabNew = null;
                    try
                    {
                        StrName = DataSource.ExecuteScalar(string.Format(StrQueryA0101, StrID)).ToString();
                        // Reads the caption of the person's current BJ015 class before the update,
                        // so the log can show the old value.
                        OldA01 = DataSource.ExecuteScalar(string.Format(QueryA01, StrID)).ToString();
                        DataSource.ExecuteNonQuery(string.Format(StrUpdateA01, ClassId.Replace("'", "''"), WorkIDs.Replace("'", "''"), StrID));


                        NewA01 = DataSource.ExecuteScalar(string.Format(QueryA01, StrID)).ToString();
                        ezlogger.DataModify(OldA01, NewA01, "A01", DataOpType.Modify, StrName);

                        // This snapshot has to be taken before the delete below, or the old
                        // identity captions would be lost for the log.
                        QueryJB03Tab = DataSource.ExecuteQuery(string.Format(QueryJB03, nodeID, StrID));

                        // Rewrites the identities by deleting all of the person's rows and then
                        // inserting one row per code. Each row gets a new Guid RID and the node
                        // id. For example, Identity "X,Y" gives two rows. An empty Identity still
                        // inserts one row with an empty Dmcod, because Split returns a single ""
                        // entry.
                        DataSource.ExecuteNonQuery(string.Format(StrDeleteA01_JB03_R, StrID));
                        for (int j = 0; j < WorkID.Length; j++)
                        {
                            string StrGuid = Guid.NewGuid().ToString();
                            string StrInsertSql = "insert into A01_JB03_R(RID,Dmcod,A00,NodeID) values('" + StrGuid + "','{0}','{1}','{2}') ";
                            DataSource.ExecuteNonQuery(string.Format(StrInsertSql, WorkID[j].Replace("'", "''"), StrID, UserRight.GetNodeId()));
                        }
                        QueryJB03TabNew = DataSource.ExecuteQuery(string.Format(QueryJB03, nodeID, StrID));
                        // OldA01 and NewA01 are reused to hold comma-joined caption lists, each
                        // ending in a comma, for the second log entry.
                        OldA01 = "";
                        NewA01 = "";
                        for (int n = 0; n < QueryJB03Tab.Rows.Count; n++)
                            OldA01 = OldA01 + QueryJB03Tab.Rows[n][0].ToString() + ",";

                        for (int n = 0; n < QueryJB03TabNew.Rows.Count; n++)
                            NewA01 = NewA01 + QueryJB03TabNew.Rows[n][0].ToString() + ",";

                        ezlogger.DataModify(OldA01, NewA01, "A01,a01_jb03_r", DataOpType.Modify, StrName);
                    }
                    catch (Exception ex)
                    {
                        // Rethrowing ends the request, so the remaining persons, the DoObbevik
                        // call and the view rebuild are not reached. Persons processed earlier
                        // keep their changes.
                        throw ex;
                    }

                 }
                string[] opids;
                string tables;

                // The three arrays line up by position: A01 is updated, A01_JB03_R has rows
                // deleted, then A01_JB03_R is updated. Apostrophes are stripped from the '|' id
                // list.
                opids = new string[] { PersonIDs.Replace("'", ""), PersonIDs.Replace("'", ""), PersonIDs.Replace("'", "") };
                tables = "A01,A01_JB03_R,A01_JB03_R";
                DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handles;
                handles = new DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] {DXA.Adapter.JalviRex.EnumCommon.HandleTypes.更新
, DXA.Adapter.JalviRex.EnumCommon.HandleTypes.删除
, DXA.Adapter.JalviRex.EnumCommon.HandleTypes.更新
};

                // Any exception from DoObbevik is swallowed, so the saved changes still lead to
                // the result page.
                try
                {
                    SolraDex.GBXXGL.Data.ObbevikCommon.DoObbevik(opids, tables, null, handles, "更新干部类别:A01,A01_JB03_R,A01_JB03_R");
                }
                catch { }

            // Loads all JB03 codes with a third column of 0, which is set to "1" for codes every
            // person now holds.
            string sql = "select Dmcod,DmCpt,0 from JB03";
            DataTable objtabsjb03 = DataSource.ExecuteQuery(sql);
            string str = "select Dmcod,0 as temp from A01_JB03_R where A00='" + ID[0].Replace("'", "''") + "'";
            DataTable objtab = DataSource.ExecuteQuery(str);
            int TabRow=objtab.Rows.Count;
            System.Collections.IList List = new System.Collections.ArrayList(objtab.Rows.Count);
            for (int i = 0; i < TabRow; i++)
            {
                List.Add(objtab.Rows[i][0].ToString());
            }

            int k = 0;
            for (int j = 1; j < Length; j++)
            {
                StrID = ID[j].ToString();
                string str1 = "select Dmcod from A01_JB03_R where A00='" + ID[j].Replace("'", "''") + "'";
                DataTable objtab1 = DataSource.ExecuteQuery(str1);
                k = objtab1.Rows.Count;
                System.Collections.IList List1 = new System.Collections.ArrayList(k);
                for (int q = 0; q < k; q++)
                    List1.Add(objtab1.Rows[q][0].ToString());
                // Loops over a copy of List so codes can be removed from List during the loop.
                foreach (string re in new System.Collections.ArrayList(List))
                {
                    if (List1.IndexOf(re) == -1)
                    {
                        List.Remove(re);
                    }
                }
                
            }

            string StrGuid2 = "";
                foreach (string re in List)
                {
                    StrGuid2 = StrGuid2+re + ",";
                }
                StrGuid2 = StrGuid2.TrimEnd(',');

                // An empty List produces a single "" entry, so no JB03 row is marked unless its
                // Dmcod is blank.
                string[] Identity = StrGuid2.Split(',');


                for (int i = 0; i < objtabsjb03.Rows.Count; i++)
                {
                    k=0;
                    for (; k < Identity.Length; k++)
                        if (Identity[k].ToString() == objtabsjb03.Rows[i][0].ToString())
                            objtabsjb03.Rows[i][2] = "1";
                }

            form.Ctx.Put("ObjectDmcods", objtabsjb03);

            return mapping.FindForward("success");
        }

	/// <summary>
	/// One logger is shared by every request handled by this action.
	/// </summary>
	private static IevLog ezlogger = LogManage.getLogger(typeof(UpDateOfIdentityAction));
    }

    /// <summary>
    /// Static helpers that read organisation-unit (B00) data through DataSource.
    /// </summary>
    public static class CommonClass
    {
        //按照B00查询下级机构及本级机构
        public static string getXiaJiB00(string B00)
        {
            // A null B00 becomes "" through the + "" concatenation. The value is quoted with
            // apostrophes doubled to form the argument of the SQL function.
            string b00 = "'" + (B00 + "").Replace("'", "''") + "'";
            string sql = " select f_GetAllChildB00(" + b00 + ") ";
            DataTable dtB0 = DataSource.ExecuteQuery(sql);
            string str = "";
            if (dtB0.Rows.Count > 0)
            {
                str = dtB0.Rows[0][0] + "";
            }
            // Turns the function's comma list into a quoted SQL list, for example "a,b" becomes
            // "'a','b'". When no row is returned, the result is "''".
            string strB00 = "'" + str.Replace(",", "','") + "'";
            return strB00;
        }

        //根据系统配置参数,取得部门节点
        public static string getRootB00()
        {
            string rootB00 = "";
            // Returns "" when s_constant has no RootB00 entry.
            string sql = " select CValue from s_constant where CName = 'RootB00' ";
            DataTable dt1 = DataSource.ExecuteQuery(sql);
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                rootB00 = dt1.Rows[0][0] + "";
            }
            return rootB00;
        }
    }
}
