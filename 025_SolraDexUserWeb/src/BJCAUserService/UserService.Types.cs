// Parts of the generated UserService proxy (wsdl.exe, SOAP rpc/encoded) that the file lacks: the
// data types its operations return (without fields: only getAuthorityByUsernameAndPw, which returns a
// string, is called) and the completion delegates and event data.
namespace SolraDex.User.Web.BJCAUserService {
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class Collection { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class CustomContentInfo { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class DepartmentInformation { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class LoginInformation { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class PersonInformation { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class RoleInformation { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class SystemInformation { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class UnitInformation { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class UserCredenceInformation { }
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://192.168.1.176:7001/uumsinterface/services/User")]
    public partial class UserInformation { }

    public delegate void UpdateUserpwCompletedEventHandler(object sender, UpdateUserpwCompletedEventArgs e);
    public delegate void UpdateUserpwByUserNameAndPwdCompletedEventHandler(object sender, UpdateUserpwByUserNameAndPwdCompletedEventArgs e);
    public delegate void findAllSystemInfosCompletedEventHandler(object sender, findAllSystemInfosCompletedEventArgs e);
    public delegate void findCredenceInfoByUserIDCompletedEventHandler(object sender, findCredenceInfoByUserIDCompletedEventArgs e);
    public delegate void findCustomContentInfoByCustomIDCompletedEventHandler(object sender, findCustomContentInfoByCustomIDCompletedEventArgs e);
    public delegate void findCustomContentInfosBySystemCodeAndUserTypeCompletedEventHandler(object sender, findCustomContentInfosBySystemCodeAndUserTypeCompletedEventArgs e);
    public delegate void findDepartByDepartIDCompletedEventHandler(object sender, findDepartByDepartIDCompletedEventArgs e);
    public delegate void findDepartsByUserIDCompletedEventHandler(object sender, findDepartsByUserIDCompletedEventArgs e);
    public delegate void findPersonInfosByUserIDCompletedEventHandler(object sender, findPersonInfosByUserIDCompletedEventArgs e);
    public delegate void findPersonInfosByUserIDForDCCompletedEventHandler(object sender, findPersonInfosByUserIDForDCCompletedEventArgs e);
    public delegate void findRoleInfoByRoleCodeCompletedEventHandler(object sender, findRoleInfoByRoleCodeCompletedEventArgs e);
    public delegate void findRoleInfoByRoleIdCompletedEventHandler(object sender, findRoleInfoByRoleIdCompletedEventArgs e);
    public delegate void findRoleInfosBySystemCodeAndUserIDCompletedEventHandler(object sender, findRoleInfosBySystemCodeAndUserIDCompletedEventArgs e);
    public delegate void findRoleInfosBySystemIDCompletedEventHandler(object sender, findRoleInfosBySystemIDCompletedEventArgs e);
    public delegate void findRoleInfosByUserIDCompletedEventHandler(object sender, findRoleInfosByUserIDCompletedEventArgs e);
    public delegate void findRoleInfosByUserIDForStrTypeCompletedEventHandler(object sender, findRoleInfosByUserIDForStrTypeCompletedEventArgs e);
    public delegate void findSystemInfoBySystemCodeCompletedEventHandler(object sender, findSystemInfoBySystemCodeCompletedEventArgs e);
    public delegate void findSystemInfoBySystemIdCompletedEventHandler(object sender, findSystemInfoBySystemIdCompletedEventArgs e);
    public delegate void findSystemInfosAccessedByUserIDCompletedEventHandler(object sender, findSystemInfosAccessedByUserIDCompletedEventArgs e);
    public delegate void findUnitInfosByUserIDCompletedEventHandler(object sender, findUnitInfosByUserIDCompletedEventArgs e);
    public delegate void findUnitInfosByUserIDFroDCCompletedEventHandler(object sender, findUnitInfosByUserIDFroDCCompletedEventArgs e);
    public delegate void findUserInfosBySystemIDCompletedEventHandler(object sender, findUserInfosBySystemIDCompletedEventArgs e);
    public delegate void findUserInfosBySystemIDForDCCompletedEventHandler(object sender, findUserInfosBySystemIDForDCCompletedEventArgs e);
    public delegate void findUserInfosByUserIDCompletedEventHandler(object sender, findUserInfosByUserIDCompletedEventArgs e);
    public delegate void findUserInfosByUserIDForDCCompletedEventHandler(object sender, findUserInfosByUserIDForDCCompletedEventArgs e);
    public delegate void findUserInfosByUserSIDForDCCompletedEventHandler(object sender, findUserInfosByUserSIDForDCCompletedEventArgs e);
    public delegate void findWholePersonInfosByUserIDForDCCompletedEventHandler(object sender, findWholePersonInfosByUserIDForDCCompletedEventArgs e);
    public delegate void findWholeUserInfosByUserIDForDCCompletedEventHandler(object sender, findWholeUserInfosByUserIDForDCCompletedEventArgs e);
    public delegate void getAuthorityAndSystemIDByUsernameAndPwCompletedEventHandler(object sender, getAuthorityAndSystemIDByUsernameAndPwCompletedEventArgs e);
    public delegate void getAuthorityByUserIDAndPwCompletedEventHandler(object sender, getAuthorityByUserIDAndPwCompletedEventArgs e);
    public delegate void getAuthorityByUsernameAndPwCompletedEventHandler(object sender, getAuthorityByUsernameAndPwCompletedEventArgs e);
    public delegate void getLoginInformationByUserIDCompletedEventHandler(object sender, getLoginInformationByUserIDCompletedEventArgs e);

    public partial class UpdateUserpwCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal UpdateUserpwCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public int Result { get { this.RaiseExceptionIfNecessary(); return ((int)(this.results[0])); } }
    }

    public partial class UpdateUserpwByUserNameAndPwdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal UpdateUserpwByUserNameAndPwdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public int Result { get { this.RaiseExceptionIfNecessary(); return ((int)(this.results[0])); } }
    }

    public partial class findAllSystemInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findAllSystemInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findCredenceInfoByUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findCredenceInfoByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UserCredenceInformation Result { get { this.RaiseExceptionIfNecessary(); return ((UserCredenceInformation)(this.results[0])); } }
    }

    public partial class findCustomContentInfoByCustomIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findCustomContentInfoByCustomIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomContentInfo Result { get { this.RaiseExceptionIfNecessary(); return ((CustomContentInfo)(this.results[0])); } }
    }

    public partial class findCustomContentInfosBySystemCodeAndUserTypeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findCustomContentInfosBySystemCodeAndUserTypeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findDepartByDepartIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findDepartByDepartIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public DepartmentInformation Result { get { this.RaiseExceptionIfNecessary(); return ((DepartmentInformation)(this.results[0])); } }
    }

    public partial class findDepartsByUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findDepartsByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findPersonInfosByUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findPersonInfosByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public PersonInformation Result { get { this.RaiseExceptionIfNecessary(); return ((PersonInformation)(this.results[0])); } }
    }

    public partial class findPersonInfosByUserIDForDCCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findPersonInfosByUserIDForDCCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public PersonInformation Result { get { this.RaiseExceptionIfNecessary(); return ((PersonInformation)(this.results[0])); } }
    }

    public partial class findRoleInfoByRoleCodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findRoleInfoByRoleCodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public RoleInformation Result { get { this.RaiseExceptionIfNecessary(); return ((RoleInformation)(this.results[0])); } }
    }

    public partial class findRoleInfoByRoleIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findRoleInfoByRoleIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public RoleInformation Result { get { this.RaiseExceptionIfNecessary(); return ((RoleInformation)(this.results[0])); } }
    }

    public partial class findRoleInfosBySystemCodeAndUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findRoleInfosBySystemCodeAndUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findRoleInfosBySystemIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findRoleInfosBySystemIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findRoleInfosByUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findRoleInfosByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findRoleInfosByUserIDForStrTypeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findRoleInfosByUserIDForStrTypeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class findSystemInfoBySystemCodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findSystemInfoBySystemCodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SystemInformation Result { get { this.RaiseExceptionIfNecessary(); return ((SystemInformation)(this.results[0])); } }
    }

    public partial class findSystemInfoBySystemIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findSystemInfoBySystemIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SystemInformation Result { get { this.RaiseExceptionIfNecessary(); return ((SystemInformation)(this.results[0])); } }
    }

    public partial class findSystemInfosAccessedByUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findSystemInfosAccessedByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findUnitInfosByUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findUnitInfosByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UnitInformation Result { get { this.RaiseExceptionIfNecessary(); return ((UnitInformation)(this.results[0])); } }
    }

    public partial class findUnitInfosByUserIDFroDCCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findUnitInfosByUserIDFroDCCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UnitInformation Result { get { this.RaiseExceptionIfNecessary(); return ((UnitInformation)(this.results[0])); } }
    }

    public partial class findUserInfosBySystemIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findUserInfosBySystemIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findUserInfosBySystemIDForDCCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findUserInfosBySystemIDForDCCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Collection Result { get { this.RaiseExceptionIfNecessary(); return ((Collection)(this.results[0])); } }
    }

    public partial class findUserInfosByUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findUserInfosByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UserInformation Result { get { this.RaiseExceptionIfNecessary(); return ((UserInformation)(this.results[0])); } }
    }

    public partial class findUserInfosByUserIDForDCCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findUserInfosByUserIDForDCCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UserInformation Result { get { this.RaiseExceptionIfNecessary(); return ((UserInformation)(this.results[0])); } }
    }

    public partial class findUserInfosByUserSIDForDCCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findUserInfosByUserSIDForDCCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UserInformation Result { get { this.RaiseExceptionIfNecessary(); return ((UserInformation)(this.results[0])); } }
    }

    public partial class findWholePersonInfosByUserIDForDCCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findWholePersonInfosByUserIDForDCCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public PersonInformation Result { get { this.RaiseExceptionIfNecessary(); return ((PersonInformation)(this.results[0])); } }
    }

    public partial class findWholeUserInfosByUserIDForDCCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal findWholeUserInfosByUserIDForDCCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UserInformation Result { get { this.RaiseExceptionIfNecessary(); return ((UserInformation)(this.results[0])); } }
    }

    public partial class getAuthorityAndSystemIDByUsernameAndPwCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal getAuthorityAndSystemIDByUsernameAndPwCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class getAuthorityByUserIDAndPwCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal getAuthorityByUserIDAndPwCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class getAuthorityByUsernameAndPwCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal getAuthorityByUsernameAndPwCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class getLoginInformationByUserIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal getLoginInformationByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public LoginInformation Result { get { this.RaiseExceptionIfNecessary(); return ((LoginInformation)(this.results[0])); } }
    }
}
