/*
 * Holds the three login fields, raises IsValidChanged only when an edit flips whether all are
 * filled, and measures time since the last reset against a 30-minute limit.
 */
using System;

namespace ObviLio.ViewModels
{
    /// <summary>
    /// Credentials typed on the login screen, shared by every screen, and the inactivity clock.
    /// </summary>
    public class LoginViewModel
    {
        static readonly TimeSpan InactiveLimit = TimeSpan.FromMinutes(30);
        string username, password, siteID;
        DateTime lastActive = DateTime.Now;

        public event EventHandler IsValidChanged;

        public string Username { get => username; set => Set(ref username, value); }
        public string Password { get => password; set => Set(ref password, value); }
        public string SiteID { get => siteID; set => Set(ref siteID, value); }

        /// <summary>
        /// All three fields filled in.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(password) && !string.IsNullOrWhiteSpace(siteID);

        /// <summary>
        /// The clock starts at construction, so a never-reset instance goes inactive 30 minutes
        /// after creation.
        /// </summary>
        public bool IsInactive => DateTime.Now - lastActive > InactiveLimit;

        public void ResetInactiveTime()
        {
            lastActive = DateTime.Now;
        }

        /// <summary>
        /// IsValid is compared before and after the write, so extending a filled field raises
        /// nothing while clearing one of a complete set raises once.
        /// </summary>
        void Set(ref string field, string value)
        {
            bool wasValid = IsValid;
            field = value;
            if (wasValid != IsValid)
            {
                IsValidChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
