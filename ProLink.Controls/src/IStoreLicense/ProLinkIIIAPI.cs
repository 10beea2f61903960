namespace ProLink.Controls.IStoreLicense
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContract(Namespace = "http://util.model.galravio.prolink/", ConfigurationName = "IStoreLicense.ProLinkIIIAPI")]
    public interface ProLinkIIIAPI
    {
        [System.ServiceModel.OperationContract(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults = true)]
        [return: System.ServiceModel.MessageParameter(Name = "return")]
        generateSiteKeyResponse generateSiteKey(generateSiteKeyRequest request);
    }
}
