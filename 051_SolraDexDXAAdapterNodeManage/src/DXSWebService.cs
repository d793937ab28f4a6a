// DXSWebService.DXSService: the SOAP client proxy (a web reference) for the central node's DXS service,
// as its caller SengMsgToDXS uses it: Url is set from z_localnode.serverurl, DealNodeMsg(msgText, ref
// error) is a SOAP call through the framework's SoapHttpClientProtocol. The service itself runs outside
// this program.
using System.Web.Services;
using System.Web.Services.Protocols;

namespace SolraDex.DXA.Adapter.NodeManage.DXSWebService
{
    [WebServiceBinding(Name = "DXSServiceSoap", Namespace = "http://tempuri.org/")]
    public class DXSService : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://tempuri.org/DealNodeMsg", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public bool DealNodeMsg(string msgText, ref string error)
        {
            object[] results = Invoke("DealNodeMsg", new object[] { msgText, error });
            error = (string)results[1];
            return (bool)results[0];
        }
    }
}
