/*
 * Serializable record linking a function id to a group id under its own row id Rid; all three are
 * Guids that default to Guid.Empty and the properties only read and write them.
 */
using System;

namespace SolraDex.User.Data
{
	/// <summary>
	/// Function_Group_R Data Model.
	/// </summary>
	[Serializable]
	public class s_Function_Group_R
	{
        #region Field

        /// <summary>
        /// Nothing here checks that FunctionId and GroupId are set, so a fresh instance carries
        /// Guid.Empty for both.
        /// </summary>
        private Guid _Rid;
        private Guid _FunctionId;
        private Guid _GroupId;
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
        /// FunctionId
        /// </summary>
        public Guid FunctionId
        {
            get
            {
                return _FunctionId;
            }
            set
            {
                _FunctionId = value;
            }
        }

        /// <summary>
        /// GroupId
        /// </summary>
        public Guid GroupId
        {
            get
            {
                return _GroupId;
            }
            set
            {
                _GroupId = value;
            }
        }
        #endregion

	}
}
