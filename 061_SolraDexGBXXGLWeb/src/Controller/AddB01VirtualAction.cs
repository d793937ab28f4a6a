/*
 * Creates a B01Virtual row and links it to one or more B00 values. A request without actionAdd
 * only sets the action marker and forwards to first. A request with it rejects a name already used
 * on the caller's node, then inserts the new row with a fresh GUID as B00V and the next pindex,
 * then inserts the B01Virtual_B00 links in one statement. If the link insert throws, the new
 * B01Virtual row is deleted again. Every outcome forwards to success with an info message.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using System.Web;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    ///  添加虚单位
    /// </summary>
    public class AddB01VirtualAction: SolraDex.ezWeb.Controller.Action
    {
        public AddB01VirtualAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string NodeId = UserRight.GetNodeId();
            #region 添加虚单位


            // Only the presence of actionAdd is tested, so even an empty value takes the insert
            // path.
            if (request["actionAdd"] == null)
            {
                form.Ctx.Put("action", "actionAdd");
                return mapping.FindForward("first");
            }
            else
            {

                string code = (request["JB01Dmcod"] ?? "").Replace("'", "''");
                string JB02Dmcod = (request["JB02Dmcod"] ?? "").Replace("'", "''");
                string B00 = (request["B00"] ?? "").Replace("'", "''");
                string Name = (request["Name"] ?? "").Replace("'", "''");
                // B00V is generated here, not read from the request. Its string form is used both
                // in the insert and in the rollback delete.
                Guid B00_V = Guid.NewGuid();

                string sqlAdd = "insert into B01Virtual(B00V,name,nodeid,JB01Dmcod,JB02Dmcod,Pindex) values('{0}','{1}','{2}','{3}','{4}','{5}')";

                // The name check is per node, so the same name on another nodeid is accepted.
                int Rcount = int.Parse(DataSource.ExecuteScalar(string.Format("select count(*) from B01Virtual where name='{0}' and nodeid='{1}'", Name, NodeId)).ToString());
                if (Rcount > 0)
                {
                    form.Ctx.Put("info", "不能存在相同虚单位名称!");
                    return mapping.FindForward("success");
                }
                else
                {
                    // pindex is counted over the whole table, not per node: it is one more than
                    // the largest stored pindex. isnull turns the max of an empty table into 0, so
                    // the first row gets 1. Existing pindex values 3 and 7 give 8.
                    int count = int.Parse(DataSource.ExecuteScalar("select isnull(max(pindex),'0') from b01virtual").ToString()) + 1;

                    // The B01Virtual row is written before its links, which is why the catch below
                    // has to remove it. An exception from this insert is not caught in this
                    // method.
                    DataSource.ExecuteNonQuery(string.Format(sqlAdd, B00_V, Name, NodeId, code, JB02Dmcod, count));

                    string SqlAddStr = " insert into B01Virtual_B00 ";

                    // For B00 "a,b" the statement becomes insert into B01Virtual_B00 select
                    // guid,'a' union select guid,'b'. Because union drops duplicate rows, a
                    // repeated B00 value is inserted once.
                    if (B00.IndexOf(",") != -1)      //要添加多个虚单位B00值
                    {
                        string[] strSno = B00.Split(',');
                        for (int i = 0; i < strSno.Length; i++)
                        {
                            if (i < 1)
                                SqlAddStr += " select '" + B00_V + "' as B00V,'" + strSno[i] + "' as b00 ";
                            else
                                SqlAddStr += " union select '" + B00_V + "' as B00V,'" + strSno[i] + "' as b00 ";
                        }
                    }
                    else
                    {
                        SqlAddStr = SqlAddStr + " select " + "'" + B00_V + "' as B00V,'" + B00 + "' as b00";
                    }

                    try
                    {
                        DataSource.ExecuteNonQuery(SqlAddStr);
                    }
                    catch (Exception ex)
                    {
                        // The rollback is a parameterised delete keyed by the new GUID, which
                        // undoes the earlier insert before reporting failure.
                        DataSource.ExecuteSql("delete from B01Virtual where B00V=@B00V", new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@B00V", B00_V.ToString()) });
                        form.Ctx.Put("info", "添加虚单位失败!");
                        return mapping.FindForward("success");
                    }

                    form.Ctx.Put("info", "添加虚单位成功!");
                    return mapping.FindForward("success");
                }
            #endregion
            }
        }
    }
}
