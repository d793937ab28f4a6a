namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// SolraDex.GBXXGL.Web.Controller 的摘要说明:数据机构树与deptree不同
    /// </summary>
    public class NewOrgTree
    {
        /// <summary>
        /// 节点类型 1Root 、2Group 、3Node 、4DW，
        /// </summary>
        private string nodeType = "";
        /// <summary>
        /// 机构树组，对应组织机构族类
        /// </summary>
        private string group = "";
        /// <summary>
        /// 组织机构树节点，对应组织机构实体
        /// </summary>
        private string node = "";
        /// <summary>
        /// 实体类型，不同的国库的实体类型不同。因为有的归口存在下级归口，所以需要树中区分出不同类型的树节点
        /// </summary>
        private string treejb02type = "0";
        /// <summary>
        /// 树结构中的归口树节点
        /// </summary>
        private string guiKou = "";
        /// <summary>
        /// 树结构中的单位树节点
        /// </summary>
        private string dmCod = "";
        /// <summary>
        /// 树结构中的单位树节点，对应机关账的dmlevcod
        /// </summary>
        private string dmLevCod = "";
        /// <summary>
        /// 树结构中的单位树节点，对应单位名称
        /// </summary>
        private string dmCpt = "";
        /// <summary>
        /// 树结构中的节点，对应是否还有包含下级节点
        /// </summary>
        private bool hasChildren = false;
        /// <summary>
        /// 树结构中的节点，對應夾級，为以后统一使用dmparntlev代替dmLevCod
        /// </summary>
        private string dmparentlev = "";
        /// <summary>
        /// 树结构中的节点，對應檢索碼
        /// </summary>
        private string inpAbr = "";

         /// <summary>
        /// 树结构中的节点，對應排序
        /// </summary>
        private string inpFrq;
        /// <summary>
        /// 树结构中的节点，對應提示語
        /// </summary>
        private string title;

        /// <summary>
        /// 树结构中是否虚拟部门，對應掛接位置無部门
        /// </summary>
        private bool isvirtual = false;

        /// <summary>
        /// 树结构中是否虚拟部门，對應掛接位置無部门
        /// </summary>
        private string nodeclass = "";

        /// <summary>
        /// 节点类型 1Root 、2Group 、3Node 、4DW，
        /// </summary>
        public string NodeType
        {
            get { return nodeType; }
            set { nodeType = value; }
        }
        /// <summary>
        /// 机构树组，对应组织机构族类
        /// </summary>
        public string Group
        {
            get { return group; }
            set { group = value; }
        }
        /// <summary>
        /// 组织机构树节点，对应组织机构实体
        /// </summary>
        public string Node
        {
            get { return node; }
            set { node = value; }
        }
        /// <summary>
        /// 实体类型，不同的国库的实体类型不同。因为有的归口存在下级归口，所以需要树中区分出不同类型的树节点
        /// </summary>
        public string TreeJb02Type
        {
            get { return treejb02type; }
            set { treejb02type = value; }
        }
        /// <summary>
        /// 树结构中的归口树节点
        /// </summary>
        public string GuiKou
        {
            get { return guiKou; }
            set { guiKou = value; }
        }
        /// <summary>
        /// 树结构中的单位树节点
        /// </summary>
        public string DmCod
        {
            get { return dmCod; }
            set { dmCod = value; }
        }
        /// <summary>
        /// 树结构中的单位树节点，对应机关账的dmlevcod
        /// </summary>
        public string DmLevCod
        {
            get { return dmLevCod; }
            set { dmLevCod = value; }
        }
        /// <summary>
        /// 树结构中的单位树节点，对应单位名称
        /// </summary>
        public string DmCpt
        {
            get { return dmCpt; }
            set { dmCpt = value; }
        }
        /// <summary>
        /// 树结构中的节点，对应是否还有包含下级节点
        /// </summary>
        public bool HasChildren
        {
            get { return hasChildren; }
            set { hasChildren = value; }
        }
        /// <summary>
        /// 树结构中的节点，对應夾級，为以后统一使用dmparntlev代替dmLevCod
        /// </summary>
        public string DmParentLev
        {
            get { return dmparentlev; }
            set { dmparentlev = value; }
        }
        /// <summary>
        /// 树结构中的节点，對應檢索碼
        /// </summary>
        public string InpAbr
        {
            get { return inpAbr; }
            set { inpAbr = value; }

        }
        /// <summary>
        /// 树结构中的节点，對應排序
        /// </summary>
        public string InpFrq
        {
            get { return inpFrq; }
            set { inpFrq = value; }

        }

        /// <summary>
        /// 树结构中的节点，對應提示語
        /// </summary>
        public string titlevalue
        {
            get { return title; }
            set { title = value; }
        }
        /// <summary>
        /// 树结构中是否虚拟部门，對應掛接位置無部门
        /// </summary>
        public bool Isvirtual
        {
            get { return isvirtual; }
            set { isvirtual = value; }
        }

        /// <summary>
        /// 树结构中是否虚拟部门，對應掛接位置無部门
        /// </summary>
        public string NodeClass
        {
            get { return nodeclass; }
            set { nodeclass = value; }
        }

    }
}
