/*
 * Holds one row linking a query template to a group, as plain get/set properties: the link's own
 * RID plus the GroupID and QueryTemplateID it joins. Each is a Guid that stays Guid.Empty until
 * assigned.
 */
using System;
namespace SolraDex.User.Data
{
    /// <summary>
    /// 实体类s_Query_Template_Group_R
    /// </summary>
    public class s_Query_Template_Group_R
    {
        public s_Query_Template_Group_R()
        { }
        #region Model
        private Guid _rid;
        private Guid _groupid;
        private Guid _querytemplateid;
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
        public Guid QueryTemplateID
        {
            set { _querytemplateid = value; }
            get { return _querytemplateid; }
        }
        #endregion Model

    }
}
