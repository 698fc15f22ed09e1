/*
 * Supplies the rows of a menu list from a fixed array of menu titles, one row per entry, with the
 * row index as the item id. GetView inflates a row layout only when no recycled view is given. It
 * stores a holder with the title TextView in the row's Tag and reuses that holder for recycled
 * rows, so FindViewById runs once per row view. Rows whose title is one of two report phrases get
 * a lighter tint than the rest.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using FenviRio;

using Java.Lang;

using R = FenviRio.Resource;
using AndroidX.Fragment.App;

namespace FenviRio.Adapters
{
    public class MenuAdapter : BaseAdapter<string>
    {
        AndroidX.Fragment.App.Fragment fragment;
        string[] applicationMenus;
        public MenuAdapter(AndroidX.Fragment.App.Fragment _fragment, string[] _applicationMenus)
        {
            fragment = _fragment;
            applicationMenus = _applicationMenus;
        }

        public override string this[int position]
        {
            get
            {
                return applicationMenus[position];
            }
        }

        public override int Count
        {
            get
            {
                return applicationMenus.Length;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MenuAdapterWrapper myHolder = null;

            View row = convertView;

            if(convertView ==null)
            {
                // Inflating with the parent but attachToRoot false gives the row the parent's
                // layout params without adding it to the parent; the list adds it itself.
                row = convertView ?? LayoutInflater.From(fragment.Activity.ApplicationContext).Inflate(R.Layout.appmenuitemlist_fragment, parent, false);
                if (row == null) return null;
                myHolder = new MenuAdapterWrapper
                {
                    position = position,
                    txtMenuName = row.FindViewById<TextView>(R.Id.textView_menu_name)
                };
                row.Tag = myHolder;
            }
            else
            {
                myHolder = row.Tag as MenuAdapterWrapper;
            }

            myHolder.position =  position;

            var menu = this[position];
            if (!string.IsNullOrWhiteSpace(menu))
            {
                // The match ignores case, so "Report Damage" and "REPORT DAMAGE" both take the
                // tint; the else branch resets recycled rows back to white.
                if (menu.ToLower() == "report damage" ||
                    menu.ToLower() == "report an accident")
                {
                    myHolder.txtMenuName.SetTextColor(Color.ParseColor("#D6DBE9"));
                }
                else
                {
                    myHolder.txtMenuName.SetTextColor(Color.White);
                }
                myHolder.txtMenuName.Text = menu;
            }

            return row;
        }

        internal class MenuAdapterWrapper : Java.Lang.Object
        {
            public int position { get; set; }
            public TextView txtMenuName { get; set; }
        }
    }
}
