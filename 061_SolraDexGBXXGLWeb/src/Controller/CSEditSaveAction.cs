/*
 * Saves department (JB01) assignments for one or more people. It then calls ObbevikCommon to run
 * the person, JB01-node sync and JB01 alarm handlers for those people. The two request lists are
 * matched by position. Save errors are reported through isOk. Errors from the follow-up call are
 * ignored, and both paths return success.
 */
using System;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 处室调整 保存
    /// PostParams:personid--人员ID
    /// PostParams:dmcod--JB01的代码
    /// </summary>
    internal class CSEditSaveAction : ezWeb.Controller.Action
    {
        public CSEditSaveAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //得到两个参数，分别是人员id和所在处室id
            string personid = request["personid"] ?? "";
            string dmcodString = request["dmcod"] ?? "";//传回来的jb01集合

            // Matched by index. For example, personid "p1,p2" with dmcod "a,b:nochange" gives p1
            // the codes a and b and leaves p2 unchanged. If dmcod has fewer groups than there are
            // people, dmcod[i] throws and the catch stores that message.
            string[] personidString = personid.Split(',');
            string[] dmcod = dmcodString.Split(':');

            string nodeID = UserRight.GetNodeId();

            try
            {
                //保存结果
                for (int i = 0; i < personidString.Length; i++)
                {
                    if (personidString[i] != "")
                    {
                        // An empty group or "nochange" keeps the person's existing assignments.
                        // Any other group replaces them completely.
                        if (dmcod[i] != "" && dmcod[i] != "nochange")
                        {
                            // Each person's relations are deleted and then re-inserted one
                            // statement at a time. If a later statement fails, the people already
                            // handled stay saved.
                            string strSql = "delete from A01_JB01_R where a00 = '" + personidString[i].Replace("'", "''") + "'";
                            DataSource.ExecuteNonQuery(strSql);
                            //Jb01代码
                            string[] jb01Dmcod = dmcod[i].Split(',');
                            for (int j = 0; j < jb01Dmcod.Length; j++)
                            {
                                if (jb01Dmcod[j] != "")
                                {
                                    // Each relation gets a new id from newid() and is tagged with
                                    // the current node.
                                    string Sql_BW = "INSERT INTO A01_JB01_R (rid,a00,dmcod,nodeid) values(newid(),'" + personidString[i].Replace("'", "''") + "','" + jb01Dmcod[j].Replace("'", "''") + "','" + nodeID + "')";
                                    DataSource.ExecuteNonQuery(Sql_BW);
                                }
                            }
                        }
                    }
                }
                form.Ctx.Put("isOk", "OK");
            }
            catch (Exception ex)
            {
                // The view shows "OK" on success. Otherwise it shows the exception message.
                form.Ctx.Put("isOk", ex.Message);
            }
            //zis变参
            try
            {
                // Single quotes are removed, not doubled. The same id list is passed once for each
                // table name and handler type in the arrays below, which are matched by position.
                string[] args = new string[] { personid.Replace("'", ""), personid.Replace("'", ""), personid.Replace("'", "") };
                string t_name = "A01,A01_JB01_R,A01_JB01_R";
                EnumCommon.HandleTypes[] handleTypeArray = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.PEOPLE, EnumCommon.HandleTypes.SYNC_JB01_NODE, EnumCommon.HandleTypes.ALARM_JB01 };

                ObbevikCommon.DoObbevik(args, t_name, null, handleTypeArray, "处室调整:" + t_name);
            }
            catch (Exception)
            {
                // A failure of the follow-up call is ignored, and the page still gets success.
                return mapping.FindForward("success");
            }
            return mapping.FindForward("success");
        }
    }
}
