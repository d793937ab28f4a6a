/*
 * Form that copies request values onto a Z_NodeTree held in Data. ParseRequest assigns only the
 * fields whose request value is non-empty, so absent fields keep whatever the object already held.
 */
using System;

using SolraDex.ezWeb.Action;
using SolraDex.User.Data;

namespace SolraDex.SystemManage.Web.Model
{
    public class Z_NodeTreeForm : ActionForm
    {
        /// <summary>
        /// Created along with the form, so Data is never null unless a caller sets it to null.
        /// </summary>
        private Z_NodeTree data = new Z_NodeTree();
    
        public Z_NodeTreeForm(){}
        public Z_NodeTree Data
        {
            get{return data;}
            set{data = value;}
        }
        public override void ParseRequest(System.Web.HttpRequest request)
        {
           if((request["NodeID"]+"") != "")
            {
                // A value that is not a valid Guid throws inside the try and is swallowed, leaving
                // NodeID unchanged; ParentID and PhysicalNodeID behave the same way.
                try
                {
                    if((request["NodeID"]+"") != "")
                         data.NodeID = new Guid(request["NodeID"]);
                }catch{}
            }
           if((request["ParentID"]+"") != "")
            {
                try
                {
                    if((request["ParentID"]+"") != "")
                         data.ParentID = new Guid(request["ParentID"]);
                }catch{}
            }
           if((request["FullName"]+"") != "")
               data.FullName = request["FullName"];
           if((request["Name"]+"") != "")
               data.Name = request["Name"];
           // The password is stored exactly as received, with no transformation here.
           if((request["Password"]+"") != "")
               data.Password = request["Password"];
           if((request["IsRegisted"]+"") != "")
            {
               // Convert.ToBoolean accepts only true or false, in any letter case; any other text
               // throws out of ParseRequest, because this field has no try.
               if((request["IsRegisted"]+"") != "")
                     data.IsRegisted = Convert.ToBoolean(request["IsRegisted"]);
            }
           if((request["AdminName"]+"") != "")
               data.AdminName = request["AdminName"];
           if((request["ContactPhone"]+"") != "")
               data.ContactPhone = request["ContactPhone"];
           if((request["Description"]+"") != "")
               data.Description = request["Description"];
           if((request["PhysicalNodeID"]+"") != "")
            {
                try
                {
                    if((request["PhysicalNodeID"]+"") != "")
                         data.PhysicalNodeID = new Guid(request["PhysicalNodeID"]);
                }catch{}
            }
           if((request["ComputerID"]+"") != "")
               data.ComputerID = request["ComputerID"];
           if((request["NodeType"]+"") != "")
            {
            }
        }
    }
}
