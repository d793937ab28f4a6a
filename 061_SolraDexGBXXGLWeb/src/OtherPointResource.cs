/*
 * Plain holder for one resource entry tied to a selection point: a point ID, two values, and a
 * type, name and description. All are strings, and the class does nothing beyond storing them.
 */
namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// 临时资源类-比对から兼职用
    /// </summary>
    public class OtherPointResource
    {
        #region conductor 构造函数

        /// <summary>
        /// Leaves every property at its empty-string default.
        /// </summary>
        public OtherPointResource()
        { 
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OtherPointResource(string pointid, string val1, string val2, string typ,string nam,string des)
        {
            // Arguments map in order to point ID, ResourceValue, ResourceAdditionalValue, type,
            // name and description; type comes before name in the parameter list.
            this.BelongPointID = pointid;
            this.ResourceValue = val1;
            this.ResourceAdditionalValue = val2;
            this.BelongResourceName = nam;
            this.BelongResourcetDesc = des;
            this.BelongResourcetType = typ;
        }
         #endregion

        #region Fields

        /// <summary>
        /// Fields start as "", so a property never set reads as an empty string, not null. The
        /// setters store null unchanged.
        /// </summary>
        string belongPointID = "";
        string resourceValue = "";
        string resourceAdditionalValue = "";
        string type = "";
        string name = "";
        string desc = "";
        

        #endregion


        #region 复合资源除本身资料库物理字段外的扩展字段
        /// <summary>
        /// 选拔节点
        /// </summary>
        public string BelongPointID
        {
            get { return this.belongPointID; }
            set { this.belongPointID = value; }
        }

        /// <summary>
        /// 资源值1
        /// </summary>
        public string ResourceValue
        {
            get { return this.resourceValue; }
            set { this.resourceValue = value; }
        }


        /// <summary>
        /// 资源值2
        /// </summary>
        public string ResourceAdditionalValue
        {
            get { return this.resourceAdditionalValue; }
            set { this.resourceAdditionalValue = value; }
        }


        /// <summary>
        /// 资源类型
        /// </summary>
        public string BelongResourcetType
        {
            get { return this.type; }
            set { this.type = value; }
        }


        /// <summary>
        /// 资源名称中文
        /// </summary>
        public string BelongResourceName
        {
            get { return this.name; }
            set { this.name = value; }
        }


        /// <summary>
        /// 资源描述
        /// </summary>
        public string BelongResourcetDesc
        {
            get { return this.desc; }
            set { this.desc = value; }
        }


        #endregion
    }
}
