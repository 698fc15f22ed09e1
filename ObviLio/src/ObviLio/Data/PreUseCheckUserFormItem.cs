using System;
using System.Collections.Generic;
using SQLite;


namespace ObviLio.Data
{
    [Table("PreUseCheckUserFormItem")]
    public class PreUseCheckUserFormItem
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }
        /// <summary>
        /// Local Id of the form this item belongs to.
        /// </summary>
        public long UserFormId { get; set; }
        /// <summary>
        /// Server id of the question (the template item's ItemId).
        /// </summary>
        public long UserFormItemId { get; set; }
        public String Title { get; set; }
        public int order { get; set; }
        public bool IsMandatory { get; set; }
        public int Sequence { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public int Type { get; set; }
        public bool NAStatus { get; set; }
        public int Status { get; set; }
        public bool AutoFail { get; set; }
        public bool ShowSafetyCheckbox { get; set; }
        /// <summary>
        /// 1 pass, 0 fail, 2 N/A (as AnswerType); null while unanswered.
        /// </summary>
        public int? Answer { get; set; }
        public int AttemptStatus { get; set; }
        [Ignore]
        public List<PreUseCheckTemplateItemReference> References { get; set; }
        [Ignore]
        public List<PreUseCheckUserFormItemIssue> Issues { get; set; }
        public PreUseCheckUserFormItem()
        {
        }
    }
}
