/*
 * Describes, as data contracts, the form definitions read from the remote service. A GALMEREXForms
 * holds an array of GALMEREXForm, each form holds Questions, and each Question holds References,
 * so one response deserializes into that three-level tree in a single pass. The attributes alone
 * set element names, order and which values must be present. Warning 1591, for missing XML doc
 * comments, is silenced here and restored at the end.
 */
#pragma warning disable 1591

namespace CylaTix {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GALMEREXForms", Namespace="http://tempuri.org/")]
    public partial class GALMEREXForms {
        /// <summary>
        /// With EmitDefaultValue=false a null array is left out of the XML, and reading XML without
        /// the element leaves Forms null, so callers must handle null as well as an empty array.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public GALMEREXForm[] Forms { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GALMEREXForm", Namespace="http://tempuri.org/")]
    public partial class GALMEREXForm {
        /// <summary>
        /// IsRequired=true makes deserialization throw when the Id element is missing instead of
        /// silently reading 0; having no Order, Id comes before every ordered member.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public long Id { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Name { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string RoadworthyDeclaration { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string UnroadworthyDeclaration { get; set; }
        /// <summary>
        /// The Order numbers fix the element sequence after Id as Name, RoadworthyDeclaration,
        /// UnroadworthyDeclaration, Questions, so changing them changes the XML shape this contract
        /// expects.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public Question[] Questions { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Question", Namespace="http://tempuri.org/")]
    public partial class Question {
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public long Id { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Name { get; set; }
        /// <summary>
        /// Type, NAStatus, AutoFail and ShowSafetyCheckbox are all required, so a question missing
        /// any of them fails to deserialize rather than reading as 0 or false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int Type { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public bool NAStatus { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string Details { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=5)]
        public bool AutoFail { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=6)]
        public bool ShowSafetyCheckbox { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public Reference[] References { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Reference", Namespace="http://tempuri.org/")]
    public partial class Reference {
        /// <summary>
        /// Unlike the long ids of forms and questions, this id is an optional string and may be
        /// null after reading.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Id { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Instruction { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Company", Namespace="http://tempuri.org/")]
    public partial class Company {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PreviousJob", Namespace="http://tempuri.org/")]
    public partial class PreviousJob {
    }
}
#pragma warning restore 1591
