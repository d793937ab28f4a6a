/*
 * Counts, for one node, the people and units that fall under the current selection conditions, and
 * builds a display string of those conditions, all at construction time. Both constructors fix the
 * node ID first, then run five scalar count queries and one list query through DataSource, storing
 * each result in a field. The person counts share one filter: bjxa0198 of '1' or '3', BJXA0501 =
 * '1', A0599 = 1, a0501b listed in Z_ZB09_Level_R, and a node link through a01_node_r. They differ
 * only in BJXA0109. The properties have setters, but nothing is recomputed when they change, so
 * counting a different node needs a new instance.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;

namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// 更改选拔条件通过休眠进程统计后重新通过选人按条件提取信息并且统计当前库中指标范围人员和单位数目
    /// </summary>
    public class GetNodeDataTj
    {
        /// <summary>
        /// Node the counts are taken for. Every query reads it, so it must be assigned before any
        /// count method runs.
        /// </summary>
        string nodeID;
        int unitsCount;
        int personsCount;
        int zaiRenCount;
        int liTuiCount;
        int yuanRenCount;
        string tjConditions;

        /// <summary>
        /// 获取判断的节点，未赋值时为默认当前节点
        /// </summary>
        public string NodeID
        {
            get { return nodeID; }
            set { nodeID = value; }
        }

        /// <summary>
        /// 获取本节点应选单位数目
        /// </summary>
        public int UnitsCount
        {
            get { return unitsCount; }
            set { unitsCount = value; }
        }

        /// <summary>
        /// 获取本节点应选人员总数目
        /// </summary>
        public int PersonsCount
        {
            get { return personsCount; }
            set { personsCount = value; }    
        }

        /// <summary>
        /// 获取本节点选拔干部在任职务人数
        /// </summary>
        public int ZaiRenCount
        {
            get { return zaiRenCount; }
            set { zaiRenCount = value; }
        }

        /// <summary>
        /// 获取本节点选拔干部离退职务数目
        /// </summary>
        public int LiTuiCount
        {
            get { return liTuiCount; }
            set { liTuiCount = value; }
        }

        /// <summary>
        /// 获取本节点选拔干部缘任职务数目
        /// </summary>
        public int YuanRenCount
        {
            get { return yuanRenCount; }
            set { yuanRenCount = value; }
        }

        /// <summary>
        /// 获取本节点选拔条件
        /// </summary>
        public string TJConditions
        {
            get { return tjConditions; }
            set { tjConditions = value; }
        }

        /// <summary>
        /// 默认构造函数，获取当前节点给定参数
        /// </summary>
        public GetNodeDataTj()
        {
            // On a new instance nodeID is still null here, so this constructor always counts the
            // node that UserRight.GetNodeId returns for the current user.
            if (string.IsNullOrEmpty(nodeID))
            {
                nodeID = UserRight.GetNodeId();
            }
            // Each call is an independent query. None uses another's result; they rely only on
            // nodeID already being set.
            personsCount = getPersonsCount();
            unitsCount = getUnitsCount();
            yuanRenCount = getYuanRenCount();
            zaiRenCount = getZaiRenCount();
            liTuiCount = getLiTuiCount();
            TJConditions = getTJConditions();
        }

        /// <summary>
        /// 指定节点获取节点统计情况
        /// </summary>
        public GetNodeDataTj(string nodeid)
        {
            // A null nodeid is queried as an empty string, because each query substitutes "" for
            // null.
            nodeID = nodeid;
            personsCount = getPersonsCount();
            unitsCount = getUnitsCount();
            yuanRenCount = getYuanRenCount();
            zaiRenCount = getZaiRenCount();
            liTuiCount = getLiTuiCount();
            TJConditions = getTJConditions();
        }

        /// <summary>
        /// 获取指定节点人员数目
        /// </summary>
        private int getPersonsCount()
        {
            // No BJXA0109 filter applies here, so this count covers the people counted by the
            // three BJXA0109-specific methods as well as any other BJXA0109 value. Single quotes
            // in the node ID are doubled so the value stays inside its quoted literal.
            string sql = "select "
                + " count(A01.a00)  "
                + " from A01 inner join a05 on a05.a00=a01.a00 inner join a01_node_r on a01_node_r.a00 = a01.a00 "
                + " where (a01.bjxa0198='1' or a01.bjxa0198='3') and  a05.BJXA0501 = '1'  and a05.A0599=1" 
                + " and a05.a0501b in(select zb09dmcod from Z_ZB09_Level_R) "
                + " and  a01_node_r.nodeid ='" + (nodeID ?? "").Replace("'", "''") + "'";
            int personscount = Convert.ToInt16(DataSource.ExecuteScalar(sql));
            return personscount;
        }

        /// <summary>
        /// 获取指定节点单位数目
        /// </summary>
        private int getUnitsCount()
        {
            // Units are counted only through their B01_node_r link; no selection-condition filter
            // applies to them.
            string sql = "select "
               + " count(B01.B00)  "
               + " from B01  inner join B01_node_r on B01_node_r.B00 = B01.B00"
               + " where B01_node_r.nodeid ='" + (nodeID ?? "").Replace("'", "''") + "'";
            int unitscount = Convert.ToInt16(DataSource.ExecuteScalar(sql));
            return unitscount;
        }

        /// <summary>
        /// 获取指定节点推荐在任人数
        /// </summary>
        private int getZaiRenCount()
        {
            // Same person filter as getPersonsCount, plus BJXA0109 = '1'.
            string sql = "select "
                + " count(A01.a00)  "
                + " from A01 inner join a05 on a05.a00=a01.a00 inner join a01_node_r on a01_node_r.a00 = a01.a00 "
                + " where (a01.bjxa0198='1' or a01.bjxa0198='3') and BJXA0109 ='1' and  a05.BJXA0501 = '1'  and a05.A0599=1" 
                + " and a05.a0501b in(select zb09dmcod from Z_ZB09_Level_R) "
                + " and  a01_node_r.nodeid ='" + (nodeID ?? "").Replace("'", "''") + "'";
            int zairencount = Convert.ToInt16(DataSource.ExecuteScalar(sql));
            return zairencount;
        }

        /// <summary>
        /// 获取指定节点推荐离退人数
        /// </summary>
        private int getLiTuiCount()
        {
            // Same person filter, with BJXA0109 = '3'; getYuanRenCount uses '2'.
            string sql = "select "
                + " count(A01.a00)  "
                + " from A01 inner join a05 on a05.a00=a01.a00 inner join a01_node_r on a01_node_r.a00 = a01.a00 "
                + " where (a01.bjxa0198='1' or a01.bjxa0198='3') and BJXA0109 ='3' and  a05.BJXA0501 = '1'  and a05.A0599=1" 
                + " and a05.a0501b in(select zb09dmcod from Z_ZB09_Level_R) "
                + " and  a01_node_r.nodeid ='" + (nodeID ?? "").Replace("'", "''") + "'";
            int liTuiCount = Convert.ToInt16(DataSource.ExecuteScalar(sql));
            return liTuiCount;
        }

        /// <summary>
        /// 获取指定节点推荐缘任职人数
        /// </summary>
        private int getYuanRenCount()
        {
            // Same person filter, with BJXA0109 = '2'.
            string sql = "select "
                + " count(A01.a00)  "
                + " from A01 inner join a05 on a05.a00=a01.a00 inner join a01_node_r on a01_node_r.a00 = a01.a00 "
                + " where (a01.bjxa0198='1' or a01.bjxa0198='3') and BJXA0109 ='2' and  a05.BJXA0501 = '1'  and a05.A0599=1" 
                + " and a05.a0501b in(select zb09dmcod from Z_ZB09_Level_R) "
                + " and  a01_node_r.nodeid ='" + (nodeID ?? "").Replace("'", "''") + "'";
            int yuanRenCount = Convert.ToInt16(DataSource.ExecuteScalar(sql));
            return yuanRenCount;
        }

        /// <summary>
        /// 获取选拔条件显示名字符串
        /// </summary>
        private string getTJConditions()
        {
            string conditionString = "";
            // Reads every row of Z_ZB09_Level_R regardless of node, so the string is the same for
            // any node. These are the same codes the person counts match against a0501b.
            string sql = "select b.dmcpt from Z_ZB09_Level_R a inner join zb09 b on a.ZB09Dmcod = b.Dmcod";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Joins names with commas and no leading comma: rows A, B, C give "A,B,C". No
                    // rows leave the empty string.
                    conditionString = conditionString == "" ? dr["dmcpt"].ToString() : conditionString + "," + dr["dmcpt"].ToString();
                }
            }
            return conditionString;
        }
    }
}
