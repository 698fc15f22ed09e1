namespace ObviLio.Utilities
{
    /// <summary>
    /// Run-time settings, registered once in GlobalCache at start-up.
    /// </summary>
    public class AppConfig
    {
        public string SiteID { get; set; }
        /// <summary>
        /// Data web service (Data.asmx).
        /// </summary>
        public string ServerURL { get; set; }
        /// <summary>
        /// Authentication web service (Authentication.asmx).
        /// </summary>
        public string AuthServerURL { get; set; }
        /// <summary>
        /// PDF report page; "?id=&amp;username=&amp;pin=&amp;siteid=" is appended.
        /// </summary>
        public string ServerPDFURL { get; set; }
        public bool IsLocationAllowed { get; set; }
        /// <summary>
        /// "en-GB" or "es-ES", sent as the language code.
        /// </summary>
        public string Culture { get; set; }
    }
}
