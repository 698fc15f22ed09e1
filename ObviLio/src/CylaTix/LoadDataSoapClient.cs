#pragma warning disable 1591

namespace CylaTix {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class LoadDataSoapClient : System.ServiceModel.ClientBase<LoadDataSoap>, LoadDataSoap {
        
        public LoadDataSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(LoadDataSoapClient.GetBindingForEndpoint(endpointConfiguration), LoadDataSoapClient.GetEndpointAddress(endpointConfiguration)) {
            base.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public LoadDataSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(LoadDataSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            base.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public LoadDataSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(LoadDataSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            base.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public LoadDataSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetFormResponse LoadDataSoap.GetForm(GetFormRequest request) {
            return base.Channel.GetForm(request);
        }
        
        public GALMEREXForm GetForm(long formId, string langCode) {
            GetFormRequest inValue = new GetFormRequest();
            inValue.Body = new GetFormRequestBody();
            inValue.Body.formId = formId;
            inValue.Body.langCode = langCode;
            GetFormResponse retVal = ((LoadDataSoap)(this)).GetForm(inValue);
            return retVal.Body.GetFormResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetFormResponse> LoadDataSoap.GetFormAsync(GetFormRequest request) {
            return base.Channel.GetFormAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetFormResponse> GetFormAsync(long formId, string langCode) {
            GetFormRequest inValue = new GetFormRequest();
            inValue.Body = new GetFormRequestBody();
            inValue.Body.formId = formId;
            inValue.Body.langCode = langCode;
            return ((LoadDataSoap)(this)).GetFormAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetFormWithDataResponse LoadDataSoap.GetFormWithData(GetFormWithDataRequest request) {
            return base.Channel.GetFormWithData(request);
        }
        
        public string GetFormWithData(long dailyCheckID, long userID, string langCode) {
            GetFormWithDataRequest inValue = new GetFormWithDataRequest();
            inValue.Body = new GetFormWithDataRequestBody();
            inValue.Body.dailyCheckID = dailyCheckID;
            inValue.Body.userID = userID;
            inValue.Body.langCode = langCode;
            GetFormWithDataResponse retVal = ((LoadDataSoap)(this)).GetFormWithData(inValue);
            return retVal.Body.GetFormWithDataResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetFormWithDataResponse> LoadDataSoap.GetFormWithDataAsync(GetFormWithDataRequest request) {
            return base.Channel.GetFormWithDataAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetFormWithDataResponse> GetFormWithDataAsync(long dailyCheckID, long userID, string langCode) {
            GetFormWithDataRequest inValue = new GetFormWithDataRequest();
            inValue.Body = new GetFormWithDataRequestBody();
            inValue.Body.dailyCheckID = dailyCheckID;
            inValue.Body.userID = userID;
            inValue.Body.langCode = langCode;
            return ((LoadDataSoap)(this)).GetFormWithDataAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAllFormsInformationResponse LoadDataSoap.GetAllFormsInformation(GetAllFormsInformationRequest request) {
            return base.Channel.GetAllFormsInformation(request);
        }
        
        public GALMEREXForms GetAllFormsInformation(string siteId, string langCode, System.Nullable<long> formId) {
            GetAllFormsInformationRequest inValue = new GetAllFormsInformationRequest();
            inValue.Body = new GetAllFormsInformationRequestBody();
            inValue.Body.siteId = siteId;
            inValue.Body.langCode = langCode;
            inValue.Body.formId = formId;
            GetAllFormsInformationResponse retVal = ((LoadDataSoap)(this)).GetAllFormsInformation(inValue);
            return retVal.Body.GetAllFormsInformationResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetAllFormsInformationResponse> LoadDataSoap.GetAllFormsInformationAsync(GetAllFormsInformationRequest request) {
            return base.Channel.GetAllFormsInformationAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetAllFormsInformationResponse> GetAllFormsInformationAsync(string siteId, string langCode, System.Nullable<long> formId) {
            GetAllFormsInformationRequest inValue = new GetAllFormsInformationRequest();
            inValue.Body = new GetAllFormsInformationRequestBody();
            inValue.Body.siteId = siteId;
            inValue.Body.langCode = langCode;
            inValue.Body.formId = formId;
            return ((LoadDataSoap)(this)).GetAllFormsInformationAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetFormsResponse LoadDataSoap.GetForms(GetFormsRequest request) {
            return base.Channel.GetForms(request);
        }
        
        public GALMEREXForms GetForms(string siteId, string langCode) {
            GetFormsRequest inValue = new GetFormsRequest();
            inValue.Body = new GetFormsRequestBody();
            inValue.Body.siteId = siteId;
            inValue.Body.langCode = langCode;
            GetFormsResponse retVal = ((LoadDataSoap)(this)).GetForms(inValue);
            return retVal.Body.GetFormsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetFormsResponse> LoadDataSoap.GetFormsAsync(GetFormsRequest request) {
            return base.Channel.GetFormsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetFormsResponse> GetFormsAsync(string siteId, string langCode) {
            GetFormsRequest inValue = new GetFormsRequest();
            inValue.Body = new GetFormsRequestBody();
            inValue.Body.siteId = siteId;
            inValue.Body.langCode = langCode;
            return ((LoadDataSoap)(this)).GetFormsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetPreCheckFormsResponse LoadDataSoap.GetPreCheckForms(GetPreCheckFormsRequest request) {
            return base.Channel.GetPreCheckForms(request);
        }
        
        public GALMEREXForms GetPreCheckForms(string siteId, string langCode) {
            GetPreCheckFormsRequest inValue = new GetPreCheckFormsRequest();
            inValue.Body = new GetPreCheckFormsRequestBody();
            inValue.Body.siteId = siteId;
            inValue.Body.langCode = langCode;
            GetPreCheckFormsResponse retVal = ((LoadDataSoap)(this)).GetPreCheckForms(inValue);
            return retVal.Body.GetPreCheckFormsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetPreCheckFormsResponse> LoadDataSoap.GetPreCheckFormsAsync(GetPreCheckFormsRequest request) {
            return base.Channel.GetPreCheckFormsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetPreCheckFormsResponse> GetPreCheckFormsAsync(string siteId, string langCode) {
            GetPreCheckFormsRequest inValue = new GetPreCheckFormsRequest();
            inValue.Body = new GetPreCheckFormsRequestBody();
            inValue.Body.siteId = siteId;
            inValue.Body.langCode = langCode;
            return ((LoadDataSoap)(this)).GetPreCheckFormsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitFormResponse LoadDataSoap.SubmitForm(SubmitFormRequest request) {
            return base.Channel.SubmitForm(request);
        }
        
        public int SubmitForm(string formXML, string formType) {
            SubmitFormRequest inValue = new SubmitFormRequest();
            inValue.Body = new SubmitFormRequestBody();
            inValue.Body.formXML = formXML;
            inValue.Body.formType = formType;
            SubmitFormResponse retVal = ((LoadDataSoap)(this)).SubmitForm(inValue);
            return retVal.Body.SubmitFormResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SubmitFormResponse> LoadDataSoap.SubmitFormAsync(SubmitFormRequest request) {
            return base.Channel.SubmitFormAsync(request);
        }
        
        public System.Threading.Tasks.Task<SubmitFormResponse> SubmitFormAsync(string formXML, string formType) {
            SubmitFormRequest inValue = new SubmitFormRequest();
            inValue.Body = new SubmitFormRequestBody();
            inValue.Body.formXML = formXML;
            inValue.Body.formType = formType;
            return ((LoadDataSoap)(this)).SubmitFormAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitDebugReportResponse LoadDataSoap.SubmitDebugReport(SubmitDebugReportRequest request) {
            return base.Channel.SubmitDebugReport(request);
        }
        
        public bool SubmitDebugReport(string formXML, string formType, string logonDetails, string customer, string deviceInfo, string appVersion) {
            SubmitDebugReportRequest inValue = new SubmitDebugReportRequest();
            inValue.Body = new SubmitDebugReportRequestBody();
            inValue.Body.formXML = formXML;
            inValue.Body.formType = formType;
            inValue.Body.logonDetails = logonDetails;
            inValue.Body.customer = customer;
            inValue.Body.deviceInfo = deviceInfo;
            inValue.Body.appVersion = appVersion;
            SubmitDebugReportResponse retVal = ((LoadDataSoap)(this)).SubmitDebugReport(inValue);
            return retVal.Body.SubmitDebugReportResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SubmitDebugReportResponse> LoadDataSoap.SubmitDebugReportAsync(SubmitDebugReportRequest request) {
            return base.Channel.SubmitDebugReportAsync(request);
        }
        
        public System.Threading.Tasks.Task<SubmitDebugReportResponse> SubmitDebugReportAsync(string formXML, string formType, string logonDetails, string customer, string deviceInfo, string appVersion) {
            SubmitDebugReportRequest inValue = new SubmitDebugReportRequest();
            inValue.Body = new SubmitDebugReportRequestBody();
            inValue.Body.formXML = formXML;
            inValue.Body.formType = formType;
            inValue.Body.logonDetails = logonDetails;
            inValue.Body.customer = customer;
            inValue.Body.deviceInfo = deviceInfo;
            inValue.Body.appVersion = appVersion;
            return ((LoadDataSoap)(this)).SubmitDebugReportAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLastVanImageResponse LoadDataSoap.GetLastVanImage(GetLastVanImageRequest request) {
            return base.Channel.GetLastVanImage(request);
        }
        
        public string GetLastVanImage(string reg) {
            GetLastVanImageRequest inValue = new GetLastVanImageRequest();
            inValue.Body = new GetLastVanImageRequestBody();
            inValue.Body.reg = reg;
            GetLastVanImageResponse retVal = ((LoadDataSoap)(this)).GetLastVanImage(inValue);
            return retVal.Body.GetLastVanImageResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetLastVanImageResponse> LoadDataSoap.GetLastVanImageAsync(GetLastVanImageRequest request) {
            return base.Channel.GetLastVanImageAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetLastVanImageResponse> GetLastVanImageAsync(string reg) {
            GetLastVanImageRequest inValue = new GetLastVanImageRequest();
            inValue.Body = new GetLastVanImageRequestBody();
            inValue.Body.reg = reg;
            return ((LoadDataSoap)(this)).GetLastVanImageAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLastVanImageWithVanDefaultResponse LoadDataSoap.GetLastVanImageWithVanDefault(GetLastVanImageWithVanDefaultRequest request) {
            return base.Channel.GetLastVanImageWithVanDefault(request);
        }
        
        public string GetLastVanImageWithVanDefault(string reg, bool getDefaultIfBlank, long formId) {
            GetLastVanImageWithVanDefaultRequest inValue = new GetLastVanImageWithVanDefaultRequest();
            inValue.Body = new GetLastVanImageWithVanDefaultRequestBody();
            inValue.Body.reg = reg;
            inValue.Body.getDefaultIfBlank = getDefaultIfBlank;
            inValue.Body.formId = formId;
            GetLastVanImageWithVanDefaultResponse retVal = ((LoadDataSoap)(this)).GetLastVanImageWithVanDefault(inValue);
            return retVal.Body.GetLastVanImageWithVanDefaultResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetLastVanImageWithVanDefaultResponse> LoadDataSoap.GetLastVanImageWithVanDefaultAsync(GetLastVanImageWithVanDefaultRequest request) {
            return base.Channel.GetLastVanImageWithVanDefaultAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetLastVanImageWithVanDefaultResponse> GetLastVanImageWithVanDefaultAsync(string reg, bool getDefaultIfBlank, long formId) {
            GetLastVanImageWithVanDefaultRequest inValue = new GetLastVanImageWithVanDefaultRequest();
            inValue.Body = new GetLastVanImageWithVanDefaultRequestBody();
            inValue.Body.reg = reg;
            inValue.Body.getDefaultIfBlank = getDefaultIfBlank;
            inValue.Body.formId = formId;
            return ((LoadDataSoap)(this)).GetLastVanImageWithVanDefaultAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCompanySitesResponse LoadDataSoap.GetCompanySites(GetCompanySitesRequest request) {
            return base.Channel.GetCompanySites(request);
        }
        
        public Company GetCompanySites(long userID) {
            GetCompanySitesRequest inValue = new GetCompanySitesRequest();
            inValue.Body = new GetCompanySitesRequestBody();
            inValue.Body.userID = userID;
            GetCompanySitesResponse retVal = ((LoadDataSoap)(this)).GetCompanySites(inValue);
            return retVal.Body.GetCompanySitesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetCompanySitesResponse> LoadDataSoap.GetCompanySitesAsync(GetCompanySitesRequest request) {
            return base.Channel.GetCompanySitesAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetCompanySitesResponse> GetCompanySitesAsync(long userID) {
            GetCompanySitesRequest inValue = new GetCompanySitesRequest();
            inValue.Body = new GetCompanySitesRequestBody();
            inValue.Body.userID = userID;
            return ((LoadDataSoap)(this)).GetCompanySitesAsync(inValue);
        }
        
        public bool NewCompaniesAdded(long companyID, int currentCount, System.DateTime lastUpdated) {
            return base.Channel.NewCompaniesAdded(companyID, currentCount, lastUpdated);
        }
        
        public System.Threading.Tasks.Task<bool> NewCompaniesAddedAsync(long companyID, int currentCount, System.DateTime lastUpdated) {
            return base.Channel.NewCompaniesAddedAsync(companyID, currentCount, lastUpdated);
        }
        
        public bool DoubleSignatureRequired(long formID, long userID) {
            return base.Channel.DoubleSignatureRequired(formID, userID);
        }
        
        public System.Threading.Tasks.Task<bool> DoubleSignatureRequiredAsync(long formID, long userID) {
            return base.Channel.DoubleSignatureRequiredAsync(formID, userID);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetFiveMostRecentChecksResponse LoadDataSoap.GetFiveMostRecentChecks(GetFiveMostRecentChecksRequest request) {
            return base.Channel.GetFiveMostRecentChecks(request);
        }
        
        public PreviousJob[] GetFiveMostRecentChecks(string assetReg, long userID, string langCode) {
            GetFiveMostRecentChecksRequest inValue = new GetFiveMostRecentChecksRequest();
            inValue.Body = new GetFiveMostRecentChecksRequestBody();
            inValue.Body.assetReg = assetReg;
            inValue.Body.userID = userID;
            inValue.Body.langCode = langCode;
            GetFiveMostRecentChecksResponse retVal = ((LoadDataSoap)(this)).GetFiveMostRecentChecks(inValue);
            return retVal.Body.GetFiveMostRecentChecksResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetFiveMostRecentChecksResponse> LoadDataSoap.GetFiveMostRecentChecksAsync(GetFiveMostRecentChecksRequest request) {
            return base.Channel.GetFiveMostRecentChecksAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetFiveMostRecentChecksResponse> GetFiveMostRecentChecksAsync(string assetReg, long userID, string langCode) {
            GetFiveMostRecentChecksRequest inValue = new GetFiveMostRecentChecksRequest();
            inValue.Body = new GetFiveMostRecentChecksRequestBody();
            inValue.Body.assetReg = assetReg;
            inValue.Body.userID = userID;
            inValue.Body.langCode = langCode;
            return ((LoadDataSoap)(this)).GetFiveMostRecentChecksAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCompanyLogoResponse LoadDataSoap.GetCompanyLogo(GetCompanyLogoRequest request) {
            return base.Channel.GetCompanyLogo(request);
        }
        
        public byte[] GetCompanyLogo(long companyID) {
            GetCompanyLogoRequest inValue = new GetCompanyLogoRequest();
            inValue.Body = new GetCompanyLogoRequestBody();
            inValue.Body.companyID = companyID;
            GetCompanyLogoResponse retVal = ((LoadDataSoap)(this)).GetCompanyLogo(inValue);
            return retVal.Body.GetCompanyLogoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetCompanyLogoResponse> LoadDataSoap.GetCompanyLogoAsync(GetCompanyLogoRequest request) {
            return base.Channel.GetCompanyLogoAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetCompanyLogoResponse> GetCompanyLogoAsync(long companyID) {
            GetCompanyLogoRequest inValue = new GetCompanyLogoRequest();
            inValue.Body = new GetCompanyLogoRequestBody();
            inValue.Body.companyID = companyID;
            return ((LoadDataSoap)(this)).GetCompanyLogoAsync(inValue);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.LoadDataSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.LoadDataSoap12)) {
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
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.LoadDataSoap)) {
                return new System.ServiceModel.EndpointAddress("https://dev.vehiclechecks.example/GALMEREX.WebService/Data.asmx");
            }
            if ((endpointConfiguration == EndpointConfiguration.LoadDataSoap12)) {
                return new System.ServiceModel.EndpointAddress("https://dev.vehiclechecks.example/GALMEREX.WebService/Data.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        public enum EndpointConfiguration {
            
            LoadDataSoap,
            
            LoadDataSoap12,
        }
    }
}
#pragma warning restore 1591
