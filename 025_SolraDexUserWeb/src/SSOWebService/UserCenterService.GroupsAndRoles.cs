#pragma warning disable 1591

namespace SolraDex.User.Web.SSOWebService {
    using System;
    
    
    public partial class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Literal use with the Wrapped style sends the arguments as child elements of one element
        /// named after the operation. Each child is named after a C# parameter, so renaming or
        /// reordering parameters changes the XML the service receives.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/AddGroups", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddGroups(string groupname, string groupdescript, string nodeid, string parentid, string userid) {
            // Invoke looks up the serialization metadata by this method-name string, so the string
            // must match the C# method name exactly. The array must list the values in parameter
            // order. The call blocks until the response arrives, and a SOAP fault or transport
            // failure surfaces here as an exception rather than as a return value.
            object[] results = this.Invoke("AddGroups", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid});
            // The return value is the first element of the results array. The cast assumes the
            // service answers AddGroups with a string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes null as user state, so the completed handler sees a null UserState for calls
        /// started through this overload.
        /// </summary>
        public void AddGroupsAsync(string groupname, string groupdescript, string nodeid, string parentid, string userid) {
            this.AddGroupsAsync(groupname, groupdescript, nodeid, parentid, userid, null);
        }
        
        /// <summary>
        /// The callback delegate is created on the first async call and cached in the field, so
        /// every later async AddGroups call on this proxy instance reuses it.
        /// </summary>
        public void AddGroupsAsync(string groupname, string groupdescript, string nodeid, string parentid, string userid, object userState) {
            if ((this.AddGroupsOperationCompleted == null)) {
                this.AddGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddGroupsOperationCompleted);
            }
            // InvokeAsync returns at once and delivers the outcome later through the cached
            // callback. The argument order must match the blocking AddGroups, because both share
            // the same method metadata.
            this.InvokeAsync("AddGroups", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid}, this.AddGroupsOperationCompleted, userState);
        }
        
        /// <summary>
        /// If nothing is subscribed to AddGroupsCompleted, the result and any error of the call are
        /// discarded without notice.
        /// </summary>
        private void OnAddGroupsOperationCompleted(object arg) {
            if ((this.AddGroupsCompleted != null)) {
                // The cast holds because InvokeAsync always hands an InvokeCompletedEventArgs to
                // the callback it was given.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState pass unchanged into the typed args.
                // Handlers should check Error and Cancelled before using the results, because a
                // failed call still raises this event.
                this.AddGroupsCompleted(this, new AddGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same wire shape as AddGroups with one more element, locationid, appended last.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/AddGroupsAddLocationID", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddGroupsAddLocationID(string groupname, string groupdescript, string nodeid, string parentid, string userid, string locationid) {
            // Six values in signature order: groupname, groupdescript, nodeid, parentid, userid,
            // locationid. All are strings, so an empty string and null each reach the service as
            // sent.
            object[] results = this.Invoke("AddGroupsAddLocationID", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid,
                        locationid});
            // Casts the first element to string, matching the declared return type.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void AddGroupsAddLocationIDAsync(string groupname, string groupdescript, string nodeid, string parentid, string userid, string locationid) {
            this.AddGroupsAddLocationIDAsync(groupname, groupdescript, nodeid, parentid, userid, locationid, null);
        }
        
        /// <summary>
        /// Uses its own cached callback field, separate from the one for AddGroups, so the
        /// completions of the two operations never share a handler.
        /// </summary>
        public void AddGroupsAddLocationIDAsync(string groupname, string groupdescript, string nodeid, string parentid, string userid, string locationid, object userState) {
            if ((this.AddGroupsAddLocationIDOperationCompleted == null)) {
                this.AddGroupsAddLocationIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddGroupsAddLocationIDOperationCompleted);
            }
            // Starts the non-blocking request with the same six values in the same order as the
            // blocking call.
            this.InvokeAsync("AddGroupsAddLocationID", new object[] {
                        groupname,
                        groupdescript,
                        nodeid,
                        parentid,
                        userid,
                        locationid}, this.AddGroupsAddLocationIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AddGroupsAddLocationIDCompleted only when it has subscribers. Otherwise the
        /// outcome is dropped.
        /// </summary>
        private void OnAddGroupsAddLocationIDOperationCompleted(object arg) {
            if ((this.AddGroupsAddLocationIDCompleted != null)) {
                // The callback argument is typed as object by SendOrPostCallback, so it is cast
                // back before its fields are read.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Copies the outcome fields into the operation-specific args, so subscribers get a
                // result type bound to this operation.
                this.AddGroupsAddLocationIDCompleted(this, new AddGroupsAddLocationIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes one user id and answers with a DataSet. The tables and columns inside it come from
        /// the service, not from this proxy.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetSSO_UserNodeInfo", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSSO_UserNodeInfo(string UserID) {
            // A single-element argument array. The string must still match this method's name for
            // Invoke to find the metadata.
            object[] results = this.Invoke("GetSSO_UserNodeInfo", new object[] {
                        UserID});
            // Casts the first result element to DataSet. A response without the expected DataSet
            // content fails here or yields whatever the deserializer produced.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void GetSSO_UserNodeInfoAsync(string UserID) {
            this.GetSSO_UserNodeInfoAsync(UserID, null);
        }
        
        /// <summary>
        /// Caches the GetSSO_UserNodeInfo callback on first use, the same lazy pattern as every
        /// other operation in this class.
        /// </summary>
        public void GetSSO_UserNodeInfoAsync(string UserID, object userState) {
            if ((this.GetSSO_UserNodeInfoOperationCompleted == null)) {
                this.GetSSO_UserNodeInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSSO_UserNodeInfoOperationCompleted);
            }
            // Queues the request. The DataSet reaches callers only through the completed event.
            this.InvokeAsync("GetSSO_UserNodeInfo", new object[] {
                        UserID}, this.GetSSO_UserNodeInfoOperationCompleted, userState);
        }
        
        /// <summary>
        /// No subscriber means the DataSet fetched by an async call is discarded.
        /// </summary>
        private void OnGetSSO_UserNodeInfoOperationCompleted(object arg) {
            if ((this.GetSSO_UserNodeInfoCompleted != null)) {
                // Converts the generic completion data before building the typed args.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the raw results array through, so the typed args can expose the DataSet
                // from its first element.
                this.GetSSO_UserNodeInfoCompleted(this, new GetSSO_UserNodeInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Three string arguments, sent in the order UserID, NodeID, locationid. The answer is a
        /// single string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetLocationURL", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLocationURL(string UserID, string NodeID, string locationid) {
            // Keeps the order of the parameter list. Swapping NodeID and locationid here would
            // send each value under the other's element name.
            object[] results = this.Invoke("GetLocationURL", new object[] {
                        UserID,
                        NodeID,
                        locationid});
            // Casts the string answer from the first result element.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void GetLocationURLAsync(string UserID, string NodeID, string locationid) {
            this.GetLocationURLAsync(UserID, NodeID, locationid, null);
        }
        
        /// <summary>
        /// Creates the GetLocationURL callback on the first async call and reuses it afterwards.
        /// </summary>
        public void GetLocationURLAsync(string UserID, string NodeID, string locationid, object userState) {
            if ((this.GetLocationURLOperationCompleted == null)) {
                this.GetLocationURLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLocationURLOperationCompleted);
            }
            // Non-blocking form of GetLocationURL with the same three arguments in the same order.
            this.InvokeAsync("GetLocationURL", new object[] {
                        UserID,
                        NodeID,
                        locationid}, this.GetLocationURLOperationCompleted, userState);
        }
        
        /// <summary>
        /// Only raises GetLocationURLCompleted when a handler is attached.
        /// </summary>
        private void OnGetLocationURLOperationCompleted(object arg) {
            if ((this.GetLocationURLCompleted != null)) {
                // Casts the object argument back to the completion type supplied by InvokeAsync.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the outcome unchanged, including any Error, so failures reach handlers
                // through the same event as successes.
                this.GetLocationURLCompleted(this, new GetLocationURLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// DeleteGroup takes groupid as a string, whereas UpdateGroups takes it as a Guid, so
        /// callers pass the same id in different forms to the two operations.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/DeleteGroup", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteGroup(string groupid, string nodeid, string adminUser, string locationid) {
            // Four strings in the order groupid, nodeid, adminUser, locationid.
            object[] results = this.Invoke("DeleteGroup", new object[] {
                        groupid,
                        nodeid,
                        adminUser,
                        locationid});
            // The service answers with a string. How it reports success or refusal is not decided
            // by this proxy.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void DeleteGroupAsync(string groupid, string nodeid, string adminUser, string locationid) {
            this.DeleteGroupAsync(groupid, nodeid, adminUser, locationid, null);
        }
        
        /// <summary>
        /// Lazily sets up the DeleteGroup completion callback the first time an async delete is
        /// started on this instance.
        /// </summary>
        public void DeleteGroupAsync(string groupid, string nodeid, string adminUser, string locationid, object userState) {
            if ((this.DeleteGroupOperationCompleted == null)) {
                this.DeleteGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteGroupOperationCompleted);
            }
            // Starts the delete without blocking. Completion arrives through DeleteGroupCompleted.
            this.InvokeAsync("DeleteGroup", new object[] {
                        groupid,
                        nodeid,
                        adminUser,
                        locationid}, this.DeleteGroupOperationCompleted, userState);
        }
        
        /// <summary>
        /// Skips building the args when nobody listens, so an async delete with no handler gives no
        /// feedback, not even on failure.
        /// </summary>
        private void OnDeleteGroupOperationCompleted(object arg) {
            if ((this.DeleteGroupCompleted != null)) {
                // Unpacks the library's completion data so its fields can be passed to the typed
                // args.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes sender as this proxy, so a handler shared by several proxies can tell
                // which one completed.
                this.DeleteGroupCompleted(this, new DeleteGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The three Guid parameters are serialized as Guid text. Since a Guid cannot be null, a
        /// value is always sent for each of them.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UpdateGroups", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateGroups(string groupname, string groupdescript, System.Guid groupid, System.Guid parentid, System.Guid strCurNode, string adminUser, string locationid) {
            // Seven values in signature order: two strings, three Guids, then adminUser and
            // locationid as strings.
            object[] results = this.Invoke("UpdateGroups", new object[] {
                        groupname,
                        groupdescript,
                        groupid,
                        parentid,
                        strCurNode,
                        adminUser,
                        locationid});
            // Casts the first result element to string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void UpdateGroupsAsync(string groupname, string groupdescript, System.Guid groupid, System.Guid parentid, System.Guid strCurNode, string adminUser, string locationid) {
            this.UpdateGroupsAsync(groupname, groupdescript, groupid, parentid, strCurNode, adminUser, locationid, null);
        }
        
        /// <summary>
        /// Creates and caches the UpdateGroups callback on first use.
        /// </summary>
        public void UpdateGroupsAsync(string groupname, string groupdescript, System.Guid groupid, System.Guid parentid, System.Guid strCurNode, string adminUser, string locationid, object userState) {
            if ((this.UpdateGroupsOperationCompleted == null)) {
                this.UpdateGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateGroupsOperationCompleted);
            }
            // Non-blocking update with the same seven arguments in the same order. The boxed Guids
            // are serialized exactly as in the blocking call.
            this.InvokeAsync("UpdateGroups", new object[] {
                        groupname,
                        groupdescript,
                        groupid,
                        parentid,
                        strCurNode,
                        adminUser,
                        locationid}, this.UpdateGroupsOperationCompleted, userState);
        }
        
        /// <summary>
        /// An unsubscribed UpdateGroupsCompleted makes the async update fire-and-forget.
        /// </summary>
        private void OnUpdateGroupsOperationCompleted(object arg) {
            if ((this.UpdateGroupsCompleted != null)) {
                // Casts the callback argument to read the completion fields.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the update outcome for handlers of UpdateGroupsCompleted.
                this.UpdateGroupsCompleted(this, new UpdateGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes nodeid and locationid as Guids here, while the group operations take them as
        /// strings, so the same ids may need converting before this call.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/AddRole", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddRole(string role, string role_desc, System.Guid nodeid, System.Guid locationid) {
            // Sends role, role_desc, nodeid, locationid in signature order.
            object[] results = this.Invoke("AddRole", new object[] {
                        role,
                        role_desc,
                        nodeid,
                        locationid});
            // Casts the first result element to string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void AddRoleAsync(string role, string role_desc, System.Guid nodeid, System.Guid locationid) {
            this.AddRoleAsync(role, role_desc, nodeid, locationid, null);
        }
        
        /// <summary>
        /// Lazily caches the AddRole callback in its own field.
        /// </summary>
        public void AddRoleAsync(string role, string role_desc, System.Guid nodeid, System.Guid locationid, object userState) {
            if ((this.AddRoleOperationCompleted == null)) {
                this.AddRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddRoleOperationCompleted);
            }
            // Non-blocking AddRole with the same argument order as the blocking form.
            this.InvokeAsync("AddRole", new object[] {
                        role,
                        role_desc,
                        nodeid,
                        locationid}, this.AddRoleOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AddRoleCompleted only if a handler is attached.
        /// </summary>
        private void OnAddRoleOperationCompleted(object arg) {
            if ((this.AddRoleCompleted != null)) {
                // Recovers the completion data from the object argument.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome in the typed args for AddRole handlers.
                this.AddRoleCompleted(this, new AddRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends a whole DataSet in the request along with a role id. Its schema and rows are
        /// serialized into the SOAP body, so request size grows with the data. The answer is a
        /// boolean.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/InitRole", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool InitRole(System.Data.DataSet ds, string roleID) {
            // The DataSet comes first and the role id second, matching the parameter list.
            object[] results = this.Invoke("InitRole", new object[] {
                        ds,
                        roleID});
            // Unboxes the first result element as bool, so the response must carry a boolean
            // value.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void InitRoleAsync(System.Data.DataSet ds, string roleID) {
            this.InitRoleAsync(ds, roleID, null);
        }
        
        /// <summary>
        /// Creates the InitRole callback on first use and keeps it for later calls.
        /// </summary>
        public void InitRoleAsync(System.Data.DataSet ds, string roleID, object userState) {
            if ((this.InitRoleOperationCompleted == null)) {
                this.InitRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInitRoleOperationCompleted);
            }
            // The DataSet object is handed to InvokeAsync, and the request is written after this
            // call returns. Changing the DataSet before completion is not isolated from the
            // request.
            this.InvokeAsync("InitRole", new object[] {
                        ds,
                        roleID}, this.InitRoleOperationCompleted, userState);
        }
        
        /// <summary>
        /// With no handler on InitRoleCompleted, the boolean outcome of an async call is lost.
        /// </summary>
        private void OnInitRoleOperationCompleted(object arg) {
            if ((this.InitRoleCompleted != null)) {
                // Casts the completion argument before reading its fields.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome, including the raw results holding the boolean, for InitRole
                // handlers.
                this.InitRoleCompleted(this, new InitRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes roleid and strCurNode as Guids and answers with a boolean, unlike UpdateGroups,
        /// which answers with a string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UpdateRole", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateRole(System.Guid roleid, string rolename, string role_desc, System.Guid strCurNode) {
            // Sends roleid, rolename, role_desc, strCurNode in that order.
            object[] results = this.Invoke("UpdateRole", new object[] {
                        roleid,
                        rolename,
                        role_desc,
                        strCurNode});
            // Unboxes the first result element as bool.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void UpdateRoleAsync(System.Guid roleid, string rolename, string role_desc, System.Guid strCurNode) {
            this.UpdateRoleAsync(roleid, rolename, role_desc, strCurNode, null);
        }
        
        /// <summary>
        /// Lazily caches the UpdateRole callback.
        /// </summary>
        public void UpdateRoleAsync(System.Guid roleid, string rolename, string role_desc, System.Guid strCurNode, object userState) {
            if ((this.UpdateRoleOperationCompleted == null)) {
                this.UpdateRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateRoleOperationCompleted);
            }
            // Non-blocking form with the same four arguments.
            this.InvokeAsync("UpdateRole", new object[] {
                        roleid,
                        rolename,
                        role_desc,
                        strCurNode}, this.UpdateRoleOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises UpdateRoleCompleted only when subscribed.
        /// </summary>
        private void OnUpdateRoleOperationCompleted(object arg) {
            if ((this.UpdateRoleCompleted != null)) {
                // Casts back to the completion type passed in by InvokeAsync.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards all four completion fields into the typed args.
                this.UpdateRoleCompleted(this, new UpdateRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// DeleteRole takes the role id as a string, even though UpdateRole takes it as a Guid.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/DeleteRole", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeleteRole(string roleid) {
            // A single-element argument array holding the role id.
            object[] results = this.Invoke("DeleteRole", new object[] {
                        roleid});
            // Unboxes the boolean answer from the first result element.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void DeleteRoleAsync(string roleid) {
            this.DeleteRoleAsync(roleid, null);
        }
        
        /// <summary>
        /// Caches the DeleteRole callback the first time an async delete runs.
        /// </summary>
        public void DeleteRoleAsync(string roleid, object userState) {
            if ((this.DeleteRoleOperationCompleted == null)) {
                this.DeleteRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteRoleOperationCompleted);
            }
            // Queues the delete. The boolean outcome arrives later through DeleteRoleCompleted.
            this.InvokeAsync("DeleteRole", new object[] {
                        roleid}, this.DeleteRoleOperationCompleted, userState);
        }
        
        /// <summary>
        /// Without a subscriber, the async delete outcome is not reported anywhere.
        /// </summary>
        private void OnDeleteRoleOperationCompleted(object arg) {
            if ((this.DeleteRoleCompleted != null)) {
                // Casts the callback argument to read Results, Error, Cancelled and UserState.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome for DeleteRoleCompleted handlers.
                this.DeleteRoleCompleted(this, new DeleteRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The argument order is roleid, oldfunction, function, with the old value before the new
        /// one. UserRoleAuthen below uses the opposite order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/RoleAuthenty", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RoleAuthenty(string roleid, string oldfunction, string function) {
            // Keep oldfunction before function here. Because the elements are named after the
            // parameters, a swapped pair would reach the service with the values exchanged.
            object[] results = this.Invoke("RoleAuthenty", new object[] {
                        roleid,
                        oldfunction,
                        function});
            // Casts the string answer from the first result element.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void RoleAuthentyAsync(string roleid, string oldfunction, string function) {
            this.RoleAuthentyAsync(roleid, oldfunction, function, null);
        }
        
        /// <summary>
        /// Lazily caches the RoleAuthenty callback.
        /// </summary>
        public void RoleAuthentyAsync(string roleid, string oldfunction, string function, object userState) {
            if ((this.RoleAuthentyOperationCompleted == null)) {
                this.RoleAuthentyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRoleAuthentyOperationCompleted);
            }
            // Same old-then-new order as the blocking call.
            this.InvokeAsync("RoleAuthenty", new object[] {
                        roleid,
                        oldfunction,
                        function}, this.RoleAuthentyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Only raises RoleAuthentyCompleted when a handler exists.
        /// </summary>
        private void OnRoleAuthentyOperationCompleted(object arg) {
            if ((this.RoleAuthentyCompleted != null)) {
                // Recovers the completion data from the object argument.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome for RoleAuthenty handlers.
                this.RoleAuthentyCompleted(this, new RoleAuthentyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The order is userid, newfunction, oldfunction, with the new value before the old one.
        /// This is the reverse of RoleAuthenty, so callers moving between the two must not copy
        /// their argument order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/UserRoleAuthen", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UserRoleAuthen(string userid, string newfunction, string oldfunction) {
            // Sends newfunction second and oldfunction third, exactly as in the signature.
            object[] results = this.Invoke("UserRoleAuthen", new object[] {
                        userid,
                        newfunction,
                        oldfunction});
            // Casts the first result element to string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void UserRoleAuthenAsync(string userid, string newfunction, string oldfunction) {
            this.UserRoleAuthenAsync(userid, newfunction, oldfunction, null);
        }
        
        /// <summary>
        /// Caches the UserRoleAuthen callback on first use.
        /// </summary>
        public void UserRoleAuthenAsync(string userid, string newfunction, string oldfunction, object userState) {
            if ((this.UserRoleAuthenOperationCompleted == null)) {
                this.UserRoleAuthenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUserRoleAuthenOperationCompleted);
            }
            // Non-blocking form that keeps the new-then-old order.
            this.InvokeAsync("UserRoleAuthen", new object[] {
                        userid,
                        newfunction,
                        oldfunction}, this.UserRoleAuthenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises UserRoleAuthenCompleted only when subscribed.
        /// </summary>
        private void OnUserRoleAuthenOperationCompleted(object arg) {
            if ((this.UserRoleAuthenCompleted != null)) {
                // Casts back to InvokeCompletedEventArgs.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the outcome into the typed args.
                this.UserRoleAuthenCompleted(this, new UserRoleAuthenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The target role comes first and the source role second: newRole, then oldRole.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/SSO_CopyRoleOpp", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SSO_CopyRoleOpp(string newRole, string oldRole) {
            // Two strings in the order newRole, oldRole. Reversing them would send each id under
            // the other's element name.
            object[] results = this.Invoke("SSO_CopyRoleOpp", new object[] {
                        newRole,
                        oldRole});
            // Unboxes the boolean answer.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void SSO_CopyRoleOppAsync(string newRole, string oldRole) {
            this.SSO_CopyRoleOppAsync(newRole, oldRole, null);
        }
        
        /// <summary>
        /// Lazily caches the SSO_CopyRoleOpp callback.
        /// </summary>
        public void SSO_CopyRoleOppAsync(string newRole, string oldRole, object userState) {
            if ((this.SSO_CopyRoleOppOperationCompleted == null)) {
                this.SSO_CopyRoleOppOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_CopyRoleOppOperationCompleted);
            }
            // Non-blocking copy with the same new-then-old order.
            this.InvokeAsync("SSO_CopyRoleOpp", new object[] {
                        newRole,
                        oldRole}, this.SSO_CopyRoleOppOperationCompleted, userState);
        }
        
        /// <summary>
        /// An async copy with no handler on SSO_CopyRoleOppCompleted gives no outcome to anyone.
        /// </summary>
        private void OnSSO_CopyRoleOppOperationCompleted(object arg) {
            if ((this.SSO_CopyRoleOppCompleted != null)) {
                // Casts the callback argument to the completion type.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome for SSO_CopyRoleOpp handlers.
                this.SSO_CopyRoleOppCompleted(this, new SSO_CopyRoleOppCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// userList is passed as one string. How several users are encoded in it is up to the
        /// service, and the proxy sends it without parsing.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/SSO_SaveUserToRole", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SSO_SaveUserToRole(string userList, string roleid, string adminUser) {
            // Sends userList, roleid, adminUser in signature order.
            object[] results = this.Invoke("SSO_SaveUserToRole", new object[] {
                        userList,
                        roleid,
                        adminUser});
            // Unboxes the boolean answer from the first result element.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void SSO_SaveUserToRoleAsync(string userList, string roleid, string adminUser) {
            this.SSO_SaveUserToRoleAsync(userList, roleid, adminUser, null);
        }
        
        /// <summary>
        /// Caches the SSO_SaveUserToRole callback on the first async call.
        /// </summary>
        public void SSO_SaveUserToRoleAsync(string userList, string roleid, string adminUser, object userState) {
            if ((this.SSO_SaveUserToRoleOperationCompleted == null)) {
                this.SSO_SaveUserToRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_SaveUserToRoleOperationCompleted);
            }
            // Queues the save with the same three arguments.
            this.InvokeAsync("SSO_SaveUserToRole", new object[] {
                        userList,
                        roleid,
                        adminUser}, this.SSO_SaveUserToRoleOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises SSO_SaveUserToRoleCompleted only when a handler is attached.
        /// </summary>
        private void OnSSO_SaveUserToRoleOperationCompleted(object arg) {
            if ((this.SSO_SaveUserToRoleCompleted != null)) {
                // Recovers the completion data from the object argument.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the save outcome in the typed args.
                this.SSO_SaveUserToRoleCompleted(this, new SSO_SaveUserToRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns a DataSet listing users for the given node id. Its table layout is set by the
        /// service.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/GetNodeUserList", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetNodeUserList(string nodeid) {
            // A single-element argument array with the node id.
            object[] results = this.Invoke("GetNodeUserList", new object[] {
                        nodeid});
            // Casts the first result element to DataSet.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void GetNodeUserListAsync(string nodeid) {
            this.GetNodeUserListAsync(nodeid, null);
        }
        
        /// <summary>
        /// Lazily caches the GetNodeUserList callback.
        /// </summary>
        public void GetNodeUserListAsync(string nodeid, object userState) {
            if ((this.GetNodeUserListOperationCompleted == null)) {
                this.GetNodeUserListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNodeUserListOperationCompleted);
            }
            // Queues the fetch. The DataSet reaches callers through GetNodeUserListCompleted.
            this.InvokeAsync("GetNodeUserList", new object[] {
                        nodeid}, this.GetNodeUserListOperationCompleted, userState);
        }
        
        /// <summary>
        /// Without a subscriber, the fetched list is discarded.
        /// </summary>
        private void OnGetNodeUserListOperationCompleted(object arg) {
            if ((this.GetNodeUserListCompleted != null)) {
                // Casts back to InvokeCompletedEventArgs.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the raw results, holding the DataSet, into the typed args.
                this.GetNodeUserListCompleted(this, new GetNodeUserListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Copies settings from oldUserID to newUserID. As with SSO_CopyRoleOpp the new id comes
        /// first, followed by adminUser and oppNodeID.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://192.168.1.159:106/SSOService.asmx/SSO_CopyUserOpp", RequestNamespace="http://192.168.1.159:106/SSOService.asmx", ResponseNamespace="http://192.168.1.159:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SSO_CopyUserOpp(string newUserID, string oldUserID, string adminUser, string oppNodeID) {
            // Four strings in the order newUserID, oldUserID, adminUser, oppNodeID.
            object[] results = this.Invoke("SSO_CopyUserOpp", new object[] {
                        newUserID,
                        oldUserID,
                        adminUser,
                        oppNodeID});
            // Unboxes the boolean answer.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the overload below with a null user state.
        /// </summary>
        public void SSO_CopyUserOppAsync(string newUserID, string oldUserID, string adminUser, string oppNodeID) {
            this.SSO_CopyUserOppAsync(newUserID, oldUserID, adminUser, oppNodeID, null);
        }
        
        /// <summary>
        /// Caches the SSO_CopyUserOpp callback on first use.
        /// </summary>
        public void SSO_CopyUserOppAsync(string newUserID, string oldUserID, string adminUser, string oppNodeID, object userState) {
            if ((this.SSO_CopyUserOppOperationCompleted == null)) {
                this.SSO_CopyUserOppOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSSO_CopyUserOppOperationCompleted);
            }
            // Non-blocking copy with the same argument order as the blocking call.
            this.InvokeAsync("SSO_CopyUserOpp", new object[] {
                        newUserID,
                        oldUserID,
                        adminUser,
                        oppNodeID}, this.SSO_CopyUserOppOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises SSO_CopyUserOppCompleted only when subscribed. Otherwise the outcome and any
        /// error are dropped.
        /// </summary>
        private void OnSSO_CopyUserOppOperationCompleted(object arg) {
            if ((this.SSO_CopyUserOppCompleted != null)) {
                // Casts the callback argument to read the completion fields.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the copy outcome for SSO_CopyUserOpp handlers, with this proxy as sender.
                this.SSO_CopyUserOppCompleted(this, new SSO_CopyUserOppCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}

#pragma warning restore 1591
