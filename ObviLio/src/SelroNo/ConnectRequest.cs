#pragma warning disable 1591

namespace SelroNo {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConnectRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Connect", Namespace="http://tempuri.org/", Order=0)]
        public SelroNo.ConnectRequestBody Body;
        
        public ConnectRequest() {
        }
        
        public ConnectRequest(SelroNo.ConnectRequestBody Body) {
            this.Body = Body;
        }
    }
}
#pragma warning restore 1591
