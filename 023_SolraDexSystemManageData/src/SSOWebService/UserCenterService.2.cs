// The completion delegates and event data of the generated UserCenterService proxy (wsdl.exe) that
// UserCenterService.cs and Reference.cs use but do not declare, in the form the generator writes them.
namespace SolraDex.SystemManage.Data.SSOWebService {
    public delegate void ExecuteSqlCompletedEventHandler(object sender, ExecuteSqlCompletedEventArgs e);
    public delegate void CheckUserCompletedEventHandler(object sender, CheckUserCompletedEventArgs e);
    public delegate void AddGroupsCompletedEventHandler(object sender, AddGroupsCompletedEventArgs e);
    public delegate void AddGroupsAddLocationIDCompletedEventHandler(object sender, AddGroupsAddLocationIDCompletedEventArgs e);
    public delegate void GetSSO_UserNodeInfoCompletedEventHandler(object sender, GetSSO_UserNodeInfoCompletedEventArgs e);
    public delegate void GetLocationURLCompletedEventHandler(object sender, GetLocationURLCompletedEventArgs e);
    public delegate void DeleteGroupCompletedEventHandler(object sender, DeleteGroupCompletedEventArgs e);
    public delegate void UpdateGroupsCompletedEventHandler(object sender, UpdateGroupsCompletedEventArgs e);
    public delegate void AddRoleCompletedEventHandler(object sender, AddRoleCompletedEventArgs e);
    public delegate void InitRoleCompletedEventHandler(object sender, InitRoleCompletedEventArgs e);
    public delegate void UpdateRoleCompletedEventHandler(object sender, UpdateRoleCompletedEventArgs e);
    public delegate void DeleteRoleCompletedEventHandler(object sender, DeleteRoleCompletedEventArgs e);
    public delegate void RoleAuthentyCompletedEventHandler(object sender, RoleAuthentyCompletedEventArgs e);
    public delegate void UserRoleAuthenCompletedEventHandler(object sender, UserRoleAuthenCompletedEventArgs e);
    public delegate void SSO_CopyRoleOppCompletedEventHandler(object sender, SSO_CopyRoleOppCompletedEventArgs e);
    public delegate void SSO_SaveUserToRoleCompletedEventHandler(object sender, SSO_SaveUserToRoleCompletedEventArgs e);
    public delegate void GetNodeUserListCompletedEventHandler(object sender, GetNodeUserListCompletedEventArgs e);
    public delegate void SSO_CopyUserOppCompletedEventHandler(object sender, SSO_CopyUserOppCompletedEventArgs e);
    public delegate void GET_USER_SYSTEMCompletedEventHandler(object sender, GET_USER_SYSTEMCompletedEventArgs e);
    public delegate void SSO_GET_USER_IDCompletedEventHandler(object sender, SSO_GET_USER_IDCompletedEventArgs e);
    public delegate void GETUSER_IDAddLocationIDCompletedEventHandler(object sender, GETUSER_IDAddLocationIDCompletedEventArgs e);
    public delegate void GET_NEXT_WEBSEBSERVICECompletedEventHandler(object sender, GET_NEXT_WEBSEBSERVICECompletedEventArgs e);
    public delegate void GetNodesCompletedEventHandler(object sender, GetNodesCompletedEventArgs e);
    public delegate void GetNodeByTypeCompletedEventHandler(object sender, GetNodeByTypeCompletedEventArgs e);
    public delegate void GetChildrenNodesCompletedEventHandler(object sender, GetChildrenNodesCompletedEventArgs e);
    public delegate void GetPageCompletedEventHandler(object sender, GetPageCompletedEventArgs e);
    public delegate void GetPageAddLocationIDCompletedEventHandler(object sender, GetPageAddLocationIDCompletedEventArgs e);
    public delegate void GetRoleListAddtionIDCompletedEventHandler(object sender, GetRoleListAddtionIDCompletedEventArgs e);
    public delegate void GetRoleListCompletedEventHandler(object sender, GetRoleListCompletedEventArgs e);
    public delegate void GetLocationIDOfNodeCompletedEventHandler(object sender, GetLocationIDOfNodeCompletedEventArgs e);
    public delegate void GetALLUserRelationOfRoleCompletedEventHandler(object sender, GetALLUserRelationOfRoleCompletedEventArgs e);
    public delegate void CACheckUserCompletedEventHandler(object sender, CACheckUserCompletedEventArgs e);
    public delegate void SSO_User_RelationCompletedEventHandler(object sender, SSO_User_RelationCompletedEventArgs e);
    public delegate void SSO_User_RelationAddlocationidCompletedEventHandler(object sender, SSO_User_RelationAddlocationidCompletedEventArgs e);
    public delegate void GetRoleInfoListCompletedEventHandler(object sender, GetRoleInfoListCompletedEventArgs e);
    public delegate void GetRoleIDListCompletedEventHandler(object sender, GetRoleIDListCompletedEventArgs e);
    public delegate void GetNodeRoleNameLstCompletedEventHandler(object sender, GetNodeRoleNameLstCompletedEventArgs e);
    public delegate void InsertSSOUserCompletedEventHandler(object sender, InsertSSOUserCompletedEventArgs e);
    public delegate void UpdateSSOUserCompletedEventHandler(object sender, UpdateSSOUserCompletedEventArgs e);
    public delegate void UpdatePasswordCompletedEventHandler(object sender, UpdatePasswordCompletedEventArgs e);
    public delegate void DELETE_BAP_USERCompletedEventHandler(object sender, DELETE_BAP_USERCompletedEventArgs e);
    public delegate void DELETE_BAP_USERAddLocationIDCompletedEventHandler(object sender, DELETE_BAP_USERAddLocationIDCompletedEventArgs e);
    public delegate void GetPageBAP_GROUPSSortCompletedEventHandler(object sender, GetPageBAP_GROUPSSortCompletedEventArgs e);
    public delegate void GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler(object sender, GetPageBAP_GROUPSSortAddLocationIDCompletedEventArgs e);
    public delegate void GetPageBAP_USERAddLocationIDCompletedEventHandler(object sender, GetPageBAP_USERAddLocationIDCompletedEventArgs e);
    public delegate void GetPageBAP_USERCompletedEventHandler(object sender, GetPageBAP_USERCompletedEventArgs e);
    public delegate void GetBAP_GROUPSRootCompletedEventHandler(object sender, GetBAP_GROUPSRootCompletedEventArgs e);
    public delegate void GetBAP_GROUPSRootAddLocationIDCompletedEventHandler(object sender, GetBAP_GROUPSRootAddLocationIDCompletedEventArgs e);
    public delegate void GetBAP_GroupsChildTableCompletedEventHandler(object sender, GetBAP_GroupsChildTableCompletedEventArgs e);
    public delegate void GetBAP_GroupsChildTableAddLocationIDCompletedEventHandler(object sender, GetBAP_GroupsChildTableAddLocationIDCompletedEventArgs e);
    public delegate void GetBAP_GROUPSCompletedEventHandler(object sender, GetBAP_GROUPSCompletedEventArgs e);
    public delegate void GetBAP_USERCompletedEventHandler(object sender, GetBAP_USERCompletedEventArgs e);
    public delegate void GetBAP_USER_ROLECompletedEventHandler(object sender, GetBAP_USER_ROLECompletedEventArgs e);
    public delegate void delete_NodesCompletedEventHandler(object sender, delete_NodesCompletedEventArgs e);
    public delegate void Save_NodesCompletedEventHandler(object sender, Save_NodesCompletedEventArgs e);
    public delegate void SaveZ_NodesCompletedEventHandler(object sender, SaveZ_NodesCompletedEventArgs e);
    public delegate void GetParOrChildNodesCompletedEventHandler(object sender, GetParOrChildNodesCompletedEventArgs e);
    public delegate void GetAdminCompletedEventHandler(object sender, GetAdminCompletedEventArgs e);
    public delegate void SynSSOInfoCompletedEventHandler(object sender, SynSSOInfoCompletedEventArgs e);
    public delegate void SynSSOInfoAddLocationIDCompletedEventHandler(object sender, SynSSOInfoAddLocationIDCompletedEventArgs e);
    public delegate void getAllUsersByNodeIdCompletedEventHandler(object sender, getAllUsersByNodeIdCompletedEventArgs e);
    public delegate void associateUserCompletedEventHandler(object sender, associateUserCompletedEventArgs e);
    public delegate void GetUserSCompletedEventHandler(object sender, GetUserSCompletedEventArgs e);
    public delegate void GetSSOAllNodeNameCompletedEventHandler(object sender, GetSSOAllNodeNameCompletedEventArgs e);
    public delegate void GetSSOAllNodeIDCompletedEventHandler(object sender, GetSSOAllNodeIDCompletedEventArgs e);
    public delegate void UpdateIsRegCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void InsertLocalNodeCompletedEventHandler(object sender, InsertLocalNodeCompletedEventArgs e);
    public delegate void GetSSONodeCompletedEventHandler(object sender, GetSSONodeCompletedEventArgs e);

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

    public partial class GetSSO_UserNodeInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetSSO_UserNodeInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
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
}
