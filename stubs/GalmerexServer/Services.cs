// Stands in for the GALMEREX authentication and data web services: their operations, worked out from the Store.
using CylaTix;
using SelroNo;

namespace GalmerexServer;

public class AuthenticationService(Store store) : AuthenticationSoap
{
    public ConnectResponse Connect(ConnectRequest request) =>
        new(new ConnectResponseBody(Answer(store.FindUser(request.Body.username, request.Body.password, request.Body.siteID))));
    public Task<ConnectResponse> ConnectAsync(ConnectRequest request) => Task.FromResult(Connect(request));
    public ConnectAutoLoginResponse ConnectAutoLogin(ConnectAutoLoginRequest request) =>
        new(new ConnectAutoLoginResponseBody(Answer(store.FindUser(request.Body.autoLoginID))));
    public Task<ConnectAutoLoginResponse> ConnectAutoLoginAsync(ConnectAutoLoginRequest request) => Task.FromResult(ConnectAutoLogin(request));
    public ValidGuidResponse ValidGuid(ValidGuidRequest request) => new(new ValidGuidResponseBody(store.FindUser(request.Body.guid) != null));
    public Task<ValidGuidResponse> ValidGuidAsync(ValidGuidRequest request) => Task.FromResult(ValidGuid(request));

    static AuthenticationReturn Answer(UserInformation user) => new() { Authenticated = user != null, UserInformation = user };
}

public class DataService(Store store) : LoadDataSoap
{
    public GetFormResponse GetForm(GetFormRequest request) => new(new GetFormResponseBody(store.Form(request.Body.formId)?.Form));
    public Task<GetFormResponse> GetFormAsync(GetFormRequest request) => Task.FromResult(GetForm(request));

    /// <summary>
    /// The XML of a submitted report.
    /// </summary>
    public GetFormWithDataResponse GetFormWithData(GetFormWithDataRequest request) =>
        new(new GetFormWithDataResponseBody(store.Report(request.Body.dailyCheckID)?.ToString()));
    public Task<GetFormWithDataResponse> GetFormWithDataAsync(GetFormWithDataRequest request) => Task.FromResult(GetFormWithData(request));

    public GetAllFormsInformationResponse GetAllFormsInformation(GetAllFormsInformationRequest request) =>
        new(new GetAllFormsInformationResponseBody(new GALMEREXForms { Forms = store.Forms(request.Body.siteId, request.Body.formId, true) }));
    public Task<GetAllFormsInformationResponse> GetAllFormsInformationAsync(GetAllFormsInformationRequest request) => Task.FromResult(GetAllFormsInformation(request));

    public GetFormsResponse GetForms(GetFormsRequest request) =>
        new(new GetFormsResponseBody(new GALMEREXForms { Forms = store.Forms(request.Body.siteId, null, false) }));
    public Task<GetFormsResponse> GetFormsAsync(GetFormsRequest request) => Task.FromResult(GetForms(request));

    /// <summary>
    /// Every form of the stand-in is a pre-use check.
    /// </summary>
    public GetPreCheckFormsResponse GetPreCheckForms(GetPreCheckFormsRequest request) =>
        new(new GetPreCheckFormsResponseBody(new GALMEREXForms { Forms = store.Forms(request.Body.siteId, null, false) }));
    public Task<GetPreCheckFormsResponse> GetPreCheckFormsAsync(GetPreCheckFormsRequest request) => Task.FromResult(GetPreCheckForms(request));

    public SubmitFormResponse SubmitForm(SubmitFormRequest request)
    {
        int id = store.Submit(request.Body.formXML);
        Console.WriteLine($"SubmitForm {request.Body.formType}: {(id > 0 ? "report " + id : "unreadable XML")}");
        return new(new SubmitFormResponseBody(id));
    }
    public Task<SubmitFormResponse> SubmitFormAsync(SubmitFormRequest request) => Task.FromResult(SubmitForm(request));

    public SubmitDebugReportResponse SubmitDebugReport(SubmitDebugReportRequest request)
    {
        var b = request.Body;
        lock (store.DebugReports) store.DebugReports.Add(new[] { b.formXML, b.formType, b.logonDetails, b.customer, b.deviceInfo, b.appVersion });
        Console.WriteLine($"SubmitDebugReport {b.logonDetails} / {b.customer} / {b.appVersion}");
        return new(new SubmitDebugReportResponseBody(true));
    }
    public Task<SubmitDebugReportResponse> SubmitDebugReportAsync(SubmitDebugReportRequest request) => Task.FromResult(SubmitDebugReport(request));

    public GetLastVanImageResponse GetLastVanImage(GetLastVanImageRequest request) => new(new GetLastVanImageResponseBody(store.LastVanImage(request.Body.reg)));
    public Task<GetLastVanImageResponse> GetLastVanImageAsync(GetLastVanImageRequest request) => Task.FromResult(GetLastVanImage(request));

    public GetLastVanImageWithVanDefaultResponse GetLastVanImageWithVanDefault(GetLastVanImageWithVanDefaultRequest request)
    {
        var b = request.Body;
        string image = store.LastVanImage(b.reg);
        return new(new GetLastVanImageWithVanDefaultResponseBody(image ?? (b.getDefaultIfBlank ? store.DefaultPicture(b.formId) : null)));
    }
    public Task<GetLastVanImageWithVanDefaultResponse> GetLastVanImageWithVanDefaultAsync(GetLastVanImageWithVanDefaultRequest request) => Task.FromResult(GetLastVanImageWithVanDefault(request));

    /// <summary>
    /// The stand-in has one company holding every site.
    /// </summary>
    public GetCompanySitesResponse GetCompanySites(GetCompanySitesRequest request) => new(new GetCompanySitesResponseBody(new Company()));
    public Task<GetCompanySitesResponse> GetCompanySitesAsync(GetCompanySitesRequest request) => Task.FromResult(GetCompanySites(request));

    public bool NewCompaniesAdded(long companyID, int currentCount, DateTime lastUpdated) => currentCount < 1;
    public Task<bool> NewCompaniesAddedAsync(long companyID, int currentCount, DateTime lastUpdated) => Task.FromResult(NewCompaniesAdded(companyID, currentCount, lastUpdated));

    public bool DoubleSignatureRequired(long formID, long userID) => store.Form(formID)?.DoubleSignature == true;
    public Task<bool> DoubleSignatureRequiredAsync(long formID, long userID) => Task.FromResult(DoubleSignatureRequired(formID, userID));

    public GetFiveMostRecentChecksResponse GetFiveMostRecentChecks(GetFiveMostRecentChecksRequest request) =>
        new(new GetFiveMostRecentChecksResponseBody(store.ReportsFor(request.Body.assetReg).TakeLast(5).Select(r => new PreviousJob()).ToArray()));
    public Task<GetFiveMostRecentChecksResponse> GetFiveMostRecentChecksAsync(GetFiveMostRecentChecksRequest request) => Task.FromResult(GetFiveMostRecentChecks(request));

    /// <summary>
    /// The seed holds no logo.
    /// </summary>
    public GetCompanyLogoResponse GetCompanyLogo(GetCompanyLogoRequest request) => new(new GetCompanyLogoResponseBody(null));
    public Task<GetCompanyLogoResponse> GetCompanyLogoAsync(GetCompanyLogoRequest request) => Task.FromResult(GetCompanyLogo(request));
}
