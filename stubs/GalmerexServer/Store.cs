// Stands in for the GALMEREX server's database: the seed (users, forms, pictures) and the reports submitted.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using CylaTix;
using SelroNo;

namespace GalmerexServer;

public class Store
{
    public record SeedUser(string Password, UserInformation User);
    public record SeedForm(string SiteID, bool DoubleSignature, string VehicleImage, GALMEREXForm Form);
    record Seed(string DefaultVehicleImage, List<SeedUser> Users, List<SeedForm> Forms);

    readonly Seed seed;
    readonly List<XElement> reports = new();
    /// <summary>
    /// Debug reports as sent: form XML, type, logon details, customer, device info, app version.
    /// </summary>
    public readonly List<string[]> DebugReports = new();

    public Store(string seedFile)
    {
        seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile),
            new JsonSerializerOptions(JsonSerializerOptions.Web) { ReadCommentHandling = JsonCommentHandling.Skip });
        foreach (var u in seed.Users)
            u.User.EncryptedPassword = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(u.Password)));
    }

    public UserInformation FindUser(string userName, string password, string siteID) =>
        seed.Users.FirstOrDefault(u => Same(u.User.UserName, userName) && Same(u.User.SiteID, siteID) && u.Password == password)?.User;

    public SeedForm Form(long id) => seed.Forms.FirstOrDefault(f => f.Form.Id == id);

    /// <summary>
    /// A site's forms, with their questions or without (the headers GetForms answers).
    /// </summary>
    public GALMEREXForm[] Forms(string siteID, long? formId, bool questions) => seed.Forms
        .Where(f => Same(f.SiteID, siteID) && (formId == null || f.Form.Id == formId))
        .Select(f => questions ? f.Form : new GALMEREXForm { Id = f.Form.Id, Name = f.Form.Name,
            RoadworthyDeclaration = f.Form.RoadworthyDeclaration, UnroadworthyDeclaration = f.Form.UnroadworthyDeclaration })
        .ToArray();

    /// <summary>
    /// The form's own vehicle picture (base64), else the seed's default one.
    /// </summary>
    public string DefaultPicture(long formId) => Form(formId)?.VehicleImage ?? seed.DefaultVehicleImage;

    /// <summary>
    /// Keeps a report's XML and answers its new id; 0 when it is not XML.
    /// </summary>
    public int Submit(string formXML)
    {
        XElement report;
        try { report = XDocument.Parse(formXML).Root; }
        catch (Exception) { return 0; }
        lock (reports)
        {
            reports.Add(report);
            return reports.Count;
        }
    }

    public XElement Report(long id)
    {
        lock (reports) return id > 0 && id <= reports.Count ? reports[(int)id - 1] : null;
    }

    public List<XElement> ReportsFor(string reg)
    {
        lock (reports) return reports.Where(r => Same((string)r.Element("Reg"), reg)).ToList();
    }

    /// <summary>
    /// The sketch of the vehicle item (Type 11) in the last report for this registration.
    /// </summary>
    public string LastVanImage(string reg) => ReportsFor(reg)
        .Select(r => r.Descendants("ReportItem").Where(i => (int?)i.Element("Type") == (int)ObviLio.Data.PreUseCheckUserFormItemTypeEnum.Vehicle)
            .Descendants("Photo").Select(p => p.Value).FirstOrDefault(p => p.Length > 0))
        .LastOrDefault(p => p != null);

    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
}
