/*
 * Holds one node record for Z_NodeTreeDAO, which loads and stores it through NHibernate and looks
 * it up by NodeID. The object has no behaviour beyond its get/set properties.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using NHibernate;

namespace SolraDex.GBXXGL.Data
{
    public class Z_NodeTree
    {
        /// <summary>
        /// Each new instance gets its own fresh Guid here, so an object built in code already has a
        /// distinct NodeID before Save. Setting NodeID replaces it.
        /// </summary>
        private System.Guid nodeID = System.Guid.NewGuid();
        /// <summary>
        /// ParentID and PhysicalNodeID are not initialised, so they stay Guid.Empty until set.
        /// Every string field starts as an empty string rather than null, and IsRegisted starts
        /// false.
        /// </summary>
        private System.Guid parentID;
        private String fullName="";
        private String name="";
        private String password="";
        private bool isRegisted;
        private String adminName="";
        private String contactPhone="";
        private String description="";
        private System.Guid physicalNodeID;
        private String computerID="";
        public Z_NodeTree()
        {
        }

        public System.Guid NodeID
        {
            get{return nodeID;}
            set{nodeID = value;}
        }

        public System.Guid ParentID
        {
            get{return parentID;}
            set{parentID = value;}
        }

        public String FullName
        {
            get{return fullName;}
            set{fullName = value;}
        }

        public String Name
        {
            get{return name;}
            set{name = value;}
        }

        public String Password
        {
            get{return password;}
            set{password = value;}
        }

        public bool IsRegisted
        {
            get{return isRegisted;}
            set{isRegisted = value;}
        }

        public String AdminName
        {
            get{return adminName;}
            set{adminName = value;}
        }

        public String ContactPhone
        {
            get{return contactPhone;}
            set{contactPhone = value;}
        }

        public String Description
        {
            get{return description;}
            set{description = value;}
        }

        public System.Guid PhysicalNodeID
        {
            get{return physicalNodeID;}
            set{physicalNodeID = value;}
        }

        public String ComputerID
        {
            get{return computerID;}
            set{computerID = value;}
        }
    }
}
