/*
 * Holds one row linking an input template to a group, as plain get/set properties: the link's own
 * RID plus the InputTemplateID and GroupID it joins. Each is a Guid that stays Guid.Empty until
 * assigned.
 */
using System;
namespace SolraDex.User.Data
{
    /// <summary>
    /// 实体类s_Input_Template_Group_R
    /// </summary>
    public class s_Input_Template_Group_R
    {
        public s_Input_Template_Group_R()
        { }
        #region Model
        private Guid _inputtemplateid;
        private Guid _rid;
        private Guid _groupid;
        public Guid InputTemplateID
        {
            set { _inputtemplateid = value; }
            get { return _inputtemplateid; }
        }
        public Guid RID
        {
            set { _rid = value; }
            get { return _rid; }
        }
        public Guid GroupID
        {
            set { _groupid = value; }
            get { return _groupid; }
        }
        #endregion Model

    }
}
