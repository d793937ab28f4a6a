/*
 * Node object that adds a table name and child nodes loaded on demand through
 * Z_NodeTreeSSODAO_EXT, using the inherited NodeID and Table.
 */
using System.Collections;
using System.Data.SqlClient;

namespace SolraDex.User.Data
{
	public class Z_Node_ZZBDAO : Z_Node_ZENVEREX
	{
		private string table;
		private Z_NodeTreeSSODAO_EXT ndao=new Z_NodeTreeSSODAO_EXT(); 
        private bool isChildrenInited=false;
        private IList children = new ArrayList();

		public Z_Node_ZZBDAO()
		{
			
		}

		public string Table
		{
			get{return table;}
			set{table=value;}
		}

        public IList Children
        {
            get
            {
                // Children are loaded once, on first access. Set Table before then, because later
                // changes to Table or NodeID do not trigger a reload.
                if(!this.isChildrenInited)
                {
                    children = ndao.GetChildrens(this.NodeID, this.Table);
                    isChildrenInited = true;
                }
                return children;
            }
        }
	}
}
