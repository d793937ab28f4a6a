/*
 * Serializable record for one function entry: its id, name, code value, URL, icon path,
 * description, an order number, a status number and the node it belongs to. Properties are plain
 * field accessors with no checks. s_Function_Group.FunctionChildren creates these from query rows
 * but fills only FunctionId and FunctionName, so the rest keep their defaults there.
 */
using System;

namespace SolraDex.User.Data
{
    /// <summary>
    /// Function Data Model.
    /// </summary>
    [Serializable]
    public class S_Function
    {
        #region Field

        /// <summary>
        /// Int fields default to 0 and Guid fields to Guid.Empty.
        /// </summary>
        private int _PubStatus;
        private Guid _NodeId;
        /// <summary>
        /// String fields here default to null, not "" as in BJ108, so code formatting URL,
        /// ICON_PATH or Description must allow for null.
        /// </summary>
        private string _ICON_PATH;
        private string _Description;
        /// <summary>
        /// Porder is only stored; nothing in this class orders entries by it.
        /// </summary>
        private int _Porder;
        private string _CodeValue;
        /// <summary>
        /// When filled by s_Function_Group.FunctionChildren, a NULL name column arrives as ""
        /// because DBNull.ToString() returns an empty string.
        /// </summary>
        private string _FunctionName;
        private string _URL;
        /// <summary>
        /// FunctionChildren sets this by casting the FunctionId column to Guid, so that column must
        /// hold a non-null uniqueidentifier.
        /// </summary>
        private Guid _FunctionId;
        #endregion

        #region Property

        /// <summary>
        /// PubStatus
        /// </summary>
        public int PubStatus
        {
            get
            {
                return _PubStatus;
            }
            set
            {
                _PubStatus = value;
            }
        }

        /// <summary>
        /// NodeId
        /// </summary>
        public Guid NodeId
        {
            get
            {
                return _NodeId;
            }
            set
            {
                _NodeId = value;
            }
        }

        /// <summary>
        /// ICON_PATH
        /// </summary>
        public string ICON_PATH
        {
            get
            {
                return _ICON_PATH;
            }
            set
            {
                _ICON_PATH = value;
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        /// <summary>
        /// Porder
        /// </summary>
        public int Porder
        {
            get
            {
                return _Porder;
            }
            set
            {
                _Porder = value;
            }
        }

        /// <summary>
        /// CodeValue
        /// </summary>
        public string CodeValue
        {
            get
            {
                return _CodeValue;
            }
            set
            {
                _CodeValue = value;
            }
        }

        /// <summary>
        /// FunctionName
        /// </summary>
        public string FunctionName
        {
            get
            {
                return _FunctionName;
            }
            set
            {
                _FunctionName = value;
            }
        }

        /// <summary>
        /// URL
        /// </summary>
        public string URL
        {
            get
            {
                return _URL;
            }
            set
            {
                _URL = value;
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
        #endregion

    }
}
