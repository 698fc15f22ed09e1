using System;
using System.Collections.Generic;
using ObviLio.Operational_Data;
using SQLite;


namespace ObviLio.Data
{
    [Table("PreUseCheckUserForm")]
    public class PreUseCheckUserForm
    {
        /// <summary>
        /// Values written to IsSynced: SyncNow is what a save from the cache leaves (2), Synced
        /// marks a form ready to sync (4).
        /// </summary>
        public enum SyncType : byte
        {
            SyncNow = 2,
            Synced = 4,
        }

        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }
        public int ServerId { get; set; }
        public long TemplateFormId { get; set; }
        public String Title { get; set; }
        /// <summary>
        /// "DriverPreUseCheck", "Defect" or "Mileage": selects the report kind.
        /// </summary>
        public String Type { get; set; }
        public String SiteID { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// 1 synced, 2 not synced, 3 sync in progress, 4 ready to sync (as SyncStatus).
        /// </summary>
        public int IsSynced { get; set; }
        public bool DoubleSignature { get; set; }
        public long UserID { get; set; }
        public String DisplayName { get; set; }
        public String UserName { get; set; }
        public String AutoLoginID { get; set; }
        public String Signature { get; set; }
        public bool SavedSignature { get; set; }
        public String SecondSignature { get; set; }
        public String SecondSignatureName { get; set; }
        public bool SaveSecondSignature { get; set; }
        public String ImageUrl { get; set; }
        public String OdometerReading { get; set; }
        public Units? Unit { get; set; }
        public String Reg { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTime ReportDate { get; set; }
        public DateTime TimeStamp { get; set; }
        public DateTime CheckStartTime { get; set; }
        public int? TimeTaken { get; set; }
        public bool? IsRoadWorthy { get; set; }
        /// <summary>
        /// Running total of photo bytes in this check, not stored.
        /// </summary>
        [Ignore]
        public int AllowedImageSize { get; set; }
        /// <summary>
        /// Empty at first: a mileage form has no items and is still synced.
        /// </summary>
        [Ignore]
        public List<PreUseCheckUserFormItem> UserFormItems { get; set; } = new List<PreUseCheckUserFormItem>();
        public PreUseCheckUserForm()
        {
        }
    }
}
