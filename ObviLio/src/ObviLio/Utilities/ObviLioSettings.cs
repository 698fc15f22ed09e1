using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Services;
using ObviLio.Operational_Data;

namespace ObviLio.Utilities
{
    /// <summary>
    /// Defaults and state shared by the screens; the app's settings class derives from it.
    /// </summary>
    public class ObviLioSettings
    {
        /// <summary>
        /// Name of the shared-preferences file.
        /// </summary>
        public const string APP_NAME = "GALMEREX";
        const string SERVER = "https://dev.vehiclechecks.example/GALMEREX.WebService/";
        public const string SERVER_DATA_URL = SERVER + "Data.asmx";
        public const string SERVER_AUTH_URL = SERVER + "Authentication.asmx";
        public const string SERVER_PDF_URL = SERVER + "Report.aspx";
        public static readonly bool IsLocationAllowed = true;
        /// <summary>
        /// Set when the user turned the location prompt down.
        /// </summary>
        public static bool IsLocationCancelled { get; set; }
        /// <summary>
        /// Synced checks kept on the device per user.
        /// </summary>
        public const int MAX_RECORDS = 5;
        /// <summary>
        /// The Units names in enum order, so a spinner position is the unit's value.
        /// </summary>
        public static string[] odoMeterUnits = Enum.GetNames(typeof(Units));

        /// <summary>
        /// The form picked in the search results.
        /// </summary>
        public static PreUseCheckUserForm PreUseCheckUserForm { get; set; }
        /// <summary>
        /// The last search results.
        /// </summary>
        public static List<PreUseCheckUserForm> PreUseCheckUserForms { get; set; }

        /// <summary>
        /// Drops the picked form and the one in GlobalCache, so the next flow starts afresh.
        /// </summary>
        public static void DisposePreUseCheckUserForm()
        {
            PreUseCheckUserForm = null;
            GlobalCache.ClearCache<PreUseCheckUserForm>();
        }

        public static void DisposePreUseCheckUserForms()
        {
            PreUseCheckUserForms = null;
        }

        /// <summary>
        /// The stored user, or null.
        /// </summary>
        public static Task<AppUser> GetAppUserAsync(string username, string password, string siteId)
        {
            return ServiceContainer.Resolve<ILoginService>().GetAppUserAsync(username, password, siteId);
        }
    }
}
