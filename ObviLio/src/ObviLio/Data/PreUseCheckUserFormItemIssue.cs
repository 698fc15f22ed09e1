using System;
using SQLite;


namespace ObviLio.Data
{
    [Table("PreUseCheckUserFormItemIssue")]
    public class PreUseCheckUserFormItemIssue
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }
        /// <summary>
        /// Local Id of the item once saved.
        /// </summary>
        public long ItemId { get; set; }
        /// <summary>
        /// 1 (Open) is inserted on update, anything else is updated.
        /// </summary>
        public int Status { get; set; }
        public String Description { get; set; }
        /// <summary>
        /// Base64 image.
        /// </summary>
        public String Photo { get; set; }
        public bool SafetyRelated { get; set; }
        public PreUseCheckUserFormItemIssue()
        {
        }
    }
}
