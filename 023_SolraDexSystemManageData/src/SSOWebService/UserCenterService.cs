#pragma warning disable 1591

namespace SolraDex.SystemManage.Data.SSOWebService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserCenterServiceSoap", Namespace="http://203.0.113.10:106/SSOService.asmx")]
    public class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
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
            this.Url = global::SolraDex.SystemManage.Data.Properties.Settings.Default.SolraDex_SystemManage_Data_SSOWebService_UserCenterService;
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
        
        public event InsertSSOUserCompletedEventHandler InsertSSOUserCompleted;
        
        public event UpdateSSOUserCompletedEventHandler UpdateSSOUserCompleted;
        
        public event UpdatePasswordCompletedEventHandler UpdatePasswordCompleted;
        
        public event DELETE_BAP_USERCompletedEventHandler DELETE_BAP_USERCompleted;
        
        public event DELETE_BAP_USERAddLocationIDCompletedEventHandler DELETE_BAP_USERAddLocationIDCompleted;
        
        public event GetPageBAP_GROUPSSortCompletedEventHandler GetPageBAP_GROUPSSortCompleted;
        
        public event GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler GetPageBAP_GROUPSSortAddLocationIDCompleted;
        
        public event GetPageBAP_USERAddLocationIDCompletedEventHandler GetPageBAP_USERAddLocationIDCompleted;
        
        public event GetPageBAP_USERCompletedEventHandler GetPageBAP_USERCompleted;
        
        public event GetBAP_GROUPSRootCompletedEventHandler GetBAP_GROUPSRootCompleted;
        
        public event GetBAP_GROUPSRootAddLocationIDCompletedEventHandler GetBAP_GROUPSRootAddLocationIDCompleted;
        
        public event GetBAP_GroupsChildTableCompletedEventHandler GetBAP_GroupsChildTableCompleted;
        
        public event GetBAP_GroupsChildTableAddLocationIDCompletedEventHandler GetBAP_GroupsChildTableAddLocationIDCompleted;
        
        public event GetBAP_GROUPSCompletedEventHandler GetBAP_GROUPSCompleted;
        
        public event GetBAP_USERCompletedEventHandler GetBAP_USERCompleted;
        
        public event GetBAP_USER_ROLECompletedEventHandler GetBAP_USER_ROLECompleted;
        
        public event delete_NodesCompletedEventHandler delete_NodesCompleted;
        
        public event Save_NodesCompletedEventHandler Save_NodesCompleted;
        
        public event SaveZ_NodesCompletedEventHandler SaveZ_NodesCompleted;
        
        public event GetParOrChildNodesCompletedEventHandler GetParOrChildNodesCompleted;
        
        public event GetAdminCompletedEventHandler GetAdminCompleted;
        
        public event SynSSOInfoCompletedEventHandler SynSSOInfoCompleted;
        
        public event SynSSOInfoAddLocationIDCompletedEventHandler SynSSOInfoAddLocationIDCompleted;
        
        public event getAllUsersByNodeIdCompletedEventHandler getAllUsersByNodeIdCompleted;
        
        public event associateUserCompletedEventHandler associateUserCompleted;
        
        public event GetUserSCompletedEventHandler GetUserSCompleted;
        
        public event GetSSOAllNodeNameCompletedEventHandler GetSSOAllNodeNameCompleted;
        
        public event GetSSOAllNodeIDCompletedEventHandler GetSSOAllNodeIDCompleted;
        
        public event UpdateIsRegCompletedEventHandler UpdateIsRegCompleted;
        
        public event InsertLocalNodeCompletedEventHandler InsertLocalNodeCompleted;
        
        public event GetSSONodeCompletedEventHandler GetSSONodeCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/ExecuteSql", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ExecuteSql(string sql) {
            object[] results = this.Invoke("ExecuteSql", new object[] {
                        sql});
            return ((bool)(results[0]));
        }
        
        public void ExecuteSqlAsync(string sql) {
            this.ExecuteSqlAsync(sql, null);
        }
        
        public void ExecuteSqlAsync(string sql, object userState) {
            if ((this.ExecuteSqlOperationCompleted == null)) {
                this.ExecuteSqlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExecuteSqlOperationCompleted);
            }
            this.InvokeAsync("ExecuteSql", new object[] {
                        sql}, this.ExecuteSqlOperationCompleted, userState);
        }
        
        private void OnExecuteSqlOperationCompleted(object arg) {
            if ((this.ExecuteSqlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ExecuteSqlCompleted(this, new ExecuteSqlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/CheckUser", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet CheckUser(string user, string pwd) {
            object[] results = this.Invoke("CheckUser", new object[] {
                        user,
                        pwd});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void CheckUserAsync(string user, string pwd) {
            this.CheckUserAsync(user, pwd, null);
        }
        
        public void CheckUserAsync(string user, string pwd, object userState) {
            if ((this.CheckUserOperationCompleted == null)) {
                this.CheckUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckUserOperationCompleted);
            }
            this.InvokeAsync("CheckUser", new object[] {
                        user,
                        pwd}, this.CheckUserOperationCompleted, userState);
        }
        
        private void OnCheckUserOperationCompleted(object arg) {
            if ((this.CheckUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckUserCompleted(this, new CheckUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/AddGroups", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddGroups(string groupname, string groupdescript, string nodeid, string parentid, string userid) {
            object[] results = this.Invoke("AddGroups", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid});
            return ((string)(results[0]));
        }
        
        public void AddGroupsAsync(string groupname, string groupdescript, string nodeid, string parentid, string userid) {
            this.AddGroupsAsync(groupname, groupdescript, nodeid, parentid, userid, null);
        }
        
        public void AddGroupsAsync(string groupname, string groupdescript, string nodeid, string parentid, string userid, object userState) {
            if ((this.AddGroupsOperationCompleted == null)) {
                this.AddGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddGroupsOperationCompleted);
            }
            this.InvokeAsync("AddGroups", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid}, this.AddGroupsOperationCompleted, userState);
        }
        
        private void OnAddGroupsOperationCompleted(object arg) {
            if ((this.AddGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddGroupsCompleted(this, new AddGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/AddGroupsAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddGroupsAddLocationID(string groupname, string groupdescript, string nodeid, string parentid, string userid, string locationid) {
            object[] results = this.Invoke("AddGroupsAddLocationID", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid,
                        locationid});
            return ((string)(results[0]));
        }
        
        public void AddGroupsAddLocationIDAsync(string groupname, string groupdescript, string nodeid, string parentid, string userid, string locationid) {
            this.AddGroupsAddLocationIDAsync(groupname, groupdescript, nodeid, parentid, userid, locationid, null);
        }
        
        public void AddGroupsAddLocationIDAsync(string groupname, string groupdescript, string nodeid, string parentid, string userid, string locationid, object userState) {
            if ((this.AddGroupsAddLocationIDOperationCompleted == null)) {
                this.AddGroupsAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddGroupsAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("AddGroupsAddLocationID", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid,
                        locationid}, this.AddGroupsAddLocationIDOperationCompleted, userState);
        }
        
        private void OnAddGroupsAddLocationIDOperationCompleted(object arg) {
            if ((this.AddGroupsAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddGroupsAddLocationIDCompleted(this, new AddGroupsAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetSSO_UserNodeInfo", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSSO_UserNodeInfo(string UserID) {
            object[] results = this.Invoke("GetSSO_UserNodeInfo", new object[] {
                        UserID});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetSSO_UserNodeInfoAsync(string UserID) {
            this.GetSSO_UserNodeInfoAsync(UserID, null);
        }
        
        public void GetSSO_UserNodeInfoAsync(string UserID, object userState) {
            if ((this.GetSSO_UserNodeInfoOperationCompleted == null)) {
                this.GetSSO_UserNodeInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSSO_UserNodeInfoOperationCompleted);
            }
            this.InvokeAsync("GetSSO_UserNodeInfo", new object[] {
                        UserID}, this.GetSSO_UserNodeInfoOperationCompleted, userState);
        }
        
        private void OnGetSSO_UserNodeInfoOperationCompleted(object arg) {
            if ((this.GetSSO_UserNodeInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSSO_UserNodeInfoCompleted(this, new GetSSO_UserNodeInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetLocationURL", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLocationURL(string UserID, string NodeID) {
            object[] results = this.Invoke("GetLocationURL", new object[] {
                        UserID,
                        NodeID});
            return ((string)(results[0]));
        }
        
        public void GetLocationURLAsync(string UserID, string NodeID) {
            this.GetLocationURLAsync(UserID, NodeID, null);
        }
        
        public void GetLocationURLAsync(string UserID, string NodeID, object userState) {
            if ((this.GetLocationURLOperationCompleted == null)) {
                this.GetLocationURLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLocationURLOperationCompleted);
            }
            this.InvokeAsync("GetLocationURL", new object[] {
                        UserID,
                        NodeID}, this.GetLocationURLOperationCompleted, userState);
        }
        
        private void OnGetLocationURLOperationCompleted(object arg) {
            if ((this.GetLocationURLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLocationURLCompleted(this, new GetLocationURLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/DeleteGroup", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteGroup(string groupid, string nodeid, string adminUser, string locationid) {
            object[] results = this.Invoke("DeleteGroup", new object[] {
                        groupid,
                        nodeid,
                        adminUser,
                        locationid});
            return ((string)(results[0]));
        }
        
        public void DeleteGroupAsync(string groupid, string nodeid, string adminUser, string locationid) {
            this.DeleteGroupAsync(groupid, nodeid, adminUser, locationid, null);
        }
        
        public void DeleteGroupAsync(string groupid, string nodeid, string adminUser, string locationid, object userState) {
            if ((this.DeleteGroupOperationCompleted == null)) {
                this.DeleteGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteGroupOperationCompleted);
            }
            this.InvokeAsync("DeleteGroup", new object[] {
                        groupid,
                        nodeid,
                        adminUser,
                        locationid}, this.DeleteGroupOperationCompleted, userState);
        }
        
        private void OnDeleteGroupOperationCompleted(object arg) {
            if ((this.DeleteGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteGroupCompleted(this, new DeleteGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/UpdateGroups", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateGroups(string groupname, string groupdescript, System.Guid groupid, System.Guid parentid, System.Guid strCurNode, string adminUser, string locationid) {
            object[] results = this.Invoke("UpdateGroups", new object[] {
                        groupname,
                        groupdescript,
                        groupid,
                        parentid,
                        strCurNode,
                        adminUser,
                        locationid});
            return ((string)(results[0]));
        }
        
        public void UpdateGroupsAsync(string groupname, string groupdescript, System.Guid groupid, System.Guid parentid, System.Guid strCurNode, string adminUser, string locationid) {
            this.UpdateGroupsAsync(groupname, groupdescript, groupid, parentid, strCurNode, adminUser, locationid, null);
        }
        
        public void UpdateGroupsAsync(string groupname, string groupdescript, System.Guid groupid, System.Guid parentid, System.Guid strCurNode, string adminUser, string locationid, object userState) {
            if ((this.UpdateGroupsOperationCompleted == null)) {
                this.UpdateGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateGroupsOperationCompleted);
            }
            this.InvokeAsync("UpdateGroups", new object[] {
                        groupname,
                        groupdescript,
                        groupid,
                        parentid,
                        strCurNode,
                        adminUser,
                        locationid}, this.UpdateGroupsOperationCompleted, userState);
        }
        
        private void OnUpdateGroupsOperationCompleted(object arg) {
            if ((this.UpdateGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateGroupsCompleted(this, new UpdateGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/AddRole", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddRole(string role, string role_desc, System.Guid nodeid, System.Guid locationid) {
            object[] results = this.Invoke("AddRole", new object[] {
                        role,
                        role_desc,
                        nodeid,
                        locationid});
            return ((string)(results[0]));
        }
        
        public void AddRoleAsync(string role, string role_desc, System.Guid nodeid, System.Guid locationid) {
            this.AddRoleAsync(role, role_desc, nodeid, locationid, null);
        }
        
        public void AddRoleAsync(string role, string role_desc, System.Guid nodeid, System.Guid locationid, object userState) {
            if ((this.AddRoleOperationCompleted == null)) {
                this.AddRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddRoleOperationCompleted);
            }
            this.InvokeAsync("AddRole", new object[] {
                        role,
                        role_desc,
                        nodeid,
                        locationid}, this.AddRoleOperationCompleted, userState);
        }
        
        private void OnAddRoleOperationCompleted(object arg) {
            if ((this.AddRoleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddRoleCompleted(this, new AddRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/InitRole", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool InitRole(System.Data.DataSet ds, string roleID) {
            object[] results = this.Invoke("InitRole", new object[] {
                        ds,
                        roleID});
            return ((bool)(results[0]));
        }
        
        public void InitRoleAsync(System.Data.DataSet ds, string roleID) {
            this.InitRoleAsync(ds, roleID, null);
        }
        
        public void InitRoleAsync(System.Data.DataSet ds, string roleID, object userState) {
            if ((this.InitRoleOperationCompleted == null)) {
                this.InitRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInitRoleOperationCompleted);
            }
            this.InvokeAsync("InitRole", new object[] {
                        ds,
                        roleID}, this.InitRoleOperationCompleted, userState);
        }
        
        private void OnInitRoleOperationCompleted(object arg) {
            if ((this.InitRoleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InitRoleCompleted(this, new InitRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/UpdateRole", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateRole(System.Guid roleid, string rolename, string role_desc, System.Guid strCurNode) {
            object[] results = this.Invoke("UpdateRole", new object[] {
                        roleid,
                        rolename,
                        role_desc,
                        strCurNode});
            return ((bool)(results[0]));
        }
        
        public void UpdateRoleAsync(System.Guid roleid, string rolename, string role_desc, System.Guid strCurNode) {
            this.UpdateRoleAsync(roleid, rolename, role_desc, strCurNode, null);
        }
        
        public void UpdateRoleAsync(System.Guid roleid, string rolename, string role_desc, System.Guid strCurNode, object userState) {
            if ((this.UpdateRoleOperationCompleted == null)) {
                this.UpdateRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateRoleOperationCompleted);
            }
            this.InvokeAsync("UpdateRole", new object[] {
                        roleid,
                        rolename,
                        role_desc,
                        strCurNode}, this.UpdateRoleOperationCompleted, userState);
        }
        
        private void OnUpdateRoleOperationCompleted(object arg) {
            if ((this.UpdateRoleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateRoleCompleted(this, new UpdateRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/DeleteRole", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeleteRole(string roleid) {
            object[] results = this.Invoke("DeleteRole", new object[] {
                        roleid});
            return ((bool)(results[0]));
        }
        
        public void DeleteRoleAsync(string roleid) {
            this.DeleteRoleAsync(roleid, null);
        }
        
        public void DeleteRoleAsync(string roleid, object userState) {
            if ((this.DeleteRoleOperationCompleted == null)) {
                this.DeleteRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteRoleOperationCompleted);
            }
            this.InvokeAsync("DeleteRole", new object[] {
                        roleid}, this.DeleteRoleOperationCompleted, userState);
        }
        
        private void OnDeleteRoleOperationCompleted(object arg) {
            if ((this.DeleteRoleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteRoleCompleted(this, new DeleteRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/RoleAuthenty", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RoleAuthenty(string roleid, string oldfunction, string function) {
            object[] results = this.Invoke("RoleAuthenty", new object[] {
                        roleid,
                        oldfunction,
                        function});
            return ((string)(results[0]));
        }
        
        public void RoleAuthentyAsync(string roleid, string oldfunction, string function) {
            this.RoleAuthentyAsync(roleid, oldfunction, function, null);
        }
        
        public void RoleAuthentyAsync(string roleid, string oldfunction, string function, object userState) {
            if ((this.RoleAuthentyOperationCompleted == null)) {
                this.RoleAuthentyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRoleAuthentyOperationCompleted);
            }
            this.InvokeAsync("RoleAuthenty", new object[] {
                        roleid,
                        oldfunction,
                        function}, this.RoleAuthentyOperationCompleted, userState);
        }
        
        private void OnRoleAuthentyOperationCompleted(object arg) {
            if ((this.RoleAuthentyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RoleAuthentyCompleted(this, new RoleAuthentyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/UserRoleAuthen", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UserRoleAuthen(string userid, string newfunction, string oldfunction) {
            object[] results = this.Invoke("UserRoleAuthen", new object[] {
                        userid,
                        newfunction,
                        oldfunction});
            return ((string)(results[0]));
        }
        
        public void UserRoleAuthenAsync(string userid, string newfunction, string oldfunction) {
            this.UserRoleAuthenAsync(userid, newfunction, oldfunction, null);
        }
        
        public void UserRoleAuthenAsync(string userid, string newfunction, string oldfunction, object userState) {
            if ((this.UserRoleAuthenOperationCompleted == null)) {
                this.UserRoleAuthenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUserRoleAuthenOperationCompleted);
            }
            this.InvokeAsync("UserRoleAuthen", new object[] {
                        userid,
                        newfunction,
                        oldfunction}, this.UserRoleAuthenOperationCompleted, userState);
        }
        
        private void OnUserRoleAuthenOperationCompleted(object arg) {
            if ((this.UserRoleAuthenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UserRoleAuthenCompleted(this, new UserRoleAuthenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SSO_CopyRoleOpp", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SSO_CopyRoleOpp(string newRole, string oldRole) {
            object[] results = this.Invoke("SSO_CopyRoleOpp", new object[] {
                        newRole,
                        oldRole});
            return ((bool)(results[0]));
        }
        
        public void SSO_CopyRoleOppAsync(string newRole, string oldRole) {
            this.SSO_CopyRoleOppAsync(newRole, oldRole, null);
        }
        
        public void SSO_CopyRoleOppAsync(string newRole, string oldRole, object userState) {
            if ((this.SSO_CopyRoleOppOperationCompleted == null)) {
                this.SSO_CopyRoleOppOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_CopyRoleOppOperationCompleted);
            }
            this.InvokeAsync("SSO_CopyRoleOpp", new object[] {
                        newRole,
                        oldRole}, this.SSO_CopyRoleOppOperationCompleted, userState);
        }
        
        private void OnSSO_CopyRoleOppOperationCompleted(object arg) {
            if ((this.SSO_CopyRoleOppCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SSO_CopyRoleOppCompleted(this, new SSO_CopyRoleOppCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SSO_SaveUserToRole", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SSO_SaveUserToRole(string userList, string roleid, string adminUser) {
            object[] results = this.Invoke("SSO_SaveUserToRole", new object[] {
                        userList,
                        roleid,
                        adminUser});
            return ((bool)(results[0]));
        }
        
        public void SSO_SaveUserToRoleAsync(string userList, string roleid, string adminUser) {
            this.SSO_SaveUserToRoleAsync(userList, roleid, adminUser, null);
        }
        
        public void SSO_SaveUserToRoleAsync(string userList, string roleid, string adminUser, object userState) {
            if ((this.SSO_SaveUserToRoleOperationCompleted == null)) {
                this.SSO_SaveUserToRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_SaveUserToRoleOperationCompleted);
            }
            this.InvokeAsync("SSO_SaveUserToRole", new object[] {
                        userList,
                        roleid,
                        adminUser}, this.SSO_SaveUserToRoleOperationCompleted, userState);
        }
        
        private void OnSSO_SaveUserToRoleOperationCompleted(object arg) {
            if ((this.SSO_SaveUserToRoleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SSO_SaveUserToRoleCompleted(this, new SSO_SaveUserToRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetNodeUserList", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetNodeUserList(string nodeid) {
            object[] results = this.Invoke("GetNodeUserList", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetNodeUserListAsync(string nodeid) {
            this.GetNodeUserListAsync(nodeid, null);
        }
        
        public void GetNodeUserListAsync(string nodeid, object userState) {
            if ((this.GetNodeUserListOperationCompleted == null)) {
                this.GetNodeUserListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNodeUserListOperationCompleted);
            }
            this.InvokeAsync("GetNodeUserList", new object[] {
                        nodeid}, this.GetNodeUserListOperationCompleted, userState);
        }
        
        private void OnGetNodeUserListOperationCompleted(object arg) {
            if ((this.GetNodeUserListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNodeUserListCompleted(this, new GetNodeUserListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SSO_CopyUserOpp", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SSO_CopyUserOpp(string newUserID, string oldUserID, string adminUser, string oppNodeID) {
            object[] results = this.Invoke("SSO_CopyUserOpp", new object[] {
                        newUserID,
                        oldUserID,
                        adminUser,
                        oppNodeID});
            return ((bool)(results[0]));
        }
        
        public void SSO_CopyUserOppAsync(string newUserID, string oldUserID, string adminUser, string oppNodeID) {
            this.SSO_CopyUserOppAsync(newUserID, oldUserID, adminUser, oppNodeID, null);
        }
        
        public void SSO_CopyUserOppAsync(string newUserID, string oldUserID, string adminUser, string oppNodeID, object userState) {
            if ((this.SSO_CopyUserOppOperationCompleted == null)) {
                this.SSO_CopyUserOppOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_CopyUserOppOperationCompleted);
            }
            this.InvokeAsync("SSO_CopyUserOpp", new object[] {
                        newUserID,
                        oldUserID,
                        adminUser,
                        oppNodeID}, this.SSO_CopyUserOppOperationCompleted, userState);
        }
        
        private void OnSSO_CopyUserOppOperationCompleted(object arg) {
            if ((this.SSO_CopyUserOppCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SSO_CopyUserOppCompleted(this, new SSO_CopyUserOppCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GET_USER_SYSTEM", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GET_USER_SYSTEM(string userid) {
            object[] results = this.Invoke("GET_USER_SYSTEM", new object[] {
                        userid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GET_USER_SYSTEMAsync(string userid) {
            this.GET_USER_SYSTEMAsync(userid, null);
        }
        
        public void GET_USER_SYSTEMAsync(string userid, object userState) {
            if ((this.GET_USER_SYSTEMOperationCompleted == null)) {
                this.GET_USER_SYSTEMOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGET_USER_SYSTEMOperationCompleted);
            }
            this.InvokeAsync("GET_USER_SYSTEM", new object[] {
                        userid}, this.GET_USER_SYSTEMOperationCompleted, userState);
        }
        
        private void OnGET_USER_SYSTEMOperationCompleted(object arg) {
            if ((this.GET_USER_SYSTEMCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GET_USER_SYSTEMCompleted(this, new GET_USER_SYSTEMCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SSO_GET_USER_ID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SSO_GET_USER_ID(string NODEID, string SSOKey) {
            object[] results = this.Invoke("SSO_GET_USER_ID", new object[] {
                        NODEID,
                        SSOKey});
            return ((string)(results[0]));
        }
        
        public void SSO_GET_USER_IDAsync(string NODEID, string SSOKey) {
            this.SSO_GET_USER_IDAsync(NODEID, SSOKey, null);
        }
        
        public void SSO_GET_USER_IDAsync(string NODEID, string SSOKey, object userState) {
            if ((this.SSO_GET_USER_IDOperationCompleted == null)) {
                this.SSO_GET_USER_IDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_GET_USER_IDOperationCompleted);
            }
            this.InvokeAsync("SSO_GET_USER_ID", new object[] {
                        NODEID,
                        SSOKey}, this.SSO_GET_USER_IDOperationCompleted, userState);
        }
        
        private void OnSSO_GET_USER_IDOperationCompleted(object arg) {
            if ((this.SSO_GET_USER_IDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SSO_GET_USER_IDCompleted(this, new SSO_GET_USER_IDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GETUSER_IDAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GETUSER_IDAddLocationID(string NODEID, string SSOKey, string locationid) {
            object[] results = this.Invoke("GETUSER_IDAddLocationID", new object[] {
                        NODEID,
                        SSOKey,
                        locationid});
            return ((string)(results[0]));
        }
        
        public void GETUSER_IDAddLocationIDAsync(string NODEID, string SSOKey, string locationid) {
            this.GETUSER_IDAddLocationIDAsync(NODEID, SSOKey, locationid, null);
        }
        
        public void GETUSER_IDAddLocationIDAsync(string NODEID, string SSOKey, string locationid, object userState) {
            if ((this.GETUSER_IDAddLocationIDOperationCompleted == null)) {
                this.GETUSER_IDAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGETUSER_IDAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("GETUSER_IDAddLocationID", new object[] {
                        NODEID,
                        SSOKey,
                        locationid}, this.GETUSER_IDAddLocationIDOperationCompleted, userState);
        }
        
        private void OnGETUSER_IDAddLocationIDOperationCompleted(object arg) {
            if ((this.GETUSER_IDAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GETUSER_IDAddLocationIDCompleted(this, new GETUSER_IDAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GET_NEXT_WEBSEBSERVICE", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GET_NEXT_WEBSEBSERVICE(string USERID) {
            object[] results = this.Invoke("GET_NEXT_WEBSEBSERVICE", new object[] {
                        USERID});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GET_NEXT_WEBSEBSERVICEAsync(string USERID) {
            this.GET_NEXT_WEBSEBSERVICEAsync(USERID, null);
        }
        
        public void GET_NEXT_WEBSEBSERVICEAsync(string USERID, object userState) {
            if ((this.GET_NEXT_WEBSEBSERVICEOperationCompleted == null)) {
                this.GET_NEXT_WEBSEBSERVICEOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGET_NEXT_WEBSEBSERVICEOperationCompleted);
            }
            this.InvokeAsync("GET_NEXT_WEBSEBSERVICE", new object[] {
                        USERID}, this.GET_NEXT_WEBSEBSERVICEOperationCompleted, userState);
        }
        
        private void OnGET_NEXT_WEBSEBSERVICEOperationCompleted(object arg) {
            if ((this.GET_NEXT_WEBSEBSERVICECompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GET_NEXT_WEBSEBSERVICECompleted(this, new GET_NEXT_WEBSEBSERVICECompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetNodes", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetNodes(string nodeid) {
            object[] results = this.Invoke("GetNodes", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetNodesAsync(string nodeid) {
            this.GetNodesAsync(nodeid, null);
        }
        
        public void GetNodesAsync(string nodeid, object userState) {
            if ((this.GetNodesOperationCompleted == null)) {
                this.GetNodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNodesOperationCompleted);
            }
            this.InvokeAsync("GetNodes", new object[] {
                        nodeid}, this.GetNodesOperationCompleted, userState);
        }
        
        private void OnGetNodesOperationCompleted(object arg) {
            if ((this.GetNodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNodesCompleted(this, new GetNodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetNodeByType", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetNodeByType(string Nodeid, string TableName) {
            object[] results = this.Invoke("GetNodeByType", new object[] {
                        Nodeid,
                        TableName});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetNodeByTypeAsync(string Nodeid, string TableName) {
            this.GetNodeByTypeAsync(Nodeid, TableName, null);
        }
        
        public void GetNodeByTypeAsync(string Nodeid, string TableName, object userState) {
            if ((this.GetNodeByTypeOperationCompleted == null)) {
                this.GetNodeByTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNodeByTypeOperationCompleted);
            }
            this.InvokeAsync("GetNodeByType", new object[] {
                        Nodeid,
                        TableName}, this.GetNodeByTypeOperationCompleted, userState);
        }
        
        private void OnGetNodeByTypeOperationCompleted(object arg) {
            if ((this.GetNodeByTypeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNodeByTypeCompleted(this, new GetNodeByTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetChildrenNodes", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetChildrenNodes(string nodeid) {
            object[] results = this.Invoke("GetChildrenNodes", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetChildrenNodesAsync(string nodeid) {
            this.GetChildrenNodesAsync(nodeid, null);
        }
        
        public void GetChildrenNodesAsync(string nodeid, object userState) {
            if ((this.GetChildrenNodesOperationCompleted == null)) {
                this.GetChildrenNodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetChildrenNodesOperationCompleted);
            }
            this.InvokeAsync("GetChildrenNodes", new object[] {
                        nodeid}, this.GetChildrenNodesOperationCompleted, userState);
        }
        
        private void OnGetChildrenNodesOperationCompleted(object arg) {
            if ((this.GetChildrenNodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetChildrenNodesCompleted(this, new GetChildrenNodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetPage", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPage(System.Guid strCurNode) {
            object[] results = this.Invoke("GetPage", new object[] {
                        strCurNode});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetPageAsync(System.Guid strCurNode) {
            this.GetPageAsync(strCurNode, null);
        }
        
        public void GetPageAsync(System.Guid strCurNode, object userState) {
            if ((this.GetPageOperationCompleted == null)) {
                this.GetPageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageOperationCompleted);
            }
            this.InvokeAsync("GetPage", new object[] {
                        strCurNode}, this.GetPageOperationCompleted, userState);
        }
        
        private void OnGetPageOperationCompleted(object arg) {
            if ((this.GetPageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPageCompleted(this, new GetPageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetPageAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageAddLocationID(System.Guid strCurNode, System.Guid strLocationID) {
            object[] results = this.Invoke("GetPageAddLocationID", new object[] {
                        strCurNode,
                        strLocationID});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetPageAddLocationIDAsync(System.Guid strCurNode, System.Guid strLocationID) {
            this.GetPageAddLocationIDAsync(strCurNode, strLocationID, null);
        }
        
        public void GetPageAddLocationIDAsync(System.Guid strCurNode, System.Guid strLocationID, object userState) {
            if ((this.GetPageAddLocationIDOperationCompleted == null)) {
                this.GetPageAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("GetPageAddLocationID", new object[] {
                        strCurNode,
                        strLocationID}, this.GetPageAddLocationIDOperationCompleted, userState);
        }
        
        private void OnGetPageAddLocationIDOperationCompleted(object arg) {
            if ((this.GetPageAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPageAddLocationIDCompleted(this, new GetPageAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetRoleListAddtionID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRoleListAddtionID(string userid, string strCurNode, string locationid) {
            object[] results = this.Invoke("GetRoleListAddtionID", new object[] {
                        userid,
                        strCurNode,
                        locationid});
            return ((string)(results[0]));
        }
        
        public void GetRoleListAddtionIDAsync(string userid, string strCurNode, string locationid) {
            this.GetRoleListAddtionIDAsync(userid, strCurNode, locationid, null);
        }
        
        public void GetRoleListAddtionIDAsync(string userid, string strCurNode, string locationid, object userState) {
            if ((this.GetRoleListAddtionIDOperationCompleted == null)) {
                this.GetRoleListAddtionIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRoleListAddtionIDOperationCompleted);
            }
            this.InvokeAsync("GetRoleListAddtionID", new object[] {
                        userid,
                        strCurNode,
                        locationid}, this.GetRoleListAddtionIDOperationCompleted, userState);
        }
        
        private void OnGetRoleListAddtionIDOperationCompleted(object arg) {
            if ((this.GetRoleListAddtionIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRoleListAddtionIDCompleted(this, new GetRoleListAddtionIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetRoleList", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRoleList(string userid, string strCurNode) {
            object[] results = this.Invoke("GetRoleList", new object[] {
                        userid,
                        strCurNode});
            return ((string)(results[0]));
        }
        
        public void GetRoleListAsync(string userid, string strCurNode) {
            this.GetRoleListAsync(userid, strCurNode, null);
        }
        
        public void GetRoleListAsync(string userid, string strCurNode, object userState) {
            if ((this.GetRoleListOperationCompleted == null)) {
                this.GetRoleListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRoleListOperationCompleted);
            }
            this.InvokeAsync("GetRoleList", new object[] {
                        userid,
                        strCurNode}, this.GetRoleListOperationCompleted, userState);
        }
        
        private void OnGetRoleListOperationCompleted(object arg) {
            if ((this.GetRoleListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRoleListCompleted(this, new GetRoleListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetLocationIDOfNode", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLocationIDOfNode(string NodeID) {
            object[] results = this.Invoke("GetLocationIDOfNode", new object[] {
                        NodeID});
            return ((string)(results[0]));
        }
        
        public void GetLocationIDOfNodeAsync(string NodeID) {
            this.GetLocationIDOfNodeAsync(NodeID, null);
        }
        
        public void GetLocationIDOfNodeAsync(string NodeID, object userState) {
            if ((this.GetLocationIDOfNodeOperationCompleted == null)) {
                this.GetLocationIDOfNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLocationIDOfNodeOperationCompleted);
            }
            this.InvokeAsync("GetLocationIDOfNode", new object[] {
                        NodeID}, this.GetLocationIDOfNodeOperationCompleted, userState);
        }
        
        private void OnGetLocationIDOfNodeOperationCompleted(object arg) {
            if ((this.GetLocationIDOfNodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLocationIDOfNodeCompleted(this, new GetLocationIDOfNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetALLUserRelationOfRole", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetALLUserRelationOfRole(string userid) {
            object[] results = this.Invoke("GetALLUserRelationOfRole", new object[] {
                        userid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetALLUserRelationOfRoleAsync(string userid) {
            this.GetALLUserRelationOfRoleAsync(userid, null);
        }
        
        public void GetALLUserRelationOfRoleAsync(string userid, object userState) {
            if ((this.GetALLUserRelationOfRoleOperationCompleted == null)) {
                this.GetALLUserRelationOfRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetALLUserRelationOfRoleOperationCompleted);
            }
            this.InvokeAsync("GetALLUserRelationOfRole", new object[] {
                        userid}, this.GetALLUserRelationOfRoleOperationCompleted, userState);
        }
        
        private void OnGetALLUserRelationOfRoleOperationCompleted(object arg) {
            if ((this.GetALLUserRelationOfRoleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetALLUserRelationOfRoleCompleted(this, new GetALLUserRelationOfRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/CACheckUser", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet CACheckUser(string userkey) {
            object[] results = this.Invoke("CACheckUser", new object[] {
                        userkey});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void CACheckUserAsync(string userkey) {
            this.CACheckUserAsync(userkey, null);
        }
        
        public void CACheckUserAsync(string userkey, object userState) {
            if ((this.CACheckUserOperationCompleted == null)) {
                this.CACheckUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCACheckUserOperationCompleted);
            }
            this.InvokeAsync("CACheckUser", new object[] {
                        userkey}, this.CACheckUserOperationCompleted, userState);
        }
        
        private void OnCACheckUserOperationCompleted(object arg) {
            if ((this.CACheckUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CACheckUserCompleted(this, new CACheckUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SSO_User_Relation", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SSO_User_Relation(string NODEID, string SSOKey) {
            object[] results = this.Invoke("SSO_User_Relation", new object[] {
                        NODEID,
                        SSOKey});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void SSO_User_RelationAsync(string NODEID, string SSOKey) {
            this.SSO_User_RelationAsync(NODEID, SSOKey, null);
        }
        
        public void SSO_User_RelationAsync(string NODEID, string SSOKey, object userState) {
            if ((this.SSO_User_RelationOperationCompleted == null)) {
                this.SSO_User_RelationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_User_RelationOperationCompleted);
            }
            this.InvokeAsync("SSO_User_Relation", new object[] {
                        NODEID,
                        SSOKey}, this.SSO_User_RelationOperationCompleted, userState);
        }
        
        private void OnSSO_User_RelationOperationCompleted(object arg) {
            if ((this.SSO_User_RelationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SSO_User_RelationCompleted(this, new SSO_User_RelationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SSO_User_RelationAddlocationid", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SSO_User_RelationAddlocationid(string NODEID, string SSOKey, string locationid) {
            object[] results = this.Invoke("SSO_User_RelationAddlocationid", new object[] {
                        NODEID,
                        SSOKey,
                        locationid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void SSO_User_RelationAddlocationidAsync(string NODEID, string SSOKey, string locationid) {
            this.SSO_User_RelationAddlocationidAsync(NODEID, SSOKey, locationid, null);
        }
        
        public void SSO_User_RelationAddlocationidAsync(string NODEID, string SSOKey, string locationid, object userState) {
            if ((this.SSO_User_RelationAddlocationidOperationCompleted == null)) {
                this.SSO_User_RelationAddlocationidOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_User_RelationAddlocationidOperationCompleted);
            }
            this.InvokeAsync("SSO_User_RelationAddlocationid", new object[] {
                        NODEID,
                        SSOKey,
                        locationid}, this.SSO_User_RelationAddlocationidOperationCompleted, userState);
        }
        
        private void OnSSO_User_RelationAddlocationidOperationCompleted(object arg) {
            if ((this.SSO_User_RelationAddlocationidCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SSO_User_RelationAddlocationidCompleted(this, new SSO_User_RelationAddlocationidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetRoleInfoList", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRoleInfoList(string userid) {
            object[] results = this.Invoke("GetRoleInfoList", new object[] {
                        userid});
            return ((string)(results[0]));
        }
        
        public void GetRoleInfoListAsync(string userid) {
            this.GetRoleInfoListAsync(userid, null);
        }
        
        public void GetRoleInfoListAsync(string userid, object userState) {
            if ((this.GetRoleInfoListOperationCompleted == null)) {
                this.GetRoleInfoListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRoleInfoListOperationCompleted);
            }
            this.InvokeAsync("GetRoleInfoList", new object[] {
                        userid}, this.GetRoleInfoListOperationCompleted, userState);
        }
        
        private void OnGetRoleInfoListOperationCompleted(object arg) {
            if ((this.GetRoleInfoListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRoleInfoListCompleted(this, new GetRoleInfoListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetRoleIDList", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRoleIDList(string userid) {
            object[] results = this.Invoke("GetRoleIDList", new object[] {
                        userid});
            return ((string)(results[0]));
        }
        
        public void GetRoleIDListAsync(string userid) {
            this.GetRoleIDListAsync(userid, null);
        }
        
        public void GetRoleIDListAsync(string userid, object userState) {
            if ((this.GetRoleIDListOperationCompleted == null)) {
                this.GetRoleIDListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRoleIDListOperationCompleted);
            }
            this.InvokeAsync("GetRoleIDList", new object[] {
                        userid}, this.GetRoleIDListOperationCompleted, userState);
        }
        
        private void OnGetRoleIDListOperationCompleted(object arg) {
            if ((this.GetRoleIDListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRoleIDListCompleted(this, new GetRoleIDListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetNodeRoleNameLst", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetNodeRoleNameLst(string userid) {
            object[] results = this.Invoke("GetNodeRoleNameLst", new object[] {
                        userid});
            return ((string)(results[0]));
        }
        
        public void GetNodeRoleNameLstAsync(string userid) {
            this.GetNodeRoleNameLstAsync(userid, null);
        }
        
        public void GetNodeRoleNameLstAsync(string userid, object userState) {
            if ((this.GetNodeRoleNameLstOperationCompleted == null)) {
                this.GetNodeRoleNameLstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNodeRoleNameLstOperationCompleted);
            }
            this.InvokeAsync("GetNodeRoleNameLst", new object[] {
                        userid}, this.GetNodeRoleNameLstOperationCompleted, userState);
        }
        
        private void OnGetNodeRoleNameLstOperationCompleted(object arg) {
            if ((this.GetNodeRoleNameLstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNodeRoleNameLstCompleted(this, new GetNodeRoleNameLstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/InsertSSOUser", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InsertSSOUser(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            object[] results = this.Invoke("InsertSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser});
            return ((string)(results[0]));
        }
        
        public void InsertSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            this.InsertSSOUserAsync(ds, UserRoleLst, adminUser, null);
        }
        
        public void InsertSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser, object userState) {
            if ((this.InsertSSOUserOperationCompleted == null)) {
                this.InsertSSOUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInsertSSOUserOperationCompleted);
            }
            this.InvokeAsync("InsertSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser}, this.InsertSSOUserOperationCompleted, userState);
        }
        
        private void OnInsertSSOUserOperationCompleted(object arg) {
            if ((this.InsertSSOUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InsertSSOUserCompleted(this, new InsertSSOUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/UpdateSSOUser", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateSSOUser(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            object[] results = this.Invoke("UpdateSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser});
            return ((string)(results[0]));
        }
        
        public void UpdateSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            this.UpdateSSOUserAsync(ds, UserRoleLst, adminUser, null);
        }
        
        public void UpdateSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser, object userState) {
            if ((this.UpdateSSOUserOperationCompleted == null)) {
                this.UpdateSSOUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateSSOUserOperationCompleted);
            }
            this.InvokeAsync("UpdateSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser}, this.UpdateSSOUserOperationCompleted, userState);
        }
        
        private void OnUpdateSSOUserOperationCompleted(object arg) {
            if ((this.UpdateSSOUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateSSOUserCompleted(this, new UpdateSSOUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/UpdatePassword", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdatePassword(string s_userid, string password) {
            object[] results = this.Invoke("UpdatePassword", new object[] {
                        s_userid,
                        password});
            return ((bool)(results[0]));
        }
        
        public void UpdatePasswordAsync(string s_userid, string password) {
            this.UpdatePasswordAsync(s_userid, password, null);
        }
        
        public void UpdatePasswordAsync(string s_userid, string password, object userState) {
            if ((this.UpdatePasswordOperationCompleted == null)) {
                this.UpdatePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdatePasswordOperationCompleted);
            }
            this.InvokeAsync("UpdatePassword", new object[] {
                        s_userid,
                        password}, this.UpdatePasswordOperationCompleted, userState);
        }
        
        private void OnUpdatePasswordOperationCompleted(object arg) {
            if ((this.UpdatePasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdatePasswordCompleted(this, new UpdatePasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/DELETE_BAP_USER", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DELETE_BAP_USER(string useridlst, string adminUser, string nodeid) {
            object[] results = this.Invoke("DELETE_BAP_USER", new object[] {
                        useridlst,
                        adminUser,
                        nodeid});
            return ((string)(results[0]));
        }
        
        public void DELETE_BAP_USERAsync(string useridlst, string adminUser, string nodeid) {
            this.DELETE_BAP_USERAsync(useridlst, adminUser, nodeid, null);
        }
        
        public void DELETE_BAP_USERAsync(string useridlst, string adminUser, string nodeid, object userState) {
            if ((this.DELETE_BAP_USEROperationCompleted == null)) {
                this.DELETE_BAP_USEROperationCompleted = new System.Threading.SendOrPostCallback(this.OnDELETE_BAP_USEROperationCompleted);
            }
            this.InvokeAsync("DELETE_BAP_USER", new object[] {
                        useridlst,
                        adminUser,
                        nodeid}, this.DELETE_BAP_USEROperationCompleted, userState);
        }
        
        private void OnDELETE_BAP_USEROperationCompleted(object arg) {
            if ((this.DELETE_BAP_USERCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DELETE_BAP_USERCompleted(this, new DELETE_BAP_USERCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/DELETE_BAP_USERAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DELETE_BAP_USERAddLocationID(string useridlst, string adminUser, string nodeid, string locationid) {
            object[] results = this.Invoke("DELETE_BAP_USERAddLocationID", new object[] {
                        useridlst,
                        adminUser,
                        nodeid,
                        locationid});
            return ((string)(results[0]));
        }
        
        public void DELETE_BAP_USERAddLocationIDAsync(string useridlst, string adminUser, string nodeid, string locationid) {
            this.DELETE_BAP_USERAddLocationIDAsync(useridlst, adminUser, nodeid, locationid, null);
        }
        
        public void DELETE_BAP_USERAddLocationIDAsync(string useridlst, string adminUser, string nodeid, string locationid, object userState) {
            if ((this.DELETE_BAP_USERAddLocationIDOperationCompleted == null)) {
                this.DELETE_BAP_USERAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDELETE_BAP_USERAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("DELETE_BAP_USERAddLocationID", new object[] {
                        useridlst,
                        adminUser,
                        nodeid,
                        locationid}, this.DELETE_BAP_USERAddLocationIDOperationCompleted, userState);
        }
        
        private void OnDELETE_BAP_USERAddLocationIDOperationCompleted(object arg) {
            if ((this.DELETE_BAP_USERAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DELETE_BAP_USERAddLocationIDCompleted(this, new DELETE_BAP_USERAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetPageBAP_GROUPSSort", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_GROUPSSort(string nodeid, string orderby, string userid) {
            object[] results = this.Invoke("GetPageBAP_GROUPSSort", new object[] {
                        nodeid,
                        orderby,
                        userid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetPageBAP_GROUPSSortAsync(string nodeid, string orderby, string userid) {
            this.GetPageBAP_GROUPSSortAsync(nodeid, orderby, userid, null);
        }
        
        public void GetPageBAP_GROUPSSortAsync(string nodeid, string orderby, string userid, object userState) {
            if ((this.GetPageBAP_GROUPSSortOperationCompleted == null)) {
                this.GetPageBAP_GROUPSSortOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_GROUPSSortOperationCompleted);
            }
            this.InvokeAsync("GetPageBAP_GROUPSSort", new object[] {
                        nodeid,
                        orderby,
                        userid}, this.GetPageBAP_GROUPSSortOperationCompleted, userState);
        }
        
        private void OnGetPageBAP_GROUPSSortOperationCompleted(object arg) {
            if ((this.GetPageBAP_GROUPSSortCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPageBAP_GROUPSSortCompleted(this, new GetPageBAP_GROUPSSortCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetPageBAP_GROUPSSortAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_GROUPSSortAddLocationID(string nodeid, string orderby, string userid, string locationid) {
            object[] results = this.Invoke("GetPageBAP_GROUPSSortAddLocationID", new object[] {
                        nodeid,
                        orderby,
                        userid,
                        locationid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetPageBAP_GROUPSSortAddLocationIDAsync(string nodeid, string orderby, string userid, string locationid) {
            this.GetPageBAP_GROUPSSortAddLocationIDAsync(nodeid, orderby, userid, locationid, null);
        }
        
        public void GetPageBAP_GROUPSSortAddLocationIDAsync(string nodeid, string orderby, string userid, string locationid, object userState) {
            if ((this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted == null)) {
                this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_GROUPSSortAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("GetPageBAP_GROUPSSortAddLocationID", new object[] {
                        nodeid,
                        orderby,
                        userid,
                        locationid}, this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted, userState);
        }
        
        private void OnGetPageBAP_GROUPSSortAddLocationIDOperationCompleted(object arg) {
            if ((this.GetPageBAP_GROUPSSortAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPageBAP_GROUPSSortAddLocationIDCompleted(this, new GetPageBAP_GROUPSSortAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetPageBAP_USERAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_USERAddLocationID(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid) {
            object[] results = this.Invoke("GetPageBAP_USERAddLocationID", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid,
                        locationid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetPageBAP_USERAddLocationIDAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid) {
            this.GetPageBAP_USERAddLocationIDAsync(orderby, strGroupID, searchdetail, CurrentNodeID, userid, locationid, null);
        }
        
        public void GetPageBAP_USERAddLocationIDAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid, object userState) {
            if ((this.GetPageBAP_USERAddLocationIDOperationCompleted == null)) {
                this.GetPageBAP_USERAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_USERAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("GetPageBAP_USERAddLocationID", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid,
                        locationid}, this.GetPageBAP_USERAddLocationIDOperationCompleted, userState);
        }
        
        private void OnGetPageBAP_USERAddLocationIDOperationCompleted(object arg) {
            if ((this.GetPageBAP_USERAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPageBAP_USERAddLocationIDCompleted(this, new GetPageBAP_USERAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetPageBAP_USER", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_USER(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid) {
            object[] results = this.Invoke("GetPageBAP_USER", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetPageBAP_USERAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid) {
            this.GetPageBAP_USERAsync(orderby, strGroupID, searchdetail, CurrentNodeID, userid, null);
        }
        
        public void GetPageBAP_USERAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, object userState) {
            if ((this.GetPageBAP_USEROperationCompleted == null)) {
                this.GetPageBAP_USEROperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_USEROperationCompleted);
            }
            this.InvokeAsync("GetPageBAP_USER", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid}, this.GetPageBAP_USEROperationCompleted, userState);
        }
        
        private void OnGetPageBAP_USEROperationCompleted(object arg) {
            if ((this.GetPageBAP_USERCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPageBAP_USERCompleted(this, new GetPageBAP_USERCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetBAP_GROUPSRoot", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPSRoot(string nodeID) {
            object[] results = this.Invoke("GetBAP_GROUPSRoot", new object[] {
                        nodeID});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetBAP_GROUPSRootAsync(string nodeID) {
            this.GetBAP_GROUPSRootAsync(nodeID, null);
        }
        
        public void GetBAP_GROUPSRootAsync(string nodeID, object userState) {
            if ((this.GetBAP_GROUPSRootOperationCompleted == null)) {
                this.GetBAP_GROUPSRootOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GROUPSRootOperationCompleted);
            }
            this.InvokeAsync("GetBAP_GROUPSRoot", new object[] {
                        nodeID}, this.GetBAP_GROUPSRootOperationCompleted, userState);
        }
        
        private void OnGetBAP_GROUPSRootOperationCompleted(object arg) {
            if ((this.GetBAP_GROUPSRootCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBAP_GROUPSRootCompleted(this, new GetBAP_GROUPSRootCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetBAP_GROUPSRootAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPSRootAddLocationID(string nodeID, string locationID) {
            object[] results = this.Invoke("GetBAP_GROUPSRootAddLocationID", new object[] {
                        nodeID,
                        locationID});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetBAP_GROUPSRootAddLocationIDAsync(string nodeID, string locationID) {
            this.GetBAP_GROUPSRootAddLocationIDAsync(nodeID, locationID, null);
        }
        
        public void GetBAP_GROUPSRootAddLocationIDAsync(string nodeID, string locationID, object userState) {
            if ((this.GetBAP_GROUPSRootAddLocationIDOperationCompleted == null)) {
                this.GetBAP_GROUPSRootAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GROUPSRootAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("GetBAP_GROUPSRootAddLocationID", new object[] {
                        nodeID,
                        locationID}, this.GetBAP_GROUPSRootAddLocationIDOperationCompleted, userState);
        }
        
        private void OnGetBAP_GROUPSRootAddLocationIDOperationCompleted(object arg) {
            if ((this.GetBAP_GROUPSRootAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBAP_GROUPSRootAddLocationIDCompleted(this, new GetBAP_GROUPSRootAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetBAP_GroupsChildTable", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GroupsChildTable(string nodeID, string ParentID) {
            object[] results = this.Invoke("GetBAP_GroupsChildTable", new object[] {
                        nodeID,
                        ParentID});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetBAP_GroupsChildTableAsync(string nodeID, string ParentID) {
            this.GetBAP_GroupsChildTableAsync(nodeID, ParentID, null);
        }
        
        public void GetBAP_GroupsChildTableAsync(string nodeID, string ParentID, object userState) {
            if ((this.GetBAP_GroupsChildTableOperationCompleted == null)) {
                this.GetBAP_GroupsChildTableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GroupsChildTableOperationCompleted);
            }
            this.InvokeAsync("GetBAP_GroupsChildTable", new object[] {
                        nodeID,
                        ParentID}, this.GetBAP_GroupsChildTableOperationCompleted, userState);
        }
        
        private void OnGetBAP_GroupsChildTableOperationCompleted(object arg) {
            if ((this.GetBAP_GroupsChildTableCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBAP_GroupsChildTableCompleted(this, new GetBAP_GroupsChildTableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetBAP_GroupsChildTableAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GroupsChildTableAddLocationID(string nodeID, string ParentID, string locationID) {
            object[] results = this.Invoke("GetBAP_GroupsChildTableAddLocationID", new object[] {
                        nodeID,
                        ParentID,
                        locationID});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetBAP_GroupsChildTableAddLocationIDAsync(string nodeID, string ParentID, string locationID) {
            this.GetBAP_GroupsChildTableAddLocationIDAsync(nodeID, ParentID, locationID, null);
        }
        
        public void GetBAP_GroupsChildTableAddLocationIDAsync(string nodeID, string ParentID, string locationID, object userState) {
            if ((this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted == null)) {
                this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GroupsChildTableAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("GetBAP_GroupsChildTableAddLocationID", new object[] {
                        nodeID,
                        ParentID,
                        locationID}, this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted, userState);
        }
        
        private void OnGetBAP_GroupsChildTableAddLocationIDOperationCompleted(object arg) {
            if ((this.GetBAP_GroupsChildTableAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBAP_GroupsChildTableAddLocationIDCompleted(this, new GetBAP_GroupsChildTableAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetBAP_GROUPS", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPS(string id) {
            object[] results = this.Invoke("GetBAP_GROUPS", new object[] {
                        id});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetBAP_GROUPSAsync(string id) {
            this.GetBAP_GROUPSAsync(id, null);
        }
        
        public void GetBAP_GROUPSAsync(string id, object userState) {
            if ((this.GetBAP_GROUPSOperationCompleted == null)) {
                this.GetBAP_GROUPSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GROUPSOperationCompleted);
            }
            this.InvokeAsync("GetBAP_GROUPS", new object[] {
                        id}, this.GetBAP_GROUPSOperationCompleted, userState);
        }
        
        private void OnGetBAP_GROUPSOperationCompleted(object arg) {
            if ((this.GetBAP_GROUPSCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBAP_GROUPSCompleted(this, new GetBAP_GROUPSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetBAP_USER", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_USER(string id) {
            object[] results = this.Invoke("GetBAP_USER", new object[] {
                        id});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetBAP_USERAsync(string id) {
            this.GetBAP_USERAsync(id, null);
        }
        
        public void GetBAP_USERAsync(string id, object userState) {
            if ((this.GetBAP_USEROperationCompleted == null)) {
                this.GetBAP_USEROperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_USEROperationCompleted);
            }
            this.InvokeAsync("GetBAP_USER", new object[] {
                        id}, this.GetBAP_USEROperationCompleted, userState);
        }
        
        private void OnGetBAP_USEROperationCompleted(object arg) {
            if ((this.GetBAP_USERCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBAP_USERCompleted(this, new GetBAP_USERCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetBAP_USER_ROLE", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetBAP_USER_ROLE(string userid) {
            object[] results = this.Invoke("GetBAP_USER_ROLE", new object[] {
                        userid});
            return ((string)(results[0]));
        }
        
        public void GetBAP_USER_ROLEAsync(string userid) {
            this.GetBAP_USER_ROLEAsync(userid, null);
        }
        
        public void GetBAP_USER_ROLEAsync(string userid, object userState) {
            if ((this.GetBAP_USER_ROLEOperationCompleted == null)) {
                this.GetBAP_USER_ROLEOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_USER_ROLEOperationCompleted);
            }
            this.InvokeAsync("GetBAP_USER_ROLE", new object[] {
                        userid}, this.GetBAP_USER_ROLEOperationCompleted, userState);
        }
        
        private void OnGetBAP_USER_ROLEOperationCompleted(object arg) {
            if ((this.GetBAP_USER_ROLECompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBAP_USER_ROLECompleted(this, new GetBAP_USER_ROLECompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/delete_Nodes", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string delete_Nodes(string nodeIDs, string adminUser, string CurrNode) {
            object[] results = this.Invoke("delete_Nodes", new object[] {
                        nodeIDs,
                        adminUser,
                        CurrNode});
            return ((string)(results[0]));
        }
        
        public void delete_NodesAsync(string nodeIDs, string adminUser, string CurrNode) {
            this.delete_NodesAsync(nodeIDs, adminUser, CurrNode, null);
        }
        
        public void delete_NodesAsync(string nodeIDs, string adminUser, string CurrNode, object userState) {
            if ((this.delete_NodesOperationCompleted == null)) {
                this.delete_NodesOperationCompleted = new System.Threading.SendOrPostCallback(this.Ondelete_NodesOperationCompleted);
            }
            this.InvokeAsync("delete_Nodes", new object[] {
                        nodeIDs,
                        adminUser,
                        CurrNode}, this.delete_NodesOperationCompleted, userState);
        }
        
        private void Ondelete_NodesOperationCompleted(object arg) {
            if ((this.delete_NodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.delete_NodesCompleted(this, new delete_NodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/Save_Nodes", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Save_Nodes(string nodes, string adminUser, string CurrNode) {
            object[] results = this.Invoke("Save_Nodes", new object[] {
                        nodes,
                        adminUser,
                        CurrNode});
            return ((string)(results[0]));
        }
        
        public void Save_NodesAsync(string nodes, string adminUser, string CurrNode) {
            this.Save_NodesAsync(nodes, adminUser, CurrNode, null);
        }
        
        public void Save_NodesAsync(string nodes, string adminUser, string CurrNode, object userState) {
            if ((this.Save_NodesOperationCompleted == null)) {
                this.Save_NodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSave_NodesOperationCompleted);
            }
            this.InvokeAsync("Save_Nodes", new object[] {
                        nodes,
                        adminUser,
                        CurrNode}, this.Save_NodesOperationCompleted, userState);
        }
        
        private void OnSave_NodesOperationCompleted(object arg) {
            if ((this.Save_NodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Save_NodesCompleted(this, new Save_NodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SaveZ_Nodes", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SaveZ_Nodes(string sql) {
            object[] results = this.Invoke("SaveZ_Nodes", new object[] {
                        sql});
            return ((bool)(results[0]));
        }
        
        public void SaveZ_NodesAsync(string sql) {
            this.SaveZ_NodesAsync(sql, null);
        }
        
        public void SaveZ_NodesAsync(string sql, object userState) {
            if ((this.SaveZ_NodesOperationCompleted == null)) {
                this.SaveZ_NodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveZ_NodesOperationCompleted);
            }
            this.InvokeAsync("SaveZ_Nodes", new object[] {
                        sql}, this.SaveZ_NodesOperationCompleted, userState);
        }
        
        private void OnSaveZ_NodesOperationCompleted(object arg) {
            if ((this.SaveZ_NodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveZ_NodesCompleted(this, new SaveZ_NodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetParOrChildNodes", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetParOrChildNodes(string nodeid) {
            object[] results = this.Invoke("GetParOrChildNodes", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetParOrChildNodesAsync(string nodeid) {
            this.GetParOrChildNodesAsync(nodeid, null);
        }
        
        public void GetParOrChildNodesAsync(string nodeid, object userState) {
            if ((this.GetParOrChildNodesOperationCompleted == null)) {
                this.GetParOrChildNodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetParOrChildNodesOperationCompleted);
            }
            this.InvokeAsync("GetParOrChildNodes", new object[] {
                        nodeid}, this.GetParOrChildNodesOperationCompleted, userState);
        }
        
        private void OnGetParOrChildNodesOperationCompleted(object arg) {
            if ((this.GetParOrChildNodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetParOrChildNodesCompleted(this, new GetParOrChildNodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetAdmin", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAdmin() {
            object[] results = this.Invoke("GetAdmin", new object[0]);
            return ((string)(results[0]));
        }
        
        public void GetAdminAsync() {
            this.GetAdminAsync(null);
        }
        
        public void GetAdminAsync(object userState) {
            if ((this.GetAdminOperationCompleted == null)) {
                this.GetAdminOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAdminOperationCompleted);
            }
            this.InvokeAsync("GetAdmin", new object[0], this.GetAdminOperationCompleted, userState);
        }
        
        private void OnGetAdminOperationCompleted(object arg) {
            if ((this.GetAdminCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAdminCompleted(this, new GetAdminCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SynSSOInfo", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SynSSOInfo(System.Data.DataSet ds, string objectName, ref string errorinfo) {
            object[] results = this.Invoke("SynSSOInfo", new object[] {
                        ds,
                        objectName,
                        errorinfo});
            errorinfo = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void SynSSOInfoAsync(System.Data.DataSet ds, string objectName, string errorinfo) {
            this.SynSSOInfoAsync(ds, objectName, errorinfo, null);
        }
        
        public void SynSSOInfoAsync(System.Data.DataSet ds, string objectName, string errorinfo, object userState) {
            if ((this.SynSSOInfoOperationCompleted == null)) {
                this.SynSSOInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSynSSOInfoOperationCompleted);
            }
            this.InvokeAsync("SynSSOInfo", new object[] {
                        ds,
                        objectName,
                        errorinfo}, this.SynSSOInfoOperationCompleted, userState);
        }
        
        private void OnSynSSOInfoOperationCompleted(object arg) {
            if ((this.SynSSOInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SynSSOInfoCompleted(this, new SynSSOInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/SynSSOInfoAddLocationID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SynSSOInfoAddLocationID(System.Data.DataSet ds, string objectName, ref string errorinfo) {
            object[] results = this.Invoke("SynSSOInfoAddLocationID", new object[] {
                        ds,
                        objectName,
                        errorinfo});
            errorinfo = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void SynSSOInfoAddLocationIDAsync(System.Data.DataSet ds, string objectName, string errorinfo) {
            this.SynSSOInfoAddLocationIDAsync(ds, objectName, errorinfo, null);
        }
        
        public void SynSSOInfoAddLocationIDAsync(System.Data.DataSet ds, string objectName, string errorinfo, object userState) {
            if ((this.SynSSOInfoAddLocationIDOperationCompleted == null)) {
                this.SynSSOInfoAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSynSSOInfoAddLocationIDOperationCompleted);
            }
            this.InvokeAsync("SynSSOInfoAddLocationID", new object[] {
                        ds,
                        objectName,
                        errorinfo}, this.SynSSOInfoAddLocationIDOperationCompleted, userState);
        }
        
        private void OnSynSSOInfoAddLocationIDOperationCompleted(object arg) {
            if ((this.SynSSOInfoAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SynSSOInfoAddLocationIDCompleted(this, new SynSSOInfoAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/getAllUsersByNodeId", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet getAllUsersByNodeId(string nodeid) {
            object[] results = this.Invoke("getAllUsersByNodeId", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void getAllUsersByNodeIdAsync(string nodeid) {
            this.getAllUsersByNodeIdAsync(nodeid, null);
        }
        
        public void getAllUsersByNodeIdAsync(string nodeid, object userState) {
            if ((this.getAllUsersByNodeIdOperationCompleted == null)) {
                this.getAllUsersByNodeIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllUsersByNodeIdOperationCompleted);
            }
            this.InvokeAsync("getAllUsersByNodeId", new object[] {
                        nodeid}, this.getAllUsersByNodeIdOperationCompleted, userState);
        }
        
        private void OngetAllUsersByNodeIdOperationCompleted(object arg) {
            if ((this.getAllUsersByNodeIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllUsersByNodeIdCompleted(this, new getAllUsersByNodeIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/associateUser", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string associateUser(string strUserList) {
            object[] results = this.Invoke("associateUser", new object[] {
                        strUserList});
            return ((string)(results[0]));
        }
        
        public void associateUserAsync(string strUserList) {
            this.associateUserAsync(strUserList, null);
        }
        
        public void associateUserAsync(string strUserList, object userState) {
            if ((this.associateUserOperationCompleted == null)) {
                this.associateUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnassociateUserOperationCompleted);
            }
            this.InvokeAsync("associateUser", new object[] {
                        strUserList}, this.associateUserOperationCompleted, userState);
        }
        
        private void OnassociateUserOperationCompleted(object arg) {
            if ((this.associateUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.associateUserCompleted(this, new associateUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetUserS", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetUserS(string logonname) {
            object[] results = this.Invoke("GetUserS", new object[] {
                        logonname});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetUserSAsync(string logonname) {
            this.GetUserSAsync(logonname, null);
        }
        
        public void GetUserSAsync(string logonname, object userState) {
            if ((this.GetUserSOperationCompleted == null)) {
                this.GetUserSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserSOperationCompleted);
            }
            this.InvokeAsync("GetUserS", new object[] {
                        logonname}, this.GetUserSOperationCompleted, userState);
        }
        
        private void OnGetUserSOperationCompleted(object arg) {
            if ((this.GetUserSCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserSCompleted(this, new GetUserSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetSSOAllNodeName", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSSOAllNodeName(string name) {
            object[] results = this.Invoke("GetSSOAllNodeName", new object[] {
                        name});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetSSOAllNodeNameAsync(string name) {
            this.GetSSOAllNodeNameAsync(name, null);
        }
        
        public void GetSSOAllNodeNameAsync(string name, object userState) {
            if ((this.GetSSOAllNodeNameOperationCompleted == null)) {
                this.GetSSOAllNodeNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSSOAllNodeNameOperationCompleted);
            }
            this.InvokeAsync("GetSSOAllNodeName", new object[] {
                        name}, this.GetSSOAllNodeNameOperationCompleted, userState);
        }
        
        private void OnGetSSOAllNodeNameOperationCompleted(object arg) {
            if ((this.GetSSOAllNodeNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSSOAllNodeNameCompleted(this, new GetSSOAllNodeNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetSSOAllNodeID", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSSOAllNodeID(string nodeid) {
            object[] results = this.Invoke("GetSSOAllNodeID", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetSSOAllNodeIDAsync(string nodeid) {
            this.GetSSOAllNodeIDAsync(nodeid, null);
        }
        
        public void GetSSOAllNodeIDAsync(string nodeid, object userState) {
            if ((this.GetSSOAllNodeIDOperationCompleted == null)) {
                this.GetSSOAllNodeIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSSOAllNodeIDOperationCompleted);
            }
            this.InvokeAsync("GetSSOAllNodeID", new object[] {
                        nodeid}, this.GetSSOAllNodeIDOperationCompleted, userState);
        }
        
        private void OnGetSSOAllNodeIDOperationCompleted(object arg) {
            if ((this.GetSSOAllNodeIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSSOAllNodeIDCompleted(this, new GetSSOAllNodeIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/UpdateIsReg", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateIsReg(string nodeid) {
            this.Invoke("UpdateIsReg", new object[] {
                        nodeid});
        }
        
        public void UpdateIsRegAsync(string nodeid) {
            this.UpdateIsRegAsync(nodeid, null);
        }
        
        public void UpdateIsRegAsync(string nodeid, object userState) {
            if ((this.UpdateIsRegOperationCompleted == null)) {
                this.UpdateIsRegOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateIsRegOperationCompleted);
            }
            this.InvokeAsync("UpdateIsReg", new object[] {
                        nodeid}, this.UpdateIsRegOperationCompleted, userState);
        }
        
        private void OnUpdateIsRegOperationCompleted(object arg) {
            if ((this.UpdateIsRegCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateIsRegCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/InsertLocalNode", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool InsertLocalNode(string locationid, string url, string NodeID) {
            object[] results = this.Invoke("InsertLocalNode", new object[] {
                        locationid,
                        url,
                        NodeID});
            return ((bool)(results[0]));
        }
        
        public void InsertLocalNodeAsync(string locationid, string url, string NodeID) {
            this.InsertLocalNodeAsync(locationid, url, NodeID, null);
        }
        
        public void InsertLocalNodeAsync(string locationid, string url, string NodeID, object userState) {
            if ((this.InsertLocalNodeOperationCompleted == null)) {
                this.InsertLocalNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInsertLocalNodeOperationCompleted);
            }
            this.InvokeAsync("InsertLocalNode", new object[] {
                        locationid,
                        url,
                        NodeID}, this.InsertLocalNodeOperationCompleted, userState);
        }
        
        private void OnInsertLocalNodeOperationCompleted(object arg) {
            if ((this.InsertLocalNodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InsertLocalNodeCompleted(this, new InsertLocalNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetSSONode", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSSONode(string userid) {
            object[] results = this.Invoke("GetSSONode", new object[] {
                        userid});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetSSONodeAsync(string userid) {
            this.GetSSONodeAsync(userid, null);
        }
        
        public void GetSSONodeAsync(string userid, object userState) {
            if ((this.GetSSONodeOperationCompleted == null)) {
                this.GetSSONodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSSONodeOperationCompleted);
            }
            this.InvokeAsync("GetSSONode", new object[] {
                        userid}, this.GetSSONodeOperationCompleted, userState);
        }
        
        private void OnGetSSONodeOperationCompleted(object arg) {
            if ((this.GetSSONodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSSONodeCompleted(this, new GetSSONodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

#pragma warning restore 1591
