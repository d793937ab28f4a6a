/*
 * Moves one code up or down by swapping its InpFrq with its neighbour's. For gk1 or no gktype it
 * works on the current node's JB02 through JB02DAO. Each changed record gets both a direct UPDATE
 * and a DAO Update, and both codes are then reported to ObbevikCommon.DoObbevik as MODIFY. For gk2
 * and gk3 it works on JB04 or JB05 among siblings sharing parentDmcod. The helper queries find the
 * nearest lower or higher InpFrq, and both values are swapped in one SQL batch.
 */
using System;
using System.Linq;

using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;

using NVelocity.Context;
using System.Data;
using JalviRex = SolraDex.DXA.Adapter.JalviRex;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class MoveUpDownActionGuikou : SolraDex.ezWeb.Controller.Action
    {
        public MoveUpDownActionGuikou()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string strDmcod = request["Dmcod"];
            string direction = request["direction"];

            // Both Dmcod and direction are required.
            if ((strDmcod ?? "") == "" || (direction ?? "")=="")
                return mapping.FindForward("error");



            string strGkType = (request["gktype"] ?? "");
            if (strGkType == "gk1" || strGkType == "")
            {
                string strNodeId = UserRight.GetNodeId();
                string strUpdateSql = "update jb02 set InpFrq='{0}' where dmcod='{1}' and nodeid='{2}'";

                JB02DAO doJB02DAO = new JB02DAO();
                JB02 jb02 = null;
                jb02 = doJB02DAO.GetJB02(strDmcod, strNodeId);
                JB02 jb02Temp = null;

                if (jb02 != null)
                {
                    // Any direction other than "up" is treated as down in this branch.
                    if (direction == "up")
                    {
                        jb02Temp = doJB02DAO.GetPreGuiKou(jb02, strNodeId);

                        if (jb02Temp != null)
                        {
                            // If the neighbour has the same InpFrq, the moved value is first
                            // raised by one so the swap changes order. E.g. both at 5, moving up:
                            // jb02 becomes 6, and after the swap jb02 is 5 and the neighbour 6.
                            if (jb02.InpFrq == jb02Temp.InpFrq) jb02.InpFrq++;
                        }

                    }
                    else
                    {
                        jb02Temp = doJB02DAO.GetNextGuiKou(jb02, strNodeId);

                        if (jb02Temp != null)
                        {
                            // Mirror case for down: both at 5, jb02 drops to 4, and after the swap
                            // jb02 is 5 and the neighbour 4.
                            if (jb02.InpFrq == jb02Temp.InpFrq) jb02.InpFrq--;
                        }
                    }

                    if (jb02Temp != null)
                    {
                        int tempFrq = jb02.InpFrq;
                        jb02.InpFrq = jb02Temp.InpFrq;
                        jb02Temp.InpFrq = tempFrq;
                        // The neighbour is written first, through the direct UPDATE and then
                        // JB02DAO.Update.
                        DataSource.ExecuteNonQuery(string.Format(strUpdateSql, jb02Temp.InpFrq, jb02Temp.Dmcod, strNodeId));
                        doJB02DAO.Update(jb02Temp, jb02Temp.Dmcod, strNodeId);
                    }

                    // With no neighbour, the moved record is still rewritten with its unchanged
                    // InpFrq.
                    DataSource.ExecuteNonQuery(string.Format(strUpdateSql, jb02.InpFrq, jb02.Dmcod, strNodeId));
                    doJB02DAO.Update(jb02, jb02.Dmcod, strNodeId);

                    form.Ctx.Put("Dmcod", jb02.Dmcod);
                }


                // pageno must be present, since ToString on a missing value throws.
                form.Ctx.Put("pageno", request["pageno"].ToString());

                try
                {
                    // If jb02 or jb02Temp is null, building this array throws and the catch
                    // forwards to success. So DoObbevik runs only when both records exist.
                    string[] str = {jb02.Dmcod.Replace("'", "")
                                        ,jb02Temp.Dmcod.Replace("'", "")};
                    string TableNames = "JB02,JB02";
                    JalviRex.EnumCommon.HandleTypes[] types = { JalviRex.EnumCommon.HandleTypes.MODIFY
                                                                       ,JalviRex.EnumCommon.HandleTypes.MODIFY};
                    ObbevikCommon.DoObbevik(str, TableNames, null, types, "归口管理的排序功能:" + TableNames);
                }
                catch (Exception ex)
                {
                    return mapping.FindForward("success");
                }
            }
            else if (strGkType == "gk2" || strGkType == "gk3")
            {
                string _DmParentCod = request["parentDmcod"] ?? "";
                string _TableName = "JB04";
                if (strGkType == "gk3")
                {
                    _TableName = "JB05";
                }
                // 获得传入归口的排序值
                DataTable _Dt1 = getDmcod(strDmcod, _TableName);
                // The code must exist in the table; an empty result throws on Rows[0].
                string Orders1 = _Dt1.Rows[0]["InpFrq"].ToString();

                DataTable _Dt2 = new DataTable();
                string Orders2 = "";
                string Dmcod2 = "";
                if (direction == "up")
                {
                    // getLastDmcod returns the sibling with the largest InpFrq below Orders1, and
                    // getNextDmcod the smallest above it. E.g. siblings at 1, 3 and 7 with Orders1
                    // = 3 give 1 for up and 7 for down.
                    _Dt2 = getLastDmcod(_TableName, _DmParentCod,Orders1); 
                }
                else if (direction == "down")
                {
                    _Dt2 = getNextDmcod(_TableName, _DmParentCod, Orders1);
                }
                // With no neighbour, such as the first sibling moving up, or with a direction that
                // is neither up nor down, nothing is written.
                if (_Dt2.Rows.Count > 0)
                {
                    Orders2 = _Dt2.Rows[0]["InpFrq"].ToString();
                    Dmcod2 = _Dt2.Rows[0]["Dmcod"].ToString();
                    string strSql = "";
                    // The moved code takes Orders2 and the neighbour takes Orders1 in a single
                    // batch. Unlike gk1, there is no nodeid filter and equal values are not
                    // adjusted.
                    string temp = @"update {0} set InpFrq='{1}' where Dmcod = '{2}';";
                    strSql = string.Format(temp, _TableName, Orders2, strDmcod.Replace("'", "''"));
                    strSql += string.Format(temp, _TableName, Orders1, Dmcod2.Replace("'", "''"));
                    DataSource.ExecuteNonQuery(strSql);
                }

            }

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns every row of TableName whose dmcod matches, with quotes in the code doubled;
        /// TableName is inserted as given.
        /// </summary>
        public DataTable getDmcod(string dmcod,string TableName)
        {
            string strSql = "select * from {0} where dmcod = '{1}'";
            strSql = string.Format(strSql, TableName, (dmcod ?? "").Replace("'", "''"));
            DataTable dt = DataSource.ExecuteQuery(strSql);

            return dt;
        }

        /// <summary>
        /// order is inserted unquoted as a number, so it must be numeric text such as the InpFrq
        /// from getDmcod. A null parentDmcod matches rows whose DmParentCod is the empty string.
        /// </summary>
        public DataTable getLastDmcod(string tableName, string parentDmcod, string order)
        {
            DataTable dt = new DataTable();
            string temp = @" SELECT TOP 1
                                    *
                            FROM    {0}_hiber
                                    LEFT JOIN dbo.{0} ON dbo.{0}_hiber.dmcod = dbo.{0}.Dmcod
                            WHERE   DmParentCod = '{1}'
                                    AND InpFrq < {2}
                            ORDER BY InpFrq DESC
                        ";
            temp = string.Format(temp,tableName,(parentDmcod ?? "").Replace("'", "''"),order);
            dt =  DataSource.ExecuteQuery(temp);

            return dt;
        }

        /// <summary>
        /// Same query shape as getLastDmcod with the comparison and the sort order reversed.
        /// </summary>
        public DataTable getNextDmcod(string tableName, string parentDmcod, string order)
        {
            DataTable dt = new DataTable();
            string temp = @"SELECT TOP 1
                                    *
                            FROM    {0}_hiber
                                    LEFT JOIN dbo.{0} ON dbo.{0}_hiber.dmcod = dbo.{0}.Dmcod
                            WHERE   DmParentCod = '{1}'
                                    AND InpFrq > {2}
                            ORDER BY InpFrq ";
            temp = string.Format(temp, tableName, (parentDmcod ?? "").Replace("'", "''"), order);
            dt = DataSource.ExecuteQuery(temp);
            return dt;
        }
        
    }
}
