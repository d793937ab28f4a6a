namespace SolraDex.User.Data.SSOWebService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserCenterServiceSoap", Namespace="http://192.168.1.159:106/SSOService.asmx")]
    public partial class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ExecuteSqlOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddGroupsAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSSO_UserNodeInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLocationURLOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddRoleOperationCompleted;
        
        private System.Threading.SendOrPostCallback InitRoleOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateRoleOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteRoleOperationCompleted;
        
        private System.Threading.SendOrPostCallback RoleAuthentyOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserRoleAuthenOperationCompleted;
        
        private System.Threading.SendOrPostCallback SSO_CopyRoleOppOperationCompleted;
        
        private System.Threading.SendOrPostCallback SSO_SaveUserToRoleOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNodeUserListOperationCompleted;
        
        private System.Threading.SendOrPostCallback SSO_CopyUserOppOperationCompleted;
        
        private System.Threading.SendOrPostCallback GET_USER_SYSTEMOperationCompleted;
        
        private System.Threading.SendOrPostCallback SSO_GET_USER_IDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GETUSER_IDAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GET_NEXT_WEBSEBSERVICEOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNodesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNodeByTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetChildrenNodesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPageOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPageAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRoleListAddtionIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRoleListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLocationIDOfNodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetALLUserRelationOfRoleOperationCompleted;
        
        private System.Threading.SendOrPostCallback CACheckUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback SSO_User_RelationOperationCompleted;
        
        private System.Threading.SendOrPostCallback SSO_User_RelationAddlocationidOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRoleInfoListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRoleIDListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNodeRoleNameLstOperationCompleted;
        
        private System.Threading.SendOrPostCallback InsertSSOUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateSSOUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdatePasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback DELETE_BAP_USEROperationCompleted;
        
        private System.Threading.SendOrPostCallback DELETE_BAP_USERAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPageBAP_GROUPSSortOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPageBAP_GROUPSSortAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPageBAP_USERAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPageBAP_USEROperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBAP_GROUPSRootOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBAP_GROUPSRootAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBAP_GroupsChildTableOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBAP_GroupsChildTableAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBAP_GROUPSOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBAP_USEROperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBAP_USER_ROLEOperationCompleted;
        
        private System.Threading.SendOrPostCallback delete_NodesOperationCompleted;
        
        private System.Threading.SendOrPostCallback Save_NodesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveZ_NodesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetParOrChildNodesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAdminOperationCompleted;
        
        private System.Threading.SendOrPostCallback SynSSOInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback SynSSOInfoAddLocationIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllUsersByNodeIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback associateUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserSOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSSOAllNodeNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSSOAllNodeIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateIsRegOperationCompleted;
        
        private System.Threading.SendOrPostCallback InsertLocalNodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSSONodeOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public UserCenterService() {
            this.Url = "http://192.168.1.94:3678/SSOService.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event ExecuteSqlCompletedEventHandler ExecuteSqlCompleted;
        
        public event CheckUserCompletedEventHandler CheckUserCompleted;
        
        public event AddGroupsCompletedEventHandler AddGroupsCompleted;
        
        public event AddGroupsAddLocationIDCompletedEventHandler AddGroupsAddLocationIDCompleted;
        
        public event GetSSO_UserNodeInfoCompletedEventHandler GetSSO_UserNodeInfoCompleted;
        
        public event GetLocationURLCompletedEventHandler GetLocationURLCompleted;
        
        public event DeleteGroupCompletedEventHandler DeleteGroupCompleted;
        
        public event UpdateGroupsCompletedEventHandler UpdateGroupsCompleted;
        
        public event AddRoleCompletedEventHandler AddRoleCompleted;
        
        public event InitRoleCompletedEventHandler InitRoleCompleted;
        
        public event UpdateRoleCompletedEventHandler UpdateRoleCompleted;
        
        public event DeleteRoleCompletedEventHandler DeleteRoleCompleted;
        
        public event RoleAuthentyCompletedEventHandler RoleAuthentyCompleted;
        
        public event UserRoleAuthenCompletedEventHandler UserRoleAuthenCompleted;
        
        public event SSO_CopyRoleOppCompletedEventHandler SSO_CopyRoleOppCompleted;
        
        public event SSO_SaveUserToRoleCompletedEventHandler SSO_SaveUserToRoleCompleted;
        
        public event GetNodeUserListCompletedEventHandler GetNodeUserListCompleted;
        
        public event SSO_CopyUserOppCompletedEventHandler SSO_CopyUserOppCompleted;
    }
}
