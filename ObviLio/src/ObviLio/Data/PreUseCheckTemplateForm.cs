/*
 * Holds one locally stored form template row in the PreUseCheckTemplateForm table, with equality
 * based on the server form id and the site rather than on the local row key.
 */
using System;
using SQLite;


namespace ObviLio.Data
{
    [Table("PreUseCheckTemplateForm")]
    public class PreUseCheckTemplateForm
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }
        public long TemplateFormId { get; set; }
        public String SiteID { get; set; }
        public String Type { get; set; }
        public String Title { get; set; }
        public String RoadworthyDeclaration { get; set; }
        public String UnroadworthyDeclaration { get; set; }
        public DateTime TimeStamp { get; set; }
        public int Status { get; set; }
        public DateTime ReportDate { get; set; }
        /// <summary>
        /// Base64 image of the vehicle.
        /// </summary>
        public String VehicleImage { get; set; }
        public bool DoubleSignature { get; set; }
        public PreUseCheckTemplateForm()
        {
        }

        /// <summary>
        /// One template per server form and site, so Distinct drops copies saved twice.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Example: rows with Id 3 and 7 that both have TemplateFormId 12 and SiteID "A" are
            // equal; a null obj or another type gives false.
            return obj is PreUseCheckTemplateForm other && other.TemplateFormId == TemplateFormId && other.SiteID == SiteID;
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal rows hash alike; changing either field
            // while the row sits in a hash set loses it.
            return HashCode.Combine(TemplateFormId, SiteID);
        }
    }
}
