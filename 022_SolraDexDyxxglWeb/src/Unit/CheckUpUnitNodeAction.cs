/*
 * Decides whether a unit may sit under a given node and puts the answer into the context as
 * "result". Execute first compares unitId with the parent recorded in zb02_hiber for oldunitname's
 * code. It then compares nodeid with the node the unit is attached to in b01_node_r. When the unit
 * has a node row, this second check overwrites the first. If the attached node differs,
 * CheckUpUnitNode walks up z_nodetree from nodeid, asking dbo.IsParentChildNode at each level
 * whether the unit's node is related to it.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using System.Data;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class CheckUpUnitNodeAction : Action
    {
        public static Int32 i = 0;
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string unitId = request["unitid"].ToString();
            string nodeid = request["nodeid"].ToString();
            string oldunitname = request["oldunitname"].ToString();
            //校验是否挂在省级单位根节点的顶级目录。
            DataTable dtNode = DataSource.ExecuteQuery("select nodeid from b01_node_r where b00='" + unitId.Replace("'", "''") + "'");//所在节点
            DataTable dtZb02 = DataSource.ExecuteQuery("select dmcod from zb02 where dmcpt = '" + oldunitname.Replace("'", "''") + "'");
            // Row 0 of dtZb02 is read without a count check, so an oldunitname with no zb02 entry
            // throws here.
            DataTable dtZb02Hiber = DataSource.ExecuteQuery("select dmparentcod from zb02_hiber where dmcod = '" + dtZb02.Rows[0].ItemArray[0].ToString() + "'");

            // If a parent row exists but differs from unitId, this block leaves "result" unset.
            if (dtZb02Hiber.Rows.Count != 0)
            {
                if (dtZb02Hiber.Rows[0].ItemArray[0].ToString() == unitId)
                {
                    form.Ctx.Put("result", true);
                }
            }
            else
            {
                form.Ctx.Put("result", false);
            }
            if (dtNode.Rows.Count != 0)
               
            {

                // An exact match with the attached node counts as success without walking the
                // tree.
                if (dtNode.Rows[0].ItemArray[0].ToString() == nodeid&&dtNode.Rows.Count!=0)
                {

                    form.Ctx.Put("result", true);
                }
                else
                {

                   if(CheckUpUnitNode(unitId,nodeid))
                    {
                        form.Ctx.Put("result", true);
                    }
                   else
                   {
                       form.Ctx.Put("result", false);
                   }

                    }



            }
            
            
          
         

            return mapping.FindForward("success");
        }
        public static bool CheckUpUnitNode(string upUnitId,string nodeid)
        {
            // The walk starts at depth 1.
            return CheckUpUnitNode(upUnitId, nodeid, 1);
        }
        private static bool CheckUpUnitNode(string upUnitId,string nodeid, Int32 depth)
        {
       
            i++;
            string strsql = "select nodeid from b01_node_r where b00='" + upUnitId.Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(strsql);//所在节点
            if (dt.Rows.Count > 0)
            {
                // Only the first node row of the unit is used as the reference node.
                string rootnodeid = dt.Rows[0].ItemArray[0].ToString();


                  strsql = "select dbo.IsParentChildNode('" + rootnodeid + "','" + nodeid.Replace("'", "''") + "')";

                DataTable dt1 = DataSource.ExecuteQuery(strsql);
                // The function result is compared as the text "True", which is how a bit column
                // reads back as a .NET Boolean through ToString.
                if (dt1.Rows[0].ItemArray[0].ToString() == "True")
                {
                    return true;
                }
                else
                {
                    strsql = "select parentid from z_nodetree where nodeid = '" + nodeid.Replace("'", "''") + "'";
                    DataTable dt2 = DataSource.ExecuteQuery(strsql);
                    if (dt2.Rows.Count > 0)
                    {
                        // Calls at depths 1 and 2 recurse and depth 3 returns false on a miss. So
                        // nodeid and at most two of its ancestors are tested.
                        if (depth <= 2)
                        {


                        // Retries with the parent node id, keeping the same unit.
                        return CheckUpUnitNode(upUnitId, dt2.Rows[0].ItemArray[0].ToString(), depth + 1);
                        }
                        else
                        {

                            return false;
                        }


                    }
                   else
                   {


                       // No parent row means the top of z_nodetree was reached without a match.
                       return false;

                   
                   }
                }


            }
            
                          // A unit with no b01_node_r row never matches.
                          return false;

           
            
        }

    }
}
