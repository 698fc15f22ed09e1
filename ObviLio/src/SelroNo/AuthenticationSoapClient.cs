#pragma warning disable 1591

namespace SelroNo {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class AuthenticationSoapClient : System.ServiceModel.ClientBase<AuthenticationSoap>, AuthenticationSoap {
        
        public AuthenticationSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(AuthenticationSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            base.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConnectResponse AuthenticationSoap.Connect(ConnectRequest request) {
            return base.Channel.Connect(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ConnectResponse> AuthenticationSoap.ConnectAsync(ConnectRequest request) {
            return base.Channel.ConnectAsync(request);
        }
        
        public System.Threading.Tasks.Task<ConnectResponse> ConnectAsync(string username, string password, string siteID, bool mobile) {
            ConnectRequest inValue = new ConnectRequest();
            inValue.Body = new ConnectRequestBody(username, password, siteID, mobile);
            return ((AuthenticationSoap)(this)).ConnectAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConnectAutoLoginResponse AuthenticationSoap.ConnectAutoLogin(ConnectAutoLoginRequest request) {
            return base.Channel.ConnectAutoLogin(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ConnectAutoLoginResponse> AuthenticationSoap.ConnectAutoLoginAsync(ConnectAutoLoginRequest request) {
            return base.Channel.ConnectAutoLoginAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValidGuidResponse AuthenticationSoap.ValidGuid(ValidGuidRequest request) {
            return base.Channel.ValidGuid(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValidGuidResponse> AuthenticationSoap.ValidGuidAsync(ValidGuidRequest request) {
            return base.Channel.ValidGuidAsync(request);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.AuthenticationSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.AuthenticationSoap12)) {
                System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
                System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
                textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None);
                result.Elements.Add(textBindingElement);
                System.ServiceModel.Channels.HttpsTransportBindingElement httpsBindingElement = new System.ServiceModel.Channels.HttpsTransportBindingElement();
                httpsBindingElement.AllowCookies = true;
                httpsBindingElement.MaxBufferSize = int.MaxValue;
                httpsBindingElement.MaxReceivedMessageSize = 2147483647;
                result.Elements.Add(httpsBindingElement);
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        public enum EndpointConfiguration {
            
            AuthenticationSoap,
            
            AuthenticationSoap12,
        }
    }
}
#pragma warning restore 1591
