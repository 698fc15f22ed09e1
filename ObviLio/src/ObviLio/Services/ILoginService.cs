/*
 * Declares asynchronous login operations that take a user name, password and site ID, each with an
 * optional cancellation token, and return either a success flag or an AppUser.
 */
namespace ObviLio.Services {
    using System.Threading;
    using System.Threading.Tasks;
    using ObviLio.Data;

    #region ILoginService
    /// <summary>
    /// Logs users in locally and against the server.
    /// </summary>
    public interface ILoginService {
        Task<bool> LoginWithDatabaseThenServerAsync(string userName, string password, string siteID, CancellationToken cancellationToken = default);

        Task<bool> LoginAsync(string username, string password, string siteID, CancellationToken cancellationToken = default);

        /// <summary>
        /// The two GetAppUserAsync overloads differ only by the password argument between user name
        /// and site ID.
        /// </summary>
        Task<AppUser> GetAppUserAsync(string username, string siteId, CancellationToken cancellationToken = default);

        Task<AppUser> GetAppUserAsync(string username, string password, string siteID, CancellationToken cancellationToken = default);

        Task<bool> LoginWithServerAsync(string username, string password, string siteID, CancellationToken cancellationToken = default);
    }
    #endregion
}
