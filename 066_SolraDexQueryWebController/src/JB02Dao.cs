/*
 * Looks up the first JB02 row by inpfrq among those linked to the current node in B01_jb02_R, with
 * its dmcod repeated under the name Guikou.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// The node id and right values are read from the current user on every access.
    /// </summary>
    public class JB02Dao
    {
        private static string nodeid { get { return SolraDex.GBXXGL.Web.UserRight.GetNodeId(); } }
        private static string guikouRight { get { return SolraDex.GBXXGL.Web.UserRight.GetJB02Right(); } }

        /// <summary>
        /// Returns an empty list when the node has no linked rows, otherwise a list holding that
        /// single DataRow; ListDWAction reads its "Dmcod" column.
        /// </summary>
        public IList GetMinDmcod()
        {
            string sql = "select top 1 jb02.*,jb02.dmcod as Guikou from jb02 inner join (select distinct dmcod from B01_jb02_R where NodeID='" + nodeid + "') as bjn on bjn.dmcod=jb02.dmcod  order by jb02.inpfrq";
            DataTable temdataTable = DataSource.ExecuteQuery(sql);

            int totalcount = temdataTable.Rows.Count;
            IList returnValue = new System.Collections.ArrayList(totalcount);

            for (int i = 0; i < totalcount; i++)
            {
                returnValue.Add(temdataTable.Rows[i]);
            }
            return returnValue;
        }

    }
}
