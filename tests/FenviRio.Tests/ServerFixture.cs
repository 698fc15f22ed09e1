using System.Runtime.InteropServices;
using GalmerexServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace FenviRio.Tests;

/// <summary>
/// The stand-in web services, hosted in this process on a free port of 127.0.0.1.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    readonly WebApplication app;
    public string Root { get; }
    public Store Store => app.Services.GetRequiredService<Store>();

    public ServerFixture()
    {
        string dir = AppContext.BaseDirectory;
        // The clients trust the stand-in's certificate as a device would trust its server: OpenSSL reads
        // SSL_CERT_FILE from the native environment when .NET first loads the root store.
        setenv("SSL_CERT_FILE", Path.Combine(dir, "cert.pem"), 1);
        app = Server.Build(new[] { "--urls", "https://127.0.0.1:0", "--seed", Path.Combine(dir, "seed.json"), "--Logging:LogLevel:Default", "Warning" });
        app.StartAsync().GetAwaiter().GetResult();
        Root = app.Urls.First() + Server.Root;
    }

    public void Dispose() => app.StopAsync().GetAwaiter().GetResult();
}
