using System;
using SQLite;


namespace ObviLio.Data
{
    [Table("AppUser")]
    public class AppUser
    {
        /// <summary>
        /// Local key; a server login inserts a new row each time, so UserId is not unique here.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }
        public long UserId { get; set; }
        public String Name { get; set; }
        public String Username { get; set; }
        public String Password { get; set; }
        public String EncryptedPassword { get; set; }
        public String SiteID { get; set; }
        public String AutoLoginID { get; set; }
        public bool IsBulkPassAllowed { get; set; }
        public String SingleDefectFormID { get; set; }
        public DateTime LastLoginDate { get; set; }
        /// <summary>
        /// Base64 PNG of the saved signature.
        /// </summary>
        public String Signature { get; set; }
        public String ImageUrl { get; set; }
        public AppUser()
        {
        }
    }
}
