// Stands in for the host of the GALMEREX web services: SOAP 1.2 endpoints and the PDF report page over HTTPS.
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using SoapCore;

namespace GalmerexServer;

public static class Server
{
    /// <summary>
    /// Path of the services, as in the default URLs of ObviLioSettings.
    /// </summary>
    public const string Root = "/GALMEREX.WebService/";

    /// <summary>
    /// Args: --seed FILE (default seed.json beside the program), --urls https://127.0.0.1:PORT (default port 5443).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        string dir = AppContext.BaseDirectory;
        var store = new Store(builder.Configuration["seed"] ?? Path.Combine(dir, "seed.json"));
        builder.Services.AddSingleton(store);
        builder.Services.AddSingleton<SelroNo.AuthenticationSoap, AuthenticationService>();
        builder.Services.AddSingleton<CylaTix.LoadDataSoap, DataService>();
        builder.Services.AddSoapCore();
        builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h =>
            h.ServerCertificate = X509Certificate2.CreateFromPemFile(Path.Combine(dir, "cert.pem"), Path.Combine(dir, "key.pem"))));
        if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("https://127.0.0.1:5443");
        var app = builder.Build();
        var soap12 = new SoapEncoderOptions { MessageVersion = MessageVersion.Soap12 };
        ((IEndpointRouteBuilder)app).UseSoapEndpoint<SelroNo.AuthenticationSoap>(Root + "Authentication.asmx", soap12, SoapSerializer.XmlSerializer);
        ((IEndpointRouteBuilder)app).UseSoapEndpoint<CylaTix.LoadDataSoap>(Root + "Data.asmx", soap12, SoapSerializer.XmlSerializer);
        app.MapGet(Root + "Report.aspx", (int id, string username, string pin, string siteid) =>
        {
            if (store.FindUser(username, pin, siteid) == null) return Results.Unauthorized();
            var report = store.Report(id);
            if (report == null || !string.Equals((string)report.Element("SiteID"), siteid, StringComparison.OrdinalIgnoreCase)) return Results.NotFound();
            return Results.File(Pdf.Render(Pdf.Lines(report, $"Report {id}")), "application/pdf", $"Report_{id}.pdf");
        });
        return app;
    }
}
