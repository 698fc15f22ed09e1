/*
 * Event arguments that carry an Android IBinder in a settable property.
 */
using System;
using Android.OS;

namespace GALMEREX.Services
{
    public class ServiceConnectedEventArgs : EventArgs
    {
        public IBinder Binder { get; set; }
    }
}
