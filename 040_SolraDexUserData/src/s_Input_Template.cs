/*
 * Holds one input template record as plain get/set properties with no logic. It stores the id and
 * name, the group and node it belongs to, a URL and icon path, a TblCod text value, a description,
 * a publication status and an ordering number. s_Input_Template_Group.FunctionChildren creates
 * instances but fills only InputTemplateID and TemplateName, so the other fields keep their
 * defaults.
 */
using System;
namespace SolraDex.User.Data
{
    /// <summary>
    /// 实体类s_Input_Template
    /// </summary>
    public class s_Input_Template
    {
        public s_Input_Template()
        { }
        #region Model
        private int _pubstatus;
        private string _icon_path;
        private int _porder;
        private string _description;
        /// <summary>
        /// TemplateGroup is a Guid, unlike the string GroupId used by the query template classes.
        /// </summary>
        private Guid _templategroup;
        private string _url;
        private Guid _nodeid;
        private string _tblcod;
        private string _templatename;
        private Guid _inputtemplateid;
        public int PubStatus
        {
            set { _pubstatus = value; }
            get { return _pubstatus; }
        }
        public string ICON_PATH
        {
            set { _icon_path = value; }
            get { return _icon_path; }
        }
        public int Porder
        {
            set { _porder = value; }
            get { return _porder; }
        }
        public string Description
        {
            set { _description = value; }
            get { return _description; }
        }
        public Guid TemplateGroup
        {
            set { _templategroup = value; }
            get { return _templategroup; }
        }
        public string URL
        {
            set { _url = value; }
            get { return _url; }
        }
        public Guid NodeID
        {
            set { _nodeid = value; }
            get { return _nodeid; }
        }
        public string TblCod
        {
            set { _tblcod = value; }
            get { return _tblcod; }
        }
        public string TemplateName
        {
            set { _templatename = value; }
            get { return _templatename; }
        }
        public Guid InputTemplateID
        {
            set { _inputtemplateid = value; }
            get { return _inputtemplateid; }
        }
        #endregion Model
    }
}
