/*
 * Calls a remote SOAP service for role lookups, user insert, update and delete, password changes,
 * and paged or parent-keyed group and user queries. Each operation has one blocking method that
 * sends its arguments through Invoke and casts the first returned element to the declared type.
 * Each also has a pair of Async overloads that start the same request through InvokeAsync and
 * return at once. The first Async call for an operation creates a SendOrPostCallback and stores it
 * in that operation's field for reuse. When the reply arrives, the callback wraps the
 * InvokeCompletedEventArgs in an operation-specific event args object and raises the matching
 * handler. If no handler is subscribed at that moment, the reply is dropped.
 */
namespace SolraDex.User.Web.SSOWebService {
    
    
    public partial class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Literal use with the Wrapped style sends the arguments as child elements of one element
        /// named after the operation, in the request namespace. The action string and both
        /// namespaces must match the service's own description, or the request will not be matched
        /// to this operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetRoleIDList", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRoleIDList(string userid) {
            // Invoke finds this method's SOAP metadata by the name string, so the string must stay
            // equal to the C# method name. The array is serialized by position, so its order must
            // follow the parameter list. The call blocks until the reply arrives, and a SOAP fault
            // surfaces here as an exception.
            object[] results = this.Invoke("GetRoleIDList", new object[] {
                        userid});
            // The reply has a single return value, so only element 0 is read. It is cast, not
            // converted, so a reply of another type throws InvalidCastException here.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts the call with no caller state, so the completion args carry a null UserState. The
        /// outcome reaches the caller only through the completion handler.
        /// </summary>
        public void GetRoleIDListAsync(string userid) {
            // Delegates to the full overload so that both entry points share one callback setup.
            this.GetRoleIDListAsync(userid, null);
        }
        
        /// <summary>
        /// userState comes back unchanged in the completion args, which lets one handler tell apart
        /// several calls it has started.
        /// </summary>
        public void GetRoleIDListAsync(string userid, object userState) {
            // The delegate is built on the first asynchronous call only and reused afterwards, so
            // every later GetRoleIDList completion goes through the same method.
            if ((this.GetRoleIDListOperationCompleted == null)) {
                this.GetRoleIDListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRoleIDListOperationCompleted);
            }
            // InvokeAsync returns immediately. It later hands the callback an
            // InvokeCompletedEventArgs, posted through the AsyncOperation captured when the call
            // started, so completion runs on the caller's synchronization context where one
            // exists.
            this.InvokeAsync("GetRoleIDList", new object[] {
                        userid}, this.GetRoleIDListOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when the request ends with a result, an error or a cancellation. All three are
        /// passed on in the args instead of being thrown, so a failed remote call raises no
        /// exception at this point.
        /// </summary>
        private void OnGetRoleIDListOperationCompleted(object arg) {
            // With no subscriber, the outcome is discarded, including any error. A handler must
            // therefore be attached before the reply arrives.
            if ((this.GetRoleIDListCompletedHandler != null)) {
                // The argument is the InvokeCompletedEventArgs that InvokeAsync supplies to its
                // completion callback, which makes this cast valid.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is the raw reply array. The typed args wrap it together with Error,
                // Cancelled and UserState, and this client instance is passed as the sender.
                this.GetRoleIDListCompletedHandler(this, new GetRoleIDListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This uses the same binding contract as GetRoleIDList. Only the operation name inside the
        /// action differs, so the two must not be swapped.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetNodeRoleNameLst", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetNodeRoleNameLst(string userid) {
            // Takes the same single user id as GetRoleIDList and returns a string in the same way.
            // The two calls differ only in the operation name sent, so a wrong name string would
            // silently call the other operation.
            object[] results = this.Invoke("GetNodeRoleNameLst", new object[] {
                        userid});
            // The caller gets the string exactly as the service returned it. No parsing or
            // splitting is done here.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetNodeRoleNameLstAsync(string userid) {
            this.GetNodeRoleNameLstAsync(userid, null);
        }
        
        /// <summary>
        /// The completion for this call goes through its own callback field and handler, separate
        /// from those of the other operations.
        /// </summary>
        public void GetNodeRoleNameLstAsync(string userid, object userState) {
            // The callback is created lazily, once per client instance, and reused for every later
            // GetNodeRoleNameLst call.
            if ((this.GetNodeRoleNameLstOperationCompleted == null)) {
                this.GetNodeRoleNameLstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNodeRoleNameLstOperationCompleted);
            }
            // The object array order must match the parameter list, as it does in the blocking
            // version.
            this.InvokeAsync("GetNodeRoleNameLst", new object[] {
                        userid}, this.GetNodeRoleNameLstOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the result, error, cancellation flag and caller state to subscribers without
        /// throwing.
        /// </summary>
        private void OnGetNodeRoleNameLstOperationCompleted(object arg) {
            // Nothing happens if no handler is attached when the reply arrives.
            if ((this.GetNodeRoleNameLstCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw results into the typed args for this operation and raises the
                // handler with this client as the sender.
                this.GetNodeRoleNameLstCompletedHandler(this, new GetNodeRoleNameLstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same literal, wrapped binding as the other operations, with the action naming
        /// InsertSSOUser.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/InsertSSOUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InsertSSOUser(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            // The DataSet is serialized into the request as XML alongside the two strings, in the
            // order ds, UserRoleLst, adminUser. Reordering the array would bind values to the
            // wrong parameters on the wire.
            object[] results = this.Invoke("InsertSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser});
            // The single string reply in element 0 is returned as is. No status interpretation
            // happens on this side.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void InsertSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            // Both overloads end in the same InvokeAsync path, so behaviour is identical apart
            // from the state object.
            this.InsertSSOUserAsync(ds, UserRoleLst, adminUser, null);
        }
        
        /// <summary>
        /// The DataSet is handed to InvokeAsync along with the other arguments. Changing it before
        /// the request is serialized could alter what is sent.
        /// </summary>
        public void InsertSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser, object userState) {
            // The callback is built on first use and kept in this operation's own field.
            if ((this.InsertSSOUserOperationCompleted == null)) {
                this.InsertSSOUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInsertSSOUserOperationCompleted);
            }
            // Argument order here must match the blocking InsertSSOUser exactly.
            this.InvokeAsync("InsertSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser}, this.InsertSSOUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the InvokeCompletedEventArgs for an insert request and forwards it.
        /// </summary>
        private void OnInsertSSOUserOperationCompleted(object arg) {
            // The result is lost if nothing is subscribed at completion time.
            if ((this.InsertSSOUserCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error, Cancelled and UserState are copied through unchanged, so the handler must
                // check Error itself.
                this.InsertSSOUserCompletedHandler(this, new InsertSSOUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Shares InsertSSOUser's parameter list and return type, so the compiler cannot catch
        /// calling one in place of the other. Only this action and the name string select the
        /// operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UpdateSSOUser", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateSSOUser(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            // The arguments go in the order ds, UserRoleLst, adminUser, the same order as the
            // insert call.
            object[] results = this.Invoke("UpdateSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser});
            // The string in element 0 is returned without interpretation.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void UpdateSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser) {
            this.UpdateSSOUserAsync(ds, UserRoleLst, adminUser, null);
        }
        
        /// <summary>
        /// Follows the same lazy-callback pattern with its own field and handler.
        /// </summary>
        public void UpdateSSOUserAsync(System.Data.DataSet ds, string UserRoleLst, string adminUser, object userState) {
            // This check makes the delegate allocation happen once per client instance.
            if ((this.UpdateSSOUserOperationCompleted == null)) {
                this.UpdateSSOUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateSSOUserOperationCompleted);
            }
            // The array order must stay the same as in the blocking UpdateSSOUser.
            this.InvokeAsync("UpdateSSOUser", new object[] {
                        ds,
                        UserRoleLst,
                        adminUser}, this.UpdateSSOUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs on completion, including faults and cancellation.
        /// </summary>
        private void OnUpdateSSOUserOperationCompleted(object arg) {
            // The update outcome is discarded if no handler is attached.
            if ((this.UpdateSSOUserCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the update-specific args from the generic completion args.
                this.UpdateSSOUserCompletedHandler(this, new UpdateSSOUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Binding for UpdatePassword, the only operation in this part that returns a bool.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UpdatePassword", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdatePassword(string s_userid, string password) {
            // Both strings are sent exactly as passed in, with the user id first and the password
            // second. No transformation is applied here.
            object[] results = this.Invoke("UpdatePassword", new object[] {
                        s_userid,
                        password});
            // The return is unboxed to bool, which requires element 0 to hold a boolean. Any other
            // value throws at this cast.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void UpdatePasswordAsync(string s_userid, string password) {
            this.UpdatePasswordAsync(s_userid, password, null);
        }
        
        /// <summary>
        /// The password travels in the request built by InvokeAsync, in the same form as the
        /// blocking call.
        /// </summary>
        public void UpdatePasswordAsync(string s_userid, string password, object userState) {
            // The callback is created once and reused for all later password updates.
            if ((this.UpdatePasswordOperationCompleted == null)) {
                this.UpdatePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdatePasswordOperationCompleted);
            }
            // The order s_userid, password must match the blocking method's array.
            this.InvokeAsync("UpdatePassword", new object[] {
                        s_userid,
                        password}, this.UpdatePasswordOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the bool result through the typed args for this operation.
        /// </summary>
        private void OnUpdatePasswordOperationCompleted(object arg) {
            // The password-change outcome is dropped if no handler is subscribed.
            if ((this.UpdatePasswordCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args receive the raw Results array, so the bool is still element 0 of
                // it.
                this.UpdatePasswordCompletedHandler(this, new UpdatePasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Binding for DELETE_BAP_USER. The C# method name and the name string must keep this exact
        /// spelling, underscores included.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/DELETE_BAP_USER", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DELETE_BAP_USER(string useridlst, string adminUser, string nodeid) {
            // useridlst is one string, so any list format the service expects must already be
            // built by the caller. No splitting or joining happens here.
            object[] results = this.Invoke("DELETE_BAP_USER", new object[] {
                        useridlst,
                        adminUser,
                        nodeid});
            // The string reply is returned unchanged.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void DELETE_BAP_USERAsync(string useridlst, string adminUser, string nodeid) {
            this.DELETE_BAP_USERAsync(useridlst, adminUser, nodeid, null);
        }
        
        /// <summary>
        /// Like the other Async overloads, this returns before the delete has run remotely.
        /// </summary>
        public void DELETE_BAP_USERAsync(string useridlst, string adminUser, string nodeid, object userState) {
            // The delegate is created on the first delete call and reused afterwards.
            if ((this.DELETE_BAP_USEROperationCompleted == null)) {
                this.DELETE_BAP_USEROperationCompleted = new System.Threading.SendOrPostCallback(this.OnDELETE_BAP_USEROperationCompleted);
            }
            // The order useridlst, adminUser, nodeid must match the blocking call.
            this.InvokeAsync("DELETE_BAP_USER", new object[] {
                        useridlst,
                        adminUser,
                        nodeid}, this.DELETE_BAP_USEROperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the delete outcome, including any error, to the subscriber.
        /// </summary>
        private void OnDELETE_BAP_USEROperationCompleted(object arg) {
            // A delete that fails remotely goes unnoticed by the caller if no handler is attached.
            if ((this.DELETE_BAP_USERCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw results in the delete-specific args type.
                this.DELETE_BAP_USERCompletedHandler(this, new DELETE_BAP_USERCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This is the location-aware delete, with a separate action name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/DELETE_BAP_USERAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DELETE_BAP_USERAddLocationID(string useridlst, string adminUser, string nodeid, string locationid) {
            // Has the same first three arguments as DELETE_BAP_USER, with locationid appended as
            // the fourth element.
            object[] results = this.Invoke("DELETE_BAP_USERAddLocationID", new object[] {
                        useridlst,
                        adminUser,
                        nodeid,
                        locationid});
            // Returns the service's string reply as is.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void DELETE_BAP_USERAddLocationIDAsync(string useridlst, string adminUser, string nodeid, string locationid) {
            this.DELETE_BAP_USERAddLocationIDAsync(useridlst, adminUser, nodeid, locationid, null);
        }
        
        /// <summary>
        /// Takes four values plus the caller state, and uses its own callback field and handler.
        /// </summary>
        public void DELETE_BAP_USERAddLocationIDAsync(string useridlst, string adminUser, string nodeid, string locationid, object userState) {
            // The callback is created lazily and then reused.
            if ((this.DELETE_BAP_USERAddLocationIDOperationCompleted == null)) {
                this.DELETE_BAP_USERAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDELETE_BAP_USERAddLocationIDOperationCompleted);
            }
            // The array order must match the blocking method, with locationid last.
            this.InvokeAsync("DELETE_BAP_USERAddLocationID", new object[] {
                        useridlst,
                        adminUser,
                        nodeid,
                        locationid}, this.DELETE_BAP_USERAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the outcome of the location-aware delete.
        /// </summary>
        private void OnDELETE_BAP_USERAddLocationIDOperationCompleted(object arg) {
            // The outcome is discarded if no handler is attached.
            if ((this.DELETE_BAP_USERAddLocationIDCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the typed args for this operation from the generic completion args.
                this.DELETE_BAP_USERAddLocationIDCompletedHandler(this, new DELETE_BAP_USERAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// First operation in this part that returns a DataSet rather than a scalar.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageBAP_GROUPSSort", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_GROUPSSort(string nodeid, string orderby, string userid) {
            // orderby is sent as a raw string, so its accepted values depend entirely on the
            // service.
            object[] results = this.Invoke("GetPageBAP_GROUPSSort", new object[] {
                        nodeid,
                        orderby,
                        userid});
            // Element 0 is cast to DataSet, so its tables and columns are whatever the reply's
            // schema defines.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetPageBAP_GROUPSSortAsync(string nodeid, string orderby, string userid) {
            this.GetPageBAP_GROUPSSortAsync(nodeid, orderby, userid, null);
        }
        
        /// <summary>
        /// The DataSet result reaches the caller only through the completion handler.
        /// </summary>
        public void GetPageBAP_GROUPSSortAsync(string nodeid, string orderby, string userid, object userState) {
            // The callback is built once and reused for every later call of this operation.
            if ((this.GetPageBAP_GROUPSSortOperationCompleted == null)) {
                this.GetPageBAP_GROUPSSortOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_GROUPSSortOperationCompleted);
            }
            // The order nodeid, orderby, userid must match the blocking method.
            this.InvokeAsync("GetPageBAP_GROUPSSort", new object[] {
                        nodeid,
                        orderby,
                        userid}, this.GetPageBAP_GROUPSSortOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the DataSet result inside the typed args.
        /// </summary>
        private void OnGetPageBAP_GROUPSSortOperationCompleted(object arg) {
            // This handler and the ones above end in CompletedHandler, whereas the handlers from
            // GetPageBAP_USERAddLocationID onward end in Completed. Subscribers must use the exact
            // name for each operation.
            if ((this.GetPageBAP_GROUPSSortCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args hold the raw Results array, with the DataSet in element 0.
                this.GetPageBAP_GROUPSSortCompletedHandler(this, new GetPageBAP_GROUPSSortCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Location-aware variant of GetPageBAP_GROUPSSort, with its own action name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageBAP_GROUPSSortAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_GROUPSSortAddLocationID(string nodeid, string orderby, string userid, string locationid) {
            // Has the same three leading arguments as GetPageBAP_GROUPSSort, with locationid
            // appended last.
            object[] results = this.Invoke("GetPageBAP_GROUPSSortAddLocationID", new object[] {
                        nodeid,
                        orderby,
                        userid,
                        locationid});
            // Element 0 is cast directly to DataSet.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetPageBAP_GROUPSSortAddLocationIDAsync(string nodeid, string orderby, string userid, string locationid) {
            this.GetPageBAP_GROUPSSortAddLocationIDAsync(nodeid, orderby, userid, locationid, null);
        }
        
        /// <summary>
        /// Uses its own callback field, so its completions never mix with those of the non-location
        /// variant.
        /// </summary>
        public void GetPageBAP_GROUPSSortAddLocationIDAsync(string nodeid, string orderby, string userid, string locationid, object userState) {
            // The delegate is created only on the first call.
            if ((this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted == null)) {
                this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_GROUPSSortAddLocationIDOperationCompleted);
            }
            // The array order must match the blocking call, with locationid in fourth place.
            this.InvokeAsync("GetPageBAP_GROUPSSortAddLocationID", new object[] {
                        nodeid,
                        orderby,
                        userid,
                        locationid}, this.GetPageBAP_GROUPSSortAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the result, error, cancellation flag and state.
        /// </summary>
        private void OnGetPageBAP_GROUPSSortAddLocationIDOperationCompleted(object arg) {
            // Nothing is raised if no handler is attached.
            if ((this.GetPageBAP_GROUPSSortAddLocationIDCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the results in this operation's args type.
                this.GetPageBAP_GROUPSSortAddLocationIDCompletedHandler(this, new GetPageBAP_GROUPSSortAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// User query with six string parameters, all sent in declaration order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageBAP_USERAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_USERAddLocationID(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid) {
            // The order orderby, strGroupID, searchdetail, CurrentNodeID, userid, locationid must
            // be kept. Swapping two of these strings would still compile but would send the values
            // under the wrong element names.
            object[] results = this.Invoke("GetPageBAP_USERAddLocationID", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid,
                        locationid});
            // The DataSet from element 0 is returned without filtering or paging on this side.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetPageBAP_USERAddLocationIDAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid) {
            this.GetPageBAP_USERAddLocationIDAsync(orderby, strGroupID, searchdetail, CurrentNodeID, userid, locationid, null);
        }
        
        /// <summary>
        /// Repeats the six-argument order of the blocking method, plus the caller state.
        /// </summary>
        public void GetPageBAP_USERAddLocationIDAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, string locationid, object userState) {
            // The callback is created once per client instance.
            if ((this.GetPageBAP_USERAddLocationIDOperationCompleted == null)) {
                this.GetPageBAP_USERAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_USERAddLocationIDOperationCompleted);
            }
            // The array must list the six values in the same order as the blocking call.
            this.InvokeAsync("GetPageBAP_USERAddLocationID", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid,
                        locationid}, this.GetPageBAP_USERAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the DataSet result through this operation's args.
        /// </summary>
        private void OnGetPageBAP_USERAddLocationIDOperationCompleted(object arg) {
            // This handler is named with a plain Completed suffix, unlike the earlier operations.
            if ((this.GetPageBAP_USERAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the event with this client as the sender.
                this.GetPageBAP_USERAddLocationIDCompleted(this, new GetPageBAP_USERAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same user query without the location argument, bound to its own action.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetPageBAP_USER", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPageBAP_USER(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid) {
            // The order orderby, strGroupID, searchdetail, CurrentNodeID, userid matches the
            // location-aware variant minus its last value.
            object[] results = this.Invoke("GetPageBAP_USER", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid});
            // Returns the DataSet from element 0.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetPageBAP_USERAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid) {
            this.GetPageBAP_USERAsync(orderby, strGroupID, searchdetail, CurrentNodeID, userid, null);
        }
        
        /// <summary>
        /// Five query values plus the caller state.
        /// </summary>
        public void GetPageBAP_USERAsync(string orderby, string strGroupID, string searchdetail, string CurrentNodeID, string userid, object userState) {
            // The delegate is created on first use only.
            if ((this.GetPageBAP_USEROperationCompleted == null)) {
                this.GetPageBAP_USEROperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPageBAP_USEROperationCompleted);
            }
            // The array order must match the blocking method.
            this.InvokeAsync("GetPageBAP_USER", new object[] {
                        orderby,
                        strGroupID,
                        searchdetail,
                        CurrentNodeID,
                        userid}, this.GetPageBAP_USEROperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the user query result.
        /// </summary>
        private void OnGetPageBAP_USEROperationCompleted(object arg) {
            // The result is discarded when no handler is attached.
            if ((this.GetPageBAP_USERCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw results in GetPageBAP_USERCompletedEventArgs.
                this.GetPageBAP_USERCompleted(this, new GetPageBAP_USERCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes only a node id and returns a DataSet.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GROUPSRoot", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPSRoot(string nodeID) {
            // The single argument is sent as the only child of the wrapper element.
            object[] results = this.Invoke("GetBAP_GROUPSRoot", new object[] {
                        nodeID});
            // Element 0 is cast to DataSet.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetBAP_GROUPSRootAsync(string nodeID) {
            this.GetBAP_GROUPSRootAsync(nodeID, null);
        }
        
        /// <summary>
        /// The result reaches the caller only through GetBAP_GROUPSRootCompleted.
        /// </summary>
        public void GetBAP_GROUPSRootAsync(string nodeID, object userState) {
            // The callback is built once and reused.
            if ((this.GetBAP_GROUPSRootOperationCompleted == null)) {
                this.GetBAP_GROUPSRootOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GROUPSRootOperationCompleted);
            }
            // Sends the same single argument as the blocking call.
            this.InvokeAsync("GetBAP_GROUPSRoot", new object[] {
                        nodeID}, this.GetBAP_GROUPSRootOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the DataSet result.
        /// </summary>
        private void OnGetBAP_GROUPSRootOperationCompleted(object arg) {
            // Nothing is raised without a subscriber.
            if ((this.GetBAP_GROUPSRootCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds this operation's typed args from the completion args.
                this.GetBAP_GROUPSRootCompleted(this, new GetBAP_GROUPSRootCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Location-aware variant of GetBAP_GROUPSRoot.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GROUPSRootAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GROUPSRootAddLocationID(string nodeID, string locationID) {
            // nodeID comes first and locationID second, and the order must be kept.
            object[] results = this.Invoke("GetBAP_GROUPSRootAddLocationID", new object[] {
                        nodeID,
                        locationID});
            // Element 0 is returned as a DataSet.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetBAP_GROUPSRootAddLocationIDAsync(string nodeID, string locationID) {
            this.GetBAP_GROUPSRootAddLocationIDAsync(nodeID, locationID, null);
        }
        
        /// <summary>
        /// Uses a callback field separate from the one for GetBAP_GROUPSRoot.
        /// </summary>
        public void GetBAP_GROUPSRootAddLocationIDAsync(string nodeID, string locationID, object userState) {
            // The delegate is created on the first call only.
            if ((this.GetBAP_GROUPSRootAddLocationIDOperationCompleted == null)) {
                this.GetBAP_GROUPSRootAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GROUPSRootAddLocationIDOperationCompleted);
            }
            // The order must match the blocking method.
            this.InvokeAsync("GetBAP_GROUPSRootAddLocationID", new object[] {
                        nodeID,
                        locationID}, this.GetBAP_GROUPSRootAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the result of the location-aware query.
        /// </summary>
        private void OnGetBAP_GROUPSRootAddLocationIDOperationCompleted(object arg) {
            // The outcome is discarded if no handler is attached.
            if ((this.GetBAP_GROUPSRootAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the results for this operation.
                this.GetBAP_GROUPSRootAddLocationIDCompleted(this, new GetBAP_GROUPSRootAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes a ParentID next to the node id, and its action name differs in letter case from
        /// the GROUPS operations. The exact spelling must be kept.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GroupsChildTable", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GroupsChildTable(string nodeID, string ParentID) {
            // nodeID is sent first and ParentID second.
            object[] results = this.Invoke("GetBAP_GroupsChildTable", new object[] {
                        nodeID,
                        ParentID});
            // The result is cast to DataSet from element 0.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetBAP_GroupsChildTableAsync(string nodeID, string ParentID) {
            this.GetBAP_GroupsChildTableAsync(nodeID, ParentID, null);
        }
        
        /// <summary>
        /// Completion arrives through GetBAP_GroupsChildTableCompleted.
        /// </summary>
        public void GetBAP_GroupsChildTableAsync(string nodeID, string ParentID, object userState) {
            // The callback is created once and then reused.
            if ((this.GetBAP_GroupsChildTableOperationCompleted == null)) {
                this.GetBAP_GroupsChildTableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GroupsChildTableOperationCompleted);
            }
            // The array order must match the blocking method.
            this.InvokeAsync("GetBAP_GroupsChildTable", new object[] {
                        nodeID,
                        ParentID}, this.GetBAP_GroupsChildTableOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the DataSet result.
        /// </summary>
        private void OnGetBAP_GroupsChildTableOperationCompleted(object arg) {
            // Nothing is raised without a subscriber.
            if ((this.GetBAP_GroupsChildTableCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the typed args for this operation.
                this.GetBAP_GroupsChildTableCompleted(this, new GetBAP_GroupsChildTableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Location-aware variant of GetBAP_GroupsChildTable.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetBAP_GroupsChildTableAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetBAP_GroupsChildTableAddLocationID(string nodeID, string ParentID, string locationID) {
            // Has the same first two arguments as GetBAP_GroupsChildTable, with locationID
            // appended third.
            object[] results = this.Invoke("GetBAP_GroupsChildTableAddLocationID", new object[] {
                        nodeID,
                        ParentID,
                        locationID});
            // Returns the DataSet from element 0.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState to the full overload.
        /// </summary>
        public void GetBAP_GroupsChildTableAddLocationIDAsync(string nodeID, string ParentID, string locationID) {
            this.GetBAP_GroupsChildTableAddLocationIDAsync(nodeID, ParentID, locationID, null);
        }
        
        /// <summary>
        /// Uses its own callback field and handler, separate from the non-location variant.
        /// </summary>
        public void GetBAP_GroupsChildTableAddLocationIDAsync(string nodeID, string ParentID, string locationID, object userState) {
            // The delegate is created on the first call only.
            if ((this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted == null)) {
                this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBAP_GroupsChildTableAddLocationIDOperationCompleted);
            }
            // The array order must match the blocking method, with locationID last.
            this.InvokeAsync("GetBAP_GroupsChildTableAddLocationID", new object[] {
                        nodeID,
                        ParentID,
                        locationID}, this.GetBAP_GroupsChildTableAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the result, error, cancellation flag and caller state of the last operation in
        /// this part.
        /// </summary>
        private void OnGetBAP_GroupsChildTableAddLocationIDOperationCompleted(object arg) {
            // The outcome is dropped if no handler is subscribed when the reply arrives.
            if ((this.GetBAP_GroupsChildTableAddLocationIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the event with typed args that wrap the raw Results array.
                this.GetBAP_GroupsChildTableAddLocationIDCompleted(this, new GetBAP_GroupsChildTableAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
