/*
 * Declares the public completion events of a partial SOAP client class that inherits
 * SoapHttpClientProtocol, with one event per named operation and a separate delegate type for
 * each. Callers attach handlers here. The event members have no logic of their own, and whatever
 * raises them lives in other parts of the class.
 */
namespace SolraDex.User.Data.SSOWebService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    public partial class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Field-like events such as these hold null until a handler is added, so any code that
        /// raises one must check for null before invoking it.
        /// </summary>
        public event GET_USER_SYSTEMCompletedEventHandler GET_USER_SYSTEMCompleted;
        public event SSO_GET_USER_IDCompletedEventHandler SSO_GET_USER_IDCompleted;
        public event GETUSER_IDAddLocationIDCompletedEventHandler GETUSER_IDAddLocationIDCompleted;
        public event GET_NEXT_WEBSEBSERVICECompletedEventHandler GET_NEXT_WEBSEBSERVICECompleted;
        public event GetNodesCompletedEventHandler GetNodesCompleted;
        public event GetNodeByTypeCompletedEventHandler GetNodeByTypeCompleted;
        public event GetChildrenNodesCompletedEventHandler GetChildrenNodesCompleted;
        public event GetPageCompletedEventHandler GetPageCompleted;
        public event GetPageAddLocationIDCompletedEventHandler GetPageAddLocationIDCompleted;
        public event GetRoleListAddtionIDCompletedEventHandler GetRoleListAddtionIDCompleted;
        public event GetRoleListCompletedEventHandler GetRoleListCompleted;
        public event GetLocationIDOfNodeCompletedEventHandler GetLocationIDOfNodeCompleted;
        public event GetALLUserRelationOfRoleCompletedEventHandler GetALLUserRelationOfRoleCompleted;
        public event CACheckUserCompletedEventHandler CACheckUserCompleted;
        public event SSO_User_RelationCompletedEventHandler SSO_User_RelationCompleted;
        public event SSO_User_RelationAddlocationidCompletedEventHandler SSO_User_RelationAddlocationidCompleted;
        public event GetRoleInfoListCompletedEventHandler GetRoleInfoListCompleted;
        public event GetRoleIDListCompletedEventHandler GetRoleIDListCompleted;
        public event GetNodeRoleNameLstCompletedEventHandler GetNodeRoleNameLstCompleted;
        /// <summary>
        /// Each event keeps its own invocation list. A handler added to one event is not called for
        /// another, and adding the same handler twice to one event runs it twice each time that
        /// event is raised.
        /// </summary>
        public event InsertSSOUserCompletedEventHandler InsertSSOUserCompleted;
        public event UpdateSSOUserCompletedEventHandler UpdateSSOUserCompleted;
        public event UpdatePasswordCompletedEventHandler UpdatePasswordCompleted;
        public event DELETE_BAP_USERCompletedEventHandler DELETE_BAP_USERCompleted;
        public event DELETE_BAP_USERAddLocationIDCompletedEventHandler DELETE_BAP_USERAddLocationIDCompleted;
        /// <summary>
        /// Removing a handler with -= drops one occurrence of it, and removing a handler that was
        /// never added leaves the list unchanged.
        /// </summary>
        public event GetPageBAP_GROUPSSortCompletedEventHandler GetPageBAP_GROUPSSortCompleted;
        public event GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler GetPageBAP_GROUPSSortAddLocationIDCompleted;
    }
}
