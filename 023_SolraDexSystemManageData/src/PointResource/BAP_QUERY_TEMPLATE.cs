/*
 * Holds one query template record as plain get/set properties with no behaviour of its own, so
 * callers fill and read TemplateSQL, MainTable, MainField, WhereSQL, JoinSQL, ParamHtml and the
 * other fields directly.
 */
namespace SolraDex.SystemManage.Data.PointResource
{
    using SolraDex.BAP.Util;

    /// <summary>
    /// With no access modifier the class is internal, visible only inside this assembly. Every
    /// property wraps its backing field without checks, so the string properties start as null and
    /// PubStatus starts as 0.
    /// </summary>
    class BAP_QUERY_TEMPLATE
    {
        public int PubStatus
        {
            get { return _PubStatus; }
            set { _PubStatus = value; }
        }
        private int _PubStatus;
        public string TemplateName
        {
            get { return _TemplateName; }
            set { _TemplateName = value; }
        }
        private string _TemplateName;
        public string Template_Desc
        {
            get { return _Template_Desc; }
            set { _Template_Desc = value; }
        }
        private string _Template_Desc;
        public string TemplateSQL
        {
            get { return _TemplateSQL; }
            set { _TemplateSQL = value; }
        }
        private string _TemplateSQL;
        public string MainTable
        {
            get { return _MainTable; }
            set { _MainTable = value; }
        }
        private string _MainTable;
        public string MainField
        {
            get { return _MainField; }
            set { _MainField = value; }
        }
        private string _MainField;
        public string WhereSQL
        {
            get { return _WhereSQL; }
            set { _WhereSQL = value; }
        }
        private string _WhereSQL;
        public string JoinSQL
        {
            get { return _JoinSQL; }
            set { _JoinSQL = value; }
        }
        private string _JoinSQL;
        public string ParamHtml
        {
            get { return _ParamHtml; }
            set { _ParamHtml = value; }
        }
        private string _ParamHtml;
        public string GroupID
        {
            get { return _GroupID; }
            set { _GroupID = value; }
        }
        private string _GroupID;
        /// <summary>
        /// IsAdvanced is a string here, while s_Query_Template keeps IsAdvanced as a bool, so a
        /// value moved between the two classes has to be converted.
        /// </summary>
        public string IsAdvanced
        {
            get { return _IsAdvanced; }
            set { _IsAdvanced = value; }
        }
        private string _IsAdvanced;
        public string PIndex
        {
            get { return _PIndex; }
            set { _PIndex = value; }
        }
        private string _PIndex;
        public string Sql_Desc
        {
            get { return _Sql_Desc; }
            set { _Sql_Desc = value; }
        }
        private string _Sql_Desc;

    }
}
