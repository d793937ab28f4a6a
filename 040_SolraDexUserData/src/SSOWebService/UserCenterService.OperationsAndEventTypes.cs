// Parts of the generated UserCenterService proxy (wsdl.exe) that this copy lacks: the fields behind
// its accessor events, the operations its callers use (signatures as in the complete copy in
// 023_SolraDexSystemManageData), the completion delegates and event data (which 023's and 025's
// copies of the proxy use too).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SolraDex.User.Web")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SolraDex.SystemManage.Data")]
namespace SolraDex.User.Data.SSOWebService {
    public partial class UserCenterService {
        private GetPageBAP_USERAddLocationIDCompletedEventHandler GetPageBAP_USERAddLocationIDCompletedHandler;
        private GetPageBAP_USERCompletedEventHandler GetPageBAP_USERCompletedHandler;
        private GetBAP_GROUPSRootCompletedEventHandler GetBAP_GROUPSRootCompletedHandler;
        private GetBAP_GROUPSRootAddLocationIDCompletedEventHandler GetBAP_GROUPSRootAddLocationIDCompletedHandler;
        private GetBAP_GroupsChildTableCompletedEventHandler GetBAP_GroupsChildTableCompletedHandler;
        private GetBAP_GroupsChildTableAddLocationIDCompletedEventHandler GetBAP_GroupsChildTableAddLocationIDCompletedHandler;
        private GetBAP_GROUPSCompletedEventHandler GetBAP_GROUPSCompletedHandler;
        private GetBAP_USERCompletedEventHandler GetBAP_USERCompletedHandler;
        private GetBAP_USER_ROLECompletedEventHandler GetBAP_USER_ROLECompletedHandler;
        private delete_NodesCompletedEventHandler delete_NodesCompletedHandler;
        private Save_NodesCompletedEventHandler Save_NodesCompletedHandler;
        private SaveZ_NodesCompletedEventHandler SaveZ_NodesCompletedHandler;
        private GetParOrChildNodesCompletedEventHandler GetParOrChildNodesCompletedHandler;
        private GetAdminCompletedEventHandler GetAdminCompletedHandler;
        private SynSSOInfoCompletedEventHandler SynSSOInfoCompletedHandler;
        private SynSSOInfoAddLocationIDCompletedEventHandler SynSSOInfoAddLocationIDCompletedHandler;
        private getAllUsersByNodeIdCompletedEventHandler getAllUsersByNodeIdCompletedHandler;
        private associateUserCompletedEventHandler associateUserCompletedHandler;
        private GetUserSCompletedEventHandler GetUserSCompletedHandler;
        private GetSSOAllNodeNameCompletedEventHandler GetSSOAllNodeNameCompletedHandler;
        private GetSSOAllNodeIDCompletedEventHandler GetSSOAllNodeIDCompletedHandler;
        private UpdateIsRegCompletedEventHandler UpdateIsRegCompletedHandler;
        private InsertLocalNodeCompletedEventHandler InsertLocalNodeCompletedHandler;
        private GetSSONodeCompletedEventHandler GetSSONodeCompletedHandler;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/AddGroups", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddGroups(string groupname, string groupdescript, string nodeid, string parentid, string userid) {
            object[] results = this.Invoke("AddGroups", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/AddGroupsAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/CACheckUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet CACheckUser(string userkey) {
            object[] results = this.Invoke("CACheckUser", new object[] {
                        userkey});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/DeleteGroup", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteGroup(string groupid, string nodeid, string adminUser, string locationid) {
            object[] results = this.Invoke("DeleteGroup", new object[] {
                        groupid,
                        nodeid,
                        adminUser,
                        locationid});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GETUSER_IDAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GETUSER_IDAddLocationID(string NODEID, string SSOKey, string locationid) {
            object[] results = this.Invoke("GETUSER_IDAddLocationID", new object[] {
                        NODEID,
                        SSOKey,
                        locationid});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GET_USER_SYSTEM", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GET_USER_SYSTEM(string userid) {
            object[] results = this.Invoke("GET_USER_SYSTEM", new object[] {
                        userid});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetAdmin", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAdmin() {
            object[] results = this.Invoke("GetAdmin", new object[0]);
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_USER_ROLE", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetBAP_USER_ROLE(string userid) {
            object[] results = this.Invoke("GetBAP_USER_ROLE", new object[] {
                        userid});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetChildrenNodes", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetChildrenNodes(string nodeid) {
            object[] results = this.Invoke("GetChildrenNodes", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetLocationIDOfNode", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLocationIDOfNode(string NodeID) {
            object[] results = this.Invoke("GetLocationIDOfNode", new object[] {
                        NodeID});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetNodes", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetNodes(string nodeid) {
            object[] results = this.Invoke("GetNodes", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetParOrChildNodes", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetParOrChildNodes(string nodeid) {
            object[] results = this.Invoke("GetParOrChildNodes", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetRoleIDList", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRoleIDList(string userid) {
            object[] results = this.Invoke("GetRoleIDList", new object[] {
                        userid});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetRoleInfoList", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRoleInfoList(string userid) {
            object[] results = this.Invoke("GetRoleInfoList", new object[] {
                        userid});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetSSOAllNodeID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSSOAllNodeID(string nodeid) {
            object[] results = this.Invoke("GetSSOAllNodeID", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetSSOAllNodeName", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSSOAllNodeName(string name) {
            object[] results = this.Invoke("GetSSOAllNodeName", new object[] {
                        name});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetUserS", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetUserS(string logonname) {
            object[] results = this.Invoke("GetUserS", new object[] {
                        logonname});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/InsertLocalNode", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool InsertLocalNode(string locationid, string url, string NodeID) {
            object[] results = this.Invoke("InsertLocalNode", new object[] {
                        locationid,
                        url,
                        NodeID});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/SSO_GET_USER_ID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SSO_GET_USER_ID(string NODEID, string SSOKey) {
            object[] results = this.Invoke("SSO_GET_USER_ID", new object[] {
                        NODEID,
                        SSOKey});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/SSO_User_Relation", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SSO_User_Relation(string NODEID, string SSOKey) {
            object[] results = this.Invoke("SSO_User_Relation", new object[] {
                        NODEID,
                        SSOKey});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/SSO_User_RelationAddlocationid", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SSO_User_RelationAddlocationid(string NODEID, string SSOKey, string locationid) {
            object[] results = this.Invoke("SSO_User_RelationAddlocationid", new object[] {
                        NODEID,
                        SSOKey,
                        locationid});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/SaveZ_Nodes", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SaveZ_Nodes(string sql) {
            object[] results = this.Invoke("SaveZ_Nodes", new object[] {
                        sql});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/Save_Nodes", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Save_Nodes(string nodes, string adminUser, string CurrNode) {
            object[] results = this.Invoke("Save_Nodes", new object[] {
                        nodes,
                        adminUser,
                        CurrNode});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/SynSSOInfo", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SynSSOInfo(System.Data.DataSet ds, string objectName, ref string errorinfo) {
            object[] results = this.Invoke("SynSSOInfo", new object[] {
                        ds,
                        objectName,
                        errorinfo});
            errorinfo = ((string)(results[1]));
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UpdateGroups", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UpdateIsReg", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateIsReg(string nodeid) {
            this.Invoke("UpdateIsReg", new object[] {
                        nodeid});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/associateUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string associateUser(string strUserList) {
            object[] results = this.Invoke("associateUser", new object[] {
                        strUserList});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/delete_Nodes", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string delete_Nodes(string nodeIDs, string adminUser, string CurrNode) {
            object[] results = this.Invoke("delete_Nodes", new object[] {
                        nodeIDs,
                        adminUser,
                        CurrNode});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/getAllUsersByNodeId", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet getAllUsersByNodeId(string nodeid) {
            object[] results = this.Invoke("getAllUsersByNodeId", new object[] {
                        nodeid});
            return ((System.Data.DataSet)(results[0]));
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

        public void GetBAP_USERAsync(string id, object userState) {
            if ((this.GetBAP_USEROperationCompleted == null)) {
                this.GetBAP_USEROperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_USEROperationCompleted);
            }
            this.InvokeAsync("GetBAP_USER", new object[] {
                        id}, this.GetBAP_USEROperationCompleted, userState);
        }

        private void OnGetBAP_USEROperationCompleted(object arg) {
            if ((this.GetBAP_USERCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBAP_USERCompletedHandler(this, new GetBAP_USERCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    public delegate void AddGroupsCompletedEventHandler(object sender, AddGroupsCompletedEventArgs e);
    public delegate void AddGroupsAddLocationIDCompletedEventHandler(object sender, AddGroupsAddLocationIDCompletedEventArgs e);
    public delegate void AddRoleCompletedEventHandler(object sender, AddRoleCompletedEventArgs e);
    public delegate void CACheckUserCompletedEventHandler(object sender, CACheckUserCompletedEventArgs e);
    public delegate void CheckUserCompletedEventHandler(object sender, CheckUserCompletedEventArgs e);
    public delegate void DELETE_BAP_USERCompletedEventHandler(object sender, DELETE_BAP_USERCompletedEventArgs e);
    public delegate void DELETE_BAP_USERAddLocationIDCompletedEventHandler(object sender, DELETE_BAP_USERAddLocationIDCompletedEventArgs e);
    public delegate void DeleteGroupCompletedEventHandler(object sender, DeleteGroupCompletedEventArgs e);
    public delegate void DeleteRoleCompletedEventHandler(object sender, DeleteRoleCompletedEventArgs e);
    public delegate void ExecuteSqlCompletedEventHandler(object sender, ExecuteSqlCompletedEventArgs e);
    public delegate void GETUSER_IDAddLocationIDCompletedEventHandler(object sender, GETUSER_IDAddLocationIDCompletedEventArgs e);
    public delegate void GET_NEXT_WEBSEBSERVICECompletedEventHandler(object sender, GET_NEXT_WEBSEBSERVICECompletedEventArgs e);
    public delegate void GET_USER_SYSTEMCompletedEventHandler(object sender, GET_USER_SYSTEMCompletedEventArgs e);
    public delegate void GetALLUserRelationOfRoleCompletedEventHandler(object sender, GetALLUserRelationOfRoleCompletedEventArgs e);
    public delegate void GetAdminCompletedEventHandler(object sender, GetAdminCompletedEventArgs e);
    public delegate void GetBAP_GROUPSCompletedEventHandler(object sender, GetBAP_GROUPSCompletedEventArgs e);
    public delegate void GetBAP_GROUPSRootCompletedEventHandler(object sender, GetBAP_GROUPSRootCompletedEventArgs e);
    public delegate void GetBAP_GROUPSRootAddLocationIDCompletedEventHandler(object sender, GetBAP_GROUPSRootAddLocationIDCompletedEventArgs e);
    public delegate void GetBAP_GroupsChildTableCompletedEventHandler(object sender, GetBAP_GroupsChildTableCompletedEventArgs e);
    public delegate void GetBAP_GroupsChildTableAddLocationIDCompletedEventHandler(object sender, GetBAP_GroupsChildTableAddLocationIDCompletedEventArgs e);
    public delegate void GetBAP_USERCompletedEventHandler(object sender, GetBAP_USERCompletedEventArgs e);
    public delegate void GetBAP_USER_ROLECompletedEventHandler(object sender, GetBAP_USER_ROLECompletedEventArgs e);
    public delegate void GetChildrenNodesCompletedEventHandler(object sender, GetChildrenNodesCompletedEventArgs e);
    public delegate void GetLocationIDOfNodeCompletedEventHandler(object sender, GetLocationIDOfNodeCompletedEventArgs e);
    public delegate void GetLocationURLCompletedEventHandler(object sender, GetLocationURLCompletedEventArgs e);
    public delegate void GetNodeByTypeCompletedEventHandler(object sender, GetNodeByTypeCompletedEventArgs e);
    public delegate void GetNodeRoleNameLstCompletedEventHandler(object sender, GetNodeRoleNameLstCompletedEventArgs e);
    public delegate void GetNodeUserListCompletedEventHandler(object sender, GetNodeUserListCompletedEventArgs e);
    public delegate void GetNodesCompletedEventHandler(object sender, GetNodesCompletedEventArgs e);
    public delegate void GetPageCompletedEventHandler(object sender, GetPageCompletedEventArgs e);
    public delegate void GetPageAddLocationIDCompletedEventHandler(object sender, GetPageAddLocationIDCompletedEventArgs e);
    public delegate void GetPageBAP_GROUPSSortCompletedEventHandler(object sender, GetPageBAP_GROUPSSortCompletedEventArgs e);
    public delegate void GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler(object sender, GetPageBAP_GROUPSSortAddLocationIDCompletedEventArgs e);
    public delegate void GetPageBAP_USERCompletedEventHandler(object sender, GetPageBAP_USERCompletedEventArgs e);
    public delegate void GetPageBAP_USERAddLocationIDCompletedEventHandler(object sender, GetPageBAP_USERAddLocationIDCompletedEventArgs e);
    public delegate void GetParOrChildNodesCompletedEventHandler(object sender, GetParOrChildNodesCompletedEventArgs e);
    public delegate void GetRoleIDListCompletedEventHandler(object sender, GetRoleIDListCompletedEventArgs e);
    public delegate void GetRoleInfoListCompletedEventHandler(object sender, GetRoleInfoListCompletedEventArgs e);
    public delegate void GetRoleListCompletedEventHandler(object sender, GetRoleListCompletedEventArgs e);
    public delegate void GetRoleListAddtionIDCompletedEventHandler(object sender, GetRoleListAddtionIDCompletedEventArgs e);
    public delegate void GetSSOAllNodeIDCompletedEventHandler(object sender, GetSSOAllNodeIDCompletedEventArgs e);
    public delegate void GetSSOAllNodeNameCompletedEventHandler(object sender, GetSSOAllNodeNameCompletedEventArgs e);
    public delegate void GetSSONodeCompletedEventHandler(object sender, GetSSONodeCompletedEventArgs e);
    public delegate void GetSSO_UserNodeInfoCompletedEventHandler(object sender, GetSSO_UserNodeInfoCompletedEventArgs e);
    public delegate void GetUserSCompletedEventHandler(object sender, GetUserSCompletedEventArgs e);
    public delegate void InitRoleCompletedEventHandler(object sender, InitRoleCompletedEventArgs e);
    public delegate void InsertLocalNodeCompletedEventHandler(object sender, InsertLocalNodeCompletedEventArgs e);
    public delegate void InsertSSOUserCompletedEventHandler(object sender, InsertSSOUserCompletedEventArgs e);
    public delegate void RoleAuthentyCompletedEventHandler(object sender, RoleAuthentyCompletedEventArgs e);
    public delegate void SSO_CopyRoleOppCompletedEventHandler(object sender, SSO_CopyRoleOppCompletedEventArgs e);
    public delegate void SSO_CopyUserOppCompletedEventHandler(object sender, SSO_CopyUserOppCompletedEventArgs e);
    public delegate void SSO_GET_USER_IDCompletedEventHandler(object sender, SSO_GET_USER_IDCompletedEventArgs e);
    public delegate void SSO_SaveUserToRoleCompletedEventHandler(object sender, SSO_SaveUserToRoleCompletedEventArgs e);
    public delegate void SSO_User_RelationCompletedEventHandler(object sender, SSO_User_RelationCompletedEventArgs e);
    public delegate void SSO_User_RelationAddlocationidCompletedEventHandler(object sender, SSO_User_RelationAddlocationidCompletedEventArgs e);
    public delegate void SaveZ_NodesCompletedEventHandler(object sender, SaveZ_NodesCompletedEventArgs e);
    public delegate void Save_NodesCompletedEventHandler(object sender, Save_NodesCompletedEventArgs e);
    public delegate void SynSSOInfoCompletedEventHandler(object sender, SynSSOInfoCompletedEventArgs e);
    public delegate void SynSSOInfoAddLocationIDCompletedEventHandler(object sender, SynSSOInfoAddLocationIDCompletedEventArgs e);
    public delegate void UpdateGroupsCompletedEventHandler(object sender, UpdateGroupsCompletedEventArgs e);
    public delegate void UpdateIsRegCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void UpdatePasswordCompletedEventHandler(object sender, UpdatePasswordCompletedEventArgs e);
    public delegate void UpdateRoleCompletedEventHandler(object sender, UpdateRoleCompletedEventArgs e);
    public delegate void UpdateSSOUserCompletedEventHandler(object sender, UpdateSSOUserCompletedEventArgs e);
    public delegate void UserRoleAuthenCompletedEventHandler(object sender, UserRoleAuthenCompletedEventArgs e);
    public delegate void associateUserCompletedEventHandler(object sender, associateUserCompletedEventArgs e);
    public delegate void delete_NodesCompletedEventHandler(object sender, delete_NodesCompletedEventArgs e);
    public delegate void getAllUsersByNodeIdCompletedEventHandler(object sender, getAllUsersByNodeIdCompletedEventArgs e);

    public partial class AddGroupsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal AddGroupsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class AddGroupsAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal AddGroupsAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class AddRoleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal AddRoleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class CACheckUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal CACheckUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class CheckUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal CheckUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class DELETE_BAP_USERCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal DELETE_BAP_USERCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class DELETE_BAP_USERAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal DELETE_BAP_USERAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class DeleteGroupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal DeleteGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class DeleteRoleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal DeleteRoleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class ExecuteSqlCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal ExecuteSqlCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class GETUSER_IDAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GETUSER_IDAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GET_NEXT_WEBSEBSERVICECompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GET_NEXT_WEBSEBSERVICECompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GET_USER_SYSTEMCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GET_USER_SYSTEMCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetALLUserRelationOfRoleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetALLUserRelationOfRoleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetAdminCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetAdminCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetBAP_GROUPSCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetBAP_GROUPSCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetBAP_GROUPSRootCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetBAP_GROUPSRootCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetBAP_GROUPSRootAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetBAP_GROUPSRootAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetBAP_GroupsChildTableCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetBAP_GroupsChildTableCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetBAP_GroupsChildTableAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetBAP_GroupsChildTableAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetBAP_USERCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetBAP_USERCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetBAP_USER_ROLECompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetBAP_USER_ROLECompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetChildrenNodesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetChildrenNodesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetLocationIDOfNodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetLocationIDOfNodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetLocationURLCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetLocationURLCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetNodeByTypeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetNodeByTypeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetNodeRoleNameLstCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetNodeRoleNameLstCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetNodeUserListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetNodeUserListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetNodesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetNodesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetPageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetPageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetPageAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetPageAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetPageBAP_GROUPSSortCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetPageBAP_GROUPSSortCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetPageBAP_GROUPSSortAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetPageBAP_GROUPSSortAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetPageBAP_USERCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetPageBAP_USERCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetPageBAP_USERAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetPageBAP_USERAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetParOrChildNodesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetParOrChildNodesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetRoleIDListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetRoleIDListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetRoleInfoListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetRoleInfoListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetRoleListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetRoleListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetRoleListAddtionIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetRoleListAddtionIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class GetSSOAllNodeIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetSSOAllNodeIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetSSOAllNodeNameCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetSSOAllNodeNameCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetSSONodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetSSONodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetSSO_UserNodeInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetSSO_UserNodeInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class GetUserSCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetUserSCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class InitRoleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal InitRoleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class InsertLocalNodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal InsertLocalNodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class InsertSSOUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal InsertSSOUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class RoleAuthentyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal RoleAuthentyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class SSO_CopyRoleOppCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SSO_CopyRoleOppCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class SSO_CopyUserOppCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SSO_CopyUserOppCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class SSO_GET_USER_IDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SSO_GET_USER_IDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class SSO_SaveUserToRoleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SSO_SaveUserToRoleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class SSO_User_RelationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SSO_User_RelationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class SSO_User_RelationAddlocationidCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SSO_User_RelationAddlocationidCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }

    public partial class SaveZ_NodesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SaveZ_NodesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class Save_NodesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal Save_NodesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class SynSSOInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SynSSOInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class SynSSOInfoAddLocationIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SynSSOInfoAddLocationIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class UpdateGroupsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal UpdateGroupsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class UpdatePasswordCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal UpdatePasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class UpdateRoleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal UpdateRoleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    public partial class UpdateSSOUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal UpdateSSOUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class UserRoleAuthenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal UserRoleAuthenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class associateUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal associateUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class delete_NodesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal delete_NodesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class getAllUsersByNodeIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal getAllUsersByNodeIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Data.DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataSet)(this.results[0])); } }
    }
}
