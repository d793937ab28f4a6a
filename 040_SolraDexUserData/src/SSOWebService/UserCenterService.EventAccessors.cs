/*
 * Wraps a SOAP web service behind a client proxy that can call each remote operation either
 * synchronously or asynchronously. The event accessors pass subscriptions through to backing
 * handler fields for the completion events of the remote calls. ExecuteSql and CheckUser each
 * follow one pattern: a blocking method that calls Invoke and unboxes the first result, and an
 * async pair that calls InvokeAsync with a shared, lazily built callback. That callback converts
 * the framework's completion arguments into an operation-specific event-args object and raises the
 * matching Completed event, but only when someone has subscribed.
 */
namespace SolraDex.User.Data.SSOWebService {
    using System.Data;
    
    
    public partial class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Every event in this group keeps no state of its own; add and remove combine or strip the
        /// delegate on the named handler field. So adding one handler twice makes it run twice, and
        /// removing a handler that was never added leaves the field as it was.
        /// </summary>
        public event GetPageBAP_USERAddLocationIDCompletedEventHandler GetPageBAP_USERAddLocationIDCompleted {
            add { this.GetPageBAP_USERAddLocationIDCompletedHandler += value; }
            remove { this.GetPageBAP_USERAddLocationIDCompletedHandler -= value; }
        }

        public event GetPageBAP_USERCompletedEventHandler GetPageBAP_USERCompleted {
            add { this.GetPageBAP_USERCompletedHandler += value; }
            remove { this.GetPageBAP_USERCompletedHandler -= value; }
        }

        public event GetBAP_GROUPSRootCompletedEventHandler GetBAP_GROUPSRootCompleted {
            add { this.GetBAP_GROUPSRootCompletedHandler += value; }
            remove { this.GetBAP_GROUPSRootCompletedHandler -= value; }
        }

        public event GetBAP_GROUPSRootAddLocationIDCompletedEventHandler GetBAP_GROUPSRootAddLocationIDCompleted {
            add { this.GetBAP_GROUPSRootAddLocationIDCompletedHandler += value; }
            remove { this.GetBAP_GROUPSRootAddLocationIDCompletedHandler -= value; }
        }

        public event GetBAP_GroupsChildTableCompletedEventHandler GetBAP_GroupsChildTableCompleted {
            add { this.GetBAP_GroupsChildTableCompletedHandler += value; }
            remove { this.GetBAP_GroupsChildTableCompletedHandler -= value; }
        }

        public event GetBAP_GroupsChildTableAddLocationIDCompletedEventHandler GetBAP_GroupsChildTableAddLocationIDCompleted {
            add { this.GetBAP_GroupsChildTableAddLocationIDCompletedHandler += value; }
            remove { this.GetBAP_GroupsChildTableAddLocationIDCompletedHandler -= value; }
        }

        public event GetBAP_GROUPSCompletedEventHandler GetBAP_GROUPSCompleted {
            add { this.GetBAP_GROUPSCompletedHandler += value; }
            remove { this.GetBAP_GROUPSCompletedHandler -= value; }
        }

        public event GetBAP_USERCompletedEventHandler GetBAP_USERCompleted {
            add { this.GetBAP_USERCompletedHandler += value; }
            remove { this.GetBAP_USERCompletedHandler -= value; }
        }

        public event GetBAP_USER_ROLECompletedEventHandler GetBAP_USER_ROLECompleted {
            add { this.GetBAP_USER_ROLECompletedHandler += value; }
            remove { this.GetBAP_USER_ROLECompletedHandler -= value; }
        }

        public event delete_NodesCompletedEventHandler delete_NodesCompleted {
            add { this.delete_NodesCompletedHandler += value; }
            remove { this.delete_NodesCompletedHandler -= value; }
        }

        public event Save_NodesCompletedEventHandler Save_NodesCompleted {
            add { this.Save_NodesCompletedHandler += value; }
            remove { this.Save_NodesCompletedHandler -= value; }
        }

        public event SaveZ_NodesCompletedEventHandler SaveZ_NodesCompleted {
            add { this.SaveZ_NodesCompletedHandler += value; }
            remove { this.SaveZ_NodesCompletedHandler -= value; }
        }

        public event GetParOrChildNodesCompletedEventHandler GetParOrChildNodesCompleted {
            add { this.GetParOrChildNodesCompletedHandler += value; }
            remove { this.GetParOrChildNodesCompletedHandler -= value; }
        }

        public event GetAdminCompletedEventHandler GetAdminCompleted {
            add { this.GetAdminCompletedHandler += value; }
            remove { this.GetAdminCompletedHandler -= value; }
        }

        public event SynSSOInfoCompletedEventHandler SynSSOInfoCompleted {
            add { this.SynSSOInfoCompletedHandler += value; }
            remove { this.SynSSOInfoCompletedHandler -= value; }
        }

        public event SynSSOInfoAddLocationIDCompletedEventHandler SynSSOInfoAddLocationIDCompleted {
            add { this.SynSSOInfoAddLocationIDCompletedHandler += value; }
            remove { this.SynSSOInfoAddLocationIDCompletedHandler -= value; }
        }

        public event getAllUsersByNodeIdCompletedEventHandler getAllUsersByNodeIdCompleted {
            add { this.getAllUsersByNodeIdCompletedHandler += value; }
            remove { this.getAllUsersByNodeIdCompletedHandler -= value; }
        }

        public event associateUserCompletedEventHandler associateUserCompleted {
            add { this.associateUserCompletedHandler += value; }
            remove { this.associateUserCompletedHandler -= value; }
        }

        public event GetUserSCompletedEventHandler GetUserSCompleted {
            add { this.GetUserSCompletedHandler += value; }
            remove { this.GetUserSCompletedHandler -= value; }
        }

        public event GetSSOAllNodeNameCompletedEventHandler GetSSOAllNodeNameCompleted {
            add { this.GetSSOAllNodeNameCompletedHandler += value; }
            remove { this.GetSSOAllNodeNameCompletedHandler -= value; }
        }

        public event GetSSOAllNodeIDCompletedEventHandler GetSSOAllNodeIDCompleted {
            add { this.GetSSOAllNodeIDCompletedHandler += value; }
            remove { this.GetSSOAllNodeIDCompletedHandler -= value; }
        }

        public event UpdateIsRegCompletedEventHandler UpdateIsRegCompleted {
            add { this.UpdateIsRegCompletedHandler += value; }
            remove { this.UpdateIsRegCompletedHandler -= value; }
        }

        public event InsertLocalNodeCompletedEventHandler InsertLocalNodeCompleted {
            add { this.InsertLocalNodeCompletedHandler += value; }
            remove { this.InsertLocalNodeCompletedHandler -= value; }
        }

        public event GetSSONodeCompletedEventHandler GetSSONodeCompleted {
            add { this.GetSSONodeCompletedHandler += value; }
            remove { this.GetSSONodeCompletedHandler -= value; }
        }

        /// <summary>
        /// The attribute supplies the SOAP action and XML namespaces, and it asks for wrapped
        /// literal style: the parameters are sent as children of one element named after the
        /// operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/ExecuteSql", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ExecuteSql(string sql) {
            // Invoke finds the SOAP metadata by this method name, so the string must match the
            // name of the method that carries the attribute. It blocks until the reply arrives and
            // throws if the service returns a fault.
            object[] results = this.Invoke("ExecuteSql", new object[] {
                        sql});
            // The service's return value is the first element of the results array, and the cast
            // assumes it holds a boolean.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Passing a null user state means the completion handler cannot tell this call apart from
        /// other pending ExecuteSql calls.
        /// </summary>
        public void ExecuteSqlAsync(string sql) {
            this.ExecuteSqlAsync(sql, null);
        }
        
        public void ExecuteSqlAsync(string sql, object userState) {
            // The callback delegate is built on first use and then reused by every later async
            // ExecuteSql call on this instance.
            if ((this.ExecuteSqlOperationCompleted == null)) {
                this.ExecuteSqlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExecuteSqlOperationCompleted);
            }
            // This returns without waiting. When the call ends, the callback is posted to the
            // synchronization context that was current when the call started, so in a UI
            // application handlers run on the calling thread.
            this.InvokeAsync("ExecuteSql", new object[] {
                        sql}, this.ExecuteSqlOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once per finished async call, whether the call succeeded, failed or was cancelled.
        /// </summary>
        private void OnExecuteSqlOperationCompleted(object arg) {
            // If nobody is subscribed when the call finishes, the result and any error are dropped
            // without notice.
            if ((this.ExecuteSqlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Errors are not thrown here; they travel in the event args through Error, along
                // with Cancelled and the caller's user state.
                this.ExecuteSqlCompleted(this, new ExecuteSqlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The attribute uses the same binding style and namespaces as ExecuteSql; only the SOAP
        /// action differs.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/CheckUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet CheckUser(string user, string pwd) {
            // The two credentials go out in the order they appear in the array, and that order
            // must match the parameter order of the remote operation.
            object[] results = this.Invoke("CheckUser", new object[] {
                        user,
                        pwd});
            // The cast is to DataSet, so the caller receives the tables the service returned in
            // its response.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passing a null user state forwards the call to the overload below.
        /// </summary>
        public void CheckUserAsync(string user, string pwd) {
            this.CheckUserAsync(user, pwd, null);
        }
        
        /// <summary>
        /// The user state is not sent to the service. It is handed back unchanged in the completion
        /// args, so a caller can match each reply to the request that produced it.
        /// </summary>
        public void CheckUserAsync(string user, string pwd, object userState) {
            if ((this.CheckUserOperationCompleted == null)) {
                this.CheckUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckUserOperationCompleted);
            }
            // The callback is created lazily, just as for ExecuteSql. Each operation keeps its own
            // callback field, so completions of the two operations never reach each other's
            // events.
            this.InvokeAsync("CheckUser", new object[] {
                        user,
                        pwd}, this.CheckUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// The argument is typed as object because SendOrPostCallback takes an object. The
        /// framework passes InvokeCompletedEventArgs here, and the cast below depends on that.
        /// </summary>
        private void OnCheckUserOperationCompleted(object arg) {
            if ((this.CheckUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // CheckUserCompletedEventArgs wraps the raw results array. Subscribers read the
                // typed reply through that object rather than from index zero themselves.
                this.CheckUserCompleted(this, new CheckUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
