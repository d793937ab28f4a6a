/*
 * A plain holder for one tree item with get and set only; the tree DAO classes fill it, and lists
 * of it are placed in the form context.
 */
namespace SolraDex.Query.Web.Controller
{
    public class NewOrgTreeGWYSC
    {
        private string nodeType = "";
        private string group = "";
        private string node = "";
        /// <summary>
        /// Defaults to "0"; GetNodeList copies its treejb02 column here and the HBGBUNIT tree
        /// always sets "1".
        /// </summary>
        private string treejb02type = "0";
        private string guiKou = "";
        private string dmCod = "";
        private string dmLevCod = "";
        private string dmCpt = "";
        /// <summary>
        /// Stays false until a DAO assigns it.
        /// </summary>
        private bool hasChildren;
        /// <summary>
        /// The organisation tree fills DmParentLev while the HBGBUNIT tree fills DmLevCod, and each
        /// leaves the other at its empty default.
        /// </summary>
        private string dmparentlev = "";
        private string inpAbr = "";
        /// <summary>
        /// inpFrq and title have no initializer, so InpFrq and titlevalue return null until
        /// assigned.
        /// </summary>
        private string inpFrq;
        private string title;
        private bool isvirtual = false;
        private string nodeclass = "";

        public string NodeType
        {
            set { nodeType = value; }
            get { return nodeType; }
        }

        public string Group
        {
            set { group = value; }
            get { return group; }
        }

        public string Node
        {
            set { node = value; }
            get { return node; }
        }

        public string TreeJb02Type
        {
            set { treejb02type = value; }
            get { return treejb02type; }
        }


        public string GuiKou
        {
            set { guiKou = value; }
            get { return guiKou; }
        }

        public string DmCod
        {
            set { dmCod = value; }
            get { return dmCod; }
        }

        public string DmLevCod
        {
            set { dmLevCod = value; }
            get { return dmLevCod; }
        }


        public string DmCpt
        {
            set { dmCpt = value; }
            get { return dmCpt; }
        }

        public bool HasChildren
        {
            set { hasChildren = value; }
            get { return hasChildren; }
        }


        public string DmParentLev
        {
            set { dmparentlev = value; }
            get { return dmparentlev; }
        }

        public string InpAbr
        {
            set { inpAbr = value; }
            get { return inpAbr; }
        }

        public string InpFrq
        {
            set { inpFrq = value; }
            get { return inpFrq; }
        }

        /// <summary>
        /// Backed by the title field.
        /// </summary>
        public string titlevalue
        {
            set { title = value; }
            get { return title; }
        }

        public bool Isvirtual
        {
            set { isvirtual = value; }
            get { return isvirtual; }
        }

        public string NodeClass
        {
            set { nodeclass = value; }
            get { return nodeclass; }
        }
    }
}
