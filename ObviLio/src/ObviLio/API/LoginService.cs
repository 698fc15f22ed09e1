/*
 * Checks a user's login first against the local AppUser table and, only if that fails, against a
 * SOAP authentication server whose accepted user is saved through a local service.
 * LoginWithDatabaseThenServerAsync drives the flow: LoginAsync, then LoginWithServerAsync, then a
 * reload of the user through ObviLioSettings, which is registered in GlobalCache as the current
 * AppUser. Server login depends on an AppConfig already registered in GlobalCache and on an
 * IR2CLocalService in ServiceContainer. The outer method catches any exception and reports it as a
 * failed login.
 */
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.DB;
using ObviLio.Services;
using ObviLio.Utilities;
using SelroNo;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace ObviLio.API
{
    public class LoginService : ILoginService
    {

        public async Task<bool> LoginWithDatabaseThenServerAsync(string userName, string password, string siteID, CancellationToken cancellationToken = default)
        {
            // check the username and Password in local database
            // if not found then pass to Authentication Service

            bool isLoginSuccess = false;

            try
            {
                //this will login Locally Only
                isLoginSuccess = await LoginAsync(userName, password, siteID, cancellationToken);
                
                // The server is contacted only when the local check returns false, so a local
                // match skips the network call entirely.
                if (!isLoginSuccess)
                {
                    //this will login to server through webservice and save in Local Database
                    isLoginSuccess = await LoginWithServerAsync(userName, password, siteID,cancellationToken);

                }

                

                if (isLoginSuccess)
                {
                    // The user is reloaded by username, password and site; if this returns null,
                    // nothing is cached but the method still returns true.
                    AppUser user = await ObviLioSettings.GetAppUserAsync(userName, password, siteID);

                    if (user != null)
                    {
                        try
                        {
                            // Resolve throws KeyNotFoundException, a SystemException, when no
                            // AppUser is registered yet, so a first login lands in the catch and
                            // continues.
                            _ = GlobalCache.Resolve<AppUser>();
                        }
                        catch(SystemException except)
                        {
                            System.Console.Write(except);
                        }
                        // Register replaces any existing AppUser entry, so the most recent
                        // successful login becomes the cached user.
                        GlobalCache.Register<AppUser>(user);

                    }
                }

            }

            catch(Exception ex)
            {
                ConsoleWriter.WriteException(ex);

            }



            return isLoginSuccess;
        }

        public async Task<bool> LoginAsync(string username, string password, string siteID, CancellationToken cancellationToken = default)
        {

            try
            {
                // The query filters only on username and site; the password is compared in the
                // continuation against the first returned row.
                return await Database.GetConnection(cancellationToken).QueryAsync<AppUser>("SELECT * FROM AppUser WHERE Username=? COLLATE NOCASE AND SiteID=? COLLATE NOCASE", new object[] { username, siteID }).ContinueWith(t =>
                {
                    // Reading t.Result rethrows a failed query as an AggregateException, which the
                    // outer catch turns into false.
                    if (t.Result != null && t.Result.Count > 0)
                    {
                        AppUser user = t.Result[0];
                        // Username and site are compared case-insensitively but the password must
                        // match exactly, e.g. "Alice"/"SITE1" matches a row "alice"/"site1" only
                        // with an identical password.
                        if (user != null && user.Username.ToLower() == username.ToLower() && user.Password == password && user.SiteID.ToLower() == siteID.ToLower())
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return false;

                });
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// This will give you the first user based on username and siteid
        /// </summary>
        /// <param name="username"></param>
        /// <param name="siteId"></param>
        /// <returns></returns>
        public async Task<AppUser> GetAppUserAsync(string username, string siteId, CancellationToken cancellationToken = default)
        {
            // Returns the first matching row or null; there is no catch, so query failures reach
            // the caller.
            return await Database.GetConnection(cancellationToken).QueryAsync<AppUser>("SELECT * FROM AppUser WHERE Username=? AND SiteID=? COLLATE NOCASE", new object[] { username, siteId }).ContinueWith(t =>
            {
                if (t.Result != null && t.Result.Count > 0)
                {
                    return t.Result[0];
                }
                return null;
            });


        }


        /// <summary>
        /// This will give you the first user based on username, password, and siteid
        /// </summary>
        /// <param name="username"></param>
        /// <param name="siteId"></param>
        /// <returns></returns>
        public async Task<AppUser> GetAppUserAsync(string username, string password, string siteID, CancellationToken cancellationToken = default)
        {
            // Like the overload above but also filters on password in SQL, returning the first
            // match or null.
            return await Database.GetConnection(cancellationToken).QueryAsync<AppUser>("SELECT * FROM AppUser WHERE Username=? AND Password=? AND SiteID=?  COLLATE NOCASE", new object[] { username, password, siteID }).ContinueWith(t =>
            {
                if (t.Result != null && t.Result.Count > 0)
                {
                    return t.Result[0];
                }
                return null;
            });


        }


        /// <summary>
        /// Login with the authentication server and save the user locally
        /// </summary>
        /// <param name="username">username for login</param>
        /// <param name="password">password for login</param>
        /// <param name="siteID">Site id for login</param>
        /// <returns></returns>

        public async Task<bool> LoginWithServerAsync(string username, string password, string siteID, CancellationToken cancellationToken = default)
        {
            bool isAuthenticated = false;
           



            AuthenticationSoapClient client = null;
            

            // The config is resolved before any input check, so a missing AppConfig throws
            // KeyNotFoundException here even for blank input, and this method does not catch it.
            string serverUrl = GlobalCache.Resolve<AppConfig>().AuthServerURL;

            // Null, empty or whitespace-only username, password or site returns false without
            // contacting the server.
            if (!String.IsNullOrWhiteSpace(username) && !String.IsNullOrWhiteSpace(password) && !String.IsNullOrWhiteSpace(siteID))
            {

                //Call Authentication WebService


                client = new AuthenticationSoapClient(AuthenticationSoapClient.EndpointConfiguration.AuthenticationSoap12, serverUrl);

                AuthenticationReturn authObject = null;

                // Connection or SOAP faults are only logged, leaving authObject null so the checks
                // below report failure.
                try
                {
                    var response = await client.ConnectAsync(username, password, siteID, true);
                    authObject = response.Body.ConnectResult;
                }

                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    isAuthenticated = false;
                }


                // Success needs all three: a non-null result, Authenticated set, and
                // UserInformation present.
                if (authObject == null)
                {
                    isAuthenticated = false;
                }
                else if (!authObject.Authenticated)
                {
                    isAuthenticated = false;
                }
                else if (authObject.UserInformation == null)
                {
                    isAuthenticated = false;
                }
                else
                {
                   
                    // Fields come from the server's user record, except Password, which keeps the
                    // typed value, LastLoginDate, set to local time now, and an empty ImageUrl.
                    AppUser user = new AppUser()
                    {
                        UserId = authObject.UserInformation.UserId,
                        Name = authObject.UserInformation.DisplayName,
                        Username = authObject.UserInformation.UserName,
                        Password = password,
                        EncryptedPassword = authObject.UserInformation.EncryptedPassword,
                        SiteID = authObject.UserInformation.SiteID,
                        AutoLoginID = authObject.UserInformation.AutologinID,
                        IsBulkPassAllowed = authObject.UserInformation.BulkPass,
                        SingleDefectFormID = authObject.UserInformation.SingleDefectFormID.ToString() ?? "",
                        LastLoginDate = DateTime.Now,
                        Signature = authObject.UserInformation.Signature,
                        ImageUrl = ""
                    };

                  
                    int rowsAdded = 0;

                    if (user != null)
                    {
                        // Without a registered IR2CLocalService, rowsAdded stays 0 and the login
                        // fails even though the server accepted it.
                        var service = ServiceContainer.Resolve<IR2CLocalService>();

                        if (service != null)
                        {
                            // StartNew wraps the returned Task<int>, so awaiting yields the inner
                            // task; task.Result then blocks until the save finishes and rethrows
                            // its failure as an uncaught AggregateException.
                            Task<int> task = await Task.Factory.StartNew(() => service.SaveLoggedInUser(user));

                            if (task.Result > 0)
                            {
                                rowsAdded = task.Result;
                            }
                        }
                      


                    }

                    // The server login counts only if the save reports at least one row, e.g. 1
                    // gives true and 0 gives false.
                    if (rowsAdded > 0)
                    {
                        isAuthenticated = true;
                    }

                }

            }




            return isAuthenticated;
        }

       
    }
}
