using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl
{
    /// <summary>
    /// The sale service's SOAP contract as WCF's generated client (SaleSoapServiceImplClient) uses it on Windows:
    /// document/literal, the answer in the operation's "return" element, the same wire form as ManualImpl's.
    /// </summary>
    [ServiceContract(Namespace = SaleServiceSettings.SERVICE_NAMESPACE, Name = "SaleSoapServiceImpl")]
    [XmlSerializerFormat]
    public interface SaleSoapServiceImpl
    {
        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        object[] findCardTypes(string email, string securityHash);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<object[]> findCardTypesAsync(string email, string securityHash);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        RemoteConfiguration findConfigurationById(string email, string securityHash, long configurationId);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<RemoteConfiguration> findConfigurationByIdAsync(string email, string securityHash, long configurationId);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        GenerateKeyResult generateKeyAdvancedConf(string requestKey, GenerateParams @params);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<GenerateKeyResult> generateKeyAdvancedConfAsync(string requestKey, GenerateParams @params);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        GenerateKeyResult generateKeyAdvanced(string requestKey, GenerateParams @params);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<GenerateKeyResult> generateKeyAdvancedAsync(string requestKey, GenerateParams @params);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        string tesService(string testString);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<string> tesServiceAsync(string testString);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        SystemInformation findSystemInformationBySerialNumber(string serialNumber);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<SystemInformation> findSystemInformationBySerialNumberAsync(string serialNumber);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        object[] findManagers(string email, string securityHash, long configurationId);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<object[]> findManagersAsync(string email, string securityHash, long configurationId);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        GenerateKeyResult generateKeyConf(string configurationSerialNumber, string requestKey);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<GenerateKeyResult> generateKeyConfAsync(string configurationSerialNumber, string requestKey);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        RemoteCardType findCardType();

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<RemoteCardType> findCardTypeAsync();

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        GenerateKeyResult generateKey(string configurationSerialNumber, string requestKey);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<GenerateKeyResult> generateKeyAsync(string configurationSerialNumber, string requestKey);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        RemoteCompany findCompanyById(string email, string securityHash, long companyId);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<RemoteCompany> findCompanyByIdAsync(string email, string securityHash, long companyId);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        object[] find(string email, string securityHash, long configurationId, long cardType, string cardIdentifier, string cardCode, int maxResult);

        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        Task<object[]> findAsync(string email, string securityHash, long configurationId, long cardType, string cardIdentifier, string cardCode, int maxResult);
    }

    [XmlType(Namespace = "")]
    public class GenerateKeyResult
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string errorKey { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public object[] errorParams { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, DataType = "base64Binary")] public byte[] key { get; set; }
    }

    [XmlType(TypeName = "params", Namespace = "")]
    public class GenerateParams
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public bool demo { get; set; }
    }

    [XmlType(Namespace = "")]
    public class SystemInformation
    {
        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public SystemModule[] commonModules { get; set; }
        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public SystemComputer[] computers { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string errorKey { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public SystemType systemType { get; set; }
    }

    [XmlType(Namespace = "")]
    public class SystemComputer
    {
        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public SystemHardware[] hardwares { get; set; }
        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public SystemModule[] modules { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string name { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string osVersion { get; set; }
    }

    [XmlType(Namespace = "")]
    public class SystemHardware
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string id { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string value { get; set; }
    }

    [XmlType(Namespace = "")]
    public class SystemModule
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string activatedQuantity { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string nonActivatedQuantity { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string type { get; set; }
    }

    [XmlType(Namespace = "")]
    public class SystemType
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string id { get; set; }
    }

    /// <summary>The service's configurations, companies and card types: the licence tool reads none of their content.</summary>
    [XmlType(Namespace = "")]
    public class RemoteConfiguration
    {
    }

    [XmlType(Namespace = "")]
    public class RemoteCompany
    {
    }

    [XmlType(Namespace = "")]
    public class RemoteCardType
    {
    }
}
