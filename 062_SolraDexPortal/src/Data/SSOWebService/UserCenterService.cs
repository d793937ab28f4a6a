// The portal's web reference to the SSO user centre (its URL setting is in Properties/Settings.Designer.cs):
// the generated client (wsdl.exe form) with the two operations DataSource calls.
// Binding as in the complete copy in 023 (SolraDex.SystemManage.Data.SSOWebService); GetLocationURL in the
// three-argument form the callers use, as in the 025/040 copies.
namespace SolraDex.Portal.Data.SSOWebService {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserCenterServiceSoap", Namespace="http://203.0.113.10:106/SSOService.asmx")]
    public class UserCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public UserCenterService() {
            this.Url = global::SolraDex.Portal.Data.Properties.Settings.Default.SolraDex_Portal_Data_SSOWebService_UserCenterService;
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetSSO_UserNodeInfo", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSSO_UserNodeInfo(string UserID) {
            object[] results = this.Invoke("GetSSO_UserNodeInfo", new object[] {
                        UserID});
            return ((System.Data.DataSet)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://203.0.113.10:106/SSOService.asmx/GetLocationURL", RequestNamespace="http://203.0.113.10:106/SSOService.asmx", ResponseNamespace="http://203.0.113.10:106/SSOService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLocationURL(string UserID, string NodeID, string locationid) {
            object[] results = this.Invoke("GetLocationURL", new object[] {
                        UserID,
                        NodeID,
                        locationid});
            return ((string)(results[0]));
        }
    }
}
