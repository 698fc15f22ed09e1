/*
 * Re-raises every broadcast this receiver gets as ConnectionStatusChanged with empty arguments, so
 * subscribers must read the new state themselves.
 */
using Android.App;
using Android.Content;
using FenviRio.Classes;

namespace FenviRio
{
    [BroadcastReceiver]
    public class NetworkStatusBroadcastReceiver : BroadcastReceiver
    {
        public event System.EventHandler ConnectionStatusChanged;
        public override void OnReceive(Context context, Intent intent)
        {
            if (ConnectionStatusChanged != null)
            {
                ConnectionStatusChanged(this, System.EventArgs.Empty);
            }
        }
    }
}
