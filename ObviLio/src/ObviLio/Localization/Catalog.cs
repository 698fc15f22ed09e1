using System.Collections.Generic;
using ObviLio.Cache;
using ObviLio.Utilities;

namespace ObviLio.Localization
{
    /// <summary>
    /// Texts of the core, in the culture of AppConfig (en-GB unless es-ES).
    /// </summary>
    public static class Catalog
    {
        static readonly Dictionary<string, string> en = new Dictionary<string, string>
        {
            ["check_not_synced"] = "This check has not been sent to the server yet, so there is no report.",
        };
        static readonly Dictionary<string, string> es = new Dictionary<string, string>
        {
            ["check_not_synced"] = "Esta comprobación aún no se ha enviado al servidor, así que no hay informe.",
        };

        /// <summary>
        /// The text for key, or the key itself when there is none.
        /// </summary>
        public static string GetString(string key)
        {
            var texts = GlobalCache.Resolve<AppConfig>().Culture == "es-ES" ? es : en;
            return texts.TryGetValue(key, out string text) ? text : key;
        }
    }
}
