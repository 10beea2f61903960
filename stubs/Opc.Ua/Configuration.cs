// Stand-in for the OPC UA .NET stack (no registry serves it): the application instance of Opc.Ua.Configuration.
namespace Opc.Ua.Configuration
{
    /// <summary>
    /// Loads the application configuration and starts a server. The stand-in reads no configuration file and
    /// checks no certificate: the configuration carries the application type and the section name as its name.
    /// </summary>
    public class ApplicationInstance
    {
        public ApplicationType ApplicationType { get; set; }
        public string ConfigSectionName { get; set; }
        public ApplicationConfiguration ApplicationConfiguration { get; set; }

        public ApplicationConfiguration LoadApplicationConfiguration(bool silent)
        {
            ApplicationConfiguration = new ApplicationConfiguration { ApplicationName = ConfigSectionName, ApplicationType = ApplicationType };
            return ApplicationConfiguration;
        }

        public bool CheckApplicationInstanceCertificate(bool silent, ushort minimumKeySize) { return true; }

        public void Start(Opc.Ua.Server.StandardServer server) { server.Start(ApplicationConfiguration); }
    }
}
