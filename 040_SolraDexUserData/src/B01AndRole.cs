/*
 * Serializable holder of three code strings, a parent id, a parent level, a check flag and a role
 * id; each property only reads or writes its own field, with no checks.
 */
using System;

namespace SolraDex.User.Data
{
    /// <summary>
    /// B01AndRole Businese Entity.
    /// </summary>
    [Serializable]
    public class B01AndRole
    {
        /// <summary>
        /// Dmcod, Dmcpt and Bjxb0101 start as empty strings, so they read as "" rather than null
        /// until assigned; ParentID and Roleid start as null.
        /// </summary>
        private string dmcod = "";
        public string Dmcod
        {
            get { return dmcod; }
            set { dmcod = value; }
        }
        private string dmcpt = "";
        public string Dmcpt
        {
            get { return dmcpt; }
            set { dmcpt = value; }
        }
        private string bjxb0101 = "";
        public string Bjxb0101
        {
            get { return bjxb0101; }
            set { bjxb0101 = value; }
        }

        private string parentID;
        //BJ108中的parentID字段
        public string ParentID
        {
            get { return parentID; }
            set { parentID = value; }
        }

        /// <summary>
        /// Unset, DmParentLev reads 0 and IfCheck reads false.
        /// </summary>
        private int dmParentLev;
        public int DmParentLev
        {
            get { return dmParentLev; }
            set { dmParentLev = value; }
        }

        private bool ifCheck;
        public bool IfCheck
        {
            get { return ifCheck; }
            set { ifCheck = value; }
        }

        private string roleid;
        public string Roleid
        {
            get { return roleid; }
            set { roleid = value; }
        }
        #region Constructors
        public B01AndRole()
        {
        }
        #endregion
    }
}
