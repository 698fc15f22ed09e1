/*
 * Holds one locally stored question row of a form template in the PreUseCheckTemplateItem table;
 * its flags share names and types with the Question contract.
 */
using System;
using SQLite;


namespace ObviLio.Data
{
    [Table("PreUseCheckTemplateItem")]
    public class PreUseCheckTemplateItem
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }
        /// <summary>
        /// Server id of the question.
        /// </summary>
        public long ItemId { get; set; }
        /// <summary>
        /// Has the same name and type as the template form's TemplateFormId, not as that row's
        /// local Id.
        /// </summary>
        public long TemplateFormId { get; set; }
        public int order { get; set; }
        public String Title { get; set; }
        public int Type { get; set; }
        public bool NAStatus { get; set; }
        public String Details { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public bool AutoFail { get; set; }
        public bool ShowSafetyCheckbox { get; set; }
        public bool IsMandatory { get; set; }
        public int Sequence { get; set; }
        public PreUseCheckTemplateItem()
        {
        }
    }
}
