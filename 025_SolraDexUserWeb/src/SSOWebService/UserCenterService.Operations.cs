// Parts of the generated UserCenterService proxy (wsdl.exe) that this copy lacks: the fields behind
// its accessor events and the operations its callers use (signatures as in the complete copy in
// 023_SolraDexSystemManageData). The completion delegates and event data are 040's
// (SolraDex.User.Data.SSOWebService, imported in the csproj).
namespace SolraDex.User.Web.SSOWebService {
    public partial class UserCenterService {
        private GET_USER_SYSTEMCompletedEventHandler GET_USER_SYSTEMCompletedHandler;
        private SSO_GET_USER_IDCompletedEventHandler SSO_GET_USER_IDCompletedHandler;
        private GETUSER_IDAddLocationIDCompletedEventHandler GETUSER_IDAddLocationIDCompletedHandler;
        private GET_NEXT_WEBSEBSERVICECompletedEventHandler GET_NEXT_WEBSEBSERVICECompletedHandler;
        private GetNodesCompletedEventHandler GetNodesCompletedHandler;
        private GetNodeByTypeCompletedEventHandler GetNodeByTypeCompletedHandler;
        private GetChildrenNodesCompletedEventHandler GetChildrenNodesCompletedHandler;
        private GetPageCompletedEventHandler GetPageCompletedHandler;
        private GetPageAddLocationIDCompletedEventHandler GetPageAddLocationIDCompletedHandler;
        private GetRoleListAddtionIDCompletedEventHandler GetRoleListAddtionIDCompletedHandler;
        private GetRoleListCompletedEventHandler GetRoleListCompletedHandler;
        private GetLocationIDOfNodeCompletedEventHandler GetLocationIDOfNodeCompletedHandler;
        private GetALLUserRelationOfRoleCompletedEventHandler GetALLUserRelationOfRoleCompletedHandler;
        private CACheckUserCompletedEventHandler CACheckUserCompletedHandler;
        private SSO_User_RelationCompletedEventHandler SSO_User_RelationCompletedHandler;
        private SSO_User_RelationAddlocationidCompletedEventHandler SSO_User_RelationAddlocationidCompletedHandler;
        private GetRoleInfoListCompletedEventHandler GetRoleInfoListCompletedHandler;
        private GetRoleIDListCompletedEventHandler GetRoleIDListCompletedHandler;
        private GetNodeRoleNameLstCompletedEventHandler GetNodeRoleNameLstCompletedHandler;
        private InsertSSOUserCompletedEventHandler InsertSSOUserCompletedHandler;
        private UpdateSSOUserCompletedEventHandler UpdateSSOUserCompletedHandler;
        private UpdatePasswordCompletedEventHandler UpdatePasswordCompletedHandler;
        private DELETE_BAP_USERCompletedEventHandler DELETE_BAP_USERCompletedHandler;
        private DELETE_BAP_USERAddLocationIDCompletedEventHandler DELETE_BAP_USERAddLocationIDCompletedHandler;
        private GetPageBAP_GROUPSSortCompletedEventHandler GetPageBAP_GROUPSSortCompletedHandler;
        private GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler GetPageBAP_GROUPSSortAddLocationIDCompletedHandler;
        public event GetBAP_GROUPSRootCompletedEventHandler GetBAP_GROUPSRootCompleted;
        public event GetBAP_GROUPSRootAddLocationIDCompletedEventHandler GetBAP_GROUPSRootAddLocationIDCompleted;
        public event GetBAP_GroupsChildTableCompletedEventHandler GetBAP_GroupsChildTableCompleted;
        public event GetBAP_GroupsChildTableAddLocationIDCompletedEventHandler GetBAP_GroupsChildTableAddLocationIDCompleted;
        public event GetPageBAP_USERCompletedEventHandler GetPageBAP_USERCompleted;
        public event GetPageBAP_USERAddLocationIDCompletedEventHandler GetPageBAP_USERAddLocationIDCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/CheckUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet CheckUser(string user, string pwd) {
            object[] results = this.Invoke("CheckUser", new object[] {
                        user,
                        pwd});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/ExecuteSql", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ExecuteSql(string sql) {
            object[] results = this.Invoke("ExecuteSql", new object[] {
                        sql});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GET_USER_SYSTEM", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GET_USER_SYSTEM(string userid) {
            object[] results = this.Invoke("GET_USER_SYSTEM", new object[] {
                        userid});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetALLUserRelationOfRole", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetALLUserRelationOfRole(string userid) {
            object[] results = this.Invoke("GetALLUserRelationOfRole", new object[] {
                        userid});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GROUPS", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPS(string id) {
            object[] results = this.Invoke("GetBAP_GROUPS", new object[] {
                        id});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_USER", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_USER(string id) {
            object[] results = this.Invoke("GetBAP_USER", new object[] {
                        id});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_USER_ROLE", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetBAP_USER_ROLE(string userid) {
            object[] results = this.Invoke("GetBAP_USER_ROLE", new object[] {
                        userid});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPage", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPage(System.Guid strCurNode) {
            object[] results = this.Invoke("GetPage", new object[] {
                        strCurNode});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageAddLocationID(System.Guid strCurNode, System.Guid strLocationID) {
            object[] results = this.Invoke("GetPageAddLocationID", new object[] {
                        strCurNode,
                        strLocationID});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetRoleListAddtionID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRoleListAddtionID(string userid, string strCurNode, string locationid) {
            object[] results = this.Invoke("GetRoleListAddtionID", new object[] {
                        userid,
                        strCurNode,
                        locationid});
            return ((string)(results[0]));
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
