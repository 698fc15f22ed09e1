namespace SelroNo {
    using System;

    #region AuthenticationSoap
    /// <summary>
    /// Service contract for the authentication web service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SelroNo.AuthenticationSoap")]
    public interface AuthenticationSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Connect", ReplyAction="*")]
        ConnectResponse Connect(ConnectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Connect", ReplyAction="*")]
        System.Threading.Tasks.Task<ConnectResponse> ConnectAsync(ConnectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConnectAutoLogin", ReplyAction="*")]
        ConnectAutoLoginResponse ConnectAutoLogin(ConnectAutoLoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConnectAutoLogin", ReplyAction="*")]
        System.Threading.Tasks.Task<ConnectAutoLoginResponse> ConnectAutoLoginAsync(ConnectAutoLoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ValidGuid", ReplyAction="*")]
        ValidGuidResponse ValidGuid(ValidGuidRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ValidGuid", ReplyAction="*")]
        System.Threading.Tasks.Task<ValidGuidResponse> ValidGuidAsync(ValidGuidRequest request);
    }
    #endregion
}
