/*
 * Serializable record for one coded entry, carrying string codes, a group, a parent code, input
 * abbreviations, a description, an input frequency, an order number, an attribute number and an
 * enabled flag, and tied to a tree node through NodeID. Every property reads and writes its field
 * directly; the only logic is that a new instance gets a freshly generated ID.
 */
using System;

namespace SolraDex.User.Data
{
    /// <summary>
    /// BJ108 Data Model.
    /// </summary>
    [Serializable]
    public class BJ108
    {
        /// <summary>
        /// Guid.NewGuid() runs for every instance, so two objects built with the constructor never
        /// share an ID; assigning ID replaces the generated value.
        /// </summary>
        private Guid id = Guid.NewGuid();				//唯一标识符
        /// <summary>
        /// String fields start as "" rather than null, so DmAbr1 and the other strings can be
        /// concatenated or compared without a null check until someone sets them to null.
        /// </summary>
        private string dmcod = "";						//编码
        /// <summary>
        /// Unlike id, nodeID is not generated and stays Guid.Empty until NodeID is set.
        /// </summary>
        private Guid nodeID;							//所属树节点ID
        private string dmGrp = "";						//编码分组
        private string dmCpt = "";						//字典内容附注
        private string dmLevCod = "";					//上级代码
        private string dmAbr1 = "";
        private string dmAbr2 = "";
        private string inpAbr = "";						//输入代码
        private string dmHnd = "";						//中文说明
        /// <summary>
        /// The int fields default to 0, so entries with no DmOrder set all tie at 0 when sorted by
        /// it.
        /// </summary>
        private int inpFrq;								//录入频度
        private int yesPrv;
        private int dmOrder;							//代码排序
        private int attribute;		                    //编码属性
        /// <summary>
        /// Defaults to false, so a new entry reports IsCanUse false until enabled.
        /// </summary>
        private bool isCanUse;							//是否启用


        #region Constructors
        /// <summary>
        /// Field initializers have already run here, giving a new ID and empty strings; the
        /// constructor adds nothing.
        /// </summary>
        public BJ108()
        {
        }
        #endregion

        #region Property
        /// <summary>
        /// 唯一标识符
        /// </summary>
        public Guid ID
        {
            set { this.id = value; }
            get { return this.id; }
        }
        /// <summary>
        /// 编码
        /// </summary>
        public string Dmcod
        {
            set { this.dmcod = value; }
            get { return this.dmcod; }
        }
        /// <summary>
        /// 所属树节点ID
        /// </summary>
        public Guid NodeID
        {
            set { this.nodeID = value; }
            get { return this.nodeID; }
        }
        /// <summary>
        /// 编码分组
        /// </summary>
        public string DmGrp
        {
            set { this.dmGrp = value; }
            get { return this.dmGrp; }
        }
        /// <summary>
        /// 字典内容附注
        /// </summary>
        public string DmCpt
        {
            set { this.dmCpt = value; }
            get { return this.dmCpt; }
        }
        /// <summary>
        /// 上级代码
        /// </summary>
        public string DmLevCod
        {
            set { this.dmLevCod = value; }
            get { return this.dmLevCod; }
        }
        public string DmAbr1
        {
            set { this.dmAbr1 = value; }
            get { return this.dmAbr1; }
        }
        public string DmAbr2
        {
            set { this.dmAbr2 = value; }
            get { return this.dmAbr2; }
        }
        /// <summary>
        /// 输入代码
        /// </summary>
        public string InpAbr
        {
            set { this.inpAbr = value; }
            get { return this.inpAbr; }
        }
        /// <summary>
        /// 中文说明
        /// </summary>
        public string DmHnd
        {
            set { this.dmHnd = value; }
            get { return this.dmHnd; }
        }
        /// <summary>
        /// 录入频度
        /// </summary>
        public int InpFrq
        {
            set { this.inpFrq = value; }
            get { return this.inpFrq; }
        }
        public int YesPrv
        {
            set { this.yesPrv = value; }
            get { return this.yesPrv; }
        }
        /// <summary>
        /// 代码排序
        /// </summary>
        public int DmOrder
        {
            set { this.dmOrder = value; }
            get { return this.dmOrder; }
        }
        /// <summary>
        /// 编码属性
        /// </summary>
        public int Attribute
        {
            set { this.attribute = value; }
            get { return this.attribute; }
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsCanUse
        {
            set { this.isCanUse = value; }
            get { return this.isCanUse; }
        }
        #endregion

    }
}
