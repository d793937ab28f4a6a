/*
 * Holds the settings of one column in a display template, with no behaviour beyond get and set.
 * DisplayTemplateId links the column to its template. TblCod and FldCod name the source table and
 * field, and DmGrp names a code group. PIndex sets the order. The Link fields carry link URL,
 * style and event text, and the two flags control visibility and whether the column appears in the
 * filter list. ColumnId gets a new Guid when the object is created. Every string field starts as
 * "" rather than null, so callers can concatenate or compare strings without null checks.
 */
using System;
namespace SolraDex.Dyxxgl.Data
{
    //table:BAP_QUERY_DISPLAY_COLUMNS的实体类
    /// <summary>
    /// 显示模板字段信息实体类
    /// </summary>
    public class BAP_QUERY_DISPLAY_COLUMNS
    {
        //字段
        private System.Guid columnId = System.Guid.NewGuid();
        /// <summary>
        /// Not set at construction, so the column belongs to no template until a caller assigns
        /// this value.
        /// </summary>
        private System.Guid displayTemplateId;
        private string columnName = "";
        private string dataType = "";
        private string tblCod = "";
        private string fldCod = "";
        private string dmGrp = "";
        private string columnSource = "";
        /// <summary>
        /// Defaults to 0, so unsorted columns all share the same position until it is set.
        /// </summary>
        private int pIndex;
        private string link_Url = "";
        private string link_Style = "";
        private string link_Event = "";
        /// <summary>
        /// Both flags start false, so a new column is hidden and left out of the filter list until
        /// it is set.
        /// </summary>
        private bool isVisible;
        private bool isFilter;

        //属性
        /// <summary>
        /// 显示模板字段Id
        /// </summary>
        public System.Guid ColumnId { get { return this.columnId; } set { this.columnId = value; } }

        /// <summary>
        /// 显示模板Id
        /// </summary>
        public System.Guid DisplayTemplateId { get { return this.displayTemplateId; } set { this.displayTemplateId = value; } }

        /// <summary>
        /// 字段名称
        /// </summary>
        public string ColumnName { get { return this.columnName; } set { this.columnName = value; } }

        /// <summary>
        /// 字段类型
        /// </summary>
        public string DataType { get { return this.dataType; } set { this.dataType = value; } }

        /// <summary>
        /// 表代码
        /// </summary>
        public string TblCod { get { return this.tblCod; } set { this.tblCod = value; } }

        /// <summary>
        /// 字段代码
        /// </summary>
        public string FldCod { get { return this.fldCod; } set { this.fldCod = value; } }

        /// <summary>
        /// 代码组代码
        /// </summary>
        public string DmGrp { get { return this.dmGrp; } set { this.dmGrp = value; } }

        /// <summary>
        /// 栏目来源
        /// </summary>
        public string ColumnSource { get { return this.columnSource; } set { this.columnSource = value; } }

        /// <summary>
        /// 排序
        /// </summary>
        public int PIndex { get { return this.pIndex; } set { this.pIndex = value; } }

        /// <summary>
        /// 链接地址
        /// </summary>
        public string Link_Url { get { return this.link_Url; } set { this.link_Url = value; } }

        /// <summary>
        /// 链接样式
        /// </summary>
        public string Link_Style { get { return this.link_Style; } set { this.link_Style = value; } }

        /// <summary>
        /// 链接事件
        /// </summary>
        public string Link_Event { get { return this.link_Event; } set { this.link_Event = value; } }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool IsVisible { get { return this.isVisible; } set { this.isVisible = value; } }

        /// <summary>
        /// 是否存放到查询条件下拉列表中
        /// </summary>
        public bool IsFilter { get { return this.isFilter; } set { this.isFilter = value; } }
    }
}
