/*
 * Keeps pre-use check forms in the local database and moves them between the device and a SOAP
 * server. User forms flow from GlobalCache into local rows (form, then items keyed by the form's
 * Id, then issues keyed by each item's Id), and later leave through the sync path:
 * FindLocalSyncingObject picks pending forms, SyncLocalToServer maps each to a report, serializes
 * it to XML and submits it, and SetPreUseCheckFormAsSynced records success. Template forms travel
 * the other way: DownloadTemplatesFromServer fetches them, drops local ones the server no longer
 * lists and stores the rest with their questions and references. A static flag under a lock lets
 * only one per-form sync run at a time, and the debugInformation field carries caller-supplied
 * details into debug submissions.
 */
using ObviLio.Data;
using ObviLio.DB;
using ObviLio.Services;
using ObviLio.Utilities;
using ObviLio.Operational_Data;
using CylaTix;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using System;

using System.Text;
using System.Net;
using System.ServiceModel;
using ObviLio.Cache;
using System.ServiceModel.Channels;
using System.Net.Http;

namespace ObviLio.API
{
    /// <summary>
    /// Implements IR2CLocalService on top of Database.GetConnection and the LoadDataSoapClient;
    /// every insert and update goes through SaveAnyObjectToDatabase and UpdateAnyObjectToDatabase,
    /// which return a row count that callers compare with zero. The virtual members let a derived
    /// type replace the per-form sync and the PDF download.
    /// </summary>
    public class SELRALINLocalCoreService : Services.IR2CLocalService
    {
        /// <summary>
        /// Declared async void, so callers can neither await the drop nor see its exceptions.
        /// </summary>
        public async void FlushDatabase()
        {
            Console.WriteLine("!!!!   ObviLio.API.SELRALINLocalService.FlushDatabase    !!!");
            // DropTables runs on a pool thread; the initialized flag is cleared only when it hands
            // back a non-null result.
            var result = await Task.Factory.StartNew(() => ObviLio.DB.Database.DropTables());
            if (result != null)
            {
                ObviLio.DB.Database.initialized = false;
            }
        }
        /// <summary>
        /// Writes the form row, then walks its items: an item already tied to this form is updated
        /// through UpdatePreUseCheckUserFormItem, which also handles its issues, and any other item
        /// is tied to the form and inserted. The value returned is only the form's own update
        /// count. Example: a form with Id 12 holding one item with UserFormId 12 and one with
        /// UserFormId 0 updates the first item and inserts the second after setting its UserFormId
        /// to 12.
        /// </summary>
        public async Task<int> UpdatePreUseCheckUserForm(ObviLio.Data.PreUseCheckUserForm preUseCheckUserForm)
        {
            Console.WriteLine("ObviLio.API.SELRALINLocalService.UpdatePreUseCheckUserForm");
            if (preUseCheckUserForm == null)
            {
                return 0;
            }
            // The form is updated before its items, so the Id read on the next line is the one
            // already stored.
            var updateResult = await UpdateAnyObjectToDatabase(preUseCheckUserForm);
            var userFormID = preUseCheckUserForm.Id;
            foreach (var item in preUseCheckUserForm.UserFormItems)
            {
                // A matching UserFormId is what marks an item as an existing row; an item carrying
                // any other form id is treated as new.
                if (item.UserFormId == userFormID)
                {
                    UpdatePreUseCheckUserFormItem(item);
                }
                else
                {
                    // The item is re-pointed before the insert so the new row references this
                    // form.
                    item.UserFormId = userFormID;
                    await SaveAnyObjectToDatabase(item);
                }
            }
            return updateResult;
        }
        /// <summary>
        /// Updates the item row, then hands each of its issues to
        /// UpdatePreUseCheckUserFormItemIssue after setting the issue's ItemId to this item's Id.
        /// The result is the item's update count only; the issue results are not added in.
        /// </summary>
        public async Task<int> UpdatePreUseCheckUserFormItem(ObviLio.Data.PreUseCheckUserFormItem preUseCheckUserFormItem)
        {
            if (preUseCheckUserFormItem == null)
            {
                return 0;
            }
            var updateResult = await UpdateAnyObjectToDatabase(preUseCheckUserFormItem);
            var itemId = preUseCheckUserFormItem.Id;
            foreach (var item in preUseCheckUserFormItem.Issues)
            {
                // Setting ItemId first matters because an Open issue is inserted as a new row and
                // needs the link to its item.
                item.ItemId = itemId;
                UpdatePreUseCheckUserFormItemIssue(item);
            }
            return updateResult;
        }
        /// <summary>
        /// Chooses between insert and update from the issue status: an Open issue is inserted, any
        /// other status is updated against its existing row. Returns 0 for a null issue, otherwise
        /// the row count of that one database call.
        /// </summary>
        public async Task<int> UpdatePreUseCheckUserFormItemIssue(ObviLio.Data.PreUseCheckUserFormItemIssue preUseCheckUserFormItemIssue)
        {
            if (preUseCheckUserFormItemIssue == null)
            {
                return 0;
            }
            Task<int> issueResult = null;
            if(preUseCheckUserFormItemIssue.Status == (int)PreUseUFItemIssueStatus.Open)
            {
                // StartNew with a lambda that returns a Task<int> yields a Task<Task<int>>;
                // awaiting it gives the inner database task, held in issueResult.
                issueResult = await Task.Factory.StartNew(() => SaveAnyObjectToDatabase(preUseCheckUserFormItemIssue));
            }
            else
            {
                issueResult = await Task.Factory.StartNew(() => UpdateAnyObjectToDatabase(preUseCheckUserFormItemIssue));
            }            
            
            if (issueResult == null)
            {
                return 0;
            }
            // Result blocks until the inner insert or update has finished and then gives its row
            // count.
            return issueResult.Result;
        }
        /// <summary>
        /// Fire and forget: nothing reports whether the update succeeded or threw.
        /// </summary>
        public void UpdateLoggedInUser(ObviLio.Data.AppUser user)
        {
            if (user != null)
            {
                Task.Factory.StartNew(() => UpdateAnyObjectToDatabase(user));
            }
        }
        /// <summary>
        /// Inserts the user row and returns its row count, or 0 for a null user.
        /// </summary>
        public async Task<int> SaveLoggedInUser(AppUser user)
        {
            if (user == null) {
                return 0;
            }
            // Awaiting the StartNew gives the inner insert task, and Result waits for it to finish
            // before the count is returned.
            return (await Task.Factory.StartNew(() => SaveAnyObjectToDatabase(user))).Result;
        }

        //This method performs a save from cache to Local DB.
        public async void SaveNewUserFormLocallyFromCache()
        {
            // Takes whatever form is currently held in GlobalCache and stores it as a new
            // NOT_SYNCED form, its items and their issues. Each child level is written only when
            // the parent insert reported at least one row, and each child is linked to the Id the
            // parent received on insert. With no cached form nothing happens.
            ObviLio.Data.PreUseCheckUserForm preUseCheckUserForm = GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserForm>();
            Console.WriteLine("ObviLio.API.SELRALINLocalService.SaveNewUserFormLocallyFromCache");
            try
            {
                if (preUseCheckUserForm != null)
                {     
                    // NOT_SYNCED is one of the two states FindLocalSyncingObject selects, so the
                    // next sync pass will pick this form up.
                    preUseCheckUserForm.IsSynced = (int)SyncStatus.NOT_SYNCED;
                    // Result blocks until the form is inserted, so its Id is set before the items
                    // are linked to it below.
                    if (SaveAnyObjectToDatabase(preUseCheckUserForm).Result > 0)
                    {
                        if (preUseCheckUserForm.UserFormItems != null)
                        {
                            Console.WriteLine($"Found [{preUseCheckUserForm.UserFormItems.Count}] questions to save for userForm [{preUseCheckUserForm.Id}]");
                            foreach (var preUseCheckUserFormItem in preUseCheckUserForm.UserFormItems)
                            {
                                preUseCheckUserFormItem.UserFormId = preUseCheckUserForm.Id;
                                // Each item insert is awaited through Result before its Id is read
                                // on the next line for its issues.
                                var result = SaveAnyObjectToDatabase(preUseCheckUserFormItem).Result;
                                var id = preUseCheckUserFormItem.Id;
                                if (result > 0 && preUseCheckUserFormItem.Issues != null)
                                {
                                    Console.WriteLine($"Found [{preUseCheckUserFormItem.Issues.Count}] issues to save for userFormItem [{id}]");
                                    foreach (var issue in preUseCheckUserFormItem.Issues)
                                    {
                                        issue.ItemId = id;
                                        // Wait keeps issue inserts in sequence, one finishing
                                        // before the next starts.
                                        SaveAnyObjectToDatabase(issue).Wait();
                                    }
                                }                                
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows inserted before an exception stay in the database; nothing here removes a
                // half-saved form.
                ConsoleWriter.WriteException(ex);
                return;
            }
        }
        //This method performs a save from cache to Local DB.
        public async void SaveReportDefectFormLocallyFromCache()
        {
            // Same cache-to-database path as SaveNewUserFormLocallyFromCache, but it also writes
            // each item's References and skips empty Issues and References collections. References
            // are inserted as they stand, with no key reassigned to the new item.
            ObviLio.Data.PreUseCheckUserForm preUseCheckUserForm = GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserForm>();
            if (preUseCheckUserForm != null)
            {
                Console.WriteLine("ObviLio.API.SELRALINLocalService.SaveReportDefectFormLocallyFromCache");
                preUseCheckUserForm.IsSynced = (int)SyncStatus.NOT_SYNCED;
                // Awaiting StartNew returns the inner insert task, and Result gives its row count
                // once the insert completes.
                var formRows = (await Task.Factory.StartNew(() => SaveAnyObjectToDatabase(preUseCheckUserForm))).Result;
                // Items are written only when the form insert stored a row and the form has at
                // least one item.
                if (formRows > 0 && preUseCheckUserForm.UserFormItems != null && preUseCheckUserForm.UserFormItems.Count() > 0)
                {
                    foreach (var preUseCheckUserFormItem in preUseCheckUserForm.UserFormItems)
                    {
                        // Insert returns the row count; the new id is set on the inserted object.
                        preUseCheckUserFormItem.UserFormId = preUseCheckUserForm.Id;
                        var itemRows = (await Task.Factory.StartNew(() => SaveAnyObjectToDatabase(preUseCheckUserFormItem))).Result;
                        // Issues and references of an item are written only when that item's own
                        // insert stored a row.
                        if (itemRows > 0 && preUseCheckUserFormItem.Issues != null && preUseCheckUserFormItem.Issues.Count() > 0)
                        {
                            foreach (var issue in preUseCheckUserFormItem.Issues)
                            {
                                issue.ItemId = preUseCheckUserFormItem.Id;
                                 await Task.Factory.StartNew(() => SaveAnyObjectToDatabase(issue));
                            }
                        }
                        if (itemRows > 0 && preUseCheckUserFormItem.References != null && preUseCheckUserFormItem.References.Count() > 0)
                        {
                            foreach (var reference in preUseCheckUserFormItem.References)
                            {
                                 await Task.Factory.StartNew(() => SaveAnyObjectToDatabase(reference));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Refreshes the local templates of one site from the server. A site that already has
        /// templates gets a list from GetForms; a site with none gets GetAllFormsInformationAsync,
        /// which can return full details. Templates missing from the reply are deleted locally,
        /// cached templates are cleared, and every returned form is stored, fetching the details of
        /// a question-less form first unless that template is already stored. Returns true on
        /// success, including an empty reply, and false when a SystemException is caught; other
        /// exception types propagate.
        /// </summary>
        public async Task<bool> DownloadTemplatesFromServer(string siteID)
        {
            IR2CLocalService service = ServiceContainer.Resolve<IR2CLocalService>();
            try
            {
                LoadDataSoapClient client = new LoadDataSoapClient(LoadDataSoapClient.EndpointConfiguration.LoadDataSoap12, GlobalCache.Resolve<AppConfig>().ServerURL);
                GALMEREXForms galmerexForms;
                Console.WriteLine("ObviLio.API.SELRALINLocalService.DownloadTemplatesFromServer - [" + siteID + "]");

                // Example: a site with three stored templates takes the GetForms branch, while a
                // site with none takes the full-information branch.
                if (CheckIfPreUseCheckTemplatesExist(siteID))
                {
                    //Fetch main details first
                    galmerexForms = client.GetForms(siteID, GlobalCache.Resolve<AppConfig>().Culture);
                }
                else
                {
                    // Passes null as the form id, whereas GetFormInfo passes one form's id to get
                    // that single form.
                    galmerexForms = (await client.GetAllFormsInformationAsync(siteID, GlobalCache.Resolve<AppConfig>().Culture, null)).Body.GetAllFormsInformationResult;
                }
                // Outdated templates are only pruned when the server returned a list, so a reply
                // with no forms leaves local templates in place.
                if (galmerexForms?.Forms != null)
                {
                    CheckForOutdatedForms(siteID, galmerexForms);
                }

                if (galmerexForms != null)
                {
                    // Drops any PreUseCheckTemplateForm held in GlobalCache before new rows are
                    // written, so the cache does not keep serving the old set.
                    GlobalCache.ClearCache<PreUseCheckTemplateForm>();
                    //Go through all Templates
                    int i = 1;
                    if (galmerexForms.Forms == null)
                    {
                        // A reply without forms still counts as a successful refresh.
                        return true;
                    }
                    foreach (GALMEREXForm galmerexForm in galmerexForms.Forms)
                    {
                        GALMEREXForm galmerexFormInfo;
                        // A form without questions needs an extra request for its details; if a
                        // template with this id is already stored for the site it is left as it is
                        // and not refreshed.
                        if (galmerexForm.Questions == null || galmerexForm.Questions.Count() == 0)
                        {
                            if (CheckIfPreUseCheckTemplateExists(galmerexForm.Id, siteID))
                            {
                                Console.WriteLine("Template Already Exists # " + galmerexForm.Id);
                                continue;
                            }
                            //Fetch questions and other info with additional web service request
                            Console.WriteLine("Download Template # " + i);
                            // GetFormInfo returns null when its request fails, and a null result
                            // is simply not saved.
                            galmerexFormInfo = GetFormInfo(galmerexForm, siteID);
                        }
                        else
                        {
                            // Forms that arrived with their questions are saved without a further
                            // request.
                            galmerexFormInfo = galmerexForm;
                        }
                        //End of Download any remaining questions for this template

                        if (galmerexFormInfo != null)
                        {
                            //Save template to Local
                            SaveTemplateToLocal(galmerexFormInfo, siteID);
                        }
                    }
                    //End of template data download
                }
                return true;
            }
            catch (System.SystemException e) { Console.WriteLine(e); return false; }
        }
        /// <summary>
        /// Deletes local templates of the site whose TemplateFormId no longer appears in the server
        /// reply. Example: local ids 5 and 7 against server ids 5 and 9 collect [7] for deletion; a
        /// server-only id such as 9 is not handled here. The caller must ensure galmerexForms.Forms
        /// is not null, since it is iterated directly.
        /// </summary>
        public void CheckForOutdatedForms(string siteID, GALMEREXForms galmerexForms)
        {
            // Task.Run with Result blocks the caller until the site's template list is loaded.
            var localForms = Task.Run(() => GetExistingPreUseCheckTemplates(siteID)).Result;
            List<long> templateIdsToRemove = new List<long>();
            Console.WriteLine("ObviLio.API.SELRALINLocalService.CheckForOutdatedForms - [" + siteID + "]");
            foreach (PreUseCheckTemplateForm form in localForms)
            {
                bool isMissingOnServer = true;
                foreach (GALMEREXForm remoteForm in galmerexForms.Forms)
                {
                    if (form.TemplateFormId == remoteForm.Id)
                    {
                        isMissingOnServer = false;
                        break;
                    }
                }
                if (isMissingOnServer)
                {
                    templateIdsToRemove.Add(form.TemplateFormId);
                }
            }

            // DeleteLocalForm is async void, so this returns before the deletions have finished;
            // the new CancellationToken can never be cancelled.
            DeleteLocalForm(templateIdsToRemove, new CancellationToken());
        }
        /// <summary>
        /// Asks the server for the full information of a single form by its id and returns the
        /// first form in the reply. On a SystemException the error is logged and the
        /// default-constructed GALMEREXForms is used, so the null-conditional lookup then gives
        /// null if it holds no forms.
        /// </summary>
        public GALMEREXForm GetFormInfo(GALMEREXForm galmerexForm, string siteID)
        {
            CylaTix.GALMEREXForms galmerexForms = new CylaTix.GALMEREXForms();
            try
            {
                Console.WriteLine("Downloading # " + galmerexForm.Id);
                LoadDataSoapClient client = new LoadDataSoapClient(LoadDataSoapClient.EndpointConfiguration.LoadDataSoap12, GlobalCache.Resolve<AppConfig>().ServerURL);
                galmerexForms = client.GetAllFormsInformation(siteID, GlobalCache.Resolve<AppConfig>().Culture, galmerexForm.Id);
            }
            catch (System.SystemException e) { Console.WriteLine(e); }
            return galmerexForms.Forms?.FirstOrDefault();
        }
        //This method will save a template to local DB.
        private void SaveTemplateToLocal(GALMEREXForm galmerexForm, string siteID)
        {
            // Stores one server template: the form row first, with a vehicle image and a
            // double-signature flag from two further SOAP calls, then one item row per question
            // and one reference row per question reference. The form row is inserted without an
            // existence check, while items are inserted only when no row with the same ItemId and
            // TemplateFormId exists, and references of an item are visited only when that item was
            // newly inserted. Every insert is waited on, so rows are written strictly in order.
            LoadDataSoapClient client = null;
            List<ObviLio.Data.PreUseCheckTemplateForm> preUseCheckTemplateForms = new List<ObviLio.Data.PreUseCheckTemplateForm>();
            try
            {
                Console.WriteLine($"ObviLio.API.SELRALINLocalService.SaveTemplateToLocal - [{siteID}/{galmerexForm.Name}]");
                client = new LoadDataSoapClient(LoadDataSoapClient.EndpointConfiguration.LoadDataSoap12, GlobalCache.Resolve<AppConfig>().ServerURL);
                AppUser user = GlobalCache.Resolve<AppUser>();
                // With no cached user the id stays 0, and that 0 is what DoubleSignatureRequired
                // receives.
                long userId = 0;
                if (user != null)
                {
                    userId = user.UserId;
                }
                if (galmerexForm != null)
                {
                    //Save template form to local db
                    ObviLio.Data.PreUseCheckTemplateForm preUseCheckTemplateForm = new PreUseCheckTemplateForm
                    {
                        TemplateFormId = galmerexForm.Id,
                        SiteID = siteID,
                        Type = "DEFAULT",
                        Title = galmerexForm.Name,
                        RoadworthyDeclaration = galmerexForm.RoadworthyDeclaration,
                        UnroadworthyDeclaration = galmerexForm.UnroadworthyDeclaration,
                        TimeStamp = DateTime.Now,
                        Status = 0,
                        ReportDate = DateTime.Now,
                    };
                    //Get latest vehicle image from the server
                    preUseCheckTemplateForm.VehicleImage = client.GetLastVanImageWithVanDefault("", true, galmerexForm.Id);
                    // The server decides per form and user whether two signatures are needed; the
                    // flag is stored on the template row.
                    preUseCheckTemplateForm.DoubleSignature = client.DoubleSignatureRequired(galmerexForm.Id, userId);
                    preUseCheckTemplateForms.Add(preUseCheckTemplateForm);
                    // Wait blocks until the form row is stored before any of its questions are
                    // written.
                    SaveAnyObjectToDatabase(preUseCheckTemplateForm).Wait();
                    List<ObviLio.Data.PreUseCheckTemplateItem> preUseCheckTemplateItems = new List<ObviLio.Data.PreUseCheckTemplateItem>();
                    if (galmerexForm.Questions != null && galmerexForm.Questions.Count() > 0)
                    {
                        //Save template form questions to local db
                        int i = 0;
                        foreach (Question question in galmerexForm.Questions)
                        {
                            // The counter is raised before use, so order starts at 1: the first
                            // question gets order 1 and the third gets order 3.
                            i++;
                            ObviLio.Data.PreUseCheckTemplateItem preUseCheckTemplateFormItem = new ObviLio.Data.PreUseCheckTemplateItem
                            {
                                ItemId = question.Id,
                                TemplateFormId = preUseCheckTemplateForm.TemplateFormId,
                                order = i,
                                Title = question.Name,
                                Type = question.Type,
                                NAStatus = question.NAStatus,
                                Details = question.Details,
                                LastModifiedDate = DateTime.Now,
                                AutoFail = question.AutoFail,
                                ShowSafetyCheckbox = question.ShowSafetyCheckbox
                            };
                            preUseCheckTemplateItems.Add(preUseCheckTemplateFormItem);
                            // An item already stored for this template is left unchanged, and its
                            // references are not checked again either.
                            if (!CheckIfPreUseCheckTemplateItemExists(preUseCheckTemplateFormItem.ItemId,
                                preUseCheckTemplateFormItem.TemplateFormId))
                            {
                                SaveAnyObjectToDatabase(preUseCheckTemplateFormItem).Wait();
                                List<ObviLio.Data.PreUseCheckTemplateItemReference> preUseCheckTemplateItemReferences = new List<ObviLio.Data.PreUseCheckTemplateItemReference>();
                                if (question.References != null && question.References.Count() > 0)
                                {
                                    //Save question references
                                    foreach (Reference reference in question.References)
                                    {
                                        // A reference is linked through the server question id,
                                        // the same value stored as the item's ItemId, which is the
                                        // key GetPreUseCheckTemplateItemReferencesAsync later
                                        // filters on.
                                        ObviLio.Data.PreUseCheckTemplateItemReference preUseCheckTemplateItemReference =
                                            new ObviLio.Data.PreUseCheckTemplateItemReference
                                            {
                                                TemplateItemId = question.Id,
                                                ReferenceId = reference.Id,
                                                Instruction = reference.Instruction
                                            };
                                        preUseCheckTemplateItemReferences.Add(preUseCheckTemplateItemReference);
                                        // Duplicate checks use both the reference id and the
                                        // question id, so the same reference may be stored once
                                        // under each question that uses it.
                                        if (!CheckIfPreUseCheckTemplateReferenceExists(preUseCheckTemplateItemReference.ReferenceId,
                                            preUseCheckTemplateItemReference.TemplateItemId))
                                        {
                                            SaveAnyObjectToDatabase(preUseCheckTemplateItemReference).Wait();
                                        }
                                    }
                                }
                                //End of save question references
                            }
                        }
                        //End of Save template form questions to local db
                    }
                }
            }
            catch (System.SystemException e) { Console.WriteLine(e); }
        }
        /// <summary>
        /// Builds, without saving anything, the user form items for a new form from the stored
        /// items of one template. Each item copies the template item's fields, takes its ItemId as
        /// UserFormItemId, is linked to userFormID with Status 1 and carries the references stored
        /// for that template item. Returns an empty list when the template has no stored items.
        /// Each query is waited on, so the calling thread blocks for all of them.
        /// </summary>
        public List<ObviLio.Data.PreUseCheckUserFormItem> CreateUserFormItemsUsingTemplate(long userFormID, long templateID)
        {
            var formItems = new List<ObviLio.Data.PreUseCheckUserFormItem>();
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.CreateUserFormItemsUsingTemplate - [userFormID={userFormID}] [templateID={templateID}]");
            var result = GetPreUseCheckTemplateFormItemsAsync(templateID);
            // Wait blocks the calling thread until the template items have been read.
            result.Wait();
            if (result.Result != null)
            {
                List<ObviLio.Data.PreUseCheckTemplateItem> preUseCheckTemplateItems = result.Result;
                if (preUseCheckTemplateItems != null && preUseCheckTemplateItems.Count() > 0)
                {
                    foreach (ObviLio.Data.PreUseCheckTemplateItem templateItem in preUseCheckTemplateItems)
                    {
                        ObviLio.Data.PreUseCheckUserFormItem formItem = new ObviLio.Data.PreUseCheckUserFormItem
                        {
                            Title = templateItem.Title,
                            UserFormItemId = templateItem.ItemId,
                            order = templateItem.order,
                            IsMandatory = templateItem.IsMandatory,
                            Sequence = templateItem.Sequence,
                            LastModifiedDate = DateTime.Now,
                            Type = templateItem.Type,
                            NAStatus = templateItem.NAStatus,
                            UserFormId = userFormID,
                            Status = 1,
                            AutoFail = templateItem.AutoFail,
                            ShowSafetyCheckbox = templateItem.ShowSafetyCheckbox
                        };
                        //Create form references, if any
                        List<ObviLio.Data.PreUseCheckTemplateItemReference> preUseCheckTemplateItemReferences = new List<ObviLio.Data.PreUseCheckTemplateItemReference>();
                        // References are looked up by the template item's ItemId, the server
                        // question id under which SaveTemplateToLocal stored them.
                        var refResult = GetPreUseCheckTemplateItemReferencesAsync(templateItem.ItemId);
                        refResult.Wait();
                        if (refResult.Result != null)
                        {
                            preUseCheckTemplateItemReferences = refResult.Result;
                            // When the lookup gives no list, References stays as the new item left
                            // it.
                            formItem.References = preUseCheckTemplateItemReferences;
                        }
                        formItems.Add(formItem);

                    }
                }
            }
            return formItems;
        }
        public ObviLio.Data.PreUseCheckUserForm CreateUserFormUsingTemplate(long templateID)
        {
            // Always throws NotImplementedException.
            throw new NotImplementedException("Implemented in platform specific instance of SELRALINLocalService");
        }
        /// <summary>
        /// Counts stored template items with this item id and template id and returns true when the
        /// count is not zero; the calling thread blocks on the count. Example: one matching row
        /// gives a count of 1 and so true.
        /// </summary>
        public bool CheckIfPreUseCheckTemplateItemExists(long itemID, long templateID)
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.CheckIfPreUseCheckTemplateItemExists - [itemID={itemID}] [templateID={templateID}]");
            bool result = false;
            var itemExists = ObviLio.DB.Database.GetConnection().Table<ObviLio.Data.PreUseCheckTemplateItem>().Where(i => i.ItemId == itemID && i.TemplateFormId == templateID).CountAsync();
            itemExists.Wait();
            if (itemExists.Result != 0)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Same blocking count check for template references, keyed by reference id and question
        /// id.
        /// </summary>
        public bool CheckIfPreUseCheckTemplateReferenceExists(string refID, long templateItemID)
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.CheckIfPreUseCheckTemplateReferenceExists - [refID={refID}] [templateItemID={templateItemID}]");
            bool result = false;
            var itemExists = ObviLio.DB.Database.GetConnection().Table<ObviLio.Data.PreUseCheckTemplateItemReference>().Where(i => i.ReferenceId == refID && i.TemplateItemId == templateItemID).CountAsync();
            itemExists.Wait();
            if (itemExists.Result != 0)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Matches on both site and template id, so a template with this id stored only for another
        /// site counts as absent.
        /// </summary>
        public bool CheckIfPreUseCheckTemplateExists(long templateID, string siteID)
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.CheckIfPreUseCheckTemplateExists - [templateID={templateID}] [siteID={siteID}]");
            bool result = false;
            var itemExists = ObviLio.DB.Database.GetConnection().Table<ObviLio.Data.PreUseCheckTemplateForm>().Where(i => i.SiteID == siteID && i.TemplateFormId == templateID).CountAsync();
            itemExists.Wait();
            if (itemExists.Result != 0)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// True when the site has at least one stored template; DownloadTemplatesFromServer uses
        /// this to pick its request.
        /// </summary>
        public bool CheckIfPreUseCheckTemplatesExist(string siteID)
        {
            Console.WriteLine("ObviLio.API.SELRALINLocalService.CheckIfPreUseCheckTemplatesExist - [siteID=" + siteID + "]");
            bool result = false;
            var itemExists = ObviLio.DB.Database.GetConnection().Table<ObviLio.Data.PreUseCheckTemplateForm>().Where(i => i.SiteID == siteID).CountAsync();
            itemExists.Wait();
            if (itemExists.Result != 0)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Returns the first stored template with this server id, whatever its site, or null when
        /// none exists; Wait blocks first, so the await that follows finds the task already
        /// complete.
        /// </summary>
        public async Task<ObviLio.Data.PreUseCheckTemplateForm> GetTemplateFromLocalDb(long formId)
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetTemplateFromLocalDb - [formId={formId}]");
            var templateTask = ObviLio.DB.Database.GetConnection().Table<ObviLio.Data.PreUseCheckTemplateForm>().Where(i => i.TemplateFormId == formId).FirstOrDefaultAsync();
            templateTask.Wait();
            return await templateTask;
        }
        /// <summary>
        /// The task is waited on before it is returned, so callers that read Result get the list at
        /// once.
        /// </summary>
        public Task<List<PreUseCheckTemplateForm>> GetExistingPreUseCheckTemplates(string siteID)
        {
            Console.WriteLine("ObviLio.API.SELRALINLocalService.GetExistingPreUseCheckTemplates - [siteID=" + siteID + "]");
            var existForms = ObviLio.DB.Database.GetConnection().Table<ObviLio.Data.PreUseCheckTemplateForm>().Where(i => i.SiteID == siteID).ToListAsync();
            existForms.Wait();
            return existForms;
        }
        /// <summary>
        /// Returns a running query for the references stored under one template item id, ordered by
        /// their Id.
        /// </summary>
        public Task<List<ObviLio.Data.PreUseCheckTemplateItemReference>> GetPreUseCheckTemplateItemReferencesAsync(long itemID, CancellationToken cancellationToken = default(CancellationToken))
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetPreUseCheckTemplateItemReferencesAsync - [itemID={itemID}]");
            return ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckTemplateItemReference>().Where(i => i.TemplateItemId == itemID).OrderBy(i => i.Id).ToListAsync();
        }
        //Template Item Methods
        public Task<List<ObviLio.Data.PreUseCheckTemplateForm>> GetPreUseCheckTemplateFormsAsync(long templateID, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both overloads leave out templates whose Title is an empty string; this one filters
            // by server template id.
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetPreUseCheckTemplateFormsAsync - [templateID={templateID}]");
            return ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckTemplateForm>().Where(i => i.TemplateFormId == templateID && i.Title != "").ToListAsync();
        }
        public Task<List<ObviLio.Data.PreUseCheckTemplateForm>> GetPreUseCheckTemplateFormsAsync(string siteID, CancellationToken cancellationToken = default(CancellationToken))
        {
            Console.WriteLine("ObviLio.API.SELRALINLocalService.GetPreUseCheckTemplateFormsAsync - [siteID=" + siteID + "]");
            // Same query filtered by site instead of template id.
            return ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckTemplateForm>().Where(i => i.SiteID == siteID && i.Title != "").ToListAsync();
        }
        public Task<List<ObviLio.Data.PreUseCheckTemplateItem>> GetPreUseCheckTemplateFormItemsAsync(long templateFormId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetPreUseCheckTemplateFormItemsAsync - [templateFormId={templateFormId}]");
            // Items of one template, keyed by the server template id and not by the local row Id.
            return ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckTemplateItem>().Where(i => i.TemplateFormId == templateFormId).ToListAsync();
        }
        //User Form Methods
        public Task<List<ObviLio.Data.PreUseCheckUserForm>> GetPreUseCheckUserFormsAsync(int userID, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The filter does not use userID: it keeps every form whose UserID is zero or more,
            // ordered by Id.
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetPreUseCheckUserFormsAsync - [userID={userID}]");
            return ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckUserForm>().Where(i => i.UserID >= 0).OrderBy(i => i.Id).ToListAsync();
        }
        /// <summary>
        /// Returns user forms reported on or before reportDate. Without registration text the
        /// database does the filtering, narrowed to the cached user's name and site when a user is
        /// cached, newest Id first. With registration text every form is loaded in ascending Id
        /// order and filtered in memory on an exact Reg match, with the same user narrowing. An
        /// empty table gives null in that branch, while no match gives an empty list.
        /// </summary>
        public async Task<List<ObviLio.Data.PreUseCheckUserForm>> GetPreUseCheckUserFormsByRegistrationNDateAsync(string registrationText, DateTime reportDate, CancellationToken cancellationToken = default(CancellationToken))
        {
            AppUser user = null;
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetPreUseCheckUserFormsByRegistrationNDateAsync - [registrationText={registrationText}] [reportDate={reportDate}]");
            try
            {
                user = GlobalCache.Resolve<ObviLio.Data.AppUser>();
                LoadDataSoapClient client = new LoadDataSoapClient(LoadDataSoapClient.EndpointConfiguration.LoadDataSoap12, GlobalCache.Resolve<AppConfig>().ServerURL);
            }
            catch (Exception) { }
            // Any exception while resolving the cached user is swallowed, leaving user null, so
            // the queries below then skip the name and site filter.
            if (string.IsNullOrWhiteSpace(registrationText))
            {
                if (user != null)
                {
                    return await ObviLio.DB.Database.GetConnection(cancellationToken)
                        .Table<ObviLio.Data.PreUseCheckUserForm>()
                        .Where(i => i.ReportDate <= reportDate && i.UserName == user.Username && i.SiteID == user.SiteID)
                        .OrderByDescending(i => i.Id).ToListAsync();
                }
                else
                {
                    return await ObviLio.DB.Database.GetConnection(cancellationToken)
                        .Table<ObviLio.Data.PreUseCheckUserForm>()
                        .Where(i => i.ReportDate <= reportDate)
                        .OrderByDescending(i => i.Id).ToListAsync();
                }
            }
            else
            {
                // Every form row is loaded here, and the filter below runs in memory, so the cost
                // grows with the whole table.
                var forms = await ObviLio.DB.Database.GetConnection(cancellationToken)
                        .Table<ObviLio.Data.PreUseCheckUserForm>()
                        .OrderBy(i => i.Id).ToListAsync();
                if (forms == null || forms.Count <= 0)
                {
                    // Null is returned only for an empty table; callers must handle both null and
                    // an empty list.
                    return null;
                }
                List<ObviLio.Data.PreUseCheckUserForm> results = new List<ObviLio.Data.PreUseCheckUserForm>();
                if (user != null)
                {
                    results = forms.Where(f => f.Reg == registrationText && f.UserName == user.Username && f.SiteID == user.SiteID && f.ReportDate <= reportDate).ToList();
                }
                else
                {
                    results = forms.Where(f => f.Reg == registrationText && f.ReportDate <= reportDate).ToList();
                }
                return results;
            }
        }
        /// <summary>
        /// Thin wrapper over GetUserFormsItems, which also loads each item's issues and references.
        /// </summary>
        public Task<List<ObviLio.Data.PreUseCheckUserFormItem>> GetPreUseCheckUserFormItemsAsync(int userFormId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetPreUseCheckUserFormItemsAsync - [userFormId={userFormId}]");
            return GetUserFormsItems(userFormId, cancellationToken);
        }
        /// <summary>
        /// Loads the items of one user form ordered by UserFormItemId and fills each item's Issues
        /// and References with two further queries. A failing lookup is logged and leaves that
        /// property as loaded, so one bad item does not stop the others or fail the call.
        /// </summary>
        private async Task<List<ObviLio.Data.PreUseCheckUserFormItem>> GetUserFormsItems(int userFormId, CancellationToken cancellationToken) {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetUserFormsItems - [userFormId={userFormId}]");
            var preUseCheckUserFormItems = await ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckUserFormItem>().Where(i => i.UserFormId == userFormId).OrderBy(i => i.UserFormItemId).ToListAsync();
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.GetUserFormsItems - Found [{preUseCheckUserFormItems.Count}] items in this form [{userFormId}]");
            if (preUseCheckUserFormItems != null) {
                foreach (ObviLio.Data.PreUseCheckUserFormItem preUseCheckUserFormItem in preUseCheckUserFormItems)
                {
                    try
                    {
                        // Issues are keyed by the item's local row Id, the value set as ItemId
                        // when the issues were saved.
                        preUseCheckUserFormItem.Issues = await ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckUserFormItemIssue>().Where(i => i.ItemId == preUseCheckUserFormItem.Id).OrderBy(i => i.Id).ToListAsync();
                    }
                    catch (Exception ex) {
                        ConsoleWriter.WriteException(ex);
                    }
                    try
                    {
                        // References come from the template tables, keyed by UserFormItemId, which
                        // CreateUserFormItemsUsingTemplate copied from the template item's ItemId.
                        preUseCheckUserFormItem.References = await GetPreUseCheckTemplateItemReferencesAsync(preUseCheckUserFormItem.UserFormItemId, cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        ConsoleWriter.WriteException(ex);
                    }
                }
            }
            return preUseCheckUserFormItems;
        }
        /// <summary>
        /// Limits how many forms the database keeps: it counts the cached user's forms, or all
        /// forms when no user is cached, and when the count exceeds MAX_RECORDS it deletes that
        /// excess from rows with IsSynced = 1. Because unsynced rows are counted but never deleted,
        /// fewer rows than the excess may go. Example with MAX_RECORDS at 5: a count of 8 asks for
        /// 3 deletions, but if only 2 rows have IsSynced = 1, only those 2 are deleted.
        /// </summary>
        private async void MaintainLastFiveChecksInDatabase(CancellationToken cancellationToken = default(CancellationToken))
        {
            AppUser user = null;
            int count = 0;
            Console.WriteLine("ObviLio.API.SELRALINLocalService.MaintainLastFiveChecksInDatabase");
            try {
                user = GlobalCache.Resolve<ObviLio.Data.AppUser>();
            } catch (Exception) { }
            if (user != null)
            {
                // User logged in, get only this user's local data
                count = (await Task.Factory.StartNew(() => ObviLio.DB.Database.GetConnection(cancellationToken)
                    .ExecuteScalarAsync<int>("SELECT COUNT(*)  FROM " +
                    "PreUseCheckUserForm WHERE UserID=?", user.UserId)))
                    .Result;
                if (count > ObviLio.Utilities.ObviLioSettings.MAX_RECORDS)
                {
                    int recordsNumberToDelete = count - ObviLio.Utilities.ObviLioSettings.MAX_RECORDS;
                    //Assuming UserID=CurrentUser, IsSynced=1, no need to check this column again to get the records to delete
                    //There wont be any un synced records here anyway.
                    string command= "DELETE FROM PreUseCheckUserForm " +
                        " WHERE _id IN (SELECT _id  FROM PreUseCheckUserForm WHERE UserID=? AND " +
                        "IsSynced = 1 Limit ?)";
                    // The DELETE runs through ExecuteScalarAsync and its return value is not used;
                    // the user filter limits deletions to this user's rows.
                    await Task.Factory.StartNew(() => ObviLio.DB.Database.GetConnection(cancellationToken)
                    .ExecuteScalarAsync<int>(command, user.UserId, recordsNumberToDelete));
                }
            }
            else
            {
                // Probably Ad hoc user here. no user logged in, get local records without a user.
                count = (await Task.Factory.StartNew(() => ObviLio.DB.Database.GetConnection(cancellationToken)
                .ExecuteScalarAsync<int>("SELECT COUNT(*) FROM PreUseCheckUserForm")))
                .Result;
                if (count > ObviLio.Utilities.ObviLioSettings.MAX_RECORDS)
                {
                    // Same excess count as above, but the DELETE below can take synced rows
                    // belonging to any user.
                    int recordsNumberToDelete = count - ObviLio.Utilities.ObviLioSettings.MAX_RECORDS;
                    //After removing the user-based restriction, its likely to have a user other than Ad hoc user saved to the local db
                    //This causes a problem because these users may have more than 1 record locally. The new restriction causes the data to 
                    //be lost for the future. EG: If Admin user has 3 records and Ad hoc user has 3 records. It is possible that The "SELECT COUNT(*) FROM PreUseCheckUserForm"
                    //occur at the window when it has only 2 records, Ad hoc user has two recoeds and core has saved a record saved by Custom Admin (3rd saved records
                    //which corresponds to admin's 1st record. DELETE query will delete this record. because it will delete the record with the lowest value for record Id
                    //regardless the user.
                     string command = "DELETE FROM PreUseCheckUserForm WHERE _id IN (SELECT _id  FROM" +
                         " PreUseCheckUserForm WHERE IsSynced = 1 Limit ?)";
                    await Task.Factory.StartNew(() => ObviLio.DB.Database.GetConnection(cancellationToken)
                    .ExecuteScalarAsync<int>(command, recordsNumberToDelete));
                }
            }
        }

        /// <summary>
        /// Downloads the templates of the site configured in AppConfig and passes on
        /// DownloadTemplatesFromServer's result.
        /// </summary>
        public async Task<bool> DoSyncWithServer()
        {
            Console.WriteLine("ObviLio.API.SELRALINLocalService.DoSyncWithServer");
            return await DownloadTemplatesFromServer(GlobalCache.Resolve<AppConfig>().SiteID);            
        }

        public async void DoSyncLocalToServer()
        {
            Console.WriteLine("ObviLio.API.SELRALINLocalService.DoSyncLocalToServer");
            // SyncLocalToServer is async void, so the awaited task only covers starting it;
            // callers of this method cannot await it either.
            await Task.Factory.StartNew(() => SyncLocalToServer());
        }
        

        /// <summary>
        /// Full sync pass: loads the pending forms, sorts them by ReportDate, starts a per-form
        /// sync for each with the PDF download requested and no PDF path, waits for all of them,
        /// then prunes old forms. The per-form overload admits one sync at a time, so a form whose
        /// call starts while another is running returns without submitting and is left for a later
        /// pass. Any exception is logged and not rethrown.
        /// </summary>
        public async void SyncLocalToServer(bool debugRequest = false)
        {
            try
            {
                Console.WriteLine($"ObviLio.API.SELRALINLocalService.SyncLocalToServer (all forms) - [debugReques={debugRequest}]");
                //Saving the Local forms to the server first
                var preUseCheckUserFormCollection = await FindLocalSyncingObject();
                if (preUseCheckUserFormCollection != null && preUseCheckUserFormCollection.Count > 0)
                {
                    Console.WriteLine($"Found {preUseCheckUserFormCollection.Count} check(s) to sync");
                    // Sort by ReportDate here;
                    preUseCheckUserFormCollection = preUseCheckUserFormCollection.OrderBy(x => x.ReportDate).ToList();
                    var tasks = preUseCheckUserFormCollection.Select(preUseCheckUserForm => SyncLocalToServer(preUseCheckUserForm, false, debugRequest, true)).ToArray();
                    await Task.WhenAll(tasks);
                }
                // Pruning follows the submissions, so forms just marked as synced can already be
                // counted.
                await Task.Factory.StartNew(() => MaintainLastFiveChecksInDatabase());
            }catch(Exception ex)
            {
                ConsoleWriter.WriteException(ex);
            }
        }

        /// <summary>
        /// Shared by every instance; true while a per-form sync is submitting a form.
        /// </summary>
        static bool syncRunning = false;
        static object syncLock = new object();
        /// <summary>
        /// Details for debug submissions; SendDebugInformation replaces it and the per-form sync
        /// reads it when debugRequest is true.
        /// </summary>
        ObviLio.Utilities.DebugInformation debugInformation = new ObviLio.Utilities.DebugInformation();
        /// <summary>
        /// Submits one form. It takes the static gate; if another sync holds it, only a form with
        /// IsSynced 4 is changed, reset to NOT_SYNCED and stored so a later pass selects it.
        /// Otherwise the form is marked SYNC_IN_PROGRESS and stored, mapped to a report by Type,
        /// serialized to XML and sent with SubmitForm; a positive reply is the server id and leads
        /// to SetPreUseCheckFormAsSynced. Every failure path, or a status still at
        /// SYNC_IN_PROGRESS, ends with the form reset to NOT_SYNCED.
        /// </summary>
        public virtual async Task SyncLocalToServer(ObviLio.Data.PreUseCheckUserForm preUseCheckUserForm, bool isLocationRequired = true, bool debugRequest = false, bool downloadPDF = false, string pdfDownloadPath = null)
        {
            string xmlString;
            bool IsFailed = false;
            LoadDataSoapClient _webService = null;
            // Only the call that raised syncRunning lowers it again.
            bool syncInProgress = false;
            try
            {
                lock (syncLock)
                {
                    // Checking and setting the flag inside one lock means exactly one of several
                    // simultaneous callers sees it clear and goes on.
                    if (syncRunning) syncInProgress = true;
                    syncRunning = true;
                }
                if (syncInProgress && preUseCheckUserForm.IsSynced == 4)//4 - Ready to sync
                {
                    preUseCheckUserForm.IsSynced = (int)SyncStatus.NOT_SYNCED;
                    await UpdatePreUseCheckUserForm(preUseCheckUserForm);
                    return;
                }
                if (syncInProgress) return;
                if (preUseCheckUserForm != null)
                {
                    Console.WriteLine($"ObviLio.API.SELRALINLocalService.SyncLocalToServer (1 form) - [isLocationRequired={isLocationRequired}] " +
                        $"[debugRequest={debugRequest}] [downloadPDF={downloadPDF}]");
                    Console.WriteLine("Form: " + preUseCheckUserForm?.ToString());
                    xmlString = string.Empty;
                    XmlWriterSettings settings = new XmlWriterSettings
                    {
                        Indent = true,
                        IndentChars = "    ",
                        Encoding = Encoding.UTF8
                    };
                    try
                    {
                        //Marking as syncing to avoid SyncLocalToServer to be executed for this form.
                        preUseCheckUserForm.IsSynced = (int)SyncStatus.SYNC_IN_PROGRESS;

                        // The status change must reach the database before anything is sent; if no
                        // row is updated nothing is submitted, and the finally block sees
                        // SYNC_IN_PROGRESS and resets the form.
                        if (await UpdatePreUseCheckUserForm(preUseCheckUserForm) > 0)
                        {
                            Operational_Data.IReport report = ResolveReportType(preUseCheckUserForm);
                            xmlString = SerializeToXml(report, settings);
                            // An empty XML string counts as a failure and nothing is sent.
                            if (!string.IsNullOrWhiteSpace(xmlString))
                            {
                                try
                                {
                                    _webService = new LoadDataSoapClient(LoadDataSoapClient.EndpointConfiguration.LoadDataSoap12,GlobalCache.Resolve<AppConfig>().ServerURL);
                                    try
                                    { 
                                        Console.WriteLine($"ObviLio.API.SELRALINLocalService.SyncLocalToServer xmlString:");
                                        Console.WriteLine(xmlString);
                                        // SubmitForm is a blocking SOAP call run on a pool thread;
                                        // a positive value is the id the server gave the form.
                                        var result = await Task.Factory.StartNew(() => _webService.SubmitForm(xmlString, preUseCheckUserForm.Type));
                                        if (result > 0)
                                        {
                                            preUseCheckUserForm.ServerId = result;
                                            // SetPreUseCheckFormAsSynced sets IsSynced to SYNCED
                                            // before its first await, so the finally block below
                                            // already sees SYNCED and leaves the form alone.
                                            SetPreUseCheckFormAsSynced(preUseCheckUserForm, pdfDownloadPath, downloadPDF);
                                            // The XML is cleared after a successful submit, so the
                                            // debug report below carries the XML only when the
                                            // submit failed.
                                            xmlString = string.Empty;
                                        }
                                        else
                                        {
                                            IsFailed = true;
                                        }                                      
                                    }
                                    catch (Exception ex)
                                    {
                                        ConsoleWriter.WriteException(ex);
                                        IsFailed = true;
                                    }
                                    // The debug report is sent whether or not the submit worked;
                                    // an exception from it reaches the outer catch and marks the
                                    // sync as failed.
                                    if (debugRequest == true)
                                    {
                                        if (report != null && report.UserId != 0)
                                        {
                                            debugInformation.CustomerName = "User ID - " + report.UserId.ToString();
                                            debugInformation.LoginDetails = "Login: " + report.UserName + " SiteID: " + report.SiteID;
                                        }
                                        else
                                        {
                                            // Without a report user id, both debug fields carry
                                            // the login details the caller supplied.
                                            debugInformation.CustomerName = debugInformation.LoginDetails;
                                        }
                                        await Task.Factory.StartNew(() => _webService.SubmitDebugReport(
                                           xmlString,
                                           preUseCheckUserForm.Type,
                                           debugInformation.LoginDetails,
                                           debugInformation.CustomerName,
                                           debugInformation.FormatInformation(),debugInformation.AppInfo
                                           ));
                                             
                                    }
                                }
                                catch (Exception ex)
                                {
                                    IsFailed = true;
                                    ConsoleWriter.WriteException(ex);
                                }
                            }
                            else
                            {
                                IsFailed = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        IsFailed = true;
                        ConsoleWriter.WriteException(ex);
                    }
                    finally
                    {
                        // Resets the form on any failure and also when it never left
                        // SYNC_IN_PROGRESS, for example when the server returned 0.
                        if (IsFailed || preUseCheckUserForm.IsSynced == (int)SyncStatus.SYNC_IN_PROGRESS)
                        {
                            IsFailed = false;
                            Console.Write("Sync failed - setting form [" + preUseCheckUserForm.ToString() +
                                "] back to NOT_SYNCED");
                            preUseCheckUserForm.IsSynced = (int)SyncStatus.NOT_SYNCED;
                            UpdatePreUseCheckUserForm(preUseCheckUserForm);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleWriter.WriteException(ex);
            }
            finally
            {
                if (!syncInProgress) syncRunning = false;
            }
            
        }

        /// <summary>
        /// Marks the form SYNCED in memory and in the database, then, when downloadPDF is true and
        /// the update stored a row, downloads the report PDF. The status is set before the first
        /// await, so the caller sees SYNCED as soon as this returns.
        /// </summary>
        private async void SetPreUseCheckFormAsSynced(ObviLio.Data.PreUseCheckUserForm preUseCheckUserForm, string pdfDownloadPath, bool downloadPDF=false)
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.SetPreUseCheckFormAsSynced - [downloadPDF={downloadPDF}]");
            if (preUseCheckUserForm != null)
            {
                preUseCheckUserForm.IsSynced = (int)SyncStatus.SYNCED;
                var preUseCheckFormResponse = await Task.Factory.StartNew(() => UpdateAnyObjectToDatabase(preUseCheckUserForm));
                if (preUseCheckFormResponse.Result > 0 & downloadPDF == true)
                {
                    await DownLoadReportPDF(preUseCheckUserForm, pdfDownloadPath);
                }
            }
        }
        /// <summary>
        /// Downloads the server-generated PDF of a submitted form into documentsPath and returns 1
        /// when the file was written, 0 otherwise. It needs the login service and the form owner's
        /// account, looked up by the form's user name and site, because the account's password goes
        /// into the request. The file name joins the form Id and CheckStartTime: Id 31 gives
        /// 31_Report_ followed by twelve digits of year, month, day, hour and minute, then .pdf.
        /// </summary>
        public virtual async Task<int> DownLoadReportPDF(ObviLio.Data.PreUseCheckUserForm preUseCheckUserForm, string documentsPath)
        {
            Console.WriteLine("ObviLio.API.SELRALINLovalService.DownLoadReportPDF - [preUseCheckUserForm="+preUseCheckUserForm?.Title+"]");
            if (preUseCheckUserForm == null)
            {
                return 0;
            }
            //Login service
            ILoginService service = ServiceContainer.Resolve<ILoginService>();
            if (service == null)
            {
                return 0;
            }
            //Getting User Details
            var staff = (await Task.Factory.StartNew(() => service.GetAppUserAsync(preUseCheckUserForm.UserName, preUseCheckUserForm.SiteID))).Result;
            if (staff == null)
            {
                return 0;
            }
            string downloadFileName = $"{preUseCheckUserForm.Id}_Report_{preUseCheckUserForm.CheckStartTime:yyyyMMddHHmm}.pdf";
            //Download PDF file
            string filePath = Path.Combine(documentsPath, downloadFileName);
            //pdf generation api, all 4 paramaters are required.
            Uri source = new Uri(string.Format((string.IsNullOrWhiteSpace(GlobalCache.Resolve<AppConfig>().ServerPDFURL) ? "SERVER_PDF_URL" : GlobalCache.Resolve<AppConfig>().ServerPDFURL) + "?id={0}&username={1}&pin={2}&siteid={3}",
                preUseCheckUserForm.ServerId, preUseCheckUserForm.UserName, staff.Password, staff.SiteID));

            try
            {
                using (WebClient client = new WebClient())
                {
                    // A failed download is logged and reported as 0 rather than thrown.
                    client.DownloadFile(source, filePath);
                }
                return 1;
            }
            catch (Exception ex) {
                ConsoleWriter.WriteException(ex);
                return 0;
            }
            
        }
        /// <summary>
        /// Returns the local forms awaiting sync, those NOT_SYNCED or still SYNC_IN_PROGRESS, each
        /// with its items, issues and references loaded. Including SYNC_IN_PROGRESS lets a form
        /// left in that state by an interrupted sync be tried again. Gives null for an empty table
        /// and an empty list when nothing is pending.
        /// </summary>
        public async Task<List<ObviLio.Data.PreUseCheckUserForm>> FindLocalSyncingObject(CancellationToken cancellationToken = default(CancellationToken))
        {
            Console.WriteLine("ObviLio.API.SELRALINLocalService.FindLocalSyncingObject");
            var preUseCheckUserForms = await ObviLio.DB.Database.GetConnection(cancellationToken)
                .Table<ObviLio.Data.PreUseCheckUserForm>().OrderBy(i => i.Id).ToListAsync();
            if (preUseCheckUserForms == null)
            {
                return null;
            }
            if (preUseCheckUserForms.Count <= 0)
            {
                return null;
            }
            List<ObviLio.Data.PreUseCheckUserForm> preUseCheckUserFormCollection = new List<ObviLio.Data.PreUseCheckUserForm>();
            //Find all localy saved preusecheckforms that havent been synced yet
            // IsSynce - 0- "", 1- synced, 2- not synced
            var formsToSync = preUseCheckUserForms.Where(f => f.IsSynced == (int)SyncStatus.NOT_SYNCED || f.IsSynced == (int)SyncStatus.SYNC_IN_PROGRESS);
            //Find all not synced items for this form.
            if (formsToSync != null)
            {
                foreach (var formToSync in formsToSync)
                {
                    // Items are loaded through the wrapper so each one also brings its issues and
                    // references into the report mapped later.
                    formToSync.UserFormItems = await GetPreUseCheckUserFormItemsAsync(formToSync.Id);
                    if(formToSync.UserFormItems != null)
                    {
                        preUseCheckUserFormCollection.Add(formToSync);
                    }
                }
            }
            return preUseCheckUserFormCollection;
        }
        /// <summary>
        /// Inserts any entity and returns the inserted row count; callers treat a count above 0 as
        /// success and then read the object's Id as the new key.
        /// </summary>
        public Task<int> SaveAnyObjectToDatabase(object anyObject,CancellationToken cancellationToken = default(CancellationToken))
        {
            return ObviLio.DB.Database.GetConnection(cancellationToken)
                .InsertAsync(anyObject);
        }
        /// <summary>
        /// Updates any entity and returns the updated row count, which callers compare with 0.
        /// </summary>
        public Task<int> UpdateAnyObjectToDatabase(object anyObject, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ObviLio.DB.Database.GetConnection(cancellationToken)
                .UpdateAsync(anyObject);
        }
       
        /// <summary>
        /// Stores debugInfo in the shared field and runs a full sync with debugRequest set, so each
        /// submitted form is also reported with these details. True only means the sync was
        /// started, since SyncLocalToServer logs its own errors instead of throwing them here. A
        /// null debugInfo still replaces the field and gives false.
        /// </summary>
        public async Task<bool> SendDebugInformation(ObviLio.Utilities.DebugInformation debugInfo)
        {
            bool success = false;
            debugInformation = debugInfo;
            if (debugInformation != null)
            {
                try
                {
                    await Task.Factory.StartNew(() => SyncLocalToServer(true));
                    success = true;
                }
                catch (Exception ex)
                {
                    ConsoleWriter.WriteException(ex);
                }
            }
            return success;
        }

        private ObviLio.Operational_Data.IReport ResolveReportType(ObviLio.Data.PreUseCheckUserForm form)
        {
            ObviLio.Operational_Data.IReport report;
            // Matching is on the lower-cased Type: "Mileage" maps to the odometer report, "DEFECT"
            // to the defect report, and any other value to the check report.
            switch (form.Type.ToLower())
            {
                case "mileage":
                    report = ObviLio.Operational_Data.Mapper.MapReportOdometer(form);
                    break;
                case "defect":
                    report = ObviLio.Operational_Data.Mapper.MapReportDefect(form);
                    break;
                default:
                    report = ObviLio.Operational_Data.Mapper.MapReportCheck(form);
                    break;
            }
            return report;
        }

        /// <summary>
        /// Serializes the report with an XmlSerializer built for its runtime type, so members of
        /// the concrete report class are written, using the indenting settings from the caller.
        /// Returns the XML text, or an empty string when nothing was written.
        /// </summary>
        private string SerializeToXml(ObviLio.Operational_Data.IReport report, XmlWriterSettings settings)
        {
            string xmlString = String.Empty;
            Type reportType = report.GetType();
            if (report != null)
            {
                var xmlSerializer = new XmlSerializer(reportType);
                using (StringWriter textWriter = new StringWriter())
                {
                    using (var xmlWriter = XmlWriter.Create(textWriter, settings))
                    {
                        xmlSerializer.Serialize(xmlWriter, report);
                    }
                    // The XmlWriter has been disposed at this point, which flushes its buffered
                    // output into the StringWriter before the text is read.
                    xmlString = textWriter.ToString();
                    
                }
            }
            return xmlString;
        }

        /// <summary>
        /// Deletes every stored template form of one site, one row at a time. Being async void, it
        /// returns before the deletions finish and its exceptions do not reach the caller.
        /// </summary>
        public async void DeleteLocalForms(string siteId, CancellationToken cancellationToken)
        {
            var existForms = await ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckTemplateForm>().Where(i => i.SiteID == siteId).ToListAsync();
            foreach (var form in existForms)
            {
                await ObviLio.DB.Database
                    .GetConnection(cancellationToken).DeleteAsync(form);
            }
        }

        /// <summary>
        /// Deletes stored template forms whose TemplateFormId is in formIds, one row at a time; an
        /// empty list matches nothing. Being async void, it returns before the deletions finish.
        /// </summary>
        public async void DeleteLocalForm(List<long> formIds, CancellationToken cancellationToken)
        {
            var existForms = await ObviLio.DB.Database.GetConnection(cancellationToken).Table<ObviLio.Data.PreUseCheckTemplateForm>().Where(i => formIds.Contains(i.TemplateFormId)).ToListAsync();
            foreach (var form in existForms)
            {
                await ObviLio.DB.Database
                    .GetConnection(cancellationToken).DeleteAsync(form);
            }
        }

        //--------------------- START Generic methods in use by GALMEREXHelperClasses
        public virtual Task<int> DownLoadReportPDF(ObviLio.Data.PreUseCheckUserForm preUseCheckUserForm)//GENERIC METHOD
        {
            // The base version always throws; the overload taking a documents path performs the
            // download.
            throw new NotImplementedException("Implemented in platform specific instance of SELRALINLocalService");
        }
        //--------------------- END Generic methods in use by GALMEREXHelperClasses
    }
}
