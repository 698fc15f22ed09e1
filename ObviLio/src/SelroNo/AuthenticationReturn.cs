/*
 * Data contracts for the sign-in result: whether the user was authenticated and, when present,
 * that user's details from the server.
 */
#pragma warning disable 1591

namespace SelroNo {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AuthenticationReturn", Namespace="http://tempuri.org/")]
    public partial class AuthenticationReturn {
        /// <summary>
        /// Required and unordered, so it is written before the ordered members and a reply without
        /// it fails to deserialize.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool Authenticated { get; set; }
        /// <summary>
        /// Omitted when null, so a reply can carry Authenticated alone; check it before use.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public UserInformation UserInformation { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserInformation", Namespace="http://tempuri.org/")]
    public partial class UserInformation {
        /// <summary>
        /// UserId is required and unordered, so it is read ahead of the ordered string members.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public long UserId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string DisplayName { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string UserName { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string EncryptedPassword { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string SiteID { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string AutologinID { get; set; }
        /// <summary>
        /// BulkPass and SingleDefectFormID are required, so a reply missing either fails to
        /// deserialize even though they come after optional strings.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=6)]
        public bool BulkPass { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=7)]
        public long SingleDefectFormID { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string Signature { get; set; }
    }
}
#pragma warning restore 1591
