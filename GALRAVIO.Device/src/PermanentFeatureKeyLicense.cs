/*
 * Decodes the device's FeatureKeyCodePermanentLicense value as a bit mask of permanently licensed
 * options. If the configuration has a tag for that item, Initialize reads it, hooks the item's
 * value container for changes, and prefers the container's current value when one is present. The
 * change handler then keeps the mask up to date. IsFeatureEnabled answers only while the device
 * reports IsLicenseOptionEnabled, testing one fixed bit per recognised name.
 */
using log4net;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace GALRAVIO.Device
{

  public class PermanentFeatureKeyLicense : FeatureBase, IFeature
  {
    public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
    public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
    private static readonly ILog     log         = LogManager.GetLogger(typeof(PermanentFeatureKeyLicense));
    /// <summary>
    /// Stays 0 when the configuration has no tag for the item, and then every name returns false.
    /// </summary>
    private uint _PermanentLicenseCode;
    DateTime lastUpdatedTime = DateTime.MinValue;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="value">Storage location for a flag</param>
    /// <param name="device">The device object that contains the clent instance to be used for communications and the data pertinent to this feature</param>
    public PermanentFeatureKeyLicense(string value, ClientNDDADevice device)
      : base(value, device)
    {
      if (_Device.NDDADeviceConfiguration.GetDataItemTag("FeatureKeyCodePermanentLicense") != null)
      {
        Initialize();
      }
    }

    void Initialize()
    {
      // This read happens outside the try block. If the container value is non-null, it overwrites
      // this result just below.
      _PermanentLicenseCode = _Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");

      IValueContainer vc = _Device.GetOrCreateValueContainer("FeatureKeyCodePermanentLicense");

      try
      {
        if (vc != null)
        {
          vc.ValueChanged += new ValueChangedDelegate(_permanentvalueContainer_ValueChanged);
          // A null container value keeps the result of ReadValue. A conversion failure is logged,
          // and the ReadValue result also stays.
          if (vc.Value != null)
            _PermanentLicenseCode = Convert.ToUInt32(vc.Value);
        }
      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
    }

    void _permanentvalueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
    {
        if (args != null)
        {
          if (args.Value != null)
          {
            // The new value is taken from the sending container rather than from args, and
            // args.Value serves only as the null check. Convert.ToUInt32 is not wrapped in a try
            // here, so a negative value throws out of the handler.
            IValueContainer container = sender as IValueContainer;
            if (container != null)
              _PermanentLicenseCode = Convert.ToUInt32(container.Value);
          }
        }
    }

    /// <summary>
    /// Implements IFeature.IsFeatureEnabled
    /// </summary>
    /// <param name="name">Name of feature to check</param>
    /// <returns>True if the feature is enabled, false otherwise</returns>
    public bool IsFeatureEnabled(string name)
    {
      // When the device-level IsLicenseOptionEnabled check is false, every name returns false
      // regardless of the mask.
      if (_Device.IsFeatureEnabled("IsLicenseOptionEnabled"))
      {
        // Channels A to E use bits 16 to 20 (65536 to 1048576). For example, a mask of 65537 makes
        // IsChannelAPermanentlyLicensed and IsCustodyTransferPermanentlyLicensed true and every
        // other name false.
        if (name == "IsChannelAPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 65536) > 0)
          {
            return true;
          }
        }
        if (name == "IsChannelBPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 131072) > 0)
          {
            return true;
          }
        }
        if (name == "IsChannelCPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 262144) > 0)
          {
            return true;
          }
        }
        if (name == "IsChannelDPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 524288) > 0)
          {
            return true;
          }
        }
        if (name == "IsChannelEPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 1048576) > 0)
          {
            return true;
          }
        }
        // The remaining options test low bits: 1 is bit 0, 4 bit 2, 8 bit 3, 16 bit 4, 32 bit 5,
        // 512, 1024 and 2048 bits 9 to 11, 256 bit 8, 32768 bit 15 and 64 bit 6. Bits 1, 7 and 12
        // to 14 are tested by no name.
        if (name == "IsCustodyTransferPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 1) > 0)
          {
            return true;
          }
        }
        if (name == "IsPhaseGeniusPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 4) > 0)
          {
            return true;
          }
        }
        if (name == "IsAPIPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 8) > 0)
          {
            return true;
          }
        }
        if (name == "IsCMPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 16) > 0)
          {
            return true;
          }
        }
        if (name == "IsDiscreteBatchPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 32) > 0)
          {
            return true;
          }
        }
        if (name == "IsHistorianDownloadPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 512) > 0)
          {
            return true;
          }
        }
        if (name == "IsNOCPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 1024) > 0)
          {
            return true;
          }
        }
        if (name == "IsMeterVerificationPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 2048) > 0)
          {
            return true;
          }
        }
        if (name == "IsTBRPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 256) > 0)
          {
            return true;
          }
        }
        if (name == "IsFuelEfficiencyPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 32768) > 0)
          {
            return true;
          }
        }
        if (name == "IsSILPermanentlyLicensed")
        {
          if ((_PermanentLicenseCode & 64) > 0)
          {
            return true;
          }
        }
        // An unrecognised name, or a recognised one whose bit is clear, ends here.
        return false;
      }
      return false;
    }
  }
}
