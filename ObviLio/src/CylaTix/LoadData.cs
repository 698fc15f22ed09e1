namespace CylaTix {
    using System;
    using System.Runtime.Serialization;

    #region ChildQuestionAction
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ChildQuestionAction", Namespace="http://tempuri.org/")]
    public enum ChildQuestionAction : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllowNotApplicable = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllowNotApplicableWithFail = 2,
    }
    #endregion
    
    #region LoadDataSoap
    /// <summary>
    /// Service contract for the data web service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CylaTix.LoadDataSoap")]
    public interface LoadDataSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetForm", ReplyAction="*")]
        GetFormResponse GetForm(GetFormRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetForm", ReplyAction="*")]
        System.Threading.Tasks.Task<GetFormResponse> GetFormAsync(GetFormRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetFormWithData", ReplyAction="*")]
        GetFormWithDataResponse GetFormWithData(GetFormWithDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetFormWithData", ReplyAction="*")]
        System.Threading.Tasks.Task<GetFormWithDataResponse> GetFormWithDataAsync(GetFormWithDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetAllFormsInformation", ReplyAction="*")]
        GetAllFormsInformationResponse GetAllFormsInformation(GetAllFormsInformationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetAllFormsInformation", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAllFormsInformationResponse> GetAllFormsInformationAsync(GetAllFormsInformationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetForms", ReplyAction="*")]
        GetFormsResponse GetForms(GetFormsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetForms", ReplyAction="*")]
        System.Threading.Tasks.Task<GetFormsResponse> GetFormsAsync(GetFormsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetPreCheckForms", ReplyAction="*")]
        GetPreCheckFormsResponse GetPreCheckForms(GetPreCheckFormsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetPreCheckForms", ReplyAction="*")]
        System.Threading.Tasks.Task<GetPreCheckFormsResponse> GetPreCheckFormsAsync(GetPreCheckFormsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SubmitForm", ReplyAction="*")]
        SubmitFormResponse SubmitForm(SubmitFormRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SubmitForm", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitFormResponse> SubmitFormAsync(SubmitFormRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SubmitDebugReport", ReplyAction="*")]
        SubmitDebugReportResponse SubmitDebugReport(SubmitDebugReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SubmitDebugReport", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitDebugReportResponse> SubmitDebugReportAsync(SubmitDebugReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLastVanImage", ReplyAction="*")]
        GetLastVanImageResponse GetLastVanImage(GetLastVanImageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLastVanImage", ReplyAction="*")]
        System.Threading.Tasks.Task<GetLastVanImageResponse> GetLastVanImageAsync(GetLastVanImageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLastVanImageWithVanDefault", ReplyAction="*")]
        GetLastVanImageWithVanDefaultResponse GetLastVanImageWithVanDefault(GetLastVanImageWithVanDefaultRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLastVanImageWithVanDefault", ReplyAction="*")]
        System.Threading.Tasks.Task<GetLastVanImageWithVanDefaultResponse> GetLastVanImageWithVanDefaultAsync(GetLastVanImageWithVanDefaultRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetCompanySites", ReplyAction="*")]
        GetCompanySitesResponse GetCompanySites(GetCompanySitesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetCompanySites", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCompanySitesResponse> GetCompanySitesAsync(GetCompanySitesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/NewCompaniesAdded", ReplyAction="*")]
        bool NewCompaniesAdded(long companyID, int currentCount, System.DateTime lastUpdated);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/NewCompaniesAdded", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> NewCompaniesAddedAsync(long companyID, int currentCount, System.DateTime lastUpdated);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DoubleSignatureRequired", ReplyAction="*")]
        bool DoubleSignatureRequired(long formID, long userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DoubleSignatureRequired", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> DoubleSignatureRequiredAsync(long formID, long userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetFiveMostRecentChecks", ReplyAction="*")]
        GetFiveMostRecentChecksResponse GetFiveMostRecentChecks(GetFiveMostRecentChecksRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetFiveMostRecentChecks", ReplyAction="*")]
        System.Threading.Tasks.Task<GetFiveMostRecentChecksResponse> GetFiveMostRecentChecksAsync(GetFiveMostRecentChecksRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetCompanyLogo", ReplyAction="*")]
        GetCompanyLogoResponse GetCompanyLogo(GetCompanyLogoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetCompanyLogo", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCompanyLogoResponse> GetCompanyLogoAsync(GetCompanyLogoRequest request);
    }
    #endregion
}
