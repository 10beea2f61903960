namespace ProLink.Density
{
    // Device type codes (DeviceIdentity.DeviceTypeCode) of the AS840, AS860, AS880 and HFP transmitters, which
    // ExternalCompensationConfiguration compares with as bytes. The code base gives none of them: no transmitter
    // table (ProLink.Core's and ProLink.Controls' GalravioTransmitter, GALRAVIO.Device.TypeCode, ProLink.Controls'
    // DeviceCodeTables, ProLink.DeviceUI's DeviceType and DeviceTypeRange), no twin with literal numbers (ProLink.DeviceUI's
    // ExternalCompensationConfiguration tests the Sigma, H2O/CO2 and configurator types instead) and no device
    // definition in ConfigFiles names them. Each holds a number no device reports that fits a byte, one apiece: the
    // code base uses no byte from 218 to 239 as a device type code (DeviceTypeRange's placeholders end at 217), and
    // these take 230 to 239, so their branches are not taken until the device code tables join.

    /// <summary>Device type codes of the AS840 transmitters.</summary>
    public enum AS840_DeviceTypes : byte
    {
        PIC_DEVICE = 230
    }

    /// <summary>Device type codes of the AS860 transmitters.</summary>
    public enum AS860_DeviceTypes : byte
    {
        PIC_DEVICE = 231
    }

    /// <summary>Device type codes of the AS880 transmitters (the Trim density, signal processor and VTrim meters).</summary>
    public enum AS880_DeviceTypes : byte
    {
        PIC_DEVICE = 232,
        Trim_DE_Density_PIC_DeviceCode = 233,
        Trim_SIGNALPROCESSORM_PIC_DeviceCode = 234,
        VTrim_MultiphaseMeter_PIC_DeviceCode = 235,
        VTrim_WetGasMeter_PIC_DeviceCode = 236,
        VTrim_WaterInOilMeter_PIC_DeviceCode = 237,
        Trim_DE_Density_DeviceCode = 238
    }

    /// <summary>Device type codes of the HFP transmitters.</summary>
    public enum HFP_DeviceTypes : byte
    {
        PIC_DEVICE = 239
    }
}
