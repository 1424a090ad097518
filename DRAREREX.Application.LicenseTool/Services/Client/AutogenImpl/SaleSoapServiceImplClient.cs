namespace DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SaleSoapServiceImplClient : System.ServiceModel.ClientBase<SaleSoapServiceImpl>, SaleSoapServiceImpl {
        public SaleSoapServiceImplClient() {
        }
        
        public SaleSoapServiceImplClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SaleSoapServiceImplClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SaleSoapServiceImplClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SaleSoapServiceImplClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public object[] findCardTypes(string email, string securityHash) {
            return base.Channel.findCardTypes(email, securityHash);
        }
        
        public System.Threading.Tasks.Task<object[]> findCardTypesAsync(string email, string securityHash) {
            return base.Channel.findCardTypesAsync(email, securityHash);
        }
        
        public RemoteConfiguration findConfigurationById(string email, string securityHash, long configurationId) {
            return base.Channel.findConfigurationById(email, securityHash, configurationId);
        }
        
        public System.Threading.Tasks.Task<RemoteConfiguration> findConfigurationByIdAsync(string email, string securityHash, long configurationId) {
            return base.Channel.findConfigurationByIdAsync(email, securityHash, configurationId);
        }
        
        public GenerateKeyResult generateKeyAdvancedConf(string requestKey, GenerateParams @params) {
            return base.Channel.generateKeyAdvancedConf(requestKey, @params);
        }
        
        public System.Threading.Tasks.Task<GenerateKeyResult> generateKeyAdvancedConfAsync(string requestKey, GenerateParams @params) {
            return base.Channel.generateKeyAdvancedConfAsync(requestKey, @params);
        }
        
        public GenerateKeyResult generateKeyAdvanced(string requestKey, GenerateParams @params) {
            return base.Channel.generateKeyAdvanced(requestKey, @params);
        }
        
        public System.Threading.Tasks.Task<GenerateKeyResult> generateKeyAdvancedAsync(string requestKey, GenerateParams @params) {
            return base.Channel.generateKeyAdvancedAsync(requestKey, @params);
        }
        
        public string tesService(string testString) {
            return base.Channel.tesService(testString);
        }
        
        public System.Threading.Tasks.Task<string> tesServiceAsync(string testString) {
            return base.Channel.tesServiceAsync(testString);
        }
        
        public SystemInformation findSystemInformationBySerialNumber(string serialNumber) {
            return base.Channel.findSystemInformationBySerialNumber(serialNumber);
        }
        
        public System.Threading.Tasks.Task<SystemInformation> findSystemInformationBySerialNumberAsync(string serialNumber) {
            return base.Channel.findSystemInformationBySerialNumberAsync(serialNumber);
        }
        
        public object[] findManagers(string email, string securityHash, long configurationId) {
            return base.Channel.findManagers(email, securityHash, configurationId);
        }
        
        public System.Threading.Tasks.Task<object[]> findManagersAsync(string email, string securityHash, long configurationId) {
            return base.Channel.findManagersAsync(email, securityHash, configurationId);
        }
        
        public GenerateKeyResult generateKeyConf(string configurationSerialNumber, string requestKey) {
            return base.Channel.generateKeyConf(configurationSerialNumber, requestKey);
        }
        
        public System.Threading.Tasks.Task<GenerateKeyResult> generateKeyConfAsync(string configurationSerialNumber, string requestKey) {
            return base.Channel.generateKeyConfAsync(configurationSerialNumber, requestKey);
        }
        
        public RemoteCardType findCardType() {
            return base.Channel.findCardType();
        }
        
        public System.Threading.Tasks.Task<RemoteCardType> findCardTypeAsync() {
            return base.Channel.findCardTypeAsync();
        }
        
        public GenerateKeyResult generateKey(string configurationSerialNumber, string requestKey) {
            return base.Channel.generateKey(configurationSerialNumber, requestKey);
        }
        
        public System.Threading.Tasks.Task<GenerateKeyResult> generateKeyAsync(string configurationSerialNumber, string requestKey) {
            return base.Channel.generateKeyAsync(configurationSerialNumber, requestKey);
        }
        
        public RemoteCompany findCompanyById(string email, string securityHash, long companyId) {
            return base.Channel.findCompanyById(email, securityHash, companyId);
        }
        
        public System.Threading.Tasks.Task<RemoteCompany> findCompanyByIdAsync(string email, string securityHash, long companyId) {
            return base.Channel.findCompanyByIdAsync(email, securityHash, companyId);
        }
        
        public object[] find(string email, string securityHash, long configurationId, long cardType, string cardIdentifier, string cardCode, int maxResult) {
            return base.Channel.find(email, securityHash, configurationId, cardType, cardIdentifier, cardCode, maxResult);
        }
        
        public System.Threading.Tasks.Task<object[]> findAsync(string email, string securityHash, long configurationId, long cardType, string cardIdentifier, string cardCode, int maxResult) {
            return base.Channel.findAsync(email, securityHash, configurationId, cardType, cardIdentifier, cardCode, maxResult);
        }
    }
}
