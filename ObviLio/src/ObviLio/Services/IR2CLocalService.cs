/*
 * Declares the local store for pre-use check templates, user forms, items, issues and the
 * logged-in user, plus their sync with the server. Members mix void, Task, Task<int> and
 * Task<bool> results, and several lookups take an optional cancellation token.
 */
namespace ObviLio.Services {
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using ObviLio.Data;
    using ObviLio.Utilities;

    #region IR2CLocalService
    /// <summary>
    /// Local storage of templates and checks and their synchronisation with the server.
    /// </summary>
    public interface IR2CLocalService {
        void FlushDatabase();

        void SaveNewUserFormLocallyFromCache();

        void SaveReportDefectFormLocallyFromCache();

        void UpdateLoggedInUser(AppUser user);

        Task<int> DownLoadReportPDF(PreUseCheckUserForm preUseCheckUserForm);

        /// <summary>
        /// This overload adds a documentsPath string to the form argument.
        /// </summary>
        Task<int> DownLoadReportPDF(PreUseCheckUserForm preUseCheckUserForm, string documentsPath);

        Task<int> SaveLoggedInUser(AppUser user);

        Task<int> UpdatePreUseCheckUserForm(PreUseCheckUserForm preUseCheckUserForm);

        Task<int> UpdatePreUseCheckUserFormItem(PreUseCheckUserFormItem preUseCheckUserFormItem);

        Task<int> UpdatePreUseCheckUserFormItemIssue(PreUseCheckUserFormItemIssue preUseCheckUserFormItemIssue);

        Task<bool> DownloadTemplatesFromServer(string siteID);

        Task<bool> DoSyncWithServer();

        void DoSyncLocalToServer();

        void SyncLocalToServer(bool debugRequest = false);

        /// <summary>
        /// Per-form sync defaults: location required, no debug, no PDF download and a null download
        /// path.
        /// </summary>
        Task SyncLocalToServer(PreUseCheckUserForm preUseCheckUserForm, bool isLocationRequired = true, bool debugRequest = false, bool downloadPDF = false, string pdfDownloadPath = null);

        Task<List<PreUseCheckTemplateItemReference>> GetPreUseCheckTemplateItemReferencesAsync(long itemID, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes an existing user form ID and a template ID and returns the items synchronously.
        /// </summary>
        List<PreUseCheckUserFormItem> CreateUserFormItemsUsingTemplate(long userFormID, long templateID);

        PreUseCheckUserForm CreateUserFormUsingTemplate(long templateID);

        /// <summary>
        /// Existence checks are synchronous and keyed by pairs: template with site, item with
        /// template, and string reference with template item.
        /// </summary>
        bool CheckIfPreUseCheckTemplateExists(long templateID, string siteID);

        bool CheckIfPreUseCheckTemplateItemExists(long itemID, long templateID);

        bool CheckIfPreUseCheckTemplateReferenceExists(string refID, long templateItemID);

        Task<List<PreUseCheckTemplateForm>> GetPreUseCheckTemplateFormsAsync(long templateID, CancellationToken cancellationToken = default);

        /// <summary>
        /// Overload of the lookup above, keyed by site ID instead of template ID.
        /// </summary>
        Task<List<PreUseCheckTemplateForm>> GetPreUseCheckTemplateFormsAsync(string siteID, CancellationToken cancellationToken = default);

        /// <summary>
        /// Accepts any object, so no argument type is enforced at compile time.
        /// </summary>
        Task<int> SaveAnyObjectToDatabase(object anyObject, CancellationToken cancellationToken = default);

        /// <summary>
        /// User forms and their items use int IDs, while template members use long IDs.
        /// </summary>
        Task<List<PreUseCheckUserForm>> GetPreUseCheckUserFormsAsync(int userID, CancellationToken cancellationToken = default);

        Task<List<PreUseCheckUserFormItem>> GetPreUseCheckUserFormItemsAsync(int userFormId, CancellationToken cancellationToken = default);

        Task<List<PreUseCheckUserForm>> GetPreUseCheckUserFormsByRegistrationNDateAsync(string registrationText, DateTime reportDate, CancellationToken cancellationToken = default);

        Task<bool> SendDebugInformation(DebugInformation debugInformation);

        /// <summary>
        /// Synchronous deletion keyed by site ID that still accepts an optional cancellation token.
        /// </summary>
        void DeleteLocalForms(string siteId, CancellationToken cancellationToken = default);

        Task<PreUseCheckTemplateForm> GetTemplateFromLocalDb(long formId);
    }
    #endregion
}
