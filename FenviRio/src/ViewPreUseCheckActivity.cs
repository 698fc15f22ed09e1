/*
 * Shows a page whose heading and activity title come from the launching intent, falling back to a
 * fixed title. Choosing the Up item closes it.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;

namespace FenviRio
{
    [Activity(Label = "SELRALIN GALMEREX", LaunchMode = LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(HomeActivity), ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.HomeActivity")]
    public class ViewPreUseCheckActivity : AndroidX.Fragment.App.FragmentActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Requested before SetContentView, as Android requires for window features.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.viewpreusecheck);
            // The no-title window has no action bar, so there is no Up arrow to set up.
            ActionBar?.SetDisplayHomeAsUpEnabled(true);
            ActionBar?.SetHomeButtonEnabled(true);
            var title = Intent.GetStringExtra("Title");
            var image = Intent.GetStringExtra("Image");
            // A missing, empty or whitespace-only Title extra gets the default, which is used for
            // both the activity title and the header.
            if (string.IsNullOrWhiteSpace(title))
            {
                title = "View PreUse Check";
            }
            Title = title;
            var header = FindViewById<TextView>(Resource.Id.header);
            header.Text = title;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the Up item. Finish closes this screen, and the base handler still runs and
            // its result is returned.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

    }
}
