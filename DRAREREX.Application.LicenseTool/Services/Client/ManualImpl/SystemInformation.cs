using System.Runtime.Serialization;

namespace DRAREREX.Application.LicenseTool.Services.Client.ManualImpl
{
    [DataContract(Namespace = "")]
    public class SystemInformation
    {
        [DataMember(IsRequired = true)]
        public SystemModule[] commonModules { get; set; }

        [DataMember(IsRequired = true)]
        public SystemComputer[] computers { get; set; }

        [DataMember(IsRequired = true)]
        public string errorKey { get; set; }

        [DataMember(IsRequired = true)]
        public SystemType systemType { get; set; }
    }

    [DataContract(Namespace = "")]
    public class SystemComputer
    {
        [DataMember(IsRequired = true)]
        public SystemHardware[] hardwares { get; set; }

        [DataMember(IsRequired = true)]
        public SystemModule[] modules { get; set; }

        [DataMember(IsRequired = true)]
        public string name { get; set; }

        [DataMember(IsRequired = true)]
        public string osVersion { get; set; }
    }

    [DataContract(Namespace = "")]
    public class SystemHardware
    {
        [DataMember(IsRequired = true)]
        public string id { get; set; }

        [DataMember(IsRequired = true)]
        public string value { get; set; }
    }

    [DataContract(Namespace = "")]
    public class SystemModule
    {
        [DataMember(IsRequired = true)]
        public string activatedQuantity { get; set; }

        [DataMember(IsRequired = true)]
        public string nonActivatedQuantity { get; set; }

        [DataMember(IsRequired = true)]
        public string type { get; set; }
    }

    [DataContract(Namespace = "")]
    public class SystemType
    {
        [DataMember(IsRequired = true)]
        public string id { get; set; }
    }
}
