namespace SolraDex.User.Web.BJCAUserService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserSoapBinding", Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public class UserService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback findDepartByDepartIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findUserInfosByUserIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findRoleInfosByUserIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findRoleInfosBySystemIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findUserInfosBySystemIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAuthorityByUsernameAndPwOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateUserpwOperationCompleted;
        
        private System.Threading.SendOrPostCallback findPersonInfosByUserIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findUnitInfosByUserIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findRoleInfoByRoleCodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback findRoleInfoByRoleIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback findRoleInfosByUserIDForStrTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAuthorityByUserIDAndPwOperationCompleted;
        
        private System.Threading.SendOrPostCallback findPersonInfosByUserIDForDCOperationCompleted;
        
        private System.Threading.SendOrPostCallback findWholePersonInfosByUserIDForDCOperationCompleted;
        
        private System.Threading.SendOrPostCallback findUnitInfosByUserIDFroDCOperationCompleted;
        
        private System.Threading.SendOrPostCallback findUserInfosBySystemIDForDCOperationCompleted;
        
        private System.Threading.SendOrPostCallback findUserInfosByUserIDForDCOperationCompleted;
        
        private System.Threading.SendOrPostCallback findUserInfosByUserSIDForDCOperationCompleted;
        
        private System.Threading.SendOrPostCallback findWholeUserInfosByUserIDForDCOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAuthorityAndSystemIDByUsernameAndPwOperationCompleted;
        
        private System.Threading.SendOrPostCallback findSystemInfoBySystemCodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback findCustomContentInfosBySystemCodeAndUserTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback findCredenceInfoByUserIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findRoleInfosBySystemCodeAndUserIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findCustomContentInfoByCustomIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findSystemInfosAccessedByUserIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findAllSystemInfosOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateUserpwByUserNameAndPwdOperationCompleted;
        
        private System.Threading.SendOrPostCallback getLoginInformationByUserIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback findSystemInfoBySystemIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback findDepartsByUserIDOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        private findDepartByDepartIDCompletedEventHandler findDepartByDepartIDCompletedEvent;
        
        private findUserInfosByUserIDCompletedEventHandler findUserInfosByUserIDCompletedEvent;
        
        private findRoleInfosByUserIDCompletedEventHandler findRoleInfosByUserIDCompletedEvent;
        
        private findRoleInfosBySystemIDCompletedEventHandler findRoleInfosBySystemIDCompletedEvent;
        
        private findUserInfosBySystemIDCompletedEventHandler findUserInfosBySystemIDCompletedEvent;
        
        private getAuthorityByUsernameAndPwCompletedEventHandler getAuthorityByUsernameAndPwCompletedEvent;
        
        private UpdateUserpwCompletedEventHandler UpdateUserpwCompletedEvent;
        
        private findPersonInfosByUserIDCompletedEventHandler findPersonInfosByUserIDCompletedEvent;
        
        private findUnitInfosByUserIDCompletedEventHandler findUnitInfosByUserIDCompletedEvent;
        
        private findRoleInfoByRoleCodeCompletedEventHandler findRoleInfoByRoleCodeCompletedEvent;
        
        private findRoleInfoByRoleIdCompletedEventHandler findRoleInfoByRoleIdCompletedEvent;
        
        private findRoleInfosByUserIDForStrTypeCompletedEventHandler findRoleInfosByUserIDForStrTypeCompletedEvent;
        
        private getAuthorityByUserIDAndPwCompletedEventHandler getAuthorityByUserIDAndPwCompletedEvent;
        
        private findPersonInfosByUserIDForDCCompletedEventHandler findPersonInfosByUserIDForDCCompletedEvent;
        
        private findWholePersonInfosByUserIDForDCCompletedEventHandler findWholePersonInfosByUserIDForDCCompletedEvent;
        
        private findUnitInfosByUserIDFroDCCompletedEventHandler findUnitInfosByUserIDFroDCCompletedEvent;
        
        private findUserInfosBySystemIDForDCCompletedEventHandler findUserInfosBySystemIDForDCCompletedEvent;
        
        private findUserInfosByUserIDForDCCompletedEventHandler findUserInfosByUserIDForDCCompletedEvent;
        
        private findUserInfosByUserSIDForDCCompletedEventHandler findUserInfosByUserSIDForDCCompletedEvent;
        
        private findWholeUserInfosByUserIDForDCCompletedEventHandler findWholeUserInfosByUserIDForDCCompletedEvent;
        
        private getAuthorityAndSystemIDByUsernameAndPwCompletedEventHandler getAuthorityAndSystemIDByUsernameAndPwCompletedEvent;
        
        private findSystemInfoBySystemCodeCompletedEventHandler findSystemInfoBySystemCodeCompletedEvent;
        
        private findCustomContentInfosBySystemCodeAndUserTypeCompletedEventHandler findCustomContentInfosBySystemCodeAndUserTypeCompletedEvent;
        
        private findCredenceInfoByUserIDCompletedEventHandler findCredenceInfoByUserIDCompletedEvent;
        
        private findRoleInfosBySystemCodeAndUserIDCompletedEventHandler findRoleInfosBySystemCodeAndUserIDCompletedEvent;
        
        private findCustomContentInfoByCustomIDCompletedEventHandler findCustomContentInfoByCustomIDCompletedEvent;
        
        private findSystemInfosAccessedByUserIDCompletedEventHandler findSystemInfosAccessedByUserIDCompletedEvent;
        
        private findAllSystemInfosCompletedEventHandler findAllSystemInfosCompletedEvent;
        
        private UpdateUserpwByUserNameAndPwdCompletedEventHandler UpdateUserpwByUserNameAndPwdCompletedEvent;
        
        private getLoginInformationByUserIDCompletedEventHandler getLoginInformationByUserIDCompletedEvent;
        
        private findSystemInfoBySystemIdCompletedEventHandler findSystemInfoBySystemIdCompletedEvent;
        
        private findDepartsByUserIDCompletedEventHandler findDepartsByUserIDCompletedEvent;
        
        public UserService() {
            this.Url = global::SolraDex.User.Web.Properties.Settings.Default.SolraDex_User_Web_BJCAUserService_UserService;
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
        
        public event findDepartByDepartIDCompletedEventHandler findDepartByDepartIDCompleted {
            add {
                this.findDepartByDepartIDCompletedEvent = ((findDepartByDepartIDCompletedEventHandler)(System.Delegate.Combine(this.findDepartByDepartIDCompletedEvent, value)));
            }
            remove {
                this.findDepartByDepartIDCompletedEvent = ((findDepartByDepartIDCompletedEventHandler)(System.Delegate.Remove(this.findDepartByDepartIDCompletedEvent, value)));
            }
        }
        
        public event findUserInfosByUserIDCompletedEventHandler findUserInfosByUserIDCompleted {
            add {
                this.findUserInfosByUserIDCompletedEvent = ((findUserInfosByUserIDCompletedEventHandler)(System.Delegate.Combine(this.findUserInfosByUserIDCompletedEvent, value)));
            }
            remove {
                this.findUserInfosByUserIDCompletedEvent = ((findUserInfosByUserIDCompletedEventHandler)(System.Delegate.Remove(this.findUserInfosByUserIDCompletedEvent, value)));
            }
        }
        
        public event findRoleInfosByUserIDCompletedEventHandler findRoleInfosByUserIDCompleted {
            add {
                this.findRoleInfosByUserIDCompletedEvent = ((findRoleInfosByUserIDCompletedEventHandler)(System.Delegate.Combine(this.findRoleInfosByUserIDCompletedEvent, value)));
            }
            remove {
                this.findRoleInfosByUserIDCompletedEvent = ((findRoleInfosByUserIDCompletedEventHandler)(System.Delegate.Remove(this.findRoleInfosByUserIDCompletedEvent, value)));
            }
        }
        
        public event findRoleInfosBySystemIDCompletedEventHandler findRoleInfosBySystemIDCompleted {
            add {
                this.findRoleInfosBySystemIDCompletedEvent = ((findRoleInfosBySystemIDCompletedEventHandler)(System.Delegate.Combine(this.findRoleInfosBySystemIDCompletedEvent, value)));
            }
            remove {
                this.findRoleInfosBySystemIDCompletedEvent = ((findRoleInfosBySystemIDCompletedEventHandler)(System.Delegate.Remove(this.findRoleInfosBySystemIDCompletedEvent, value)));
            }
        }
        
        public event findUserInfosBySystemIDCompletedEventHandler findUserInfosBySystemIDCompleted {
            add {
                this.findUserInfosBySystemIDCompletedEvent = ((findUserInfosBySystemIDCompletedEventHandler)(System.Delegate.Combine(this.findUserInfosBySystemIDCompletedEvent, value)));
            }
            remove {
                this.findUserInfosBySystemIDCompletedEvent = ((findUserInfosBySystemIDCompletedEventHandler)(System.Delegate.Remove(this.findUserInfosBySystemIDCompletedEvent, value)));
            }
        }
        
        public event getAuthorityByUsernameAndPwCompletedEventHandler getAuthorityByUsernameAndPwCompleted {
            add {
                this.getAuthorityByUsernameAndPwCompletedEvent = ((getAuthorityByUsernameAndPwCompletedEventHandler)(System.Delegate.Combine(this.getAuthorityByUsernameAndPwCompletedEvent, value)));
            }
            remove {
                this.getAuthorityByUsernameAndPwCompletedEvent = ((getAuthorityByUsernameAndPwCompletedEventHandler)(System.Delegate.Remove(this.getAuthorityByUsernameAndPwCompletedEvent, value)));
            }
        }
        
        public event UpdateUserpwCompletedEventHandler UpdateUserpwCompleted {
            add {
                this.UpdateUserpwCompletedEvent = ((UpdateUserpwCompletedEventHandler)(System.Delegate.Combine(this.UpdateUserpwCompletedEvent, value)));
            }
            remove {
                this.UpdateUserpwCompletedEvent = ((UpdateUserpwCompletedEventHandler)(System.Delegate.Remove(this.UpdateUserpwCompletedEvent, value)));
            }
        }
        
        public event findPersonInfosByUserIDCompletedEventHandler findPersonInfosByUserIDCompleted {
            add {
                this.findPersonInfosByUserIDCompletedEvent = ((findPersonInfosByUserIDCompletedEventHandler)(System.Delegate.Combine(this.findPersonInfosByUserIDCompletedEvent, value)));
            }
            remove {
                this.findPersonInfosByUserIDCompletedEvent = ((findPersonInfosByUserIDCompletedEventHandler)(System.Delegate.Remove(this.findPersonInfosByUserIDCompletedEvent, value)));
            }
        }
        
        public event findUnitInfosByUserIDCompletedEventHandler findUnitInfosByUserIDCompleted {
            add {
                this.findUnitInfosByUserIDCompletedEvent = ((findUnitInfosByUserIDCompletedEventHandler)(System.Delegate.Combine(this.findUnitInfosByUserIDCompletedEvent, value)));
            }
            remove {
                this.findUnitInfosByUserIDCompletedEvent = ((findUnitInfosByUserIDCompletedEventHandler)(System.Delegate.Remove(this.findUnitInfosByUserIDCompletedEvent, value)));
            }
        }
        
        public event findRoleInfoByRoleCodeCompletedEventHandler findRoleInfoByRoleCodeCompleted {
            add {
                this.findRoleInfoByRoleCodeCompletedEvent = ((findRoleInfoByRoleCodeCompletedEventHandler)(System.Delegate.Combine(this.findRoleInfoByRoleCodeCompletedEvent, value)));
            }
            remove {
                this.findRoleInfoByRoleCodeCompletedEvent = ((findRoleInfoByRoleCodeCompletedEventHandler)(System.Delegate.Remove(this.findRoleInfoByRoleCodeCompletedEvent, value)));
            }
        }
        
        public event findRoleInfoByRoleIdCompletedEventHandler findRoleInfoByRoleIdCompleted {
            add {
                this.findRoleInfoByRoleIdCompletedEvent = ((findRoleInfoByRoleIdCompletedEventHandler)(System.Delegate.Combine(this.findRoleInfoByRoleIdCompletedEvent, value)));
            }
            remove {
                this.findRoleInfoByRoleIdCompletedEvent = ((findRoleInfoByRoleIdCompletedEventHandler)(System.Delegate.Remove(this.findRoleInfoByRoleIdCompletedEvent, value)));
            }
        }
        
        public event findRoleInfosByUserIDForStrTypeCompletedEventHandler findRoleInfosByUserIDForStrTypeCompleted {
            add {
                this.findRoleInfosByUserIDForStrTypeCompletedEvent = ((findRoleInfosByUserIDForStrTypeCompletedEventHandler)(System.Delegate.Combine(this.findRoleInfosByUserIDForStrTypeCompletedEvent, value)));
            }
            remove {
                this.findRoleInfosByUserIDForStrTypeCompletedEvent = ((findRoleInfosByUserIDForStrTypeCompletedEventHandler)(System.Delegate.Remove(this.findRoleInfosByUserIDForStrTypeCompletedEvent, value)));
            }
        }
        
        public event getAuthorityByUserIDAndPwCompletedEventHandler getAuthorityByUserIDAndPwCompleted {
            add {
                this.getAuthorityByUserIDAndPwCompletedEvent = ((getAuthorityByUserIDAndPwCompletedEventHandler)(System.Delegate.Combine(this.getAuthorityByUserIDAndPwCompletedEvent, value)));
            }
            remove {
                this.getAuthorityByUserIDAndPwCompletedEvent = ((getAuthorityByUserIDAndPwCompletedEventHandler)(System.Delegate.Remove(this.getAuthorityByUserIDAndPwCompletedEvent, value)));
            }
        }
        
        public event findPersonInfosByUserIDForDCCompletedEventHandler findPersonInfosByUserIDForDCCompleted {
            add {
                this.findPersonInfosByUserIDForDCCompletedEvent = ((findPersonInfosByUserIDForDCCompletedEventHandler)(System.Delegate.Combine(this.findPersonInfosByUserIDForDCCompletedEvent, value)));
            }
            remove {
                this.findPersonInfosByUserIDForDCCompletedEvent = ((findPersonInfosByUserIDForDCCompletedEventHandler)(System.Delegate.Remove(this.findPersonInfosByUserIDForDCCompletedEvent, value)));
            }
        }
        
        public event findWholePersonInfosByUserIDForDCCompletedEventHandler findWholePersonInfosByUserIDForDCCompleted {
            add {
                this.findWholePersonInfosByUserIDForDCCompletedEvent = ((findWholePersonInfosByUserIDForDCCompletedEventHandler)(System.Delegate.Combine(this.findWholePersonInfosByUserIDForDCCompletedEvent, value)));
            }
            remove {
                this.findWholePersonInfosByUserIDForDCCompletedEvent = ((findWholePersonInfosByUserIDForDCCompletedEventHandler)(System.Delegate.Remove(this.findWholePersonInfosByUserIDForDCCompletedEvent, value)));
            }
        }
        
        public event findUnitInfosByUserIDFroDCCompletedEventHandler findUnitInfosByUserIDFroDCCompleted {
            add {
                this.findUnitInfosByUserIDFroDCCompletedEvent = ((findUnitInfosByUserIDFroDCCompletedEventHandler)(System.Delegate.Combine(this.findUnitInfosByUserIDFroDCCompletedEvent, value)));
            }
            remove {
                this.findUnitInfosByUserIDFroDCCompletedEvent = ((findUnitInfosByUserIDFroDCCompletedEventHandler)(System.Delegate.Remove(this.findUnitInfosByUserIDFroDCCompletedEvent, value)));
            }
        }
        
        public event findUserInfosBySystemIDForDCCompletedEventHandler findUserInfosBySystemIDForDCCompleted {
            add {
                this.findUserInfosBySystemIDForDCCompletedEvent = ((findUserInfosBySystemIDForDCCompletedEventHandler)(System.Delegate.Combine(this.findUserInfosBySystemIDForDCCompletedEvent, value)));
            }
            remove {
                this.findUserInfosBySystemIDForDCCompletedEvent = ((findUserInfosBySystemIDForDCCompletedEventHandler)(System.Delegate.Remove(this.findUserInfosBySystemIDForDCCompletedEvent, value)));
            }
        }
        
        public event findUserInfosByUserIDForDCCompletedEventHandler findUserInfosByUserIDForDCCompleted {
            add {
                this.findUserInfosByUserIDForDCCompletedEvent = ((findUserInfosByUserIDForDCCompletedEventHandler)(System.Delegate.Combine(this.findUserInfosByUserIDForDCCompletedEvent, value)));
            }
            remove {
                this.findUserInfosByUserIDForDCCompletedEvent = ((findUserInfosByUserIDForDCCompletedEventHandler)(System.Delegate.Remove(this.findUserInfosByUserIDForDCCompletedEvent, value)));
            }
        }
        
        public event findUserInfosByUserSIDForDCCompletedEventHandler findUserInfosByUserSIDForDCCompleted {
            add {
                this.findUserInfosByUserSIDForDCCompletedEvent = ((findUserInfosByUserSIDForDCCompletedEventHandler)(System.Delegate.Combine(this.findUserInfosByUserSIDForDCCompletedEvent, value)));
            }
            remove {
                this.findUserInfosByUserSIDForDCCompletedEvent = ((findUserInfosByUserSIDForDCCompletedEventHandler)(System.Delegate.Remove(this.findUserInfosByUserSIDForDCCompletedEvent, value)));
            }
        }
        
        public event findWholeUserInfosByUserIDForDCCompletedEventHandler findWholeUserInfosByUserIDForDCCompleted {
            add {
                this.findWholeUserInfosByUserIDForDCCompletedEvent = ((findWholeUserInfosByUserIDForDCCompletedEventHandler)(System.Delegate.Combine(this.findWholeUserInfosByUserIDForDCCompletedEvent, value)));
            }
            remove {
                this.findWholeUserInfosByUserIDForDCCompletedEvent = ((findWholeUserInfosByUserIDForDCCompletedEventHandler)(System.Delegate.Remove(this.findWholeUserInfosByUserIDForDCCompletedEvent, value)));
            }
        }
        
        public event getAuthorityAndSystemIDByUsernameAndPwCompletedEventHandler getAuthorityAndSystemIDByUsernameAndPwCompleted {
            add {
                this.getAuthorityAndSystemIDByUsernameAndPwCompletedEvent = ((getAuthorityAndSystemIDByUsernameAndPwCompletedEventHandler)(System.Delegate.Combine(this.getAuthorityAndSystemIDByUsernameAndPwCompletedEvent, value)));
            }
            remove {
                this.getAuthorityAndSystemIDByUsernameAndPwCompletedEvent = ((getAuthorityAndSystemIDByUsernameAndPwCompletedEventHandler)(System.Delegate.Remove(this.getAuthorityAndSystemIDByUsernameAndPwCompletedEvent, value)));
            }
        }
        
        public event findSystemInfoBySystemCodeCompletedEventHandler findSystemInfoBySystemCodeCompleted {
            add {
                this.findSystemInfoBySystemCodeCompletedEvent = ((findSystemInfoBySystemCodeCompletedEventHandler)(System.Delegate.Combine(this.findSystemInfoBySystemCodeCompletedEvent, value)));
            }
            remove {
                this.findSystemInfoBySystemCodeCompletedEvent = ((findSystemInfoBySystemCodeCompletedEventHandler)(System.Delegate.Remove(this.findSystemInfoBySystemCodeCompletedEvent, value)));
            }
        }
        
        public event findCustomContentInfosBySystemCodeAndUserTypeCompletedEventHandler findCustomContentInfosBySystemCodeAndUserTypeCompleted {
            add {
                this.findCustomContentInfosBySystemCodeAndUserTypeCompletedEvent = ((findCustomContentInfosBySystemCodeAndUserTypeCompletedEventHandler)(System.Delegate.Combine(this.findCustomContentInfosBySystemCodeAndUserTypeCompletedEvent, value)));
            }
            remove {
                this.findCustomContentInfosBySystemCodeAndUserTypeCompletedEvent = ((findCustomContentInfosBySystemCodeAndUserTypeCompletedEventHandler)(System.Delegate.Remove(this.findCustomContentInfosBySystemCodeAndUserTypeCompletedEvent, value)));
            }
        }
        
        public event findCredenceInfoByUserIDCompletedEventHandler findCredenceInfoByUserIDCompleted {
            add {
                this.findCredenceInfoByUserIDCompletedEvent = ((findCredenceInfoByUserIDCompletedEventHandler)(System.Delegate.Combine(this.findCredenceInfoByUserIDCompletedEvent, value)));
            }
            remove {
                this.findCredenceInfoByUserIDCompletedEvent = ((findCredenceInfoByUserIDCompletedEventHandler)(System.Delegate.Remove(this.findCredenceInfoByUserIDCompletedEvent, value)));
            }
        }
        
        public event findRoleInfosBySystemCodeAndUserIDCompletedEventHandler findRoleInfosBySystemCodeAndUserIDCompleted {
            add {
                this.findRoleInfosBySystemCodeAndUserIDCompletedEvent = ((findRoleInfosBySystemCodeAndUserIDCompletedEventHandler)(System.Delegate.Combine(this.findRoleInfosBySystemCodeAndUserIDCompletedEvent, value)));
            }
            remove {
                this.findRoleInfosBySystemCodeAndUserIDCompletedEvent = ((findRoleInfosBySystemCodeAndUserIDCompletedEventHandler)(System.Delegate.Remove(this.findRoleInfosBySystemCodeAndUserIDCompletedEvent, value)));
            }
        }
        
        public event findCustomContentInfoByCustomIDCompletedEventHandler findCustomContentInfoByCustomIDCompleted {
            add {
                this.findCustomContentInfoByCustomIDCompletedEvent = ((findCustomContentInfoByCustomIDCompletedEventHandler)(System.Delegate.Combine(this.findCustomContentInfoByCustomIDCompletedEvent, value)));
            }
            remove {
                this.findCustomContentInfoByCustomIDCompletedEvent = ((findCustomContentInfoByCustomIDCompletedEventHandler)(System.Delegate.Remove(this.findCustomContentInfoByCustomIDCompletedEvent, value)));
            }
        }
        
        public event findSystemInfosAccessedByUserIDCompletedEventHandler findSystemInfosAccessedByUserIDCompleted {
            add {
                this.findSystemInfosAccessedByUserIDCompletedEvent = ((findSystemInfosAccessedByUserIDCompletedEventHandler)(System.Delegate.Combine(this.findSystemInfosAccessedByUserIDCompletedEvent, value)));
            }
            remove {
                this.findSystemInfosAccessedByUserIDCompletedEvent = ((findSystemInfosAccessedByUserIDCompletedEventHandler)(System.Delegate.Remove(this.findSystemInfosAccessedByUserIDCompletedEvent, value)));
            }
        }
        
        public event findAllSystemInfosCompletedEventHandler findAllSystemInfosCompleted {
            add {
                this.findAllSystemInfosCompletedEvent = ((findAllSystemInfosCompletedEventHandler)(System.Delegate.Combine(this.findAllSystemInfosCompletedEvent, value)));
            }
            remove {
                this.findAllSystemInfosCompletedEvent = ((findAllSystemInfosCompletedEventHandler)(System.Delegate.Remove(this.findAllSystemInfosCompletedEvent, value)));
            }
        }
        
        public event UpdateUserpwByUserNameAndPwdCompletedEventHandler UpdateUserpwByUserNameAndPwdCompleted {
            add {
                this.UpdateUserpwByUserNameAndPwdCompletedEvent = ((UpdateUserpwByUserNameAndPwdCompletedEventHandler)(System.Delegate.Combine(this.UpdateUserpwByUserNameAndPwdCompletedEvent, value)));
            }
            remove {
                this.UpdateUserpwByUserNameAndPwdCompletedEvent = ((UpdateUserpwByUserNameAndPwdCompletedEventHandler)(System.Delegate.Remove(this.UpdateUserpwByUserNameAndPwdCompletedEvent, value)));
            }
        }
        
        public event getLoginInformationByUserIDCompletedEventHandler getLoginInformationByUserIDCompleted {
            add {
                this.getLoginInformationByUserIDCompletedEvent = ((getLoginInformationByUserIDCompletedEventHandler)(System.Delegate.Combine(this.getLoginInformationByUserIDCompletedEvent, value)));
            }
            remove {
                this.getLoginInformationByUserIDCompletedEvent = ((getLoginInformationByUserIDCompletedEventHandler)(System.Delegate.Remove(this.getLoginInformationByUserIDCompletedEvent, value)));
            }
        }
        
        public event findSystemInfoBySystemIdCompletedEventHandler findSystemInfoBySystemIdCompleted {
            add {
                this.findSystemInfoBySystemIdCompletedEvent = ((findSystemInfoBySystemIdCompletedEventHandler)(System.Delegate.Combine(this.findSystemInfoBySystemIdCompletedEvent, value)));
            }
            remove {
                this.findSystemInfoBySystemIdCompletedEvent = ((findSystemInfoBySystemIdCompletedEventHandler)(System.Delegate.Remove(this.findSystemInfoBySystemIdCompletedEvent, value)));
            }
        }
        
        public event findDepartsByUserIDCompletedEventHandler findDepartsByUserIDCompleted {
            add {
                this.findDepartsByUserIDCompletedEvent = ((findDepartsByUserIDCompletedEventHandler)(System.Delegate.Combine(this.findDepartsByUserIDCompletedEvent, value)));
            }
            remove {
                this.findDepartsByUserIDCompletedEvent = ((findDepartsByUserIDCompletedEventHandler)(System.Delegate.Remove(this.findDepartsByUserIDCompletedEvent, value)));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findDepartByDepartIDReturn")]
        public DepartmentInformation findDepartByDepartID(string in0) {
            object[] results = this.Invoke("findDepartByDepartID", new object[] {
                        in0});
            return ((DepartmentInformation)(results[0]));
        }
        
        public void findDepartByDepartIDAsync(string in0) {
            this.findDepartByDepartIDAsync(in0, null);
        }
        
        public void findDepartByDepartIDAsync(string in0, object userState) {
            if ((this.findDepartByDepartIDOperationCompleted == null)) {
                this.findDepartByDepartIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindDepartByDepartIDOperationCompleted);
            }
            this.InvokeAsync("findDepartByDepartID", new object[] {
                        in0}, this.findDepartByDepartIDOperationCompleted, userState);
        }
        
        private void OnfindDepartByDepartIDOperationCompleted(object arg) {
            if ((this.findDepartByDepartIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findDepartByDepartIDCompletedEvent(this, new findDepartByDepartIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findUserInfosByUserIDReturn")]
        public UserInformation findUserInfosByUserID(string in0) {
            object[] results = this.Invoke("findUserInfosByUserID", new object[] {
                        in0});
            return ((UserInformation)(results[0]));
        }
        
        public void findUserInfosByUserIDAsync(string in0) {
            this.findUserInfosByUserIDAsync(in0, null);
        }
        
        public void findUserInfosByUserIDAsync(string in0, object userState) {
            if ((this.findUserInfosByUserIDOperationCompleted == null)) {
                this.findUserInfosByUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindUserInfosByUserIDOperationCompleted);
            }
            this.InvokeAsync("findUserInfosByUserID", new object[] {
                        in0}, this.findUserInfosByUserIDOperationCompleted, userState);
        }
        
        private void OnfindUserInfosByUserIDOperationCompleted(object arg) {
            if ((this.findUserInfosByUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findUserInfosByUserIDCompletedEvent(this, new findUserInfosByUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findRoleInfosByUserIDReturn")]
        public Collection findRoleInfosByUserID(string in0) {
            object[] results = this.Invoke("findRoleInfosByUserID", new object[] {
                        in0});
            return ((Collection)(results[0]));
        }
        
        public void findRoleInfosByUserIDAsync(string in0) {
            this.findRoleInfosByUserIDAsync(in0, null);
        }
        
        public void findRoleInfosByUserIDAsync(string in0, object userState) {
            if ((this.findRoleInfosByUserIDOperationCompleted == null)) {
                this.findRoleInfosByUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindRoleInfosByUserIDOperationCompleted);
            }
            this.InvokeAsync("findRoleInfosByUserID", new object[] {
                        in0}, this.findRoleInfosByUserIDOperationCompleted, userState);
        }
        
        private void OnfindRoleInfosByUserIDOperationCompleted(object arg) {
            if ((this.findRoleInfosByUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findRoleInfosByUserIDCompletedEvent(this, new findRoleInfosByUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findRoleInfosBySystemIDReturn")]
        public Collection findRoleInfosBySystemID(string in0) {
            object[] results = this.Invoke("findRoleInfosBySystemID", new object[] {
                        in0});
            return ((Collection)(results[0]));
        }
        
        public void findRoleInfosBySystemIDAsync(string in0) {
            this.findRoleInfosBySystemIDAsync(in0, null);
        }
        
        public void findRoleInfosBySystemIDAsync(string in0, object userState) {
            if ((this.findRoleInfosBySystemIDOperationCompleted == null)) {
                this.findRoleInfosBySystemIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindRoleInfosBySystemIDOperationCompleted);
            }
            this.InvokeAsync("findRoleInfosBySystemID", new object[] {
                        in0}, this.findRoleInfosBySystemIDOperationCompleted, userState);
        }
        
        private void OnfindRoleInfosBySystemIDOperationCompleted(object arg) {
            if ((this.findRoleInfosBySystemIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findRoleInfosBySystemIDCompletedEvent(this, new findRoleInfosBySystemIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findUserInfosBySystemIDReturn")]
        public Collection findUserInfosBySystemID(string in0) {
            object[] results = this.Invoke("findUserInfosBySystemID", new object[] {
                        in0});
            return ((Collection)(results[0]));
        }
        
        public void findUserInfosBySystemIDAsync(string in0) {
            this.findUserInfosBySystemIDAsync(in0, null);
        }
        
        public void findUserInfosBySystemIDAsync(string in0, object userState) {
            if ((this.findUserInfosBySystemIDOperationCompleted == null)) {
                this.findUserInfosBySystemIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindUserInfosBySystemIDOperationCompleted);
            }
            this.InvokeAsync("findUserInfosBySystemID", new object[] {
                        in0}, this.findUserInfosBySystemIDOperationCompleted, userState);
        }
        
        private void OnfindUserInfosBySystemIDOperationCompleted(object arg) {
            if ((this.findUserInfosBySystemIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findUserInfosBySystemIDCompletedEvent(this, new findUserInfosBySystemIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAuthorityByUsernameAndPwReturn")]
        public string getAuthorityByUsernameAndPw(string in0, string in1) {
            object[] results = this.Invoke("getAuthorityByUsernameAndPw", new object[] {
                        in0,
                        in1});
            return ((string)(results[0]));
        }
        
        public void getAuthorityByUsernameAndPwAsync(string in0, string in1) {
            this.getAuthorityByUsernameAndPwAsync(in0, in1, null);
        }
        
        public void getAuthorityByUsernameAndPwAsync(string in0, string in1, object userState) {
            if ((this.getAuthorityByUsernameAndPwOperationCompleted == null)) {
                this.getAuthorityByUsernameAndPwOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAuthorityByUsernameAndPwOperationCompleted);
            }
            this.InvokeAsync("getAuthorityByUsernameAndPw", new object[] {
                        in0,
                        in1}, this.getAuthorityByUsernameAndPwOperationCompleted, userState);
        }
        
        private void OngetAuthorityByUsernameAndPwOperationCompleted(object arg) {
            if ((this.getAuthorityByUsernameAndPwCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAuthorityByUsernameAndPwCompletedEvent(this, new getAuthorityByUsernameAndPwCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("UpdateUserpwReturn")]
        public int UpdateUserpw(string in0, string in1) {
            object[] results = this.Invoke("UpdateUserpw", new object[] {
                        in0,
                        in1});
            return ((int)(results[0]));
        }
        
        public void UpdateUserpwAsync(string in0, string in1) {
            this.UpdateUserpwAsync(in0, in1, null);
        }
        
        public void UpdateUserpwAsync(string in0, string in1, object userState) {
            if ((this.UpdateUserpwOperationCompleted == null)) {
                this.UpdateUserpwOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateUserpwOperationCompleted);
            }
            this.InvokeAsync("UpdateUserpw", new object[] {
                        in0,
                        in1}, this.UpdateUserpwOperationCompleted, userState);
        }
        
        private void OnUpdateUserpwOperationCompleted(object arg) {
            if ((this.UpdateUserpwCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateUserpwCompletedEvent(this, new UpdateUserpwCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findPersonInfosByUserIDReturn")]
        public PersonInformation findPersonInfosByUserID(string in0) {
            object[] results = this.Invoke("findPersonInfosByUserID", new object[] {
                        in0});
            return ((PersonInformation)(results[0]));
        }
        
        public void findPersonInfosByUserIDAsync(string in0) {
            this.findPersonInfosByUserIDAsync(in0, null);
        }
        
        public void findPersonInfosByUserIDAsync(string in0, object userState) {
            if ((this.findPersonInfosByUserIDOperationCompleted == null)) {
                this.findPersonInfosByUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindPersonInfosByUserIDOperationCompleted);
            }
            this.InvokeAsync("findPersonInfosByUserID", new object[] {
                        in0}, this.findPersonInfosByUserIDOperationCompleted, userState);
        }
        
        private void OnfindPersonInfosByUserIDOperationCompleted(object arg) {
            if ((this.findPersonInfosByUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findPersonInfosByUserIDCompletedEvent(this, new findPersonInfosByUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findUnitInfosByUserIDReturn")]
        public UnitInformation findUnitInfosByUserID(string in0) {
            object[] results = this.Invoke("findUnitInfosByUserID", new object[] {
                        in0});
            return ((UnitInformation)(results[0]));
        }
        
        public void findUnitInfosByUserIDAsync(string in0) {
            this.findUnitInfosByUserIDAsync(in0, null);
        }
        
        public void findUnitInfosByUserIDAsync(string in0, object userState) {
            if ((this.findUnitInfosByUserIDOperationCompleted == null)) {
                this.findUnitInfosByUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindUnitInfosByUserIDOperationCompleted);
            }
            this.InvokeAsync("findUnitInfosByUserID", new object[] {
                        in0}, this.findUnitInfosByUserIDOperationCompleted, userState);
        }
        
        private void OnfindUnitInfosByUserIDOperationCompleted(object arg) {
            if ((this.findUnitInfosByUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findUnitInfosByUserIDCompletedEvent(this, new findUnitInfosByUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findRoleInfoByRoleCodeReturn")]
        public RoleInformation findRoleInfoByRoleCode(string in0) {
            object[] results = this.Invoke("findRoleInfoByRoleCode", new object[] {
                        in0});
            return ((RoleInformation)(results[0]));
        }
        
        public void findRoleInfoByRoleCodeAsync(string in0) {
            this.findRoleInfoByRoleCodeAsync(in0, null);
        }
        
        public void findRoleInfoByRoleCodeAsync(string in0, object userState) {
            if ((this.findRoleInfoByRoleCodeOperationCompleted == null)) {
                this.findRoleInfoByRoleCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindRoleInfoByRoleCodeOperationCompleted);
            }
            this.InvokeAsync("findRoleInfoByRoleCode", new object[] {
                        in0}, this.findRoleInfoByRoleCodeOperationCompleted, userState);
        }
        
        private void OnfindRoleInfoByRoleCodeOperationCompleted(object arg) {
            if ((this.findRoleInfoByRoleCodeCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findRoleInfoByRoleCodeCompletedEvent(this, new findRoleInfoByRoleCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findRoleInfoByRoleIdReturn")]
        public RoleInformation findRoleInfoByRoleId(string in0) {
            object[] results = this.Invoke("findRoleInfoByRoleId", new object[] {
                        in0});
            return ((RoleInformation)(results[0]));
        }
        
        public void findRoleInfoByRoleIdAsync(string in0) {
            this.findRoleInfoByRoleIdAsync(in0, null);
        }
        
        public void findRoleInfoByRoleIdAsync(string in0, object userState) {
            if ((this.findRoleInfoByRoleIdOperationCompleted == null)) {
                this.findRoleInfoByRoleIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindRoleInfoByRoleIdOperationCompleted);
            }
            this.InvokeAsync("findRoleInfoByRoleId", new object[] {
                        in0}, this.findRoleInfoByRoleIdOperationCompleted, userState);
        }
        
        private void OnfindRoleInfoByRoleIdOperationCompleted(object arg) {
            if ((this.findRoleInfoByRoleIdCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findRoleInfoByRoleIdCompletedEvent(this, new findRoleInfoByRoleIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findRoleInfosByUserIDForStrTypeReturn")]
        public string findRoleInfosByUserIDForStrType(string in0) {
            object[] results = this.Invoke("findRoleInfosByUserIDForStrType", new object[] {
                        in0});
            return ((string)(results[0]));
        }
        
        public void findRoleInfosByUserIDForStrTypeAsync(string in0) {
            this.findRoleInfosByUserIDForStrTypeAsync(in0, null);
        }
        
        public void findRoleInfosByUserIDForStrTypeAsync(string in0, object userState) {
            if ((this.findRoleInfosByUserIDForStrTypeOperationCompleted == null)) {
                this.findRoleInfosByUserIDForStrTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindRoleInfosByUserIDForStrTypeOperationCompleted);
            }
            this.InvokeAsync("findRoleInfosByUserIDForStrType", new object[] {
                        in0}, this.findRoleInfosByUserIDForStrTypeOperationCompleted, userState);
        }
        
        private void OnfindRoleInfosByUserIDForStrTypeOperationCompleted(object arg) {
            if ((this.findRoleInfosByUserIDForStrTypeCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findRoleInfosByUserIDForStrTypeCompletedEvent(this, new findRoleInfosByUserIDForStrTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAuthorityByUserIDAndPwReturn")]
        public string getAuthorityByUserIDAndPw(string in0, string in1) {
            object[] results = this.Invoke("getAuthorityByUserIDAndPw", new object[] {
                        in0,
                        in1});
            return ((string)(results[0]));
        }
        
        public void getAuthorityByUserIDAndPwAsync(string in0, string in1) {
            this.getAuthorityByUserIDAndPwAsync(in0, in1, null);
        }
        
        public void getAuthorityByUserIDAndPwAsync(string in0, string in1, object userState) {
            if ((this.getAuthorityByUserIDAndPwOperationCompleted == null)) {
                this.getAuthorityByUserIDAndPwOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAuthorityByUserIDAndPwOperationCompleted);
            }
            this.InvokeAsync("getAuthorityByUserIDAndPw", new object[] {
                        in0,
                        in1}, this.getAuthorityByUserIDAndPwOperationCompleted, userState);
        }
        
        private void OngetAuthorityByUserIDAndPwOperationCompleted(object arg) {
            if ((this.getAuthorityByUserIDAndPwCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAuthorityByUserIDAndPwCompletedEvent(this, new getAuthorityByUserIDAndPwCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findPersonInfosByUserIDForDCReturn")]
        public PersonInformation findPersonInfosByUserIDForDC(string in0) {
            object[] results = this.Invoke("findPersonInfosByUserIDForDC", new object[] {
                        in0});
            return ((PersonInformation)(results[0]));
        }
        
        public void findPersonInfosByUserIDForDCAsync(string in0) {
            this.findPersonInfosByUserIDForDCAsync(in0, null);
        }
        
        public void findPersonInfosByUserIDForDCAsync(string in0, object userState) {
            if ((this.findPersonInfosByUserIDForDCOperationCompleted == null)) {
                this.findPersonInfosByUserIDForDCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindPersonInfosByUserIDForDCOperationCompleted);
            }
            this.InvokeAsync("findPersonInfosByUserIDForDC", new object[] {
                        in0}, this.findPersonInfosByUserIDForDCOperationCompleted, userState);
        }
        
        private void OnfindPersonInfosByUserIDForDCOperationCompleted(object arg) {
            if ((this.findPersonInfosByUserIDForDCCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findPersonInfosByUserIDForDCCompletedEvent(this, new findPersonInfosByUserIDForDCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findWholePersonInfosByUserIDForDCReturn")]
        public PersonInformation findWholePersonInfosByUserIDForDC(string in0) {
            object[] results = this.Invoke("findWholePersonInfosByUserIDForDC", new object[] {
                        in0});
            return ((PersonInformation)(results[0]));
        }
        
        public void findWholePersonInfosByUserIDForDCAsync(string in0) {
            this.findWholePersonInfosByUserIDForDCAsync(in0, null);
        }
        
        public void findWholePersonInfosByUserIDForDCAsync(string in0, object userState) {
            if ((this.findWholePersonInfosByUserIDForDCOperationCompleted == null)) {
                this.findWholePersonInfosByUserIDForDCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindWholePersonInfosByUserIDForDCOperationCompleted);
            }
            this.InvokeAsync("findWholePersonInfosByUserIDForDC", new object[] {
                        in0}, this.findWholePersonInfosByUserIDForDCOperationCompleted, userState);
        }
        
        private void OnfindWholePersonInfosByUserIDForDCOperationCompleted(object arg) {
            if ((this.findWholePersonInfosByUserIDForDCCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findWholePersonInfosByUserIDForDCCompletedEvent(this, new findWholePersonInfosByUserIDForDCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findUnitInfosByUserIDFroDCReturn")]
        public UnitInformation findUnitInfosByUserIDFroDC(string in0) {
            object[] results = this.Invoke("findUnitInfosByUserIDFroDC", new object[] {
                        in0});
            return ((UnitInformation)(results[0]));
        }
        
        public void findUnitInfosByUserIDFroDCAsync(string in0) {
            this.findUnitInfosByUserIDFroDCAsync(in0, null);
        }
        
        public void findUnitInfosByUserIDFroDCAsync(string in0, object userState) {
            if ((this.findUnitInfosByUserIDFroDCOperationCompleted == null)) {
                this.findUnitInfosByUserIDFroDCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindUnitInfosByUserIDFroDCOperationCompleted);
            }
            this.InvokeAsync("findUnitInfosByUserIDFroDC", new object[] {
                        in0}, this.findUnitInfosByUserIDFroDCOperationCompleted, userState);
        }
        
        private void OnfindUnitInfosByUserIDFroDCOperationCompleted(object arg) {
            if ((this.findUnitInfosByUserIDFroDCCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findUnitInfosByUserIDFroDCCompletedEvent(this, new findUnitInfosByUserIDFroDCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findUserInfosBySystemIDForDCReturn")]
        public Collection findUserInfosBySystemIDForDC(string in0) {
            object[] results = this.Invoke("findUserInfosBySystemIDForDC", new object[] {
                        in0});
            return ((Collection)(results[0]));
        }
        
        public void findUserInfosBySystemIDForDCAsync(string in0) {
            this.findUserInfosBySystemIDForDCAsync(in0, null);
        }
        
        public void findUserInfosBySystemIDForDCAsync(string in0, object userState) {
            if ((this.findUserInfosBySystemIDForDCOperationCompleted == null)) {
                this.findUserInfosBySystemIDForDCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindUserInfosBySystemIDForDCOperationCompleted);
            }
            this.InvokeAsync("findUserInfosBySystemIDForDC", new object[] {
                        in0}, this.findUserInfosBySystemIDForDCOperationCompleted, userState);
        }
        
        private void OnfindUserInfosBySystemIDForDCOperationCompleted(object arg) {
            if ((this.findUserInfosBySystemIDForDCCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findUserInfosBySystemIDForDCCompletedEvent(this, new findUserInfosBySystemIDForDCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findUserInfosByUserIDForDCReturn")]
        public UserInformation findUserInfosByUserIDForDC(string in0) {
            object[] results = this.Invoke("findUserInfosByUserIDForDC", new object[] {
                        in0});
            return ((UserInformation)(results[0]));
        }
        
        public void findUserInfosByUserIDForDCAsync(string in0) {
            this.findUserInfosByUserIDForDCAsync(in0, null);
        }
        
        public void findUserInfosByUserIDForDCAsync(string in0, object userState) {
            if ((this.findUserInfosByUserIDForDCOperationCompleted == null)) {
                this.findUserInfosByUserIDForDCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindUserInfosByUserIDForDCOperationCompleted);
            }
            this.InvokeAsync("findUserInfosByUserIDForDC", new object[] {
                        in0}, this.findUserInfosByUserIDForDCOperationCompleted, userState);
        }
        
        private void OnfindUserInfosByUserIDForDCOperationCompleted(object arg) {
            if ((this.findUserInfosByUserIDForDCCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findUserInfosByUserIDForDCCompletedEvent(this, new findUserInfosByUserIDForDCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findUserInfosByUserSIDForDCReturn")]
        public UserInformation findUserInfosByUserSIDForDC(string in0) {
            object[] results = this.Invoke("findUserInfosByUserSIDForDC", new object[] {
                        in0});
            return ((UserInformation)(results[0]));
        }
        
        public void findUserInfosByUserSIDForDCAsync(string in0) {
            this.findUserInfosByUserSIDForDCAsync(in0, null);
        }
        
        public void findUserInfosByUserSIDForDCAsync(string in0, object userState) {
            if ((this.findUserInfosByUserSIDForDCOperationCompleted == null)) {
                this.findUserInfosByUserSIDForDCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindUserInfosByUserSIDForDCOperationCompleted);
            }
            this.InvokeAsync("findUserInfosByUserSIDForDC", new object[] {
                        in0}, this.findUserInfosByUserSIDForDCOperationCompleted, userState);
        }
        
        private void OnfindUserInfosByUserSIDForDCOperationCompleted(object arg) {
            if ((this.findUserInfosByUserSIDForDCCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findUserInfosByUserSIDForDCCompletedEvent(this, new findUserInfosByUserSIDForDCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findWholeUserInfosByUserIDForDCReturn")]
        public UserInformation findWholeUserInfosByUserIDForDC(string in0) {
            object[] results = this.Invoke("findWholeUserInfosByUserIDForDC", new object[] {
                        in0});
            return ((UserInformation)(results[0]));
        }
        
        public void findWholeUserInfosByUserIDForDCAsync(string in0) {
            this.findWholeUserInfosByUserIDForDCAsync(in0, null);
        }
        
        public void findWholeUserInfosByUserIDForDCAsync(string in0, object userState) {
            if ((this.findWholeUserInfosByUserIDForDCOperationCompleted == null)) {
                this.findWholeUserInfosByUserIDForDCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindWholeUserInfosByUserIDForDCOperationCompleted);
            }
            this.InvokeAsync("findWholeUserInfosByUserIDForDC", new object[] {
                        in0}, this.findWholeUserInfosByUserIDForDCOperationCompleted, userState);
        }
        
        private void OnfindWholeUserInfosByUserIDForDCOperationCompleted(object arg) {
            if ((this.findWholeUserInfosByUserIDForDCCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findWholeUserInfosByUserIDForDCCompletedEvent(this, new findWholeUserInfosByUserIDForDCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAuthorityAndSystemIDByUsernameAndPwReturn")]
        public string getAuthorityAndSystemIDByUsernameAndPw(string in0, string in1) {
            object[] results = this.Invoke("getAuthorityAndSystemIDByUsernameAndPw", new object[] {
                        in0,
                        in1});
            return ((string)(results[0]));
        }
        
        public void getAuthorityAndSystemIDByUsernameAndPwAsync(string in0, string in1) {
            this.getAuthorityAndSystemIDByUsernameAndPwAsync(in0, in1, null);
        }
        
        public void getAuthorityAndSystemIDByUsernameAndPwAsync(string in0, string in1, object userState) {
            if ((this.getAuthorityAndSystemIDByUsernameAndPwOperationCompleted == null)) {
                this.getAuthorityAndSystemIDByUsernameAndPwOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAuthorityAndSystemIDByUsernameAndPwOperationCompleted);
            }
            this.InvokeAsync("getAuthorityAndSystemIDByUsernameAndPw", new object[] {
                        in0,
                        in1}, this.getAuthorityAndSystemIDByUsernameAndPwOperationCompleted, userState);
        }
        
        private void OngetAuthorityAndSystemIDByUsernameAndPwOperationCompleted(object arg) {
            if ((this.getAuthorityAndSystemIDByUsernameAndPwCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAuthorityAndSystemIDByUsernameAndPwCompletedEvent(this, new getAuthorityAndSystemIDByUsernameAndPwCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findSystemInfoBySystemCodeReturn")]
        public SystemInformation findSystemInfoBySystemCode(string in0) {
            object[] results = this.Invoke("findSystemInfoBySystemCode", new object[] {
                        in0});
            return ((SystemInformation)(results[0]));
        }
        
        public void findSystemInfoBySystemCodeAsync(string in0) {
            this.findSystemInfoBySystemCodeAsync(in0, null);
        }
        
        public void findSystemInfoBySystemCodeAsync(string in0, object userState) {
            if ((this.findSystemInfoBySystemCodeOperationCompleted == null)) {
                this.findSystemInfoBySystemCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindSystemInfoBySystemCodeOperationCompleted);
            }
            this.InvokeAsync("findSystemInfoBySystemCode", new object[] {
                        in0}, this.findSystemInfoBySystemCodeOperationCompleted, userState);
        }
        
        private void OnfindSystemInfoBySystemCodeOperationCompleted(object arg) {
            if ((this.findSystemInfoBySystemCodeCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findSystemInfoBySystemCodeCompletedEvent(this, new findSystemInfoBySystemCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findCustomContentInfosBySystemCodeAndUserTypeReturn")]
        public Collection findCustomContentInfosBySystemCodeAndUserType(string in0, string in1) {
            object[] results = this.Invoke("findCustomContentInfosBySystemCodeAndUserType", new object[] {
                        in0,
                        in1});
            return ((Collection)(results[0]));
        }
        
        public void findCustomContentInfosBySystemCodeAndUserTypeAsync(string in0, string in1) {
            this.findCustomContentInfosBySystemCodeAndUserTypeAsync(in0, in1, null);
        }
        
        public void findCustomContentInfosBySystemCodeAndUserTypeAsync(string in0, string in1, object userState) {
            if ((this.findCustomContentInfosBySystemCodeAndUserTypeOperationCompleted == null)) {
                this.findCustomContentInfosBySystemCodeAndUserTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindCustomContentInfosBySystemCodeAndUserTypeOperationCompleted);
            }
            this.InvokeAsync("findCustomContentInfosBySystemCodeAndUserType", new object[] {
                        in0,
                        in1}, this.findCustomContentInfosBySystemCodeAndUserTypeOperationCompleted, userState);
        }
        
        private void OnfindCustomContentInfosBySystemCodeAndUserTypeOperationCompleted(object arg) {
            if ((this.findCustomContentInfosBySystemCodeAndUserTypeCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findCustomContentInfosBySystemCodeAndUserTypeCompletedEvent(this, new findCustomContentInfosBySystemCodeAndUserTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findCredenceInfoByUserIDReturn")]
        public UserCredenceInformation findCredenceInfoByUserID(string in0) {
            object[] results = this.Invoke("findCredenceInfoByUserID", new object[] {
                        in0});
            return ((UserCredenceInformation)(results[0]));
        }
        
        public void findCredenceInfoByUserIDAsync(string in0) {
            this.findCredenceInfoByUserIDAsync(in0, null);
        }
        
        public void findCredenceInfoByUserIDAsync(string in0, object userState) {
            if ((this.findCredenceInfoByUserIDOperationCompleted == null)) {
                this.findCredenceInfoByUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindCredenceInfoByUserIDOperationCompleted);
            }
            this.InvokeAsync("findCredenceInfoByUserID", new object[] {
                        in0}, this.findCredenceInfoByUserIDOperationCompleted, userState);
        }
        
        private void OnfindCredenceInfoByUserIDOperationCompleted(object arg) {
            if ((this.findCredenceInfoByUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findCredenceInfoByUserIDCompletedEvent(this, new findCredenceInfoByUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findRoleInfosBySystemCodeAndUserIDReturn")]
        public Collection findRoleInfosBySystemCodeAndUserID(string in0, string in1) {
            object[] results = this.Invoke("findRoleInfosBySystemCodeAndUserID", new object[] {
                        in0,
                        in1});
            return ((Collection)(results[0]));
        }
        
        public void findRoleInfosBySystemCodeAndUserIDAsync(string in0, string in1) {
            this.findRoleInfosBySystemCodeAndUserIDAsync(in0, in1, null);
        }
        
        public void findRoleInfosBySystemCodeAndUserIDAsync(string in0, string in1, object userState) {
            if ((this.findRoleInfosBySystemCodeAndUserIDOperationCompleted == null)) {
                this.findRoleInfosBySystemCodeAndUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindRoleInfosBySystemCodeAndUserIDOperationCompleted);
            }
            this.InvokeAsync("findRoleInfosBySystemCodeAndUserID", new object[] {
                        in0,
                        in1}, this.findRoleInfosBySystemCodeAndUserIDOperationCompleted, userState);
        }
        
        private void OnfindRoleInfosBySystemCodeAndUserIDOperationCompleted(object arg) {
            if ((this.findRoleInfosBySystemCodeAndUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findRoleInfosBySystemCodeAndUserIDCompletedEvent(this, new findRoleInfosBySystemCodeAndUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findCustomContentInfoByCustomIDReturn")]
        public CustomContentInfo findCustomContentInfoByCustomID(string in0) {
            object[] results = this.Invoke("findCustomContentInfoByCustomID", new object[] {
                        in0});
            return ((CustomContentInfo)(results[0]));
        }
        
        public void findCustomContentInfoByCustomIDAsync(string in0) {
            this.findCustomContentInfoByCustomIDAsync(in0, null);
        }
        
        public void findCustomContentInfoByCustomIDAsync(string in0, object userState) {
            if ((this.findCustomContentInfoByCustomIDOperationCompleted == null)) {
                this.findCustomContentInfoByCustomIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindCustomContentInfoByCustomIDOperationCompleted);
            }
            this.InvokeAsync("findCustomContentInfoByCustomID", new object[] {
                        in0}, this.findCustomContentInfoByCustomIDOperationCompleted, userState);
        }
        
        private void OnfindCustomContentInfoByCustomIDOperationCompleted(object arg) {
            if ((this.findCustomContentInfoByCustomIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findCustomContentInfoByCustomIDCompletedEvent(this, new findCustomContentInfoByCustomIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findSystemInfosAccessedByUserIDReturn")]
        public Collection findSystemInfosAccessedByUserID(string in0) {
            object[] results = this.Invoke("findSystemInfosAccessedByUserID", new object[] {
                        in0});
            return ((Collection)(results[0]));
        }
        
        public void findSystemInfosAccessedByUserIDAsync(string in0) {
            this.findSystemInfosAccessedByUserIDAsync(in0, null);
        }
        
        public void findSystemInfosAccessedByUserIDAsync(string in0, object userState) {
            if ((this.findSystemInfosAccessedByUserIDOperationCompleted == null)) {
                this.findSystemInfosAccessedByUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindSystemInfosAccessedByUserIDOperationCompleted);
            }
            this.InvokeAsync("findSystemInfosAccessedByUserID", new object[] {
                        in0}, this.findSystemInfosAccessedByUserIDOperationCompleted, userState);
        }
        
        private void OnfindSystemInfosAccessedByUserIDOperationCompleted(object arg) {
            if ((this.findSystemInfosAccessedByUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findSystemInfosAccessedByUserIDCompletedEvent(this, new findSystemInfosAccessedByUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findAllSystemInfosReturn")]
        public Collection findAllSystemInfos() {
            object[] results = this.Invoke("findAllSystemInfos", new object[0]);
            return ((Collection)(results[0]));
        }
        
        public void findAllSystemInfosAsync() {
            this.findAllSystemInfosAsync(null);
        }
        
        public void findAllSystemInfosAsync(object userState) {
            if ((this.findAllSystemInfosOperationCompleted == null)) {
                this.findAllSystemInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindAllSystemInfosOperationCompleted);
            }
            this.InvokeAsync("findAllSystemInfos", new object[0], this.findAllSystemInfosOperationCompleted, userState);
        }
        
        private void OnfindAllSystemInfosOperationCompleted(object arg) {
            if ((this.findAllSystemInfosCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findAllSystemInfosCompletedEvent(this, new findAllSystemInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("UpdateUserpwByUserNameAndPwdReturn")]
        public int UpdateUserpwByUserNameAndPwd(string in0, string in1) {
            object[] results = this.Invoke("UpdateUserpwByUserNameAndPwd", new object[] {
                        in0,
                        in1});
            return ((int)(results[0]));
        }
        
        public void UpdateUserpwByUserNameAndPwdAsync(string in0, string in1) {
            this.UpdateUserpwByUserNameAndPwdAsync(in0, in1, null);
        }
        
        public void UpdateUserpwByUserNameAndPwdAsync(string in0, string in1, object userState) {
            if ((this.UpdateUserpwByUserNameAndPwdOperationCompleted == null)) {
                this.UpdateUserpwByUserNameAndPwdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateUserpwByUserNameAndPwdOperationCompleted);
            }
            this.InvokeAsync("UpdateUserpwByUserNameAndPwd", new object[] {
                        in0,
                        in1}, this.UpdateUserpwByUserNameAndPwdOperationCompleted, userState);
        }
        
        private void OnUpdateUserpwByUserNameAndPwdOperationCompleted(object arg) {
            if ((this.UpdateUserpwByUserNameAndPwdCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateUserpwByUserNameAndPwdCompletedEvent(this, new UpdateUserpwByUserNameAndPwdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("getLoginInformationByUserIDReturn")]
        public LoginInformation getLoginInformationByUserID(string in0) {
            object[] results = this.Invoke("getLoginInformationByUserID", new object[] {
                        in0});
            return ((LoginInformation)(results[0]));
        }
        
        public void getLoginInformationByUserIDAsync(string in0) {
            this.getLoginInformationByUserIDAsync(in0, null);
        }
        
        public void getLoginInformationByUserIDAsync(string in0, object userState) {
            if ((this.getLoginInformationByUserIDOperationCompleted == null)) {
                this.getLoginInformationByUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetLoginInformationByUserIDOperationCompleted);
            }
            this.InvokeAsync("getLoginInformationByUserID", new object[] {
                        in0}, this.getLoginInformationByUserIDOperationCompleted, userState);
        }
        
        private void OngetLoginInformationByUserIDOperationCompleted(object arg) {
            if ((this.getLoginInformationByUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getLoginInformationByUserIDCompletedEvent(this, new getLoginInformationByUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findSystemInfoBySystemIdReturn")]
        public SystemInformation findSystemInfoBySystemId(string in0) {
            object[] results = this.Invoke("findSystemInfoBySystemId", new object[] {
                        in0});
            return ((SystemInformation)(results[0]));
        }
        
        public void findSystemInfoBySystemIdAsync(string in0) {
            this.findSystemInfoBySystemIdAsync(in0, null);
        }
        
        public void findSystemInfoBySystemIdAsync(string in0, object userState) {
            if ((this.findSystemInfoBySystemIdOperationCompleted == null)) {
                this.findSystemInfoBySystemIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindSystemInfoBySystemIdOperationCompleted);
            }
            this.InvokeAsync("findSystemInfoBySystemId", new object[] {
                        in0}, this.findSystemInfoBySystemIdOperationCompleted, userState);
        }
        
        private void OnfindSystemInfoBySystemIdOperationCompleted(object arg) {
            if ((this.findSystemInfoBySystemIdCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findSystemInfoBySystemIdCompletedEvent(this, new findSystemInfoBySystemIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://192.168.1.176:7001/uumsinterface/services/User", ResponseNamespace="http://192.168.1.176:7001/uumsinterface/services/User")]
        [return: System.Xml.Serialization.SoapElementAttribute("findDepartsByUserIDReturn")]
        public Collection findDepartsByUserID(string in0) {
            object[] results = this.Invoke("findDepartsByUserID", new object[] {
                        in0});
            return ((Collection)(results[0]));
        }
        
        public void findDepartsByUserIDAsync(string in0) {
            this.findDepartsByUserIDAsync(in0, null);
        }
        
        public void findDepartsByUserIDAsync(string in0, object userState) {
            if ((this.findDepartsByUserIDOperationCompleted == null)) {
                this.findDepartsByUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfindDepartsByUserIDOperationCompleted);
            }
            this.InvokeAsync("findDepartsByUserID", new object[] {
                        in0}, this.findDepartsByUserIDOperationCompleted, userState);
        }
        
        private void OnfindDepartsByUserIDOperationCompleted(object arg) {
            if ((this.findDepartsByUserIDCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.findDepartsByUserIDCompletedEvent(this, new findDepartsByUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
