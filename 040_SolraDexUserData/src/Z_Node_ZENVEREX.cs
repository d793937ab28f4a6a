/*
 * A plain node record made of an ID, a parent ID, names, a type byte and a parent name, with no
 * behaviour. Each new instance gets its own random NodeID. ParentID starts as Guid.Empty, FullName
 * and Name start as empty strings, NodeType starts at 0, and ParName starts as null.
 */
using System;

namespace SolraDex.User.Data
{
	/// <summary>
	/// Z_Node_ZENVEREX 的摘要说明。
	/// </summary>
	public class Z_Node_ZENVEREX
	{
		#region Attributes.
		/// <summary>
		/// Guid.NewGuid() runs once per construction, so two new nodes never share an ID unless one
		/// is assigned.
		/// </summary>
		private Guid nodeID = Guid.NewGuid();
		private Guid parentID; 
		private string fullName = "";
		private string name = "";
		private byte nodeType = 0;
		#endregion

		#region Constructors.
		public Z_Node_ZENVEREX()
		{
		}
		#endregion
		#region IPersistent Members
		public Guid NodeID {get {return nodeID;} set {nodeID=value;}}
		public Guid ParentID {get {return parentID;} set {parentID=value;}}
		public string FullName {get {return fullName;} set {fullName=value;}}
		public string Name {get {return name;} set {name=value;}}
		public byte NodeType {get {return nodeType;} set {nodeType=value;}}
		/// <summary>
		/// Unlike name and fullName, this field has no initializer and stays null until set.
		/// </summary>
		private string parname;
		public string ParName {get {return parname;} set {parname=value;}}

		#endregion

	}
}
