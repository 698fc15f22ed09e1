namespace ObviLio.Utilities
{
    /// <summary>
    /// What a debug report sends about the user, the app and the device.
    /// </summary>
    public class DebugInformation
    {
        public string LoginDetails { get; set; }
        public string CustomerName { get; set; }
        public string AppInfo { get; set; }
        public string SystemDetails { get; set; }
        public string DeviceName { get; set; }
        public string BatteryLevel { get; set; }
        public string BatteryState { get; set; }

        /// <summary>
        /// The device part of the report.
        /// </summary>
        public string FormatInformation()
        {
            return $"System: {SystemDetails}; Device: {DeviceName}; Battery: {BatteryLevel} {BatteryState}";
        }
    }
}
