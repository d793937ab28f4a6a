/*
 * Builds one data-report run for the logged-in node. Request flags A, B and D choose which of
 * persons, units and organizations to report, and nodetag chooses between the current node alone
 * and the current node plus its descendant nodes. Each chosen section queries the ids to send and
 * hands them to ReportConditions.SendMessage once per name in a comma-separated table list. Units
 * and organizations also pass a code-ordering table, and organizations pass their D01_B01_R rows
 * as well. Every step goes to a per-run WriteLog file, and at the end the three counts go into an
 * InfoReport built from the session node id.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.Dyxxgl.Data;
using System.Data;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
namespace SolraDex.Dyxxgl.Web.DataReport
{
    public class DataReportAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
          
            // Stays "1" when the parameter is missing or empty. Any other value makes every query
            // below also admit nodes for which dbo.IsParentChildNode(nodeID, NodeID) = 1.
            string nodetag = "1";//1本节点 2，本节点和下级节点
            if (request["nodetag"] != null && request["nodetag"] != "")
            {
                nodetag = request["nodetag"].ToString();
            }
            string temp = "2000";
            #region int 参数传递
            // A, B and D are read with ToString and no null check, so a request lacking any of
            // them throws before anything is logged. Each section runs only when its flag is
            // exactly "1".
            string UP_A00 = request["A"].ToString();//人员
            string UP_B00 = request["B"].ToString();//单位
            string UP_D00 = request["D"].ToString();//组织
            string thisNodeID = String.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);//获得当前登录节点ID

          
            #endregion

            #region LOGO 开关
            // isLogo is fixed to "true", so the default WriteLog below is always replaced by a
            // file-backed one.
            string isLogo = "true";
            WriteLog W = new WriteLog();
            if (isLogo == "true")
            {
                // The tick count makes the log file name differ per run. The file goes under
                // MessageLog\DY\ below the application's physical path.
                string datetim = System.DateTime.Now.Ticks.ToString();

                W = new WriteLog(System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\DY\\", "数据上报日志" + datetim + ".txt");
            }
            #endregion

            string nodeID = thisNodeID;//节点ID
            ReportConditions rc = new ReportConditions();
            // Each call returns a comma-separated list of table names for that letter. The loops
            // below split it and send each name uppercased, in list order.
            string PersonTable = rc.gettablesortFactory("A");//人员表名称
            string UnitTable = rc.gettablesortFactory("B");//单位表名称
            string OrganTable = rc.gettablesortFactory("D");//组织表名称
            int OrganCount = 0;//上报本节点以及下级所有组织数量
            int UnitCount = 0;//上报本节点以及下级所有单位数量
            int PersonCount = 0;//上报本节点以及下级所有人员数量
            // flag is false only for nodetag "1". It goes to InfoReport to record whether
            // subordinate nodes were included.
            bool flag = false;
            if (nodetag == "1")
            {
                flag = false;
            }
            else
            {
                flag = true;
            }
            //本节点单位
            if (UP_B00 == "1")
            {
                // The ids are aliased x00 in every section, so SendMessage always receives the
                // same column name whatever the entity.
                DataTable unitsubstanceInfo = new DataTable();//发送所有单位信息

                DataTable orderInfo = new DataTable();//存储单位表顺序的临时表

                if (nodetag == "1")
                {
                    W.WriteLoge("本次上报本节点单位");
                    // Keeps units linked to this node with bjxb0198 = 1. The left join with
                    // "NotSyn is null" also lets through nodes that have no Z_NodeTree_PartySyn
                    // row, while nodes with NotSyn set to anything but 0 are dropped.
                    unitsubstanceInfo = DataSource.ExecuteQuery(@"select r.b00 as x00 from b01_node_r r inner join b01 on b01.b00=r.b00 and
 (NodeID ='" + nodeID + @"')
  and bjxb0198=1  left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
)");
                    // Counts b01_node_r link rows without DISTINCT, so in descendant mode a unit
                    // linked to two matched nodes is counted twice.
                    UnitCount = unitsubstanceInfo.Rows.Count;
                    W.WriteLoge("UnitCount" + UnitCount);
                    // Distinct zb02_hiber code rows limited to dmparentlev 0 or 1. They are
                    // ordered by dmparentlev and then UnitLev ascending, so level-0 codes reach
                    // SendMessage before level-1 codes.
                    orderInfo = DataSource.ExecuteQuery(@"
  select dmcod,dmparentcod,dmparentlev from (
  select distinct zb02_hiber.* ,UnitLev from zb02_hiber 
  inner join b01_node_r r
  on r.b00=zb02_hiber.dmcod and 
  (NodeID ='" + nodeID + @"')
   
  inner join b01_dygl_function on b01_dygl_function.b00=r.b00
   
  inner join b01 on b01.b00=b01_dygl_function.b00
   
  and bjxb0198=1
 left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
 where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
)
  and (dmparentlev =0 or dmparentlev =1))
  a order by 
  a.dmparentlev,a.UnitLev asc
  
  ");
                }
                else
                {
                    W.WriteLoge("本次上报本节点以及以下节点单位");
                    // Same filters as the single-node query, with descendant nodes also admitted
                    // through IsParentChildNode.
                    unitsubstanceInfo = DataSource.ExecuteQuery(@"select r.b00  as x00 from b01_node_r  r
 inner join b01 on b01.b00=r.b00 and 
  (NodeID ='" + nodeID + @"' 
  or dbo.IsParentChildNode('" + nodeID + @"' ,NodeID) = 1)
   and bjxb0198=1 
   left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
   where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
)
   ");
                    UnitCount = unitsubstanceInfo.Rows.Count;
                    W.WriteLoge("UnitCount" + UnitCount);
                    orderInfo = DataSource.ExecuteQuery(@"
  select dmcod,dmparentcod,dmparentlev from (
  select distinct zb02_hiber.* ,UnitLev from zb02_hiber 
  inner join b01_node_r r
  on r.b00=zb02_hiber.dmcod and 
  (NodeID ='" + nodeID + @"' 
   or  dbo.IsParentChildNode('" + nodeID + @"' ,r.NodeID) = 1) 
   
  inner join b01_dygl_function on b01_dygl_function.b00=r.b00
   
  inner join b01 on b01.b00=b01_dygl_function.b00
   
  and bjxb0198=1 
    left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
   where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
)
  and (dmparentlev =0 or dmparentlev =1))
  a order by 
  a.dmparentlev,a.UnitLev asc
  
  ");
                }


                W.WriteLoge("获取需要上报的表以及顺序" + UnitTable);
                // With a list of two names, SendMessage runs twice, with the same id and order
                // tables each time.
                for (int j = 0; j < UnitTable.Split(',').Length; j++)
                {
                    // Units pass null as the relation table and "B00" as the key column.
                    ReportConditions.SendMessage(unitsubstanceInfo, orderInfo, null, "B00", UnitTable.Split(',')[j].ToUpper());
                }
            }

            //本节点组织
            if (UP_D00 == "1")
            {
                DataTable organsubstanceInfo = new DataTable();
                DataTable organTypeInfo = new DataTable();
                DataTable organB00RInfo = new DataTable();
                if (nodetag == "1")
                {
                    W.WriteLoge("本次上报本节点组织");
                    // Organizations have no bjx status filter; only the node match and the sync
                    // exclusion apply.
                    organsubstanceInfo = DataSource.ExecuteQuery("select r.d00 as x00 from d01_node_r r  " +
                                                                 "  left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid " +
                                                                 "where ( " +
                                                                 "  Z_NodeTree_PartySyn.NotSyn = 0 or " +
                                                                 "  Z_NodeTree_PartySyn.NotSyn is null " +
                                                                 ") and (r.NodeID ='" + nodeID + "')");
                    OrganCount = organsubstanceInfo.Rows.Count;
                    W.WriteLoge("OrganCount" + OrganCount);
                    // Joins Partymana_hiber codes through D01_Function, again keeping levels 0 and
                    // 1. Rows are ordered by dmparentlev and then OrgLev.
                    organTypeInfo = DataSource.ExecuteQuery(@"
  select dmcod,dmparentcod,dmparentlev from (
  select distinct Partymana_hiber.* ,OrgLev from Partymana_hiber 
  inner join d01_node_r  r
  on r.d00=Partymana_hiber.dmcod and 
  (r.NodeID ='" + nodeID + @"' )
   
  inner join D01_Function on D01_Function.d00=r.d00
   left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
   where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
)
   and  (dmparentlev =0 or dmparentlev =1)
   ) a
  
  order by a.dmparentlev,a.OrgLev asc");
                    // Fetches every D01_B01_R row for the selected organizations. These rows are
                    // passed as SendMessage's third argument.
                    organB00RInfo = DataSource.ExecuteQuery(@"select * from D01_B01_R 
 where d00 in (select d00 as x00 from d01_node_r  r
  left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
 where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
) and  (r.NodeID ='" + nodeID + "'))  ");
                }
                else
                {
                    W.WriteLoge("本次上报本节点以及以下节点组织");
                    organsubstanceInfo = DataSource.ExecuteQuery(@"select r.d00  as x00 from d01_node_r r
  left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
 where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
) and  (r.NodeID ='" + nodeID + @"' 
  or dbo.IsParentChildNode('" + nodeID + @"' ,r.NodeID) = 1)");
                    OrganCount = organsubstanceInfo.Rows.Count;
                    W.WriteLoge("OrganCount" + OrganCount);
                    organTypeInfo = DataSource.ExecuteQuery(@"
  select dmcod,dmparentcod,dmparentlev from (
  select distinct Partymana_hiber.* ,OrgLev from Partymana_hiber 
  inner join d01_node_r r 
  on r.d00=Partymana_hiber.dmcod and 
  (r.NodeID ='" + nodeID + @"' 
   or  dbo.IsParentChildNode('" + nodeID + @"' ,r.NodeID) = 1) 
   
  inner join D01_Function on D01_Function.d00=r.d00
    left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
   where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
)
  and (dmparentlev =0 or dmparentlev =1) 
  ) a
  
  order by a.dmparentlev,a.OrgLev asc");
                    organB00RInfo = DataSource.ExecuteQuery(@"select * from D01_B01_R where d00 in (select d00 as x00 from d01_node_r r 
  left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
 where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
) and  (r.NodeID ='" + nodeID + @"' 
  or dbo.IsParentChildNode('" + nodeID + @"' ,r.NodeID) = 1)) ");
                }


                W.WriteLoge("获取上报组织的所有表以及顺序:" + OrganTable);
                for (int j = 0; j < OrganTable.Split(',').Length; j++)
                {
                    ReportConditions.SendMessage(organsubstanceInfo, organTypeInfo, organB00RInfo, "D00", OrganTable.Split(',')[j].ToUpper());
                }
            }
            //本节点人员
            if (UP_A00 == "1")
            {
                DataTable personsubstanceInfo = new DataTable();
                if (nodetag == "1")
                {
                    W.WriteLoge("本次上报本节点人员");
                    // Only persons whose bjxa0198 is 2 or 3 are reported.
                    personsubstanceInfo = DataSource.ExecuteQuery(@"select r.a00 as x00 from a01_node_r r
 inner join a01 on a01.a00=r.a00 and 
  (r.NodeID ='" + nodeID + @"')
and  (bjxa0198=2 or
  bjxa0198=3)
   left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
   where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
)
  ");
                    PersonCount = personsubstanceInfo.Rows.Count;
                    W.WriteLoge("PersonCount" + PersonCount);
                }
                else
                {
                    W.WriteLoge("本次上报本节点以及以下节点人员");
                    personsubstanceInfo = DataSource.ExecuteQuery(@"select r.a00  as x00 from a01_node_r  r
 inner join a01 on a01.a00=r.a00 and 
  (r.NodeID ='" + nodeID + @"' 
  or dbo.IsParentChildNode('" + nodeID + @"' ,r.NodeID) = 1)
and  (bjxa0198=2 or
  bjxa0198=3) 
   left join Z_NodeTree_PartySyn on Z_NodeTree_PartySyn.nodeid=r.nodeid
   where (
  Z_NodeTree_PartySyn.NotSyn = 0 or
  Z_NodeTree_PartySyn.NotSyn is null
)");
                    PersonCount = personsubstanceInfo.Rows.Count;
                    W.WriteLoge("PersonCount" + PersonCount);
                }


                W.WriteLoge("获取需要上报的人员表以及顺序" + PersonTable);
                for (int j = 0; j < PersonTable.Split(',').Length; j++)
                {
                    // Persons send ids only, with both the order table and the relation table
                    // null.
                    ReportConditions.SendMessage(personsubstanceInfo, null, null, "A00", PersonTable.Split(',')[j].ToUpper());
                }
            }
            // A section whose flag was not "1" leaves its count at 0, and that 0 is logged and
            // passed to InfoReport below.
            W.WriteLoge("[" + System.DateTime.Now.ToString() + "] 数据上报产生消息完成！");

            W.WriteLoge("共导入组织：" + OrganCount.ToString());
            W.WriteLoge("共导入单位：" + UnitCount.ToString());
            W.WriteLoge("共导入人员：" + PersonCount.ToString());
            W.WriteLoge("插入统计表:");
            // temp is parsed to 2000 and passed unchanged. new Guid throws if the session NODE_ID
            // is missing or not a GUID, and by then the messages have already been sent.
            InfoReport i_Info = new InfoReport(PersonCount, OrganCount, UnitCount, "", flag, int.Parse(temp), new Guid(System.Web.HttpContext.Current.Session["NODE_ID"].ToString()));
            W.WriteLoge("插入统计表结束!");
            W.WriteLoge("------------------------------------------------------");
            return mapping.FindForward("success");
        }


      


    }
}
