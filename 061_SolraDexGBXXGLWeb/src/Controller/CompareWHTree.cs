/*
 * Holds one tree node as plain data: two type strings, a code, a display name and whether the node
 * has children. Every string field starts empty rather than null, and the five-argument
 * constructor sets all values through the properties.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    public class CompareWHTree
    {
        /// <summary>
        /// 区分 A01 A02 等
        /// </summary>
        public string NodeType
        {
            get { return nodetype; }
            set { nodetype = value; }
        }

        /// <summary>
        /// 区分 节点类型
        /// </summary>
        public string BaseType
        {
            get { return basetype; }
            set { basetype = value; }
        }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string CodeName
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Tells the client whether the node can be expanded. It is false when the parameterless
        /// constructor is used.
        /// </summary>
        public bool HasChildren
        {
            get { return hasChildren; }
            set { hasChildren = value; }
        }

        private string nodetype = "";
        private string basetype = "";
        private string code = "";
        private string name = "";
        private bool hasChildren;

        public CompareWHTree() { }
        public CompareWHTree(string ntype, string btype, string val, string text, bool haschild)
        {
            NodeType = ntype;
            BaseType = btype;
            Code = val;
            CodeName = text;
            HasChildren = haschild;
        }
    }
}
