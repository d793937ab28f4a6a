/*
 * Holds one query template record as plain get/set properties with no logic. It stores the id,
 * name and description, type id, node, group and ordering number, the template SQL with its join
 * and where parts, the main table and field, the parameter HTML and an advanced flag. It carries
 * the same fields as BAP_QUERY_TEMPLATE, except that the order value is named Porder instead of
 * PIndex. s_Query_Template_Group.FunctionChildren creates instances and sets only TemplateID and
 * TemplateName.
 */
using System;

namespace SolraDex.User.Data
{
    public class s_Query_Template
    {
        public s_Query_Template()
        { }
        #region Model
        private string _paramhtml;
        private string _templatesql;
        private bool _isadvanced;
        private Guid _templateid;
        private int _porder;
        /// <summary>
        /// GroupId is a string, so a group Guid must be converted with ToString before it is
        /// assigned.
        /// </summary>
        private string _groupid;
        private string _wheresql;
        private Guid _nodeid;
        private string _maintable;
        private string _template_desc;
        private string _templatename;
        private string _joinsql;
        private string _mainfield;
        /// <summary>
        /// TypeID stays Guid.Empty until assigned; FunctionChildren does not set it.
        /// </summary>
        private Guid _typeid;
        public string ParamHtml
        {
            set { _paramhtml = value; }
            get { return _paramhtml; }
        }
        public string TemplateSQL
        {
            set { _templatesql = value; }
            get { return _templatesql; }
        }
        public bool IsAdvanced
        {
            set { _isadvanced = value; }
            get { return _isadvanced; }
        }
        public Guid TemplateID
        {
            set { _templateid = value; }
            get { return _templateid; }
        }
        public int Porder
        {
            set { _porder = value; }
            get { return _porder; }
        }
        public string GroupId
        {
            set { _groupid = value; }
            get { return _groupid; }
        }
        public string WhereSQL
        {
            set { _wheresql = value; }
            get { return _wheresql; }
        }
        public Guid NodeID
        {
            set { _nodeid = value; }
            get { return _nodeid; }
        }
        public string MainTable
        {
            set { _maintable = value; }
            get { return _maintable; }
        }
        public string Template_Desc
        {
            set { _template_desc = value; }
            get { return _template_desc; }
        }
        public string TemplateName
        {
            set { _templatename = value; }
            get { return _templatename; }
        }
        public string JoinSQL
        {
            set { _joinsql = value; }
            get { return _joinsql; }
        }
        public string MainField
        {
            set { _mainfield = value; }
            get { return _mainfield; }
        }
        public Guid TypeID
        {
            set { _typeid = value; }
            get { return _typeid; }
        }
        #endregion Model
    }
}
