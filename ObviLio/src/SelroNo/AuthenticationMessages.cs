#pragma warning disable 1591

namespace SelroNo {
    /// <summary>
    /// The debugger steps over these members rather than into them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConnectRequestBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string username;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string password;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string siteID;
        /// <summary>
        /// Without EmitDefaultValue=false the flag is always written, false included.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public bool mobile;
        public ConnectRequestBody() { }
        /// <summary>
        /// Takes the fields in their element order.
        /// </summary>
        public ConnectRequestBody(string username, string password, string siteID, bool mobile) { this.username = username; this.password = password; this.siteID = siteID; this.mobile = mobile; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConnectResponse {
        /// <summary>
        /// Body is read from the ConnectResponse element rather than from the field name.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConnectResponse", Namespace="http://tempuri.org/", Order=0)]
        public SelroNo.ConnectResponseBody Body;
        public ConnectResponse() { }
        public ConnectResponse(SelroNo.ConnectResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConnectResponseBody {
        /// <summary>
        /// A missing ConnectResult element leaves the field null, so callers must check it before
        /// reading Authenticated.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public AuthenticationReturn ConnectResult;
        public ConnectResponseBody() { }
        public ConnectResponseBody(AuthenticationReturn ConnectResult) { this.ConnectResult = ConnectResult; }
    }

    /// <summary>
    /// The request carries only an auto-login id, not the username, password and site sent by
    /// Connect.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConnectAutoLoginRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConnectAutoLogin", Namespace="http://tempuri.org/", Order=0)]
        public SelroNo.ConnectAutoLoginRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConnectAutoLoginRequestBody {
        /// <summary>
        /// A null id is left out of the message entirely.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string autoLoginID;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConnectAutoLoginResponse {
        /// <summary>
        /// Same pattern as ConnectResponse, with the body taken from the ConnectAutoLoginResponse
        /// element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConnectAutoLoginResponse", Namespace="http://tempuri.org/", Order=0)]
        public SelroNo.ConnectAutoLoginResponseBody Body;
        public ConnectAutoLoginResponse() { }
        public ConnectAutoLoginResponse(SelroNo.ConnectAutoLoginResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConnectAutoLoginResponseBody {
        /// <summary>
        /// Carries the same AuthenticationReturn type as Connect's result.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public AuthenticationReturn ConnectAutoLoginResult;
        public ConnectAutoLoginResponseBody() { }
        public ConnectAutoLoginResponseBody(AuthenticationReturn ConnectAutoLoginResult) { this.ConnectAutoLoginResult = ConnectAutoLoginResult; }
    }

    /// <summary>
    /// Asks the server whether a guid string is valid; the answer is the bool in
    /// ValidGuidResponseBody.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ValidGuidRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ValidGuid", Namespace="http://tempuri.org/", Order=0)]
        public SelroNo.ValidGuidRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ValidGuidRequestBody {
        /// <summary>
        /// A null guid is omitted rather than sent empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string guid;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ValidGuidResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ValidGuidResponse", Namespace="http://tempuri.org/", Order=0)]
        public SelroNo.ValidGuidResponseBody Body;
        public ValidGuidResponse() { }
        public ValidGuidResponse(SelroNo.ValidGuidResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ValidGuidResponseBody {
        /// <summary>
        /// Always written, so false is sent explicitly, and on reading a missing element gives
        /// false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool ValidGuidResult;
        public ValidGuidResponseBody() { }
        public ValidGuidResponseBody(bool ValidGuidResult) { this.ValidGuidResult = ValidGuidResult; }
    }
}
#pragma warning restore 1591
