/*
 * Shows only the underdevelopment_fragment layout, inflated without a parent, and retains the
 * instance across configuration changes.
 */
using Android.OS;
using Android.Views;

using AndroidX.Fragment.App;

using R = FenviRio.Resource;

namespace FenviRio.Fragments
{
    public class UnderDevelopmentFragment : Fragment
    {
        public UnderDevelopmentFragment()
        {
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(R.Layout.underdevelopment_fragment, null); ;
        }
    }
}
