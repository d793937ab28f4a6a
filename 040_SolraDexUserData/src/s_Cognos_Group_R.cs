/*
 * Holds one link between a resource id and a group id, the same pair the queries in s_CognosOption
 * join through s_Cognos_Group_R. Rid starts as a fresh random GUID.
 */
using System;

namespace SolraDex.User.Data
{
    ///<summary>
    ///s_Cognos_Group_R
    ///</summary>
    public class s_Cognos_Group_R
    {
        public s_Cognos_Group_R()
        {
        }

        private System.Guid rid = System.Guid.NewGuid();
        private System.Guid cognosID;
        private System.Guid groupId;

        public System.Guid Rid
        {
            set { rid = value; }
            get { return rid; }
        }

        public System.Guid CognosID
        {
            set { cognosID = value; }
            get { return cognosID; }
        }

        public System.Guid GroupId
        {
            set { groupId = value; }
            get { return groupId; }
        }

    }
}
