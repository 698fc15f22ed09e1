/*
 * Holds longitude, latitude and a received timestamp with public setters.
 */
using System;

namespace Helpers
{
    public class GPSInfo
    {
        public long longitude { get; set; }
        public long latitude { get; set; }
        public DateTime receivedTimeStamp { get; set; }
    }
}
