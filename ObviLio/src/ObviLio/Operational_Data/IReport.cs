/*
 * Declares the read-write properties every report shares: user, site, two timestamps, type,
 * registration, position and signature.
 */
namespace ObviLio.Operational_Data {
    using System;

    #region IReport
    /// <summary>
    /// Common data of a report.
    /// </summary>
    public interface IReport {
        long UserId { get; set; }

        string UserName { get; set; }

        string SiteID { get; set; }

        DateTime TimeStamp { get; set; }

        DateTime ReportDate { get; set; }

        string Type { get; set; }

        string Reg { get; set; }

        double Latitude { get; set; }

        double Longitude { get; set; }

        /// <summary>
        /// Signature is held as a string, with SaveSignature as a separate boolean.
        /// </summary>
        string Signature { get; set; }

        bool SaveSignature { get; set; }
    }
    #endregion
}
