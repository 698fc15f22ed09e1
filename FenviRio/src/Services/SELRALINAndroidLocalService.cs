/*
 * The Android side of the local form service. It builds a new pre-use check form from the first
 * template returned for an ID, and registers that template's decoded vehicle picture in the global
 * cache, where the vehicle view's constructor resolves it. For syncs and PDF downloads it passes
 * the public Downloads directory to the base service. Before a sync it copies the last stored
 * location into the form when location is required and allowed.
 */
using Android.App;
using ObviLio.Data;
using ObviLio.API;
using ObviLio.Services;

namespace FenviRio.Services
{
    internal class SELRALINAndroidLocalService : SELRALINLocalCoreService, IR2CLocalService
    {
     
        public PreUseCheckUserForm CreateUserFormUsingTemplate(long templateID)
        {
            Console.WriteLine($"ObviLio.API.SELRALINLocalService.CreateUserFormUsingTemplate - [templateID={templateID}]");

          
            PreUseCheckUserForm preUseCheckUserForm = null;
            var getRequest = GetPreUseCheckTemplateFormsAsync(templateID);
            // Blocks the calling thread until the templates arrive.
            getRequest.Wait();
            if (getRequest.Result != null)
            {
                var formTemplates = getRequest.Result;
               
                if (formTemplates != null && formTemplates.Count() > 0)
                {
                    // Only the first template returned is used.
                    var formTemplate = formTemplates.ElementAt(0);

                    Android.Graphics.Bitmap vehiclebitmap = null;
                    // Decodes the template's base64 picture so the vehicle view can draw it.
                    var fileStream = new MemoryStream(Convert.FromBase64String(formTemplate.VehicleImage ?? ""))  { Position = 0 };
                    vehiclebitmap = Android.Graphics.BitmapFactory.DecodeStream(fileStream);
                    fileStream.Close();
                    ObviLio.Cache.GlobalCache.Register<Android.Graphics.Bitmap>(vehiclebitmap);

                    // A new form starts incomplete and pending sync, with its identifiers and
                    // signature setting copied from the template.
                    preUseCheckUserForm = new PreUseCheckUserForm()
                    {
                        TemplateFormId = formTemplate.TemplateFormId,
                        Title = formTemplate.Title,                    
                        SiteID = formTemplate.SiteID,
                        Type = "DriverPreUseCheck",
                        Status = (int)Status.InComplete,
                        IsSynced = (int)UserFormSyncStatus.PendingSync,
                        DoubleSignature = formTemplate.DoubleSignature
                    };
                   
                }
            }


            return preUseCheckUserForm;
        }

        public override async Task SyncLocalToServer(PreUseCheckUserForm preUseCheckUserForm, bool isLocationRequired = true, bool debugRequest = false, bool downloadPDF = false, string pdfDownloadPath = null)
        {            
            if (isLocationRequired && Classes.GALMEREXSettings.GetIsLocationAllowed())
            {
                var latitude = Classes.GALMEREXSettings.GetLastLatitude();
                var longitude = Classes.GALMEREXSettings.GetLastLongitude();
                // A zero latitude or longitude counts as no stored position, and the form's
                // coordinates are left untouched.
                if (latitude != 0 && longitude != 0){
                    preUseCheckUserForm.Latitude = latitude;
                    preUseCheckUserForm.Longitude = longitude;
                }
            }


            // The pdfDownloadPath argument is replaced by the Downloads directory before calling
            // the base.
            var downloadPath = global::Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path;            
            await base.SyncLocalToServer(preUseCheckUserForm, isLocationRequired,  debugRequest, downloadPDF, downloadPath);
        }

        public override async Task<int> DownLoadReportPDF(PreUseCheckUserForm preUseCheckUserForm, string documentsPath)
        {
            // The documentsPath argument is ignored; the Downloads directory is used instead.
            return await DownLoadReportPDF(preUseCheckUserForm);
        }

        public override async Task<int> DownLoadReportPDF(PreUseCheckUserForm preUseCheckUserForm)
        {
            string pathToDownloadFile = global::Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path;           
            return await base.DownLoadReportPDF(preUseCheckUserForm, pathToDownloadFile);
        }
    }
}
