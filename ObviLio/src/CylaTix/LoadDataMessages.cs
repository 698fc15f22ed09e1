/*
 * Defines the request and response messages for each operation of the forms service. Every request
 * or response class is a message contract holding a single Body, and each body is a data contract
 * whose fields are the operation's parameters or its one result. Because IsWrapped=false adds no
 * wrapper, the body member's Name, such as GetForm or GetFormResponse, becomes the element that
 * encloses the parameters in the message body. Responses offer a constructor taking the body, but
 * requests have none, so a caller fills Body by assignment. Field names serve as XML element
 * names, so renaming one changes the message.
 */
#pragma warning disable 1591

namespace CylaTix {
    /// <summary>
    /// Request for a single form; Body has no default value and must be assigned before the message
    /// is sent.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetFormRequest {
        /// <summary>
        /// Name="GetForm" sets the element that encloses formId and langCode; since the message is
        /// unwrapped, this element is the only part of the body.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetForm", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetFormRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetFormRequestBody {
        /// <summary>
        /// Without EmitDefaultValue=false, formId is always written, so 0 goes out as a real value
        /// and cannot be told apart from an id that was never set.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long formId;
        /// <summary>
        /// A null langCode is left out of the message entirely rather than sent as an empty
        /// element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string langCode;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetFormResponse {
        /// <summary>
        /// The response body element is named GetFormResponse, and the result inside it is matched
        /// to GetFormResult by name when the reply is read.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFormResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetFormResponseBody Body;
        /// <summary>
        /// The parameterless constructor leaves Body null; the second lets a response be built
        /// around an existing body in one step.
        /// </summary>
        public GetFormResponse() { }
        public GetFormResponse(CylaTix.GetFormResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetFormResponseBody {
        /// <summary>
        /// The single form arrives here; when the reply has no GetFormResult element the field
        /// stays null, so check it before reading Questions.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public GALMEREXForm GetFormResult;
        public GetFormResponseBody() { }
        public GetFormResponseBody(GALMEREXForm GetFormResult) { this.GetFormResult = GetFormResult; }
    }

    /// <summary>
    /// Request for a form together with stored answers, keyed by a check id and a user id instead
    /// of a form id.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetFormWithDataRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFormWithData", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetFormWithDataRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetFormWithDataRequestBody {
        /// <summary>
        /// dailyCheckID and userID are always written, 0 included, in the order dailyCheckID,
        /// userID, langCode set by the Order values.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long dailyCheckID;
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public long userID;
        /// <summary>
        /// Only langCode can drop out of this request, and only when it is null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string langCode;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetFormWithDataResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFormWithDataResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetFormWithDataResponseBody Body;
        public GetFormWithDataResponse() { }
        public GetFormWithDataResponse(CylaTix.GetFormWithDataResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetFormWithDataResponseBody {
        /// <summary>
        /// Unlike GetForm, this result is a plain string rather than a GALMEREXForm, so any
        /// structure inside it must be parsed by the caller.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetFormWithDataResult;
        public GetFormWithDataResponseBody() { }
        /// <summary>
        /// The constructor only stores the string; a null argument leaves the field null, and a
        /// null field is omitted when the body is written.
        /// </summary>
        public GetFormWithDataResponseBody(string GetFormWithDataResult) { this.GetFormWithDataResult = GetFormWithDataResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAllFormsInformationRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAllFormsInformation", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetAllFormsInformationRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetAllFormsInformationRequestBody {
        /// <summary>
        /// siteId is a string while form ids elsewhere are long; a null siteId is omitted from the
        /// message.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string siteId;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string langCode;
        /// <summary>
        /// formId is nullable but required, so the element is always written: formId = null goes
        /// out as an element marked nil, and formId = 5 as the number 5.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public System.Nullable<long> formId;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAllFormsInformationResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAllFormsInformationResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetAllFormsInformationResponseBody Body;
        public GetAllFormsInformationResponse() { }
        /// <summary>
        /// Wraps an existing body; like the other responses, it leaves Body null when built without
        /// an argument.
        /// </summary>
        public GetAllFormsInformationResponse(CylaTix.GetAllFormsInformationResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetAllFormsInformationResponseBody {
        /// <summary>
        /// Returns the same GALMEREXForms container as GetForms and GetPreCheckForms, so one
        /// reading path can handle all three results.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public GALMEREXForms GetAllFormsInformationResult;
        public GetAllFormsInformationResponseBody() { }
        public GetAllFormsInformationResponseBody(GALMEREXForms GetAllFormsInformationResult) { this.GetAllFormsInformationResult = GetAllFormsInformationResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetFormsRequest {
        /// <summary>
        /// The body element is named GetForms, and its fields carry only a site and a language.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetForms", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetFormsRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetFormsRequestBody {
        /// <summary>
        /// siteId and langCode both drop out of the message when null, so a request with neither
        /// sends an empty GetForms element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string siteId;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string langCode;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetFormsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFormsResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetFormsResponseBody Body;
        public GetFormsResponse() { }
        public GetFormsResponse(CylaTix.GetFormsResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetFormsResponseBody {
        /// <summary>
        /// The result stays null when the element is absent, and its Forms array may be null too,
        /// so two null checks come before any loop.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public GALMEREXForms GetFormsResult;
        public GetFormsResponseBody() { }
        public GetFormsResponseBody(GALMEREXForms GetFormsResult) { this.GetFormsResult = GetFormsResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPreCheckFormsRequest {
        /// <summary>
        /// The body element is named GetPreCheckForms; its fields have the same names, types and
        /// order as the GetForms request.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPreCheckForms", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetPreCheckFormsRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetPreCheckFormsRequestBody {
        /// <summary>
        /// As in GetForms, a null siteId or langCode is simply absent from the request.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string siteId;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string langCode;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPreCheckFormsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPreCheckFormsResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetPreCheckFormsResponseBody Body;
        public GetPreCheckFormsResponse() { }
        public GetPreCheckFormsResponse(CylaTix.GetPreCheckFormsResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetPreCheckFormsResponseBody {
        /// <summary>
        /// A null result here means the reply held no GetPreCheckFormsResult element, not
        /// necessarily an error.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public GALMEREXForms GetPreCheckFormsResult;
        public GetPreCheckFormsResponseBody() { }
        public GetPreCheckFormsResponseBody(GALMEREXForms GetPreCheckFormsResult) { this.GetPreCheckFormsResult = GetPreCheckFormsResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitFormRequest {
        /// <summary>
        /// The body element is named SubmitForm and carries a whole form as text, not as a
        /// GALMEREXForm.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubmitForm", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.SubmitFormRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class SubmitFormRequestBody {
        /// <summary>
        /// formXML travels as element content, so the XML writer escapes its markup on the way out;
        /// escaping it beforehand would send it escaped twice.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string formXML;
        /// <summary>
        /// A null formType is omitted, so the message then carries the form text with no type
        /// element at all.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string formType;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitFormResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubmitFormResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.SubmitFormResponseBody Body;
        public SubmitFormResponse() { }
        public SubmitFormResponse(CylaTix.SubmitFormResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class SubmitFormResponseBody {
        /// <summary>
        /// SubmitFormResult is not marked required, so a reply without the element reads as 0, the
        /// same as a genuine 0 result.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int SubmitFormResult;
        public SubmitFormResponseBody() { }
        public SubmitFormResponseBody(int SubmitFormResult) { this.SubmitFormResult = SubmitFormResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitDebugReportRequest {
        /// <summary>
        /// The body element is named SubmitDebugReport; it repeats formXML and formType from
        /// SubmitForm and adds four more strings.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubmitDebugReport", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.SubmitDebugReportRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class SubmitDebugReportRequestBody {
        /// <summary>
        /// All six fields are optional strings written in the order formXML through appVersion; any
        /// field left null is absent from the message.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string formXML;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string formType;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string logonDetails;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string customer;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string deviceInfo;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string appVersion;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitDebugReportResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubmitDebugReportResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.SubmitDebugReportResponseBody Body;
        public SubmitDebugReportResponse() { }
        public SubmitDebugReportResponse(CylaTix.SubmitDebugReportResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class SubmitDebugReportResponseBody {
        /// <summary>
        /// A reply without this element reads as false, so a missing result and a false result look
        /// the same.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool SubmitDebugReportResult;
        public SubmitDebugReportResponseBody() { }
        public SubmitDebugReportResponseBody(bool SubmitDebugReportResult) { this.SubmitDebugReportResult = SubmitDebugReportResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLastVanImageRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLastVanImage", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetLastVanImageRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetLastVanImageRequestBody {
        /// <summary>
        /// reg is the only parameter; a null value leaves the GetLastVanImage element empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string reg;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLastVanImageResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLastVanImageResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetLastVanImageResponseBody Body;
        public GetLastVanImageResponse() { }
        public GetLastVanImageResponse(CylaTix.GetLastVanImageResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetLastVanImageResponseBody {
        /// <summary>
        /// The result is a string, and it is null when the reply omits the element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetLastVanImageResult;
        public GetLastVanImageResponseBody() { }
        public GetLastVanImageResponseBody(string GetLastVanImageResult) { this.GetLastVanImageResult = GetLastVanImageResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLastVanImageWithVanDefaultRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLastVanImageWithVanDefault", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetLastVanImageWithVanDefaultRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetLastVanImageWithVanDefaultRequestBody {
        /// <summary>
        /// reg is omitted when null, but the two fields after it are still written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string reg;
        /// <summary>
        /// getDefaultIfBlank and formId lack EmitDefaultValue=false, so false and 0 are always
        /// sent, in the order reg, getDefaultIfBlank, formId.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public bool getDefaultIfBlank;
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public long formId;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLastVanImageWithVanDefaultResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLastVanImageWithVanDefaultResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetLastVanImageWithVanDefaultResponseBody Body;
        public GetLastVanImageWithVanDefaultResponse() { }
        public GetLastVanImageWithVanDefaultResponse(CylaTix.GetLastVanImageWithVanDefaultResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetLastVanImageWithVanDefaultResponseBody {
        /// <summary>
        /// The result is a plain string and stays null when the reply lacks the element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetLastVanImageWithVanDefaultResult;
        public GetLastVanImageWithVanDefaultResponseBody() { }
        public GetLastVanImageWithVanDefaultResponseBody(string GetLastVanImageWithVanDefaultResult) { this.GetLastVanImageWithVanDefaultResult = GetLastVanImageWithVanDefaultResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetCompanySitesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompanySites", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetCompanySitesRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetCompanySitesRequestBody {
        /// <summary>
        /// userID is always written, so 0 is sent as a real value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long userID;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetCompanySitesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompanySitesResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetCompanySitesResponseBody Body;
        public GetCompanySitesResponse() { }
        public GetCompanySitesResponse(CylaTix.GetCompanySitesResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetCompanySitesResponseBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Company GetCompanySitesResult;
        public GetCompanySitesResponseBody() { }
        public GetCompanySitesResponseBody(Company GetCompanySitesResult) { this.GetCompanySitesResult = GetCompanySitesResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetFiveMostRecentChecksRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFiveMostRecentChecks", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetFiveMostRecentChecksRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetFiveMostRecentChecksRequestBody {
        /// <summary>
        /// assetReg and langCode drop out when null, while userID between them is always written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string assetReg;
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public long userID;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string langCode;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetFiveMostRecentChecksResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFiveMostRecentChecksResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetFiveMostRecentChecksResponseBody Body;
        public GetFiveMostRecentChecksResponse() { }
        public GetFiveMostRecentChecksResponse(CylaTix.GetFiveMostRecentChecksResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetFiveMostRecentChecksResponseBody {
        /// <summary>
        /// The result array stays null when the element is absent, so check it before taking its
        /// length.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PreviousJob[] GetFiveMostRecentChecksResult;
        public GetFiveMostRecentChecksResponseBody() { }
        public GetFiveMostRecentChecksResponseBody(PreviousJob[] GetFiveMostRecentChecksResult) { this.GetFiveMostRecentChecksResult = GetFiveMostRecentChecksResult; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetCompanyLogoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompanyLogo", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetCompanyLogoRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetCompanyLogoRequestBody {
        /// <summary>
        /// companyID is always sent, 0 included, since it lacks EmitDefaultValue=false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long companyID;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetCompanyLogoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompanyLogoResponse", Namespace="http://tempuri.org/", Order=0)]
        public CylaTix.GetCompanyLogoResponseBody Body;
        public GetCompanyLogoResponse() { }
        public GetCompanyLogoResponse(CylaTix.GetCompanyLogoResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GetCompanyLogoResponseBody {
        /// <summary>
        /// The logo bytes travel as base64 text in the XML and arrive as a byte array; when the
        /// element is absent the field is null rather than an empty array.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] GetCompanyLogoResult;
        public GetCompanyLogoResponseBody() { }
        public GetCompanyLogoResponseBody(byte[] GetCompanyLogoResult) { this.GetCompanyLogoResult = GetCompanyLogoResult; }
    }
}
#pragma warning restore 1591
