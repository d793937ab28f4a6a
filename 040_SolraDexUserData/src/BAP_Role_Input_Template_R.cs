/*
 * Holds one row linking a role to an input template, as plain properties with no logic. It stores
 * the link's own Rid, the InputTemplateID and RoleID it joins, and an integer RightValue kept with
 * the link.
 */
using System;

namespace SolraDex.User.Data
{
    public class BAP_Role_Input_Template_R
    {
        public BAP_Role_Input_Template_R()
        {

        }
        private Guid _Rid;
        private Guid _InputTemplateID;
        private Guid _RoleID;
        private int _RightValue;


        public Guid Rid
        {
            set { _Rid = value; }
            get { return _Rid; }
        }
        public Guid InputTemplateID
        {
            set { _InputTemplateID = value; }
            get { return _InputTemplateID; }
        }
        public Guid RoleID
        {
            set { _RoleID = value; }
            get { return _RoleID; }
        }
        public int RightValue
        {
            set { _RightValue = value; }
            get { return _RightValue; }
        }
    }
}
