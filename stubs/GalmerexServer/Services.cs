// Stands in for the GALMEREX authentication and data web services: their operations, worked out from the Store.
using CylaTix;
using SelroNo;

namespace GalmerexServer;

public class AuthenticationService(Store store) : AuthenticationSoap
{
    public ConnectResponse Connect(ConnectRequest request) =>
        new(new ConnectResponseBody(Answer(store.FindUser(request.Body.username, request.Body.password, request.Body.siteID))));
    public Task<ConnectResponse> ConnectAsync(ConnectRequest request) => Task.FromResult(Connect(request));
    // Operations the app never calls.
    public ConnectAutoLoginResponse ConnectAutoLogin(ConnectAutoLoginRequest request) => throw new NotSupportedException();
    public Task<ConnectAutoLoginResponse> ConnectAutoLoginAsync(ConnectAutoLoginRequest request) => throw new NotSupportedException();
    public ValidGuidResponse ValidGuid(ValidGuidRequest request) => throw new NotSupportedException();
    public Task<ValidGuidResponse> ValidGuidAsync(ValidGuidRequest request) => throw new NotSupportedException();

    static AuthenticationReturn Answer(UserInformation user) => new() { Authenticated = user != null, UserInformation = user };
}

public class DataService(Store store) : LoadDataSoap
{
    public GetAllFormsInformationResponse GetAllFormsInformation(GetAllFormsInformationRequest request) =>
        new(new GetAllFormsInformationResponseBody(new GALMEREXForms { Forms = store.Forms(request.Body.siteId, request.Body.formId, true) }));
    public Task<GetAllFormsInformationResponse> GetAllFormsInformationAsync(GetAllFormsInformationRequest request) => Task.FromResult(GetAllFormsInformation(request));

    public GetFormsResponse GetForms(GetFormsRequest request) =>
        new(new GetFormsResponseBody(new GALMEREXForms { Forms = store.Forms(request.Body.siteId, null, false) }));
    public Task<GetFormsResponse> GetFormsAsync(GetFormsRequest request) => Task.FromResult(GetForms(request));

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

    public GetLastVanImageWithVanDefaultResponse GetLastVanImageWithVanDefault(GetLastVanImageWithVanDefaultRequest request)
    {
        var b = request.Body;
        string image = store.LastVanImage(b.reg);
        return new(new GetLastVanImageWithVanDefaultResponseBody(image ?? (b.getDefaultIfBlank ? store.DefaultPicture(b.formId) : null)));
    }
    public Task<GetLastVanImageWithVanDefaultResponse> GetLastVanImageWithVanDefaultAsync(GetLastVanImageWithVanDefaultRequest request) => Task.FromResult(GetLastVanImageWithVanDefault(request));

    public bool DoubleSignatureRequired(long formID, long userID) => store.Form(formID)?.DoubleSignature == true;
    public Task<bool> DoubleSignatureRequiredAsync(long formID, long userID) => Task.FromResult(DoubleSignatureRequired(formID, userID));

    // Operations the app never calls.
    public GetFormResponse GetForm(GetFormRequest request) => throw new NotSupportedException();
    public Task<GetFormResponse> GetFormAsync(GetFormRequest request) => throw new NotSupportedException();
    public GetFormWithDataResponse GetFormWithData(GetFormWithDataRequest request) => throw new NotSupportedException();
    public Task<GetFormWithDataResponse> GetFormWithDataAsync(GetFormWithDataRequest request) => throw new NotSupportedException();
    public GetPreCheckFormsResponse GetPreCheckForms(GetPreCheckFormsRequest request) => throw new NotSupportedException();
    public Task<GetPreCheckFormsResponse> GetPreCheckFormsAsync(GetPreCheckFormsRequest request) => throw new NotSupportedException();
    public GetLastVanImageResponse GetLastVanImage(GetLastVanImageRequest request) => throw new NotSupportedException();
    public Task<GetLastVanImageResponse> GetLastVanImageAsync(GetLastVanImageRequest request) => throw new NotSupportedException();
    public GetCompanySitesResponse GetCompanySites(GetCompanySitesRequest request) => throw new NotSupportedException();
    public Task<GetCompanySitesResponse> GetCompanySitesAsync(GetCompanySitesRequest request) => throw new NotSupportedException();
    public bool NewCompaniesAdded(long companyID, int currentCount, DateTime lastUpdated) => throw new NotSupportedException();
    public Task<bool> NewCompaniesAddedAsync(long companyID, int currentCount, DateTime lastUpdated) => throw new NotSupportedException();
    public GetFiveMostRecentChecksResponse GetFiveMostRecentChecks(GetFiveMostRecentChecksRequest request) => throw new NotSupportedException();
    public Task<GetFiveMostRecentChecksResponse> GetFiveMostRecentChecksAsync(GetFiveMostRecentChecksRequest request) => throw new NotSupportedException();
    public GetCompanyLogoResponse GetCompanyLogo(GetCompanyLogoRequest request) => throw new NotSupportedException();
    public Task<GetCompanyLogoResponse> GetCompanyLogoAsync(GetCompanyLogoRequest request) => throw new NotSupportedException();
}
