using Android.Graphics;
using Android.Media;
using Android.Util;
using Android.Content;

namespace FenviRio.Helpers
{
    public static class BitmapHelpers
    {
        public static Bitmap LoadAndResizeBitmap (this string fileName, int width, int height)
        {
            // First we get the the dimensions of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            // With InJustDecodeBounds set, only OutWidth and OutHeight are filled in and no pixels
            // are decoded.
            BitmapFactory.DecodeFile (fileName, options);

            // Next we calculate the ratio that we need to resize the image by
            // in order to fit the requested dimensions.
            int outHeight = options.OutHeight;
            int outWidth = options.OutWidth;
            int inSampleSize = 1;

            if (outHeight > height || outWidth > width) {
                // The factor comes from the shorter side. Example: a 4000x3000 file for 800x600
                // gives 3000/600 = 5. Integer division can give 0, and BitmapFactory treats that
                // as 1.
                inSampleSize = outWidth > outHeight
                                   ? outHeight / height
                                   : outWidth / width;
            }

            // Now we will load the image and have BitmapFactory resize it for us.
            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeFile (fileName, options);
        }
    }
}
