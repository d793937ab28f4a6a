#pragma warning disable 1591

namespace SolraDex.User.Data.SSOWebService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Data;
    
    
    public partial class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The attribute's first argument is the SOAPAction sent with the request. Literal use with
        /// Wrapped parameters means the arguments travel as child elements of one
        /// GetNodeRoleNameLst element in the request namespace. The method name, parameter names
        /// and namespace must therefore match what the service expects, or the server will not bind
        /// the values.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetNodeRoleNameLst", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetNodeRoleNameLst(string userid) {
            // Invoke finds this method by the name passed in, pairs the array elements with its
            // parameters by position, and blocks until the reply or a fault arrives. A SOAP fault
            // comes back as a thrown SoapException, not as a return value.
            object[] results = this.Invoke("GetNodeRoleNameLst", new object[] {
                        userid});
            // Index 0 holds the deserialized return value, already read as this method's declared
            // return type, so the cast only unwraps it; an absent value comes back as null.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts the same call without blocking. The result arrives only through the
        /// GetNodeRoleNameLstCompleted event, and passing null userState leaves the handler no
        /// state for telling this call apart from other calls.
        /// </summary>
        public void GetNodeRoleNameLstAsync(string userid) {
            this.GetNodeRoleNameLstAsync(userid, null);
        }
        
        /// <summary>
        /// Every async overload for this operation ends up here, so this is the single place that
        /// starts the non-blocking request.
        /// </summary>
        public void GetNodeRoleNameLstAsync(string userid, object userState) {
            // The callback delegate is built on first use and then reused by every later call of
            // this operation, so all its completions go through
            // OnGetNodeRoleNameLstOperationCompleted.
            if ((this.GetNodeRoleNameLstOperationCompleted == null)) {
                this.GetNodeRoleNameLstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNodeRoleNameLstOperationCompleted);
            }
            // InvokeAsync returns at once and captures the caller's synchronization context, so
            // the callback runs on that context, such as a UI thread, when the reply or an error
            // arrives. The base class rejects a non-null userState that a still-pending call is
            // already using.
            this.InvokeAsync("GetNodeRoleNameLst", new object[] {
                        userid}, this.GetNodeRoleNameLstOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs on the context captured by InvokeAsync. arg is the InvokeCompletedEventArgs built
        /// by the base class, carrying the results array, any error, the cancelled flag and the
        /// caller's userState.
        /// </summary>
        private void OnGetNodeRoleNameLstOperationCompleted(object arg) {
            // With no subscriber, the reply and any error are dropped without notice, so a handler
            // must be attached before the call completes.
            if ((this.GetNodeRoleNameLstCompleted != null)) {
                // The cast is sound because InvokeAsync always passes this type to the callback it
                // was given.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Errors are handed to the handler inside the event args, not thrown, so handlers
                // must check Error and Cancelled before reading the result.
                this.GetNodeRoleNameLstCompleted(this, new GetNodeRoleNameLstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same binding as the other operations, with its own SOAPAction. The DataSet argument is
        /// written into the message with its schema and rows, so the service receives its table and
        /// column layout along with the data; that layout is not checked on this side.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/InsertSSOUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InsertSSOUser(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            // The order ds, UserRoleLst, adminUser must stay in step with the parameter list,
            // because Invoke pairs the elements with parameters by position. Reordering one
            // without the other sends values under the wrong element names.
            object[] results = this.Invoke("InsertSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser});
            // The returned string is passed back unchanged; this proxy neither interprets it nor
            // turns a failure text into an exception.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Convenience overload with null userState. Completion is reported only through
        /// InsertSSOUserCompleted.
        /// </summary>
        public void InsertSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            this.InsertSSOUserAsync(ds, UserRoleLst, adminUser, null);
        }
        
        /// <summary>
        /// The same DataSet instance is handed to InvokeAsync. Changing it before the request has
        /// been serialized can change what is sent.
        /// </summary>
        public void InsertSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser, object userState) {
            // The delegate is created once and cached, so repeated inserts do not allocate a new
            // callback each time.
            if ((this.InsertSSOUserOperationCompleted == null)) {
                this.InsertSSOUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInsertSSOUserOperationCompleted);
            }
            // The argument array matches the blocking InsertSSOUser in order and count, since both
            // describe the same SOAP operation.
            this.InvokeAsync("InsertSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser}, this.InsertSSOUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// Called back with the raw completion data for an insert.
        /// </summary>
        private void OnInsertSSOUserOperationCompleted(object arg) {
            // Skips raising the event when InsertSSOUserCompleted has no handlers; the server-side
            // insert has still happened or failed, but the caller is not told.
            if ((this.InsertSSOUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // userState is passed through unchanged, letting a handler match this completion
                // to the call that started it.
                this.InsertSSOUserCompleted(this, new InsertSSOUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same shape as InsertSSOUser, with the same DataSet, role-list and admin arguments; only
        /// the SOAPAction and wrapper element differ, so the service decides from those which
        /// operation runs.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UpdateSSOUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateSSOUser(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            // Argument order ds, UserRoleLst, adminUser must match the parameter list, as for the
            // insert.
            object[] results = this.Invoke("UpdateSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser});
            // The service's string reply is returned as is, with no success check here.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with null userState; the result surfaces through UpdateSSOUserCompleted.
        /// </summary>
        public void UpdateSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            this.UpdateSSOUserAsync(ds, UserRoleLst, adminUser, null);
        }
        
        /// <summary>
        /// Shares the cached-callback pattern of the other operations but keeps its own field, so
        /// update completions never reach insert handlers.
        /// </summary>
        public void UpdateSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser, object userState) {
            // Lazy creation of the callback; only the first UpdateSSOUserAsync call builds it.
            if ((this.UpdateSSOUserOperationCompleted == null)) {
                this.UpdateSSOUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateSSOUserOperationCompleted);
            }
            // Non-blocking send. Whatever the DataSet holds when it is serialized is what the
            // service receives.
            this.InvokeAsync("UpdateSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser}, this.UpdateSSOUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for update calls.
        /// </summary>
        private void OnUpdateSSOUserOperationCompleted(object arg) {
            // Without an UpdateSSOUserCompleted subscriber, the outcome of the update is not
            // reported.
            if ((this.UpdateSSOUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Repackages the generic completion data into the update-specific event args type.
                this.UpdateSSOUserCompleted(this, new UpdateSSOUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The password travels as an ordinary string element in the SOAP body under the name
        /// password, next to s_userid.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UpdatePassword", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdatePassword(string s_userid, string password) {
            // Two arguments, user id first and password second, in parameter order.
            object[] results = this.Invoke("UpdatePassword", new object[] {
                        s_userid,
                        password});
            // This operation replies with a bool rather than a status string; the cast unboxes the
            // value deserialized at index 0.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Starts the password change with null userState; the boolean result arrives through
        /// UpdatePasswordCompleted.
        /// </summary>
        public void UpdatePasswordAsync(string s_userid, string password) {
            this.UpdatePasswordAsync(s_userid, password, null);
        }
        
        /// <summary>
        /// Overload that carries a caller-chosen userState through to the completion event.
        /// </summary>
        public void UpdatePasswordAsync(string s_userid, string password, object userState) {
            // Creates the callback only the first time it is needed, then reuses the cached
            // delegate.
            if ((this.UpdatePasswordOperationCompleted == null)) {
                this.UpdatePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdatePasswordOperationCompleted);
            }
            // The argument array mirrors the blocking UpdatePassword call exactly.
            this.InvokeAsync("UpdatePassword", new object[] {
                        s_userid,
                        password}, this.UpdatePasswordOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the completion of a password change on the captured context.
        /// </summary>
        private void OnUpdatePasswordOperationCompleted(object arg) {
            // With no handler attached, the boolean result and any fault are discarded.
            if ((this.UpdatePasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The boolean result stays inside the event args; reading it after a failed call
                // is the handler's responsibility to avoid.
                this.UpdatePasswordCompleted(this, new UpdatePasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Bound like the other operations. useridlst goes to the service as one string element,
        /// unchanged, with no splitting or checking in this proxy.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/DELETE_BAP_USER", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DELETE_BAP_USER(string useridlst, string adminUser, string nodeid) {
            // Order useridlst, adminUser, nodeid must stay aligned with the parameters.
            object[] results = this.Invoke("DELETE_BAP_USER", new object[] {
                        useridlst,
                        adminUser,
                        nodeid});
            // The delete's reply string is returned for the caller to inspect.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with null userState; the outcome comes through DELETE_BAP_USERCompleted.
        /// </summary>
        public void DELETE_BAP_USERAsync(string useridlst, string adminUser, string nodeid) {
            this.DELETE_BAP_USERAsync(useridlst, adminUser, nodeid, null);
        }
        
        /// <summary>
        /// Async form of the delete, carrying userState through to the event.
        /// </summary>
        public void DELETE_BAP_USERAsync(string useridlst, string adminUser, string nodeid, object userState) {
            // One cached callback serves every asynchronous delete.
            if ((this.DELETE_BAP_USEROperationCompleted == null)) {
                this.DELETE_BAP_USEROperationCompleted = new System.Threading.SendOrPostCallback(this.OnDELETE_BAP_USEROperationCompleted);
            }
            // The argument array is identical in order to the blocking DELETE_BAP_USER.
            this.InvokeAsync("DELETE_BAP_USER", new object[] {
                        useridlst,
                        adminUser,
                        nodeid}, this.DELETE_BAP_USEROperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for asynchronous deletes.
        /// </summary>
        private void OnDELETE_BAP_USEROperationCompleted(object arg) {
            // The delete is not reported back when no handler is attached.
            if ((this.DELETE_BAP_USERCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps results, error, cancel flag and userState for DELETE_BAP_USERCompleted
                // subscribers.
                this.DELETE_BAP_USERCompleted(this, new DELETE_BAP_USERCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// A separate SOAP operation with its own action that takes the DELETE_BAP_USER arguments
        /// plus locationid, placed last.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/DELETE_BAP_USERAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DELETE_BAP_USERAddLocationID(string useridlst, string adminUser, string nodeid, string locationid) {
            // Four arguments; locationid must stay the final element to match its parameter
            // position.
            object[] results = this.Invoke("DELETE_BAP_USERAddLocationID", new object[] {
                        useridlst,
                        adminUser,
                        nodeid,
                        locationid});
            // Returns the service's string unchanged, as the plain delete does.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Null-userState convenience form; results arrive through
        /// DELETE_BAP_USERAddLocationIDCompleted.
        /// </summary>
        public void DELETE_BAP_USERAddLocationIDAsync(string useridlst, string adminUser, string nodeid, string locationid) {
            this.DELETE_BAP_USERAddLocationIDAsync(useridlst, adminUser, nodeid, locationid, null);
        }
        
        /// <summary>
        /// Overload through which the caller's userState reaches the completion event.
        /// </summary>
        public void DELETE_BAP_USERAddLocationIDAsync(string useridlst, string adminUser, string nodeid, string locationid, object userState) {
            // Has its own cached callback field, separate from the plain delete's.
            if ((this.DELETE_BAP_USERAddLocationIDOperationCompleted == null)) {
                this.DELETE_BAP_USERAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDELETE_BAP_USERAddLocationIDOperationCompleted);
            }
            // Sends the four arguments asynchronously in parameter order.
            this.InvokeAsync("DELETE_BAP_USERAddLocationID", new object[] {
                        useridlst,
                        adminUser,
                        nodeid,
                        locationid}, this.DELETE_BAP_USERAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the location-aware delete.
        /// </summary>
        private void OnDELETE_BAP_USERAddLocationIDOperationCompleted(object arg) {
            // Nothing is raised unless DELETE_BAP_USERAddLocationIDCompleted has subscribers.
            if ((this.DELETE_BAP_USERAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the typed args with the raw results array and the error, if any.
                this.DELETE_BAP_USERAddLocationIDCompleted(this, new DELETE_BAP_USERAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This query returns a DataSet rather than a string. orderby is sent as a plain string and
        /// applied only by the service.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageBAP_GROUPSSort", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_GROUPSSort(string nodeid, string orderby, string userid) {
            // Order nodeid, orderby, userid must match the parameter list.
            object[] results = this.Invoke("GetPageBAP_GROUPSSort", new object[] {
                        nodeid,
                        orderby,
                        userid});
            // The DataSet is rebuilt from the reply's schema and rows; its tables are whatever the
            // service returned.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Non-blocking form with null userState; the DataSet arrives through
        /// GetPageBAP_GROUPSSortCompleted.
        /// </summary>
        public void GetPageBAP_GROUPSSortAsync(string nodeid, string orderby, string userid) {
            this.GetPageBAP_GROUPSSortAsync(nodeid, orderby, userid, null);
        }
        
        /// <summary>
        /// Carries userState so concurrent group queries can be told apart in the handler.
        /// </summary>
        public void GetPageBAP_GROUPSSortAsync(string nodeid, string orderby, string userid, object userState) {
            // The callback is created on first use and reused afterwards.
            if ((this.GetPageBAP_GROUPSSortOperationCompleted == null)) {
                this.GetPageBAP_GROUPSSortOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_GROUPSSortOperationCompleted);
            }
            // Starts the query; the method returns before any data arrives.
            this.InvokeAsync("GetPageBAP_GROUPSSort", new object[] {
                        nodeid,
                        orderby,
                        userid}, this.GetPageBAP_GROUPSSortOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the sorted group query.
        /// </summary>
        private void OnGetPageBAP_GROUPSSortOperationCompleted(object arg) {
            // The fetched DataSet is dropped when no handler is attached.
            if ((this.GetPageBAP_GROUPSSortCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The result DataSet stays inside the args' results array until a handler reads
                // it.
                this.GetPageBAP_GROUPSSortCompleted(this, new GetPageBAP_GROUPSSortCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Variant of GetPageBAP_GROUPSSort with locationid added as a fourth, final parameter and
        /// its own SOAP action.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageBAP_GROUPSSortAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_GROUPSSortAddLocationID(string nodeid, string orderby, string userid, string locationid) {
            // locationid comes last in the array, matching its position in the signature.
            object[] results = this.Invoke("GetPageBAP_GROUPSSortAddLocationID", new object[] {
                        nodeid,
                        orderby,
                        userid,
                        locationid});
            // Cast of the deserialized DataSet reply at index 0.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Null-userState form; results arrive through GetPageBAP_GROUPSSortAddLocationIDCompleted.
        /// </summary>
        public void GetPageBAP_GROUPSSortAddLocationIDAsync(string nodeid, string orderby, string userid, string locationid) {
            this.GetPageBAP_GROUPSSortAddLocationIDAsync(nodeid, orderby, userid, locationid, null);
        }
        
        /// <summary>
        /// Full async overload of the location-aware group query.
        /// </summary>
        public void GetPageBAP_GROUPSSortAddLocationIDAsync(string nodeid, string orderby, string userid, string locationid, object userState) {
            // Its callback field is separate from that of the plain sorted query.
            if ((this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted == null)) {
                this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_GROUPSSortAddLocationIDOperationCompleted);
            }
            // Sends the four arguments in signature order.
            this.InvokeAsync("GetPageBAP_GROUPSSortAddLocationID", new object[] {
                        nodeid,
                        orderby,
                        userid,
                        locationid}, this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the location-aware sorted group query.
        /// </summary>
        private void OnGetPageBAP_GROUPSSortAddLocationIDOperationCompleted(object arg) {
            // No handler means the DataSet is not delivered.
            if ((this.GetPageBAP_GROUPSSortAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Packages the raw completion data into the operation's own args type.
                this.GetPageBAP_GROUPSSortAddLocationIDCompleted(this, new GetPageBAP_GROUPSSortAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Six string parameters. The order orderby, strGroupID, searchdetail, CurrentNodeID,
        /// userid, locationid is the order of both the parameter list and the array below, and the
        /// two must stay in step.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageBAP_USERAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_USERAddLocationID(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid) {
            // Six elements whose positions bind them to the six parameters; swapping two strings
            // here would silently send values under the wrong names.
            object[] results = this.Invoke("GetPageBAP_USERAddLocationID", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid,
                        locationid});
            // Returns the service's DataSet unchanged.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Forwards all six values with null userState.
        /// </summary>
        public void GetPageBAP_USERAddLocationIDAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid) {
            this.GetPageBAP_USERAddLocationIDAsync(orderby, strGroupID, searchdetail, CurrentNodeID, userid, locationid, null);
        }
        
        /// <summary>
        /// Full async overload of the paged user query with location.
        /// </summary>
        public void GetPageBAP_USERAddLocationIDAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid, object userState) {
            // Lazily creates and caches this operation's callback.
            if ((this.GetPageBAP_USERAddLocationIDOperationCompleted == null)) {
                this.GetPageBAP_USERAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_USERAddLocationIDOperationCompleted);
            }
            // Argument array in the same six-position order as the blocking call.
            this.InvokeAsync("GetPageBAP_USERAddLocationID", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid,
                        locationid}, this.GetPageBAP_USERAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the paged user query with location.
        /// </summary>
        private void OnGetPageBAP_USERAddLocationIDOperationCompleted(object arg) {
            // The event member for this operation is named
            // GetPageBAP_USERAddLocationIDCompletedHandler, unlike the ...Completed names used by
            // the earlier operations, so subscribers must attach to that name.
            if ((this.GetPageBAP_USERAddLocationIDCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the ...CompletedHandler event with the typed args.
                this.GetPageBAP_USERAddLocationIDCompletedHandler(this, new GetPageBAP_USERAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same as GetPageBAP_USERAddLocationID without locationid. Five parameters in the order
        /// orderby, strGroupID, searchdetail, CurrentNodeID, userid.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageBAP_USER", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_USER(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid) {
            // The positions of the five elements bind them to the parameters in order.
            object[] results = this.Invoke("GetPageBAP_USER", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid});
            // Returns the deserialized DataSet.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Null-userState form of the paged user query.
        /// </summary>
        public void GetPageBAP_USERAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid) {
            this.GetPageBAP_USERAsync(orderby, strGroupID, searchdetail, CurrentNodeID, userid, null);
        }
        
        /// <summary>
        /// Full async overload; userState is passed through to the handler.
        /// </summary>
        public void GetPageBAP_USERAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, object userState) {
            // The callback is built once and reused for every paged user query.
            if ((this.GetPageBAP_USEROperationCompleted == null)) {
                this.GetPageBAP_USEROperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_USEROperationCompleted);
            }
            // Sends the five arguments asynchronously.
            this.InvokeAsync("GetPageBAP_USER", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid}, this.GetPageBAP_USEROperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the paged user query.
        /// </summary>
        private void OnGetPageBAP_USEROperationCompleted(object arg) {
            // Uses the ...CompletedHandler event name. Nothing is raised when it has no
            // subscriber.
            if ((this.GetPageBAP_USERCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed args carrying the DataSet result or the error.
                this.GetPageBAP_USERCompletedHandler(this, new GetPageBAP_USERCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Single-argument group query keyed by nodeID.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GROUPSRoot", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPSRoot(string nodeID) {
            // One-element argument array for the one parameter.
            object[] results = this.Invoke("GetBAP_GROUPSRoot", new object[] {
                        nodeID});
            // Returns the DataSet reply as is.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Starts the root-group query with null userState.
        /// </summary>
        public void GetBAP_GROUPSRootAsync(string nodeID) {
            this.GetBAP_GROUPSRootAsync(nodeID, null);
        }
        
        /// <summary>
        /// Full async overload carrying userState.
        /// </summary>
        public void GetBAP_GROUPSRootAsync(string nodeID, object userState) {
            // Cached callback for root-group completions.
            if ((this.GetBAP_GROUPSRootOperationCompleted == null)) {
                this.GetBAP_GROUPSRootOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GROUPSRootOperationCompleted);
            }
            // Non-blocking send of nodeID.
            this.InvokeAsync("GetBAP_GROUPSRoot", new object[] {
                        nodeID}, this.GetBAP_GROUPSRootOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the root-group query.
        /// </summary>
        private void OnGetBAP_GROUPSRootOperationCompleted(object arg) {
            // Raised through GetBAP_GROUPSRootCompletedHandler, and only when that event has
            // subscribers.
            if ((this.GetBAP_GROUPSRootCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw completion data into the typed args.
                this.GetBAP_GROUPSRootCompletedHandler(this, new GetBAP_GROUPSRootCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Root-group query with locationID as a second parameter and its own SOAP action.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GROUPSRootAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPSRootAddLocationID(string nodeID, string locationID) {
            // nodeID first and locationID second, as in the signature.
            object[] results = this.Invoke("GetBAP_GROUPSRootAddLocationID", new object[] {
                        nodeID,
                        locationID});
            // DataSet result cast from index 0.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Null-userState convenience form.
        /// </summary>
        public void GetBAP_GROUPSRootAddLocationIDAsync(string nodeID, string locationID) {
            this.GetBAP_GROUPSRootAddLocationIDAsync(nodeID, locationID, null);
        }
        
        /// <summary>
        /// Full async overload carrying userState.
        /// </summary>
        public void GetBAP_GROUPSRootAddLocationIDAsync(string nodeID, string locationID, object userState) {
            // Separate cached callback for the location-aware root query.
            if ((this.GetBAP_GROUPSRootAddLocationIDOperationCompleted == null)) {
                this.GetBAP_GROUPSRootAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GROUPSRootAddLocationIDOperationCompleted);
            }
            // Sends both arguments asynchronously.
            this.InvokeAsync("GetBAP_GROUPSRootAddLocationID", new object[] {
                        nodeID,
                        locationID}, this.GetBAP_GROUPSRootAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the location-aware root query.
        /// </summary>
        private void OnGetBAP_GROUPSRootAddLocationIDOperationCompleted(object arg) {
            // Dropped silently when GetBAP_GROUPSRootAddLocationIDCompletedHandler has no
            // subscribers.
            if ((this.GetBAP_GROUPSRootAddLocationIDCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed args handed to subscribers.
                this.GetBAP_GROUPSRootAddLocationIDCompletedHandler(this, new GetBAP_GROUPSRootAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Child-group query that takes nodeID and ParentID. The element names sent are the
        /// parameter names as written, including the capital P in ParentID.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GroupsChildTable", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GroupsChildTable(string nodeID, string ParentID) {
            // Two elements in the order nodeID, ParentID.
            object[] results = this.Invoke("GetBAP_GroupsChildTable", new object[] {
                        nodeID,
                        ParentID});
            // Returns the DataSet as received.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Null-userState form of the child-table query.
        /// </summary>
        public void GetBAP_GroupsChildTableAsync(string nodeID, string ParentID) {
            this.GetBAP_GroupsChildTableAsync(nodeID, ParentID, null);
        }
        
        /// <summary>
        /// Full async overload with userState.
        /// </summary>
        public void GetBAP_GroupsChildTableAsync(string nodeID, string ParentID, object userState) {
            // Lazy, one-time creation of the callback.
            if ((this.GetBAP_GroupsChildTableOperationCompleted == null)) {
                this.GetBAP_GroupsChildTableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GroupsChildTableOperationCompleted);
            }
            // Starts the child-table request.
            this.InvokeAsync("GetBAP_GroupsChildTable", new object[] {
                        nodeID,
                        ParentID}, this.GetBAP_GroupsChildTableOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the child-table query.
        /// </summary>
        private void OnGetBAP_GroupsChildTableOperationCompleted(object arg) {
            // Raised through the ...CompletedHandler event only when it is subscribed.
            if ((this.GetBAP_GroupsChildTableCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the results and error for the handler.
                this.GetBAP_GroupsChildTableCompletedHandler(this, new GetBAP_GroupsChildTableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Child-table query with locationID appended as the third and last parameter.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GroupsChildTableAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GroupsChildTableAddLocationID(string nodeID, string ParentID, string locationID) {
            // Three elements; locationID must remain last.
            object[] results = this.Invoke("GetBAP_GroupsChildTableAddLocationID", new object[] {
                        nodeID,
                        ParentID,
                        locationID});
            // DataSet reply returned unchanged.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Null-userState convenience overload.
        /// </summary>
        public void GetBAP_GroupsChildTableAddLocationIDAsync(string nodeID, string ParentID, string locationID) {
            this.GetBAP_GroupsChildTableAddLocationIDAsync(nodeID, ParentID, locationID, null);
        }
        
        /// <summary>
        /// Full async overload carrying userState.
        /// </summary>
        public void GetBAP_GroupsChildTableAddLocationIDAsync(string nodeID, string ParentID, string locationID, object userState) {
            // Separate cached callback field for this operation.
            if ((this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted == null)) {
                this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GroupsChildTableAddLocationIDOperationCompleted);
            }
            // Sends the three arguments in signature order.
            this.InvokeAsync("GetBAP_GroupsChildTableAddLocationID", new object[] {
                        nodeID,
                        ParentID,
                        locationID}, this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the location-aware child-table query.
        /// </summary>
        private void OnGetBAP_GroupsChildTableAddLocationIDOperationCompleted(object arg) {
            // Nothing is raised when there is no subscriber.
            if ((this.GetBAP_GroupsChildTableAddLocationIDCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed args carrying the DataSet or the error.
                this.GetBAP_GroupsChildTableAddLocationIDCompletedHandler(this, new GetBAP_GroupsChildTableAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Single-parameter lookup whose one argument is sent under the element name id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GROUPS", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPS(string id) {
            // One-element array for id.
            object[] results = this.Invoke("GetBAP_GROUPS", new object[] {
                        id});
            // DataSet reply cast from index 0.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Null-userState form; the result comes back through GetBAP_GROUPSCompletedHandler.
        /// </summary>
        public void GetBAP_GROUPSAsync(string id) {
            this.GetBAP_GROUPSAsync(id, null);
        }
        
        /// <summary>
        /// Full async overload carrying userState.
        /// </summary>
        public void GetBAP_GROUPSAsync(string id, object userState) {
            // The callback is built on first use and cached.
            if ((this.GetBAP_GROUPSOperationCompleted == null)) {
                this.GetBAP_GROUPSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GROUPSOperationCompleted);
            }
            // Non-blocking send of id.
            this.InvokeAsync("GetBAP_GROUPS", new object[] {
                        id}, this.GetBAP_GROUPSOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion hook for the GetBAP_GROUPS lookup.
        /// </summary>
        private void OnGetBAP_GROUPSOperationCompleted(object arg) {
            // Skipped when no handler is attached.
            if ((this.GetBAP_GROUPSCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed args for GetBAP_GROUPSCompletedHandler subscribers.
                this.GetBAP_GROUPSCompletedHandler(this, new GetBAP_GROUPSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Single-parameter user lookup bound to its own SOAP action, with the same id element name
        /// as GetBAP_GROUPS.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_USER", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_USER(string id) {
            // One-element array carrying id.
            object[] results = this.Invoke("GetBAP_USER", new object[] {
                        id});
            // Returns the service's DataSet unchanged.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Starts the user lookup with null userState, forwarding to the two-argument overload.
        /// </summary>
        public void GetBAP_USERAsync(string id) {
            this.GetBAP_USERAsync(id, null);
        }
    }
}

#pragma warning restore 1591
