/*
 * Shows stored pre-use check forms in a grid and opens a viewer for the one tapped. The adapter is
 * built with the host activity and holds the form list; a tap passes that entry's Title and
 * ImageUrl as intent extras.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviRio.Adapters;
using Android.Content;

using R = FenviRio.Resource;

using AndroidX.Fragment.App;

using ObviLio.Data;
using ObviLio.Cache;

namespace FenviRio.Fragments
{
    public class BrowsePreUseCheckUserFormsFragment : Fragment
    {
        private GridView gridView;

        private PreUseCheckUserFormAdapter adapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Setting HasOptionsMenu lets the fragment add items to the activity's options menu.
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(R.Layout.browsepreusecheckuserform_fragments, null);
            gridView = view.FindViewById<GridView>(R.Id.gridView);
            gridView.ItemClick += GridOnItemClick;

            adapter = new PreUseCheckUserFormAdapter(Activity, 81);
            gridView.Adapter = adapter;
            return view;
        }

        private void GridOnItemClick(object sender,
        AdapterView.ItemClickEventArgs itemClickEventArgs)
        {

            var intent = new Intent(Activity, typeof(ViewPreUseCheckActivity));
            // The click position indexes the adapter's m_PreUseCheckUserForms directly, so that
            // list must stay in the grid's order.
            intent.PutExtra("Title", adapter.m_PreUseCheckUserForms[itemClickEventArgs.Position].Title);
            intent.PutExtra("Image", adapter.m_PreUseCheckUserForms[itemClickEventArgs.Position].ImageUrl);
            StartActivity(intent);
        }

        public BrowsePreUseCheckUserFormsFragment()
        {
            // This is required, else app crashes in Oritentation
            RetainInstance = true;
        }
    }
}
