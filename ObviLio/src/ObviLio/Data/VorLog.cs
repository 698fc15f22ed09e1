/*
 * Maps one row of the SQLite table "VorLog" through sqlite-net attributes, so table queries and
 * inserts read and write these properties as columns.
 */
using System;
using SQLite;


namespace ObviLio.Data
{
    [Table("VorLog")]
    public class VorLog

    {
        /// <summary>
        /// Local key assigned by SQLite on insert, stored as "_id"; it is separate from VorLogId.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }
        public long VorLogId { get; set; }
        public long AssetId { get; set; }
        public String Comment { get; set; }
        public DateTime InServiceDate { get; set; }
        public DateTime OutServiceDate { get; set; }
        public long RowStamp { get; set; }
        public int TaskID { get; set; }
        public int VorLogReason { get; set; }
        public int VorLogType { get; set; }
        /// <summary>
        /// sqlite-net needs a parameterless constructor to build objects from query results.
        /// </summary>
        public VorLog()
        {
        }
    }
}
