/*
 * Reads scheme-resource data through DataSource.ExecuteQuery: every resource type, and the
 * resources of one type as ID and NAME pairs for selection lists.
 */
using System.Data;
using System.Web;
using NHibernate;
namespace SolraDex.SystemManage.Data
{
    public class SM_ResourceData
    {
        /// <summary>
        /// 根据编辑内容获得节点编辑类型
        /// </summary>
        /// <returns></returns>
        public DataTable GetS_SCHEME_RESOURCE_TYPE()
        {
            string sqlstr = "";
            sqlstr = "select * from S_SCHEME_RESOURCE_TYPE";
            DataTable nSchemeResourceType = DataSource.ExecuteQuery(sqlstr);
            return nSchemeResourceType;
        }
        /// <summary>
        /// 根据选择的节点编辑类型获取相应的可用资源
        /// </summary>
        /// <param name="type">资源类型</param>
        /// <returns></returns>
        public DataTable GetS_CHEME_RESOURCE(string type)
        {
            string sqlstr = "";
            // The type is escaped with EscapeSql and matched as a quoted literal; a type with no
            // resources gives an empty table rather than an error.
            sqlstr = "select ssr.id as ID,ssr.name as NAME from s_scheme_resource ssr where type='" + DataSource.EscapeSql(type) + "'";
            DataTable nSEME_RESOURCE = DataSource.ExecuteQuery(sqlstr);
            return nSEME_RESOURCE;
        }

        /// <summary>
        /// 资源数据库操作类型
        /// </summary>
        public SM_ResourceData()
        {
            
        }
    }
}
