/*
 * Holds one process-wide DeviceRegistryConfiguration. The static constructor loads it from
 * DeviceRegistry.xml on first use of the type, so every caller reads the same definitions.
 */
using ProLink.Core.Util;

namespace ProLink.Core {
    public abstract class DeviceRegistry {
        private static DeviceRegistryConfiguration configuration;

        public static DeviceRegistryConfiguration Configuration{
            get{ 
                return configuration; 
            }
        }

        static DeviceRegistry(){
            configuration = new DeviceRegistryConfiguration();
            configuration.Load( ProLinkPath.GetAbsoultePath("DeviceRegistry.xml" ) );
        }
    }
}
