namespace ObviLio.Operational_Data {
    using System;
    using System.Collections.Generic;

    #region Report
    /// <summary>
    /// What every report sends: the IReport data plus who filled it in and the vehicle reading.
    /// </summary>
    public abstract class Report : IReport {
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string SiteID { get; set; }
        public DateTime TimeStamp { get; set; }
        public DateTime ReportDate { get; set; }
        public string Type { get; set; }
        public string Reg { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Signature { get; set; }
        public bool SaveSignature { get; set; }
        public string DisplayName { get; set; }
        public string AutoLoginID { get; set; }
        public int Status { get; set; }
        public string OdometerReading { get; set; }
        public Units? Unit { get; set; }
        public bool? IsRoadWorthy { get; set; }
    }
    #endregion

    #region ReportCheck
    /// <summary>
    /// A pre-use check: the template's questions with their answers and defects.
    /// </summary>
    public class ReportCheck : Report {
        /// <summary>
        /// Server id of the template form.
        /// </summary>
        public long TemplateFormId { get; set; }
        public string Title { get; set; }
        public DateTime CheckStartTime { get; set; }
        /// <summary>
        /// Seconds from the start of the check to the signature.
        /// </summary>
        public int? TimeTaken { get; set; }
        public bool DoubleSignature { get; set; }
        public string SecondSignature { get; set; }
        public string SecondSignatureName { get; set; }
        public bool SaveSecondSignature { get; set; }
        public List<ReportItem> Items { get; set; } = new List<ReportItem>();
    }
    #endregion

    #region ReportDefect
    /// <summary>
    /// A defect the driver reported outside a check.
    /// </summary>
    public class ReportDefect : Report {
        public string Title { get; set; }
        /// <summary>
        /// Reference the defect is filed under ("Q1").
        /// </summary>
        public string ReferenceId { get; set; }
        public int? TimeTaken { get; set; }
        public List<ReportIssue> Issues { get; set; } = new List<ReportIssue>();
    }
    #endregion

    #region ReportOdometer
    /// <summary>
    /// A mileage or hours reading; its data is all in Report.
    /// </summary>
    public class ReportOdometer : Report {
    }
    #endregion

    #region ReportItem
    /// <summary>
    /// One answered question of a check.
    /// </summary>
    public class ReportItem {
        /// <summary>
        /// Server id of the question.
        /// </summary>
        public long ItemId { get; set; }
        public string Title { get; set; }
        public int Order { get; set; }
        public int Type { get; set; }
        public bool IsMandatory { get; set; }
        public int Sequence { get; set; }
        public int Status { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public AnswerType Answer { get; set; }
        /// <summary>
        /// Defects of a failed item; for the vehicle item (Type 11) the marked sketch.
        /// </summary>
        public List<ReportIssue> Issues { get; set; } = new List<ReportIssue>();
    }
    #endregion

    #region ReportIssue
    public class ReportIssue {
        public string Description { get; set; }
        /// <summary>
        /// Base64 image.
        /// </summary>
        public string Photo { get; set; }
        public bool SafetyRelated { get; set; }
    }
    #endregion
}
