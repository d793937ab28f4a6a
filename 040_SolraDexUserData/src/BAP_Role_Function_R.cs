/*
 * Serializable record tying a function id to a role id under its own row id Rid, together with an
 * integer RightValue; each property only reads or writes its backing field, so no value is
 * checked.
 */
using System;

namespace SolraDex.User.Data
{
    /// <summary>
    /// BAP_Role_Function_R Data Model.
    /// </summary>
    [Serializable]
    public class BAP_Role_Function_R
    {
        #region Field

        /// <summary>
        /// All three Guid fields start as Guid.Empty until assigned, so two fresh instances carry
        /// equal ids.
        /// </summary>
        private Guid _Rid;
        private Guid _FunctionID;
        private Guid _RoleID;
        /// <summary>
        /// Defaults to 0 and accepts any int, negative values included.
        /// </summary>
        private int _RightValue;
        #endregion

        #region Property

        /// <summary>
        /// Rid
        /// </summary>
        public Guid Rid
        {
            get
            {
                return _Rid;
            }
            set
            {
                _Rid = value;
            }
        }

        /// <summary>
        /// FunctionID
        /// </summary>
        public Guid FunctionID
        {
            get
            {
                return _FunctionID;
            }
            set
            {
                _FunctionID = value;
            }
        }

        /// <summary>
        /// RoleID
        /// </summary>
        public Guid RoleID
        {
            get
            {
                return _RoleID;
            }
            set
            {
                _RoleID = value;
            }
        }

        /// <summary>
        /// RightValue
        /// </summary>
        public int RightValue
        {
            get
            {
                return _RightValue;
            }
            set
            {
                _RightValue = value;
            }
        }
        #endregion

    }
}
