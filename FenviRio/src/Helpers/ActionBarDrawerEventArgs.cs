/*
 * Event data for a drawer: the drawer's view, how far it has slid, and a new state value, all set
 * by whoever raises the event.
 */
using System;
using Android.Views;

namespace FenviRio.Helpers
{
    public class ActionBarDrawerEventArgs : EventArgs
    {

        public View DrawerView
        {
            get;
            set;
        }

        public float SlideOffset
        {
            get;
            set;
        }

        public int NewState
        {
            get;
            set;
        }
        
    }
}
