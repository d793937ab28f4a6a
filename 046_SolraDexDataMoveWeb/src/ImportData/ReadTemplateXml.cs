/*
 * Holds the data shapes for a sheet import template: a table record owns two lists, one of single
 * cells placed by row and column, and one of repeating columns placed by column only.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolraDex.DataMove.Web.ImportData
{
    /// <summary>
    /// Both lists are created empty rather than null, so callers can add to them directly.
    /// </summary>
    class MTable
    {
        // 表名
        public string Name;
        //Sheet 索引下标
        public int SheetIndex;
        // 是否是多条数据的表
        public bool Multi;
        //读取开始行列
        public int StartRow;
        //读取结束行列
        public int EndRow;
        // 判断表是否必须填
        public int isMust;
        //记录非循环区中的内容
        public List<MFillSet> lstMFillSets = new List<MFillSet>();
        // 循环区中的字段名
        public List<MColumn> lstMColumns = new List<MColumn>();
    }

    /// <summary>
    /// Placed by both Row and Col, unlike MColumn.
    /// </summary>
    class MFillSet
    {
        //字段名称
        public string Name;
        // 所在的行
        public int Row;
        // 所在的列
        public int Col;
        // 判读该项是否必填
        public int isMust;
        // 引起的外部代码表
        public string ReferenceTable;
        // 当为空时，默认值
        public string DefaultValue;
        // 该值是否有对应的外部代码表
        public int isHaveCode;
        // 允许的最大长度
        public int maxLength;

    }

    /// <summary>
    /// Has no Row field, so it gives only a column position.
    /// </summary>
    class MColumn
    {
        //字段名称
        public string Name;
        // 所在的列
        public int Col;
        // 判读该项是否必填
        public int isMust;
        // 引起的外部代码表
        public string ReferenceTable;
        // 当为空时，默认值
        public string DefaultValue;
        // 该值是否有对应的外部代码表
        public int isHaveCode;
        // 允许的最大长度
        public int maxLength;
    }
}
