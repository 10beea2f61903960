namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of ConfigFileStatus: 2 while the device writes a configuration file (the save and restore operations
    /// poll while ConfigFileStatus is 2 and ConfigFileProgress is not 100).
    /// </summary>
    public enum HartConfigFileStatus
    {
        Write = 2
    }
}
