/*
 * Serializable record for one tree node: its own id, a parent id, a physical node id, names, a
 * type byte, a registration flag, admin and contact details, a password string, a computer id and
 * a description. Properties only read and write their fields, so nothing links ParentID to another
 * node or checks any value.
 */
using System;

namespace SolraDex.User.Data
{
	/// <summary>
	/// Z_NodeTree Data Model.
	/// </summary>
	[Serializable]
	public class Z_NodeTree_del
	{
        /// <summary>
        /// Leaves every field at its default: strings null, Guids Guid.Empty, IsRegisted false and
        /// NodeType 0.
        /// </summary>
        public Z_NodeTree_del()
        { }
        public Z_NodeTree_del(Guid nodeID)
        {
        }

        #region Field

        /// <summary>
        /// String fields have no initializer, so unlike BJ108's strings they read as null until
        /// set.
        /// </summary>
        private string _FullName;
        /// <summary>
        /// Defaults to false until IsRegisted is set.
        /// </summary>
        private bool _IsRegisted;
        /// <summary>
        /// A byte, so NodeType holds only 0 to 255; assigning an int needs a cast, and an unchecked
        /// cast keeps the low 8 bits, e.g. (byte)300 gives 44.
        /// </summary>
        private byte _NodeType;
        private string _Password;
        private string _AdminName;
        private string _Description;
        /// <summary>
        /// ParentID, NodeID and PhysicalNodeID are independent Guids; a new instance has all three
        /// at Guid.Empty, so ParentID equals NodeID until one of them is set.
        /// </summary>
        private Guid _ParentID;
        private Guid _NodeID;
        private Guid _PhysicalNodeID;
        private string _Name;
        private string _ContactPhone;
        /// <summary>
        /// ComputerID is a string, not a Guid like the id fields, so it is stored as given with no
        /// format check.
        /// </summary>
        private string _ComputerID;
        #endregion

        #region Property

        /// <summary>
        /// FullName
        /// </summary>
        public string FullName
        {
            get
            {
                return _FullName;
            }
            set
            {
                _FullName = value;
            }
        }

        /// <summary>
        /// IsRegisted
        /// </summary>
        public bool IsRegisted
        {
            get
            {
                return _IsRegisted;
            }
            set
            {
                _IsRegisted = value;
            }
        }

        /// <summary>
        /// NodeType
        /// </summary>
        public byte NodeType
        {
            get
            {
                return _NodeType;
            }
            set
            {
                _NodeType = value;
            }
        }

        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }

        /// <summary>
        /// AdminName
        /// </summary>
        public string AdminName
        {
            get
            {
                return _AdminName;
            }
            set
            {
                _AdminName = value;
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
        /// ParentID
        /// </summary>
        public Guid ParentID
        {
            get
            {
                return _ParentID;
            }
            set
            {
                _ParentID = value;
            }
        }

        /// <summary>
        /// NodeID
        /// </summary>
        public Guid NodeID
        {
            get
            {
                return _NodeID;
            }
            set
            {
                _NodeID = value;
            }
        }

        /// <summary>
        /// PhysicalNodeID
        /// </summary>
        public Guid PhysicalNodeID
        {
            get
            {
                return _PhysicalNodeID;
            }
            set
            {
                _PhysicalNodeID = value;
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// ContactPhone
        /// </summary>
        public string ContactPhone
        {
            get
            {
                return _ContactPhone;
            }
            set
            {
                _ContactPhone = value;
            }
        }

        /// <summary>
        /// ComputerID
        /// </summary>
        public string ComputerID
        {
            get
            {
                return _ComputerID;
            }
            set
            {
                _ComputerID = value;
            }
        }
        #endregion

	}
}
