using System;
using SQLite;


namespace ObviLio.Data
{
    [Table("PreUseCheckTemplateItemReference")]
    public class PreUseCheckTemplateItemReference
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }
        /// <summary>
        /// Server id of the question this reference belongs to.
        /// </summary>
        public long TemplateItemId { get; set; }
        public String ReferenceId { get; set; }
        public String Instruction { get; set; }
        public PreUseCheckTemplateItemReference()
        {
        }
    }
}
