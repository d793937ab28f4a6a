namespace SolraDex.User.Data.SSOWebService {
    using System.Data;
    
    
    public partial class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public event GetPageBAP_USERAddLocationIDCompletedEventHandler GetPageBAP_USERAddLocationIDCompleted {
            add { this.aw += value; }
            remove { this.aw -= value; }
        }

        public event GetPageBAP_USERCompletedEventHandler GetPageBAP_USERCompleted {
            add { this.ax += value; }
            remove { this.ax -= value; }
        }

        public event GetBAP_GROUPSRootCompletedEventHandler GetBAP_GROUPSRootCompleted {
            add { this.ay += value; }
            remove { this.ay -= value; }
        }

        public event GetBAP_GROUPSRootAddLocationIDCompletedEventHandler GetBAP_GROUPSRootAddLocationIDCompleted {
            add { this.az += value; }
            remove { this.az -= value; }
        }

        public event GetBAP_GroupsChildTableCompletedEventHandler GetBAP_GroupsChildTableCompleted {
            add { this.ba += value; }
            remove { this.ba -= value; }
        }

        public event GetBAP_GroupsChildTableAddLocationIDCompletedEventHandler GetBAP_GroupsChildTableAddLocationIDCompleted {
            add { this.bb += value; }
            remove { this.bb -= value; }
        }

        public event GetBAP_GROUPSCompletedEventHandler GetBAP_GROUPSCompleted {
            add { this.bc += value; }
            remove { this.bc -= value; }
        }

        public event GetBAP_USERCompletedEventHandler GetBAP_USERCompleted {
            add { this.bd += value; }
            remove { this.bd -= value; }
        }

        public event GetBAP_USER_ROLECompletedEventHandler GetBAP_USER_ROLECompleted {
            add { this.be += value; }
            remove { this.be -= value; }
        }

        public event delete_NodesCompletedEventHandler delete_NodesCompleted {
            add { this.bf += value; }
            remove { this.bf -= value; }
        }

        public event Save_NodesCompletedEventHandler Save_NodesCompleted {
            add { this.bg += value; }
            remove { this.bg -= value; }
        }

        public event SaveZ_NodesCompletedEventHandler SaveZ_NodesCompleted {
            add { this.bh += value; }
            remove { this.bh -= value; }
        }

        public event GetParOrChildNodesCompletedEventHandler GetParOrChildNodesCompleted {
            add { this.bi += value; }
            remove { this.bi -= value; }
        }

        public event GetAdminCompletedEventHandler GetAdminCompleted {
            add { this.bj += value; }
            remove { this.bj -= value; }
        }

        public event SynSSOInfoCompletedEventHandler SynSSOInfoCompleted {
            add { this.bk += value; }
            remove { this.bk -= value; }
        }

        public event SynSSOInfoAddLocationIDCompletedEventHandler SynSSOInfoAddLocationIDCompleted {
            add { this.bl += value; }
            remove { this.bl -= value; }
        }

        public event getAllUsersByNodeIdCompletedEventHandler getAllUsersByNodeIdCompleted {
            add { this.bm += value; }
            remove { this.bm -= value; }
        }

        public event associateUserCompletedEventHandler associateUserCompleted {
            add { this.bn += value; }
            remove { this.bn -= value; }
        }

        public event GetUserSCompletedEventHandler GetUserSCompleted {
            add { this.bo += value; }
            remove { this.bo -= value; }
        }

        public event GetSSOAllNodeNameCompletedEventHandler GetSSOAllNodeNameCompleted {
            add { this.bp += value; }
            remove { this.bp -= value; }
        }

        public event GetSSOAllNodeIDCompletedEventHandler GetSSOAllNodeIDCompleted {
            add { this.bq += value; }
            remove { this.bq -= value; }
        }

        public event UpdateIsRegCompletedEventHandler UpdateIsRegCompleted {
            add { this.br += value; }
            remove { this.br -= value; }
        }

        public event InsertLocalNodeCompletedEventHandler InsertLocalNodeCompleted {
            add { this.bs += value; }
            remove { this.bs -= value; }
        }

        public event GetSSONodeCompletedEventHandler GetSSONodeCompleted {
            add { this.bt += value; }
            remove { this.bt -= value; }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/ExecuteSql", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/CheckUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
    }
}
