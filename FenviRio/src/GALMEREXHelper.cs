/*
 * Sets a ListView's height to the measured height of at most its first five rows plus the dividers
 * between them, then requests a new layout. One path adds up named inner layouts of each row. The
 * other measures whole rows against the list's width. Separately, the screen width is turned from
 * pixels into dp to decide whether the device counts as a tablet.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Linq;
using Android.Content.Res;
using Android.Util;

namespace FenviRio
{
    public class GALMEREXHelper
    {
        /// <summary>
        /// Cap on how many rows are measured, so an adapter with eight items still yields a height
        /// for five.
        /// </summary>
        private static int Default_Count = 5;
        public const int TABLET_WIDTH = 600;
        public const int TABLET_HEIGHT = 400;
        public const int PHONE_WIDTH = 300;
        public const int PHONE_HEIGHT = 200;

        public static void SetListViewHeightBasedOnChildren(ListView listView, bool IsFull = false)
        {
            IListAdapter listAdapter = listView.Adapter;
            if (listAdapter == null)
            {
                // pre-condition
                return;
            }

            // A list that is Gone always takes the whole-row measuring path, whatever the caller
            // passed.
            if (listView.Visibility == ViewStates.Gone)
            {
                IsFull = true;
            }

            int listViewHeight = 0;
            // Rows are measured up to the list's current measured width with no height limit, so
            // each reports the height it needs at that width.
            int width = View.MeasureSpec.MakeMeasureSpec(listView.MeasuredWidth, MeasureSpecMode.AtMost);
            int height = View.MeasureSpec.MakeMeasureSpec(listView.MeasuredHeight, MeasureSpecMode.Unspecified);

            int count = listAdapter.Count <= Default_Count ? listAdapter.Count : Default_Count;
            ViewGroup.LayoutParams parameters;

            if (!IsFull)
            {
                // Sum all the children height and add the total dividers height
                for (int i = 0; i < count; i++)
                {
                    View listItem = listAdapter.GetView(i, null, listView);
                    LinearLayout questionLayout = listItem.FindViewById<LinearLayout>(Resource.Id.textContentLayout);
                    LinearLayout answerLayout = listItem.FindViewById<LinearLayout>(Resource.Id.answerLayout);
                    listItem.Measure(0, 0);
                    if (questionLayout != null)
                    {
                        // With fewer than three rows, each row counts question plus answer height,
                        // or twice the question height when the answer layout is missing or 0
                        // tall; two rows with 40-pixel questions and empty answers add 160.
                        if (count < 3)
                        {
                            if (answerLayout != null && answerLayout.MeasuredHeight > 0)
                            {
                                listViewHeight += questionLayout.MeasuredHeight + answerLayout.MeasuredHeight;
                            }
                            else
                            {
                                listViewHeight += (questionLayout.MeasuredHeight * 2);
                            }
                        }
                        else
                        {
                            listViewHeight += questionLayout.MeasuredHeight;
                        }
                    }
                    else
                    {
                        // Rows without the question layout count a flat 75 pixels.
                        listViewHeight += 75;
                    }
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    View listItem = listAdapter.GetView(i, null, listView);
                    listItem.Measure(width, height);
                    listViewHeight += listItem.MeasuredHeight;
                }
            }

            parameters = listView.LayoutParameters;
            // Dividers are added between the measured rows only, and none for an empty list.
            parameters.Height = listViewHeight + (listView.DividerHeight * Math.Max(count - 1, 0));
            listView.LayoutParameters = parameters;
            listView.RequestLayout();
        }

        /// <summary>
        /// Divides by the display density and truncates, so 1080 px at density 2.625 gives 411 dp.
        /// </summary>
        private static int ConvertPixelsToDp(Resources resources, float pixelValue)
        {
            return (int)(pixelValue / resources.DisplayMetrics.Density);
        }

        public static bool DetectDeviceIsTablet(Resources resources)
        {
            DisplayMetrics displayMetrics = resources.DisplayMetrics;

            int width = ConvertPixelsToDp(resources, displayMetrics.WidthPixels);
            int height = ConvertPixelsToDp(resources, displayMetrics.HeightPixels);

            // Only the width decides, and it follows the current orientation; 1200 px at density 2
            // gives 600 dp and counts as a tablet.
            if (width >= TABLET_WIDTH)
            {
                return true;
            }

            return false;
        }
    }
}
