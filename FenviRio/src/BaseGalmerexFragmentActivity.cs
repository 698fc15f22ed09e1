/*
 * Base fragment activity that lets screens take a defect photo, load it back scaled and upright,
 * cap the total image bytes per form, and store the device location in shared preferences. Photos
 * follow a fixed order: CreateDirectoryForPictures sets _dir, TakeAPicture creates _file inside it
 * and launches the camera, and LoadDefectImage later decodes _file, rotates it by its EXIF tag and
 * passes it to the DecodeDefectImage hook for subclasses. InitializeLocationManager registers this
 * activity as listener, and OnLocationChanged writes latitude and longitude to preferences,
 * stopping after the first fix when CancelTracking is set.
 */
using System;
using Android.Content;
using Android.Graphics;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using AndroidX.ExifInterface.Media;
using Android.Locations;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using ObviLio.Data;
using ObviLio.Utilities;
using FenviRio.Classes;
using Java.IO;
using ObviLio.Cache;

namespace FenviRio
{
    /// <summary>
    /// Carries one captured barcode string, set once in the constructor and read-only afterwards.
    /// </summary>
    public class BarcodeCapturedEventArgs
    {
        public BarcodeCapturedEventArgs(string barcodeCaptured)
        {
            BarcodeCaptured = barcodeCaptured;
        }


        public string BarcodeCaptured { get; }
    }



    public class BaseGalmerexFragmentActivity : FragmentActivity, ILocationListener
    {
        /// <summary>
        /// _dir is the picture folder set by CreateDirectoryForPictures, and _file is the latest
        /// photo target shared by TakeAPicture, RotateImageIfRequired and LoadDefectImage.
        /// </summary>
        private File _dir;
        internal File _file;
        internal GALMEREXLocationManager _locationManager;
        internal PreUseCheckUserForm preUseCheckUserForm;

        /// <summary>
        /// Releases the Java file wrappers after base disposal; either may be null if no picture
        /// flow ran.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            _dir?.Dispose();
            _file?.Dispose();
        }

        /// <summary>
        /// When true, OnLocationChanged unregisters the listener after storing one fix;
        /// InitializeLocationManager overwrites it from getLocationOnce.
        /// </summary>
        public bool CancelTracking { get; set; } = true;

        /// <summary>
        /// Returns a new private preferences handle on each access, keyed by the application name
        /// setting.
        /// </summary>
        public ISharedPreferences SharedPreferences
        {
            get { return ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private); }
        }

        /// <summary>
        /// Asks the package manager for activities that accept the image capture action with the
        /// default category; false means no camera app can be launched.
        /// </summary>
        internal bool IsThereAnAppToTakePictures()
        {
            var intent = new Intent("android.media.action.IMAGE_CAPTURE");

            var availableActivities = PackageManager.QueryIntentActivities(intent,
                Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);

            return availableActivities != null && availableActivities.Count > 0;
        }

        /// <summary>
        /// Creates a shared GALMEREX folder under public Pictures; must run before TakeAPicture, which
        /// builds the file inside it.
        /// </summary>
        internal void CreateDirectoryForPictures()
        {
            _dir = new File(
                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures),
                "GALMEREX");
            if (!_dir.Exists())
            {
                _dir.Mkdirs();
            }
        }

       

        /// <summary>
        /// CreateDirectoryForPictures must run first, since the new file is placed in _dir. Each
        /// call uses a GUID-based name, so earlier photos are not overwritten, and replaces _file,
        /// so only the latest photo is loaded later.
        /// </summary>
        internal void TakeAPicture(object sender, EventArgs eventArgs)
        {
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());

            var intent = new Intent("android.media.action.IMAGE_CAPTURE");

            // Create the File where the photo should go

            _file = new File(_dir, $"defect_{Guid.NewGuid()}.jpg");

            var uri = FileProvider.GetUriForFile(this.BaseContext, "com.sysato.galmerex.provider", _file);

            intent.PutExtra(MediaStore.ExtraOutput, uri);

            // The camera app writes through the content URI, so it is granted both read and write
            // access to it.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);

            StartActivityForResult(intent, 0);
        }
       

        /// <summary>
        /// Picks a power-of-two downsampling factor from a bounds-only decode. For a 4000 by 3000
        /// image with a 360 by 240 target, the halves are 2000 and 1500; the loop doubles the
        /// factor to 2, 4 and 8, then stops because 1500 / 8 = 187 is not above 240, returning 8.
        /// Images already within the target return 1.
        /// </summary>
        internal int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            if (height > reqHeight || width > reqWidth)
            {
                int heightRatio = height / 2;
                int widthRatio = width / 2;

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while (heightRatio / inSampleSize > reqHeight && widthRatio / inSampleSize > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        internal void InitializeLocationManager(long minTimeMs = 1000, bool getLocationOnce = true)
        {
            try
            {
                CancelTracking = getLocationOnce;

                if (_locationManager == null)
                    _locationManager = new GALMEREXLocationManager(this);

                // Location is requested unless the preference is explicitly false; a missing key
                // counts as allowed.
                if (SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true))
                {
                    // A disabled provider only triggers the alert; updates are still requested
                    // afterwards.
                    if (!_locationManager.IsLocationProviderEnabled)
                    {
                        _locationManager.BuildAlertMessageNoGps();
                    }

                    // Fixes come from the fused provider at most every minTimeMs milliseconds and
                    // after at least 10 meters of movement, delivered to this activity's
                    // OnLocationChanged.
                    _locationManager.Current.RequestLocationUpdates(LocationManager.FusedProvider, minTimeMs, 10, this);
                }
            }
            catch (Exception e)
            {
                ConsoleWriter.WriteException(e);
            }
        }

        public void OnLocationChanged(Android.Locations.Location location)
        {
            try
            {
                // Coordinates are narrowed to float for storage, and Commit writes synchronously
                // before tracking may be stopped.
                using (var editor = SharedPreferences.Edit())
                {
                    if (editor != null)
                    {
                        editor.PutFloat("PREF_LOCATION_LAT", (float) location.Latitude);
                        editor.PutFloat("PREF_LOCATION_LONG", (float) location.Longitude);
                        editor.Commit();
                    }
                }

                // One-shot mode removes this listener after the first stored fix; otherwise every
                // later fix overwrites the same two keys.
                if (CancelTracking)
                    _locationManager.Current.RemoveUpdates(this);
            }
            catch (Exception e)
            {
                ConsoleWriter.WriteException(e);
            }
        }

        /// <summary>
        /// Reads the orientation tag from _file, so that file must be the one the bitmap was
        /// decoded from. Only the 90, 180 and 270 tags rotate; any other value returns the bitmap
        /// unchanged.
        /// </summary>
        protected Bitmap RotateImageIfRequired(Bitmap img)
        {
            var exif = new AndroidX.ExifInterface.Media.ExifInterface(_file);
            var orientation = exif.GetAttributeInt("Orientation", (int)Orientation.Normal);

            switch (orientation)
            {
                case ((int)Orientation.Rotate90):
                    return RotateImage(img, 90);
                case ((int)Orientation.Rotate180):
                    return RotateImage(img, 180);
                case ((int)Orientation.Rotate270):
                    return RotateImage(img, 270);
                default:
                    return img;
            }
        }

        // Now we are rotating bitmap so as it is showing straight.
        protected Bitmap RotateImage(Bitmap img, int degree)
        {
            // The source bitmap is recycled after copying, so callers must use only the returned
            // bitmap.
            var matrix = new Matrix();
            matrix.PostRotate(degree);
            var rotatedImg = Bitmap.CreateBitmap(img, 0, 0, img.Width, img.Height, matrix, true);
            img.Recycle();
            return rotatedImg;
        }

        /// <summary>
        /// Does nothing when no photo file exists. Decoding runs twice: first with
        /// InJustDecodeBounds to read the image size without allocating pixels, then with the
        /// computed sample size, aiming at a third of the screen in dp.
        /// </summary>
        protected void LoadDefectImage()
        {
            // Get device dimensions
            var displayMetrics = Resources.DisplayMetrics;
            // On a 1080 pixel wide screen at density 3.0 this gives 360 dp, so the sampling target
            // width is 120.
            var width = ConvertPixelsToDp(displayMetrics.WidthPixels);
            var height = ConvertPixelsToDp(displayMetrics.HeightPixels);

            if (_file != null)
            {
                if (_file.Exists())
                {
                    var options = new BitmapFactory.Options();

                    options.InJustDecodeBounds = true;
                    BitmapFactory.DecodeFile(_file.Path, options);
                    
                    options.InSampleSize = CalculateInSampleSize(options, width / 3, height / 3);
                    options.InJustDecodeBounds = false;
                    
                    var bitmap = BitmapFactory.DecodeFile(_file.Path, options);
                    DecodeDefectImage(RotateImageIfRequired(bitmap));
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to show or keep the loaded photo; the base version discards it.
        /// </summary>
        protected virtual void DecodeDefectImage(Bitmap bitmap)
        {
        }

        private int ConvertPixelsToDp(float pixelValue)
        {
            return (int) (pixelValue / Resources.DisplayMetrics.Density);
        }


        /// <summary>
        /// Keeps a running total of image bytes on the cached pre-use check form and accepts a new
        /// image only while the total stays within 3 MiB (3,145,728 bytes). With 3,000,000 already
        /// counted, adding 200,000 gives 3,200,000, so it returns false and leaves the total
        /// unchanged. Returns false when no form can be resolved; a failed lookup is logged, not
        /// thrown.
        /// </summary>
        protected bool CalculateBitMapSize(int ByteAllocated)
        {
            if (preUseCheckUserForm == null)
            {
                try
                {
                    preUseCheckUserForm =
                        GlobalCache.Resolve<PreUseCheckUserForm>();
                }
                catch (Exception ex)
                {
                    ConsoleWriter.WriteException(ex);
                }
            }

            if (preUseCheckUserForm == null)
            {
                return false;
            }

            if (preUseCheckUserForm.AllowedImageSize + ByteAllocated <= 3 * 1024 * 1024)
            {
                preUseCheckUserForm.AllowedImageSize = preUseCheckUserForm.AllowedImageSize + ByteAllocated;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// These listener callbacks are required by ILocationListener and ignore provider and
        /// status changes.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }

    }
}
