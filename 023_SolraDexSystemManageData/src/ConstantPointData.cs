/*
 * Reads and writes per-node constant settings through DataSource by building SQL text, with every
 * string value first passed through SqlText so embedded single quotes are doubled. getConstant
 * merges two sources: constants defined for the node's type and rows already stored for the node
 * itself, and flags each row by where it came from. DeleteConstantList removes a node's stored
 * rows for one system, and SaveConstant_NodeList copies chosen type-level rows back in. The insert
 * does not check for existing rows, so running the delete first for the same node and system keeps
 * a constant from being stored twice.
 */
using System;
using SolraDex.ezWeb;
using System.Data;

namespace SolraDex.SystemManage.Data
{
    public class ConstantPointData
    {
        public ConstantPointData()
        {

        }

        /// <summary>
        /// 转义sql语句中的字符串值
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>转义后的值</returns>
        private static string SqlText(object value)
        {
            // Null becomes an empty string; otherwise each ' becomes '', so O'Neil is embedded as
            // 'O''Neil' and stays one SQL string literal.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }



        /// <summary>
        /// 加载系统
        /// </summary>
        /// <returns></returns>
        public DataTable getSystem()
        {
            // distinct collapses repeated systemid/systemname pairs, since several s_node_constant
            // rows can share one systemid.
            string sql = @"select distinct js.systemid,js.systemname from s_node_constant snc                                                   inner join jb_systemid js on js.systemid=snc.systemid";
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }


        /// <summary>
        /// 得到节点名称
        /// </summary>
        /// <param name="nodeid"></param>
        public string getNodeName(string nodeid)
        {
            string sql = "select name from z_nodetree where nodeid='" + SqlText(nodeid) + "'";
            string name = DataSource.ExecuteScalar(sql).ToString();
            return name;
        }


        /// <summary>
        /// 加载已有的数据
        /// </summary>
        /// <param name="NodeId"></param>
        public DataTable getConstant(string NodeId, string systemid)
        {
            // The first half returns type-level constants for the node's nodetype whose constantid
            // text (36-character GUID form) joined with cname has no match among the node's own
            // rows, flagged '0'. The second half returns the node's own rows, flagged '1'.
            // Example: if constant X with cname port is stored on the node, only its '1' row
            // appears.
            string sql = "select b.pname,a.constantid as constantid,a.cname as cname,a.cvalue as cvalue,a.cdesc as cdesc,a.ctype as ctype,a.porder as porder,'0' as flag " +
                 "from S_NODETYPE_CONSTANT_R a left join S_NODE_CONSTANT b on a.constantid=b.id " +
                 "where Convert(nvarchar(36),a.constantid)+a.cname not in (select Convert(nvarchar(36),nodeconstantid)+cname from S_NODE_CONSTANT_R  where nodeid='" + SqlText(NodeId) + "')" +
                 "  and b.systemid='" + SqlText(systemid) + "'" +
                 "and a.nodetype= (select nodetype from z_nodetree where nodeid='" + SqlText(NodeId) + "') " +
                 "union select d.pname,c.nodeconstantid as constantid,c.cname as cname,c.cvalue as cvalue,c.cdesc as cdesc,c.ctype as ctype,c.porder as porder,'1' as flag " +
                 "from S_NODE_CONSTANT_R c left join S_NODE_CONSTANT d on c.nodeconstantid=d.id where nodeid='" + SqlText(NodeId) + "' and systemid='" + SqlText(systemid) + "' order by Pname";
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }


        /// <summary>
        /// 删除多余的常量
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="systemid"></param>
        public void DeleteConstantList(string nodeid,string systemid)
        {
            string sqltext = "";
            // The delete covers only this node's rows whose constant belongs to systemid, so rows
            // of other systems on the same node stay.
            sqltext = "delete from s_node_constant_r where nodeid='" + SqlText(nodeid) + "' and nodeconstantid in (select id from s_node_constant where systemid='" + SqlText(systemid) + "')";
            DataSource.ExecuteNonQuery(sqltext);
        }


        /// <summary>
        /// 把保存的列表插入表S_NODE_CONSTANT_R
        /// </summary>
        public void SaveConstant_NodeList(string nodeid,string constantidlst)
        {
            string instr = "";
            // {0} is the node id, {1} the constant id and {2} the cname. Values are copied from
            // the type-level row for the node's own nodetype, and newid() gives each inserted row
            // a fresh ID.
            string sql = "insert into s_node_constant_r(ID,NODECONSTANTID,NODEID,CNAME,CVALUE,CDESC,CTYPE,PORDER) (select  newid() as ID,'{1}' as NODECONSTANTID,'{0}' as NODEID,\tcname as CNAME,cvalue as CVALUE,cdesc as CDESC,ctype as CTYPE,porder as PORDER from s_nodetype_constant_r where constantid='{1}' and cname='{2}' and nodetype=(select nodetype from z_nodetree where nodeid='{0}'))";
            

            // A list with no comma, or whose first comma is at position 0, inserts nothing.
            if (constantidlst.IndexOf(",")>0)
            {
                string[] conatntids = constantidlst.Split(',');
                // The loop stops before the last element, so 'A_p,B_q,' splits into 'A_p', 'B_q'
                // and '' and only the first two are inserted. Each item is constantid_cname. An
                // item without '_' throws IndexOutOfRangeException, and a cname containing '_' is
                // cut at it.
                for (int i = 0; i < conatntids.Length - 1; i++)
                {
                    string[] temp = conatntids[i].Split('_');
                    instr = string.Format(sql,SqlText(nodeid),SqlText(temp[0]),SqlText(temp[1]));
                    DataSource.ExecuteNonQuery(instr);
                }
            }
        }

        public DataTable getnode_constant(string id)
        {
            string sql = "select * from s_node_constant_r where id='" + SqlText(id) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }

        /// <summary>
        /// 更新常量值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        public void UpdateConstant(S_Node_Constant_R obj,string id)
        {
           string sql = "update s_node_constant_r  set cname='{0}',cvalue='{1}',cdesc='{2}',ctype='{3}',porder='{4}' where id='{5}'";
           // The row to change is picked by obj.ID, and every column, porder included, is written
           // as quoted text.
           sql = string.Format(sql,SqlText(obj.CNAME),SqlText(obj.CVALUE),SqlText(obj.CDESC),SqlText(obj.CTYPE),SqlText(obj.PORDER),SqlText(obj.ID));
           DataSource.ExecuteNonQuery(sql);
        }



    }
}
