/*
 * A plain data holder for one query template type node, used to build a tree of types and to carry
 * the query templates attached to each node. CodeID starts as a fresh Guid, so a new instance
 * already has a distinct key before it is saved. ParentID links a node to its parent by key. The
 * DAO fills the Parent and Children references when it assembles the whole tree in memory. It
 * fills HasChildren, TemplateID_String, BAP_QUERY_TEMPLATEs and the InputTemplate fields from
 * extra queries, or from a merged review result.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.Query.Data
{
    public class BAP_CT_QUERY_TEMPLATE_TYPE
    {
      /// <summary>
      /// Each new instance gets its own random key; a loaded or assigned value replaces it.
      /// </summary>
      private System.Guid codeID =System.Guid.NewGuid();

        private string codeName = "";

        private string description = "";

        private string codeValue = "";

        private int pIndex;

        /// <summary>
        /// Stays Guid.Empty until set. The DAO treats a node as a root when this equals its own
        /// CodeID or points at no loaded row.
        /// </summary>
        private System.Guid parentID;

        private int pUB_STATUS;

        private bool hasChildren;

        /// <summary>
        /// Holds template IDs joined by "|" when filled by Get_TemplateID_String. It holds them
        /// joined by "," when filled from the merged review rows in
        /// Get_Xh_BAP_CT_QUERY_TEMPLATE_TYPE.
        /// </summary>
        private string templateID_String;

        private string inputtemplateid;

        private string inputtemplatename;

        private string inputtemplateurl;

        /// <summary>
        /// Left null unless the DAO assigns the result of Get_TemplateIDs.
        /// </summary>
        private System.Collections.IList bAP_QUERY_TEMPLATEs;

        /// <summary>
        /// An in-memory back reference, set only while GetTemplateTree links nodes; it is separate
        /// from ParentID.
        /// </summary>
        private BAP_CT_QUERY_TEMPLATE_TYPE parent;

        /// <summary>
        /// Created empty for every instance, so Children is never null and callers can add to it
        /// directly.
        /// </summary>
        private System.Collections.IList childs = new System.Collections.ArrayList();

        public BAP_CT_QUERY_TEMPLATE_TYPE()
        {
        }

        public System.Guid CodeID
        {
            get
            {
                return this.codeID;
            }
            set
            {
                this.codeID = value;
            }
        }

        public string CodeName
        {
            get
            {
                return this.codeName;
            }
            set
            {
                this.codeName = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        public string CodeValue
        {
            get
            {
                return this.codeValue;
            }
            set
            {
                this.codeValue = value;
            }
        }

        public int PIndex
        {
            get
            {
                return this.pIndex;
            }
            set
            {
                this.pIndex = value;
            }
        }

        public System.Guid ParentID
        {
            get
            {
                return this.parentID;
            }
            set
            {
                this.parentID = value;
            }
        }

        public int PUB_STATUS
        {
            get
            {
                return this.pUB_STATUS;
            }
            set
            {
                this.pUB_STATUS = value;
            }
        }

        public bool HasChildren
        {
            get
            {
                return this.hasChildren;
            }
            set
            {
                this.hasChildren = value;
            }
        }

        public string TemplateID_String
        {
            get
            {
                return this.templateID_String;
            }
            set
            {
                this.templateID_String = value;
            }
        }


        public string InputTemplateID
        {
            get
            {
                return this.inputtemplateid;
            }
            set
            {
                this.inputtemplateid = value;
            }
        }
        public string InputTemplateName
        {
            get
            {
                return this.inputtemplatename;
            }
            set
            {
                this.inputtemplatename = value;
            }
        }
        public string InputTemplateUrl
        {
            get
            {
                return this.inputtemplateurl;
            }
            set
            {
                this.inputtemplateurl = value;
            }
        }
        public System.Collections.IList BAP_QUERY_TEMPLATEs
        {
            get
            {
                return this.bAP_QUERY_TEMPLATEs;
            }
            set
            {
                this.bAP_QUERY_TEMPLATEs = value;
            }
        }

        public BAP_CT_QUERY_TEMPLATE_TYPE Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Has no setter, but the returned list can be changed; GetTemplateTree appends child nodes
        /// to it.
        /// </summary>
        public System.Collections.IList Children
        {
            get { return childs; }
        }
    }
}
