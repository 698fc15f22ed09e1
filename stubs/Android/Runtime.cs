// Stand-in for Android.Runtime (JNI handle types), Android.Manifest permissions and the framework ids in Android.Resource.
using System;
namespace Android.Runtime
{
    /// <summary>
    /// Only DoNotTransfer exists here, while Xamarin's enum also has TransferLocalRef and
    /// TransferGlobalRef.
    /// </summary>
    public enum JniHandleOwnership { DoNotTransfer = 0 }
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}
namespace Android
{
    public sealed class Manifest : Java.Lang.Object
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
    public sealed class Resource : Java.Lang.Object
    {
        public static class Id { public const int Home = 16908332; }
        public static class Layout { public const int SimpleSpinnerItem = 17367048; public const int SimpleSpinnerDropDownItem = 17367049; }
        public static class Drawable { public const int IcDialogInfo = 17301659; }
    }
}
