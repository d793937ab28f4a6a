/*
 * Holds the values for one organization tree node as plain get/set properties with no logic of
 * their own, so the node can be filled in one place and read elsewhere.
 */
namespace SolraDex.OrgTree.Web
{
    public class NewOrgTree
    {
        /// <summary>
        /// Every string field except inpFrq and title starts as an empty string, so those
        /// properties never return null unless null is assigned.
        /// </summary>
        private string nodeType="";
        private string group="";
        private string node="";
        private string guiKou="";
        private string dmCod="";
        private string dmLevCod="";
        private string dmCpt="";
        private bool hasChildren;
        private string dmparentlev = "";
        private string inpAbr="";
        /// <summary>
        /// This field has no initializer, so InpFrq returns null until it is set, unlike the string
        /// properties around it.
        /// </summary>
        private string inpFrq;
        /// <summary>
        /// This field is also null until set. It is exposed through the lower-case titlevalue
        /// property, not a Title property, so anything binding by name must use titlevalue.
        /// </summary>
        private string title;
        private string isvirtual="";
        private string isqy="";
        private string treejb02type="";
        private string check="";
        public NewOrgTree()
        {

        }

        public string NodeType
        {
            get { return this.nodeType; }
            set { this.nodeType = value; }
        }
        public string Group
        {
            get { return this.group; }
            set { this.group = value; }
        }
        public string Node
        {
            get { return this.node; }
            set { this.node = value; }
        }
        public string GuiKou
        {
            get { return this.guiKou; }
            set { this.guiKou = value; }
        }
        public string DmCod
        {
            get { return this.dmCod; }
            set { this.dmCod = value; }
        }
        public string DmLevCod
        {
            get { return this.dmLevCod; }
            set { this.dmLevCod = value; }
        }
        public string DmCpt
        {
            get { return this.dmCpt; }
            set { this.dmCpt = value; }
        }
        /// <summary>
        /// It is backed by a bool that defaults to false, so a node reads as childless until a
        /// caller sets it.
        /// </summary>
        public bool HasChildren
        {
            get { return this.hasChildren; }
            set { this.hasChildren = value; }
        }
        public string DmParentLev
        {
            get { return this.dmparentlev; }
            set { this.dmparentlev = value; }
        }
        public string InpAbr
        {
            get { return this.inpAbr; }
            set { this.inpAbr = value; }
        }
        public string InpFrq
        {
            get { return this.inpFrq; }
            set { this.inpFrq = value; }
        }
        public string titlevalue
        {
            get { return this.title;  }
            set { this.title = value; } 
        }
        public string Isvirtual
        {
            get { return this.isvirtual; }
            set { this.isvirtual = value; }
        }
        public string IsQY
        {
            get { return this.isqy; }
            set { this.isqy = value; }
        }
        public string TreeJb02Type
        {
            get { return this.treejb02type; }
            set { this.treejb02type = value; }
        }
        public string Check
        {
            get { return this.check; }
            set { this.check = value; }
        }

    }
}
