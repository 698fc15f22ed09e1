using System;
using System.Threading;
using ObviLio.Services;
using ObviLio.Utilities;

namespace ObviLio.SyncManager
{
    /// <summary>
    /// Uploads saved checks in the background: created by the first read of Instance, it asks
    /// the local service every minute to sync what is not synced yet.
    /// </summary>
    public class GALMEREXSyncManager
    {
        static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);
        static readonly Lazy<GALMEREXSyncManager> instance = new Lazy<GALMEREXSyncManager>(() => new GALMEREXSyncManager());
        readonly Timer timer;

        public static GALMEREXSyncManager Instance => instance.Value;

        GALMEREXSyncManager()
        {
            timer = new Timer(_ => Sync(), null, Interval, Interval);
        }

        void Sync()
        {
            try
            {
                ServiceContainer.Resolve<IR2CLocalService>()?.DoSyncLocalToServer();
            }
            catch (Exception ex)
            {
                ConsoleWriter.WriteException(ex);
            }
        }
    }
}
