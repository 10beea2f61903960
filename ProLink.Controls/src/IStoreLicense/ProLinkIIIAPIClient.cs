namespace ProLink.Controls.IStoreLicense
{
    using System.Diagnostics;
    using System.ServiceModel;


    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ProLinkIIIAPIClient : System.ServiceModel.ClientBase<ProLinkIIIAPI>, ProLinkIIIAPI {
        
        public ProLinkIIIAPIClient() {
        }
        
        public ProLinkIIIAPIClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ProLinkIIIAPIClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ProLinkIIIAPIClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ProLinkIIIAPIClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        generateSiteKeyResponse ProLinkIIIAPI.generateSiteKey(generateSiteKeyRequest request) {
            return Channel.generateSiteKey(request);
        }
        
        /// <remarks/>
        public proLinkResponseBean generateSiteKey(string SerialNumber, string SiteCode, int LicenseType) {
            generateSiteKeyRequest inValue = new generateSiteKeyRequest();
            inValue.SerialNumber = SerialNumber;
            inValue.SiteCode = SiteCode;
            inValue.LicenseType = LicenseType;
            generateSiteKeyResponse retVal = ((ProLinkIIIAPI)(this)).generateSiteKey(inValue);
            return retVal.@return;
        }
    }
}
