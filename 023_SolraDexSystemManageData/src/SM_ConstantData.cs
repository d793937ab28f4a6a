/*
 * Reads node-constant data through DataSource.ExecuteQuery, so a failed query surfaces as its
 * ApplicationException. One query lists, as ID and NAME, the systems that have at least one row in
 * s_node_constant; the other returns every S_NODE_CONSTANT row for one system.
 */
using System.Data;
using System.Web;
using NHibernate;
namespace SolraDex.SystemManage.Data
{
    public class SM_ConstantData
    {
       /// <summary>
        /// 获取系统ID
        /// </summary>
        /// <returns></returns>
        public DataTable GetJB_SYSTEMID()
        {
            string sqlstr = "";
            sqlstr = "select systemid as ID,systemname as NAME from jb_systemid where systemid in (select distinct systemid from s_node_constant)";
            DataTable nSchemeResourceType = DataSource.ExecuteQuery(sqlstr);
            return nSchemeResourceType;
        }

        /// <summary>
        /// 根据系统ID获取节点常量选项
        /// </summary>
        /// <param name="systemid"></param>
        /// <returns></returns>
        public DataTable GetS_NODE_CONSTANT(string systemid)
        {
            string sqlstr="";
            // The system ID is escaped and matched as a quoted string literal; an unknown ID
            // yields an empty table.
            sqlstr = "select * from S_NODE_CONSTANT where systemid='"+DataSource.EscapeSql(systemid)+"'";
            DataTable nSEME_RESOURCE = DataSource.ExecuteQuery(sqlstr);
            return nSEME_RESOURCE;
        }

        /// <summary>
        /// constant数据库操作类型
        /// </summary>
        public SM_ConstantData()
        {
            
        }
    }
}
