using System;
using Android.Net;
using Android.App;
using FenviRio.Classes;

namespace FenviRio
{
    public class NetworkStatusMonitor
    {
        private static NetworkState _state;
        private static readonly object stateLock = new object();
        /// <summary>
        /// Every read queries the system again, so the value is never stale. It must be read on a
        /// thread where a system call is acceptable; reads on two threads take turns.
        /// </summary>
        public static NetworkState State
        {
            get
            {
                lock (stateLock)
                {
                    UpdateNetworkStatus();
                    return _state;
                }
            }
        }

        public static void UpdateNetworkStatus()
        {
            // Starts at Unknown. A null ConnectivityManager would throw at the next line before
            // any other state is set.
            _state = NetworkState.Unknown;
            var connectivityManager = Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService) as ConnectivityManager;
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            if (activeConnection == null)
            {
                _state = NetworkState.Disconnected;
                return;
            }
            if (activeConnection.IsConnectedOrConnecting)
            {
                // Any connected type other than WiFi, Ethernet for example, is reported as
                // ConnectedData.
                _state = (activeConnection.Type == ConnectivityType.Wifi) ? NetworkState.ConnectedWifi : NetworkState.ConnectedData;
            }
            else
            {
                _state = NetworkState.Disconnected;
            }
        }
    }
}
