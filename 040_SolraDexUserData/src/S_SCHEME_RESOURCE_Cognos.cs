/*
 * Holds one resource row: an id, a display name, a description, a URL and an ordering index.
 * S_Cognos_Group.FunctionChildren builds these from query rows and fills only the id and the name.
 */
using System;

namespace SolraDex.User.Data
{
    ///<summary>
    ///S_SCHEME_RESOURCE_Cognos
    ///</summary>
    public class S_SCHEME_RESOURCE_Cognos
    {
        public S_SCHEME_RESOURCE_Cognos()
        {
        }

        /// <summary>
        /// Defaults to a fresh random GUID until a loaded id replaces it.
        /// </summary>
        private System.Guid cognosID = System.Guid.NewGuid();
        private string uRLName = "";
        private string uRLDesc = "";
        private string uRL = "";
        private int pindex;

        public System.Guid CognosID
        {
            set { cognosID = value; }
            get { return cognosID; }
        }

        public string URLName
        {
            set { uRLName = value; }
            get { return uRLName; }
        }

        public string URLDesc
        {
            set { uRLDesc = value; }
            get { return uRLDesc; }
        }

        public string URL
        {
            set { uRL = value; }
            get { return uRL; }
        }

        public int Pindex
        {
            set { pindex = value; }
            get { return pindex; }
        }

    }
}
