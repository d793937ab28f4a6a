/*
 * Holds one node of the organisation trees as string and bool properties, each backed by a private
 * field; the DAO classes fill it row by row and the actions put lists of it into the view context.
 * Most fields start as an empty string, so unset properties read as "". The exceptions are InpFrq,
 * titlevalue and HasSubmit, which start as null, TreeJb02Type at "0", GKType at "gk1", and the
 * bools HasChildren and Isvirtual at false.
 */
namespace SolraDex.Query.Web.Controller
{
    public class NewOrgTree
    {
        private string nodeType = "";
        private string group = "";
        private string node = "";
        /// <summary>
        /// Starts at "0"; GetNodeList overwrites it with the query's treejb02 value and the HBGroup
        /// loaders set "1".
        /// </summary>
        private string treejb02type = "0";
        private string guiKou = "";
        private string dmCod = "";
        private string dmLevCod = "";
        private string dmCpt = "";
        private bool hasChildren = false;
        /// <summary>
        /// Separate from dmLevCod: the CJ loaders write DmParentLev, while the HBGroup loaders
        /// write DmLevCod.
        /// </summary>
        private string dmparentlev = "";
        private string inpAbr = "";
        /// <summary>
        /// No initialiser, so InpFrq is null until a loader sets it; every DAO loader in this
        /// namespace's tree classes does.
        /// </summary>
        private string inpFrq;
        /// <summary>
        /// Backs titlevalue and starts as null; loaders set it to the cleaned caption or, for
        /// units, to zb02.dmcpt.
        /// </summary>
        private string title;
        private bool isvirtual = false;
        private string nodeclass = "";
        private string optype = "";
        private string hasSubmit;
        private string _xvDanWei = "";
        private string _erJiDanWei = "";
        private string _gkype = "gk1";
        private string _hascheckbox = "";
        private string _isEdit = "";
        private string _canEdit = "";
        private string _customizedMenu = "";
        private string _expandLevcod = "";

        /// <summary>
        /// 节点类型
        /// </summary>
        public string NodeType
        {
            get { return this.nodeType; }
            set { this.nodeType = value; }
        }

        /// <summary>
        /// For root rows Group is the row's own id; below the root the loaders set it to the
        /// groupid argument they received.
        /// </summary>
        public string Group
        {
            get { return this.group; }
            set { this.group = value; }
        }

        /// <summary>
        /// Empty on root rows. On Node rows and 2gwy child rows it is the row's own id; on DW units
        /// it is the nodeid they were listed under.
        /// </summary>
        public string Node
        {
            get { return this.node; }
            set { this.node = value; }
        }

        public string TreeJb02Type
        {
            get { return this.treejb02type; }
            set { this.treejb02type = value; }
        }

        /// <summary>
        /// The CJ loaders leave GuiKou empty; the HBGroup loaders set it to the unit code.
        /// </summary>
        public string GuiKou
        {
            get { return this.guiKou; }
            set { this.guiKou = value; }
        }

        /// <summary>
        /// 单位或部门单位代码
        /// </summary>
        public string DmCod
        {
            get { return this.dmCod; }
            set { this.dmCod = value; }
        }

        /// <summary>
        /// 父机构代码
        /// </summary>
        public string DmLevCod
        {
            get { return this.dmLevCod; }
            set { this.dmLevCod = value; }
        }

        /// <summary>
        /// 机构名称
        /// </summary>
        public string DmCpt
        {
            get { return this.dmCpt; }
            set { this.dmCpt = value; }
        }

        /// <summary>
        /// 是否有子机构
        /// </summary>
        public bool HasChildren
        {
            get { return this.hasChildren; }
            set { this.hasChildren = value; }
        }

        /// <summary>
        /// 上级机构码
        /// </summary>
        public string DmParentLev
        {
            get { return this.dmparentlev; }
            set { this.dmparentlev = value; }
        }
        /// <summary>
        /// 机构缩写
        /// </summary>
        public string InpAbr
        {
            get { return this.inpAbr; }
            set { this.inpAbr = value; }
        }
        /// <summary>
        /// 机构顺序
        /// </summary>
        public string InpFrq
        {
            get { return this.inpFrq; }
            set { this.inpFrq = value; }
        }
        /// <summary>
        /// 提示性文字
        /// </summary>
        public string titlevalue
        {
            get { return this.title; }
            set { this.title = value; }
        }


        public bool Isvirtual
        {
            get { return this.isvirtual; }
            set { this.isvirtual = value; }
        }

        public string NodeClass
        {
            get { return this.nodeclass; }
            set { this.nodeclass = value; }
        }

        public string Optype
        {
            get { return this.optype; }
            set { this.optype = value; }
        }
        public string HasSubmit
        {
            get { return this.hasSubmit; }
            set { this.hasSubmit = value; }
        }

        /// <summary>
        /// 行政单位
        /// </summary>
        public string XvDanWei
        {
            get { return this._xvDanWei; }
            set { this._xvDanWei = value; }
        }

        /// <summary>
        /// 二级单位
        /// </summary>
        public string ErJiDanWei
        {
            get { return this._erJiDanWei; }
            set { this._erJiDanWei = value; }
        }

        public string GKType
        {
            get { return this._gkype; }
            set { this._gkype = value; }
        }

        public string HasCheckBox
        {
            get { return this._hascheckbox; }
            set { this._hascheckbox = value; }
        }

        public string IsEdit
        {
            get { return this._isEdit; }
            set { this._isEdit = value; }
        }

        public string CanEdit
        {
            get { return this._canEdit; }
            set { this._canEdit = value; }
        }

        public string CustomizedMenu
        {
            get { return this._customizedMenu; }
            set { this._customizedMenu = value; }
        }

        public string ExpandLevcod
        {
            get { return this._expandLevcod; }
            set { this._expandLevcod = value; }
        }
        private string _listpointId = "";
        public string ListPointID
        {
            get { return this._listpointId; }
            set { this._listpointId = value; }
        }

        private string _padpointId = "";
        public string PADPointID
        {
            get { return this._padpointId; }
            set { this._padpointId = value; }
        }
        private string _treeIsShangmingce = "";
        /// <summary>
        /// 树是否是上名册状态
        /// </summary>
        public string TreeIsShangMingCe
        {
            get { return this._treeIsShangmingce; }
            set { this._treeIsShangmingce = value; }
        }
        private string _shangmingce = "";

        public string ShangMingCe
        {
            get { return this._shangmingce; }
            set { this._shangmingce = value; }
        }
    }
}
